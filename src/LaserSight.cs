/*
 * Each frame draws line from t along its right axis, ending at the first layerMask hit within
 * maxDistance, else at full range.
 */
using UnityEngine;

public class LaserSight : MonoBehaviour
{
	public LayerMask layerMask;
	public LineRenderer line;
	public float maxDistance = 50f;
	public Transform t;
	private RaycastHit cachedHit;

	private void Update()
	{
		if (Physics.Raycast(t.position, t.right, out cachedHit, maxDistance,
			layerMask))
		{
			line.SetPosition(0, t.position);
			line.SetPosition(1, cachedHit.point);
		}
		else
		{
			line.SetPosition(0, t.position);
			line.SetPosition(1, t.position + t.right * maxDistance);
		}
	}
}
