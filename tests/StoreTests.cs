/*
 * Drives the store menu and checks its rows, which are upgrade levels, consumables, permanent
 * items and the double coins purchase. Each row shows a price, a description, an upgrade bar and a
 * quantity. The tests cover refusals when coins run short, navigation to the other menus,
 * scrolling, and the achievement check done on opening. Host runs the test assembly as a program
 * of its own that reads commands from standard input, so that two runs sharing one preferences
 * file show purchases lasting between starts.
 */
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

public class StoreTests
{
	[Fact]
	public void OpeningShowsEveryRowHidesTheAdvertAndChecksAchievements()
	{
		MenuScene scene = TestScene.Start(("Coins", 1000), ("Boost", 3), ("PermaDoubleJump", 1));
		// Set after Start has checked achievements, so the progress of 5 below shows that opening
		// the store checks them again.
		PlayerPrefs.SetInt("Magnet", 5);

		string screen = scene.Run("open store");

		Assert.Contains("SlowTime/PriceLabel: 500", screen);
		Assert.Contains("SlowTime/ItemDescriptionLabel: Unlock the Time Slow powerup.", screen);
		Assert.Contains("SlowTime/UpgradeBarSprite [upgrade-tabs-0-5d]", screen);
		Assert.Contains("Boost/QuantityLabel: QUANTITY: 3", screen);
		// Owning PermaDoubleJump turns the DoubleJump quantity into UNLIMITED.
		Assert.Contains("DoubleJump/QuantityLabel: QUANTITY: UNLIMITED", screen);
		Assert.Contains("PermaBoost/PriceLabel: 40,000", screen);
		// The Double Coins row and the free coins button are hidden when the store opens.
		Assert.DoesNotContain("DoubleCoins/", screen);
		Assert.DoesNotContain("FreeCoinsButton", screen);
		Assert.Contains("> advert hidden", screen);
		Assert.Equal(5, AchievementData.Achievements[5].Progress);
		Assert.Equal(Vector3.zero, scene.Store.ScrollAnimatorParent.transform.localPosition);
		// The coin icon sits left of its price by the price's width, "40,000" being 60 wide.
		Assert.Equal(new Vector3(240, -18, 0), scene.Store.PermaBoostProduct.CoinIcon.transform.localPosition);
	}

	[Theory]
	[InlineData("SlowTime", "TimeSlow", 23000)]
	[InlineData("Sprint", "Sprint", 23000)]
	[InlineData("Invincibility", "Invincibility", 29750)]
	[InlineData("CoinMultiplier", "CoinMultiplier", 38500)]
	[InlineData("Magnet", "Magnet", 23000)]
	[InlineData("MultiCoins", "TripleValue", 47000)]
	public void UpgradesAreBoughtLevelByLevelUpToFullyUpgraded(string row, string level, int allLevelsPrice)
	{
		// For SlowTime and MultiCoins the saved level key differs from the row name;
		// allLevelsPrice is the cost of every level together, for example 100000 - 23000 leaves
		// 77000 after SlowTime.
		MenuScene scene = TestScene.Start(("Coins", 100000));
		scene.Run("open store");

		string screen = scene.Run("tap " + row);
		Assert.Equal(1, PlayerPrefs.GetInt(level));
		Assert.Contains(row + "/UpgradeBarSprite [upgrade-tabs-1-5d]", screen);
		Assert.Contains("> particles at", screen);
		Assert.Contains("> Flurry: PowerupBoughtLevel1", screen);

		// The count starts at 1 because the first tap already bought level 1, so UpgradeMaxLevel -
		// 1 more taps reach the top.
		for (int i = 1; i < GameConstants.UpgradeMaxLevel; i++)
			screen = scene.Run("tap " + row);
		Assert.Equal(100000 - allLevelsPrice, PlayerData.Coins);
		Assert.Contains(row + "/UpgradeBarSprite [upgrade-tabs-5-5d]", screen);
		Assert.Contains(row + "/UpgradeTextSprite [fully-upgraded]", screen);
		Assert.DoesNotContain(row + "/PriceLabel", screen);

		// A tap at the top level spends nothing, keeps the level at the maximum and reports no
		// event.
		screen = scene.Run("tap " + row);
		Assert.Equal(100000 - allLevelsPrice, PlayerData.Coins);
		Assert.Equal(GameConstants.UpgradeMaxLevel, PlayerPrefs.GetInt(level));
		Assert.DoesNotContain("Flurry", screen);
	}

