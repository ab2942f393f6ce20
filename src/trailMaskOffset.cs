/*
 * Scrolls the offset of the _Mask texture on this renderer's material at speed units per second,
 * starting from (-1, 0).
 */
using UnityEngine;

public class trailMaskOffset : MonoBehaviour
{
	public Vector2 speed;
	private Material mat;
	
	void Start ()
	{
		// Renderer.material returns an instance owned by this renderer, so only this object
		// scrolls.
		mat = renderer.material;
		mat.SetTextureOffset ("_Mask", new Vector2 (-1, 0));
	}
	
	void Update ()
	{
		mat.SetTextureOffset ("_Mask", mat.GetTextureOffset ("_Mask") + speed * Time.deltaTime);
	}
}
