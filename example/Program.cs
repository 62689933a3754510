// The start: runs the game from its first scene and reads typed input, a line each, from standard input.
// Usage: dotnet run --project example -- PERSISTENT_DATA_FOLDER < input.txt
using System;

public class Program
{
	public static int Main(string[] args)
	{
		string persistent = (args.Length > 0) ? args[0] : System.IO.Path.Combine(System.IO.Path.GetTempPath(), "romans-save");
		GameHost.Start(persistent);
		GameHost.Wait(1f / GameHost.FPS);
		string line;
		while ((line = System.Console.ReadLine()) != null)
		{
			if (!GameHost.Command(line))
			{
				break;
			}
		}
		return 0;
	}
}
