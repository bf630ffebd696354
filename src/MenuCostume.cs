/*
 * Drives the costume picker, a carousel of the costumes from Characters.GetOrderedCharacters with
 * a large centre slot, small side slots and a fourth slot that grows in or shrinks out during a
 * move. Arrow buttons, arrow keys and swipes call MoveCurrentSkin, which lays out the four
 * characters, updates CurrentSelectedSkin and the name, description, price and button text, and
 * for a step starts CycleCharacters to animate it. The moving counter blocks new moves until that
 * animation ends. Show subscribes to swipes, Hide removes the subscription, and the showing flag
 * gates keyboard and swipe input.
 */
using UnityEngine;
using System.Collections;

public class MenuCostume : IMenu
{
	public GameObject BottomButtonParent = null;
	public GameObject PanelParent = null;
	public GameObject MoneyParent = null;


	public ButtonEventHandler BackButtonHandler = null;
	public ButtonEventHandler LeftArrowHandler = null;
	public ButtonEventHandler RightArrowHandler = null;
	public ButtonEventHandler BuyButtonHandler = null;

    public ButtonEventHandler MoreGamesHandler = null;

	private bool m_Animating = false;

	//Panel Dynamic UI
	public UILabel NameLabel = null;
	public UILabel DescLabel = null;
	public UILabel ButtonLabel = null;

	public UILabel CoinLabel = null;

	public GranRunCharacters Characters = null;
	/// <summary>
	/// Carousel order; every index this class uses points into it and wraps with RoundSkinIndex.
	/// </summary>
	private GameObject[] OrderedCharacters = null;

	/// <summary>
	/// Index of the centred costume; a move updates it at once, before the slide finishes.
	/// </summary>
	public int CurrentSelectedSkin = 0;

	/// <summary>
	/// Number of running CycleCharacters coroutines; MoveCurrentSkin returns early while it is
	/// above zero, so moves cannot overlap.
	/// </summary>
	private int moving = 0;

	public UISprite[] SelectionDots = null;

	//Lock stuff
	public UISprite PadlockSprite = null;

	/// <summary>
	/// Side slots sit CharacterSelectDistance to the left and right of the centre.
	/// </summary>
	private const float CharacterSelectHeight = -150f;
	private const float CharacterSelectDistance = 190f;
	/// <summary>
	/// Centre slot scale is 1 and side slots 0.35; entering or leaving slots use 0.01 so they are
	/// effectively invisible.
	/// </summary>
	private const float CharacterSelectLargeSize = 1f;
	private const float CharacterSelectSmallSize = 0.35f;


	void Start()
	{
		BackButtonHandler.onTouchUpInside += OnBackButtonPress;

		LeftArrowHandler.onTouchUpInside += OnLeftArrowPress;
		RightArrowHandler.onTouchUpInside += OnRightArrowPress;

        BuyButtonHandler.onTouchUpInside += OnBuyButtonPress;

        MoreGamesHandler.onTouchUpInside += OnMoreGamesPress;

        // DetectCurrentSkinForCharacterSelect and every move index into this array, so it must be
        // filled before them.
        OrderedCharacters = Characters.GetOrderedCharacters();
    }

    private void OnMoreGamesPress(object sender, System.EventArgs e)
    {
        MenuWebBranding.OpenBox10Link();
    }

	bool showing = false;

	public override void Hide()
	{
		base.Hide();

		// Pairs with the += in Show, so repeated show and hide cycles do not stack swipe handlers.
		InputManager.Instance.TouchSwipe -= OnSwipe;

		showing = false;
	}

	public override void Show ()
	{
		base.Show();

		// All characters are deactivated first; MoveCurrentSkin below reactivates only the four it
		// places.
		Characters.Deactivate();

		StartCoroutine(AnimatedShow());

		DetectCurrentSkinForCharacterSelect();

		InputManager.Instance.TouchSwipe += OnSwipe;

		showing = true;
	}

