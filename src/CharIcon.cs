/*
 * Builds one character-selection icon inside a grid and reports focus and clicks back to the
 * CharsSelector singleton. Init fills the sprite and name, records the index and id, shrinks icons
 * that are not focused, and greys out any icon that carries a status text.
 */
using UnityEngine;
using UnityEngine.UI;
using FENLEDEX;

public class CharIcon : MonoBehaviour
{
    public int CharIndex { get; private set; }
    public bool IsDisabled { get; private set; }
    public string CharacterName { get; private set; }
    public string CharacterID { get; private set; }

    public Image iconImg;
    public Text nameField;
    public Text statusField;

    public void Init(string _characterID, string charName, int index, RectTransform gridRT, bool isFocused, string charImage, string statusStr)
    {
        iconImg.sprite = Resources.Load<Sprite>(charImage);
        nameField.text = CharacterName = charName;
        CharIndex = index;
        CharacterID = _characterID;
        transform.SetParent(gridRT);
        transform.localScale = Vector3.one;

        // A focused icon keeps full scale and asks the selector to centre on it right away; every
        // other icon shrinks to 85%.
        if (isFocused)
        {
            RequestFocusOnThis();
        }
        else
        {
            transform.localScale *= 0.85f;
        }

        // Any non-null status marks the icon disabled, and the selector's shared greyscale
        // material goes on both the icon and its background Image.
        IsDisabled = statusStr != null;
        if (IsDisabled)
        {
            var bg = GetComponent<Image>();
            Material mat = CharsSelector.Instance.greyScale;
            iconImg.material = mat;
            bg.material = mat;

            // The exact text "Coming soon..." shows in white; any other status text shows in red.
            statusField.color = statusStr == "Coming soon..." ? Color.white : Color.red;
            statusField.text = statusStr;
        }
        else {
            statusField.text = string.Empty;

        }

    }

    void RequestFocusOnThis()
    {
        CharsSelector.Instance.FocusCurrentLevel(CharIndex, (transform as RectTransform).anchoredPosition.x);
    }

    public void OnCharIconClick()
    {
        CharsSelector.Instance.OnCharSelect(this);
    }
}
