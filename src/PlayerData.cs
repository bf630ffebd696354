/*
 * Keeps the player's save as named ints in PlayerPrefs, with each property reading and writing its
 * own key, next to the store's fixed price and effect tables. A key that was never set reads as 0,
 * which is how a new player starts with no coins and every upgrade at level 0. Changes to coins or
 * levels reach the file only when SaveAll runs.
 */
using UnityEngine;

/// <summary>
/// The player's saved data and the store's price and effect tables. Each upgrade table is indexed
/// by level, 0 to GameConstants.UpgradeMaxLevel; a price is that of the next level, so the price at
/// the maximum level is never asked.
/// </summary>
public static class PlayerData
{
	/// <summary>
	/// Each table has UpgradeMaxLevel + 1 = 6 entries. A player at level 2 pays TimeSlowPrices[2] =
	/// 3000 to reach level 3, and the trailing 0 belongs to level 5.
	/// </summary>
	public static int[] TimeSlowPrices = { 500, 1500, 3000, 6000, 12000, 0 };
	/// <summary>
	/// Entry 0 is the value before any upgrade is bought.
	/// </summary>
	public static float[] TimeSlowLengths = { 0, 3, 4, 5, 6, 8 };

	public static int[] SprintPrices = { 500, 1500, 3000, 6000, 12000, 0 };
	public static int[] SprintDistances = { 0, 200, 300, 400, 500, 650 };

	public static int[] InvincibilityPrices = { 750, 2000, 4000, 8000, 15000, 0 };
	public static int[] InvincibilityDistances = { 0, 150, 250, 350, 450, 600 };

	public static int[] CoinMultiplierPrices = { 1000, 2500, 5000, 10000, 20000, 0 };
	/// <summary>
	/// Unlike the other effect tables, level 0 here is 1, not 0.
	/// </summary>
	public static float[] CoinMultiplierAmounts = { 1f, 1.5f, 2f, 2.5f, 3f, 4f };

	public static int[] MagnetPrices = { 500, 1500, 3000, 6000, 12000, 0 };
	public static float[] MagnetLengths = { 0, 5, 7, 9, 11, 14 };

	/// <summary>
	/// TripleValue has a price table but no effect table in this class.
	/// </summary>
	public static int[] TripleValuePrices = { 1000, 3000, 6000, 12000, 25000, 0 };

	/// <summary>
	/// Single-item prices; MenuScene formats these with N0 for the consumable rows' price labels.
	/// </summary>
	public static int DoubleJumpPrice = 250;
	public static int ResurrectionPrice = 1000;
	public static int SuperResurrectionPrice = 2500;
	public static int BoostPrice = 500;
	public static int SuperBoostPrice = 1500;

	/// <summary>
	/// The store rows for these permanent items get no price text in MenuScene.
	/// </summary>
	public static int PermaDoubleJumpPrice = 25000;
	public static int PermaBoostPrice = 40000;
	public static int PermaSuperBoostPrice = 75000;

	/// <summary>
	/// A spend such as Coins -= amount is a read of the key followed by a write of it.
	/// </summary>
	public static int Coins { get { return GetIntSecure("Coins"); } set { SetIntSecure("Coins", value); } }

	public static int TimeSlow { get { return GetIntSecure("TimeSlow"); } set { SetIntSecure("TimeSlow", value); } }
	public static int Sprint { get { return GetIntSecure("Sprint"); } set { SetIntSecure("Sprint", value); } }
	public static int Invincibility { get { return GetIntSecure("Invincibility"); } set { SetIntSecure("Invincibility", value); } }
	public static int CoinMultiplier { get { return GetIntSecure("CoinMultiplier"); } set { SetIntSecure("CoinMultiplier", value); } }
	public static int Magnet { get { return GetIntSecure("Magnet"); } set { SetIntSecure("Magnet", value); } }
	public static int TripleValue { get { return GetIntSecure("TripleValue"); } set { SetIntSecure("TripleValue", value); } }

	public static int DoubleJump { get { return GetIntSecure("DoubleJump"); } set { SetIntSecure("DoubleJump", value); } }
	public static int Resurrection { get { return GetIntSecure("Resurrection"); } set { SetIntSecure("Resurrection", value); } }
	public static int SuperResurrection { get { return GetIntSecure("SuperResurrection"); } set { SetIntSecure("SuperResurrection", value); } }
	public static int Boost { get { return GetIntSecure("Boost"); } set { SetIntSecure("Boost", value); } }
	public static int SuperBoost { get { return GetIntSecure("SuperBoost"); } set { SetIntSecure("SuperBoost", value); } }

	public static int PermaDoubleJump { get { return GetIntSecure("PermaDoubleJump"); } set { SetIntSecure("PermaDoubleJump", value); } }
	public static int PermaBoost { get { return GetIntSecure("PermaBoost"); } set { SetIntSecure("PermaBoost", value); } }
	public static int PermaSuperBoost { get { return GetIntSecure("PermaSuperBoost"); } set { SetIntSecure("PermaSuperBoost", value); } }

	/// <summary>
	/// The run records have getters only; AchievementData measures its goals from them.
	/// </summary>
	public static int BestScore { get { return GetIntSecure("BestScore"); } }
	public static int MostCoins { get { return GetIntSecure("MostCoins"); } }
	public static int FurthestDistance { get { return GetIntSecure("FurthestDistance"); } }
	public static int TotalCoins { get { return GetIntSecure("TotalCoins"); } }
	public static int TotalDistance { get { return GetIntSecure("TotalDistance"); } }

	/// <summary>
	/// The int saved under the key, 0 when there is none.
	/// </summary>
	public static int GetIntSecure(string key)
	{
		return PlayerPrefs.GetInt(key);
	}

	public static void SetIntSecure(string key, int value)
	{
		// This changes only the value held in memory, and nothing reaches the file until SaveAll.
		PlayerPrefs.SetInt(key, value);
	}

	public static void SaveAll()
	{
		// Creates the folder if it is missing and rewrites the whole file with every key held in
		// memory.
		PlayerPrefs.Save();
	}
}