	void Update()
	{
		// Left arrow passes left=false, stepping to the previous costume; right arrow passes
		// left=true, stepping to the next.
		if(showing)
		{
			//Move left
			if(Input.GetKeyDown(KeyCode.LeftArrow)) MoveCurrentSkin(CurrentSelectedSkin, false, false);

			//Move right
			if(Input.GetKeyDown(KeyCode.RightArrow)) MoveCurrentSkin(CurrentSelectedSkin, true, false);
		}
	}

	private void OnSwipe(object sender, InputManager.Swipe s)
	{
		if(showing)
		{
			// A left swipe slides the row left, bringing the right-hand costume to the centre, so
			// it matches the right arrow.
			if(s == InputManager.Swipe.Left) MoveCurrentSkin(CurrentSelectedSkin, true, false);
			if(s == InputManager.Swipe.Right) MoveCurrentSkin(CurrentSelectedSkin, false, false);
		}
	}

	void ResetUI()
	{
		// Offscreen start positions that AnimatedShow eases from: buttons 240 units down and the
		// panel at the shared tab offset.
		BottomButtonParent.transform.localPosition = new Vector3(0,-240,0);
		PanelParent.transform.localPosition = new Vector3(NMenuManager.TabXOffscreenOffset,30,0);
	}

	public override void OnBackButtonPressed()
	{
		OnBackButtonPress(this, null);
	}

	private void OnBackButtonPress(object sender, System.EventArgs e)
	{
		AudioManager.PlayMenuForward();

		// AnimatedHide drops the request if a tween is running, so a press mid-animation plays the
		// sound but does not pop the menu.
		StartCoroutine(AnimatedHide(delegate(){
			NMenuManager.Manager.PopMenu();
        }));
	}

	private void OnLeftArrowPress(object sender, System.EventArgs e)
	{
        MoveCurrentSkin(CurrentSelectedSkin, false, false);
	}
	
    private void OnRightArrowPress(object sender, System.EventArgs e)
	{
		MoveCurrentSkin(CurrentSelectedSkin, true, false);
	}

	private void OnBuyButtonPress(object sender, System.EventArgs e)
	{
		// Acts on the centred costume: a locked special costume shows a message and opens the
		// coins menu; a locked normal one is bought only when the spend check returns Allowed,
		// then unlocked and re-centred; an unlocked one that is not the current skin is equipped.
		// Pressing on the equipped costume does nothing.
		GranRunCharacters.CharacterData charData = Characters.GetCharacterDataForPrefab(OrderedCharacters[CurrentSelectedSkin]);

		if(Characters.IsCharacterLocked(charData.ObjectData))
        {
			if(Characters.IsSpecialCostume(charData.ObjectData) == true)
			{
				AVMsgBox.Show("Special Costume", "This costume is exclusive to mobile platforms!");

				NMenuManager.Manager.DisplayMoreCoinsMenu();

				Flurry.TrackEvent("OpenMoreCoins", "MenuCostume", "Location", "Special Costume Click", "Reason");
			}
			else if (NMenuManager.Manager.CanSpendAmountAndPurchase(Characters.GetPriceForPrefab(charData.ObjectData)) == NMenuManager.PurchaseResult.Allowed)
			{
				Flurry.TrackEvent("CharacterBought", charData.Name, "Costume");

				Characters.UnlockSkinAndSelect(charData.ObjectData);

				// Re-centres on the now-current skin without animating so the labels and button
				// show the new state.
				DetectCurrentSkinForCharacterSelect();
			}
        }
		else
		{
			if(Characters.GetPrefabForCurrentPlayerSkin() != charData.ObjectData)
			{
				Flurry.TrackEvent("CharacterEquip", charData.Name, "Costume");

				Characters.UpdateSkinForSelectedPrefab(charData.ObjectData);
				DetectCurrentSkinForCharacterSelect();
			}
		}
	}

