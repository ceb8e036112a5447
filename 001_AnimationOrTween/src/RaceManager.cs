using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Race results and standings, the player's damage between races, the service repair time and the
/// options the race reads (input profile, camera, horizon tilt, particles).
/// </summary>
public static class RaceManager
{
	public const string PLAYER_NAME = "Player";

	/// <summary>
	/// Field of the current stage, sorted by TotalTime. Filled with the competitors when the race
	/// loads; the player joins it on the stage result screen.
	/// </summary>
	public static List<DriverInfo> m_DriverInfo = new List<DriverInfo>();

	/// <summary>
	/// Rally standings (RallyTime) and championship standings (ChScore).
	/// </summary>
	public static List<ChDriverInfo> m_ChDriverInfo = new List<ChDriverInfo>();

	/// <summary>
	/// The player's damage. It lives on its own object that survives scene loads, so the service
	/// area and the result screens see what the last race did.
	/// </summary>
	public static Damage m_currentDamage = null;

	public static bool m_RepairProceed = false;
	public static bool m_DisableParticles = false;
	public static bool m_horizon_tilt_on = false;
	public static CarFollow.CamMode m_cam_selected = CarFollow.CamMode.FOLLOW;

	private const string DEFAULT_INPUT_PROFILE = "Touch_low_prog";
	private static string m_currentInputProfile = DEFAULT_INPUT_PROFILE;

	// Service time when the mode has no championship to take it from.
	private const int DEFAULT_REPAIR_MINUTES = 30;
	private const int MS_PER_MINUTE = 60000;
	private static int m_repairTime = DEFAULT_REPAIR_MINUTES * MS_PER_MINUTE;

	private static int m_lastRacePlayerPosition = 0;

	// Car whose damage tuning m_currentDamage carries.
	private static CarManager.car_type m_damageCar = CarManager.car_type.CAR_INVALID;

	// Championship points by rally place.
	private static readonly int[] s_rallyPoints = { 10, 8, 6, 5, 4, 3, 2, 1 };

	/// <summary>
	/// The other drivers of every event. The pace is the factor on the reference stage time, so
	/// the first driver is the fastest.
	/// </summary>
	private struct Competitor
	{
		public string m_name;
		public CarManager.car_type m_car;
		public float m_pace;

		public Competitor(string name, CarManager.car_type car, float pace)
		{
			m_name = name;
			m_car = car;
			m_pace = pace;
		}
	}

	private static readonly Competitor[] s_competitors =
	{
		new Competitor("M. Halvorsen",	CarManager.car_type.CAR_IMPREZA1,	1.000f),
		new Competitor("J. Arcelli",	CarManager.car_type.CAR_LANCER1,	1.012f),
		new Competitor("P. Durand",		CarManager.car_type.CAR_FOCUS1,		1.021f),
		new Competitor("K. Lindqvist",	CarManager.car_type.CAR_IMPREZA1,	1.030f),
		new Competitor("S. Moretti",	CarManager.car_type.CAR_STRATOS1,	1.041f),
		new Competitor("A. Kowalczyk",	CarManager.car_type.CAR_FOCUS1,		1.052f),
		new Competitor("D. Ferreira",	CarManager.car_type.CAR_LANCER1,	1.064f),
		new Competitor("H. Tanner",		CarManager.car_type.CAR_IMPREZA1,	1.077f),
		new Competitor("L. Novak",		CarManager.car_type.CAR_STRATOS1,	1.090f),
		new Competitor("R. Iglesias",	CarManager.car_type.CAR_FOCUS1,		1.104f),
		new Competitor("E. Baptiste",	CarManager.car_type.CAR_LANCER1,	1.120f),
	};

	// The fastest driver averages this speed over the stage's published length.
	private const float REFERENCE_SPEED_KMH = 90.0f;
	// Used when the stage length text cannot be read.
	private const float DEFAULT_STAGE_TIME = 180.0f;
	// Each driver's time varies by up to this fraction from stage to stage.
	private const float TIME_VARIATION = 0.01f;
	// Each split varies by up to this fraction around an even share of the stage.
	private const float SPLIT_VARIATION = 0.1f;

