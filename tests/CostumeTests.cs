/*
 * Drives the costume menu with taps, keys and swipes, and checks which costume is centred, its
 * labels, ticks, dots and buy button state. Purchases and equips are checked through
 * PlayerData.Coins, the PlayerSkin preference and the reported events. From the asserts, the
 * costumes run Runner, Ninja, Pirate, Robot, Golden and wrap at both ends. The last test calls the
 * menu's public methods directly.
 */
using UnityEngine;
using Xunit;

public class CostumeTests
{
	[Fact]
	public void OpeningCentresTheWornCostume()
	{
		// Owning Ninja and Pirate and wearing skin 2 centres Pirate marked EQUIPPED; Ninja gets
		// the bought tick and the unowned Robot gets no tick.
		MenuScene scene = TestScene.Start(("CostumeOwned1", 1), ("CostumeOwned2", 1), ("PlayerSkin", 2));

		string screen = scene.Run("open costumes");

		Assert.Contains("Panel/NameLabel: Pirate", screen);
		Assert.Contains("Panel/DescLabel: Arr, coins ahoy!", screen);
		Assert.Contains("BuyButton/ButtonLabel: EQUIPPED", screen);
		Assert.Contains("Pirate/Tick [char-equipped-tick]", screen);
		Assert.Contains("Ninja/Tick [char-bought-tick]", screen);
		Assert.DoesNotContain("Robot/Tick", screen);
		Assert.Contains("Dots/Dot2 [dot-filled]", screen);
		Assert.DoesNotContain("Padlock", screen);
		Assert.DoesNotContain("Money/", screen);
		// The centred costume's object is moved to x 0 in its parent.
		Assert.Equal(new Vector3(0, -150, 1), scene.Costume.Characters.Characters[2].ObjectData.transform.localPosition);
	}

	[Fact]
	public void ArrowsKeysAndSwipesStepOneCostumeWrappingAtBothEnds()
	{
		MenuScene scene = TestScene.Start();
		scene.Run("open costumes");

		Assert.Contains("Panel/NameLabel: Ninja", scene.Run("tap RightArrow"));
		Assert.Contains("Panel/NameLabel: Pirate", scene.Run("key RightArrow"));
		// A left swipe steps forward like the right arrow, and a right swipe steps back.
		Assert.Contains("Panel/NameLabel: Robot", scene.Run("swipe left"));
		Assert.Contains("Panel/NameLabel: Golden", scene.Run("tap RightArrow"));
		Assert.Contains("Panel/NameLabel: Runner", scene.Run("tap RightArrow"));
		Assert.Contains("Panel/NameLabel: Golden", scene.Run("key LeftArrow"));
		Assert.Contains("Panel/NameLabel: Robot", scene.Run("swipe right"));
		string screen = scene.Run("tap LeftArrow");
		Assert.Contains("Panel/NameLabel: Pirate", screen);
		Assert.Contains("Dots/Dot2 [dot-filled]", screen);
		// An unowned costume shows its price, here 10,000 for Pirate, and a BUY label.
		Assert.Contains("Money/CoinLabel: 10,000", screen);
		Assert.Contains("BuyButton/ButtonLabel: BUY", screen);
	}

	[Fact]
	public void AMoveDuringASlideIsDropped()
	{
		MenuScene scene = TestScene.Start();
		scene.Run("open costumes");

		// Both clicks are sent with no frame between them, so the second lands while the first
		// slide runs and is dropped, leaving a single step to Ninja.
		scene.Costume.RightArrowHandler.gameObject.SendMessage("OnClick");
		scene.Costume.RightArrowHandler.gameObject.SendMessage("OnClick");

		TestScene.Settle();
		Assert.Equal("Ninja", scene.Costume.NameLabel.text);
		Assert.Equal(1, scene.Costume.CurrentSelectedSkin);
	}

