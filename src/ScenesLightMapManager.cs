/*
 * Provides lightmaps for the current level. On Awake it loads a texture from a resource path built
 * from the static LevelPrefabName, which has to be set before the component wakes. If found, the
 * texture becomes the scene's only far lightmap. LightMapBundle is a coroutine that downloads, or
 * takes from cache, a bundle for a level and lightmap index; it logs any error and does not apply
 * the result.
 */
using UnityEngine;
using System.Collections;

public class ScenesLightMapManager : MonoBehaviour {

	private const string LIGHT_MAP_KEY = "_LightMap_Far";
	public static string LevelPrefabName;

	void Awake() {
		var tex = Resources.Load<Texture2D>(LevelPrefabName + "/" + LevelPrefabName + LIGHT_MAP_KEY);
        if(tex != null)
        {   
            var lightmap = new LightmapData[] { new LightmapData() };
            lightmap[0].lightmapFar = tex;
            LightmapSettings.lightmaps = lightmap;
        }
    }
    
    public IEnumerator LightMapBundle(string levelName, int lightMapIndex) {

		Debug.Log("LevelName: " + levelName);
		Debug.Log("LightMaps index: " + lightMapIndex);

		string url = "http://assets.example/AssetBundles/android/lightmaps/" + levelName + "-lightmap-" + lightMapIndex + ".unity3d";

		Debug.Log("Url: " + url);
		
		// Version 1 is the cache version, so a cached copy is reused instead of downloading again.
		WWW www = WWW.LoadFromCacheOrDownload (url, 1);
		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError("LightMap Bundle Error" + www.error );
		}	
		www.Dispose();
	}
}
