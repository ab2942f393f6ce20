/*
 * Resets a button's Animator to its Normal state once the pointer has left the button's screen
 * rectangle, checking again every 0.1 seconds while the pointer stays inside.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems; 

public class ReleaseButtonFix : MonoBehaviour {

	public Canvas MainMenuCanvas;

	public RectTransform buttonRect;

	// Use this for initialization
	private static float ratioCoef = 0;
	void Start () {
		if(ratioCoef == 0)
		{
			ratioCoef = GameObject.Find(MainMenuCanvas.name).GetComponent<Canvas>().scaleFactor;
		}
	}

	public void OnReleaseButton()
	{
		// The bounds are position plus or minus sizeDelta times the pivot share times the scale.
		// Example: width 100, pivot 0.5 and scale 2 give ±100 pixels around the position.
		if(Input.mousePosition.x > buttonRect.position.x + buttonRect.sizeDelta.x * (1 - buttonRect.pivot.x) * ratioCoef || 
			Input.mousePosition.x < buttonRect.position.x - buttonRect.sizeDelta.x * buttonRect.pivot.x * ratioCoef ||
			Input.mousePosition.y > buttonRect.position.y + buttonRect.sizeDelta.y * (1 - buttonRect.pivot.y) * ratioCoef  ||
			Input.mousePosition.y < buttonRect.position.y - buttonRect.sizeDelta.y * buttonRect.pivot.y * ratioCoef)
		{
			Animator anim = buttonRect.GetComponent<Animator>();
			anim.SetTrigger("Normal");
			anim.Play("Normal");
		}else{
			Invoke("OnReleaseButton", 0.1f);
		}

	}
}
