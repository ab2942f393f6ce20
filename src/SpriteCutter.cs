/*
 * Shows a right-aligned slice of an image's sprite whose width follows a progress value. Each
 * ResizeWidth call builds a new sprite from the texture captured at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteCutter : MonoBehaviour {

    public Image Img;
    private Texture2D TexOrig;
    private Sprite cutSprite;

    // Use this for initialization
    void Start () {

        TexOrig = Img.sprite.SpriteToTexture2D();
    }

    public void ResizeWidth(float progress)
    {
        // The sprite (and the blank texture) of the previous call are destroyed, not TexOrig.
        if (cutSprite != null)
        {
            if (cutSprite.texture != TexOrig)
                Destroy(cutSprite.texture);
            Destroy(cutSprite);
        }
        if (progress > 1)
        {
            progress = 1;
        }
        else if (progress <= 0)
        {
            // At zero or below, a 1x1 transparent sprite is shown.
            var _tex = new Texture2D(1, 1);
            _tex.SetPixel(0, 0, Color.clear);
            _tex.Apply();
            Img.sprite = cutSprite = Sprite.Create(_tex, new Rect(0.0f, 0.0f, 1.0f, 1.0f), Vector2.zero);
            return;
        }
        // The right-hand part is kept: for a 200-pixel-wide texture and progress 0.25, the rect
        // starts at x=150 and is 50 wide.
        Img.sprite = cutSprite = Sprite.Create(TexOrig, new Rect(TexOrig.width - (TexOrig.width * progress), 0.0f, TexOrig.width * progress, TexOrig.height), Vector2.zero);
    }
}
