/*
 * Sways the object's facing, and optionally its scale, toward random targets drawn every period
 * seconds, using SmoothDamp with softness as the smoothing time.
 */
using UnityEngine;

public class WindyRotation : MonoBehaviour
{
	public bool zooming = false;
	public float period = 1;
	public float amplitude = 0.1f;
	public float zoomAmplitude = 0.1f;
	public float softness = 1;
	
	private Vector3 startTarget;
	private Vector3 startZoom;
	private Vector3 target;
	private Vector3 targetZoom;
	private Vector3 smothTarget;
	private Vector3 velocity = Vector3.zero;
	private Vector3 velocityZoom = Vector3.zero;
	private float timer;
		
	void Start ()
	{
		// Using a look point 5 units ahead makes amplitude relative to that length; an amplitude
		// of 0.1 shifts the aim by about one degree.
		startTarget = smothTarget = transform.forward * 5;
		startZoom = transform.localScale;
		// A negative timer forces targets to be drawn on the first Update.
		timer = -1;
	}

	void Update ()
	{
		if (timer < 0) {
			target = startTarget + Random.onUnitSphere * amplitude;
			// The ratio lies in [1 − z/2, 1 + z/2); for example, a zoomAmplitude of 0.1 gives 0.95
			// to 1.05.
			float zoomRatio = 1 + (Random.value - 0.5f) * zoomAmplitude;
			targetZoom.x = startZoom.x * zoomRatio;
			targetZoom.y = startZoom.y * zoomRatio;
			targetZoom.z = startZoom.z * zoomRatio;
			timer = period;
		}
		smothTarget = Vector3.SmoothDamp (smothTarget, target, ref velocity, softness);
		transform.rotation = Quaternion.LookRotation (smothTarget);
		if (zooming) {
			transform.localScale = Vector3.SmoothDamp (transform.localScale, targetZoom, ref velocityZoom, softness);
		}

		timer -= Time.deltaTime;
	}
}
