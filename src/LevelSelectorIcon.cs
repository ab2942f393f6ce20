/*
 * One level tile in the level selector. Init fills the sprite, frame, name and number, parents the
 * tile to the grid, and locks or unlocks it; clicks and focus requests go to
 * LevelSelector.Instance. animateStars replays the star reveal one star at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LevelSelectorIcon : MonoBehaviour
{
    public Image frame, icon;
    public Text levelName, levelNum;
    public Image[] stars;
    public GameObject theLock;

    public int LevelIndex { get; private set; }
    public bool IsEnabled { get; private set; }

    public void Init(Sprite _icon, Sprite _farme, string _levelNameStr, int _levelNum, int starsNum, Transform gridRT, bool _enabled, bool isFocused)
    {
        LevelIndex = _levelNum;
        name = "Level_" + LevelIndex;
        IsEnabled = _enabled;

        icon.sprite = _icon;
        frame.sprite = _farme;
        levelName.text = _levelNameStr;
        levelNum.text = _levelNum.ToString();
        transform.SetParent(gridRT);
        transform.localScale = Vector3.one;

        // Tiles that are not focused shrink to 80%. The focused tile asks to be centred 0.2 s
        // later, so its anchoredPosition is read then rather than during Init.
        if (!isFocused)
        {
            transform.localScale *= 0.8f;
        }
        else
        {
            Invoke("RequestFocusOnThis", 0.2f);
        }

        // Locked levels stop here, so their stars stay hidden. starsNum must not exceed
        // stars.Length.
        if (!SetEnabled(_enabled))
            return;

        for (int i = 0; i < starsNum; i++)
            stars[i].gameObject.SetActive(true);
    }

    public void animateStars(int starsNum)
    {
        // Hides the first starsNum stars. The coroutine then shows them again one every half
        // second, firing each star's "play" trigger.
        for (int i = 0; i < starsNum; i++)
            stars[i].gameObject.SetActive(false);
        StartCoroutine(animateStarsDelayed(starsNum));
    }

    IEnumerator animateStarsDelayed(int starsNum)
    {
        for (int i = 0; i < starsNum; i++)
        {
            stars[i].gameObject.SetActive(true);
            stars[i].GetComponent<Animator>().SetTrigger("play");
            yield return new WaitForSeconds(0.5f);
        }
    }

    void RequestFocusOnThis()
    {
        LevelSelector.Instance.FocusCurrentLevel(LevelIndex, (transform as RectTransform).anchoredPosition.x);
    }

    public void OnLevelSelect()
    {
        LevelSelector.Instance.OnLevelSelect(this);
    }

    bool SetEnabled(bool _enabled) 
    {
        // A null material restores the default look. Disabled tiles put the map scene's greyscale
        // on the icon, the frame and every star, and show the lock.
        Material mat = _enabled? null  : MapSceneController.instance.grayScale;
        icon.material = frame.material = mat;

        for (int i = 0; i < stars.Length; i++)
            stars[i].material = mat;
        theLock.SetActive(!_enabled);
        return _enabled;
    }
}
