/*
 * Runs the Player through the options screen, the credits and the tilt calibration, and checks
 * both the dumps and what is saved. Two tests reuse one data folder so that a second run, or a
 * read in this process, sees the first run's saved preferences. Each option is looked up by its
 * sprite name with Line and is treated as chosen when its line holds the c_selected colour.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Options, credits and tilt calibration, run through the Player.
/// </summary>
public class OptionsJobTests
{
	// Skips both splash screens, turns the carousel to the options button and opens it.
	private const string c_toOptions = "100 tap 500 400\n160 tap 500 400\n250 drag 300 384 700 384 20\n340 tap 512 384\n";
	/// <summary>
	/// The colour text that marks a chosen option on a dump line.
	/// </summary>
	private const string c_selected = "colour #F29919";

	/// <summary>
	/// First throws if no line holds the quoted name, which fails the test.
	/// </summary>
	private static string Line(string screen, string name)
	{
		return screen.Split('\n').First(l => l.Contains("\"" + name + "\""));
	}

	[Fact]
	public void OptionsChoicesSurviveARestart()
	{
		string data = PlayerRun.NewDataFolder();
		// First run: Tilt, horizon tilt On, Bonnet, then Back. The second run on the same data
		// folder must show all three still chosen.
		string first = PlayerRun.Run(c_toOptions + "430 tap Tilt\n440 tap On\n450 tap Bonnet\n460 tap Back\n540 dump\n", data, "--frames", "541");
		Assert.Contains("state GameState_MainMenu", PlayerRun.Screens(first)[0]);
		string second = PlayerRun.Run(c_toOptions + "420 dump\n", data, "--frames", "421");
		string screen = PlayerRun.Screens(second)[0];
		Assert.Contains("state GameState_Options", screen);
		Assert.Contains(c_selected, Line(screen, "opt_tilt_off"));
		Assert.Contains(c_selected, Line(screen, "button_h_tilton_off"));
		Assert.Contains(c_selected, Line(screen, "bonnetcam_off"));
		// Tilt and touch control are exclusive, so the touch option is not highlighted.
		Assert.DoesNotContain(c_selected, Line(screen, "opt_touch_off"));
	}

	[Fact]
	public void HorizonTiltNeedsTiltControl()
	{
		// Horizon tilt On is tapped while touch control is still chosen.
		string output = PlayerRun.Run(c_toOptions + "430 tap On\n445 dump\n", PlayerRun.NewDataFolder(), "--frames", "446");
		string screen = PlayerRun.Screens(output)[0];
		Assert.Contains("audio   \"error\"", screen);
		// The error sound must exist as an audio item, not just be requested.
		Assert.DoesNotContain("no audio item", output);
		Assert.DoesNotContain(c_selected, Line(screen, "button_h_tilton_off"));
		Assert.Contains(c_selected, Line(screen, "opt_touch_off"));
	}

	[Fact]
	public void CreditsScrollAndThePrivacyButtonOpensItsAddress()
	{
		// Two dumps, at 500 and 600, show the credits line at different places while it scrolls.
		// The privacy tap prints an OpenURL line, and Escape returns to the options screen.
		string script = c_toOptions + "420 tap Credits\n500 dump\n600 dump\n610 tap Privacy policy\n620 key Escape\n700 dump\n";
		string output = PlayerRun.Run(script, PlayerRun.NewDataFolder(), "--frames", "701");
		string[] screens = PlayerRun.Screens(output);
		string credits = StartJobTests.Text(243);
		Assert.NotEqual(Line(screens[0], credits), Line(screens[1], credits));
		Assert.Contains("OpenURL: " + StartJobTests.Text(550), output);
		Assert.Contains("state GameState_Options", screens[2]);
	}

	[Fact]
	public void LevelCalibrationIsSavedAndReadBackAfterARestart()
	{
		string data = PlayerRun.NewDataFolder();
		// The device is held still at (0.1, 0.05, -1) from frame 430 until the 900 dump shows the
		// result; Proceed then saves it.
		string script = c_toOptions + "420 tap Calibrate\n430 tilt 0.1 0.05 -1\n900 dump\n910 tap Proceed\n990 dump\n";
		string[] screens = PlayerRun.Screens(PlayerRun.Run(script, data, "--frames", "991"));
		Assert.Contains("\"" + StartJobTests.Text(548) + "\"", screens[0]);
		Assert.Contains("state GameState_Options", screens[1]);

		// Reads the saved calibration back in this process from the same data folder, to three
		// decimals.
		EngineHost.Reset();
		EngineHost.DataFolder = data;
		Vector3 calibration = TiltAxis.GetCalibration();
		Assert.Equal(0.1f, calibration.x, 3);
		Assert.Equal(0.05f, calibration.y, 3);
		Assert.Equal(-1.0f, calibration.z, 3);
	}

	/// <summary>
	/// A turn of the device lights the gyro boxes and restarts the calibration, which then ends
	/// later than a still one (done by frame 900) and is saved only by Proceed.
	/// </summary>
	[Fact]
	public void MovingTheDeviceRestartsTheCalibration()
	{
		string data = PlayerRun.NewDataFolder();
		// A gyro reading of 2 on x at frame 700 is dumped at 705, then cleared at 706. The 900
		// dump still shows no result text, the 1150 dump does, and Proceed at 1160 saves it.
		string script = c_toOptions + "420 tap Calibrate\n430 tilt 0.1 0.05 -1\n700 gyro 2 0 0\n705 dump\n706 gyro 0 0 0\n"
			+ "900 dump\n1150 dump\n1160 tap Proceed\n";
		string[] screens = PlayerRun.Screens(PlayerRun.Run(script, data, "--frames", "1240"));
		Assert.Contains("colour #33BF3F", screens[0]);
		Assert.DoesNotContain("\"" + StartJobTests.Text(547) + "\"", screens[0]);
		Assert.Contains("\"" + StartJobTests.Text(547) + "\"", screens[1]);
		Assert.Contains("\"" + StartJobTests.Text(548) + "\"", screens[2]);
		// The save goes to PlayerPrefs.txt under the data folder's persistent folder.
		Assert.Contains("TiltCalibration", System.IO.File.ReadAllText(System.IO.Path.Combine(data, "persistent", "PlayerPrefs.txt")));
	}

	[Fact]
	public void TiltedCalibrationFailsAndIsNotSaved()
	{
		string data = PlayerRun.NewDataFolder();
		// The device is held at (0, 0.6, -0.8); the result text differs and no TiltCalibration
		// entry is written.
		string script = c_toOptions + "420 tap Calibrate\n430 tilt 0 0.6 -0.8\n900 dump\n";
		string screen = PlayerRun.Screens(PlayerRun.Run(script, data, "--frames", "901"))[0];
		Assert.Contains("\"" + StartJobTests.Text(549) + "\"", screen);
		Assert.DoesNotContain("TiltCalibration", System.IO.File.ReadAllText(System.IO.Path.Combine(data, "persistent", "PlayerPrefs.txt")));
	}
}
