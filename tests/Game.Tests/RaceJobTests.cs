using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// GO races from the main menu to the stage result, run through the Player; then the rules the
/// race rests on, checked in a Player run inside the test process.
/// </summary>
public class RaceJobTests
{
	// Skips both splash screens, turns the carousel to GO and opens it; the race loads from ~350.
	private const string c_toGo = "100 tap 500 400\n160 tap 500 400\n250 drag 700 384 300 384 20\n340 tap 512 384\n";
	// Chooses tilt control in the options, then opens GO as above.
	private const string c_toOptionsAndGo = "100 tap 500 400\n160 tap 500 400\n250 drag 300 384 700 384 20\n340 tap 512 384\n430 tap Tilt\n460 tap Back\n560 drag 700 384 300 384 20\n700 tap 512 384\n";
	// The on-screen controls of the touch profile (the accelerator also lies inside the tilt
	// profile's) and the race OSD buttons.
	private const string c_accelerate = "929 98";
	private const string c_steerRight = "270 98";
	private const string c_pause = "42 736";
	private const string c_reset = "982 738";
	// The pause menu's icons.
	private const string c_retire = "97 298";
	private const string c_restart = "406 298";
	private const string c_resume = "713 298";
	private const string c_bonnet = "851 536";

	private static string Dumps(int from, int to, int step)
	{
		string s = "";
		for (int f = from; f <= to; f += step)
		{
			s += f + " dump\n";
		}
		return s;
	}

	private static string[] Race(string script, int frames, params string[] flags)
	{
		return PlayerRun.Screens(PlayerRun.Run(script, PlayerRun.NewDataFolder(), new[] { "--frames", frames.ToString() }.Concat(flags).ToArray()));
	}

	private static string Label(string screen, string pattern)
	{
		Match m = Regex.Match(screen, "^label   \"(" + pattern + ")\"", RegexOptions.Multiline);
		return m.Success ? m.Groups[1].Value : null;
	}

	private static string Clock(string screen)
	{
		return Label(screen, @"\d\d:\d\d\.\d\d");
	}

	private static int Speed(string screen)
	{
		return int.Parse(Label(screen, @"\d+ mph").Split(' ')[0]);
	}

	private static bool Black(string screen)
	{
		return Regex.IsMatch(screen, "sprite  \"black_pixel\" \\[0,0 1024x768\\] depth 0 alpha (0\\.[5-9]|1\\.00)");
	}

	[Fact]
	public void GoFromTheMainMenuShowsTheLoadingScreenThenCountsDownAndStartsTheClock()
	{
		string[] screens = Race(c_toGo + "381 dump\n" + Dumps(440, 760, 10), 761);
		Assert.Contains("state GameState_Race", screens[0]);
		foreach (string text in new[] { StartJobTests.Text(553), StartJobTests.Text(19), StartJobTests.Text(539), StartJobTests.Text(89) })
		{
			Assert.Contains("label   \"" + text + "\"", screens[0]);
		}
		Assert.Contains("\"focus_wireframe\"", screens[0]);

		// The count shows 3, 2, 1 and GO in that order, each with its call, on a stopped clock.
		List<string> shown = new List<string>();
		foreach (string screen in screens.Skip(1))
		{
			string count = Label(screen, "[321]|GO !");
			if (count != null && (shown.Count == 0 || shown.Last() != count))
			{
				shown.Add(count);
				if (count != "GO !")
				{
					Assert.Equal("00:00.00", Clock(screen));
				}
			}
		}
		Assert.Equal(new[] { "3", "2", "1", "GO !" }, shown);
		string all = string.Join("\n", screens);
		foreach (string call in new[] { "THREE", "TWO", "ONE", "GO" })
		{
			Assert.Contains("audio   \"" + call + "\" category Speech", all);
		}
		Assert.True(string.CompareOrdinal(Clock(screens.Last()), "00:01.00") > 0, Clock(screens.Last()));
	}