	[Theory]
	[InlineData("DoubleJump", 250)]
	[InlineData("Resurrection", 1000)]
	[InlineData("SuperResurrection", 2500)]
	[InlineData("Boost", 500)]
	[InlineData("SuperBoost", 1500)]
	public void ConsumablesAreBoughtOneAtATime(string row, int price)
	{
		// Each tap buys one unit at the row's price, taken from 5000.
		MenuScene scene = TestScene.Start(("Coins", 5000));
		scene.Run("open store");

		string screen = scene.Run("tap " + row);

		Assert.Equal(5000 - price, PlayerData.Coins);
		Assert.Equal(1, PlayerPrefs.GetInt(row));
		Assert.Contains(row + "/QuantityLabel: QUANTITY: 1", screen);
		Assert.Contains("> Flurry: ConsumableBought", screen);
	}

	[Theory]
	[InlineData("PermaDoubleJump", "DoubleJump", 25000)]
	[InlineData("PermaBoost", "Boost", 40000)]
	[InlineData("PermaSuperBoost", "SuperBoost", 75000)]
	public void PermanentItemsMakeTheirConsumableUnlimitedAndStopItsSale(string row, string consumable, int price)
	{
		MenuScene scene = TestScene.Start(("Coins", 80000));
		scene.Run("open store");

		string screen = scene.Run("tap " + row);
		Assert.Equal(80000 - price, PlayerData.Coins);
		Assert.Contains(consumable + "/QuantityLabel: QUANTITY: UNLIMITED", screen);
		Assert.Contains(row + "/UpgradeTextSprite [fully-upgraded]", screen);
		Assert.DoesNotContain(row + "/PriceLabel", screen);

		// Repeating the permanent purchase and tapping its consumable both buy nothing, so the
		// coins and the consumable's count of 0 stay as they were.
		scene.Run("tap " + row);
		scene.Run("tap " + consumable);
		Assert.Equal(80000 - price, PlayerData.Coins);
		Assert.Equal(0, PlayerPrefs.GetInt(consumable));
	}

	[Fact]
	public void TooFewCoinsBuyNothing()
	{
		// 200 coins is below every price tapped here, the cheapest being 250, so each tap returns
		// the opening screen unchanged except for the advert line, which only opening prints.
		MenuScene scene = TestScene.Start(("Coins", 200));
		string before = scene.Run("open store");

		foreach (string row in new[] { "SlowTime", "DoubleJump", "Resurrection", "PermaBoost" })
			Assert.Equal(before.Replace("> advert hidden\n", ""), scene.Run("tap " + row));
		Assert.Equal(200, PlayerData.Coins);
	}

	[Fact]
	public void DescriptionsFollowTheSavedLevels()
	{
		// From these levels: TimeSlow 2 gives 4 seconds, CoinMultiplier 1 gives 150%, and
		// TripleValue 2 gives double value coins after 1,500m; one tap raises TripleValue to 3,
		// giving triple after 2,000m, and GameData follows it.
		MenuScene scene = TestScene.Start(("Coins", 10000), ("TimeSlow", 2), ("CoinMultiplier", 1), ("TripleValue", 2));

		string screen = scene.Run("open store");
		Assert.Contains("Slows time for 4 seconds.", screen);
		Assert.Contains("Multiplies by 150%.", screen);
		Assert.Contains("MultiCoins/ItemDescriptionLabel: Adds double value coins / after 1,500m.", screen);

		screen = scene.Run("tap MultiCoins");
		Assert.Contains("MultiCoins/ItemDescriptionLabel: Adds triple value coins / after 2,000m.", screen);
		Assert.Equal(3, GameData.TripleValueLevel);
	}

	[Fact]
	public void DoubleCoinsIsAskedOfBillingWhichAnswersUnpaidAndIsSavedOnceWhenBought()
	{
		MenuScene scene = TestScene.Start();
		scene.Run("open store");

		// Show hides the row, but its button is still wired.
		scene.Store.DoubleCoinsProduct.ParentObject.SendMessage("OnClick");
		// The billing request is logged but not paid, so the secure dblCoins value stays 0.
		Assert.Contains("billing: doublecoins requested, not paid", PlayerLoop.Log);
		Assert.Equal(0, PlayerData.GetIntSecure("dblCoins"));

		// Clearing the log leaves only the entries made by the purchase callbacks.
		PlayerLoop.Log.Clear();
		AVInAppUnity.DoubleCoinsPurchase.OnBought();
		// A second OnBought adds no sound or message, so the log holds exactly one pair and
		// dblCoins stays 1, also in the saved file.
		AVInAppUnity.DoubleCoinsPurchase.OnBought();

		Assert.Equal(1, PlayerData.GetIntSecure("dblCoins"));
		Assert.Contains("dblCoins=1", File.ReadAllText(TestScene.PrefsFile));
		Assert.Equal("fully-upgraded", scene.Store.DoubleCoinsProduct.UpgradeText.spriteName);
		Assert.Equal(new[] { "sound shop-upgrade", "message box: Double Coins: You'll now receive double coins when collecting them in-game!" }, PlayerLoop.Log);
	}

