/*
 * Scrolls the main texture sideways and the normal map diagonally, at twice the vertical rate,
 * from one offset accumulated each frame.
 */
using UnityEngine;

public class MoveTexture : MonoBehaviour {
 
    public float speed = 0.1f;
    private float offset;
     
 
    void Update ( ) {
        // The offset grows without bound: at speed 0.1 it reaches 1.0, one full tile, after 10
        // seconds.
        offset += speed * Time.deltaTime;
        if (GetComponent<Renderer>().material.HasProperty("_MainTex"))
        {
            GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(offset,0));
        }
        if (GetComponent<Renderer>().material.HasProperty("_BumpMap"))
        {
            GetComponent<Renderer>().material.SetTextureOffset("_BumpMap", new Vector2(-offset,-offset*2));
        }
    }
}
