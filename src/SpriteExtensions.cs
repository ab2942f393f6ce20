using UnityEngine;

public static class SpriteExtensions
{
    /// <summary>
    /// A new texture holding a copy of the sprite's area of its texture.
    /// </summary>
    public static Texture2D SpriteToTexture2D(this Sprite sprite)
    {
        Rect rect = sprite.rect;
        Texture2D texture = new Texture2D((int)rect.width, (int)rect.height);
        texture.SetPixels(sprite.texture.GetPixels((int)rect.x, (int)rect.y, (int)rect.width, (int)rect.height));
        texture.Apply();
        return texture;
    }
}
