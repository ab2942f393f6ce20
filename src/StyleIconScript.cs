using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fight style button: the weapon picture, up to three stars and the weapon level. The active style
/// is drawn at activeState scale, the other at inactiveState.
/// </summary>
public class StyleIconScript : MonoBehaviour
{
    public Vector3 activeState = new Vector3(1.3f, 1.3f, 1.3f);
    public Vector3 inactiveState = new Vector3(1f, 1f, 1f);

    public Image weaponImage;
    public Image star1, star2, star3;
    public Text levelField;

    /// <summary>
    /// A null picture path keeps the current sprite.
    /// </summary>
    public void UpdateIcon(int starsCount, string weaponPicPath, int level)
    {
        if (weaponPicPath != null)
        {
            weaponImage.sprite = Resources.Load<Sprite>(weaponPicPath);
        }

        Image[] stars = { star1, star2, star3 };
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].gameObject.SetActive(starsCount > i);
        }
        levelField.text = Localizator.Translate(Localizator.LEVEL_CAMCASE) + " " + level;
    }

    /// <summary>
    /// A null material draws the icon normally.
    /// </summary>
    public void SetActive(bool active, Material mat)
    {
        transform.localScale = active ? activeState : inactiveState;
        weaponImage.material = mat;
        star1.material = star2.material = star3.material = mat;
    }
}
