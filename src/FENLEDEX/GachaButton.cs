/*
 * Runs one gacha draw when the button it sits on is clicked. It checks the gold price, asks
 * GachaMenuController for the main prize and the other results, and then animates them. The
 * clicked button's box gets the main prize icon, which after two seconds flies to the centre and
 * opens the prize popup. One second after the click, the other results go into the remaining
 * buttons' boxes in random order. All buttons under the grandparent are disabled and its particles
 * stopped, so no second draw can start during the animation.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using FENLEDEX;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace FENLEDEX
{
	/// <summary>
	/// Pairs the icon to move with its world-space target for FlightToCenter.
	/// </summary>
	internal class FlightIconData
	{
		public Transform dynamicIcon;
		public Vector3 destination;
		
		public FlightIconData(Transform _dynamicIcon, Vector3 _destination)
		{
			dynamicIcon = _dynamicIcon;
			destination = _destination;
		}
	}

	/// <summary>
	/// Компонент, который запускает Гачу при клике по определённой кнопке
	/// </summary>
	public class GachaButton : MonoBehaviour {

		/// <summary>
		/// Timer gain per second in FlightToCenter; at 1 the flight lasts about 1.1 seconds.
		/// </summary>
		private const float speed = 1f;

		void Start()
		{
			GetComponent<Button>().onClick.AddListener(() => { OnThisClick(); });
		}

		/// <summary>
		/// При клике по кнопке запускается анимация грани
		/// </summary>
		public void OnThisClick()
		{         
			Debug.Log ("Gacha Price: " + GachaMenuController.Instance.GetTryPrice ());
			// An empty price field skips the gold check; a filled one must hold an integer for
			// int.Parse.
			if(!string.IsNullOrEmpty(GachaMenuController.Instance.tryPriceField.text))
			{
				if(!UserDataManager.Instance.CanBuyForGold(int.Parse(GachaMenuController.Instance.tryPriceField.text)))
				{
					Debug.Log("Call PopUp money!!!");
					UnityAction yesAction = new UnityAction(YesCallBack);
					UnityAction noAction = new UnityAction(NoCallBack);
					// Without enough gold, a question popup opens whose yes button opens the shop,
					// and the draw does not start.
					PopUpCaller.ShowQuestionPopUp(Localizator.Translate("NotEnoughMoney"),
					                              Localizator.Translate("NotEnoughMoneyYes"), 
					                              Localizator.Translate("NotEnoughMoneyNo"), yesAction, noAction);
					return;
				}

			}

			List<GachaVisualData> visualDataList;
			// A null main prize ends the click before anything is disabled or animated.
			GachaVisualData mainPrize = GachaMenuController.Instance.GetResult(out visualDataList);
			if(mainPrize == null)
				return;

			foreach(Button button in transform.parent.parent.GetComponentsInChildren<Button>())
				button.interactable = false;
			
			foreach(ParticleSystem particle in transform.parent.parent.GetComponentsInChildren<ParticleSystem>())
				particle.Stop();


			StartCoroutine(FlightToCenter(
				new FlightIconData(
				CreateIcon(mainPrize, transform.parent).transform, 
				new Vector3(0f, 0f, transform.position.z - 14f))));

			StartCoroutine(DelayOther(visualDataList));
		}

		/// <summary>
		/// Создаёт иконку выигрыша гачи
		/// </summary>
		private static GameObject CreateIcon(GachaVisualData visualData, Transform parent)
		{
			// The icon sits at the parent's position moved one unit along z and is set to 80x80
			// with a centred pivot. It is placed first among the siblings, so UI draws it behind
			// them. The "open" trigger fires on the first Animator found on the parent or its
			// children.
			GachaWinIcon winIcon = Instantiate(GachaMenuController.Instance.winIconPrefab) as GachaWinIcon;
			winIcon.Init(visualData.icon, visualData.value);
			winIcon.transform.position = parent.position + Vector3.forward;
			winIcon.transform.SetParent(parent);
			winIcon.transform.SetAsFirstSibling();
			winIcon.GetComponent<RectTransform>().pivot = Vector2.one/2f;
			winIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(80, 80);
			winIcon.transform.localRotation = Quaternion.identity;
			winIcon.transform.localScale = Vector3.one;
			Animator openAnimation = winIcon.transform.parent.GetComponentInChildren<Animator>();
			if(openAnimation != null)
			{
				openAnimation.SetTrigger("open");
			}
			return winIcon.gameObject;
		}

		/// <summary>
		/// Анимация и создание иконок для других кубиков, сделаное в виде задания для анимации иконок выигрыша
		/// </summary>
		IEnumerator DelayOther(List<GachaVisualData> visualDataList)
		{
			float delayOtherOpening = 1f;
			yield return new WaitForSeconds(delayOtherOpening);

			// Result i goes to shuffled button i, so there must be at least as many other buttons
			// as results.
			List<GachaButton> otherButtons = FindObjectsOfType<GachaButton>().ToList();
			otherButtons.Remove(this);
			
			Shuffle(ref otherButtons);
			           
			for(int i = 0; i < visualDataList.Count; ++i)
			{
				CreateIcon(visualDataList[i], otherButtons[i].transform.parent);
				
				yield return new WaitForSeconds(Random.value * 0.1f);
			}
		}

		/// <summary>
		/// Метод для выстраивания других кубиков в случайном порядке для поочередного летания на главный
		/// </summary>
		private static void Shuffle(ref List<GachaButton> buttons)
		{
			// Swaps each slot with a random slot at or after it; the integer Random.Range excludes
			// its max, which makes this a Fisher–Yates shuffle.
			for(int i = 0; i < buttons.Count; i++)
			{
				GachaButton temp = buttons[i];
				var randomIndex = Random.Range(i, buttons.Count);
				buttons[i] = buttons[randomIndex];
				buttons[randomIndex] = temp;
			}
		}

		/// <summary>
		/// Анимация иконок выигрыша
		/// </summary>
		IEnumerator FlightToCenter(FlightIconData flightData)
		{
			// The icon prefab must have a ParticleSystem in its children.
			flightData.dynamicIcon.transform.GetComponentInChildren<ParticleSystem>().Play();
			
			float delay = 2f;
			yield return new WaitForSeconds(delay);
			
			
			// Moves the icon up to the grandparent while keeping its world position. Its Canvas
			// gets sorting order 5, so it draws over the other boxes while flying.
			flightData.dynamicIcon.transform.SetParent(flightData.dynamicIcon.transform.parent.parent, true);
			flightData.dynamicIcon.transform.SetAsLastSibling();
			flightData.dynamicIcon.GetComponent<Canvas>().overrideSorting = true;
			flightData.dynamicIcon.GetComponent<Canvas>().sortingOrder = 5;
			
			Vector3 initPos = flightData.dynamicIcon.position;
			Quaternion initRot = flightData.dynamicIcon.rotation;
			
			float timer = 0f;
			// The timer runs slightly past 1, and Lerp clamps at 1, so the icon ends exactly on
			// target. Holding the left mouse button snaps the position to the destination and ends
			// the loop, and the rotation keeps its value from the last step.
			while(timer < 1.1f)
			{
				flightData.dynamicIcon.position = Vector3.Lerp(initPos, flightData.destination, timer);
				flightData.dynamicIcon.rotation = Quaternion.Lerp(initRot, Quaternion.identity, timer);
				
				timer += Time.deltaTime * speed;
				
				yield return new WaitForEndOfFrame();
				
				if(Input.GetKey(KeyCode.Mouse0))
				{
					flightData.dynamicIcon.position = flightData.destination;
					timer = 2f;
				}
			}
			
			GachaMenuController.Instance.ShowPrizePopUp(flightData.dynamicIcon.gameObject.GetComponent<GachaWinIcon>());
		}

		void YesCallBack()
		{
			PopUpCaller.ClosePopUp();
			ShopController.OpenShop ();
		}

		void NoCallBack()
		{
			PopUpCaller.ClosePopUp();
		}
	}
}