	private IEnumerator AnimatedShow()
	{
		ResetUI();

		m_Animating = true;

		AVUtility.TweenPositionEaseInOut(PanelParent, TWEEN_POSITION_TIME, new Vector3(0,30,0));
		AVUtility.TweenPositionEaseInOut(BottomButtonParent, TWEEN_POSITION_TIME, new Vector3(0,0,0));

		yield return new WaitForSeconds(TWEEN_POSITION_TIME);

		m_Animating = false;
	}

	private IEnumerator AnimatedHide(System.Action finishAction)
	{
		// When a tween is already running the coroutine ends at once and finishAction never runs.
		if(!m_Animating)
		{
			m_Animating = true;

			AVUtility.TweenPositionEaseInOut(PanelParent, TWEEN_POSITION_TIME, new Vector3(NMenuManager.TabXOffscreenOffset,30,0));
			AVUtility.TweenPositionEaseInOut(BottomButtonParent, TWEEN_POSITION_TIME, new Vector3(0,-240,0));
			
			yield return new WaitForSeconds(TWEEN_POSITION_TIME);

			finishAction();

			m_Animating = false;
		}
	}

	/// <summary>
	/// Four button states: buyable shows padlock and price, special shows padlock without price,
	/// and unlocked costumes show EQUIPPED or EQUIP.
	/// </summary>
	void SetCostumeAsLockedNormal(int price)
	{
		NGUITools.SetActive(PadlockSprite.gameObject, true);
		NGUITools.SetActive(MoneyParent, true);
		CoinLabel.text = price.ToString("N0");

        ButtonLabel.text = "BUY";
	}

	void SetCostumeAsLockedSpecial()
	{
		NGUITools.SetActive(PadlockSprite.gameObject, true);
		MoneyParent.SetActive(false);
		ButtonLabel.text = "LOCKED";
	}

	void SetCostumeAsEquipped()
	{
		NGUITools.SetActive(PadlockSprite.gameObject, false);
		MoneyParent.SetActive(false);
		ButtonLabel.text = "EQUIPPED";
	}

	void SetCostumeAsEquippable()
	{
		NGUITools.SetActive(PadlockSprite.gameObject, false);
		MoneyParent.SetActive(false);
		ButtonLabel.text = "EQUIP";
	}

	public void DetectCurrentSkinForCharacterSelect()
	{
		// The player's current skin prefab must be present in OrderedCharacters for this lookup to
		// give a usable index.
		CurrentSelectedSkin = System.Array.IndexOf(OrderedCharacters, Characters.GetPrefabForCurrentPlayerSkin());

		// forceStop lays the carousel out around this index without animating or changing it.
		MoveCurrentSkin(CurrentSelectedSkin, true, true);
	}

	public void ForceSkinSelect(int skin)
	{
		// skin must already be in 0..Length-1, since MoveCurrentSkin indexes the centre slot
		// without wrapping.
		CurrentSelectedSkin = skin;

		MoveCurrentSkin(CurrentSelectedSkin, true, true);
	}

	void SetSelectionDotsIndex(int index)
	{
		// One dot per costume is expected; only the dot at index is filled.
		for(int i = 0; i < SelectionDots.Length; i++)
		{
			if(i == index)
			{
				SelectionDots[i].spriteName = "dot-filled";
			}
			else
			{
				SelectionDots[i].spriteName = "dot-empty";
			}
		}
	}

	public void UpdateCharacterSkin()
	{
		Characters.UpdateSkinForSelectedPrefab(this.OrderedCharacters[CurrentSelectedSkin]);
	}

	public void SetCostumeUnlocked(){}
	public void SetCostumePadlocked(){}

	void SetCostumeLockState(int input)
	{
		if(input == 1)
		{
			SetCostumeUnlocked();
		}
		else
		{
			SetCostumePadlocked();
		}
	}

