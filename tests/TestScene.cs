using System;
using System.IO;
using UnityEngine;
using Xunit;

// The menus, the stand-ins and the saved data are static, as in the game: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's scene on saved data of the test's own, in a file of its own.
/// </summary>
static class TestScene
{
	public static readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "menu-tests-" + Environment.ProcessId + ".txt");

	public static MenuScene Start(params (string Key, int Value)[] saved)
	{
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", PrefsFile);
		PlayerPrefs.DeleteAll();
		foreach ((string Key, int Value) pair in saved)
			PlayerPrefs.SetInt(pair.Key, pair.Value);
		PlayerPrefs.Save();
		// A new process works this out when the list is first used.
		AchievementData.CheckAchievements();
		return new MenuScene();
	}

	/// <summary>
	/// Runs frames until the slides end, as the host does after a command.
	/// </summary>
	public static void Settle()
	{
		while (PlayerLoop.Busy)
			PlayerLoop.Frame();
	}
}
