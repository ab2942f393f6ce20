/*
 * Clears the attached particle system when it starts and each time it is enabled, then clears it
 * again at the end of that frame, so particles from the first frame are discarded.
 */
using UnityEngine;
using System.Collections;

public class FixDistancedParticles : MonoBehaviour
{
	void Start ()
	{
		particleSystem.Clear ();
		StartCoroutine ("ClearAfterFrame");
	}
	
	void OnEnable ()
	{
		StartCoroutine ("ClearAfterFrame");
	}
	
	public IEnumerator ClearAfterFrame ()
	{
		particleSystem.Clear ();	
		// Waiting for the end of the frame makes the second Clear remove anything emitted during
		// this frame.
		yield return new WaitForEndOfFrame ();
		particleSystem.Clear ();
	}
}
