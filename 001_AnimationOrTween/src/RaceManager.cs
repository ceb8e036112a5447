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

	// The current stage's field, sorted by TotalTime; the player joins it on the result screen.
	public static List<DriverInfo> m_DriverInfo = new List<DriverInfo>();

	// Rally standings (RallyTime) and championship standings (ChScore).
	public static List<ChDriverInfo> m_ChDriverInfo = new List<ChDriverInfo>();

	// The player's damage, on its own object, kept between races.
	public static Damage m_currentDamage = null;

	public static bool m_RepairProceed = false;
	public static bool m_DisableParticles = false;
	public static bool m_horizon_tilt_on = false;
	public static CarFollow.CamMode m_cam_selected = CarFollow.CamMode.FOLLOW;

	private static string m_currentInputProfile = "Touch_low_prog";

	// Service time when the mode has no championship to take it from.
	private const int DEFAULT_REPAIR_MINUTES = 30;
	private const int MS_PER_MINUTE = 60000;
	private static int m_repairTime = DEFAULT_REPAIR_MINUTES * MS_PER_MINUTE;

	private static int m_lastRacePlayerPosition = 0;

	// Car whose damage tuning m_currentDamage carries.
	private static CarManager.car_type m_damageCar = CarManager.car_type.CAR_INVALID;

	// Championship points by rally place.
	private static readonly int[] s_rallyPoints = { 10, 8, 6, 5, 4, 3, 2, 1 };

	// The other drivers; the pace is the factor on the reference stage time.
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
	// Each driver's time varies by up to this fraction from stage to stage.
	private const float TIME_VARIATION = 0.01f;
	// Each split varies by up to this fraction around an even share of the stage.
	private const float SPLIT_VARIATION = 0.1f;

	#region Options
	public static string GetCurrentInputProfile()
	{
		return m_currentInputProfile;
	}

	public static void SetCurrentInputProfile(string profile)
	{
		m_currentInputProfile = profile;
	}

	public static int GetPercentageUnlocked()
	{
		return Mathf.RoundToInt(UnlockManager.GetPercentageUnlocked());
	}
	#endregion

	#region Damage
	// The damage carried from the last race (or a profile), with this car's tuning.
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

	// An undamaged car: the next race starts a new damage object.
	public static void ResetDamage()
	{
		if (m_currentDamage != null)
		{
			Object.Destroy(m_currentDamage.gameObject);
		}
		m_currentDamage = null;
		m_damageCar = CarManager.car_type.CAR_INVALID;
	}

	public static void RestoreDamage(Damage.DamageStruct damageStruct)
	{
		Damage damage = GetOrCreateDamage();
		damage.InitDamageArrays();
		damage.SetSavedProfileDamageValues(damageStruct);

		VisualDamage.BonnetInfo = damageStruct.BonnetInfo;
		VisualDamage.SpoilerInfo = damageStruct.SpoilerInfo;
		VisualDamage.BumperInfo = damageStruct.BumperInfo;
	}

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

	// Copies the public settings of the Damage on the car's data prefab, if it has one.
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
	// Milliseconds left for repairs at this service.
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

	public static void ResetRepairTime()
	{
		int minutes = DEFAULT_REPAIR_MINUTES;
		if (GameManager.GetCurrentGameMode() == GameManager.Mode_type.MODE_CHAMPIONSHIP)
		{
			minutes = ChampionshipManager.GetChampionship(GameManager.GetSubsetChampId()).m_RepairMinutes;
		}
		m_repairTime = minutes * MS_PER_MINUTE;
	}
	#endregion

	#region Standings
	// Rally times are cleared, championship points kept; the car starts repaired.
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

	// The competitors' times for the next stage, from their pace and the championship's difficulty.
	public static void GenerateCompetitorData()
	{
		m_DriverInfo.Clear();

		float referenceTime = GetReferenceStageTime(GameManager.GetGlobalTrackId());
		float difficulty = 0.0f;
		if (GameManager.GetCurrentGameMode() == GameManager.Mode_type.MODE_CHAMPIONSHIP)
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

	// Adds the player with the time on the clock to the stage field, replacing an earlier entry.
	public static void GenerateRaceCompetitorList()
	{
		m_DriverInfo.RemoveAll(d => d.Name == PLAYER_NAME);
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

	// End of a rally: final order and, in a championship, the points.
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

	// Sorts the standings by points and returns the player's place, from 1.
	public static int SortChampionshipPosition()
	{
		StableSort(m_ChDriverInfo, (a, b) => b.ChScore.CompareTo(a.ChScore));

		return FindCompetitorChDriverList(PLAYER_NAME) + 1;
	}

	public static int FindCompetitorChDriverList(string name)
	{
		return m_ChDriverInfo.FindIndex(row => row.PositionName == name);
	}

	// Debug: the next stage of the rally, wrapping round.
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
		return m_DriverInfo.FindIndex(driver => driver.Name == PLAYER_NAME);
	}

	// Sorts the stage field by time and sets each row's rank and gap to the winner.
	private static void SortDriverInfo()
	{
		StableSort(m_DriverInfo, (a, b) => a.TotalTime.CompareTo(b.TotalTime));

		for (int i = 0; i < m_DriverInfo.Count; ++i)
		{
			m_DriverInfo[i].PositionName = (i + 1).ToString("00") + " " + m_DriverInfo[i].Name;
			m_DriverInfo[i].DifferenceTime = Chrono.GetTimeString(m_DriverInfo[i].TotalTime - m_DriverInfo[0].TotalTime, false, true);
		}
	}

	private static void SortByRallyTime()
	{
		StableSort(m_ChDriverInfo, (a, b) => a.RallyTime.CompareTo(b.RallyTime));

		for (int i = 0; i < m_ChDriverInfo.Count; ++i)
		{
			m_ChDriverInfo[i].RallyDifferenceTime = m_ChDriverInfo[i].RallyTime - m_ChDriverInfo[0].RallyTime;
		}
	}

	// Ties keep their order (insertion sort).
	private static void StableSort<T>(List<T> list, System.Comparison<T> compare)
	{
		for (int i = 1; i < list.Count; ++i)
		{
			T row = list[i];
			int j = i - 1;
			while (j >= 0 && compare(list[j], row) > 0)
			{
				list[j + 1] = list[j];
				--j;
			}
			list[j + 1] = row;
		}
	}

	// The fastest driver's time: the stage's published length (e.g. "4.3") at the reference speed.
	private static float GetReferenceStageTime(TrackManager.track_type track)
	{
		float km = float.Parse(StringTable.Get(TrackManager.getTrackDistanceId(track)), System.Globalization.CultureInfo.InvariantCulture);
		return km / REFERENCE_SPEED_KMH * 3600.0f;
	}
	#endregion
}