	[Fact]
	public void ALockedCostumeIsBoughtWornAndSavedOnlyWithEnoughCoins()
	{
		// Ninja costs 5000, so 6000 coins leave 1000; Pirate at 10,000 is then out of reach, and
		// coins and the worn skin stay unchanged.
		MenuScene scene = TestScene.Start(("Coins", 6000));
		scene.Run("open costumes");
		scene.Run("tap RightArrow");

		string screen = scene.Run("tap BuyButton");
		Assert.Equal(1000, PlayerData.Coins);
		Assert.Equal(1, PlayerPrefs.GetInt("PlayerSkin"));
		Assert.Contains("BuyButton/ButtonLabel: EQUIPPED", screen);
		Assert.Contains("> Flurry: CharacterBought Costume=Ninja", screen);

		scene.Run("tap RightArrow");
		screen = scene.Run("tap BuyButton");
		Assert.Equal(1000, PlayerData.Coins);
		Assert.Contains("BuyButton/ButtonLabel: BUY", screen);
		Assert.Contains("Panel/Padlock [padlock]", screen);
		Assert.Equal(1, PlayerPrefs.GetInt("PlayerSkin"));
	}

	[Fact]
	public void ASpecialCostumeIsNeverBoughtAndOpensMoreCoins()
	{
		MenuScene scene = TestScene.Start(("Coins", 100000));
		scene.Run("open costumes");
		// Left from the first costume wraps to the last one, a special costume whose button reads
		// LOCKED.
		Assert.Contains("BuyButton/ButtonLabel: LOCKED", scene.Run("tap LeftArrow"));

		string screen = scene.Run("tap BuyButton");

		// Even with 100000 coins nothing is spent; the more-coins menu is pushed over the costume
		// menu, which Escape returns to.
		Assert.StartsWith("== MenuMoreCoins ==", screen);
		Assert.Contains("> message box: Special Costume: This costume is exclusive to mobile platforms!", screen);
		Assert.Contains("> Flurry: OpenMoreCoins Location=MenuCostume Reason=Special Costume Click", screen);
		Assert.Equal(100000, PlayerData.Coins);
		Assert.StartsWith("== MenuCostume ==", scene.Run("key Escape"));
	}

	[Fact]
	public void AnOwnedCostumeIsEquippedOnce()
	{
		MenuScene scene = TestScene.Start(("CostumeOwned1", 1));
		scene.Run("open costumes");
		// The trailing newline tells EQUIP apart from EQUIPPED.
		Assert.Contains("BuyButton/ButtonLabel: EQUIP\n", scene.Run("tap RightArrow"));

		string screen = scene.Run("tap BuyButton");
		Assert.Contains("BuyButton/ButtonLabel: EQUIPPED", screen);
		Assert.Contains("> Flurry: CharacterEquip Costume=Ninja", screen);
		Assert.Equal(1, PlayerPrefs.GetInt("PlayerSkin"));

		// Tapping the costume already worn reports no event.
		Assert.DoesNotContain("Flurry", scene.Run("tap BuyButton"));
	}

	[Fact]
	public void BackMoreGamesAndTheCallersMethodsWork()
	{
		MenuScene scene = TestScene.Start(("CostumeOwned3", 1));
		scene.Run("open costumes");

		Assert.Contains("> open URL http://www.box10.com/", scene.Run("tap MoreGamesButton"));

		// ForceSkinSelect only changes the costume shown; UpdateCharacterSkin is what saves it to
		// PlayerSkin, which is why Robot is centred again on reopening.
		scene.Costume.ForceSkinSelect(3);
		Assert.Equal("Robot", scene.Costume.NameLabel.text);
		scene.Costume.UpdateCharacterSkin();
		Assert.Equal(3, PlayerPrefs.GetInt("PlayerSkin"));

		Assert.StartsWith("== no menu ==", scene.Run("tap BackButton"));
		Assert.Contains("Panel/NameLabel: Robot", scene.Run("open costumes"));
		Assert.StartsWith("== no menu ==", scene.Run("key Escape"));
	}
}
