/// <summary>
/// Holds the highest upgrade level that the store tables and achievements use.
/// </summary>
public static class GameConstants
{
	public const int UpgradeMaxLevel = 5;
}
