/*
 * Checks front-end rules inside the test process rather than in a Player process: loading the
 * string table, splitting CSV rows, telling a touch from a swipe, and switching states through a
 * fade. The touch and state tests rebuild the front end with StartFrontEnd and then advance with
 * Frame. Frame steps the engine host first and then updates the state system and the front-end
 * system, so new mouse input or a requested state takes effect on the next Frame call.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the front end rests on, run in this process against the engine stand-in.
/// </summary>
public class FrontEndRuleTests
{
	/// <summary>
	/// Records each OnEnter and OnLeave call as "name.OnEnter" or "name.OnLeave" in a list shared
	/// by several states, so the order of calls across states can be asserted; Update does nothing.
	/// </summary>
	private class RecordingState : GameState
	{
		public readonly List<string> m_calls;
		private readonly string m_name;

		public RecordingState(string name, List<string> calls)
		{
			m_name = name;
			m_calls = calls;
		}

		public override void OnEnter()
		{
			m_calls.Add(m_name + ".OnEnter");
		}

		public override void OnLeave()
		{
			m_calls.Add(m_name + ".OnLeave");
		}

		public override void Update(float deltaTime)
		{
		}
	}

	/// <summary>
	/// The engine host must step first so that input set through Input.HostSetMouse is visible to
	/// both updates in the same call.
	/// </summary>
	private static void Frame()
	{
		EngineHost.Frame();
		GameStateSystem.Update(Time.deltaTime);
		FeSystem.Update(Time.deltaTime);
	}

	/// <summary>
	/// Clears any state or front end left running by an earlier test, then resets the engine host
	/// onto a fresh data folder. It creates the audio controller from its prefab before FeSystem is
	/// initialised, and ends with one engine frame.
	/// </summary>
	private static void StartFrontEnd()
	{
		GameStateSystem.SwitchState(null);
		FeSystem.Terminate();
		EngineHost.Reset();
		EngineHost.DataFolder = PlayerRun.NewDataFolder();
		Object.Instantiate(Resources.Load("Prefabs/Audio/AudioController"));
		FeSystem.Initialise(false, false);
		FeSystem.ActivateSwipe();
		EngineHost.Frame();
	}

	[Fact]
	public void StringTableDropsRowsAfterAMissingId()
	{
		string folder = PlayerRun.NewDataFolder();
		Directory.CreateDirectory(Path.Combine(folder, "Data"));
		// Ids 1 and 2 come first, then a blank line, then a quoted field that holds a comma, then
		// ids 4 and 5 with id 3 absent. The asserts show that 1 and 2 are read, while the rows
		// after the gap do not come back under their own ids.
		File.WriteAllText(Path.Combine(folder, "Data", "string_table.csv"), "id,key,text\n1,A,one\n\n2,B,\"two, too\"\n4,D,four\n5,E,five\n");
		// The French table holds only id 1.
		File.WriteAllText(Path.Combine(folder, "Data", "string_table_FRA.csv"), "id,key,text\n1,A,un\n");
		EngineHost.Reset();
		EngineHost.ResourcesFolder = folder;
		try
		{
			StringTable.ChangeLanguage(StringTable.LANGUAGE.FRENCH);
			Assert.Equal("un", StringTable.Get(1));
			StringTable.ChangeLanguage(StringTable.LANGUAGE.ENGLISH);
			Assert.Equal("one", StringTable.Get(1));
			Assert.Equal("two, too", StringTable.Get(2));
			Assert.NotEqual("four", StringTable.Get(3));
			Assert.NotEqual("four", StringTable.Get(4));
			Assert.NotEqual("five", StringTable.Get(5));
			// An id missing from the table, passed with arguments, yields "!9:{MISSING}".
			Assert.Equal("!9:{MISSING}", StringTable.Get(9, new[] { "x" }));
		}
		finally
		{
			// After the settings are reset, switching to French and back leaves English as the
			// current language for later tests.
			EngineHost.ResetSettings();
			StringTable.ChangeLanguage(StringTable.LANGUAGE.FRENCH);
			StringTable.ChangeLanguage(StringTable.LANGUAGE.ENGLISH);
		}
	}

	[Fact]
	public void CsvReaderJoinsQuotedFieldsAndKeepsDoubledQuotes()
	{
		// The quotes around a field are removed, but doubled quotes inside it stay doubled and are
		// not collapsed to single quotes.
		Assert.Equal(new[] { "7", "KEY", "plain" }, CsvReader.ParseCsvRow("7,KEY,plain"));
		Assert.Equal(new[] { "7", "KEY", "a, b, c" }, CsvReader.ParseCsvRow("7,KEY,\"a, b, c\""));
		Assert.Equal(new[] { "7", "KEY", "say \"\"hi\"\" now", "x" }, CsvReader.ParseCsvRow("7,KEY,\"say \"\"hi\"\" now\",x"));
		// A doubled quote before a comma inside a field, and a field that starts with a comma.
		Assert.Equal(new[] { "7", "a \"\"b\"\", c", "x, \"\"y\"\", z", ",a" }, CsvReader.ParseCsvRow("7,\"a \"\"b\"\", c\",\"x, \"\"y\"\", z\",\",a\""));
	}

	[Fact]
	public void FeSystemTellsATapFromASwipe()
	{
		// Press at (500, 400), move 5 px, then release: this counts as a touch release, not a
		// swipe.
		StartFrontEnd();
		Input.HostSetMouse(500, 400, true);
		Frame();
		Assert.True(FeSystem.WasTouchJustPressed());
		Input.HostSetMouse(505, 400, true);
		Frame();
		Assert.True(FeSystem.IsTouching());
		Input.HostSetMouse(505, 400, false);
		Frame();
		Assert.True(FeSystem.WasTouchReleased());
		Assert.Equal(505.0f, FeSystem.GetTouchX());
		// The touch Y is flipped from the mouse's: it reads Screen.height minus 400.
		Assert.Equal(Screen.height - 400.0f, FeSystem.GetTouchY());
		Frame();
		// The release flag lasts for one frame only.
		Assert.False(FeSystem.WasTouchReleased());

		Input.HostSetMouse(500, 400, true);
		Frame();
		// A 20 px move while pressed already counts as a swipe.
		Input.HostSetMouse(480, 400, true);
		Frame();
		Assert.True(FeSystem.WasJustSwipped());
		Input.HostSetMouse(400, 400, true);
		Frame();
		// Measured from the press point: 500 - 400 = 100, which is positive for a leftward drag.
		Assert.Equal(100.0f, FeSystem.GetDisplacementXAxis());
		Input.HostSetMouse(400, 400, false);
		Frame();
		Assert.True(FeSystem.WasSwipeReleased());
		// Releasing a swipe sets only the swipe-release flag.
		Assert.False(FeSystem.WasTouchReleased());
	}

	[Fact]
	public void StateSwitchWaitsForUpdateAndFadesThroughBlack()
	{
		StartFrontEnd();
		List<string> calls = new List<string>();
		GameStateSystem.SwitchState(new RecordingState("A", calls));
		// SwitchState only requests the change; OnEnter runs in the next Frame.
		Assert.Empty(calls);
		Frame();
		Assert.Equal(new[] { "A.OnEnter" }, calls);

		// Waits up to 60 frames for the fade-in to finish.
		for (int i = 0; i < 60 && !GameState.m_fadeIn; i++)
		{
			Frame();
		}
		Assert.True(GameState.m_fadeIn);
		Assert.Equal(0.0f, GameState.m_fadeTimer);

		GameStateSystem.SwitchState(new RecordingState("B", calls));
		// On the first frame after the request the fade-out starts, and A has not been left yet.
		Frame();
		Assert.False(GameState.m_fadeIn);
		Assert.True(GameState.m_fadeTimer > 0.0f);
		Assert.Equal(new[] { "A.OnEnter" }, calls);

		bool zeroBeforeShown = false;
		// zeroBeforeShown ends up recording whether the timer read zero on the frame just before
		// the fade-in began, that is, whether the fade-out reached full black before B was shown.
		while (!GameState.m_fadeIn)
		{
			zeroBeforeShown = GameState.m_fadeTimer == 0.0f;
			Frame();
		}
		Assert.True(zeroBeforeShown);
		Assert.Equal(new[] { "A.OnEnter", "A.OnLeave", "B.OnEnter" }, calls);

		// With m_disableFade set, C is entered on the next frame, and the flag is cleared once it
		// has been used.
		GameState.m_disableFade = true;
		GameStateSystem.SwitchState(new RecordingState("C", calls));
		Frame();
		Assert.Equal("C.OnEnter", calls[calls.Count - 1]);
		Assert.False(GameState.m_disableFade);
		// Switching to null calls OnLeave at once, with no Frame, and leaves no current state.
		GameStateSystem.SwitchState(null);
		Assert.Equal("C.OnLeave", calls[calls.Count - 1]);
		Assert.Null(GameStateSystem.m_currentState);
	}
}
