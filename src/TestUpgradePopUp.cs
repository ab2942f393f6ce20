/*
 * Holds sample upgrade values set in the inspector. OpenUpgrade only stores FacebookButtonShare as
 * a callback, and that method just logs a message.
 */
using FENLEDEX;
using UnityEngine;
using UnityEngine.Events;

public class TestUpgradePopUp : MonoBehaviour
{
	public string PopUpTitle;

	public int lvl;
	public int pHealth;
	public int cHealth;
	public int pDamage;
	public int cDamage;

	public Sprite itemIcon;

	private UnityAction fbEvent;

	public void OpenUpgrade()
	{
		fbEvent = FacebookButtonShare;
	}

	public void FacebookButtonShare()
	{
		Debug.Log("Sharing with Facebook!");
	}
}
