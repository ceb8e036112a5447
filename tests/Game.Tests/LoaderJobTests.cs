/*
 * Runs the Player on its expansion-file loader scene (--scene obb) and checks each path: a
 * non-Android platform, a file already present under the data folder, a missing file fetched from
 * the file named by --obb-source, and a download tap with no source given. Each run uses a fresh
 * data folder, except where the test prepares files in it first.
 */
using System.IO;
using Xunit;

/// <summary>
/// The expansion-file loader scene, run through the Player.
/// </summary>
public class LoaderJobTests
{
	[Fact]
	public void LoaderRunsOnlyOnAndroid()
	{
		// Without --platform Android the scene shows only its message label and never reaches
		// GameManager.
		string output = PlayerRun.Run("30 dump\n", PlayerRun.NewDataFolder(), "--scene", "obb", "--frames", "31");
		Assert.Contains("gui-Label \"Use GooglePlayDownloader only on Android device!\"", output);
		Assert.DoesNotContain("GameManager", output);
	}

	[Fact]
	public void PresentExpansionFileLoadsTheGame()
	{
		string data = PlayerRun.NewDataFolder();
		// The file is placed under persistent/Android/obb/game in the data folder before the run,
		// so the loader goes straight on to the legal screen.
		string obb = Path.Combine(data, "persistent", "Android", "obb", "game");
		Directory.CreateDirectory(obb);
		File.WriteAllText(Path.Combine(obb, "main.1.game.obb"), "content");
		string output = PlayerRun.Run("100 dump\n", data, "--scene", "obb", "--platform", "Android", "--frames", "101");
		Assert.Contains("state GameState_LegalScreen", PlayerRun.Screens(output)[0]);
	}

	[Fact]
	public void MissingExpansionFileIsOfferedThenDownloaded()
	{
		string data = PlayerRun.NewDataFolder();
		string source = Path.Combine(data, "store.obb");
		File.WriteAllText(source, "content");
		// A tap can name a button by its label text instead of giving coordinates.
		string script = "30 dump\n40 tap Download Extra Data\n200 dump\n";
		string[] screens = PlayerRun.Screens(PlayerRun.Run(script, data, "--scene", "obb", "--platform", "Android", "--frames", "201", "--obb-source", source));
		Assert.Contains("gui-Button \"Download Extra Data\"", screens[0]);
		Assert.Contains("state GameState_LegalScreen", screens[1]);

		// Under --language German the English button label is not shown, but a button still is.
		string german = PlayerRun.Run("30 dump\n", PlayerRun.NewDataFolder(), "--scene", "obb", "--platform", "Android", "--frames", "31", "--language", "German");
		Assert.DoesNotContain("gui-Button \"Download Extra Data\"", german);
		Assert.Contains("gui-Button", german);
	}

	[Fact]
	public void NothingArrivesWithoutTheStore()
	{
		// With no --obb-source, the tapped download leaves no game state running and a "not
		// available" message on screen.
		string script = "40 tap Download Extra Data\n200 dump\n";
		string screen = PlayerRun.Screens(PlayerRun.Run(script, PlayerRun.NewDataFolder(), "--scene", "obb", "--platform", "Android", "--frames", "201"))[0];
		Assert.Contains("state none", screen);
		Assert.Contains("not available", screen);
	}
}
