/*
 * Loads the game content once, then walks the player through each event as a chain of steps, each
 * of which becomes a GameState. SwitchMode sets the first step of a mode. NextStep, PrevStep and
 * QuitFlow change the current step, and EnterStep hands the new state to GameStateSystem, which
 * only applies it on a later Update. GetNextStep also moves the rally and stage indices, which
 * hold the player's place inside the subset lists that the accessors read. In championship and
 * single rally modes, most step changes write the indices, chrono, damage and result tables to a
 * key=value profile. LoadProfile reads that profile back to resume the event or restart a stage.
 */
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Loads the game content at start and runs the career flow: each mode is a chain of steps (game
/// states) walked with NextStep, PrevStep and QuitFlow. Championship and single rally progress is
/// saved as a profile on each step from the rally intro on, to resume the event or restart a stage.
/// </summary>
public static class GameManager
{
	/// <summary>
	/// Profiles store modes by name and read them back with Enum.Parse, so renaming a member makes
	/// older profiles unreadable.
	/// </summary>
	public enum Mode_type
	{
		MODE_CHAMPIONSHIP,
		MODE_SINGLE_RALLY,
		MODE_SINGLE_STAGE,
		MODE_GO
	}

	/// <summary>
	/// championship: SELECT_CHAMPIONSHIP, SELECT_CAR, then per rally PRE_RALLY, per stage
	/// [SERVICE_AREA before stages 1, 3, 5], RACE, POST_RACE, POST_RACE_ACCUM, then POST_RALLY;
	/// after the last rally POST_CHAMPIONSHIP.
	/// single rally: SELECT_RALLY, SELECT_CAR, PRE_RALLY, the stages as above, POST_RALLY.
	/// single stage: SELECT_RALLY, SELECT_STAGE, SELECT_CAR, SERVICE_AREA, RACE, POST_RACE.
	/// go: RACE, POST_RACE.
	/// Every flow ends on the main menu.
	/// </summary>
	private enum Step_type
	{
		STEP_SELECT_CHAMPIONSHIP,
		STEP_SELECT_RALLY,
		STEP_SELECT_STAGE,
		STEP_SELECT_CAR,
		/// <summary>
		/// Order matters: ShouldSaveProfile and LoadProfile test steps with &gt;= STEP_PRE_RALLY,
		/// so every step from the rally intro on must stay after the selection steps. Step names
		/// are written to profiles as well.
		/// </summary>
		STEP_PRE_RALLY,
		STEP_SERVICE_AREA,
		STEP_RACE,
		STEP_POST_RACE,
		STEP_POST_RACE_ACCUM,
		STEP_POST_RALLY,
		STEP_POST_CHAMPIONSHIP,
		STEP_END
	}

	private static Mode_type m_mode = Mode_type.MODE_SINGLE_STAGE;
	/// <summary>
	/// STEP_END has no case of its own in CreateState, so it opens the main menu.
	/// </summary>
	private static Step_type m_step = Step_type.STEP_END;

	// Indices into the subset lists.
	private static int m_subsetChId = 0;
	/// <summary>
	/// Indexes GetRallySubsetList: within the chosen championship in championship mode, otherwise
	/// among all rallies.
	/// </summary>
	private static int m_subsetRallyId = 0;
	/// <summary>
	/// Indexes the current rally's tracks, and also counts the stages run, which StageStep uses to
	/// place services.
	/// </summary>
	private static int m_subsetTrackId = 0;
	private static int m_subsetCarId = 0;

	/// <summary>
	/// Set only by LoadProfile when it resumes; every move of the flow clears it.
	/// </summary>
	private static bool m_stepJustLoaded = false;

	// The state current when the flow last moved; more requests from it are ignored (the race
	// controller asks every frame once the stage is over).
	private static GameState m_stateLeft = null;

	// A service comes before every second stage.
	private const int SERVICE_EVERY_STAGES = 2;

	/// <summary>
	/// These names are appended to persistentDataPath, hence the leading slash.
	/// </summary>
	private const string CHAMPIONSHIP_PROFILE_FILE = "/ChampionshipProfile.txt";
	private const string RALLY_PROFILE_FILE = "/RallyProfile.txt";
	private const int PROFILE_VERSION = 1;

	/// <summary>
	/// PlayerPrefs keys. Every option is stored as an int: bools as 0 or 1, enums by their value.
	/// </summary>
	private const string OPTION_HORIZON_TILT = "HorizonTilt";
	private const string OPTION_CAMERA = "CameraMode";
	private const string OPTION_INPUT_TYPE = "InputType";
	private const string OPTION_DISABLE_PARTICLES = "DisableParticles";

	#region Start
	// Once: the content lists are never cleared.
	public static void Initialise()
	{
		// The championship sheet names reward cars from the string table; championships name their
		// rallies, and rallies their tracks.
		StringTable.Initialise();
		TrackManager.Initialise();
		CarManager.Initialise();
		RallyManager.Initialise();
		ChampionshipManager.Initialise();
		UnlockManager.Initialise();
		CarSetup.Initialise();

		CMR2Surfaces.loadAllPhysicMaterialPrefabs();

		// Runs after the managers, so the defaults passed to PlayerPrefs are the values
		// RaceManager and InputSystem already hold.
		LoadOptions();

		DebugLite.Log("GameManager: " + ChampionshipManager.getChampionshipCount() + " championships, " + RallyManager.GetRallyNumber() + " rallies, data in " + GetDataPath());
	}

	public static string GetDataPath()
	{
		return Application.persistentDataPath;
	}

	public static void SaveOptions()
	{
		PlayerPrefs.SetInt(OPTION_HORIZON_TILT, RaceManager.m_horizon_tilt_on ? 1 : 0);
		PlayerPrefs.SetInt(OPTION_CAMERA, (int)RaceManager.m_cam_selected);
		PlayerPrefs.SetInt(OPTION_INPUT_TYPE, (int)InputSystem.GetOptionsInputProfile());
		PlayerPrefs.SetInt(OPTION_DISABLE_PARTICLES, RaceManager.m_DisableParticles ? 1 : 0);
		// Writes the preferences to storage now instead of waiting for the application to quit.
		PlayerPrefs.Save();
	}

	private static void LoadOptions()
	{
		// The current value is the fallback, so an option that was never saved keeps its built-in
		// setting.
		RaceManager.m_horizon_tilt_on = PlayerPrefs.GetInt(OPTION_HORIZON_TILT, RaceManager.m_horizon_tilt_on ? 1 : 0) != 0;

		RaceManager.m_cam_selected = (CarFollow.CamMode)PlayerPrefs.GetInt(OPTION_CAMERA, (int)RaceManager.m_cam_selected);
		InputSystem.SetOptionsInputProfile((InputSystem.OPTIONS_INPUT_TYPE)PlayerPrefs.GetInt(OPTION_INPUT_TYPE, (int)InputSystem.GetOptionsInputProfile()));

		RaceManager.m_DisableParticles = PlayerPrefs.GetInt(OPTION_DISABLE_PARTICLES, RaceManager.m_DisableParticles ? 1 : 0) != 0;
	}
	#endregion

	#region Flow
	public static Mode_type GetCurrentGameMode()
	{
		return m_mode;
	}

	// A new event at the mode's first step; GO picks a stage and a car and goes to the race.
	public static void SwitchMode(Mode_type mode)
	{
		m_mode = mode;
		m_stepJustLoaded = false;
		m_subsetChId = 0;
		m_subsetRallyId = 0;
		m_subsetTrackId = 0;
		m_subsetCarId = 0;
		RaceManager.CleanChDriverInfo();

		switch (mode)
		{
			case Mode_type.MODE_CHAMPIONSHIP:
				m_step = Step_type.STEP_SELECT_CHAMPIONSHIP;
				break;
			case Mode_type.MODE_SINGLE_RALLY:
			case Mode_type.MODE_SINGLE_STAGE:
				m_step = Step_type.STEP_SELECT_RALLY;
				break;
			// GO skips every selection step: PickRandomStage sets the rally, stage and car indices
			// directly, and damage is reset for a fresh car.
			case Mode_type.MODE_GO:
				PickRandomStage();
				RaceManager.ResetDamage();
				m_step = Step_type.STEP_RACE;
				break;
		}

		DebugLite.Log("GameManager: mode " + mode + ", step " + m_step);
		EnterStep();
	}

	public static void NextStep()
	{
		// SwitchState only records the request, so the old state runs until GameStateSystem
		// applies it; without this check a second call in that window would skip a step.
		if (IsStateLeftStillCurrent())
		{
			return;
		}
		m_stepJustLoaded = false;

		Step_type previous = m_step;
		// GetNextStep can also advance the track and rally indices, so it must run exactly once
		// per move.
		m_step = GetNextStep();

		if (m_step == Step_type.STEP_SERVICE_AREA)
		{
			// Reset before SaveProfile, so the saved repair time is the fresh value for this
			// service.
			RaceManager.ResetRepairTime();
		}

		// Saved after the new step is chosen, so a resume opens the step being entered. For
		// example, a championship moving from RACE saves step=STEP_POST_RACE.
		if (ShouldSaveProfile())
		{
			SaveProfile();
		}

		DebugLite.Log("GameManager: " + previous + " -> " + m_step);
		EnterStep();
	}

	public static void PrevStep()
	{
		if (IsStateLeftStillCurrent())
		{
			return;
		}
		m_stepJustLoaded = false;

		switch (m_step)
		{
			case Step_type.STEP_SELECT_CAR:
				// Single rally also returns to the rally list; only single stage has a stage list
				// in between.
				if (m_mode == Mode_type.MODE_CHAMPIONSHIP)
				{
					m_step = Step_type.STEP_SELECT_CHAMPIONSHIP;
				}
				else if (m_mode == Mode_type.MODE_SINGLE_STAGE)
				{
					// Back on the stage list, the stage names count from the first stage again.
					m_subsetTrackId = 0;
					m_step = Step_type.STEP_SELECT_STAGE;
				}
				else
				{
					m_step = Step_type.STEP_SELECT_RALLY;
				}
				break;

			case Step_type.STEP_SELECT_STAGE:
				m_step = Step_type.STEP_SELECT_RALLY;
				break;

			case Step_type.STEP_SELECT_CHAMPIONSHIP:
			case Step_type.STEP_SELECT_RALLY:
				// Back out of the first step to the single player menu.
				m_step = Step_type.STEP_END;
				// This switch does not go through EnterStep, so m_stateLeft is set here to make
				// repeated back requests from this state be ignored too.
				m_stateLeft = GameStateSystem.m_currentState;
				DebugLite.Log("GameManager: back to the single player menu");
				GameStateSystem.SwitchState(new GameState_SinglePlayer());
				return;

			default:
				// Past the choices (e.g. the championship result, whose rewards are already
				// given) there is no way back: leave the event.
				QuitFlow();
				return;
		}

		DebugLite.Log("GameManager: back to " + m_step);
		EnterStep();
	}

	// Back to the main menu; a saved profile stays, to resume the event.
	public static void QuitFlow()
	{
		m_stepJustLoaded = false;
		// STEP_END maps to the main menu in CreateState. This path does not check m_stateLeft.
		m_step = Step_type.STEP_END;
		DebugLite.Log("GameManager: quit to the main menu");
		EnterStep();
	}

	// True in the step entered by resuming a profile, until the flow moves on.
	public static bool IsCurrentStepJustLoaded()
	{
		return m_stepJustLoaded;
	}

	private static bool IsStateLeftStillCurrent()
	{
		// m_stateLeft is null until the first switch made here, so nothing is ignored before then.
		if (m_stateLeft != null && GameStateSystem.m_currentState == m_stateLeft)
		{
			if (DebugLite.m_chatty)
			{
				DebugLite.Log("GameManager: step change already requested, ignored.");
			}
			return true;
		}
		return false;
	}

	private static Step_type GetNextStep()
	{
		switch (m_step)
		{
			case Step_type.STEP_SELECT_CHAMPIONSHIP:
				return Step_type.STEP_SELECT_CAR;

			case Step_type.STEP_SELECT_RALLY:
				if (m_mode == Mode_type.MODE_SINGLE_STAGE)
				{
					return Step_type.STEP_SELECT_STAGE;
				}
				return Step_type.STEP_SELECT_CAR;

			case Step_type.STEP_SELECT_STAGE:
				return Step_type.STEP_SELECT_CAR;

			case Step_type.STEP_SELECT_CAR:
				if (m_mode == Mode_type.MODE_SINGLE_STAGE)
				{
					return Step_type.STEP_SERVICE_AREA;
				}
				// A rally entered from car selection starts at its first stage.
				m_subsetTrackId = 0;
				return Step_type.STEP_PRE_RALLY;

			case Step_type.STEP_PRE_RALLY:
				return StageStep();

			case Step_type.STEP_SERVICE_AREA:
				return Step_type.STEP_RACE;

			case Step_type.STEP_RACE:
				return Step_type.STEP_POST_RACE;

			case Step_type.STEP_POST_RACE:
				// Single stage and GO end after the stage result.
				if (m_mode == Mode_type.MODE_CHAMPIONSHIP || m_mode == Mode_type.MODE_SINGLE_RALLY)
				{
					return Step_type.STEP_POST_RACE_ACCUM;
				}
				return Step_type.STEP_END;

			case Step_type.STEP_POST_RACE_ACCUM:
				// For a rally with 6 tracks, index 5 is the last stage, so 5 + 1 < 6 fails and the
				// rally result follows.
				if (m_subsetTrackId + 1 < GetTrackSubsetList().Length)
				{
					m_subsetTrackId++;
					return StageStep();
				}
				return Step_type.STEP_POST_RALLY;

			case Step_type.STEP_POST_RALLY:
				if (m_mode == Mode_type.MODE_CHAMPIONSHIP)
				{
					// The next rally of the championship starts at its first stage; after the last
					// one comes the championship result.
					if (m_subsetRallyId + 1 < GetRallySubsetList().Length)
					{
						m_subsetRallyId++;
						m_subsetTrackId = 0;
						return Step_type.STEP_PRE_RALLY;
					}
					return Step_type.STEP_POST_CHAMPIONSHIP;
				}
				return Step_type.STEP_END;

			default:
				return Step_type.STEP_END;
		}
	}

	private static Step_type StageStep()
	{
		// With SERVICE_EVERY_STAGES at 2, indices 0, 2 and 4 get a service and 1, 3 and 5 go
		// straight to the race. Single stage mode never calls this; it always services after car
		// selection.
		if (m_subsetTrackId % SERVICE_EVERY_STAGES == 0)
		{
			return Step_type.STEP_SERVICE_AREA;
		}
		return Step_type.STEP_RACE;
	}

	private static bool ShouldSaveProfile()
	{
		// Single rally example: PRE_RALLY, SERVICE_AREA, RACE, POST_RACE and POST_RACE_ACCUM are
		// saved, but POST_RALLY is not. A championship saves at POST_RALLY, before choosing its
		// next rally.
		if (m_mode != Mode_type.MODE_CHAMPIONSHIP && m_mode != Mode_type.MODE_SINGLE_RALLY)
		{
			return false;
		}
		// The result screens that end the event remove the profile as they open.
		if (m_step == Step_type.STEP_POST_CHAMPIONSHIP || m_step == Step_type.STEP_END)
		{
			return false;
		}
		if (m_mode == Mode_type.MODE_SINGLE_RALLY && m_step == Step_type.STEP_POST_RALLY)
		{
			return false;
		}
		return m_step >= Step_type.STEP_PRE_RALLY;
	}

	private static void EnterStep()
	{
		// Records the state that is still current, so further requests from it are ignored until
		// the switch has been applied.
		m_stateLeft = GameStateSystem.m_currentState;
		GameStateSystem.SwitchState(CreateState(m_step));
	}

	private static GameState CreateState(Step_type step)
	{
		switch (step)
		{
			case Step_type.STEP_SELECT_CHAMPIONSHIP:	return new GameState_SelectChampionship();
			case Step_type.STEP_SELECT_RALLY:			return new GameState_SelectRallyMenu();
			case Step_type.STEP_SELECT_STAGE:			return new GameState_SelectStage();
			case Step_type.STEP_SELECT_CAR:				return new GameState_SelectCar();
			case Step_type.STEP_PRE_RALLY:				return new GameState_PreRally();
			case Step_type.STEP_SERVICE_AREA:			return new GameState_ServiceArea();
			case Step_type.STEP_RACE:					return new GameState_Race();
			case Step_type.STEP_POST_RACE:				return new GameState_PostRaceMenu();
			case Step_type.STEP_POST_RACE_ACCUM:		return new GameState_PostRaceMenuAccum();
			case Step_type.STEP_POST_RALLY:				return new GameState_PostRally();
			case Step_type.STEP_POST_CHAMPIONSHIP:		return new GameState_PostChampionship();
			default:									return new GameState_MainMenu();
		}
	}

	// GO mode: a random stage of the unlocked rallies and a random unlocked car.
	private static void PickRandomStage()
	{
		// Builds two parallel lists, one entry per usable track: the rally it belongs to and its
		// stage index. A track is left out when the lookup fails or its rally is locked.
		TrackManager.track_type[] tracks = TrackManager.GetAllUnlockedTracks();
		List<int> rallies = new List<int>();
		List<int> stageIndices = new List<int>();
		for (int i = 0; i < tracks.Length; ++i)
		{
			int rally = -1;
			int stage = 0;
			if (RallyManager.ObtainRallyWithThisTrackId(tracks[i], ref rally, ref stage)
				&& !UnlockManager.IsLocked(UnlockManager.unlock_type.UNLOCK_RALLY, RallyManager.GetRallyIdString(rally)))
			{
				rallies.Add(rally);
				stageIndices.Add(stage);
			}
		}

		// Random.Range with ints excludes the upper bound, so pick is a valid index into both
		// lists.
		int pick = Random.Range(0, rallies.Count);
		m_subsetRallyId = rallies[pick];
		m_subsetTrackId = stageIndices[pick];

		CarManager.car_type[] cars = CarManager.GetUnlockedCars();
		m_subsetCarId = (int)cars[Random.Range(0, cars.Length)];

		DebugLite.Log("GameManager: GO on " + GetCurrentTrackName() + " with the " + GetCurrentCarName());
	}
	#endregion

	#region Subsets and ids
	public static int[] GetChampionshipSubsetList()
	{
		return ChampionshipManager.GetAllChampionships();
	}

	public static int[] GetRallySubsetList()
	{
		// In a championship the rally index counts within that championship's own rally list.
		if (m_mode == Mode_type.MODE_CHAMPIONSHIP)
		{
			return ChampionshipManager.GetRallies(m_subsetChId);
		}
		return RallyManager.GetAllRallies();
	}

	public static TrackManager.track_type[] GetTrackSubsetList()
	{
		return RallyManager.GetTracks(GetGlobalRallyId());
	}

	public static CarManager.car_type[] GetCarSubsetList()
	{
		return CarManager.GetAllCars();
	}

	public static void SetSubsetChId(int id)
	{
		// Lower indices are reset so they cannot point past the lists of the new choice.
		m_subsetChId = id;
		m_subsetRallyId = 0;
		m_subsetTrackId = 0;
	}

	public static void SetSubsetRallyId(int id)
	{
		m_subsetRallyId = id;
		m_subsetTrackId = 0;
	}

	public static void SetSubsetTrackId(int id)
	{
		m_subsetTrackId = id;
	}

	public static void SetSubsetCarId(int id)
	{
		m_subsetCarId = id;
	}

	public static int GetSubsetChampId()
	{
		return m_subsetChId;
	}

	public static int GetSubsetRallyId()
	{
		return m_subsetRallyId;
	}

	public static int GetSubsetTrackId()
	{
		return m_subsetTrackId;
	}

	public static int GetGlobalRallyId()
	{
		// Turns the subset index into a global rally id. For example, if the championship's
		// rallies are {3, 7, 1} and the index is 1, the result is 7.
		return GetRallySubsetList()[m_subsetRallyId];
	}

	public static TrackManager.track_type GetGlobalTrackId()
	{
		// Tracks come from the current rally, so this depends on both the rally and track indices.
		return GetTrackSubsetList()[m_subsetTrackId];
	}

	public static CarManager.car_type GetGlobalCarId()
	{
		return GetCarSubsetList()[m_subsetCarId];
	}

	public static bool IsGlobalChIdFinalChampionship()
	{
		// Compares the subset index with the last position in the championship count, so it is
		// true only for the last entry.
		return m_subsetChId == ChampionshipManager.getChampionshipCount() - 1;
	}
	#endregion

	#region Names
	public static string GetCurrentLongRallyTextString()
	{
		return RallyManager.GetRallyLongTextString(GetGlobalRallyId());
	}

	public static string GetCurrentShortRallyTextString()
	{
		return RallyManager.GetRallyShortTextString(GetGlobalRallyId());
	}

	public static string GetCurrentRallyName()
	{
		return RallyManager.GetRallyIdString(GetGlobalRallyId());
	}

	public static string GetCurrentTrackName()
	{
		return TrackManager.getTrackName(GetGlobalTrackId());
	}

	public static string GetCurrentCarName()
	{
		return CarManager.GetCarName(GetGlobalCarId());
	}

	public static string GetCurrentCarModel()
	{
		return CarManager.GetCarModelName(GetGlobalCarId());
	}

	public static string GetCurrentOfficialCarName()
	{
		return CarManager.GetOfficialCarName(GetGlobalCarId());
	}
	#endregion

	#region Profiles
	public static bool ChampionshipProfileExists()
	{
		return File.Exists(GetDataPath() + CHAMPIONSHIP_PROFILE_FILE);
	}

	public static bool RallyProfileExists()
	{
		return File.Exists(GetDataPath() + RALLY_PROFILE_FILE);
	}

	/// <summary>
	/// Restores the saved championship and, with resume, goes to its step (without, a stage is
	/// restarted). Returns "" when it worked, else a message for the player.
	/// </summary>
	public static string LoadChampionshipProfile(bool resume)
	{
		// The mode check in LoadProfile rejects a file written by the other mode.
		return LoadProfile(Mode_type.MODE_CHAMPIONSHIP, GetDataPath() + CHAMPIONSHIP_PROFILE_FILE, resume);
	}

	public static string LoadRallyProfile(bool resume)
	{
		return LoadProfile(Mode_type.MODE_SINGLE_RALLY, GetDataPath() + RALLY_PROFILE_FILE, resume);
	}

	public static void RemoveChampionshipProfile()
	{
		RemoveProfile(GetDataPath() + CHAMPIONSHIP_PROFILE_FILE);
	}

	public static void RemoveRallyProfile()
	{
		RemoveProfile(GetDataPath() + RALLY_PROFILE_FILE);
	}

	private static void RemoveProfile(string path)
	{
		// Does nothing if there is no file, so it is harmless to call when no event was saved.
		if (File.Exists(path))
		{
			File.Delete(path);
			DebugLite.Log("GameManager: removed " + path);
		}
	}

	// Plain text, one "key=value" per line; "driver=" per stage result row, "standing=" per
	// standings row.
	private static void SaveProfile()
	{
		// ShouldSaveProfile already limits saving to these two modes, so the mode alone picks the
		// file.
		string path = GetDataPath() + (m_mode == Mode_type.MODE_CHAMPIONSHIP ? CHAMPIONSHIP_PROFILE_FILE : RALLY_PROFILE_FILE);

		List<string> lines = new List<string>();
		lines.Add("version=" + PROFILE_VERSION);
		lines.Add("mode=" + m_mode);
		lines.Add("step=" + m_step);
		lines.Add("championship=" + m_subsetChId);
		lines.Add("rally=" + m_subsetRallyId);
		lines.Add("track=" + m_subsetTrackId);
		lines.Add("car=" + m_subsetCarId);
		// The "R" format with the invariant culture writes floats that parse back exactly, always
		// with '.' whatever the device locale.
		lines.Add("chrono=" + FloatToString(Chrono.GetTime()));
		lines.Add("repair=" + RaceManager.GetRepairTime());

		Damage.DamageStruct damage = RaceManager.GetDamageToSave();
		// Six values in a fixed order; ReadProfile reads them back by index 0 to 5.
		lines.Add("damage=" + FloatToString(damage.m_EngineDamage) + "," + FloatToString(damage.m_TransmissionDamage) + ","
			+ FloatToString(damage.m_BodyworkDamage) + "," + FloatToString(damage.m_DistanceDriven) + ","
			+ FloatToString(damage.m_OverrevvingTime) + "," + FloatToString(damage.m_TotalSlipFactor));
		lines.Add("suspension=" + FloatsToString(damage.m_SuspensionDamage, ","));
		lines.Add("wheels=" + FloatsToString(damage.m_WheelDamage, ","));
		lines.Add("tyres=" + FloatsToString(damage.m_TyreDamage, ","));
		lines.Add("parts=" + damage.BonnetInfo + "," + damage.SpoilerInfo + "," + damage.BumperInfo);

		for (int i = 0; i < RaceManager.m_DriverInfo.Count; ++i)
		{
			DriverInfo driver = RaceManager.m_DriverInfo[i];
			// ReadProfile splits this on '|' and reads fields 0 to 3, and the split times on ';',
			// so the field order must stay the same on both sides.
			lines.Add("driver=" + driver.Name + "|" + driver.CarName + "|" + FloatToString(driver.TotalTime) + "|" + FloatsToString(driver.SplitTimes, ";"));
		}
		for (int i = 0; i < RaceManager.m_ChDriverInfo.Count; ++i)
		{
			ChDriverInfo row = RaceManager.m_ChDriverInfo[i];
			// Read back as six '|' fields; scores are ints and times are floats.
			lines.Add("standing=" + row.PositionName + "|" + row.CarName + "|" + FloatToString(row.RallyTime) + "|"
				+ FloatToString(row.RallyDifferenceTime) + "|" + row.ChScore + "|" + row.ChDifferenceScore);
		}

		// Replaces the whole file on each save.
		File.WriteAllLines(path, lines.ToArray());
	}

	private static string LoadProfile(Mode_type mode, string path, bool resume)
	{
		if (!File.Exists(path))
		{
			return StringTable.Get(StringTable.eStr.resume_no_saved_event);
		}

		Profile profile;
		try
		{
			profile = ReadProfile(path);
		}
		catch (System.Exception e)
		{
			DebugLite.LogError("GameManager: could not read " + path + ": " + e.Message);
			return StringTable.Get(StringTable.eStr.resume_saved_event_unreadable);
		}

		// Steps before the rally intro have no event state worth resuming. A profile without a
		// step line reads as the first step, value 0, and is rejected here.
		if (profile.m_mode != mode || profile.m_step < Step_type.STEP_PRE_RALLY)
		{
			DebugLite.LogError("GameManager: " + path + " holds no " + mode + " to resume.");
			return StringTable.Get(StringTable.eStr.resume_saved_event_not_resumable);
		}

		// All event state is restored even without resume; the caller then carries on from its own
		// step, for example to restart a stage.
		m_mode = profile.m_mode;
		m_subsetChId = profile.m_championship;
		m_subsetRallyId = profile.m_rally;
		m_subsetTrackId = profile.m_track;
		m_subsetCarId = profile.m_car;

		Chrono.SetSavedProfileTime(profile.m_chrono);
		RaceManager.SetRepairTime(profile.m_repair);
		RaceManager.RestoreDamage(profile.m_damage);

		// Clear before AddRange, so the tables hold exactly the saved rows.
		RaceManager.m_DriverInfo.Clear();
		RaceManager.m_DriverInfo.AddRange(profile.m_drivers);
		RaceManager.m_ChDriverInfo.Clear();
		RaceManager.m_ChDriverInfo.AddRange(profile.m_standings);

		if (resume)
		{
			m_step = profile.m_step;
			DebugLite.Log("GameManager: resumed " + m_mode + " at " + m_step + " (" + GetCurrentTrackName() + ")");
			// Set before the switch, so the resumed state sees it when it is entered.
			m_stepJustLoaded = true;
			EnterStep();
		}
		return string.Empty;
	}

	private struct Profile
	{
		public Mode_type m_mode;
		public Step_type m_step;
		public int m_championship;
		public int m_rally;
		public int m_track;
		public int m_car;
		public float m_chrono;
		public int m_repair;
		public Damage.DamageStruct m_damage;
		public List<DriverInfo> m_drivers;
		public List<ChDriverInfo> m_standings;
	}

	/// <summary>
	/// Keys missing from the file keep these defaults: empty tables, damage from Init, zero
	/// indices, and the first member of each enum.
	/// </summary>
	private static Profile ReadProfile(string path)
	{
		Profile profile = new Profile();
		profile.m_damage = new Damage.DamageStruct();
		profile.m_damage.Init();
		profile.m_drivers = new List<DriverInfo>();
		profile.m_standings = new List<ChDriverInfo>();

		string[] lines = File.ReadAllLines(path);
		for (int i = 0; i < lines.Length; ++i)
		{
			int equals = lines[i].IndexOf('=');
			// Lines without '=' or with an empty key are skipped.
			if (equals <= 0)
			{
				continue;
			}
			string key = lines[i].Substring(0, equals);
			// Only the first '=' splits the line, so a value may itself contain '='.
			string value = lines[i].Substring(equals + 1);

			switch (key)
			{
				// Enum.Parse, int.Parse and float.Parse throw on bad text, and short field lists
				// throw on indexing; LoadProfile catches all of these and reports the file as
				// unreadable.
				case "mode":			profile.m_mode = (Mode_type)System.Enum.Parse(typeof(Mode_type), value); break;
				case "step":			profile.m_step = (Step_type)System.Enum.Parse(typeof(Step_type), value); break;
				case "championship":	profile.m_championship = IntFromString(value); break;
				case "rally":			profile.m_rally = IntFromString(value); break;
				case "track":			profile.m_track = IntFromString(value); break;
				case "car":				profile.m_car = IntFromString(value); break;
				case "chrono":			profile.m_chrono = FloatFromString(value); break;
				case "repair":			profile.m_repair = IntFromString(value); break;
				case "damage":
				{
					float[] values = FloatsFromString(value, ',');
					profile.m_damage.m_EngineDamage = values[0];
					profile.m_damage.m_TransmissionDamage = values[1];
					profile.m_damage.m_BodyworkDamage = values[2];
					profile.m_damage.m_DistanceDriven = values[3];
					profile.m_damage.m_OverrevvingTime = values[4];
					profile.m_damage.m_TotalSlipFactor = values[5];
					break;
				}
				case "suspension":	profile.m_damage.m_SuspensionDamage = FloatsFromString(value, ','); break;
				case "wheels":		profile.m_damage.m_WheelDamage = FloatsFromString(value, ','); break;
				case "tyres":		profile.m_damage.m_TyreDamage = FloatsFromString(value, ','); break;
				case "parts":
				{
					string[] parts = value.Split(',');
					profile.m_damage.BonnetInfo = IntFromString(parts[0]);
					profile.m_damage.SpoilerInfo = IntFromString(parts[1]);
					profile.m_damage.BumperInfo = IntFromString(parts[2]);
					break;
				}
				case "driver":
				{
					string[] fields = value.Split('|');
					DriverInfo driver = new DriverInfo();
					driver.Name = fields[0];
					driver.CarName = fields[1];
					driver.TotalTime = FloatFromString(fields[2]);
					driver.SplitTimes = FloatsFromString(fields[3], ';');
					profile.m_drivers.Add(driver);
					break;
				}
				case "standing":
				{
					string[] fields = value.Split('|');
					ChDriverInfo row = new ChDriverInfo();
					row.PositionName = fields[0];
					row.CarName = fields[1];
					row.RallyTime = FloatFromString(fields[2]);
					row.RallyDifferenceTime = FloatFromString(fields[3]);
					row.ChScore = IntFromString(fields[4]);
					row.ChDifferenceScore = IntFromString(fields[5]);
					profile.m_standings.Add(row);
					break;
				}
				default:
					// Unknown keys, including the version line, are skipped.
					break;
			}
		}

		// Ranks and gaps follow from the times.
		for (int i = 0; i < profile.m_drivers.Count; ++i)
		{
			// Ranks follow the row order of the file. For example, with a first row of 100.0 and a
			// third of 103.5, the third becomes "03 name" with a gap of 3.5 seconds.
			profile.m_drivers[i].PositionName = (i + 1).ToString("00") + " " + profile.m_drivers[i].Name;
			profile.m_drivers[i].DifferenceTime = Chrono.GetTimeString(profile.m_drivers[i].TotalTime - profile.m_drivers[0].TotalTime, false, true);
		}
		return profile;
	}

	private static string FloatToString(float value)
	{
		return value.ToString("R", CultureInfo.InvariantCulture);
	}

	private static string FloatsToString(float[] values, string separator)
	{
		string text = string.Empty;
		// An empty array gives an empty string; separators go only between values.
		for (int i = 0; i < values.Length; ++i)
		{
			if (i > 0)
			{
				text += separator;
			}
			text += FloatToString(values[i]);
		}
		return text;
	}

	private static float FloatFromString(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	private static int IntFromString(string text)
	{
		return int.Parse(text, CultureInfo.InvariantCulture);
	}

	private static float[] FloatsFromString(string text, char separator)
	{
		// One float per separated part, so "1,2,3" gives three values in file order.
		string[] parts = text.Split(separator);
		float[] values = new float[parts.Length];
		for (int i = 0; i < parts.Length; ++i)
		{
			values[i] = FloatFromString(parts[i]);
		}
		return values;
	}
	#endregion
}
