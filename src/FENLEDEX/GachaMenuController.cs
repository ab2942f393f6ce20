/*
 * Runs the post-battle prize draw, with up to three tries: the first is free and the next two cost
 * premium currency. OnEnable loads the stage's GachaData JSON and derives the skill-point type
 * from the static stageNum. GetResult charges the try, calls Choose for a weighted random prize,
 * assigns skill-point types to the entries, and returns icon/value pairs for the prize and for the
 * entries not won. ShowPrizePopUp credits the prize through GivePrizeValue, and EndTry either
 * advances to the next try or leaves after the third.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FENLEDEX
{
    public class GachaMenuController : MonoBehaviour
    {
        public static GachaMenuController Instance { get; private set; }
        /// <summary>
        /// These are static so OpenScene can set them before the scene loads. Both are 1-based, and
        /// the level tables are indexed with levelNum - 1.
        /// </summary>
        public static int stageNum = 1;
        public static int levelNum = 1;

        private enum Tries { First, Second, Third }
        /// <summary>
        /// Starts at First, so each time the scene loads the player begins with the free try.
        /// </summary>
        private Tries _try;
        private SkillPointType currentSpType;
        private GachaData _gachaData;

        public Text goldChance;

        public GachaWinPopUp winPopUp;
        public Sprite[] spIcons;
        public Sprite goldIcon;
        public Button map;
        public GachaWinIcon winIconPrefab;

        public Text tryNumField, tryPriceField;
        public GameObject tryPriceIcon;

        private Gacha prize;

        public static void OpenScene(int _stageNum, int _levelNum)
        {
            stageNum = _stageNum;
            levelNum = _levelNum;
            Application.LoadLevel("GachaMenu");
        }

        void OnEnable()
        {
            Instance = this;
            TopGuiBarsManager.Instance.ShowCurrencyPanel();
            TopGuiBarsManager.Instance.UpdatePremiumCurrency();

            GameObject.Find("MapText").GetComponent<Text>().text = Localizator.Translate("MapText");

            // Data loading depends on LevelManager.instance, and the resource name is "GachaData"
            // followed by that manager's stageID.
            if (LevelManager.instance != null)
            {
                var currentStage = LevelManager.instance.stageID;
                string jsonName = "GachaData" + currentStage;
                Debug.Log("CurrentStage: " + currentStage);
                var jsonFile = Resources.Load<TextAsset>(jsonName);
                _gachaData = JsonConvert.DeserializeObject<GachaData>(jsonFile.text);
                Debug.Log("JSON Name: " + jsonName);

                // The type comes from the static stageNum: stage 1 maps to enum value 0, stage 2
                // to value 1, and so on.
                currentSpType = (SkillPointType)(stageNum - 1);

                UpdateTryNum();
            }
        }

        void UpdateTryNum()
        {
            // The first try shows the free-try text. Later tries show the translated try name
            // (Second or Third) followed by the cost text.
            tryNumField.text = _try == Tries.First ? Localizator.Translate("FreeTry") : Localizator.Translate(_try.ToString()) + Localizator.Translate("TryCost");
            tryPriceIcon.SetActive(_try != Tries.First);
            tryPriceField.text = _try == Tries.First ? string.Empty : GetTryPrice().ToString();

            // Each text field is resized to its preferred width so the label, coin icon and price
            // can be laid out end to end.
            tryNumField.GetComponent<RectTransform>().sizeDelta = new Vector2(tryNumField.preferredWidth, tryNumField.rectTransform.rect.height);
            tryPriceField.GetComponent<RectTransform>().sizeDelta = new Vector2(tryPriceField.preferredWidth, tryPriceField.rectTransform.rect.height);

            float iconWidth = tryPriceIcon.activeSelf ? tryPriceIcon.GetComponent<RectTransform>().rect.width : 0;
            float totalWidth = tryNumField.preferredWidth + iconWidth + tryPriceField.preferredWidth;
            // startPos centres the row inside TryPanel: a 300-wide panel holding a 200-wide row
            // gives 50. The icon's width counts toward the row only while the icon is active.
            float startPos = (GameObject.Find("TryPanel").GetComponent<RectTransform>().sizeDelta.x - totalWidth) / 2;

            float y = tryNumField.rectTransform.anchoredPosition.y;
            tryNumField.GetComponent<RectTransform>().anchoredPosition = new Vector2(startPos, y);
            tryPriceIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(startPos + tryNumField.rectTransform.rect.width, y);
            tryPriceField.GetComponent<RectTransform>().anchoredPosition = new Vector2(startPos + tryNumField.rectTransform.rect.width + tryPriceIcon.GetComponent<RectTransform>().rect.width, y);
        }

        public GachaVisualData GetResult(out List<GachaVisualData> visualDataList)
        {
            // A paid try reads its price back from the displayed price field. If the player can't
            // afford it, both the return value and the list are null and no draw happens.
            if (_try != Tries.First)
            {
                int price = int.Parse(tryPriceField.text);
                if (UserDataManager.Instance.CanBuyForGold(price))
                {
                    UserDataManager.Instance.WithdrawPremiumCurrency(price);
                }
                else
                {
                    visualDataList = null;
                    return null;
                }
            }

            prize = Choose();
            Debug.Log("Gacha num: " + (_gachaData.gachaList.IndexOf(prize) + 1) + " - Likelihood: " + prize.likelihoods[(int)_try] + " - Balans Coef: " + prize.balansCoef);

            // Each row of the selector lists 1-based positions in gachaList for one level; entries
            // at those positions get the next skill-point type.
            var selector = stageNum == 1 ? _gachaData.first_stage_SP_Types : _gachaData.other_stage_SP_Types;
            visualDataList = new List<GachaVisualData>();

            foreach (var gach in _gachaData.gachaList)
            {
                if (gach.type != GachaData.GachaType.gold)
                {
                    // A non-gold entry listed for this level gets currentSpType + 1, e.g. row {2}
                    // matches list index 1. An unlisted entry is set to currentSpType only when
                    // the prize is not gold, so after a gold prize it keeps the type it had
                    // before.
                    foreach (var i in selector[levelNum - 1])
                    {
                        if (_gachaData.gachaList.IndexOf(gach) == i - 1)
                        {
                            gach.spType = currentSpType + 1;
                            break;
                        }
                        else if (prize.type != GachaData.GachaType.gold)
                        {
                            gach.spType = currentSpType;
                        }
                    }
                }

                // The prize is left out, so the list holds only the entries that were not won.
                if (gach != prize)
                {
                    visualDataList.Add(new GachaVisualData(GetIcon(gach), GetValue(gach)));
                }
            }

            var prizeValue = GetValue(prize);
            // Only gold prizes are shared and logged to analytics.
            if (prize.type == GachaData.GachaType.gold)
            {
                ShareGold(prizeValue);
            }

            return new GachaVisualData(GetIcon(prize), prizeValue);
        }

        private void ShareGold(string val)
        {
            FacebookController.GachaWinGold(val);
            Dictionary<string, string> eventProps = new Dictionary<string, string>() { { "user", SystemInfo.deviceUniqueIdentifier }, { "price", val } };
            Analytics.Flurry.Instance.LogEvent("Gacha payments", eventProps);
        }

        Sprite GetIcon(Gacha g)
        {
            if (g.type != GachaData.GachaType.gold)
            {
                return spIcons[(int)g.spType];
            }
            return goldIcon;

        }

        public Gacha Choose()
        {
            var ranges = new Dictionary<KeyValuePair<int, int>, Gacha>();
            int currentVal = 0;
            foreach (var g in _gachaData.gachaList)
            {
                // Builds cumulative ranges from the current try's likelihoods. Likelihoods 30, 50
                // and 20 give 0–30, 30–80 and 80–100; the key's first part is read before the
                // compound assignment adds to currentVal.
                var key = new KeyValuePair<int, int>(currentVal, currentVal += g.likelihoods[(int)_try]);
                ranges.Add(key, g);
            }

            // The int overload of Range excludes its upper bound, so rnd runs from 0 to 100.
            // Because both bounds are inclusive, a boundary roll such as 30 matches two ranges,
            // and the first key enumerated wins. If the likelihoods sum to less than 100, a high
            // roll matches nothing and null is returned.
            var rnd = UnityEngine.Random.Range(0, 100 + 1);
            foreach (var range in ranges.Keys)
            {
                if (rnd >= range.Key && rnd <= range.Value)
                {
                    return ranges[range];
                }
            }

            return null;
        }

        public string GetValue(Gacha gacha)
        {
            var isSP = gacha.type == GachaData.GachaType.skillPoints;
            int finalValue;

            if (isSP)
            {
                // Scales the level's average SP by this entry's share of totalBalansCoef, then by
                // 100 and the stage number. Average 40, total 200, coef 5 and stage 2 give
                // 40/200*100*5*2 = 200.
                var sp = (float)_gachaData.averageSP_per_Levels[levelNum - 1] / _gachaData.totalBalansCoef * 100 * gacha.balansCoef * stageNum;
                finalValue = Mathf.RoundToInt(sp);
            }
            else
            {
                // Gold is the level's table value multiplied by the stage number.
                var gold = (float)_gachaData.gold_per_Levels[levelNum - 1] * stageNum;
                finalValue = Mathf.RoundToInt(gold);
            }

            return finalValue.ToString();
        }

        public void ShowPrizePopUp(GachaWinIcon winIcon)
        {
            // The amount is read back from the icon's first child text, so the credit is exactly
            // what GachaWinIcon.Init wrote there.
            var value = winIcon.transform.GetChild(0).GetComponent<Text>().text;
            var popUp = Instantiate(winPopUp) as GachaWinPopUp;
            popUp.Init(winIcon.GetComponent<Image>().sprite, value, false);
            Destroy(winIcon.gameObject);
            GivePrizeValue(int.Parse(value));
        }

        public void GivePrizeValue(int value)
        {
            // Credits by the prize stored in the last GetResult, not by the icon shown. Skill
            // points are added under the name of the prize's spType.
            if (prize.type != GachaData.GachaType.gold)
            {
                UserDataManager.Instance.AddSkillPoints(prize.spType.ToString(), value);
            }
            else
            {
                UserDataManager.Instance.AddPremiumCurrency(value);
                TopGuiBarsManager.Instance.UpdatePremiumCurrency();
                Debug.Log(Colored.Yellow("YOU RECIVED GOLD: " + value));
            }
        }

        public void EndTry()
        {
            ClearWinIcons();

            // The First and Second tries advance to the next try. Leaving First also enables the
            // map button and clears the material on its images. After the Third try the player
            // exits.
            if (_try != Tries.Third)
            {
                if (_try == Tries.First)
                {
                    map.enabled = true;
                    foreach (var img in map.GetComponentsInChildren<Image>())
                    {
                        img.material = null;
                    }
                }
                _try = (Tries)(1 + (int)_try);
                UpdateTryNum();
                return;
            }

            ExitGacha();
        }

        public int GetTryPrice()
        {
            // The divisor is 50 on the second try and 25 on the third. The try index is added
            // after the product: average 500 at stage 2 gives 1 + 10*2 = 21 on the second try and
            // 2 + 20*2 = 42 on the third.
            float price = _try == Tries.Second ? 50 : 25;
            return (int)_try + Mathf.RoundToInt(_gachaData.averageSP_per_Levels[levelNum - 1] / price) * stageNum;
        }

        void ClearWinIcons()
        {
            // Resets the scene for the next try: replays every particle system, makes every button
            // interactable and fires its "close" trigger, and destroys all win icons.
            foreach (var particleSys in FindObjectsOfType<ParticleSystem>())
            {
                particleSys.Play();
            }

            foreach (var btn in FindObjectsOfType<Button>())
            {
                btn.interactable = true;
                var anim = btn.GetComponent<Animator>();
                if (anim != null) { anim.SetTrigger("close"); }
            }

            foreach (var winIcon in FindObjectsOfType<GachaWinIcon>())
            {
                Destroy(winIcon.gameObject);
            }
        }

        public void ExitGacha()
        {
            SoundController.PlayOneShot("Button", 1f);
            UFE.BattleFinished();
        }

        public void AdroidBackButtonClick()
        {
            // The back button does nothing during the free first try.
            if (_try != Tries.First) { ExitGacha(); }
        }

    }
}
