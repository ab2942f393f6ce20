/*
 * Detaches an object from its parent and, for unparentTime seconds, eases it toward a point
 * headingXY ahead of the former parent, along the direction from the grandparent to the parent. A
 * move is accepted only while the direction to the target stays close to the previous step's
 * direction, so the trail holds still instead of snapping back on sharp turns.
 */
using UnityEngine;

public class TrailController : MonoBehaviour
{
	public bool trailFixedZ = false;
	public float trailZoffset = 0;
	public float unparentTime = 0.5f;
	public float maxTrailBreakAngle = 0.5f;
	public float moveSmoothness = 1f;
	
	public float headingXY = 0;
	
	private Vector3 prevPos = Vector3.zero;
	private Vector3 prevDelta = Vector3.zero;
	private Transform parent;
	private float startZ = 0;
		
	// Use this for initialization
	void Start ()
	{
		transform.position = new Vector3 (transform.parent.position.x, transform.parent.position.y, transform.parent.position.z + trailZoffset);
		startZ = transform.position.z;
		parent = transform.parent;
		// Detaching keeps the world position set just above.
		transform.parent = null;
		prevPos = transform.position;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (unparentTime > 0) {
			Vector3 desiredPosition = parent.position + (parent.position - parent.parent.position).normalized * headingXY;

			Vector3 desiredPositionZ = new Vector3 (desiredPosition.x, desiredPosition.y, trailFixedZ ? startZ : parent.position.z + trailZoffset);
			// The first move is unconditional to seed prevDelta; if it produces no movement, the
			// delta stays zero and this branch runs again.
			if (prevDelta == Vector3.zero) {
				transform.position = Vector3.Lerp (transform.position, desiredPositionZ, Time.deltaTime * moveSmoothness);
				prevDelta = transform.position - prevPos;
				prevPos = transform.position;
				Debug.Log (prevDelta);
			} else if (Vector2.Dot ((desiredPositionZ - transform.position).normalized, prevDelta.normalized) > maxTrailBreakAngle) {
				transform.position = Vector3.Lerp (transform.position, desiredPositionZ, Time.deltaTime * moveSmoothness);
				prevDelta = transform.position - prevPos;
				prevPos = transform.position;
			}
			// Once the time runs out, the object simply stays where it is.
			unparentTime -= Time.deltaTime;
		}
	}
}
