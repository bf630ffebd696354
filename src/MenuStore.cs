/*
 * Runs the in-game store menu. In Start it fixes the scroll panel's clipping, finds each product
 * row's child widgets and subscribes click handlers. Show refreshes every row's price, level bar
 * and description from PlayerData, then slides the panels in. Upgrade and consumable handlers ask
 * NMenuManager to spend coins; on success they increment the PlayerData counter, save, redraw the
 * row, fire particles and log an analytics event. Navigation buttons are ignored while a slide is
 * running; otherwise they slide the panels out and then run the next menu action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The row update methods dereference labels that FindChildren assigns in Start, so they rely on
/// Start having run before Show.
/// </summary>
public class MenuStore : IMenu
{
	public ButtonEventHandler BackButton;
	public ButtonEventHandler FreeCoinsButton;
	public ButtonEventHandler MoreCoinsButton;
	public ButtonEventHandler MoreGamesButton;
	/// <summary>
	/// Hidden on every Show; nothing in this class shows it again.
	/// </summary>
	public UISprite StoreAlert;
	
	public GameObject ScrollPanel;
	public GameObject ButtonParentObject;
	
	/// <summary>
	/// True while AnimatedShow or AnimatedHide is running. The navigation handlers ignore presses
	/// while it is set, so two hide sequences cannot overlap. Purchase handlers do not check it.
	/// </summary>
	bool m_Animating = false;
	
	/// <summary>
	/// Repositioned in Show after the double coins row is deactivated, so the table lays out
	/// without that row.
	/// </summary>
	public UITable ScrollTable;
	/// <summary>
	/// Slid between NMenuManager.TabXOffscreenOffset on x and the origin by the show and hide
	/// coroutines.
	/// </summary>
	public GameObject ScrollAnimatorParent;
	
	/// <summary>
	/// Serializable so ParentObject can be set in the inspector. FindChildren overwrites the widget
	/// fields from children it finds and leaves the others at their serialized values.
	/// </summary>
	[Serializable]
	public class StoreProduct
	{
		public GameObject ParentObject;
		public ButtonEventHandler OnClickHandler;
		public UILabel DescriptionLabel;
		public UILabel PriceLabel;
		public UILabel QuantityLabel;
		public UISprite UpgradeBar;
		public UISprite UpgradeText;
		public UISprite CoinIcon;
		
		/// <summary>
		/// OnClickHandler and DescriptionLabel are required: a missing "ItemDescriptionLabel" child
		/// throws on .gameObject. Every other child is optional, and if it is absent its field
		/// keeps whatever value it already had.
		/// </summary>
		public void FindChildren()
		{
			OnClickHandler = ParentObject.GetComponent<ButtonEventHandler>();
			DescriptionLabel = ParentObject.transform.FindChild("ItemDescriptionLabel").gameObject.GetComponent<UILabel>();
			
			Transform temp = ParentObject.transform.FindChild("PriceLabel");
			if (temp != null)
				PriceLabel = temp.gameObject.GetComponent<UILabel>();
				
			temp = ParentObject.transform.FindChild("UpgradeBarSprite");
			if (temp != null)
				UpgradeBar = temp.gameObject.GetComponent<UISprite>();
				
			temp = ParentObject.transform.FindChild("QuantityLabel");
			if (temp != null)
				QuantityLabel = temp.gameObject.GetComponent<UILabel>();
				
			temp = ParentObject.transform.FindChild("UpgradeTextSprite");
			if (temp != null)
				UpgradeText = temp.gameObject.GetComponent<UISprite>();
				
			temp = ParentObject.transform.FindChild("CoinIconSprite");
			if (temp != null)
				CoinIcon = temp.gameObject.GetComponent<UISprite>();
		}
		
		/// <summary>
		/// A price of zero or less hides the price label and coin icon, but the text is still
		/// written. Nothing in this class reactivates them, so a row hidden this way stays hidden
		/// when a positive price is set later.
		/// </summary>
		public void SetPrice(int price)
		{
			if (price <= 0 )
			{
				if (PriceLabel != null)
				{
					NGUITools.SetActive(PriceLabel.gameObject, false);
				}
				
				if (CoinIcon != null)
				{
					NGUITools.SetActive(CoinIcon.gameObject, false);
				}
			}
			
			if (PriceLabel != null)
			{
				// "N0" uses the current culture's group separator with no decimals, e.g. 12500
				// becomes "12,500" under an English culture.
				PriceLabel.text = price.ToString("N0");
			}
			AdjustCoinIcon();
		}
		
		public void AdjustCoinIcon()
		{
			if (ParentObject != null)
			{
				if (PriceLabel != null)
				{
					// The label's bounds relative to the row give its rendered width, and the icon
					// is placed that far to the left of the label's position and 2 units higher.
					// For example, a label at (100,0,0) that is 60 wide puts the icon at (40,2,0).
					Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(ParentObject.transform, PriceLabel.transform);
					
					if (CoinIcon != null)
						CoinIcon.transform.localPosition = PriceLabel.transform.localPosition - new Vector3(bounds.size.x, -2, 0);
				}
				else
				{
					Debug.LogWarning("MenuStore: PriceLabel was null for - " + ParentObject.name);
				}
			}
			else
			{
				Debug.LogWarning("MenuStore: ParentObject was null for unknown object");
			}
		}
		
		/// <summary>
		/// Unlike the other text setters this one does not reset localPosition, so a sprite already
		/// moved to (250,0,0) stays there.
		/// </summary>
		public void SetTextAsUpgrade()
		{
			UpgradeText.spriteName = "upgrade-text";
			UpgradeText.MakePixelPerfect();
		}
		
		/// <summary>
		/// SetPrice(0) hides the price and coin icon, so a fully upgraded row shows no cost.
		/// </summary>
		public void SetTextAsFullyUpgraded()
		{
			UpgradeText.spriteName = "fully-upgraded";
			UpgradeText.transform.localPosition = new Vector3(250, 0, 0);
			UpgradeText.MakePixelPerfect();
			SetPrice(0);
		}
		
		public void SetTextAsEquip()
		{
			UpgradeText.spriteName = "title-equip";
			UpgradeText.transform.localPosition = new Vector3(250, 0, 0);
			UpgradeText.MakePixelPerfect();
		}
		
		public void SetTextAsEquipped()
		{
			UpgradeText.spriteName = "title-equipped";
			UpgradeText.transform.localPosition = new Vector3(250, 0, 0);
			UpgradeText.MakePixelPerfect();
		}
		
		/// <summary>
		/// Builds the bar sprite name from the level using one of two naming schemes. With a max of
		/// 5 and level 3 the name is "upgrade-tabs-3-5d"; otherwise it is "upgrade-tab-amount7-3".
		/// Reaching the max level switches the text to fully upgraded, which also hides the price.
		/// </summary>
		public void SetLevel(int level)
		{
			if (GameConstants.UpgradeMaxLevel == 5)
			{
				UpgradeBar.spriteName = "upgrade-tabs-" + level + "-5d";
			}
			else
			{
				UpgradeBar.spriteName = "upgrade-tab-amount7-" + level;
			}
			
			if (level == GameConstants.UpgradeMaxLevel)
			{
				SetTextAsFullyUpgraded();
			}
			else
			{
				SetTextAsUpgrade();
			}
		}
		
		public void FireParticles()
		{
			if (QuantityLabel != null)
			{
				// Emits at the description label's world position, pulled 0.05 toward the camera
				// on z.
				NMenuManager.Manager.FireMenuParticles( DescriptionLabel.transform.position + new Vector3(0f, 0f, -0.05f));
			}
			else
			{
				NMenuManager.Manager.FireMenuParticles(DescriptionLabel.transform.position + new Vector3(0f, 0f, -0.05f));
			}
		}
		
	}
	
	/// <summary>
	/// Unlocked only through the in-app purchase callback. Show deactivates this row's object, but
	/// it is still updated.
	/// </summary>
	public StoreProduct DoubleCoinsProduct;
	
	public StoreProduct SlowTimeProduct;
	
	public StoreProduct SprintProduct;
	
	public StoreProduct InvincibilityProduct;
	
	public StoreProduct CoinMultiplierProduct;

	public StoreProduct MagnetProduct;

	public StoreProduct MultiCoinProduct;
	
	/// <summary>
	/// Consumables with counts. UpdateConsumables rewrites their quantity labels after every
	/// purchase.
	/// </summary>
	public StoreProduct DoubleJumpProduct;
	public StoreProduct ResurrectionProduct;
	public StoreProduct SuperResurrectionProduct;
	public StoreProduct BoostProduct;
	public StoreProduct SuperBoostProduct;
	
	/// <summary>
	/// One-time purchases stored as 0 or 1. Once owned, the matching consumable shows "UNLIMITED"
	/// and its buy handler does nothing.
	/// </summary>
	public StoreProduct PermaDoubleJumpProduct;
	public StoreProduct PermaBoostProduct;
	public StoreProduct PermaSuperBoostProduct;
	
	public ButtonEventHandler CostumesButtonHandler;
	
	void Awake()
	{
		// Assignment rather than +=, so this replaces any callback already set on the shared
		// purchase object.
		AVInAppUnity.DoubleCoinsPurchase.OnBought = OnDoubleCoinsIAPPurchased;
	}
	
	void Start()
	{
		UIPanel panelComponent = ScrollPanel.GetComponent<UIPanel>();
		
		Vector4 newClipRange = panelComponent.clipRange;
		
		// Sets the clip region's height (w) to 750 and its centre y to 25. ScrollToPosition later
		// uses this y value.
		newClipRange.w = 750;
		newClipRange.y = 25;
		
		Vector3 newPosition = ScrollPanel.transform.position;
		// Only the world y is zeroed; x and z keep their scene values.
		newPosition.y = 0;
		ScrollPanel.transform.position = newPosition;
		
		panelComponent.clipRange = newClipRange;
		
		BackButton.onTouchUpInside += BackButtonOnClick;
		MoreCoinsButton.onTouchUpInside += MoreCoinsButtonOnClick;
		FreeCoinsButton.onTouchUpInside += FreeCoinsButtonOnClick;
		MoreGamesButton.onTouchUpInside += OnMoreGamesClick;
		
		// Each FindChildren call must run before its subscription, because that call is what
		// assigns OnClickHandler.
		DoubleCoinsProduct.FindChildren();
		DoubleCoinsProduct.OnClickHandler.onTouchUpInside += DoubleCoinsButtonOnClick;
		
		SlowTimeProduct.FindChildren();
		SlowTimeProduct.OnClickHandler.onTouchUpInside += SlowTimeButtonOnClick;
		
		SprintProduct.FindChildren();
		SprintProduct.OnClickHandler.onTouchUpInside += SprintButtonOnClick;
		
		InvincibilityProduct.FindChildren();
		InvincibilityProduct.OnClickHandler.onTouchUpInside += InvincibilityButtonOnClick;
		
		CoinMultiplierProduct.FindChildren();
		CoinMultiplierProduct.OnClickHandler.onTouchUpInside += CoinMultiplierButtonOnClick;
		
		MagnetProduct.FindChildren();
		MagnetProduct.OnClickHandler.onTouchUpInside += MagnetButtonOnClick;
		
		MultiCoinProduct.FindChildren();
		MultiCoinProduct.OnClickHandler.onTouchUpInside += MultiCoinsButtonOnClick;
		
		DoubleJumpProduct.FindChildren();
		DoubleJumpProduct.OnClickHandler.onTouchUpInside += DoubleJumpButtonOnClick;
		
		ResurrectionProduct.FindChildren();
		ResurrectionProduct.OnClickHandler.onTouchUpInside += ResurrectionButtonOnClick;
		
		SuperResurrectionProduct.FindChildren();
		SuperResurrectionProduct.OnClickHandler.onTouchUpInside += SuperResurrectionButtonOnClick;
		
		BoostProduct.FindChildren();
		BoostProduct.OnClickHandler.onTouchUpInside += BoostButtonOnClick;
		
		SuperBoostProduct.FindChildren();
		SuperBoostProduct.OnClickHandler.onTouchUpInside += SuperBoostButtonOnClick;
		
		PermaDoubleJumpProduct.FindChildren();
		PermaDoubleJumpProduct.OnClickHandler.onTouchUpInside += PermaDoubleJumpButtonOnClick;
		
		PermaBoostProduct.FindChildren();
		PermaBoostProduct.OnClickHandler.onTouchUpInside += PermaBoostButtonOnClick;
		
		PermaSuperBoostProduct.FindChildren();
		PermaSuperBoostProduct.OnClickHandler.onTouchUpInside += PermaSuperBoostButtonOnClick;
		
		CostumesButtonHandler.onTouchUpInside += OnCostumesButtonPress;
		
		// These two texts are set once here; the Update methods never change them.
		DoubleJumpProduct.DescriptionLabel.text = "Press arrow-up while jumping" + System.Environment.NewLine + "for an extra jump in mid-air";
		ResurrectionProduct.DescriptionLabel.text = "Lasts for 30 seconds." + System.Environment.NewLine + "Press space to activate.";
	}
	
	void OnMoreGamesClick(System.Object sender, EventArgs e)
	{
		MenuWebBranding.OpenBox10Link();
	}
	
	void OnCostumesButtonPress(System.Object sender, EventArgs e)
	{
		if (!m_Animating)
		{
			AudioManager.PlayMenuForward();
			// The delegate runs only after both slide-out tweens finish, and m_Animating stays
			// true while it runs.
			StartCoroutine(AnimatedHide(delegate{
				NMenuManager.Manager.DisplayCostumePanel();
				Flurry.TrackEvent("OpenCostumes", "Store", "Location");
			}));
		}
	}
	
	/// <summary>
	/// The double coins row is deactivated before ScrollTable.Reposition so the table closes the
	/// gap. The coin buttons and alert are deactivated on every Show, after the show animation has
	/// been started.
	/// </summary>
	public override void Show()
	{
		base.Show();

		NGUITools.SetActive(ScrollPanel, true);
		NGUITools.SetActive(DoubleCoinsProduct.ParentObject, false);

		ScrollTable.Reposition();
		
		UpdateSlowTimeProduct();
		UpdateSprintProduct();
		UpdateInvincibilityProduct();
		UpdateCoinMultiplierProduct();
		UpdateMagnetProduct();
		UpdateMultiCoinsProduct();
		
		UpdateConsumables();
		UpdateDoubleCoinsProduct();
		
		// Called on every Show of the store.
		AVAdwhirlManager.Instance.HideAdvert();
		
		CheckForStoreBasedAchievements();
		
		StartCoroutine(AnimatedShow());
		
		NGUITools.SetActive(FreeCoinsButton.gameObject, false);
		NGUITools.SetActive(MoreCoinsButton.gameObject, false);
		NGUITools.SetActive(StoreAlert.gameObject, false);
	}
	
	/// <summary>
	/// Multiplies position by a fixed factor to get the vertical drag amount, then sets the panel's
	/// local position to x -160 and y equal to the negated clip centre. With the clip y of 25 set
	/// in Start this gives (-160,-25,0).
	/// </summary>
	public void ScrollToPosition(int position)
	{
		UIDraggablePanel panel = ScrollPanel.GetComponent<UIDraggablePanel>();
		panel.SetDragAmount(0, 0.0002752546f * position, true);
		
		ScrollPanel.transform.localPosition = new Vector3(-160, -ScrollPanel.GetComponent<UIPanel>().clipRange.y, 0);
	}
	
	/// <summary>
	/// Snaps both parts offscreen, slides the scroll area in, and starts the buttons a third of the
	/// tween time later. For a tween time of 0.3 s, the buttons start at 0.1 s and the flag clears
	/// at 0.4 s, after 4/3 of the tween time in total.
	/// </summary>
	IEnumerator AnimatedShow()
	{
		m_Animating = true;
		ResetTransformsForAnimation();
		
		AVUtility.TweenPositionEaseInOut(ScrollAnimatorParent, TWEEN_POSITION_TIME, Vector3.zero);
		
		yield return new WaitForSeconds(TWEEN_POSITION_TIME/3f);
		
		AVUtility.TweenPositionEaseInOut(ButtonParentObject, TWEEN_POSITION_TIME, Vector3.zero);
		
		yield return new WaitForSeconds(TWEEN_POSITION_TIME);
		
		m_Animating = false;
	}
	
	/// <summary>
	/// These are the same positions AnimatedHide tweens to, so show and hide mirror each other.
	/// </summary>
	void ResetTransformsForAnimation()
	{
		ButtonParentObject.transform.localPosition = new Vector3(0, -240, 0);
		ScrollAnimatorParent.transform.localPosition = new Vector3(NMenuManager.TabXOffscreenOffset, 0, 0);
	}
	
	/// <summary>
	/// Runs in the reverse order of AnimatedShow: buttons drop first, then the scroll area leaves.
	/// finishAction runs before achievements are checked and before the flag clears.
	/// </summary>
	IEnumerator AnimatedHide(Action finishAction)
	{
		m_Animating = true;
		
		AVUtility.TweenPositionEaseInOut(ButtonParentObject, TWEEN_POSITION_TIME, new Vector3(0, -240, 0));
		
		yield return new WaitForSeconds(TWEEN_POSITION_TIME/3f);
		
		AVUtility.TweenPositionEaseInOut(ScrollAnimatorParent, TWEEN_POSITION_TIME, new Vector3(NMenuManager.TabXOffscreenOffset, 0, 0));
		
		yield return new WaitForSeconds(TWEEN_POSITION_TIME);
		
		finishAction.Invoke();
		CheckForStoreBasedAchievements();
		m_Animating = false;
	}
	
	void UpdateDoubleCoinsProduct()
	{
		// The secure int under "dblCoins" is 1 once the in-app purchase has been applied; any
		// other value leaves the row unchanged.
		bool boughtDouble = PlayerData.GetIntSecure("dblCoins") == 1;
		

		if (boughtDouble == true)
		{
			DoubleCoinsProduct.SetTextAsFullyUpgraded();
		}
	}
	

	/// <summary>
	/// The level indexes both the price and length arrays, so each array needs an entry for every
	/// level up to UpgradeMaxLevel. SetLevel runs after SetPrice, so at the max level it hides the
	/// price that was just written.
	/// </summary>
	void UpdateSlowTimeProduct()
	{
		int level = PlayerData.TimeSlow;
		
		SlowTimeProduct.SetPrice(PlayerData.TimeSlowPrices[level]);
		if (level == 0)
		{
			SlowTimeProduct.DescriptionLabel.text = "Unlock the Time Slow powerup." + System.Environment.NewLine + "Slows time when picked up.";
		}
		else
		{
			// The cast truncates, e.g. 7.8 seconds is shown as "7".
			SlowTimeProduct.DescriptionLabel.text = "Slows time when picked up." + System.Environment.NewLine + "Slows time for " + ((int)PlayerData.TimeSlowLengths[level]).ToString() + " seconds.";
		}
		
		SlowTimeProduct.SetLevel(level);
	}
	
	void UpdateSprintProduct()
	{
		int level = PlayerData.Sprint;
		
		SprintProduct.SetPrice(PlayerData.SprintPrices[level]);
		if (level == 0)
		{
			SprintProduct.DescriptionLabel.text = "Unlock the Sprint pickup." + System.Environment.NewLine + "Be invincible and move quickly.";
		}
		else
		{
			SprintProduct.DescriptionLabel.text = "Sprint on pickup." + System.Environment.NewLine + "Lasts for " + PlayerData.SprintDistances[level].ToString() + " meters.";
		}
		
		SprintProduct.SetLevel(level);
		
	}
	
	void UpdateInvincibilityProduct()
	{
		int level = PlayerData.Invincibility;
		
		InvincibilityProduct.SetPrice(PlayerData.InvincibilityPrices[level]);
		if (level == 0)
		{
			InvincibilityProduct.DescriptionLabel.text = "Unlock the Invincibility pickup." + System.Environment.NewLine + "Bypass any obstacle while in use.";
		}
		else
		{
			InvincibilityProduct.DescriptionLabel.text = "Become invincible on pickup." + System.Environment.NewLine + "Lasts for " + PlayerData.InvincibilityDistances[level].ToString() + " meters.";
		}
		
		InvincibilityProduct.SetLevel(level);
	}
	
	void UpdateCoinMultiplierProduct()
	{
		int level = PlayerData.CoinMultiplier;
		
		CoinMultiplierProduct.SetPrice(PlayerData.CoinMultiplierPrices[level]);
		if (level == 0)
		{
			CoinMultiplierProduct.DescriptionLabel.text = "Unlock the Coin Multiplier pickup." + System.Environment.NewLine + "Multiplies current coins when used.";
		}
		else
		{
			// The amount is shown as a rounded percentage, e.g. 1.5 becomes "150%".
			CoinMultiplierProduct.DescriptionLabel.text = "Multiply coins on pickup." + System.Environment.NewLine + "Multiplies by " + Mathf.RoundToInt(PlayerData.CoinMultiplierAmounts[level] * 100.0f).ToString() + "%.";
		}
		
		CoinMultiplierProduct.SetLevel(level);
	}
	
	
	void UpdateMagnetProduct()
	{
		int level = PlayerData.Magnet;
		
		MagnetProduct.SetPrice(PlayerData.MagnetPrices[level]);
		
		if (level == 0)
		{
			MagnetProduct.DescriptionLabel.text = "Unlock the Magnet powerup." + System.Environment.NewLine + "Draws coins towards you.";
		}
		else
		{
			MagnetProduct.DescriptionLabel.text = "Draws coins to you when picked up." + System.Environment.NewLine + "Active for " + ((int)PlayerData.MagnetLengths[level]).ToString() + " seconds.";
		}
		
		MagnetProduct.SetLevel(level);
	}
	
	void UpdateMultiCoinsProduct()
	{
		// Copies the purchased level into GameData on every refresh of this row.
		GameData.TripleValueLevel = PlayerData.TripleValue;
		
		int level = PlayerData.TripleValue;
		
		MultiCoinProduct.SetPrice(PlayerData.TripleValuePrices[level]);
		
		// A level outside 0 to 10 matches no case, and the previous description text stays.
		switch(level)
		{
		case 0:
			MultiCoinProduct.DescriptionLabel.text = "Adds double value coins\nafter 2,000m.";
			break;
		
		case 1:
			MultiCoinProduct.DescriptionLabel.text = "Adds double value coins\nafter 2,000m.";
			break;
			
		case 2:
			MultiCoinProduct.DescriptionLabel.text = "Adds double value coins\nafter 1,500m.";
			break;
			
		case 3:
			MultiCoinProduct.DescriptionLabel.text = "Adds triple value coins\nafter 2,000m.";
			break;
			
		case 4:
			MultiCoinProduct.DescriptionLabel.text = "Adds triple value coins\nafter 1,500m.";
			break;
			
		case 5:
			MultiCoinProduct.DescriptionLabel.text = "Adds triple value coins\nafter 1,000m.";
			break;
			
		case 6:
			MultiCoinProduct.DescriptionLabel.text = "Adds triple value coins\nafter 750m.";
			break;
			
		case 7:
			MultiCoinProduct.DescriptionLabel.text = "Adds triple value coins\nafter 500m.";
			break;
			
		case 8:
			MultiCoinProduct.DescriptionLabel.text = "Adds triple value coins\nafter 1,000m.";
			break;
			
		case 9:
			MultiCoinProduct.DescriptionLabel.text = "Adds triple value coins\nafter 1,000m.";
			break;
			
		case 10:
			MultiCoinProduct.DescriptionLabel.text = "Adds triple value coins\nafter 1,000m.";
			break;
			
		}
		
		MultiCoinProduct.SetLevel(level);
	}
	
	/// <summary>
	/// Rewrites every consumable count and the state of the three one-time rows. It is called after
	/// each consumable or one-time purchase as well as from Show.
	/// </summary>
	void UpdateConsumables()
	{
		
		//it's unlimited if they have it
		DoubleJumpProduct.QuantityLabel.text = "QUANTITY: " + ((PlayerData.PermaDoubleJump == 1) ? "UNLIMITED" : PlayerData.DoubleJump.ToString("N0"));
		
		ResurrectionProduct.QuantityLabel.text = "QUANTITY: " + (PlayerData.Resurrection.ToString("N0"));
		SuperResurrectionProduct.QuantityLabel.text = "QUANTITY: " + (PlayerData.SuperResurrection.ToString("N0"));
		
		BoostProduct.QuantityLabel.text = "QUANTITY: " + ((PlayerData.PermaBoost == 1) ? "UNLIMITED" : PlayerData.Boost.ToString("N0"));
		SuperBoostProduct.QuantityLabel.text = "QUANTITY: " + ((PlayerData.PermaSuperBoost == 1) ? "UNLIMITED" : PlayerData.SuperBoost.ToString("N0"));
		
		
		// When owned, the price is zeroed before SetTextAsFullyUpgraded, which also sets it to
		// zero; this hides the price and coin icon.
		if (PlayerData.PermaDoubleJump == 1)
		{
			PermaDoubleJumpProduct.SetPrice(0);
			PermaDoubleJumpProduct.SetTextAsFullyUpgraded();
		}
		else
		{
			PermaDoubleJumpProduct.SetPrice(PlayerData.PermaDoubleJumpPrice);
		}

		if (PlayerData.PermaBoost == 1)
		{
			PermaBoostProduct.SetPrice(0);
			PermaBoostProduct.SetTextAsFullyUpgraded();
		}
		else
		{
			PermaBoostProduct.SetPrice(PlayerData.PermaBoostPrice);
		}
		
		if (PlayerData.PermaSuperBoost == 1)
		{
			PermaSuperBoostProduct.SetPrice(0);
			PermaSuperBoostProduct.SetTextAsFullyUpgraded();
		}
		else
		{
			PermaSuperBoostProduct.SetPrice(PlayerData.PermaSuperBoostPrice);
		}
		
		PermaDoubleJumpProduct.AdjustCoinIcon();
		PermaBoostProduct.AdjustCoinIcon();
		PermaSuperBoostProduct.AdjustCoinIcon();

	}
	
	void CheckForStoreBasedAchievements()
	{
		AchievementData.CheckAchievements();
	}
	
	/// <summary>
	/// Only asks for the in-app purchase. The unlock happens later in OnDoubleCoinsIAPPurchased,
	/// and nothing happens if AVInAppUnity.Instance is null.
	/// </summary>
	void DoubleCoinsButtonOnClick(System.Object sender, EventArgs e)
	{
		AudioManager.PlayMenuForward();
		
		if (AVInAppUnity.Instance != null)
		{
			AVInAppUnity.Instance.RequestPurchase(AVInAppUnity.DoubleCoinsPurchase);
		}
	}
	
	private void OnDoubleCoinsIAPPurchased()
	{
		// Repeated callbacks return here once the flag is 1, so the sound, save and message happen
		// only once.
		if(PlayerData.GetIntSecure("dblCoins") == 1) return;
		
		AudioManager.PlayShopUpgrade();
		
		PlayerData.SetIntSecure("dblCoins", 1);
		
		PlayerData.SaveAll();
		
		UpdateDoubleCoinsProduct();
		
		AVMsgBox.Show("Double Coins", "You'll now receive double coins when collecting them in-game!");
	}

	/// <summary>
	/// All upgrade handlers share this pattern. They read the price at the current level, spend the
	/// coins, then increment, save, redraw and log the new level. For example, buying at level 2
	/// charges TimeSlowPrices[2] and logs "PowerupBoughtLevel3".
	/// </summary>
	void SlowTimeButtonOnClick(System.Object sender, EventArgs e)
	{
		// Equivalent to TimeSlow < UpgradeMaxLevel, so no purchase is attempted at the max level.
		if (PlayerData.TimeSlow <= GameConstants.UpgradeMaxLevel - 1)
		{
			int buyAmount = PlayerData.TimeSlowPrices[PlayerData.TimeSlow];
			NMenuManager.PurchaseResult result = NMenuManager.Manager.CanSpendAmountAndPurchase(buyAmount);
			
			if (result == NMenuManager.PurchaseResult.Allowed)
			{
				PlayerData.TimeSlow++;
				PlayerData.SaveAll();
				
				UpdateSlowTimeProduct();
				
				SlowTimeProduct.FireParticles();
				Flurry.TrackEvent("PowerupBoughtLevel"+PlayerData.TimeSlow, "SlowTime", "Item");
			}
			else
			{

			}
		}
		else
		{
		
		}	
	}

	/// <summary>
	/// Same flow as SlowTimeButtonOnClick, using the Sprint level and prices.
	/// </summary>
	void SprintButtonOnClick(System.Object sender, EventArgs e)
	{
		if (PlayerData.Sprint <= GameConstants.UpgradeMaxLevel - 1)
		{
			int buyAmount = PlayerData.SprintPrices[PlayerData.Sprint];
			NMenuManager.PurchaseResult result = NMenuManager.Manager.CanSpendAmountAndPurchase(buyAmount);
			
			if (result == NMenuManager.PurchaseResult.Allowed)
			{
				PlayerData.Sprint++;
				PlayerData.SaveAll();
				
				UpdateSprintProduct();
				
				SprintProduct.FireParticles();
				Flurry.TrackEvent("PowerupBoughtLevel"+PlayerData.Sprint, "Sprint", "Item");
			}
			else
			{
			}
		}
		else
		{
		
		}		
	}

	/// <summary>
	/// Same flow as SlowTimeButtonOnClick, using the Invincibility level and prices.
	/// </summary>
	void InvincibilityButtonOnClick(System.Object sender, EventArgs e)
	{
		if (PlayerData.Invincibility <= GameConstants.UpgradeMaxLevel - 1)
		{
			int buyAmount = PlayerData.InvincibilityPrices[PlayerData.Invincibility];
			NMenuManager.PurchaseResult result = NMenuManager.Manager.CanSpendAmountAndPurchase(buyAmount);
			
			if (result == NMenuManager.PurchaseResult.Allowed)
			{
				PlayerData.Invincibility++;
				PlayerData.SaveAll();
				
				UpdateInvincibilityProduct();
				
				InvincibilityProduct.FireParticles();
				Flurry.TrackEvent("PowerupBoughtLevel"+PlayerData.Invincibility, "Invincibility", "Item");
			}
			else
			{
			}
		}
		else
		{
		
		}		
	}

	/// <summary>
	/// Same flow as SlowTimeButtonOnClick, using the CoinMultiplier level and prices.
	/// </summary>
	void CoinMultiplierButtonOnClick(System.Object sender, EventArgs e)
	{
		if (PlayerData.CoinMultiplier <= GameConstants.UpgradeMaxLevel - 1)
		{
			int buyAmount = PlayerData.CoinMultiplierPrices[PlayerData.CoinMultiplier];
			NMenuManager.PurchaseResult result = NMenuManager.Manager.CanSpendAmountAndPurchase(buyAmount);
			
			if (result == NMenuManager.PurchaseResult.Allowed)
			{
				PlayerData.CoinMultiplier++;
				PlayerData.SaveAll();
				
				UpdateCoinMultiplierProduct();
				
				CoinMultiplierProduct.FireParticles();
				Flurry.TrackEvent("PowerupBoughtLevel"+PlayerData.CoinMultiplier, "Coin Multiplier", "Item");
			}
			else
			{
			}
		}
		else
		{
		
		}		
	}
	
	/// <summary>
	/// Same flow as SlowTimeButtonOnClick, using the Magnet level and prices.
	/// </summary>
	void MagnetButtonOnClick(System.Object sender, EventArgs e)
	{
		if (PlayerData.Magnet <= GameConstants.UpgradeMaxLevel - 1)
		{
			int buyAmount = PlayerData.MagnetPrices[PlayerData.Magnet];
			NMenuManager.PurchaseResult result = NMenuManager.Manager.CanSpendAmountAndPurchase(buyAmount);
			
			if (result == NMenuManager.PurchaseResult.Allowed)
			{
				PlayerData.Magnet++;
				PlayerData.SaveAll();
				
				UpdateMagnetProduct();
				
				MagnetProduct.FireParticles();
				Flurry.TrackEvent("PowerupBoughtLevel"+PlayerData.Magnet, "Magnet", "Item");
			}
			else
			{
			}
		}
		else
		{
		
		}		
	}
	
	void MultiCoinsButtonOnClick(System.Object sender, EventArgs e)
	{
		// Capped by GameConstants.UpgradeMaxLevel like the other upgrades, even though the
		// description switch has text up to level 10.
		if (PlayerData.TripleValue <= GameConstants.UpgradeMaxLevel - 1)
		{
			int buyAmount = PlayerData.TripleValuePrices[PlayerData.TripleValue];
			NMenuManager.PurchaseResult result = NMenuManager.Manager.CanSpendAmountAndPurchase(buyAmount);
			
			if (result == NMenuManager.PurchaseResult.Allowed)
			{
				PlayerData.TripleValue++;
				PlayerData.SaveAll();
				
				UpdateMultiCoinsProduct();
				
				MultiCoinProduct.FireParticles();
				Flurry.TrackEvent("PowerupBoughtLevel"+PlayerData.TripleValue, "Multi Coins", "Item");
			}
		}
		else
		{
			
		}
	}

	/// <summary>
	/// The price is flat and the count can grow without limit, but buying stops once the one-time
	/// double jump is owned.
	/// </summary>
	void DoubleJumpButtonOnClick(System.Object sender, EventArgs e)
	{
		if (PlayerData.PermaDoubleJump == 0)
		{
			int buyAmount = PlayerData.DoubleJumpPrice;
			NMenuManager.PurchaseResult result = NMenuManager.Manager.CanSpendAmountAndPurchase(buyAmount);
			
			if (result == NMenuManager.PurchaseResult.Allowed)
			{
				PlayerData.DoubleJump++;
				PlayerData.SaveAll();
				
				UpdateConsumables();
				
				DoubleJumpProduct.FireParticles();
				Flurry.TrackEvent("ConsumableBought", "Double Jump", "Item");
			}
			else
			{
			}
		}
		else
		{
		
		}
	}

	void ResurrectionButtonOnClick(System.Object sender, EventArgs e)
	{
		// No ownership check or cap: every allowed purchase adds one.
		int buyAmount = PlayerData.ResurrectionPrice;
		NMenuManager.PurchaseResult result = NMenuManager.Manager.CanSpendAmountAndPurchase(buyAmount);
		
		if (result == NMenuManager.PurchaseResult.Allowed)
		{
			PlayerData.Resurrection++;
			PlayerData.SaveAll();
			
			UpdateConsumables();
			
			ResurrectionProduct.FireParticles();
			Flurry.TrackEvent("ConsumableBought", "Resurrection", "Item");
		}
		else
		{
		}
	}

	void SuperResurrectionButtonOnClick(System.Object sender, EventArgs e)
	{
		int buyAmount = PlayerData.SuperResurrectionPrice;
		NMenuManager.PurchaseResult result = NMenuManager.Manager.CanSpendAmountAndPurchase(buyAmount);
		
		if (result == NMenuManager.PurchaseResult.Allowed)
		{
			PlayerData.SuperResurrection++;
			PlayerData.SaveAll();
			
			UpdateConsumables();
			
			SuperResurrectionProduct.FireParticles();
			Flurry.TrackEvent("ConsumableBought", "Super Resurrection", "Item");
		}
		else
		{
		}
	}

	void BoostButtonOnClick(System.Object sender, EventArgs e)
	{
		// Blocked once PermaBoost is owned, because UpdateConsumables then shows the count as
		// unlimited.
		if (PlayerData.PermaBoost == 0)
		{
			int buyAmount = PlayerData.BoostPrice;
			NMenuManager.PurchaseResult result = NMenuManager.Manager.CanSpendAmountAndPurchase(buyAmount);
			
			if (result == NMenuManager.PurchaseResult.Allowed)
			{
				PlayerData.Boost++;
				PlayerData.SaveAll();
				
				UpdateConsumables();
				
				BoostProduct.FireParticles();
				Flurry.TrackEvent("ConsumableBought", "Boost", "Item");
			}
			else
			{
			}
		}
		else
		{
		
		}
	}

	void SuperBoostButtonOnClick(System.Object sender, EventArgs e)
	{
		// Blocked once PermaSuperBoost is owned, for the same reason as Boost.
		if (PlayerData.PermaSuperBoost == 0)
		{
			int buyAmount = PlayerData.SuperBoostPrice;
			NMenuManager.PurchaseResult result = NMenuManager.Manager.CanSpendAmountAndPurchase(buyAmount);
			
			if (result == NMenuManager.PurchaseResult.Allowed)
			{
				PlayerData.SuperBoost++;
				PlayerData.SaveAll();
				
				UpdateConsumables();
				
				SuperBoostProduct.FireParticles();
				Flurry.TrackEvent("ConsumableBought", "Super Boost", "Item");
			}
			else
			{
			}
		}
		else
		{
		
		}
	}
	
	/// <summary>
	/// Raises the flag from 0 to 1. The UpdateConsumables call that follows switches the double
	/// jump count to "UNLIMITED" and marks this row fully upgraded.
	/// </summary>
	void PermaDoubleJumpButtonOnClick(System.Object sender, EventArgs e)
	{
		if (PlayerData.PermaDoubleJump == 0)
		{
			int buyAmount = PlayerData.PermaDoubleJumpPrice;
			NMenuManager.PurchaseResult result = NMenuManager.Manager.CanSpendAmountAndPurchase(buyAmount);
			
			if (result == NMenuManager.PurchaseResult.Allowed)
			{
				PlayerData.PermaDoubleJump++;
				PlayerData.SaveAll();
				
				UpdateConsumables();
				
				PermaDoubleJumpProduct.FireParticles();
				Flurry.TrackEvent("PermaDoubleJumpBought");
			}
			else
			{
			}
		}
		else
		{
		
		}
	}

	/// <summary>
	/// Same flow as PermaDoubleJumpButtonOnClick, for the boost flag.
	/// </summary>
	void PermaBoostButtonOnClick(System.Object sender, EventArgs e)
	{
		if (PlayerData.PermaBoost == 0)
		{
			int buyAmount = PlayerData.PermaBoostPrice;
			NMenuManager.PurchaseResult result = NMenuManager.Manager.CanSpendAmountAndPurchase(buyAmount);
			
			if (result == NMenuManager.PurchaseResult.Allowed)
			{
				PlayerData.PermaBoost++;
				PlayerData.SaveAll();
				
				UpdateConsumables();
				
				PermaBoostProduct.FireParticles();
				Flurry.TrackEvent("PermaBoostBought");
			}
			else
			{
			}
		}
		else
		{
		
		}
	}

	/// <summary>
	/// Same flow as PermaDoubleJumpButtonOnClick, for the super boost flag.
	/// </summary>
	void PermaSuperBoostButtonOnClick(System.Object sender, EventArgs e)
	{
		if (PlayerData.PermaSuperBoost == 0)
		{
			int buyAmount = PlayerData.PermaSuperBoostPrice;
			NMenuManager.PurchaseResult result = NMenuManager.Manager.CanSpendAmountAndPurchase(buyAmount);
			
			if (result == NMenuManager.PurchaseResult.Allowed)
			{
				PlayerData.PermaSuperBoost++;
				PlayerData.SaveAll();
				
				UpdateConsumables();
				
				PermaSuperBoostProduct.FireParticles();
				Flurry.TrackEvent("PermaSuperBoostBought");
			}
			else
			{
			}
		}
		else
		{
		
		}
	}
	
	void FreeCoinsButtonOnClick(System.Object sender, EventArgs e)
	{
		if (!m_Animating)
		{
			AudioManager.PlayMenuForward();
			
			StartCoroutine(AnimatedHide(delegate{
				NMenuManager.Manager.DisplayGetJarMenu();
			}));
			
			// Logged as soon as the slide-out starts, whereas the costumes and more-coins events
			// are logged inside the finish delegate.
			Flurry.TrackEvent("OpenGetJar", "Store", "Location");
		}
	}
	
	void MoreCoinsButtonOnClick(System.Object sender, EventArgs e)
	{
		if (!m_Animating)
		{
			AudioManager.PlayMenuForward();
			
			StartCoroutine(AnimatedHide(delegate{
				NMenuManager.Manager.DisplayMoreCoinsMenu();
				Flurry.TrackEvent("OpenMoreCoins", "Store", "Location", "Button", "Reason");
			}));
		}
	}
	
	/// <summary>
	/// Pops back to the previous menu only after the slide-out completes.
	/// </summary>
	void BackButtonOnClick(System.Object sender, EventArgs e)
	{
		if (!m_Animating)
		{
			AudioManager.PlayMenuBack();
			
			StartCoroutine(AnimatedHide(delegate{
				NMenuManager.Manager.PopMenu();
			}));
		}
	}
	
	public override void OnBackButtonPressed()
	{
		// Routes the hardware back button through the same handler with null arguments, so it also
		// respects m_Animating.
		BackButtonOnClick(null, null);
	}
	
}