	#region Options
	public static string GetCurrentInputProfile()
	{
		if (string.IsNullOrEmpty(m_currentInputProfile))
		{
			return DEFAULT_INPUT_PROFILE;
		}
		return m_currentInputProfile;
	}

	public static void SetCurrentInputProfile(string profile)
	{
		if (string.IsNullOrEmpty(profile))
		{
			DebugLite.LogWarning("RaceManager: empty input profile, keeping " + GetCurrentInputProfile());
			return;
		}
		m_currentInputProfile = profile;
	}

	/// <summary>
	/// Share of the locked content unlocked so far, as a whole percentage.
	/// </summary>
	public static int GetPercentageUnlocked()
	{
		float percentage = UnlockManager.GetPercentageUnlocked();
		if (float.IsNaN(percentage) || float.IsInfinity(percentage))
		{
			return 0;
		}
		return Mathf.Clamp(Mathf.RoundToInt(percentage), 0, 100);
	}
	#endregion

	#region Damage
	/// <summary>
	/// Gives the race the player's damage for this car. The damage carried from the last race (or
	/// restored from a profile) is kept; the tuning comes from the car's data prefab when it has a
	/// Damage component.
	/// </summary>
	public static Damage SaveDamage(CarManager.car_type car)
	{
		Damage damage = GetOrCreateDamage();

		if (m_damageCar != car)
		{
			ApplyDamageTuning(damage, car);
			m_damageCar = car;
		}

		damage.InitDamageArrays();
		return damage;
	}

	/// <summary>
	/// An undamaged car: the damage object is dropped and the next race starts a new one.
	/// </summary>
	public static void ResetDamage()
	{
		if (m_currentDamage != null)
		{
			Object.Destroy(m_currentDamage.gameObject);
		}
		m_currentDamage = null;
		m_damageCar = CarManager.car_type.CAR_INVALID;
	}

	/// <summary>
	/// Damage saved in a profile, with the visual hit counts.
	/// </summary>
	public static void RestoreDamage(Damage.DamageStruct damageStruct)
	{
		Damage damage = GetOrCreateDamage();
		damage.InitDamageArrays();
		damage.SetSavedProfileDamageValues(damageStruct);

		VisualDamage.BonnetInfo = damageStruct.BonnetInfo;
		VisualDamage.SpoilerInfo = damageStruct.SpoilerInfo;
		VisualDamage.BumperInfo = damageStruct.BumperInfo;
	}

	/// <summary>
	/// The damage to save in a profile; no damage object means an undamaged car.
	/// </summary>
	public static Damage.DamageStruct GetDamageToSave()
	{
		if (m_currentDamage != null)
		{
			return m_currentDamage.GetSavedProfileDamageValues();
		}

		Damage.DamageStruct damageStruct = new Damage.DamageStruct();
		damageStruct.Init();
		damageStruct.BonnetInfo = VisualDamage.BonnetInfo;
		damageStruct.SpoilerInfo = VisualDamage.SpoilerInfo;
		damageStruct.BumperInfo = VisualDamage.BumperInfo;
		return damageStruct;
	}

	private static Damage GetOrCreateDamage()
	{
		if (m_currentDamage == null)
		{
			GameObject damageObject = new GameObject("PlayerDamage");
			Object.DontDestroyOnLoad(damageObject);
			m_currentDamage = damageObject.AddComponent<Damage>();
			m_currentDamage.InitDamageArrays();
			m_damageCar = CarManager.car_type.CAR_INVALID;
		}
		return m_currentDamage;
	}

	/// <summary>
	/// Copies the tuning values (the public settings, not the damage itself) from the Damage
	/// component of "Prefabs/Race/CarData/[car]Data", if it has one.
	/// </summary>
	private static void ApplyDamageTuning(Damage damage, CarManager.car_type car)
	{
		GameObject carData = Resources.Load("Prefabs/Race/CarData/" + CarManager.GetCarName(car) + "Data") as GameObject;
		if (carData == null)
		{
			return;
		}

		Damage tuning = carData.GetComponent(typeof(Damage)) as Damage;
		if (tuning == null)
		{
			return;
		}

		FieldInfo[] fields = typeof(Damage).GetFields(BindingFlags.Public | BindingFlags.Instance);
		for (int i = 0; i < fields.Length; ++i)
		{
			System.Type fieldType = fields[i].FieldType;
			bool isSetting = fieldType == typeof(float) || fieldType == typeof(int) || fieldType == typeof(bool);
			// The distance driven is damage state, not a setting.
			if (isSetting && fields[i].Name != "m_DistanceDriven")
			{
				fields[i].SetValue(damage, fields[i].GetValue(tuning));
			}
		}
	}
	#endregion

