/*
 * Turns the object about its vertical axis by horizontal mouse movement while the primary mouse
 * button is held.
 */
using UnityEngine;

public class BasicRotation : MonoBehaviour
{
    public float speed = 5;
	
    void Update ()
    {
        if (Input.GetKey(KeyCode.Mouse0))
            transform.Rotate(0, Input.GetAxis("Mouse X") * speed, 0);
    }
}
