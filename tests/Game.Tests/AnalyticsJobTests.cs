/*
 * Checks the game's analytics in two ways. Most tests run the Player through PlayerRun.Run with a
 * script of "frame command arguments" lines and a fresh data folder. They then look at the log it
 * printed and at the binary queue it left behind, which SavedEvents parses. The last two tests
 * start an AnalyticsManager in this process on EngineHost, log events into it directly and read
 * the same file back. EngineHost and its platform setting are static, so those tests reset them
 * before they end.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Analytics, ad placements and going to the background, read in the Player's log and in the
/// queue the game saves to temporaryCachePath.
/// </summary>
public class AnalyticsJobTests
{
	/// <summary>
	/// Taps at frames 100 and 160 that get past the start screens; the first test expects
	/// GameState_MainMenu in the log after them.
	/// </summary>
	private const string c_toMainMenu = "100 tap 500 400\n160 tap 500 400\n";
	/// <summary>
	/// From the main menu: a drag at frame 250 from x 700 to x 300 along y 384, then a centre tap
	/// at 340 that starts a race; scripts built on it hold the accelerator at 929,98 from frame
	/// 620.
	/// </summary>
	private const string c_goRace = c_toMainMenu + "250 drag 700 384 300 384 20\n340 tap 512 384\n";

	/// <summary>
	/// One record of the saved queue as SavedEvents parses it.
	/// </summary>
	private class SavedEvent
	{
		public BaseEvent.BaseEventType Type;
		public string Name;
		public Dictionary<string, string> Pairs = new Dictionary<string, string>();
	}

	private static string SavedFile(string data)
	{
		return Path.Combine(data, "cache", "AnalyticsEventsAndErrors.txt");
	}

	/// <summary>
	/// The saved queue, oldest first, read the way AnalyticsManager.LoadEvents reads it (the file
	/// holds the newest first).
	/// </summary>
	private static List<SavedEvent> SavedEvents(string data)
	{
		List<SavedEvent> events = new List<SavedEvent>();
		using (BinaryReader reader = new BinaryReader(File.OpenRead(SavedFile(data)), Encoding.UTF8))
		{
			// The file opens with an Int32 record count; a file shorter than that count makes the
			// reader throw EndOfStreamException.
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				// Each record is an Int32 event type, the name as a length-prefixed UTF-8 string,
				// an Int32 pair count and that many key and value strings.
				SavedEvent e = new SavedEvent { Type = (BaseEvent.BaseEventType)reader.ReadInt32(), Name = reader.ReadString() };
				int pairs = reader.ReadInt32();
				for (int j = 0; j < pairs; j++)
				{
					// A repeated key keeps its last value.
					e.Pairs[reader.ReadString()] = reader.ReadString();
				}
				// Inserting at the front reverses the file's order, so records stored C, B, A come
				// out A, B, C.
				events.Insert(0, e);
			}
		}
		return events;
	}

	private static string[] Names(List<SavedEvent> events)
	{
		return events.Select(e => e.Name).ToArray();
	}

	[Fact]
	public void StartLogsLaunchAndThePlacementsOfTheScreensReached()
	{
		string data = PlayerRun.NewDataFolder();
		// --frames 251 ends the run one frame after the last dump.
		string output = PlayerRun.Run("60 dump\n100 tap 500 400\n120 dump\n160 tap 500 400\n250 dump\n", data, "--frames", "251");
		int solronia = output.IndexOf("state GameState_Solronia");
		int appLaunch = output.IndexOf("PlayHaven request: AppLaunch");
		int frontend = output.IndexOf("PlayHaven request: FrontendMenu");
		int mainMenu = output.IndexOf("state GameState_MainMenu");
		// IndexOf gives -1 for a missing line, so this chain fails if any of the four is absent
		// and also fixes their order.
		Assert.True(solronia > 0 && solronia < appLaunch && appLaunch < frontend && frontend < mainMenu, output);
		// The placement requests show only in the log; the queue holds just the Launch from the
		// start and the Exit from the end of the run.
		Assert.Equal(new[] { "Launch", "Exit" }, Names(SavedEvents(data)));
	}

	[Fact]
	public void FinishedStageLogsItsFourEventsAndTheNextStartReadsTheQueueBack()
	{
		string data = PlayerRun.NewDataFolder();
		string output = PlayerRun.Run(c_goRace + "620 hold 929 98 1000\n1700 dump\n", data, "--frames", "1701");
		// The dump at frame 1700 catches the stage result.
		string results = PlayerRun.Screens(output)[0];
		Assert.Contains("state GameState_PostRaceMenu", results);
		Assert.Contains("PlayHaven request: PostRaceResults", output);
		// The log names the track and car of the race it started.
		Match go = Regex.Match(output, @"GO on (\w+) with the (\w+)");
		List<SavedEvent> events = SavedEvents(data);
		// By index: 0 Launch, 1 Game Config, 2 Damage, 3 Stage, 4 Progress, 5 Exit.
		Assert.Equal(new[] { "Launch", "Game Config", "Damage", "Stage", "Progress", "Exit" }, Names(events));
		Dictionary<string, string> stage = events[3].Pairs;
		// StageNumber "3" pads to "03", so the track must be "Aus03".
		Assert.Equal(go.Groups[1].Value, "Aus" + stage["StageNumber"].PadLeft(2, '0'));
		Assert.Equal(go.Groups[2].Value, stage["CarName"]);
		Assert.Equal("Y", stage["RandomStage"]);
		// StageTime "7.25" pads to "07.25" and must appear on the result as "00:07.25"; the check
		// assumes a stage under a minute.
		Assert.Contains("\"00:" + stage["StageTime"].PadLeft(5, '0') + "\"", results);
		Assert.Equal("Y", events[1].Pairs["FinishedStage"]);
		foreach (string part in new[] { "Engine", "Suspension", "Bodywork", "Wheels" })
		{
			// The race starts undamaged, so every Old value is 0.
			Assert.Equal("0", events[2].Pairs["Damage" + part + "Old"]);
		}
		// At least one of engine, suspension and wheels is damaged, while bodywork stays at 0.
		Assert.Contains(new[] { "Engine", "Suspension", "Wheels" }, part => events[2].Pairs["Damage" + part + "New"] != "0");
		Assert.Equal("0", events[2].Pairs["DamageBodyworkNew"]);

		// A second, short run on the same folder loads that queue and appends its own Launch and
		// Exit after the six earlier events.
		output = PlayerRun.Run("60 dump\n", data, "--frames", "61");
		Assert.Contains("Loading Analytics Events and Errors at: " + SavedFile(data), output);
		Assert.Equal(new[] { "Launch", "Game Config", "Damage", "Stage", "Progress", "Exit", "Launch", "Exit" }, Names(SavedEvents(data)));
	}

	[Fact]
	public void GoingToTheBackgroundDuringARaceOpensThePauseMenuWhichStaysOnReturn()
	{
		// The Player goes to the background at 700 and returns at 760; the screens are dumped at
		// 701, 761 and 900.
		string script = c_goRace + "620 hold 929 98 80\n700 pause\n701 dump\n760 resume\n761 dump\n900 dump\n";
		string output = PlayerRun.Run(script, PlayerRun.NewDataFolder(), "--frames", "901");
		string[] screens = PlayerRun.Screens(output);
		// The labels with these string-table ids must be on screen both right after going to the
		// background and 140 frames after returning.
		foreach (int id in new[] { 352, 351, 347 })
		{
			Assert.Contains("\"" + StartJobTests.Text(id) + "\"", screens[0]);
			Assert.Contains("\"" + StartJobTests.Text(id) + "\"", screens[2]);
		}
		string clock = Regex.Match(screens[1], "\"00:\\d\\d\\.\\d\\d\"").Value;
		// A clock still at zero would mean the race had not run before the pause.
		Assert.NotEqual("\"00:00.00\"", clock);
		// The same clock 139 frames later shows that race time did not advance while the race
		// state stayed current.
		Assert.Contains(clock, screens[2]);
		Assert.Contains("state GameState_Race", screens[2]);
	}

	[Fact]
	public void GoingToTheBackgroundInTheMenusLogsPauseResumeAndTheSessionStartPlacement()
	{
		string data = PlayerRun.NewDataFolder();
		string output = PlayerRun.Run(c_toMainMenu + "250 pause\n300 resume\n", data, "--frames", "350");
		int resumed = output.IndexOf("[player] application resumed");
		// SessionStart must be requested after the resume line; -1 for either one fails the check.
		Assert.True(resumed > 0 && output.IndexOf("PlayHaven request: SessionStart") > resumed, output);
		Assert.Equal(new[] { "Launch", "Pause", "Resume", "Exit" }, Names(SavedEvents(data)));
	}

	/// <summary>
	/// The shortest path to both place events: the first rally of a championship, six stages.
	/// The rally place is reported after each stage and the championship place after the rally.
	/// </summary>
	[Fact]
	public void ChampionshipRallyLogsTheRallyAndChampionshipPlaces()
	{
		// From the main menu, four centre taps at 90-frame steps come before the first stage.
		StringBuilder script = new StringBuilder(c_toMainMenu + "250 tap 512 384\n340 tap 512 384\n430 tap 512 384\n520 tap 512 384\n");
		// f is the next free frame: each step waits 90 frames, and each race waits 1700.
		int f = 610;
		for (int stage = 0; stage < 6; stage++)
		{
			script.Append(f + " tap Proceed\n");
			f += 90;
			// Stages 0, 2 and 4 need an extra Proceed, so they use 1970 frames and the others
			// 1880.
			if (stage % 2 == 0)
			{
				script.Append(f + " tap Proceed\n");
				f += 90;
			}
			script.Append((f + 10) + " hold 929 98 1300\n");
			f += 1700;
			script.Append(f + " tap Proceed\n");
			f += 90;
		}
		// After six stages f = 610 + 3 × 1970 + 3 × 1880 = 12160: the standings are dumped there,
		// and the rally result is dumped at 12250.
		script.Append(f + " dump\n" + (f + 1) + " tap Proceed\n" + (f + 90) + " dump\n");
		string data = PlayerRun.NewDataFolder();
		string[] screens = PlayerRun.Screens(PlayerRun.Run(script.ToString(), data, "--frames", (f + 91).ToString()));
		Assert.Contains("state GameState_PostRaceMenuAccum", screens[0]);
		Assert.Contains("state GameState_PostRally", screens[1]);

		List<SavedEvent> events = SavedEvents(data);
		List<SavedEvent> rallyPlaces = events.Where(e => e.Name == "Rally Place").ToList();
		Assert.Equal(6, rallyPlaces.Count);
		// The player's row "NN Player" on the last standings must equal the sixth Rally Place's
		// end position, e.g. "4" padded to "04".
		Assert.Equal(Regex.Match(screens[0], "\"(\\d\\d) Player\"").Groups[1].Value, rallyPlaces[5].Pairs["RallyPosEnd"].PadLeft(2, '0'));
		// Assert.Single checks that there is exactly one Champ Place and returns it.
		SavedEvent champ = Assert.Single(events, e => e.Name == "Champ Place");
		Assert.Equal(Regex.Match(screens[1], "\"(\\d\\d) Player\"").Groups[1].Value, champ.Pairs["ChampPosEnd"].PadLeft(2, '0'));
		Assert.Equal("Exit", events.Last().Name);
	}

	[Fact]
	public void QuittingFromTheBackgroundKeepsTheQueueSavedAtThePause()
	{
		string data = PlayerRun.NewDataFolder();
		PlayerRun.Run(c_toMainMenu + "250 pause\n300 quit\n", data, "--frames", "400");
		// With no Resume and no Exit, the file holds what was written at the pause.
		Assert.Equal(new[] { "Launch", "Pause" }, Names(SavedEvents(data)));
	}

	/// <summary>
	/// Gives fresh engine state pointed at the folder; the Launch this start logs is counted among
	/// the events of the tests below.
	/// </summary>
	private static AnalyticsManager StartAnalytics(string data)
	{
		EngineHost.Reset();
		EngineHost.DataFolder = data;
		return new GameObject("AnalyticsManager").AddComponent<AnalyticsManager>();
	}

	/// <summary>
	/// Logs events named E{from} up to E{from + count - 1}, each with a 100-character payload so
	/// that a few fill 1 KB.
	/// </summary>
	private static void LogEvents(AnalyticsManager analytics, int from, int count)
	{
		for (int i = from; i < from + count; i++)
		{
			BaseEvent e = new BaseEvent();
			e.Name = "E" + i;
			e.EventDictionary["Payload"] = new string('x', 100);
			analytics.LogEvent(e);
		}
	}

	/// <summary>
	/// Past its size cap the saved queue keeps the newest events and one Overflow record counting
	/// the lost ones; saved again, an older Overflow record's count is carried over.
	/// </summary>
	[Fact]
	public void SavedQueueIsCappedAndCountsTheEventsItLost()
	{
		string data = PlayerRun.NewDataFolder();
		AnalyticsManager analytics = StartAnalytics(data);
		analytics.m_maxSaveFileLimitInKb = 1;
		LogEvents(analytics, 0, 20);
		// Turning analytics off writes the queue that is read back next.
		analytics.EnableAnalytics(false);
		List<SavedEvent> saved = SavedEvents(data);
		Assert.True(new FileInfo(SavedFile(data)).Length <= 1024);
		Assert.Equal("Overflow", saved[0].Name);
		Assert.Equal("E19", saved.Last().Name);
		// Launch plus E0 to E19 make 21 events; the lost count plus the kept events other than
		// Overflow must add up to that, e.g. 15 lost and 6 kept.
		Assert.Equal(21, int.Parse(saved[0].Pairs["Lost Events"]) + saved.Count - 1);

		analytics.EnableAnalytics(true);
		LogEvents(analytics, 20, 3);
		analytics.EnableAnalytics(false);
		saved = SavedEvents(data);
		// Saving again leaves a single Overflow record, whose count now covers all 24 events.
		Assert.Single(saved, e => e.Name == "Overflow");
		Assert.Equal("E22", saved.Last().Name);
		Assert.Equal(24, int.Parse(saved[0].Pairs["Lost Events"]) + saved.Count - 1);
		EngineHost.Reset();
	}

	/// <summary>
	/// Uploads happen on iPhone only: Unknown events are dropped, the others stay queued until
	/// the network lets them through; the next start online sends them at its stage's end.
	/// </summary>
	[Fact]
	public void UploadDropsUnknownEventsAndKeepsTheOthersWhileOffline()
	{
		// The static platform is set before the manager starts; finally puts it back even if an
		// assertion fails.
		EngineHost.Platform = RuntimePlatform.IPhonePlayer;
		try
		{
			string data = PlayerRun.NewDataFolder();
			AnalyticsManager analytics = StartAnalytics(data);
			BaseEvent unknown = new BaseEvent();
			unknown.Name = "Unknown";
			unknown.Type = BaseEvent.BaseEventType.Unknown;
			analytics.LogEvent(unknown);
			BaseEvent error = new BaseEvent();
			error.Name = "Error";
			error.Type = BaseEvent.BaseEventType.Error;
			analytics.LogEvent(error);
			// With no network given, nothing is sent: the Unknown event is dropped and the Error
			// stays queued after Launch.
			analytics.UploadEvents();
			List<SavedEvent> saved = SavedEvents(data);
			Assert.Equal(new[] { "Launch", "Error" }, Names(saved));
			Assert.Equal(BaseEvent.BaseEventType.Error, saved[1].Type);

			EngineHost.Reset();

			// The Player runs as an iPhone with a local network connection on the same folder and
			// drives a race to its end.
			string output = PlayerRun.Run(c_goRace + "620 hold 929 98 1000\n", data, "--frames", "1700",
				"--platform", "IPhonePlayer", "--network", "ReachableViaLocalAreaNetwork");
			int sentError = output.IndexOf("Flurry error: Error {");
			// The queued Error is sent before this run's Stage event; -1 for either one fails the
			// check.
			Assert.True(sentError > 0 && sentError < output.IndexOf("Flurry event: Stage {"), output);
			// Everything queued was sent, so only this run's Exit remains on disk.
			Assert.Equal(new[] { "Exit" }, Names(SavedEvents(data)));
		}
		finally
		{
			EngineHost.ResetSettings();
			EngineHost.Reset();
		}
	}
}
