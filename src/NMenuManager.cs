using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the stack of open menus: the top one is shown, the ones it covers hidden. The device's
/// back key goes to the top menu.
/// </summary>
public class NMenuManager : MonoBehaviour
{
	public enum PurchaseResult
	{
		Allowed,
		NotEnoughCoins
	}

	public static NMenuManager Manager;

	/// <summary>
	/// How far right a menu's panel waits off screen before it slides in.
	/// </summary>
	public const float TabXOffscreenOffset = 960f;

	public IMenu CostumeMenu;
	public IMenu MoreCoinsMenu;
	public IMenu GetJarMenu;
	public ParticleSystem MenuParticles;

	List<IMenu> m_Menus = new List<IMenu>();

	void Awake()
	{
		Manager = this;
	}

	/// <summary>
	/// Every menu has run its own Start by now; none is open until one is pushed.
	/// </summary>
	void Start()
	{
		foreach (IMenu menu in FindObjectsOfType<IMenu>())
			menu.Hide();
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && m_Menus.Count > 0)
			m_Menus[m_Menus.Count - 1].OnBackButtonPressed();
	}

	public void PushMenu(IMenu menu)
	{
		if (m_Menus.Count > 0)
			m_Menus[m_Menus.Count - 1].Hide();

		m_Menus.Add(menu);
		menu.Show();
	}

	public void PopMenu()
	{
		m_Menus[m_Menus.Count - 1].Hide();
		m_Menus.RemoveAt(m_Menus.Count - 1);

		if (m_Menus.Count > 0)
			m_Menus[m_Menus.Count - 1].Show();
	}

	public void DisplayCostumePanel()
	{
		PushMenu(CostumeMenu);
	}

	public void DisplayMoreCoinsMenu()
	{
		PushMenu(MoreCoinsMenu);
	}

	public void DisplayGetJarMenu()
	{
		PushMenu(GetJarMenu);
	}

	/// <summary>
	/// Spends the coins when the player has enough; otherwise nothing changes. The caller saves.
	/// </summary>
	public PurchaseResult CanSpendAmountAndPurchase(int amount)
	{
		if (PlayerData.Coins < amount)
			return PurchaseResult.NotEnoughCoins;

		PlayerData.Coins -= amount;
		return PurchaseResult.Allowed;
	}

	public void FireMenuParticles(Vector3 position)
	{
		MenuParticles.transform.position = position;
		MenuParticles.Play();
	}
}