	/// <summary>
	/// Wraps an index into 0..Length-1; with 5 costumes, -1 becomes 4, -2 becomes 3 and 6 becomes
	/// 1. The array must be non-empty.
	/// </summary>
	int RoundSkinIndex(int input)
	{
		//First handle negatives
		while(input < 0) input += OrderedCharacters.Length;
		
		while(input >= OrderedCharacters.Length) input -= OrderedCharacters.Length;		

		return input;
	}

	bool IsCharacterLocked(GameObject characterPrefab)
	{
		return Characters.IsCharacterLocked(characterPrefab);
	}

	/// <summary>
	/// Slots: A left of centre, B centre, C right, D two steps away on the side the row moves
	/// towards. With 5 costumes and skinFrom 0, left true gives A=4, B=0, C=1, D=2 and the
	/// selection becomes 1; left false gives D=3 and the selection becomes 4.
	/// </summary>
	public void MoveCurrentSkin(int skinFrom, bool left, bool forceStop)
	{
		// A call made while a slide is running is dropped, not queued.
		if(moving > 0) return;

		GameObject skinA = OrderedCharacters[RoundSkinIndex(skinFrom - 1)];
		GameObject skinB = OrderedCharacters[skinFrom];
		GameObject skinC = OrderedCharacters[RoundSkinIndex(skinFrom + 1)];

		//We have D too, to transition smoothly
		GameObject skinD = OrderedCharacters[RoundSkinIndex(left ? skinFrom + 2 : skinFrom - 2)];

		// Every character not used by the four slots is deactivated.
		foreach(GranRunCharacters.CharacterData charData in Characters.Characters)
		{
			if(charData.ObjectData != skinA &&
				charData.ObjectData != skinB &&
				charData.ObjectData != skinC &&
				charData.ObjectData != skinD)
			{
				charData.Deactivate();
			}
		}

		//Make sure not null
		if(skinA != null)
		{
			if(skinA.activeSelf == false)
			{
				NGUITools.SetActive(skinA, true);
			}

			//Let's handle sprite base on lock state
			SetCharacterTick(skinA);

			skinA.transform.localPosition = new Vector3(-CharacterSelectDistance, CharacterSelectHeight, 1f);
			skinA.transform.localScale = new Vector3(CharacterSelectSmallSize, CharacterSelectSmallSize, CharacterSelectSmallSize);
		}

		if(skinB != null)
		{
			if(skinB.activeSelf == false)
			{
				NGUITools.SetActive(skinB, true);
			}
			
			//Let's handle sprite base on lock state
			SetCharacterTick(skinB);

			skinB.transform.localPosition = new Vector3(0, CharacterSelectHeight, 1f);
			skinB.transform.localScale = new Vector3(CharacterSelectLargeSize, CharacterSelectLargeSize, CharacterSelectLargeSize);
		}

		if(skinC != null)
		{
			if(skinC.activeSelf == false)
			{
				NGUITools.SetActive(skinC, true);
			}
			
			//Let's handle sprite base on lock state
			SetCharacterTick(skinC);

			skinC.transform.localPosition = new Vector3(CharacterSelectDistance, CharacterSelectHeight, 1f);
			skinC.transform.localScale = new Vector3(CharacterSelectSmallSize, CharacterSelectSmallSize, CharacterSelectSmallSize);
		}

		if(skinD != null)
		{
			if(skinD.activeSelf == false)
			{
				NGUITools.SetActive(skinD, true);
			}

			//Let's handle sprite base on lock state
			SetCharacterTick(skinD);

			// D waits at the side slot it will fill, at 0.01 scale, and CycleCharacters grows it
			// to side size.
			skinD.transform.localPosition = new Vector3(left ? CharacterSelectDistance : -CharacterSelectDistance, CharacterSelectHeight, 1f);
			skinD.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		}

		GranRunCharacters.CharacterData charDataCost;
		// Without forceStop the labels describe the costume arriving in the centre (C when moving
		// left, A when moving right), and the index advances before the coroutine starts.
		if(forceStop)
		{
			if(IsCharacterLocked(skinB)) SetCostumePadlocked(); else SetCostumeUnlocked();

			charDataCost = Characters.GetCharacterDataForPrefab(skinB);
		}
		else
		{
			if(IsCharacterLocked(left ? skinC : skinA)) SetCostumePadlocked(); else SetCostumeUnlocked();

			charDataCost = Characters.GetCharacterDataForPrefab(left ? skinC : skinA);

			CurrentSelectedSkin = RoundSkinIndex(left ? CurrentSelectedSkin + 1 : CurrentSelectedSkin - 1);

			StartCoroutine(CycleCharacters(left, skinA, skinB, skinC, skinD));
		}

		NameLabel.text = charDataCost.Name;
		DescLabel.text = charDataCost.Description;

		//Detect lock state
		if(Characters.IsCharacterLocked(charDataCost.ObjectData))
        {
			if(Characters.IsSpecialCostume(charDataCost.ObjectData))
			{
				SetCostumeAsLockedSpecial();
			}
			else
			{
				SetCostumeAsLockedNormal(Characters.GetPriceForPrefab(charDataCost.ObjectData));
			}
        }
		else if(Characters.GetPrefabForCurrentPlayerSkin() == charDataCost.ObjectData)
		{
			SetCostumeAsEquipped();
		}
		else
		{
			SetCostumeAsEquippable();
		}

		// Dots follow CurrentSelectedSkin, which already points at the incoming costume.
		SetSelectionDotsIndex(CurrentSelectedSkin);
	}

