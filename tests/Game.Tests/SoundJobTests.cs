using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The sound jobs, heard in the audio part of the Player's screen dump, then the rules they rest on.
/// </summary>
public class SoundJobTests
{
	// Skips the splashes, turns the carousel to GO and starts it: seed 1 races Aus05 with the Focus,
	// seed 4 Aus01; the countdown ends about frame 620.
	private const string c_toGo = "100 tap 500 400\n160 tap 500 400\n250 drag 700 384 300 384 20\n340 tap 512 384\n";
	private const string c_accelerate = "hold 929 98";
	private const string c_pause = "tap 42 736";

	private static string[] Run(string script, int frames, int seed = 1)
	{
		string output = PlayerRun.Run(script, PlayerRun.NewDataFolder(), "--frames", frames.ToString(), "--seed", seed.ToString());
		return PlayerRun.Screens(output);
	}

	private static string Dumps(int from, int to, int step)
	{
		StringBuilder sb = new StringBuilder();
		for (int f = from; f <= to; f += step)
		{
			sb.Append(f).Append(" dump\n");
		}
		return sb.ToString();
	}

	private static IEnumerable<string> Audio(string screen, string what)
	{
		return screen.Split('\n').Where(l => l.StartsWith("audio") && l.Contains(what));
	}

	private static float Volume(string line)
	{
		return float.Parse(Regex.Match(line, @"volume (\d+\.\d+)").Groups[1].Value, CultureInfo.InvariantCulture);
	}

	private static float Pitch(string line)
	{
		return float.Parse(Regex.Match(line, @"pitch (\d+\.\d+)").Groups[1].Value, CultureInfo.InvariantCulture);
	}

	[Fact]
	public void FrontEndTuneStopsForTheRaceAndPlaysAgainOnTheStageResult()
	{
		string[] screens = Run(c_toGo + "200 dump\n600 dump\n620 " + c_accelerate + " 1000\n1700 dump\n", 1701);
		Assert.Contains("state GameState_MainMenu", screens[0]);
		Assert.Single(Audio(screens[0], "\"FrontEndTune\" category Music"));
		Assert.Contains("state GameState_Race", screens[1]);
		Assert.Empty(Audio(screens[1], "FrontEndTune"));
		Assert.Contains("state GameState_PostRaceMenu", screens[2]);
		Assert.Single(Audio(screens[2], "\"FrontEndTune\" category Music"));
	}

	[Fact]
	public void EnginePitchFollowsTheRevsThroughTheGearsAndTheBonnetCameraChangesTheNote()
	{
		string script = c_toGo + Dumps(600, 880, 3) + "620 " + c_accelerate + " 260\n885 " + c_pause + "\n890 tap bonnetcam_off\n"
			+ "900 tap resume_icon\n930 " + c_accelerate + " 200\n1000 dump\n";
		string[] screens = Run(script, 1001);
		// Ticking over before the start: the idle end of the down sweep at its own pitch.
		Assert.Matches("\"focus_down_exh_bent_v3a\" source volume [0-9.]+ pitch 1.00", screens[0]);
		// Flat out the up sweep takes over and its pitch climbs with the revs; each gear change lifts
		// back onto the down sweep for a moment.
		int rise = 0, longestRise = 0, lifts = 0;
		float lastPitch = 0.0f;
		bool wasUp = false, wasDown = true;
		foreach (string screen in screens.Take(screens.Length - 1))
		{
			List<string> up = Audio(screen, "focus_up_exh").ToList();
			bool down = Audio(screen, "focus_down_exh").Any();
			float pitch = up.Count == 1 ? Pitch(up[0]) : 0.0f;
			rise = pitch > lastPitch && lastPitch > 0.0f ? rise + 1 : 0;
			longestRise = System.Math.Max(longestRise, rise);
			lastPitch = pitch;
			lifts += wasUp && down && !wasDown ? 1 : 0;
			wasUp |= up.Count > 0;
			wasDown = down;
		}
		Assert.True(longestRise >= 8, "longest rise " + longestRise);
		Assert.True(lifts >= 2, "lifts " + lifts);
		// From the bonnet the engine's own samples play instead of the exhaust's.
		string bonnet = screens[screens.Length - 1];
		Assert.NotEmpty(Audio(bonnet, "\"focus_up_eng_bent_v3a_limiter_made_long\" source"));
		Assert.Empty(Audio(bonnet, "_exh_"));
	}

