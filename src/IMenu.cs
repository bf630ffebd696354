using UnityEngine;

/// <summary>
/// Base of every menu screen. A plain IMenu stands for a screen whose own script is not part of
/// these menus: it shows and hides its object, and back pops it.
/// </summary>
public class IMenu : MonoBehaviour
{
	public const float TWEEN_POSITION_TIME = 0.3f;

	public virtual void Show()
	{
		NGUITools.SetActive(gameObject, true);
	}

	public virtual void Hide()
	{
		NGUITools.SetActive(gameObject, false);
	}

	public virtual void OnBackButtonPressed()
	{
		NMenuManager.Manager.PopMenu();
	}
}
