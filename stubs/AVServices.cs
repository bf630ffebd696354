// Stand-ins for the maker's Unity helpers (AVUtility, AVMsgBox) and for the outside services that
// the menus call: in-app billing (AVInAppUnity), adverts (AVAdwhirlManager) and analytics (Flurry).
// The tween is real; the alert, the advert and the analytics print what they are given; billing
// records the request and answers unpaid, so OnBought is never called from here.
using System;
using System.Collections;
using UnityEngine;

public static class AVUtility
{
	/// <summary>
	/// Moves the object's local position to the target over the time, easing in and out.
	/// </summary>
	public static void TweenPositionEaseInOut(GameObject target, float time, Vector3 position)
	{
		PlayerLoop.StartCoroutine(TweenPosition(target.transform, time, position));
	}

	static IEnumerator TweenPosition(Transform transform, float time, Vector3 position)
	{
		Vector3 start = transform.localPosition;
		for (float elapsed = 0; elapsed < time; elapsed += Time.deltaTime)
		{
			float t = elapsed / time;
			transform.localPosition = Vector3.Lerp(start, position, t * t * (3 - 2 * t));
			yield return null;
		}
		transform.localPosition = position;
	}
}

public static class AVMsgBox
{
	public static void Show(string title, string message)
	{
		Debug.Log("message box: " + title + ": " + message);
	}
}

public class AVInAppUnity
{
	public class Purchase
	{
		public readonly string ProductId;
		public Action OnBought;

		public Purchase(string productId) { ProductId = productId; }
	}

	public static AVInAppUnity Instance = new AVInAppUnity();

	public static Purchase DoubleCoinsPurchase = new Purchase("doublecoins");

	public void RequestPurchase(Purchase purchase)
	{
		Debug.Log("billing: " + purchase.ProductId + " requested, not paid");
	}
}

public class AVAdwhirlManager
{
	public static AVAdwhirlManager Instance = new AVAdwhirlManager();

	public void HideAdvert()
	{
		Debug.Log("advert hidden");
	}
}

public static class Flurry
{
	/// <summary>
	/// The parameters come in value, name pairs.
	/// </summary>
	public static void TrackEvent(string eventName, params string[] parameters)
	{
		string line = "Flurry: " + eventName;
		for (int i = 0; i + 1 < parameters.Length; i += 2)
			line += " " + parameters[i + 1] + "=" + parameters[i];
		Debug.Log(line);
	}
}
