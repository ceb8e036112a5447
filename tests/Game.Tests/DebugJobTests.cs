/*
 * Runs the Player with debug switches passed as name=value pairs after --debug and checks what
 * each switch does to the printed screen dumps or output. Each test builds a script of
 * frame-numbered input commands and runs the Player once through PlayerRun.Run with a fresh data
 * folder. The dumps are read back in the order their dump commands appear in the script, so
 * screens[0] is the first dump. Every test first asserts that no "Exception" text was printed.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The debug switchboard's tools, switched on with the Player's --debug flag.
/// </summary>
public class DebugJobTests
{
	/// <summary>
	/// Two taps at frames 100 and 160 on the same point; each test's own commands start at frame
	/// 250 or later.
	/// </summary>
	private const string c_toMainMenu = "100 tap 500 400\n160 tap 500 400\n";
	/// <summary>
	/// After the main menu, a right-to-left drag at frame 250 and a centre tap at 340; the tests
	/// expect GameState_Race by frame 900.
	/// </summary>
	private const string c_goRace = c_toMainMenu + "250 drag 700 384 300 384 20\n340 tap 512 384\n";

	/// <summary>
	/// Returns "" when nothing matches, because a failed Match gives an empty group value.
	/// </summary>
	private static string Clock(string screen)
	{
		// Takes the quoted 00:ss.hh text whose rectangle starts at x 111, y 637; a line with
		// "00:12.34" [111,637 gives 00:12.34.
		return Regex.Match(screen, "\"(00:\\d\\d\\.\\d\\d)\" \\[111,637").Groups[1].Value;
	}

	[Fact]
	public void DebugPauseMenuResetsTheStageSwitchesTheCameraAndGoesBackToTheMainMenu()
	{
		// Dumps at 960, 1400, 1462, 1700 and 1900 become screens[0] to screens[4]. Between them
		// the script taps the pause button and then a different pause-menu icon each time, and
		// finally drags left to right and taps to open the options.
		string script = c_goRace + "900 tap 42 736\n960 dump\n961 tap 205 536\n1400 dump\n"
			+ "1401 tap 42 736\n1460 tap 307 536\n1462 dump\n"
			+ "1500 tap 42 736\n1560 tap 410 536\n1700 dump\n"
			+ "1710 drag 300 384 700 384 20\n1800 tap 512 384\n1900 dump\n";
		// The frame count is one past the last dump so that the frame-1900 dump is taken.
		string output = PlayerRun.Run(script, PlayerRun.NewDataFolder(), "--frames", "1901", "--debug", "m_DebugPauseMenu=true");
		Assert.DoesNotContain("Exception", output);
		string[] screens = PlayerRun.Screens(output);
		Assert.Contains("label   \"Pause\"", screens[0]);
		Assert.Contains("\"Current(IS): ", screens[0]);
		Assert.Contains("state GameState_Race", screens[1]);
		Assert.NotEqual("", Clock(screens[1]));
		// Ordinal comparison works because the clock text is zero-padded: "00:03.10" sorts before
		// "00:09.50". A clock at frame 1400 that is lower than the one at 960 shows that the stage
		// restarted.
		Assert.True(string.CompareOrdinal(Clock(screens[1]), Clock(screens[0])) < 0, Clock(screens[1]) + " after " + Clock(screens[0]));
		Assert.DoesNotContain("label   \"Pause\"", screens[2]);
		Assert.Contains("audio   \"toggle\"", screens[2]);
		Assert.Contains("state GameState_MainMenu", screens[3]);
		Assert.Contains("state GameState_Options", screens[4]);
		// The bonnet camera chosen from the pause menu is still highlighted when the options
		// screen opens.
		Assert.Matches("sprite  \"bonnetcam_off\" .* colour #F29919", screens[4]);
	}

	[Fact]
	public void UnlockAllMakesLockedChampionshipsAndCarsSelectable()
	{
		// Dumps at 250, 500, 690 and 870 give screens[0] to screens[3].
		string script = c_toMainMenu + "250 dump\n260 tap 512 384\n340 tap 512 384\n420 drag 700 384 300 384 20\n500 dump\n"
			+ "510 tap 512 384\n600 drag 300 384 700 384 20\n690 dump\n780 tap 512 384\n870 dump\n";
		string output = PlayerRun.Run(script, PlayerRun.NewDataFolder(), "--frames", "871", "--debug", "m_unlock_all=true");
		Assert.DoesNotContain("Exception", output);
		string[] screens = PlayerRun.Screens(output);
		Assert.Matches("label   \"" + StartJobTests.Text(255) + " 0%\" .* colour #FF0000", screens[0]);
		Assert.Contains("\"" + StartJobTests.Text(131).ToUpper() + "\"", screens[1]);
		// With every item unlocked, no "lock" entry appears anywhere on the second dump.
		Assert.DoesNotContain("\"lock\"", screens[1]);
		// The x position is left free, but the y position and the 612x367 size must match exactly.
		Assert.Matches("sprite  \"button_lancer1\" \\[\\d+,201 612x367\\]", screens[2]);
		Assert.Contains("state GameState_PreRally", screens[3]);
	}

	[Fact]
	public void FpsCounterShowsItsBarsAndLabels()
	{
		string output = PlayerRun.Run(c_toMainMenu + "250 dump\n", PlayerRun.NewDataFolder(), "--frames", "251", "--debug", "m_displayFPS=true");
		Assert.DoesNotContain("Exception", output);
		string screen = PlayerRun.Screens(output)[0];
		foreach (string fps in new[] { "120", "60", "30", "20", "15" })
		{
			Assert.Contains("gui-Label \"" + fps + "\"", screen);
		}
		// The whole screen is the failure message, so a failing run shows what was drawn.
		Assert.True(Regex.Matches(screen, "gui-Texture").Count >= 3, screen);
	}

	[Fact]
	public void AutoDriveProfileBuildDrivesTheStageWritesItsCsvAndQuits()
	{
		string data = PlayerRun.NewDataFolder();
		// Three switches share one comma-separated --debug value. The run has no dump commands, so
		// only the plain output lines are checked.
		string output = PlayerRun.Run(c_goRace, data, "--frames", "12000", "--debug", "m_useAutoDrive=true,m_profileBuild=true,m_profileTestToRun=AUTO_DRIVE");
		Assert.DoesNotContain("Exception", output);
		Assert.Contains("STEP_RACE -> STEP_POST_RACE", output);
		Assert.DoesNotContain("stage time 00:00.00", output);
		Assert.Contains("[player] quit requested", output);
		// The track name is the word after "GO on " in the output, and the CSV file under Temp is
		// named after it.
		string track = Regex.Match(output, @"GO on (\w+) ").Groups[1].Value;
		string[] csv = File.ReadAllLines(Path.Combine(data, "Temp", track + "ProfileAutoDriveData.csv"));
		Assert.StartsWith("CATS EYE,AVERAGE FRAME TIME", csv[0]);
		// More than 100 rows must hold a value beginning 0.0166, about 1/60 of a second under the
		// AVERAGE FRAME TIME header.
		Assert.True(csv.Count(l => l.Contains(",0.0166")) > 100, string.Join("\n", csv));
	}

	[Fact]
	public void AudioOverlaysShowDuringARace()
	{
		string output = PlayerRun.Run(c_goRace + "900 dump\n", PlayerRun.NewDataFolder(), "--frames", "901", "--debug", "m_showAudioEngine=true,m_showAudioSurface=true");
		Assert.DoesNotContain("Exception", output);
		string screen = PlayerRun.Screens(output)[0];
		Assert.Contains("state GameState_Race", screen);
		Assert.Matches("gui-Box \"\\d+ Hz output of \\d+ voices\"", screen);
		Assert.Contains("gui-Box \"Main Sweep ", screen);
		Assert.Matches("gui-Box \"On [A-Z]+ Vol ", screen);
		Assert.Contains(" scrapes: ", screen);
	}
}