	#region Repairs
	/// <summary>
	/// Time left for repairs at this service, in milliseconds.
	/// </summary>
	public static int GetRepairTime()
	{
		return m_repairTime;
	}

	public static void SetRepairTime(int timeMs)
	{
		m_repairTime = timeMs;
	}

	public static bool CanRepair(int cost)
	{
		return cost <= m_repairTime;
	}

	public static void Repair(int cost)
	{
		m_repairTime -= cost;
	}

	/// <summary>
	/// A new service: the championship's service time, or the default outside a championship.
	/// </summary>
	public static void ResetRepairTime()
	{
		int minutes = DEFAULT_REPAIR_MINUTES;
		if (GameManager.GetCurrentGameMode() == GameManager.Mode_type.MODE_CHAMPIONSHIP)
		{
			ChampionshipManager.Championship ch = ChampionshipManager.GetChampionship(GameManager.GetSubsetChampId());
			if (ch.m_rally_list != null)
			{
				minutes = ch.m_RepairMinutes;
			}
		}
		m_repairTime = minutes * MS_PER_MINUTE;
	}
	#endregion

	#region Standings
	/// <summary>
	/// Clears the rally times before a rally; championship points are kept. The car starts the
	/// rally repaired.
	/// </summary>
	public static void StartNewRally()
	{
		for (int i = 0; i < m_ChDriverInfo.Count; ++i)
		{
			m_ChDriverInfo[i].RallyTime = 0.0f;
			m_ChDriverInfo[i].RallyDifferenceTime = 0.0f;
		}
		m_DriverInfo.Clear();
		m_lastRacePlayerPosition = 0;

		ResetDamage();
		VisualDamage.BonnetInfo = 0;
		VisualDamage.SpoilerInfo = 0;
		VisualDamage.BumperInfo = 0;
		ResetRepairTime();
	}

	public static void CleanChDriverInfo()
	{
		m_ChDriverInfo.Clear();
		m_DriverInfo.Clear();
		m_lastRacePlayerPosition = 0;
	}

	/// <summary>
	/// The competitors' times for the stage about to be driven, from their pace on the stage's
	/// length, made harder by the championship's difficulty.
	/// </summary>
	public static void GenerateCompetitorData()
	{
		m_DriverInfo.Clear();

		float referenceTime = GetReferenceStageTime(GameManager.GetGlobalTrackId());
		float difficulty = 0.0f;
		if (GameManager.GetCurrentGameMode() == GameManager.Mode_type.MODE_CHAMPIONSHIP && ChampionshipManager.getChampionshipCount() > 0)
		{
			difficulty = ChampionshipManager.GetChampionshipDifficultyAddifier(GameManager.GetSubsetChampId());
		}

		for (int i = 0; i < s_competitors.Length; ++i)
		{
			DriverInfo driver = new DriverInfo();
			driver.Name = s_competitors[i].m_name;
			driver.CarName = CarManager.GetOfficialCarName(s_competitors[i].m_car);

			float factor = s_competitors[i].m_pace * (1.0f - difficulty);
			factor *= 1.0f + Random.Range(-TIME_VARIATION, TIME_VARIATION);
			driver.TotalTime = Chrono.TruncateTo2DigitsMilliseconds(referenceTime * factor);

			float[] weights = new float[DriverInfo.SPLIT_COUNT];
			float weightSum = 0.0f;
			for (int s = 0; s < weights.Length; ++s)
			{
				weights[s] = 1.0f + Random.Range(-SPLIT_VARIATION, SPLIT_VARIATION);
				weightSum += weights[s];
			}
			for (int s = 0; s < weights.Length; ++s)
			{
				driver.SplitTimes[s] = driver.TotalTime * weights[s] / weightSum;
			}

			m_DriverInfo.Add(driver);
		}

		SortDriverInfo();
	}

