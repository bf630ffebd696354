using System;
using UnityEngine;

/// <summary>
/// The achievements, in the order of the achievements screen's tabs, and the player's progress
/// towards each, worked out from the saved player data.
/// </summary>
public static class AchievementData
{
	public class Achievement
	{
		public readonly string Id;
		public readonly int Goal;
		public int Progress;

		/// <summary>
		/// Reads the player's progress from PlayerData.
		/// </summary>
		public readonly Func<int> Measure;

		public Achievement(string id, int goal, Func<int> measure)
		{
			Id = id;
			Goal = goal;
			Measure = measure;
		}
	}

	public static Achievement[] Achievements =
	{
		new Achievement("best_score_100000", 100000, () => PlayerData.BestScore),
		new Achievement("most_coins_1000", 1000, () => PlayerData.MostCoins),
		new Achievement("farthest_distance_5000", 5000, () => PlayerData.FurthestDistance),
		new Achievement("total_coins_50000", 50000, () => PlayerData.TotalCoins),
		new Achievement("total_distance_100000", 100000, () => PlayerData.TotalDistance),
		new Achievement("fully_upgraded", GameConstants.UpgradeMaxLevel, () => Mathf.Max(PlayerData.TimeSlow, PlayerData.Sprint,
			PlayerData.Invincibility, PlayerData.CoinMultiplier, PlayerData.Magnet, PlayerData.TripleValue)),
	};

	static AchievementData()
	{
		CheckAchievements();
	}

	public static void CheckAchievements()
	{
		foreach (Achievement achievement in Achievements)
			achievement.Progress = achievement.Measure();
	}

	/// <summary>
	/// Reports each achievement as a percentage of its goal, at most 100.
	/// </summary>
	public static void SendAchievementsToGameCenter()
	{
		foreach (Achievement achievement in Achievements)
			Social.ReportProgress(achievement.Id, 100.0 * Mathf.Min(achievement.Progress, achievement.Goal) / achievement.Goal, null);
	}
}
