/*
 * Starts the built Player.dll with dotnet as a separate process, passes it an input script and a
 * data folder, and returns everything it printed to standard output. The Player build used is the
 * one whose configuration matches the test assembly's own. Screens then cuts that output into the
 * screen dumps it contains. The assembly attribute runs the tests one at a time, since the
 * in-process tests use static engine and game-state objects.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the Player as its own process, as a person starts the game, with an input script, and
/// gives back what it printed.
/// </summary>
public static class PlayerRun
{
	/// <summary>
	/// Climbs from the test's base directory until a folder holds Game.sln; at the root,
	/// GetDirectoryName returns null and Path.Combine throws.
	/// </summary>
	public static string RepoRoot()
	{
		string dir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "Game.sln")))
		{
			dir = Path.GetDirectoryName(dir);
		}
		return dir;
	}

	public static string NewDataFolder()
	{
		// The GUID in "N" format gives each call its own folder under the temp path; nothing here
		// deletes it.
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static string Run(string script, string dataFolder, params string[] flags)
	{
		string baseDir = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
		// From .../bin/Debug/net10.0/ the trimmed path's parent is .../bin/Debug, which gives
		// "Debug".
		string configuration = Path.GetFileName(Path.GetDirectoryName(baseDir));
		string player = Path.Combine(RepoRoot(), "Player", "bin", configuration, "net10.0", "Player.dll");
		string input = Path.Combine(dataFolder, "input.txt");
		File.WriteAllText(input, script);
		ProcessStartInfo info = new ProcessStartInfo("dotnet");
		info.ArgumentList.Add(player);
		info.ArgumentList.Add("--input");
		info.ArgumentList.Add(input);
		info.ArgumentList.Add("--data");
		info.ArgumentList.Add(dataFolder);
		foreach (string f in flags)
		{
			info.ArgumentList.Add(f);
		}
		info.RedirectStandardOutput = true;
		info.RedirectStandardError = true;
		using (Process p = Process.Start(info))
		{
			// Standard error is read asynchronously while standard output is read to the end, so a
			// full error pipe cannot stall the child while the test waits on standard output.
			System.Threading.Tasks.Task<string> err = p.StandardError.ReadToEndAsync();
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			// A non-zero exit fails the test and shows both streams.
			Assert.True(p.ExitCode == 0, "Player failed:\n" + output + err.Result);
			return output;
		}
	}

	/// <summary>
	/// The screen dumps a run printed, in order.
	/// </summary>
	public static string[] Screens(string output)
	{
		System.Collections.Generic.List<string> screens = new System.Collections.Generic.List<string>();
		int at = 0;
		// Each dump runs from its header up to, but not including, its end marker; the search
		// resumes at that marker.
		while ((at = output.IndexOf("=== screen at frame", at, StringComparison.Ordinal)) >= 0)
		{
			int end = output.IndexOf("=== end of screen ===", at, StringComparison.Ordinal);
			screens.Add(output.Substring(at, end - at));
			at = end;
		}
		return screens.ToArray();
	}
}
