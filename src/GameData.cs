/// <summary>
/// Values the running game reads.
/// </summary>
public static class GameData
{
	public static int TripleValueLevel;
}
