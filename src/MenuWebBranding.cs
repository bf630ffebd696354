/*
 * Opens a fixed web address through Application.OpenURL.
 */
using UnityEngine;

public static class MenuWebBranding
{
	public static void OpenBox10Link()
	{
		Application.OpenURL("http://www.box10.com/");
	}
}
