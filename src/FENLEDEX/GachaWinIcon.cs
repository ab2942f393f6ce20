/*
 * Displays one gacha result by setting the icon sprite and writing the value into its first
 * child's Text, which GachaMenuController later reads back. A result is treated as gold by
 * comparing its sprite with the controller's goldIcon, and gold is coloured yellow.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace FENLEDEX
{
    public class GachaWinIcon : MonoBehaviour
    {
        public void Init(Sprite _icon, string _value)
        {
            GetComponent<Image>().sprite = _icon;
            transform.GetChild(0).GetComponent<Text>().text = _value;

            if (_icon == GachaMenuController.Instance.goldIcon)
            {
                transform.GetChild(0).GetComponent<Text>().color = Color.yellow;
            }
        }
    }

}
