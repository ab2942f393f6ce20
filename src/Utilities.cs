/*
 * Static helpers for time in whole seconds, formatting a seconds count, UI element width, platform
 * checks and toggling a named child.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class Utilities 
{
	public Utilities() { }

	public static long GetCurrentTimeSeconds(){
		// Whole seconds of local time counted from DateTime's zero tick. Values only mean
		// something compared with each other, and a time zone change between two readings shifts
		// the difference.
		return (System.DateTime.UtcNow.ToLocalTime().Ticks / System.TimeSpan.TicksPerSecond);  
	}

	public static long GetTimeShiftInSeconds(int secondsShift){
		return GetCurrentTimeSeconds() + secondsShift;
	}

	/// <summary>
	/// Builds a DateTime from the seconds, so hours wrap at 24: 90000 seconds shows hour 1. Without
	/// doubleZero nothing is padded, so 65 seconds with ":" gives "1:5".
	/// </summary>
	public static string GetHoursMinutesSecondsInStr(long seconds, string devider, bool showZeroHours = false, bool doubleZero = false, bool doubleMinZero = true) {
		DateTime t1 = new DateTime(seconds * TimeSpan.TicksPerSecond);
		string str = string.Empty;
		if (showZeroHours || t1.Hour != 0) {
			var hours = t1.Hour.ToString();
			// Only a zero hour gets two digits; 5 hours still shows "5".
			if (doubleZero && hours == "0")
				hours = "00";
			str += hours + devider;
		}
		
		var minets = t1.Minute.ToString();
		// With doubleZero, minutes (if doubleMinZero) and seconds are padded to two digits.
		// With doubleZero and ":", 3725 seconds gives "1:02:05".
		if (doubleZero && minets.Length == 1 && doubleMinZero)
			minets = "0" + minets;

		var seconds2 = t1.Second.ToString();
		if (doubleZero && seconds2.Length == 1)
			seconds2 = "0" + seconds2;

		str += minets + devider + seconds2;

		return str;
	}

	public static void SetElementWidth(Image element, float newWidth) {
		if (newWidth < 0) {
			newWidth = 0;
		}
		element.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);
	}

	public static int GetElementWidth(RectTransform element) {
		return (int)element.rect.width;
	}

	public static bool IsOnIOS()
	{
		return Application.platform == RuntimePlatform.IPhonePlayer;
	}

	public static bool IsOnAndroid()
	{
		return Application.platform == RuntimePlatform.Android;
	}

	/// <summary>
	/// True on any platform other than iOS and Android, such as the editor.
	/// </summary>
	public static bool IsLocalLaunch()
	{
		return ((!IsOnIOS()) && (!IsOnAndroid()));
	}

	public static void SetChildElementActive(GameObject gameObject, string elementName, bool flag) {
		// The child must exist, found by name among direct children or by a "/" path; otherwise
		// the next line throws on null.
		var childObject = gameObject.transform.FindChild(elementName);
		childObject.gameObject.SetActive(flag);
	}
}
