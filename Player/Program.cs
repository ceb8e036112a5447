// The Player's entry point: dotnet run --project Player -- [flags], see README.md.
using System;
using System.IO;

public static class Program
{
	public static int Main(string[] args)
	{
		PlayerOptions options = PlayerOptions.Parse(args);
		PlayerHost host = new PlayerHost(options);
		if (options.InputFile != null)
		{
			host.LoadScript(File.ReadAllLines(options.InputFile));
		}
		host.Start();
		host.Run(Console.Out);
		Console.Out.Flush();
		return 0;
	}
}