	[Fact]
	public void TheAcceleratorDrivesAndChangesUpWhileTheSteeringOrTheTiltTurnsTheCarOffTheRoad()
	{
		// Straight on at full throttle: the speed rises and the engine's revs drop at each change up
		// (the engine sound's debug readout shows the revs it plays).
		string[] straight = Race(c_toGo + "620 hold " + c_accelerate + " 700\n" + Dumps(660, 1320, 15), 1321, "--debug", "m_showAudioEngine=true");
		int[] speeds = straight.Select(Speed).ToArray();
		float[] revs = straight.Select(s => float.Parse(Regex.Match(s, "RPM [0-9.]+ for ([0-9.]+)").Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();
		Assert.True(speeds.Last() > 80, string.Join(",", speeds));
		int changesUp = 0;
		for (int i = 1; i < speeds.Length; i++)
		{
			Assert.True(speeds[i] >= speeds[i - 1], string.Join(",", speeds));
			if (speeds[i] > 10 && revs[i] < revs[i - 1] - 800.0f)
			{
				changesUp++;
			}
		}
		Assert.True(changesUp >= 2, string.Join(",", revs));
		Assert.DoesNotContain("\"Grass Roll\"", string.Join("\n", straight));

		// Off the throttle, steering right takes the car onto the grass verge.
		string[] steered = Race(c_toGo + "620 hold " + c_accelerate + " 150\n775 hold " + c_steerRight + " 90\n870 dump\n", 871);
		Assert.Contains("\"Grass Roll\"", steered[0]);

		// With tilt control chosen in the options, tilting the device steers.
		string[] tilted = Race(c_toOptionsAndGo + "705 tilt 0 0 -1\n900 hold " + c_accelerate + " 400\n1090 dump\n1100 tilt 0 -0.3 -0.95\n1180 dump\n", 1181);
		Assert.DoesNotContain("\"steer_r\"", tilted[0]);
		Assert.DoesNotContain("\"Grass Roll\"", tilted[0]);
		Assert.Contains("\"Grass Roll\"", tilted[1]);
	}

	/// <summary>
	/// With tilt control the car is steered off the road into the ornament at (9, 60): its side
	/// strikes it, the impact and scrape sounds play and the stage ends with bodywork damage, which
	/// wear alone never gives.
	/// </summary>
	[Fact]
	public void SteeringIntoAnOrnamentCrashesWithItsSoundsAndDamagesTheBodywork()
	{
		string output = PlayerRun.Run(c_toOptionsAndGo + "980 hold " + c_accelerate + " 1200\n1070 tilt 0 -0.065 -1\n1232 dump\n1240 tilt 0 0 -1\n",
			PlayerRun.NewDataFolder(), "--frames", "2240");
		string crash = PlayerRun.Screens(output)[0];
		Assert.Contains("audio   \"CMR2_collision\" category Collisions", crash);
		Assert.Contains("audio   \"imp_scr_stone", crash);
		Assert.Matches("DamageBodyworkOld=0, DamageWheelsOld=0, .*DamageBodyworkNew=0\\.[1-9]", output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void CheckpointsShowTheSplitAndTheFinishOpensTheResultWithThePlayerAmongTheField()
	{
		// A lift off the throttle half way puts the player in the middle of the field.
		string script = c_toGo + "620 hold " + c_accelerate + " 300\n1500 hold " + c_accelerate + " 480\n" + Dumps(700, 2000, 10) + "2010 tap Proceed\n2100 dump\n";
		string[] screens = Race(script, 2101);
		string[] race = screens.Where(s => s.Contains("state GameState_Race")).ToArray();

		// Each checkpoint after the start line shows the gap to the best driver on green (ahead)
		// or red (behind); its sound plays once, not once a frame.
		List<string> splits = new List<string>();
		foreach (string screen in race)
		{
			string split = Label(screen, @"[-+]\d\d:\d\d\.\d\d");
			if (split != null)
			{
				Assert.Contains("sprite  \"white_pixel\" [0,630 184x16] depth 0 alpha", screen);
				Assert.Contains(split.StartsWith("-") ? "colour #00FF00" : "colour #FF0000", screen.Split('\n').First(l => l.Contains("[0,630 184x16]")));
				if (!splits.Contains(split))
				{
					splits.Add(split);
				}
			}
			Assert.True(Regex.Matches(screen, "audio   \"Checkpoint_").Count <= 1, screen);
		}
		Assert.Equal(7, splits.Count);
		Assert.Contains(race, s => s.Contains("audio   \"Checkpoint_"));

		// The finish fades out on a stopped clock.
		string[] fade = race.Where(Black).ToArray();
		Assert.True(fade.Length >= 3);
		string finalTime = Clock(fade[0]);
		Assert.All(fade, s => Assert.Equal(finalTime, Clock(s)));

		// The result lists the player's time among the others', in time order, with the gaps to
		// the winner.
		string result = screens.First(s => s.Contains("state GameState_PostRaceMenu"));
		MatchCollection rows = Regex.Matches(result, "^label   \"(\\d\\d) ([^\"]+)\" \\[80,(\\d+) .*\\n^label   \"(\\d\\d:\\d\\d\\.\\d\\d)\"", RegexOptions.Multiline);
		Assert.Equal(4, rows.Count);
		Match player = rows.Cast<Match>().Single(r => r.Groups[2].Value == "Player");
		Assert.Equal(finalTime, player.Groups[4].Value);
		Assert.NotEqual("01", player.Groups[1].Value);
		MatchCollection gaps = Regex.Matches(result, "^label   \"\\+(\\d\\d:\\d\\d\\.\\d\\d)\"", RegexOptions.Multiline);
		Assert.Equal(4, gaps.Count);
		for (int i = 0; i < rows.Count; i++)
		{
			Assert.Equal(int.Parse(rows[0].Groups[1].Value) + i, int.Parse(rows[i].Groups[1].Value));
			if (i > 0)
			{
				Assert.True(string.CompareOrdinal(rows[i - 1].Groups[4].Value, rows[i].Groups[4].Value) <= 0);
				double between = Seconds(rows[i].Groups[4].Value) - Seconds(rows[i - 1].Groups[4].Value);
				Assert.Equal(between, Seconds(gaps[i].Groups[1].Value) - Seconds(gaps[i - 1].Groups[1].Value), 2);
			}
		}

		Assert.Contains("state GameState_MainMenu", screens.Last());
	}

	[Fact]
	public void TheResetButtonAndTheResetLinesPutTheCarBackOnTheRoadAfterAFade()
	{
		// Steered onto the verge, then the reset button; later into the reset line along the road.
		string script = c_toGo + "620 hold " + c_accelerate + " 150\n775 hold " + c_steerRight + " 60\n838 dump\n840 tap " + c_reset + "\n842 dump\n872 dump\n936 dump\n"
			+ "950 hold " + c_accelerate + " 150\n1105 hold " + c_steerRight + " 90\n1200 hold " + c_accelerate + " 200\n1225 dump\n1245 dump\n1300 dump\n1420 tap " + c_pause + "\n1430 tap " + c_retire + "\n";
		string output = PlayerRun.Run(script, PlayerRun.NewDataFolder(), "--frames", "1460");
		string[] s = PlayerRun.Screens(output);
		const string grey = "sprite  \"reset\" [950,708 64x60] depth 0 alpha 1.00 colour #7F7F7F";
		const string white = "sprite  \"reset\" [950,708 64x60] depth 0 alpha 1.00 colour #FFFFFF";

		Assert.Contains("\"Grass Roll\"", s[0]);
		Assert.Contains(grey, s[1]);
		Assert.False(Black(s[1]));
		Assert.True(Black(s[2]));
		Assert.True(Speed(s[2]) <= 1);
		Assert.Contains(white, s[3]);
		Assert.False(Black(s[3]));
		Assert.Contains("\"Tarmac Roll\"", s[3]);
		Assert.DoesNotContain("\"Grass Roll\"", s[3]);

		Assert.Contains("\"Grass Roll\"", s[4]);
		Assert.True(Black(s[5]));
		Assert.DoesNotContain("\"Grass Roll\"", s[6]);
		Assert.Contains("AutoResets=1, ManualResets=1,", output);
	}

	[Fact]
	public void PauseStopsTimeAndItsMenuSwitchesTheCameraResumesRestartsAndRetires()
	{
		string script = c_toGo + "620 hold " + c_accelerate + " 300\n940 dump\n950 tap " + c_pause + "\n955 dump\n1010 dump\n1020 tap " + c_bonnet + "\n1025 dump\n"
			+ "1030 tap " + c_resume + "\n1035 dump\n1050 tap 500 400\n1080 dump\n1100 tap " + c_pause + "\n1110 tap " + c_restart + "\n1120 dump\n"
			+ Dumps(1200, 1320, 10) + "1500 tap " + c_pause + "\n1510 tap " + c_retire + "\n1520 dump\n";
		string[] s = Race(script, 1521);
		string paused = Clock(s[1]);
		Assert.Contains("sprite  \"play\"", s[1]);
		foreach (string text in new[] { "Resume", "Restart", "Retire", "Chase", "Bonnet" })
		{
			Assert.Contains("label   \"" + text + "\"", s[1]);
		}
		Assert.Equal(paused, Clock(s[2]));
		Assert.Equal(Speed(s[1]), Speed(s[2]));

		// The bonnet camera, chosen in the menu: the engine is heard from inside, not the exhaust.
		Func<string, string, string> colour = (screen, sprite) => screen.Split('\n').First(l => l.Contains("\"" + sprite + "\"")).Split('#')[1];
		Assert.Equal("F29919", colour(s[2], "chasecam_off"));
		Assert.Equal("F29919", colour(s[3], "bonnetcam_off"));
		Assert.NotEqual("F29919", colour(s[3], "chasecam_off"));
		Assert.Matches("audio   \"focus_[a-z]+_exh_[^\"]*\" source", s[0]);
		Assert.Matches("audio   \"focus_[a-z]+_eng_[^\"]*\" source", s[5]);

		// Resume: the menu goes, the race goes on from the next touch.
		Assert.DoesNotContain("label   \"Resume\"", s[4]);
		Assert.Contains("sprite  \"pause\"", s[4]);
		Assert.True(string.CompareOrdinal(Clock(s[5]), paused) > 0);

		// Restart loads the stage again and counts down on a clock at zero; retire leaves for the menu.
		Assert.Contains("label   \"" + StartJobTests.Text(553) + "\"", s[6]);
		Assert.Contains(s.Skip(7), x => Label(x, "3") != null && Clock(x) == "00:00.00");
		Assert.Contains("state GameState_MainMenu", s.Last());
	}

	[Fact]
	public void GoWithOtherSeedsRacesAnotherStageInAnotherCar()
	{
		// Every car and rally unlocked, so that GO has them all to pick from.
		string script = c_toGo + "381 dump\n620 hold " + c_accelerate + " 1300\n2000 dump\n";
		string[] first = Race(script, 2001, "--seed", "1", "--debug", "m_unlock_all=true");
		string[] second = Race(script, 2001, "--seed", "3", "--debug", "m_unlock_all=true");
		Func<string, string> stage = screen => Regex.Match(screen, "sprite  \"(button_[a-z]+\\d\\d)\"").Groups[1].Value;
		Func<string, string> car = screen => Regex.Match(screen, "sprite  \"([a-z]+)_wireframe\"").Groups[1].Value;
		Assert.NotEqual("", stage(first[0]));
		Assert.NotEqual(stage(first[0]), stage(second[0]));
		Assert.NotEqual("", car(first[0]));
		Assert.NotEqual(car(first[0]), car(second[0]));
		Assert.Contains("state GameState_PostRaceMenu", first[1]);
		Assert.Contains("state GameState_PostRaceMenu", second[1]);
		Assert.Contains(" Player\"", second[1]);
	}

	// ---- Rules the race rests on ----

	/// <summary>
	/// A Player run inside the test process, stepped frame by frame, so that the race's objects can
	/// be looked at between frames.
	/// </summary>
	private sealed class InProcessRace : IDisposable
	{
		private readonly PlayerHost m_host;
		public int Frame;

		public InProcessRace(string script, params string[] flags)
		{
			// As in a new process: no state left running or pending from an earlier test, and
			// Game.Start appends the device to the input profiles' prefix, once per process.
			GameStateSystem.SwitchState(null);
			FeSystem.Terminate();
			FieldInfo prefix = typeof(InputSystem).GetField("m_pre_input_profile_string", BindingFlags.NonPublic | BindingFlags.Static);
			prefix.SetValue(null, typeof(InputSystem).GetField("m_pre_input_profile_first_string", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
			m_host = new PlayerHost(PlayerOptions.Parse(new[] { "--data", PlayerRun.NewDataFolder(), "--seed", "1" }.Concat(flags).ToArray()));
			m_host.LoadScript(script.Split('\n'));
			m_host.Start();
		}

		public void RunTo(int frame)
		{
			for (; Frame <= frame; Frame++)
			{
				m_host.Step(Frame, TextWriter.Null);
			}
		}

		public static T Find<T>() where T : UnityEngine.Object
		{
			return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
		}

		public void Dispose()
		{
			GameStateSystem.SwitchState(null);
			FeSystem.Terminate();
			EngineHost.Quit();
			EngineHost.Reset();
		}
	}

	[Fact]
	public void TheCountdownHoldsTheCarAndTheClockAndClearsGoEvenAfterAQuickStart()
	{
		// The accelerator is held from before the count: the car crosses the start line at once.
		string[] screens = Race(c_toGo + "440 hold " + c_accelerate + " 400\n" + Dumps(440, 800, 5), 801);
		Dictionary<string, int> firstSeen = new Dictionary<string, int>();
		for (int i = 0; i < screens.Length; i++)
		{
			string count = Label(screens[i], "[321]|GO !");
			if (count != null && !firstSeen.ContainsKey(count))
			{
				firstSeen[count] = i * 5;
			}
			if (count != null && count != "GO !")
			{
				Assert.Equal(0, Speed(screens[i]));
				Assert.Equal("00:00.00", Clock(screens[i]));
			}
			if (count == "GO !")
			{
				Assert.True(string.CompareOrdinal(Clock(screens[i]), "00:00.85") < 0, screens[i]);
			}
		}
		Assert.InRange(firstSeen["2"] - firstSeen["3"], 55, 65);
		Assert.InRange(firstSeen["1"] - firstSeen["2"], 55, 65);
		Assert.InRange(firstSeen["GO !"] - firstSeen["1"], 55, 65);
		Assert.True(Speed(screens.Last()) > 20);
	}

	[Fact]
	public void CheckpointsCountOnceAsTheyAreLeftAndMoreThanFiveNodesBackIsTheWrongWay()
	{
		using (InProcessRace race = new InProcessRace(c_toGo))
		{
			race.RunTo(450);
			// The stage's race line: a node every 4 m along z from 0, a checkpoint every 15 nodes
			// from node 5 (z 20) to node 125 (z 500), the finish.
			GameObject target = new GameObject("Target");
			target.transform.position = new Vector3(1.0f, 0.0f, 30.0f);
			CatseyesManager line = target.AddComponent<CatseyesManager>();
			line.Init(target.transform);
			Assert.Equal(5, line.GetStartPositionCatseye());
			Action<float> moveTo = z =>
			{
				target.transform.position = new Vector3(0.0f, 0.0f, z);
				race.RunTo(race.Frame);
			};

			moveTo(21.9f);
			Assert.Equal(0, line.GetCurrentCheckPoint());
			for (float z = 22.5f; z <= 100.0f; z += 1.0f)
			{
				moveTo(z);
			}
			Assert.Equal(25, line.GetCurrentCatsEyeID());
			Assert.Equal(2, line.GetCurrentCheckPoint());

			// Turned round: five nodes back is still the right way, six is the wrong way.
			target.transform.rotation = Quaternion.LookRotation(Vector3.back);
			moveTo(80.0f);
			Assert.False(line.IsWrongWay());
			Assert.Equal(25, line.GetCurrentCatsEyeID());
			moveTo(76.0f);
			Assert.True(line.IsWrongWay());
			Assert.Equal(19, line.GetCurrentCatsEyeID());

			// Facing on again: the wrong way clears and the checkpoint passed before is not counted
			// a second time; a jump of several nodes in one frame counts the checkpoint it passes
			// (node 65); the last checkpoint is the finish.
			target.transform.rotation = Quaternion.identity;
			for (float z = 78.0f; z < 497.0f; z += z == 250.0f ? 30.0f : 1.0f)
			{
				moveTo(z);
				Assert.False(line.IsTargetTrackFinish());
			}
			Assert.False(line.IsWrongWay());
			Assert.Equal(8, line.GetCurrentCheckPoint());
			moveTo(499.0f);
			Assert.True(line.IsTargetTrackFinish());
		}
	}

	[Fact]
	public void AWheelRayOnAnOrnamentsBoxFindsNoSurfaceAndOneOnTheRoadFindsTheRoad()
	{
		using (InProcessRace race = new InProcessRace(c_toGo))
		{
			race.RunTo(450);
			RaycastHit hit;
			Assert.True(Physics.Raycast(new Vector3(9.0f, 5.0f, 60.0f), Vector3.down, out hit));
			Assert.Equal(-1, hit.triangleIndex);
			Assert.Equal(Surfaces.NO_OF_SURFACES, CMR2Surfaces.getSurfaceType(hit.triangleIndex));
			Assert.True(Physics.Raycast(new Vector3(0.0f, 5.0f, 100.0f), Vector3.down, out hit));
			Assert.Equal(Surfaces.TARMAC, CMR2Surfaces.getSurfaceType(hit.triangleIndex));
		}
	}

	[Fact]
	public void AResetPutsTheStoppedCarOnItsCurrentNodeOnTheRoadFacingTheNextNode()
	{
		string script = c_toGo + "620 hold " + c_accelerate + " 150\n775 hold " + c_steerRight + " 60\n840 tap " + c_reset + "\n";
		using (InProcessRace race = new InProcessRace(script))
		{
			race.RunTo(868);
			CMR2Car car = InProcessRace.Find<CMR2Car>();
			CatseyesManager line = InProcessRace.Find<CatseyesManager>();
			Assert.True(car.transform.position.x > 5.0f, car.transform.position.ToString());
			int node = line.GetCurrentCatsEyeID();
			race.RunTo(872);
			CatseyesManager.RaceLine at = line.GetCatseyes(node);
			CatseyesManager.RaceLine next = line.GetCatseyes(node + 1);
			Vector3 position = car.transform.position;
			Assert.Equal(at.Position.x, position.x, 1);
			Assert.Equal(at.Position.y, position.z, 1);
			Assert.InRange(position.y, 0.2f, 0.6f);
			Vector3 heading = new Vector3(next.Position.x - at.Position.x, 0.0f, next.Position.y - at.Position.y).normalized;
			Assert.True(Vector3.Dot(car.transform.forward, heading) > 0.99f, car.transform.forward.ToString());
			Assert.True(car.rigidbody.velocity.magnitude < 0.5f);
		}
	}

	[Fact]
	public void GearsChangeUpAtTheirSpeedsWithTheRevsUnderTheLimitAndDownWhenBraking()
	{
		string script = c_toGo + "620 hold " + c_accelerate + " 700\n1330 hold 775 98 400\n";
		using (InProcessRace race = new InProcessRace(script))
		{
			// Held in neutral at tick-over until GO, in first gear from GO.
			race.RunTo(600);
			CMR2CarData car = InProcessRace.Find<CMR2Car>().car;
			Assert.Equal(0, (int)car.gear);
			Assert.InRange(car.engineRevs, car.idleRPM * 0.9f, car.idleRPM * 1.2f);
			race.RunTo(700);
			Assert.Equal(1, (int)car.gear);
			int gear = 1;
			float speed = 0.0f, revs = 0.0f;
			while (race.Frame <= 1320)
			{
				race.RunTo(race.Frame);
				Assert.True(car.engineRevs <= car.maxRevs * 1.02f, car.engineRevs + " over " + car.maxRevs);
				Assert.True((int)car.gear >= gear, "changed down while accelerating");
				if ((int)car.gear > gear)
				{
					Assert.Equal(gear + 1, (int)car.gear);
					Assert.True(speed > car.gearUpShiftSpeed[gear] * 0.95f, speed + " mph in gear " + gear);
					Assert.True(revs > car.minimumRPMForUpShift * 0.95f, revs + " rpm in gear " + gear);
					gear = car.gear;
				}
				speed = car.speedMPH;
				revs = car.engineRevs;
			}
			Assert.True(gear >= 3, "top gear reached " + gear);

			// The brake slows the car and the gears come down one by one.
			int lowest = gear;
			while (race.Frame <= 1730)
			{
				race.RunTo(race.Frame);
				Assert.True((int)car.gear >= lowest - 1);
				lowest = Math.Min(lowest, car.gear);
			}
			Assert.True(car.speedMPH < 5.0f, car.speedMPH + " mph");
			Assert.Equal(1, lowest);

			// Car data that leaves the revs unset gets the default and a limit under it.
			car.maxRevs = 0.0f;
			car.revLimit = 0.0f;
			car.InitialiseCar(CarManager.car_type.CAR_FOCUS1, Vector3.zero);
			Assert.Equal(7000.0f, car.maxRevs);
			Assert.Equal(6650.0f, car.revLimit, 1);
			Assert.True(float.IsFinite(car.gearRatio[1]) && float.IsFinite(car.maxRevsInv));
		}
	}

	[Fact]
	public void CompetitorsComeFromTheStageLengthInTimeOrderAndThePlayerTakesHisPlaceWithGapsToTheWinner()
	{
		using (InProcessRace race = new InProcessRace(c_toGo))
		{
			race.RunTo(450);
			List<DriverInfo> field = RaceManager.m_DriverInfo;
			Assert.Equal(11, field.Count);
			// 0.48 km (the stage's length, as the race line is long) at the best driver's 90 km/h.
			Assert.InRange(field[0].TotalTime, 19.2f * 0.98f, 19.2f * 1.02f);
			for (int i = 0; i < field.Count; i++)
			{
				Assert.Equal(field[i].TotalTime, field[i].SplitTimes.Sum(), 2);
				Assert.Equal(8, field[i].SplitTimes.Length);
				if (i > 0)
				{
					Assert.True(field[i - 1].TotalTime <= field[i].TotalTime);
				}
			}

			float best = field[0].TotalTime;
			float time = (field[2].TotalTime + field[3].TotalTime) / 2.0f;
			Chrono.SetSavedProfileTime(time);
			RaceManager.GenerateRaceCompetitorList();
			RaceManager.GenerateRaceCompetitorList();
			Assert.Equal(12, RaceManager.m_DriverInfo.Count);
			Assert.Equal(3, RaceManager.GetLastRacePlayerPosition());
			DriverInfo player = RaceManager.m_DriverInfo[3];
			Assert.Equal("04 " + RaceManager.PLAYER_NAME, player.PositionName);
			Assert.Equal(Chrono.GetTimeString(time - best, false, true), player.DifferenceTime);
			Assert.Equal("", RaceManager.m_DriverInfo[0].DifferenceTime);

			// A faster time moves the player to the top and the gaps are measured from him.
			RaceManager.UpdatePostRace(best - 1.0f);
			Assert.Equal(0, RaceManager.GetLastRacePlayerPosition());
			Assert.Equal("01 " + RaceManager.PLAYER_NAME, RaceManager.m_DriverInfo[0].PositionName);
			Assert.Equal(Chrono.GetTimeString(1.0f, false, true), RaceManager.m_DriverInfo[1].DifferenceTime);
		}
	}

	private static double Seconds(string clock)
	{
		return int.Parse(clock.Substring(0, 2)) * 60 + double.Parse(clock.Substring(3), CultureInfo.InvariantCulture);
	}
}
