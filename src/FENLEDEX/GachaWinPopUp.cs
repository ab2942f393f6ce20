using UnityEngine;
using UnityEngine.UI;

namespace FENLEDEX
{
    /// <summary>
    /// Shows a won prize. Gacha prizes (standalone false) end the current try when closed;
    /// redemption prizes (standalone true) only close.
    /// </summary>
    public class GachaWinPopUp : MonoBehaviour
    {
        public Image icon;
        public Text valueField;

        private bool standalone;

        public void Init(Sprite _icon, string _value, bool _standalone)
        {
            icon.sprite = _icon;
            valueField.text = _value;
            standalone = _standalone;
        }

        public void OnCloseClick()
        {
            SoundController.PlayOneShot("Button", 1f);
            Destroy(gameObject);
            if (!standalone)
            {
                GachaMenuController.Instance.EndTry();
            }
        }
    }
}
