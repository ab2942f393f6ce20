using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Shows a life bar by copying the left part of lifeTexture into a new sprite whose width scales
/// with progress.
/// </summary>
public class TempTextureProgress : MonoBehaviour {

    public Image lifeProgress;
    public Texture2D lifeTexture;

    public float progress = 1f; //Life Progress
    private float lastProgress;
    private Sprite lifeSprite;

    void Update(){
        // Rebuilds only when progress changes, because every rebuild allocates a new texture and
        // sprite; the ones built before are destroyed.
        if(progress != lastProgress){
            if (lifeSprite != null) {
                Destroy(lifeSprite.texture);
                Destroy(lifeSprite);
            }
            lifeProgress.sprite = lifeSprite = CreateNewLifeSprite();
            lastProgress = progress;
        }
    }

    Sprite CreateNewLifeSprite() {
        // The width is truncated, but kept at least 1 pixel, as Unity rejects a zero-width texture.
        // A 200-pixel texture at progress 0.37 gives a 74-pixel copy.
        var texture = new Texture2D(Mathf.Max(1, (int)(lifeTexture.width * progress)),lifeTexture.height);

        for (var i = 0; i < texture.height; i++){
            for (var j = 0; j < texture.width; j++) {
                texture.SetPixel(j,i, lifeTexture.GetPixel(j,i));
            }    
        }       
        
        texture.Apply();
        
        // The pivot sits at the middle of the left edge, so the bar stays anchored on the left as
        // it shrinks.
        return Sprite.Create(texture,new Rect(0,0,texture.width, texture.height), new Vector2(0,0.5f) );
    }
}
