using UnityEngine;

public class WorldChildPositioner : MonoBehaviour
{
	public Vector3 offset = Vector3.zero;

	// Update is called once per frame
	void Update ()
	{
		// Needs a parent; ignores its rotation and scale and keeps a fixed world offset.
		transform.position = transform.parent.position + offset;		
	}
}