	[Fact]
	public void EachWheelPlaysTheRollOfItsSurfaceAndAHandbrakeTurnSkids()
	{
		// Tilt steering, so the handbrake can be pulled while turning.
		string script = "100 tap 500 400\n160 tap 500 400\n250 drag 300 384 700 384 20\n340 tap 512 384\n430 tap Tilt\n460 tap Back\n"
			+ "560 drag 700 384 300 384 20\n650 tap 512 384\n930 hold 894 133 640\n1500 dump\n1560 dump\n"
			+ "1575 tilt 0 0.5 -0.85\n1575 hold 100 387 60\n1600 dump\n1630 dump\n";
		string[] screens = Run(script, 1631);
		Assert.Equal(4, Audio(screens[0], "\"Tarmac Roll\" category Surfaces").Count());
		// The four voices start at other points of the loop, all at the clip's own pitch.
		Assert.All(Audio(screens[0], "Roll"), l => Assert.Equal(1.0f, Pitch(l)));
		Assert.Empty(Audio(screens[0], "Gravel"));
		Assert.Equal(4, Audio(screens[1], "\"Gravel Roll\" category Surfaces").Count());
		Assert.Empty(Audio(screens[1], "Tarmac"));
		Assert.NotEmpty(Audio(screens[2], "\"Gravel Skid\" category Surfaces"));
		Assert.NotEmpty(Audio(screens[3], "\"Grass Roll\" category Surfaces"));
	}

	[Fact]
	public void ThePauseMenuMutesTheGameAndTheCoDriverAndResumeRestoresThem()
	{
		string script = c_toGo + "620 " + c_accelerate + " 260\n880 dump\n885 " + c_pause + "\n900 dump\n910 tap resume_icon\n"
			+ "930 " + c_accelerate + " 100\n945 dump\n";
		string[] screens = Run(script, 946);
		string[] game = { "category Surfaces", "category Kickup", "category Mechanical", "category Collisions", "\" source " };
		foreach (int i in new int[] { 0, 2 })
		{
			Assert.NotEmpty(Audio(screens[i], "category Speech"));
			Assert.Contains(Audio(screens[i], "category Surfaces"), l => Volume(l) > 0.0f);
			Assert.Contains(Audio(screens[i], "\" source "), l => Volume(l) > 0.0f);
		}
		Assert.Empty(Audio(screens[1], "category Speech"));
		List<string> muted = game.SelectMany(g => Audio(screens[1], g)).ToList();
		Assert.True(muted.Count >= 5);
		Assert.All(muted, l => Assert.Equal(0.0f, Volume(l)));
	}

	[Fact]
	public void TheCoDriverSpeaksEachCallWordByWordInOrderAsItsCatseyeIsReachedAndShowsItsIcon()
	{
		string[] screens = Run(c_toGo + "620 " + c_accelerate + " 1000\n" + Dumps(700, 1600, 5), 1601);
		List<string> words = new List<string>();
		foreach (string screen in screens)
		{
			foreach (string line in Audio(screen, "category Speech"))
			{
				string word = Regex.Match(line, "\"([^\"]*)\"").Groups[1].Value;
				if (words.Count == 0 || words[words.Count - 1] != word)
				{
					words.Add(word);
				}
			}
		}
		// Placeholder stage: Straight 100M, Six Left, Five Right, Crest, Onto Gravel, Four Left, Into
		// Three Right, Two Left, Straight 50M.
		Assert.Equal("straight 100 six LEFT FIVE RIGHT CREST onto_gravel FOUR LEFT INTO THREE RIGHT TWO LEFT straight 50",
			string.Join(" ", words));
		string[,] icons = { { "six", "cd_icon_6_l" }, { "FIVE", "cd_icon_5_l" }, { "CREST", "cd_icon_crest" }, { "onto_gravel", "cd_icon_caution_r" }, { "FOUR", "cd_icon_4_l" }, { "TWO", "cd_icon_2_l" } };
		for (int i = 0; i < icons.GetLength(0); i++)
		{
			Assert.Contains(screens, s => Audio(s, "\"" + icons[i, 0] + "\" category Speech").Any() && s.Contains("sprite  \"" + icons[i, 1] + "\""));
		}
	}

	[Fact]
	public void AnAmbienceEmitterPlaysOnlyWhileTheListenerIsWithinItsDistance()
	{
		// Aus01 has one emitter, at (-12, 1, 120), heard within 60 m.
		string[] screens = Run(c_toGo + "620 " + c_accelerate + " 1000\n800 dump\n1000 dump\n1300 dump\n", 1301, 4);
		Assert.Empty(Audio(screens[0], "Tunnel"));
		Assert.Single(Audio(screens[1], "\"Tunnel\" category Ambience"));
		Assert.Empty(Audio(screens[2], "Tunnel"));
	}

	// Rules.

