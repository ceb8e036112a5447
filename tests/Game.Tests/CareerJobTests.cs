/*
 * Checks the career modes in two ways. CareerJobTests builds input scripts with Script, runs the
 * Player and reads the dumped screens in order, along with the files left in the data folder's
 * persistent subfolder. Tests that reuse one folder run the Player several times, so later runs
 * load what earlier ones saved. CareerRuleTests calls GameManager, RaceManager and UnlockManager
 * directly in this process and reads the state the flow asked for through reflection. Those
 * managers keep static state, so each rule test begins with StartCareer, and some tests undo their
 * changes in finally blocks.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// The career modes (single stage, single rally, championship), run through the Player as a person
/// would: menus by taps, each race driven by holding the on-screen accelerator.
/// </summary>
public class CareerJobTests
{
	// Skips both splash screens and opens Single player, where the championship is centred.
	private const string c_toSinglePlayer = "100 tap 500 400\n160 tap 500 400\n250 tap 512 384\n";
	// The damaged part of the engine's bar on the service area's repairs tab.
	private const string c_engineDamageBar = @"\[570,469 \d+x20\] depth 13 ";

	/// <summary>
	/// An input script written step by step: a tap waits for the screen it opens, a race holds the
	/// accelerator until the stage result is up.
	/// </summary>
	private class Script
	{
		/// <summary>
		/// A script begins on the single player menu; its first command goes at frame 340, 90
		/// frames after the last tap there.
		/// </summary>
		private readonly StringBuilder m_text = new StringBuilder(c_toSinglePlayer);
		private int m_frame = 340;

		public Script Do(string command)
		{
			// Writes the command at the current frame and moves the next command 90 frames on;
			// most builders go through here.
			m_text.Append(m_frame + " " + command + "\n");
			m_frame += 90;
			return this;
		}

		public Script Tap(string what)
		{
			return Do("tap " + what);
		}

		// Lets the carousel settle before the next tap.
		public Script Drag(int from, int to)
		{
			Do("drag " + from + " 384 " + to + " 384 20");
			// A drag moves on 200 frames in all: 90 from Do and 110 here.
			m_frame += 110;
			return this;
		}

		// The screen just after the last tap, while its sound plays.
		public Script Glance()
		{
			// m_frame is already 90 past the last command, so this dumps 5 frames after it; no
			// frame is added, so Glance has that meaning only right after a command.
			m_text.Append((m_frame - 85) + " dump\n");
			return this;
		}

		public Script Dump()
		{
			m_text.Append(m_frame + " dump\n");
			// Moves on one frame so that a following command does not share the dump's frame.
			m_frame += 1;
			return this;
		}

		public Script Race()
		{
			// The hold starts 10 frames on with a length of 1250; the next command comes 1400
			// frames later.
			m_text.Append((m_frame + 10) + " hold 929 98 1250\n");
			m_frame += 1400;
			return this;
		}

		/// <summary>
		/// From the rally intro or the standings: the service area before stages 1, 3 and 5, the
		/// race, its result and the standings.
		/// </summary>
		public Script Stage(int index)
		{
			Tap("Proceed");
			// Indexes 0, 2 and 4 are the first, third and fifth stages.
			if (index % 2 == 0)
			{
				Tap("Proceed");
			}
			return Race().Tap("Proceed");
		}

		public string Run(string data)
		{
			// The run stops one frame past m_frame.
			return PlayerRun.Run(m_text.ToString(), data, "--frames", (m_frame + 1).ToString());
		}
	}

	private static string Persistent(string data, string file)
	{
		return Path.Combine(data, "persistent", file);
	}

	// The leaderboard rows: rank and name, time or points, car, gap.
	private static string Rows(string screen)
	{
		// Keeps only labels at depth 10 or 60, so two screens can be compared by their rows alone.
		return string.Join("\n", screen.Split('\n').Where(l => l.StartsWith("label") && (l.Contains(" depth 10 ") || l.Contains(" depth 60 "))));
	}

	private static string Label(string screen, string prefix)
	{
		// First throws if no label starts with the prefix.
		return screen.Split('\n').First(l => l.StartsWith("label   \"" + prefix));
	}

	[Fact]
	public void SingleStageGoesFromTheServiceAreaThroughTheRaceToItsScrollingResult()
	{
		// Dumps in order: stage choice, service area, race result, the result after a tap at
		// 874,254, after a tap at 874,516, and the main menu after Proceed.
		Script script = new Script().Drag(700, 300).Tap("512 384").Tap("512 384").Dump()
			.Tap("512 384").Tap("512 384").Dump().Tap("Proceed").Race().Dump()
			.Tap("874 254").Dump().Tap("874 516").Dump().Tap("Proceed").Dump();
		string output = script.Run(PlayerRun.NewDataFolder());
		string[] screens = PlayerRun.Screens(output);

		Assert.Contains("state GameState_SelectStage", screens[0]);
		Assert.Contains("\"button_aus01\"", screens[0]);
		Assert.Contains("state GameState_ServiceArea", screens[1]);
		Assert.Contains("\"" + StartJobTests.Text(85) + "\"", screens[1]);
		Assert.Contains("\"button_aus01\"", screens[1]);

		Assert.Contains("state GameState_PostRaceMenu", screens[2]);
		Assert.Contains(" Player\"", screens[2]);
		// The fourth word of the RaceManager stage-time log line, with its comma stripped, must
		// appear on the result as a quoted label.
		string time = output.Split('\n').First(l => l.StartsWith("RaceManager: stage time ")).Split(' ')[3].TrimEnd(',');
		Assert.Contains("\"" + time + "\"", screens[2]);
		Assert.Contains("label   \"01 ", screens[2]);
		// The first tap moves the list off row 01 and onto row 05; the second brings back exactly
		// the first rows.
		Assert.DoesNotContain("label   \"01 ", screens[3]);
		Assert.Contains("label   \"05 ", screens[3]);
		Assert.Equal(Rows(screens[2]), Rows(screens[4]));

		Assert.Contains("state GameState_MainMenu", screens[5]);
	}

	[Fact]
	public void ServiceAreaRepairSpendsTimeOnADamagedPartAndQuitLeavesTheRally()
	{
		// This prefix reaches the rally intro, as the single rally test shows; after two stages
		// the taps open the service area, then a tap at 884,479 and a Quit follow.
		Script script = new Script().Drag(300, 700).Tap("512 384").Tap("512 384").Tap("512 384")
			.Stage(0).Stage(1).Tap("Proceed").Tap(StartJobTests.Text(155)).Dump().Tap("884 479").Dump().Tap("Quit").Dump();
		string[] screens = PlayerRun.Screens(script.Run(PlayerRun.NewDataFolder()));

		Assert.Contains("state GameState_ServiceArea", screens[0]);
		foreach (int part in new[] { 198, 199, 200, 201 })
		{
			// The strings with ids 198 to 201 must all be on the service screen.
			Assert.Contains("\"" + StartJobTests.Text(part) + "\"", screens[0]);
		}
		Assert.Contains("\"" + StartJobTests.Text(208) + "\"", screens[0]);
		// The full 30:00.00 of service time and the engine bar are on screen before the repair.
		Assert.Contains("\"30:00.00\"", screens[0]);
		Assert.Matches(c_engineDamageBar, screens[0]);
		// After the tap at 884,479, five minutes are gone and the engine bar is no longer drawn.
		Assert.Contains("\"25:00.00\"", screens[1]);
		Assert.DoesNotMatch(c_engineDamageBar, screens[1]);
		Assert.Contains("state GameState_MainMenu", screens[2]);
	}

	[Fact]
	public void LockedChampionshipRallyAndCarPlayErrorAndStay()
	{
		string data = PlayerRun.NewDataFolder();
		Script championship = new Script().Tap("512 384").Drag(600, 400).Tap("512 384").Glance();
		string[] screens = PlayerRun.Screens(championship.Run(data));
		// A second run on the same folder, where nothing has been unlocked, adds glances at rally
		// choice and car choice.
		Script stage = new Script().Drag(700, 300).Tap("512 384").Drag(600, 400).Tap("512 384").Glance()
			.Drag(400, 600).Tap("512 384").Tap("512 384").Drag(600, 400).Tap("512 384").Glance();
		screens = screens.Concat(PlayerRun.Screens(stage.Run(data))).ToArray();

		string[] states = { "GameState_SelectChampionship", "GameState_SelectRallyMenu", "GameState_SelectCar" };
		// Each glance must still show its selection state, with a lock drawn and the error sound
		// playing.
		for (int i = 0; i < states.Length; ++i)
		{
			Assert.Contains("state " + states[i], screens[i]);
			Assert.Contains("\"lock\"", screens[i]);
			Assert.Contains("audio   \"error\"", screens[i]);
		}
	}

	[Fact]
	public void SingleRallyResumedAfterItsSecondStageFinishesAndKeepsItsBestTime()
	{
		string data = PlayerRun.NewDataFolder();
		// First run: the rally intro is dumped, two stages are played, the standings are dumped,
		// then Quit leads to the main menu.
		Script first = new Script().Drag(300, 700).Tap("512 384").Tap("512 384").Tap("512 384").Dump()
			.Stage(0).Stage(1).Dump().Tap("Quit").Dump();
		string[] before = PlayerRun.Screens(first.Run(data));
		Assert.Contains("state GameState_PreRally", before[0]);
		// No best time exists yet, so the intro shows --:--.--.
		Assert.Contains("\"" + StartJobTests.Text(283) + "--:--.--\"", before[0]);
		Assert.Contains("\"" + StartJobTests.Text(526).Replace("{0}", "2") + "\"", before[1]);
		Assert.Contains("state GameState_MainMenu", before[2]);
		// Quitting mid-rally leaves RallyProfile.txt behind.
		Assert.True(File.Exists(Persistent(data, "RallyProfile.txt")));

		// Second run on the same folder: the resume screen, the entry labelled by string 558, the
		// service area before the third stage and that stage, then stages 3 to 5 through Stage.
		Script second = new Script().Drag(300, 700).Tap("512 384").Dump().Tap(StartJobTests.Text(558)).Dump()
			.Tap("Proceed").Dump().Tap("Proceed").Race().Tap("Proceed");
		for (int stage = 3; stage < 6; ++stage)
		{
			second.Stage(stage);
		}
		// Then come the rally result, the main menu, and back through the rally menu to the intro,
		// before Quit.
		second.Tap("Proceed").Dump().Tap("Proceed").Dump()
			.Tap("512 384").Drag(300, 700).Tap("512 384").Dump().Tap("512 384").Tap("512 384").Dump().Tap("Quit");
		string[] after = PlayerRun.Screens(second.Run(data));
		Assert.Contains("state GameState_ResumeRally", after[0]);
		// The resumed standings match the ones the first run ended with.
		Assert.Equal(Rows(before[1]), Rows(after[1]));
		Assert.Contains("state GameState_ServiceArea", after[2]);
		// Damage from the first run's stages comes back with the profile.
		Assert.Matches(c_engineDamageBar, after[2]);
		Assert.Contains("state GameState_PostRally", after[3]);
		// Split('"')[1] is the whole quoted text of the best-time label.
		string best = Label(after[3], StartJobTests.Text(283)).Split('"')[1];
		Assert.DoesNotContain("--:--.--", best);
		Assert.Contains("state GameState_MainMenu", after[4]);
		Assert.Contains("state GameState_SelectRallyMenu", after[5]);
		Assert.Contains("state GameState_PreRally", after[6]);
		Assert.Contains("\"" + best + "\"", after[6]);
		// PBTimes.txt's first line is no longer 0 once the rally is finished.
		Assert.NotEqual("0", File.ReadLines(Persistent(data, "PBTimes.txt")).First());

		// Third run: the entry labelled by string 559 on the resume screen goes to rally choice
		// and deletes the saved rally.
		Script third = new Script().Drag(300, 700).Tap("512 384").Tap(StartJobTests.Text(559)).Dump();
		string[] restart = PlayerRun.Screens(third.Run(data));
		Assert.Contains("state GameState_SelectRallyMenu", restart[0]);
		Assert.False(File.Exists(Persistent(data, "RallyProfile.txt")));

		// An emptied saved rally cannot be resumed: the player is told so in their language.
		File.WriteAllText(Persistent(data, "RallyProfile.txt"), "");
		// The frames follow Script's pattern: a drag at 340 takes 200 frames, so the tap comes at
		// 540; then a tap on the French text of 558.
		string french = PlayerRun.Run(c_toSinglePlayer + "340 drag 300 384 700 384 20\n540 tap 512 384\n640 tap "
			+ StartJobTests.Text(558, "string_table_FRA.csv") + "\n730 dump\n", data, "--frames", "731", "--language", "French");
		string resume = PlayerRun.Screens(french)[0];
		// The screen shows string 570, and the resume entry is gone.
		Assert.Contains("\"" + StartJobTests.Text(570, "string_table_FRA.csv") + "\"", resume);
		Assert.DoesNotContain("\"" + StartJobTests.Text(558, "string_table_FRA.csv") + "\"", resume);
	}

	[Fact]
	public void ChampionshipResumedAfterItsSecondStageEndsWithItsPlaceAndUnlocksItsRewards()
	{
		string data = PlayerRun.NewDataFolder();
		// First run: three centre taps into the championship, two stages, then Quit;
		// ChampionshipProfile.txt remains.
		Script first = new Script().Tap("512 384").Tap("512 384").Tap("512 384").Stage(0).Stage(1).Tap("Quit").Dump();
		Assert.Contains("state GameState_MainMenu", PlayerRun.Screens(first.Run(data))[0]);
		Assert.True(File.Exists(Persistent(data, "ChampionshipProfile.txt")));

		// Resumes through the entry labelled by string 556, then plays stages 2 to 5 of the first
		// rally and all six of the second and third.
		Script second = new Script().Tap("512 384").Dump().Tap(StartJobTests.Text(556));
		for (int rally = 0; rally < 3; ++rally)
		{
			for (int stage = rally == 0 ? 2 : 0; stage < 6; ++stage)
			{
				second.Stage(stage);
			}
			// Dumps the rally result, then what Proceed opens next: the next rally's intro or,
			// after the third rally, the championship result.
			second.Tap("Proceed").Dump().Tap("Proceed").Dump();
		}
		// Then Proceed and two centre taps reach championship choice, and a drag brings SILVER CUP
		// on screen.
		second.Tap("Proceed").Tap("512 384").Tap("512 384").Dump().Drag(600, 400).Dump();
		string output = second.Run(data);
		string[] screens = PlayerRun.Screens(output);

		Assert.Contains("\"" + StartJobTests.Text(555) + "\"", screens[0]);
		string[] rallies = { "GREECE", "CORSICA" };
		// Screens 1 and 3 are rally results, each showing +10; screens 2 and 4 are the intros of
		// Greece and Corsica.
		for (int rally = 0; rally < 2; ++rally)
		{
			Assert.Contains("state GameState_PostRally", screens[1 + 2 * rally]);
			Assert.Contains("\"+10\"", screens[1 + 2 * rally]);
			Assert.Contains("state GameState_PreRally", screens[2 + 2 * rally]);
			Assert.Contains(rallies[rally] + " RALLY", screens[2 + 2 * rally]);
		}
		// After the third rally the player is first with 30 points, 10 for each rally.
		Assert.Contains("\"" + StartJobTests.Text(282) + "\"", screens[5]);
		Assert.Contains("label   \"01 Player\"", screens[5]);
		Assert.Contains("\"30\"", screens[5]);

		Assert.Contains("state GameState_PostChampionship", screens[6]);
		Assert.Contains("\"" + StartJobTests.Text(222).Replace("{0}", "Bronze Cup") + "\"", screens[6]);
		Assert.Contains("\"" + StartJobTests.Text(224) + "\"", screens[6]);
		Assert.Contains("\"Silver Cup\"", screens[6]);
		// Finishing the championship deletes its profile and marks Silver as unlocked in
		// CurrentContents.csv.
		Assert.False(File.Exists(Persistent(data, "ChampionshipProfile.txt")));
		Assert.Equal("0", File.ReadLines(Persistent(data, "ChPositions.txt")).First());
		Assert.Contains("Championship,Silver,TRUE", File.ReadAllText(Persistent(data, "CurrentContents.csv")));

		Assert.Contains("state GameState_SelectChampionship", screens[7]);
		Assert.Contains("\"gold_cup\"", screens[7]);
		Assert.Contains("SILVER CUP", screens[8]);
		Assert.DoesNotContain("\"lock\"", screens[8]);
	}
}

/// <summary>
/// The rules the career rests on, run in this process against the game's own data: the step order
/// of each mode, the saved profile, the standings and points, the repair budget and unlocking.
/// </summary>
public class CareerRuleTests
{
	/// <summary>
	/// Repair times are counted in milliseconds: 30 × c_minute appears on the service screen as
	/// 30:00.00.
	/// </summary>
	private const int c_minute = 60000;

	private static void StartCareer()
	{
		// Drops the current state and the front end before resetting the engine host, and gives
		// each test a fresh data folder.
		GameStateSystem.SwitchState(null);
		FeSystem.Terminate();
		EngineHost.Reset();
		EngineHost.DataFolder = PlayerRun.NewDataFolder();
		// GameManager's loaded data outlives a test in this process, so it is loaded only while no
		// championship is known.
		if (ChampionshipManager.getChampionshipCount() == 0)
		{
			GameManager.Initialise();
		}
	}

	// The state the flow asked for, without its "GameState_".
	private static string Asked()
	{
		// m_nextState is private and static, so reflection is needed to read it; if nothing has
		// been asked for, GetType on null throws.
		object state = typeof(GameStateSystem).GetField("m_nextState", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		return state.GetType().Name.Substring("GameState_".Length);
	}

	private static string Walk(GameManager.Mode_type mode)
	{
		GameManager.SwitchMode(mode);
		List<string> steps = new List<string> { Asked() };
		// Stops at the main menu or after 200 steps, so a flow that never returns cannot loop
		// forever.
		while (steps[steps.Count - 1] != "MainMenu" && steps.Count < 200)
		{
			GameManager.NextStep();
			steps.Add(Asked());
			// Each PreRally is followed by its rally's name, e.g. Australia1.
			if (steps[steps.Count - 1] == "PreRally")
			{
				steps.Add(GameManager.GetCurrentRallyName());
			}
		}
		return string.Join(" ", steps);
	}

	private static void SetStage(params object[] timeByName)
	{
		RaceManager.m_DriverInfo.Clear();
		for (int i = 0; i < timeByName.Length; i += 2)
		{
			// Arguments alternate name and time; times must be float literals, because unboxing a
			// boxed double as float throws.
			RaceManager.m_DriverInfo.Add(new DriverInfo { Name = (string)timeByName[i], TotalTime = (float)timeByName[i + 1] });
		}
	}

	private static string Standings()
	{
		// Each row reads name:rally time/gap to leader/points, e.g. A:180/0/10.
		return string.Join(" ", RaceManager.m_ChDriverInfo.Select(r => r.PositionName + ":" + r.RallyTime + "/" + r.RallyDifferenceTime + "/" + r.ChScore));
	}

	[Fact]
	public void EachModeWalksItsStepsAndBacksOutOfThem()
	{
		StartCareer();
		// One service followed by two stages, each with its result and standings; three of these
		// make a rally.
		const string rally = "ServiceArea Race PostRaceMenu PostRaceMenuAccum Race PostRaceMenu PostRaceMenuAccum ";
		const string stages = rally + rally + rally + "PostRally";
		Assert.Equal("SelectRallyMenu SelectStage SelectCar ServiceArea Race PostRaceMenu MainMenu", Walk(GameManager.Mode_type.MODE_SINGLE_STAGE));
		Assert.Equal("SelectRallyMenu SelectCar PreRally Australia1 " + stages + " MainMenu", Walk(GameManager.Mode_type.MODE_SINGLE_RALLY));
		Assert.Equal("SelectChampionship SelectCar PreRally Australia1 " + stages + " PreRally Greece1 " + stages + " PreRally Corsica1 " + stages
			+ " PostChampionship MainMenu", Walk(GameManager.Mode_type.MODE_CHAMPIONSHIP));
		Assert.Equal("Race PostRaceMenu MainMenu", Walk(GameManager.Mode_type.MODE_GO));

		GameManager.SwitchMode(GameManager.Mode_type.MODE_CHAMPIONSHIP);
		// Going back from the first championship step leaves for the single player menu.
		GameManager.PrevStep();
		Assert.Equal("SinglePlayer", Asked());
		GameManager.SwitchMode(GameManager.Mode_type.MODE_CHAMPIONSHIP);
		GameManager.NextStep();
		GameManager.PrevStep();
		Assert.Equal("SelectChampionship", Asked());
		GameManager.SwitchMode(GameManager.Mode_type.MODE_SINGLE_STAGE);
		GameManager.SetSubsetRallyId(1);
		GameManager.NextStep();
		GameManager.SetSubsetTrackId(3);
		GameManager.NextStep();
		GameManager.PrevStep();
		Assert.Equal("SelectStage", Asked());
		// Going back from car choice to stage choice resets the chosen track from 3 to 0.
		Assert.Equal(0, GameManager.GetSubsetTrackId());
		GameManager.PrevStep();
		Assert.Equal("SelectRallyMenu", Asked());
		GameManager.SwitchMode(GameManager.Mode_type.MODE_SINGLE_RALLY);
		GameManager.NextStep();
		GameManager.PrevStep();
		Assert.Equal("SelectRallyMenu", Asked());
		GameManager.NextStep();
		GameManager.NextStep();
		GameManager.PrevStep();
		// Going back from the rally intro leaves the flow for the main menu.
		Assert.Equal("MainMenu", Asked());
		GameManager.SwitchMode(GameManager.Mode_type.MODE_SINGLE_RALLY);
		GameManager.QuitFlow();
		Assert.Equal("MainMenu", Asked());
	}

	[Fact]
	public void ProfileBringsBackTheStepStandingsDamageAndServiceTime()
	{
		StartCareer();
		GameManager.SwitchMode(GameManager.Mode_type.MODE_SINGLE_RALLY);
		GameManager.SetSubsetRallyId(2);
		GameManager.NextStep();
		GameManager.SetSubsetCarId(1);
		GameManager.NextStep();
		GameManager.NextStep();
		// Single rally, rally 2 and car 1, up to the service area, where five minutes of repair
		// leave 25.
		RaceManager.Repair(5 * c_minute);
		Damage.DamageStruct damage = new Damage.DamageStruct();
		damage.Init();
		damage.m_EngineDamage = 0.4f;
		damage.m_WheelDamage[2] = 0.7f;
		damage.BonnetInfo = 2;
		RaceManager.RestoreDamage(damage);
		RaceManager.m_ChDriverInfo.Add(new ChDriverInfo { PositionName = RaceManager.PLAYER_NAME, RallyTime = 100.5f });
		RaceManager.m_ChDriverInfo.Add(new ChDriverInfo { PositionName = "Rival", RallyTime = 101.25f, RallyDifferenceTime = 0.75f });
		string saved = Standings();
		// Stepping into the race saves a rally profile, not a championship one.
		GameManager.NextStep();
		Assert.True(GameManager.RallyProfileExists());
		Assert.False(GameManager.ChampionshipProfileExists());

		// Clears what the profile holds, so the load has to bring it back.
		RaceManager.ResetDamage();
		VisualDamage.BonnetInfo = 0;
		RaceManager.SetRepairTime(0);
		GameManager.SwitchMode(GameManager.Mode_type.MODE_GO);
		// With no championship saved, loading returns a non-empty string and leaves GO mode's Race
		// as the asked state.
		Assert.NotEqual("", GameManager.LoadChampionshipProfile(true));
		Assert.Equal("Race", Asked());

		// An empty string means the load worked: mode, track Gre01 for rally 2, car 1 as
		// CAR_IMPREZA1, service time, damage, bonnet and standings all come back.
		Assert.Equal("", GameManager.LoadRallyProfile(true));
		Assert.Equal("Race", Asked());
		Assert.True(GameManager.IsCurrentStepJustLoaded());
		Assert.Equal(GameManager.Mode_type.MODE_SINGLE_RALLY, GameManager.GetCurrentGameMode());
		Assert.Equal("Gre01", GameManager.GetCurrentTrackName());
		Assert.Equal(CarManager.car_type.CAR_IMPREZA1, GameManager.GetGlobalCarId());
		Assert.Equal(25 * c_minute, RaceManager.GetRepairTime());
		Assert.Equal(0.4f, RaceManager.m_currentDamage.GetEngineDamage());
		Assert.Equal(0.7f, RaceManager.m_currentDamage.GetSavedProfileDamageValues().m_WheelDamage[2]);
		Assert.Equal(2, VisualDamage.BonnetInfo);
		Assert.Equal(saved, Standings());

		// The first step after a load clears the just-loaded flag.
		GameManager.NextStep();
		Assert.Equal("PostRaceMenu", Asked());
		Assert.False(GameManager.IsCurrentStepJustLoaded());

		// Restarting the stage brings back the state before it, and stays where the flow is.
		RaceManager.SetRepairTime(0);
		RaceManager.CleanChDriverInfo();
		// With false, the values are restored but the flow stays where it is and the flag is not
		// set.
		Assert.Equal("", GameManager.LoadRallyProfile(false));
		Assert.Equal("PostRaceMenu", Asked());
		Assert.False(GameManager.IsCurrentStepJustLoaded());
		Assert.Equal(25 * c_minute, RaceManager.GetRepairTime());
		Assert.Equal(saved, Standings());

		GameManager.RemoveRallyProfile();
		Assert.False(GameManager.RallyProfileExists());
		// Without a file, loading returns a non-empty string again.
		Assert.NotEqual("", GameManager.LoadRallyProfile(true));
	}

	[Fact]
	public void StandingsAddStageTimesAndRallyPlacesGivePoints()
	{
		StartCareer();
		string player = RaceManager.PLAYER_NAME;
		GameManager.SwitchMode(GameManager.Mode_type.MODE_CHAMPIONSHIP);
		// Times add up per driver: A 100 + 80 = 180, player 90 + 100 = 190, B 110 + 85 = 195,
		// giving gaps of 10 and 15 to the leader.
		SetStage("A", 100.0f, player, 90.0f, "B", 110.0f);
		RaceManager.UpdatePostRaceAccum();
		SetStage("A", 80.0f, player, 100.0f, "B", 85.0f);
		RaceManager.UpdatePostRaceAccum();
		Assert.Equal("A:180/0/0 Player:190/10/0 B:195/15/0", Standings());

		RaceManager.UpdatePostRally();
		// Places 1 to 3 of a championship rally get 10, 8 and 6 points; SortChampionshipPosition
		// returns the player's place counting from 1.
		Assert.Equal("A:180/0/10 Player:190/10/8 B:195/15/6", Standings());
		Assert.Equal(2, RaceManager.SortChampionshipPosition());

		// The next rally starts its times again and keeps the points; equal points keep the
		// rally's order.
		RaceManager.StartNewRally();
		Assert.Equal("A:0/0/10 Player:0/0/8 B:0/0/6", Standings());
		// The player wins, 8 + 10 = 18; A is second, 10 + 8 = 18; B is third, 6 + 6 = 12.
		SetStage("B", 60.0f, player, 50.0f, "A", 55.0f);
		RaceManager.UpdatePostRaceAccum();
		RaceManager.UpdatePostRally();
		Assert.Equal(1, RaceManager.SortChampionshipPosition());
		Assert.Equal("Player:50/0/18 A:55/5/18 B:60/10/12", Standings());
		Assert.Equal(8, RaceManager.m_ChDriverInfo[1].ChDifferenceScore);
		// The lookup gives the row index, or -1 for a name not in the list.
		Assert.Equal(2, RaceManager.FindCompetitorChDriverList("B"));
		Assert.Equal(-1, RaceManager.FindCompetitorChDriverList("Nobody"));

		// A single rally gives no points.
		GameManager.SwitchMode(GameManager.Mode_type.MODE_SINGLE_RALLY);
		// After the mode switch only this stage's two drivers are listed, and they get no points.
		SetStage(player, 50.0f, "A", 55.0f);
		RaceManager.UpdatePostRaceAccum();
		RaceManager.UpdatePostRally();
		Assert.Equal("Player:50/0/0 A:55/5/0", Standings());
	}

	[Fact]
	public void ServiceTimeComesFromTheChampionshipAndRunsOut()
	{
		StartCareer();
		GameManager.SwitchMode(GameManager.Mode_type.MODE_SINGLE_STAGE);
		GameManager.NextStep();
		GameManager.NextStep();
		// Zeroed before stepping into the service, which still gives the full 30 minutes.
		RaceManager.SetRepairTime(0);
		GameManager.NextStep();
		Assert.Equal("ServiceArea", Asked());
		Assert.Equal(30 * c_minute, RaceManager.GetRepairTime());

		GameManager.SwitchMode(GameManager.Mode_type.MODE_CHAMPIONSHIP);
		GameManager.SetSubsetChId(1);
		GameManager.NextStep();
		GameManager.NextStep();
		GameManager.NextStep();
		Assert.Equal("ServiceArea", Asked());
		// Championship 1's own m_RepairMinutes, 25, sets the time.
		Assert.Equal(ChampionshipManager.GetChampionship(1).m_RepairMinutes * c_minute, RaceManager.GetRepairTime());
		Assert.Equal(25 * c_minute, RaceManager.GetRepairTime());
		// Five 5-minute repairs use all 25 minutes; after that a further 5 cannot be afforded.
		for (int i = 0; i < 5; ++i)
		{
			Assert.True(RaceManager.CanRepair(5 * c_minute));
			RaceManager.Repair(5 * c_minute);
		}
		Assert.Equal(0, RaceManager.GetRepairTime());
		Assert.False(RaceManager.CanRepair(5 * c_minute));

		// The next service has its full time again.
		while (Asked() != "ServiceArea" || RaceManager.GetRepairTime() == 0)
		{
			GameManager.NextStep();
		}
		// The loop ends at the next service that has time, which comes before track 2 with 25
		// minutes again.
		Assert.Equal(2, GameManager.GetSubsetTrackId());
		Assert.Equal(25 * c_minute, RaceManager.GetRepairTime());
	}

	[Fact]
	public void ServiceRepairsTakeATenthOfDamageForEachFiveMinutesUntilTheTimeIsUsed()
	{
		StartCareer();
		Object.Instantiate(Resources.Load("Prefabs/Audio/AudioController"));
		FeSystem.Initialise(false, false);
		GameManager.SwitchMode(GameManager.Mode_type.MODE_SINGLE_STAGE);
		GameManager.NextStep();
		GameManager.NextStep();
		GameManager.NextStep();
		Damage.DamageStruct damage = new Damage.DamageStruct();
		damage.Init();
		damage.m_BodyworkDamage = 0.9f;
		RaceManager.RestoreDamage(damage);
		// The asked state becomes current only on an update, so up to ten frames run until the
		// service area is current.
		for (int i = 0; i < 10 && !(GameStateSystem.m_currentState is GameState_ServiceArea); i++)
		{
			EngineHost.Frame();
			GameStateSystem.Update(Time.deltaTime);
		}
		GameState_ServiceArea service = (GameState_ServiceArea)GameStateSystem.m_currentState;
		try
		{
			const uint repairBodywork = 16;
			for (int i = 1; i <= 7; i++)
			{
				service.OnFeEvent(repairBodywork);
				// Presses past the sixth change nothing: the third leaves 15 minutes and 0.6
				// damage, and the sixth and seventh leave 0 minutes and 0.3.
				int presses = Mathf.Min(i, 6);
				Assert.Equal((30 - 5 * presses) * c_minute, RaceManager.GetRepairTime());
				Assert.Equal(0.9f - 0.1f * presses, RaceManager.m_currentDamage.GetBodyWorkDamage(), 3);
			}
			// Once the time is used up, the service is marked to proceed.
			Assert.True(RaceManager.m_RepairProceed);
		}
		finally
		{
			GameStateSystem.SwitchState(null);
			FeSystem.Terminate();
			RaceManager.ResetDamage();
		}
	}

	[Fact]
	public void FinishingUnlocksTheFinishRewardsAndWinningTheRest()
	{
		StartCareer();
		int before = RaceManager.GetPercentageUnlocked();
		try
		{
			// Called with 2, championship 1 unlocks Gold and Australia2 but not Lancer or Greece2.
			UnlockManager.RewardsCompletedChampionship(1, 2);
			Assert.False(UnlockManager.IsLocked(UnlockManager.unlock_type.UNLOCK_CH, "Gold"));
			Assert.False(UnlockManager.IsLocked(UnlockManager.unlock_type.UNLOCK_RALLY, "Australia2"));
			Assert.True(UnlockManager.IsLocked(UnlockManager.unlock_type.UNLOCK_CAR, "Lancer"));
			Assert.True(UnlockManager.IsLocked(UnlockManager.unlock_type.UNLOCK_RALLY, "Greece2"));
			Assert.True(RaceManager.GetPercentageUnlocked() > before);

			// Called with 1, the remaining two unlock as well.
			UnlockManager.RewardsCompletedChampionship(1, 1);
			Assert.False(UnlockManager.IsLocked(UnlockManager.unlock_type.UNLOCK_CAR, "Lancer"));
			Assert.False(UnlockManager.IsLocked(UnlockManager.unlock_type.UNLOCK_RALLY, "Greece2"));
		}
		finally
		{
			// Unlocks outlive the test in this process, so all four are locked again and the
			// percentage is recomputed.
			UnlockManager.Lock(UnlockManager.unlock_type.UNLOCK_CH, "Gold");
			UnlockManager.Lock(UnlockManager.unlock_type.UNLOCK_RALLY, "Australia2");
			UnlockManager.Lock(UnlockManager.unlock_type.UNLOCK_CAR, "Lancer");
			UnlockManager.Lock(UnlockManager.unlock_type.UNLOCK_RALLY, "Greece2");
			UnlockManager.UpdatePercentageUnlocked();
		}
	}
}
