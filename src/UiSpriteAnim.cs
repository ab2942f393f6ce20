/*
 * Draws a frame animation with IMGUI, loading every Texture2D under the given Resources folder and
 * advancing a frame index from a coroutine. A folder name containing "2" plays back and forth, one
 * containing "3" but no "2" loops with a 0.08 second delay, and any other name loops at the
 * configured delay.
 */
using System;
using System.Collections;
using UnityEngine;


public class UiSpriteAnim : MonoBehaviour
{
	public string folderName;

	public Rect rect;
	public float delay = 0.05f;

    private int stageNumber;

	private Texture2D[] textures;
	private int frameIndex;

    private bool forward = true;

    private void Start()
	{
        // Checked before "3", so a name containing both plays back and forth at the configured
        // delay.
        if (folderName.Contains("2"))
        {
            stageNumber = 2;
        }
        else
        {
            if (folderName.Contains("3"))
            {
                stageNumber = 3;
                delay = 0.08f;
            }
        }

        textures = Resources.LoadAll<Texture2D>(folderName);

		// With zero or one frame no coroutine starts and frameIndex stays 0.
		if (textures.Length <= 1) {
			return;
		}

		StartCoroutine(FramesCount());

	}

	private IEnumerator FramesCount()
	{
		// frameIndex never goes below 0, so this loop runs for the component's lifetime.
		while (frameIndex > -2)
		{
			yield return new WaitForSeconds(delay);
            // Back-and-forth order with four frames is 0, 1, 2, 3, 2, 1, 0, 1 and so on, flipping
            // direction at either end.
            if (stageNumber != 2)
            {
                frameIndex++;
                if (frameIndex == textures.Length)
                {
                    frameIndex = 0;
                }
            }
            else
            {
                //Forv Reverse
                if (frameIndex == textures.Length - 1)
                {
                    forward = false;
                }
                if (frameIndex == 0)
                {
                    forward = true;
                }
                if (forward)
                {
                    frameIndex++;
                }
                else
                {
                    frameIndex--;
                }
            }
		}
	}

	private void OnGUI()
	{
		// With no frames nothing is drawn; with one, frame 0 is drawn and never changes.
		if (textures.Length > 0)
			GUI.DrawTexture(rect, textures[frameIndex]);
	}

}