	void SetCharacterTick(GameObject skin)
	{
		GranRunCharacters.CharacterData charData = Characters.GetCharacterDataForPrefab(skin);

		// Characters without UnlockedSprite are only logged; unlocked ones show an equipped or
		// bought tick, locked ones hide it.
		if(charData.UnlockedSprite == null)
		{
			Debug.LogWarning("Character not carrying unlocked sprite: " + charData.Name);
		}
		else if(Characters.IsCharacterLocked(skin) == false)
        {
			//Show display
			if(Characters.GetPrefabForCurrentPlayerSkin() == skin)
			{
				charData.UnlockedSprite.spriteName = "char-equipped-tick";
			}
			else
			{
				charData.UnlockedSprite.spriteName = "char-bought-tick";
			}

			// Turning the object off then on makes Unity run its components' disable and enable
			// callbacks again after the sprite name change.
			NGUITools.SetActive(charData.UnlockedSprite.gameObject, false);
			NGUITools.SetActive(charData.UnlockedSprite.gameObject, true);
        }
        else
        {
			NGUITools.SetActive(charData.UnlockedSprite.gameObject, false);
        }
	}

	/// <summary>
	/// Animates the four slots as t goes from 0 to 1 with Lerp, then snaps each slot to its exact
	/// end layout, since the last frame's t may stop short of 1.
	/// </summary>
	private IEnumerator CycleCharacters(bool left, GameObject skinA, GameObject skinB, GameObject skinC, GameObject skinD)
	{
		float t = 0;
		// 1 / 0.2 = 5, so t reaches 1 after about 0.2 seconds of frame time.
		float timeScale = 1/0.2f;

		// Incremented before the first yield, so MoveCurrentSkin is blocked from the first frame.
		moving++;

		while(t < 1)
		{
			//Swap the order
			//Make sure not null
			if(left == true)
			{
				if(skinA != null)
				{
					float scale = Mathf.Lerp(CharacterSelectSmallSize, 0.01f, t);

					skinA.transform.localScale = new Vector3(scale, scale, scale);					
				}

				if(skinB != null)
				{
					float scale = Mathf.Lerp(CharacterSelectLargeSize, CharacterSelectSmallSize, t);

					skinB.transform.localScale = new Vector3(scale, scale, scale);

					//Move to left
					float xPos = Mathf.Lerp(0.01f, -CharacterSelectDistance, t);
					skinB.transform.localPosition = new Vector3(xPos, CharacterSelectHeight, 1f);
				}

				if(skinC != null)
				{
					float scale = Mathf.Lerp(CharacterSelectSmallSize, CharacterSelectLargeSize, t);
					float xPos = Mathf.Lerp(CharacterSelectDistance, 0f, t);

					skinC.transform.localScale = new Vector3(scale, scale, scale);
					// The character moving into the centre uses z of -100 while side slots use 1.
					skinC.transform.localPosition = new Vector3(xPos, CharacterSelectHeight, -100f);
				}

				if(skinD != null)
				{
					float scale = Mathf.Lerp(0.01f, CharacterSelectSmallSize, t);

					skinD.transform.localScale = new Vector3(scale, scale, scale);
				}
			}
			//Reverse (right)
			else
			{
				if(skinA != null)
				{
					float scale = Mathf.Lerp(CharacterSelectSmallSize, CharacterSelectLargeSize, t);
					float xPos = Mathf.Lerp(-CharacterSelectDistance, 0f, t);

					skinA.transform.localScale = new Vector3(scale, scale, scale);
					skinA.transform.localPosition = new Vector3(xPos, CharacterSelectHeight, -100f);
				}
				
				if(skinB != null)
				{
					float scale = Mathf.Lerp(CharacterSelectLargeSize, CharacterSelectSmallSize, t);
					float xPos = Mathf.Lerp(0, CharacterSelectDistance, t);

					skinB.transform.localScale = new Vector3(scale, scale, scale);
					skinB.transform.localPosition = new Vector3(xPos, CharacterSelectHeight, 1f);
				}
				
				if(skinC != null)
				{
					float scale = Mathf.Lerp(CharacterSelectSmallSize, 0.01f, t);

					skinC.transform.localScale = new Vector3(scale, scale, scale);
				}

				if(skinD != null)
				{
					float scale = Mathf.Lerp(0.01f, CharacterSelectSmallSize, t);

					skinD.transform.localScale = new Vector3(scale, scale, scale);
				}
			}

			t += Time.deltaTime * timeScale;
			yield return new WaitForEndOfFrame();
		}		

		// Moving left ends with A hidden, B small on the left, C large in the centre and D as the
		// right side slot, the layout the next MoveCurrentSkin builds.
		if(left == true)
		{
			skinA.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
			NGUITools.SetActive(skinA, false);

			skinB.transform.localScale = new Vector3(CharacterSelectSmallSize, CharacterSelectSmallSize, CharacterSelectSmallSize);
			skinB.transform.localPosition = new Vector3(-CharacterSelectDistance, CharacterSelectHeight, 1);

			//Reset scales
			skinC.transform.localScale = new Vector3(CharacterSelectLargeSize, CharacterSelectLargeSize, CharacterSelectLargeSize);
			skinC.transform.localPosition = new Vector3(0, CharacterSelectHeight, -100);
			skinD.transform.localScale = new Vector3(CharacterSelectSmallSize, CharacterSelectSmallSize, CharacterSelectSmallSize);
		}
		else
		{
			// Moving right mirrors this: A takes the centre, B the right, C is hidden and D
			// becomes the left side slot.
			skinA.transform.localScale = new Vector3(CharacterSelectLargeSize, CharacterSelectLargeSize, CharacterSelectLargeSize);
			skinA.transform.localPosition = new Vector3(0, CharacterSelectHeight, -100);

			skinB.transform.localScale = new Vector3(CharacterSelectSmallSize, CharacterSelectSmallSize, CharacterSelectSmallSize);
			skinB.transform.localPosition = new Vector3(CharacterSelectDistance, CharacterSelectHeight, 1);

			skinC.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
			NGUITools.SetActive(skinC, false);

			skinD.transform.localScale = new Vector3(CharacterSelectSmallSize, CharacterSelectSmallSize, CharacterSelectSmallSize);
		}

		// Decremented only after the final layout, so the next move starts from settled positions.
		moving--;
	}
}