	/// <summary>
	/// Adds the player with the time on the clock to the stage field, replacing an earlier entry.
	/// </summary>
	public static void GenerateRaceCompetitorList()
	{
		RemovePlayerFromDriverInfo();
		if (m_DriverInfo.Count == 0)
		{
			GenerateCompetitorData();
		}

		DriverInfo player = new DriverInfo();
		player.Name = PLAYER_NAME;
		player.CarName = GameManager.GetCurrentOfficialCarName();
		player.TotalTime = Chrono.GetTime();
		// The player's sections are not timed; an even share keeps the row complete.
		for (int s = 0; s < player.SplitTimes.Length; ++s)
		{
			player.SplitTimes[s] = player.TotalTime / player.SplitTimes.Length;
		}
		m_DriverInfo.Add(player);

		SortDriverInfo();
		m_lastRacePlayerPosition = FindPlayerInDriverInfo();
	}

	/// <summary>
	/// Records the player's stage time and place.
	/// </summary>
	public static void UpdatePostRace(float time)
	{
		int index = FindPlayerInDriverInfo();
		if (index < 0)
		{
			GenerateRaceCompetitorList();
			index = FindPlayerInDriverInfo();
		}

		m_DriverInfo[index].TotalTime = time;
		SortDriverInfo();
		m_lastRacePlayerPosition = FindPlayerInDriverInfo();
		DebugLite.Log("RaceManager: stage time " + Chrono.GetTimeString(time, true, false) + ", place " + (m_lastRacePlayerPosition + 1) + " of " + m_DriverInfo.Count);
	}

	public static int GetLastRacePlayerPosition()
	{
		return m_lastRacePlayerPosition;
	}

	/// <summary>
	/// Adds the stage times to the rally standings, then sorts them and sets the gaps.
	/// </summary>
	public static void UpdatePostRaceAccum()
	{
		if (FindPlayerInDriverInfo() < 0)
		{
			GenerateRaceCompetitorList();
		}

		for (int i = 0; i < m_DriverInfo.Count; ++i)
		{
			int index = FindCompetitorChDriverList(m_DriverInfo[i].Name);
			if (index < 0)
			{
				ChDriverInfo row = new ChDriverInfo();
				row.PositionName = m_DriverInfo[i].Name;
				row.CarName = m_DriverInfo[i].CarName;
				m_ChDriverInfo.Add(row);
				index = m_ChDriverInfo.Count - 1;
			}
			m_ChDriverInfo[index].RallyTime += m_DriverInfo[i].TotalTime;
		}

		SortByRallyTime();
	}

	/// <summary>
	/// End of a rally: final rally order and, in a championship, the points for each place.
	/// </summary>
	public static void UpdatePostRally()
	{
		SortByRallyTime();

		if (GameManager.GetCurrentGameMode() == GameManager.Mode_type.MODE_CHAMPIONSHIP)
		{
			for (int i = 0; i < m_ChDriverInfo.Count; ++i)
			{
				int points = (i < s_rallyPoints.Length) ? s_rallyPoints[i] : 0;
				m_ChDriverInfo[i].ChDifferenceScore = points;
				m_ChDriverInfo[i].ChScore += points;
			}
		}
	}

	/// <summary>
	/// Sorts the standings by championship points and returns the player's place, from 1.
	/// </summary>
	public static int SortChampionshipPosition()
	{
		// Insertion sort keeps the rally order between drivers on equal points.
		for (int i = 1; i < m_ChDriverInfo.Count; ++i)
		{
			ChDriverInfo row = m_ChDriverInfo[i];
			int j = i - 1;
			while (j >= 0 && m_ChDriverInfo[j].ChScore < row.ChScore)
			{
				m_ChDriverInfo[j + 1] = m_ChDriverInfo[j];
				--j;
			}
			m_ChDriverInfo[j + 1] = row;
		}

		int index = FindCompetitorChDriverList(PLAYER_NAME);
		if (index < 0)
		{
			DebugLite.LogError("RaceManager: the player is not in the championship standings.");
			return m_ChDriverInfo.Count;
		}
		return index + 1;
	}

