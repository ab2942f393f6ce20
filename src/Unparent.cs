/*
 * Counts down unparentTime while the object has a parent, then detaches it once the countdown
 * reaches zero.
 */
using UnityEngine;

public class Unparent : MonoBehaviour
{
	public float unparentTime = 0.5f;
	
	void Update ()
	{
		if (transform.parent != null) {
			unparentTime -= Time.deltaTime;
			if (unparentTime <= 0) {
				transform.parent = null;
			}
		}
	}
}
