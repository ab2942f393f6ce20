/*
 * Makes a renderer flicker at random intervals. Each blink cycle opens a short burst in which
 * visibility toggles every flashingTime seconds. When the burst ends, visibility returns to
 * defaultEnabled. A toggle that moves the renderer away from its default state also moves and
 * re-aims the sparks, emits ten particles and plays the audio.
 */
using UnityEngine;

public class FlashingSign : MonoBehaviour
{
	public bool defaultEnabled = true;
	[ExecuteInEditMode]
	public ParticleSystem sparks;
	public float minBlinkTime = 0.3f;
	public float maxBlinkTime = 2.3f;
	public float minShortcutInterval = 0.1f;
	public float maxShortcutInterval = 0.3f;
	public float flashingTime = 0.1f;
	public AudioSource audioSource;
	
	private float nextBlinkTimer = 0;
	private float shortcutTimer = 0;
	private float flashTimer = 0;
	private Vector3 startDirection;
	private Vector3 startPosition;
	
	// Use this for initialization
	void Start ()
	{
		if (sparks != null) {
			startPosition = sparks.transform.position;
			startDirection = sparks.transform.forward;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// A new cycle draws its length and burst length at random. For example, with a burst of
		// 0.2 s and a flashingTime of 0.1 s, the renderer toggles about once or twice, depending
		// on frame timing.
		if (nextBlinkTimer <= 0) {
			nextBlinkTimer = Random.Range (minBlinkTime, maxBlinkTime);
			shortcutTimer = Random.Range (minShortcutInterval, maxShortcutInterval);
			flashTimer = flashingTime;
		}
		if (shortcutTimer > 0) {
			if (flashTimer > 0) {
				flashTimer -= Time.deltaTime;
			} else {
				renderer.enabled = !renderer.enabled;
				// The condition is true exactly when renderer.enabled differs from defaultEnabled,
				// so sparks fire only on a switch away from the default.
				if (sparks != null && (!renderer.enabled && defaultEnabled || renderer.enabled && !defaultEnabled)) {	
				// Offsets the sparks by up to ±2 units vertically and ±4 horizontally from their
				// starting position.
				sparks.transform.position = startPosition + Vector3.up * (Random.value - 0.5f) * 4 + Vector3.right * (Random.value - 0.5f) * 8;
				// Resetting the rotation first means the right and up vectors on the next line
				// come from the original direction and do not build up jitter.
				sparks.transform.rotation = Quaternion.LookRotation (startDirection);
				sparks.transform.rotation = Quaternion.LookRotation (startDirection + sparks.transform.right * Random.Range (-1f, 1f) + sparks.transform.up * Random.Range (-1f, 1f));
				sparks.Emit (10);
				audioSource.Play ();
				}
				flashTimer = flashingTime;
			}
			shortcutTimer -= Time.deltaTime;
		} else {
			// Forcing the default here undoes an odd number of toggles left over from the burst.
			renderer.enabled = defaultEnabled;
		}
	
		nextBlinkTimer -= Time.deltaTime;
	}
}