	[Fact]
	public void ButtonsAndTheBackKeyLeadToTheOtherMenus()
	{
		MenuScene scene = TestScene.Start();
		scene.Run("open store");

		string screen = scene.Run("tap CostumesButton");
		Assert.StartsWith("== MenuCostume ==", screen);
		Assert.Contains("> Flurry: OpenCostumes Location=Store", screen);
		// Back from the costume menu returns to the store, so that menu was pushed on top of it.
		Assert.StartsWith("== MenuStore ==", scene.Run("tap BackButton"));

		Assert.Contains("> open URL http://www.box10.com/", scene.Run("tap MoreGamesButton"));

		// Show hides the free coins and more coins buttons, but they are still wired.
		scene.Store.FreeCoinsButton.gameObject.SendMessage("OnClick");
		// Settle runs frames until the slide ends before the jar menu's state is checked; Escape
		// then returns to the store.
		TestScene.Settle();
		Assert.True(scene.GetJar.gameObject.activeSelf);
		Assert.StartsWith("== MenuStore ==", scene.Run("key Escape"));

		scene.Store.MoreCoinsButton.gameObject.SendMessage("OnClick");
		TestScene.Settle();
		Assert.True(scene.MoreCoins.gameObject.activeSelf);
		Assert.StartsWith("== MenuStore ==", scene.Run("key Escape"));

		// Back and Escape from the store both close to no menu.
		Assert.StartsWith("== no menu ==", scene.Run("tap BackButton"));
		scene.Run("open store");
		Assert.StartsWith("== no menu ==", scene.Run("key Escape"));
	}

	[Fact]
	public void ScrollToPositionScrollsTheList()
	{
		MenuScene scene = TestScene.Start();
		scene.Run("open store");
		UIPanel panel = scene.Store.ScrollPanel.GetComponent<UIPanel>();

		// Scrolling from 0 to 2000 moves the clip range down, and the panel's local y is always
		// the negated clip y, at a fixed x of -160.
		scene.Store.ScrollToPosition(0);
		float top = panel.clipRange.y;
		scene.Store.ScrollToPosition(2000);

		Assert.True(panel.clipRange.y < top);
		Assert.Equal(new Vector3(-160, -panel.clipRange.y, 0), scene.Store.ScrollPanel.transform.localPosition);
	}

	[Fact]
	public void PurchasesLastFromOneStartToTheNext()
	{
		// The preferences file starts with 10000 coins; the first run buys SlowTime level 1 for
		// 500 and Ninja for 5000, so the second run, reading the same file, shows 10000 - 500 -
		// 5000 = 4,500.
		string prefs = Path.GetTempFileName();
		File.WriteAllText(prefs, "Coins=10000\n");

		Host(prefs, "open store\ntap SlowTime\ntap CostumesButton\ntap RightArrow\ntap BuyButton\n");
		string screen = Host(prefs, "open store\nopen costumes\n");

		Assert.Contains("SlowTime/UpgradeBarSprite [upgrade-tabs-1-5d]", screen);
		Assert.Contains("== MenuCostume == coins 4,500", screen);
		Assert.Contains("Panel/NameLabel: Ninja", screen);
		Assert.Contains("BuyButton/ButtonLabel: EQUIPPED", screen);
	}

	/// <summary>
	/// Runs the start command's program in a process of its own.
	/// </summary>
	static string Host(string prefs, string commands)
	{
		// PLAYERPREFS_FILE points the child program at the given file. Closing standard input
		// marks the end of the commands, and all of the output is read before WaitForExit, so the
		// child never stalls on a full output pipe.
		ProcessStartInfo start = new ProcessStartInfo("dotnet", typeof(MenuScene).Assembly.Location) { RedirectStandardInput = true, RedirectStandardOutput = true };
		start.Environment["PLAYERPREFS_FILE"] = prefs;
		using (Process host = Process.Start(start))
		{
			host.StandardInput.Write(commands);
			host.StandardInput.Close();
			string output = host.StandardOutput.ReadToEnd();
			host.WaitForExit();
			return output;
		}
	}
}
