using System;

/// <summary>
/// The start: builds the scene, then runs the commands read from standard input, one a line, and
/// prints the screen after each.
/// </summary>
public static class Program
{
	public static void Main()
	{
		MenuScene scene = new MenuScene();
		string command;
		while ((command = Console.ReadLine()) != null)
		{
			if (command.Trim().Length > 0)
				Console.Write(scene.Run(command));
		}
	}
}
