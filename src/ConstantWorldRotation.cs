/*
 * Captures the object's world rotation at start and reapplies it in LateUpdate, after every Update
 * has run, so rotation from parents or other scripts does not show.
 */
using UnityEngine;

public class ConstantWorldRotation : MonoBehaviour
{
	private Quaternion startRotation;
	// Use this for initialization
	void Start ()
	{
		startRotation = transform.rotation;
	}
	
	void LateUpdate ()
	{
		transform.rotation = startRotation;
	}
}
