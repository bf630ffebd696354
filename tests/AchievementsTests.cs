/*
 * Drives the achievements menu through the scene's text commands on saved int preferences, and
 * checks the returned screen text for formatted stats, earned or disabled badge icons, and
 * progress sent to Game Center. One test buys the last Magnet upgrade in the store to show that
 * the purchase earns a badge on the next opening.
 */
using UnityEngine;
using Xunit;

public class AchievementsTests
{
	[Fact]
	public void OpeningShowsBadgesAndStatsAndReportsToGameCenter()
	{
		// MostCoins 999 is one short of a 1000 goal, so its report reads 999 / 1000 = 99.9%, while
		// a best score far above 100000 reports 100% and no more.
		MenuScene scene = TestScene.Start(("BestScore", 1234567), ("MostCoins", 999), ("FurthestDistance", 5000),
			("TotalCoins", 50001), ("TotalDistance", 123456));

		string screen = scene.Run("open achievements");

		Assert.Contains("ScrollPanel/BestScore: 1,234,567", screen);
		Assert.Contains("ScrollPanel/MostCoins: 999", screen);
		Assert.Contains("ScrollPanel/FarthestDistance: 5,000m", screen);
		Assert.Contains("ScrollPanel/TotalCoins: 50,001", screen);
		Assert.Contains("ScrollPanel/TotalDistance: 123,456m", screen);
		// The goal reached exactly is earned; one short of it is not.
		Assert.Contains("Achievement0/AchievementIcon [achievement-icon2]", screen);
		Assert.Contains("Achievement1/AchievementIcon [achievement-icon-disabled]", screen);
		Assert.Contains("Achievement2/AchievementIcon [achievement-icon2]", screen);
		Assert.Contains("Achievement5/AchievementIcon [achievement-icon-disabled]", screen);
		Assert.Contains("> Game Center: most_coins_1000 99.9%", screen);
		Assert.Contains("> Game Center: best_score_100000 100%", screen);
		Assert.DoesNotContain("GameCenterButton", screen);
		Assert.Equal(Vector3.zero, scene.Achievements.ButtonParentObject.transform.localPosition);
	}

	[Fact]
	public void BackIsIgnoredWhileTheScreenSlidesIn()
	{
		MenuScene scene = TestScene.Start();
		// PushMenu starts the slide-in without running a frame, so the back press arrives
		// mid-slide; after Settle the menu is still active.
		scene.Manager.PushMenu(scene.Achievements);

		scene.Achievements.OnBackButtonPressed();
		TestScene.Settle();
		Assert.True(scene.Achievements.gameObject.activeSelf);

		// Once the menu has settled, both the Escape key and the BackButton close it.
		Assert.StartsWith("== no menu ==", scene.Run("key Escape"));
		scene.Run("open achievements");
		Assert.StartsWith("== no menu ==", scene.Run("tap BackButton"));
	}

	[Fact]
	public void TheLastUpgradeLevelEarnsTheStoreBadge()
	{
		// Magnet saved at 4 needs one more tap to reach its last level, and 20000 coins pay for
		// it.
		MenuScene scene = TestScene.Start(("Coins", 20000), ("Magnet", 4));
		scene.Run("open store");
		scene.Run("tap Magnet");
		scene.Run("tap BackButton");

		Assert.Contains("Achievement5/AchievementIcon [achievement-icon2]", scene.Run("open achievements"));
	}
}
