/*
 * A stage button on the map showing the stage number, name and won/total count, with a locked look
 * when disabled. Init stores the counts and calls SetEnabled, which applies the greyscale
 * material, the Lock child and the outline colours. Other code reads the state back through
 * IsLocationEnabled and GetLocationName.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapLocationIcon : MonoBehaviour {

    public int stageId { get; private set; }
    public int wonLevelsCount { get; private set; }
    public int totalLevelsCount { get; private set; }

    public Text locationName;
    public Text locationIndex;
    public Text starsText;

    public Image[] images;
    public Button button;

    public Color outlineColor;

    bool isEnabled = false;

    public void Init(int _stageId, string _locationName, int _wonStarsCount, int _totalStarsCount, bool _isEnabled)
    {
        stageId = _stageId;
        // The parameters named for stars are stored as level counts; the same values fill
        // starsText.
        wonLevelsCount = _wonStarsCount;
        totalLevelsCount = _totalStarsCount;

        starsText.text = _wonStarsCount + " / " + _totalStarsCount.ToString();
        locationName.text = _locationName;
        locationIndex.text = _stageId.ToString();

        SetEnabled(_isEnabled);
    }

    void SetEnabled(bool flag)
    {
        isEnabled = flag;

        for (int i = 0; i < images.Length; i++)
        {
            // Enabled images get a null material; disabled ones get the map scene's greyscale.
            images[i].material = flag ? null : MapSceneController.instance.grayScale;
        }

        Utilities.SetChildElementActive(this.gameObject, "Lock", !flag);

        var outilnes = GetComponentsInChildren<Outline>();

        foreach (var ol in outilnes)
        {
            // Outlines use outlineColor when the stage is enabled and black when it is locked.
            ol.effectColor = flag ? outlineColor : Color.black;
        }   
    }

    public bool IsLocationEnabled()
    {
        return isEnabled;
    }

    public string GetLocationName()
    {
        return locationName.text;
    }
}
