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

    void Update(){
        // Rebuilds only when progress changes, because every rebuild allocates a new texture and
        // sprite.
        if(progress != lastProgress){
            lifeProgress.sprite = CreateNewLifeSprite();
            lastProgress = progress;
        }
    }

    Sprite CreateNewLifeSprite() {
        // The width is truncated. A 200-pixel texture at progress 0.37 gives a 74-pixel copy.
        var x = new Texture2D((int)(lifeTexture.width * progress),lifeTexture.height);

        for (var i = 0; i < x.height; i++){
            for (var j = 0; j < x.width; j++) {
                x.SetPixel(j,i, lifeTexture.GetPixel(j,i));
            }    
        }       
        
        x.Apply();
        
        // The pivot sits at the middle of the left edge, so the bar stays anchored on the left as
        // it shrinks.
        return Sprite.Create(x,new Rect(0,0,x.width, x.height), new Vector2(0,0.5f) );
    }
}