	/// <summary>
	/// Row of the named driver in the standings, or -1.
	/// </summary>
	public static int FindCompetitorChDriverList(string name)
	{
		for (int i = 0; i < m_ChDriverInfo.Count; ++i)
		{
			if (m_ChDriverInfo[i].PositionName == name)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Debug: the next stage of the rally, wrapping round.
	/// </summary>
	public static void NextTrack()
	{
		int count = GameManager.GetTrackSubsetList().Length;
		if (count > 0)
		{
			GameManager.SetSubsetTrackId((GameManager.GetSubsetTrackId() + 1) % count);
		}
		DebugLite.Log("RaceManager: next track " + GameManager.GetCurrentTrackName());
	}

	private static int FindPlayerInDriverInfo()
	{
		for (int i = 0; i < m_DriverInfo.Count; ++i)
		{
			if (m_DriverInfo[i].Name == PLAYER_NAME)
			{
				return i;
			}
		}
		return -1;
	}

	private static void RemovePlayerFromDriverInfo()
	{
		for (int i = m_DriverInfo.Count - 1; i >= 0; --i)
		{
			if (m_DriverInfo[i].Name == PLAYER_NAME)
			{
				m_DriverInfo.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Sorts the stage field by time (a tie keeps the earlier entry first) and sets the rank and
	/// the gap to the winner on each row.
	/// </summary>
	private static void SortDriverInfo()
	{
		for (int i = 1; i < m_DriverInfo.Count; ++i)
		{
			DriverInfo row = m_DriverInfo[i];
			int j = i - 1;
			while (j >= 0 && m_DriverInfo[j].TotalTime > row.TotalTime)
			{
				m_DriverInfo[j + 1] = m_DriverInfo[j];
				--j;
			}
			m_DriverInfo[j + 1] = row;
		}

		for (int i = 0; i < m_DriverInfo.Count; ++i)
		{
			m_DriverInfo[i].PositionName = (i + 1).ToString("00") + " " + m_DriverInfo[i].Name;
			m_DriverInfo[i].DifferenceTime = Chrono.GetTimeString(m_DriverInfo[i].TotalTime - m_DriverInfo[0].TotalTime, false, true);
		}
	}

	private static void SortByRallyTime()
	{
		for (int i = 1; i < m_ChDriverInfo.Count; ++i)
		{
			ChDriverInfo row = m_ChDriverInfo[i];
			int j = i - 1;
			while (j >= 0 && m_ChDriverInfo[j].RallyTime > row.RallyTime)
			{
				m_ChDriverInfo[j + 1] = m_ChDriverInfo[j];
				--j;
			}
			m_ChDriverInfo[j + 1] = row;
		}

		for (int i = 0; i < m_ChDriverInfo.Count; ++i)
		{
			m_ChDriverInfo[i].RallyDifferenceTime = m_ChDriverInfo[i].RallyTime - m_ChDriverInfo[0].RallyTime;
		}
	}

	/// <summary>
	/// The fastest driver's time on a stage: its published length (the distance text, e.g. "4.3")
	/// at the reference speed.
	/// </summary>
	private static float GetReferenceStageTime(TrackManager.track_type track)
	{
		string text = StringTable.Get(TrackManager.getTrackDistanceId(track));
		float km = ParseLeadingNumber(text);
		if (km <= 0.0f || km > 50.0f)
		{
			DebugLite.LogWarning("RaceManager: no stage length for " + TrackManager.getTrackName(track) + " (\"" + text + "\")");
			return DEFAULT_STAGE_TIME;
		}
		return km / REFERENCE_SPEED_KMH * 3600.0f;
	}

	/// <summary>
	/// The first number in a text, with '.' or ',' as the decimal mark; -1 if there is none or the
	/// text is a missing-string marker.
	/// </summary>
	private static float ParseLeadingNumber(string text)
	{
		if (string.IsNullOrEmpty(text) || text.StartsWith("!"))
		{
			return -1.0f;
		}

		int start = 0;
		while (start < text.Length && !char.IsDigit(text[start]))
		{
			++start;
		}
		int end = start;
		while (end < text.Length && (char.IsDigit(text[end]) || text[end] == '.' || text[end] == ','))
		{
			++end;
		}
		if (end == start)
		{
			return -1.0f;
		}

		string number = text.Substring(start, end - start).Replace(',', '.').TrimEnd('.');
		float value;
		if (float.TryParse(number, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return -1.0f;
	}
	#endregion
}