	[Fact]
	public void CoDriverFileLinesBecomeCallsAtTheirCatseyesWithTheFirstMatchingIcon()
	{
		string folder = PlayerRun.NewDataFolder();
		Directory.CreateDirectory(Path.Combine(folder, "Art", "Tracks", "Test"));
		File.WriteAllText(Path.Combine(folder, "Art", "Tracks", "Test", "Co-driver.txt"),
			"header 1\nheader 2\nheader 3\n1 5 - Open Hairpin  Left\n2 9 - Hairpin  Right\n3 20 - Right  Tightens\n"
			+ "4 31 - Straight  100M\n5 40 - Over  Crest");
		string resources = EngineHost.ResourcesFolder;
		try
		{
			EngineHost.Reset();
			EngineHost.ResourcesFolder = folder;
			CatseyesManager catseyes = new GameObject("Catseyes").AddComponent<CatseyesManager>();
			CoDriverManager coDriver = new GameObject("CoDriver").AddComponent<CoDriverManager>();
			coDriver.SetBinding("Test", catseyes, null);
			List<CoDriverManager.CoDriverId> calls = coDriver.m_co_driver_track_map;
			Assert.Equal(new int[] { 5, 9, 20, 31, 40 }, calls.Select(c => c.catseye_id));
			Assert.Equal(new string[] { "Open Hairpin  Left", "Hairpin  Right", "Right  Tightens", "Straight  100M", "Over  Crest" },
				calls.Select(c => c.audioLine));
			// The phrase listed first wins over a shorter one inside it, right turns flip the left
			// icon, a call led by a bare direction gets the six, and a straight has none.
			Assert.Equal(new string[] { "cd_icon_1_l_o", "cd_icon_1_l", "cd_icon_6_l", "", "cd_icon_crest" }, calls.Select(c => c.texture_name));
			Assert.Equal(new bool[] { false, true, true, false, false }, calls.Select(c => c.flipTexture));
		}
		finally
		{
			EngineHost.Reset();
			EngineHost.ResourcesFolder = resources;
		}
	}

	[Fact]
	public void EveryEngineRpmTableLetsTheSweepLookupsEnd()
	{
		// The lookups scan the up table for the first entry at or above the target (at most the
		// redline), the down table back from the idle for one above it, and forward for one at or
		// below it; so up rises, down starts above the whole up table and ends at its lowest.
		string audio = Path.Combine(PlayerRun.RepoRoot(), "Resources", "Prefabs", "Audio");
		string[] prefabs = Directory.GetFiles(audio, "EngineSound*.prefab");
		Assert.Equal(6, prefabs.Length);
		foreach (string prefab in prefabs)
		{
			string text = File.ReadAllText(prefab);
			float[] up = Table(Regex.Match(text, "\"EngineSweepUp\": \"res:Audio/AudioEngineSweeps/([^\"]+)\"").Groups[1].Value);
			float[] down = Table(Regex.Match(text, "\"EngineSweepDown\": \"res:Audio/AudioEngineSweeps/([^\"]+)\"").Groups[1].Value);
			for (int i = 1; i < up.Length; i++)
			{
				Assert.True(up[i] >= up[i - 1], prefab + " up table falls at " + i);
			}
			Assert.True(down[0] > up.Max(), prefab);
			Assert.Equal(down.Min(), down[down.Length - 1]);
		}
	}

	private static float[] Table(string clip)
	{
		byte[] bytes = File.ReadAllBytes(Path.Combine(PlayerRun.RepoRoot(), "Resources", "Audio", "AudioEngineRPMtables", clip + ".bytes"));
		Assert.Equal(4096, bytes.Length);
		float[] table = new float[1024];
		System.Buffer.BlockCopy(bytes, 0, table, 0, bytes.Length);
		return table;
	}

	[Fact]
	public void MuteSavesTheCategoryVolumesOnceAndResumePutsThemBack()
	{
		try
		{
			EngineHost.Reset();
			Object.Instantiate(Resources.Load("Prefabs/Audio/AudioController"));
			HUDSoundManager hud = new GameObject("HUD").AddComponent<HUDSoundManager>();
			AudioController.SetCategoryVolume("Surfaces", 0.6f);
			AudioController.SetCategoryVolume("Crowd", 0.8f);
			AudioObject roll = AudioController.Play("Tarmac Roll");
			AudioController.Play("six");

			hud.MuteGameSounds();
			hud.MuteGameSounds();
			Assert.False(AudioController.IsPlaying("six"));
			Assert.Equal(0.0f, AudioController.GetCategoryVolume("Surfaces"));
			Assert.Equal(0.0f, AudioController.GetCategoryVolume("Kickup"));
			Assert.Equal(0.01f, AudioController.GetCategoryVolume("Crowd"));
			Assert.Equal(0.0f, roll.audio.volume);

			hud.ResumeGameSounds();
			hud.ResumeGameSounds();
			Assert.True(AudioController.IsPlaying("six"));
			Assert.Equal(0.6f, AudioController.GetCategoryVolume("Surfaces"));
			Assert.Equal(1.0f, AudioController.GetCategoryVolume("Kickup"));
			Assert.Equal(0.8f, AudioController.GetCategoryVolume("Crowd"));
			Assert.Equal(0.6f, roll.audio.volume, 3);
		}
		finally
		{
			EngineHost.Reset();
		}
	}
}
