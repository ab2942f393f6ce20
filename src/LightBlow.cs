/*
 * Animates the attached light's intensity through a rise, a hold at maxIntensity, a fade and a
 * final endIntensity, all measured by one timer that starts counting from the first Update.
 */
using UnityEngine;

public class LightBlow : MonoBehaviour
{
	public float starIntensity;
	public float endIntensity;
	private float currentIntensity;
	private float timer = 0;
	public float maxIntensity = 2;
	public float delayMaxIntensityTime = 0.3f;
	public float riseTime = 0.1f;
	public float fadeTime = 0.2f;
				
	// Use this for initialization
	void Start ()
	{
		light.intensity = starIntensity;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (timer < riseTime && riseTime > 0) {
			// Adds (max − start)/riseTime per second, clamped to [0, max]. For example, start 0,
			// max 2 and riseTime 0.1 give 20 per second.
			light.intensity = Mathf.Clamp (light.intensity + (maxIntensity - starIntensity) * Time.deltaTime / riseTime, 0, maxIntensity);
		} else if (timer < riseTime + delayMaxIntensityTime) {
			light.intensity = maxIntensity;
		} else if (timer <= riseTime + delayMaxIntensityTime + fadeTime && fadeTime > 0) {
			// Subtracts in proportion to the fade time, so intensity lands close to endIntensity
			// as the phase ends.
			light.intensity -= (maxIntensity - endIntensity) * Time.deltaTime / fadeTime;
		} else {
			light.intensity = endIntensity;
		}

		timer += Time.deltaTime;
	}
}
