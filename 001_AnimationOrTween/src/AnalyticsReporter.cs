/*
 * Collects per-stage play statistics in static fields and turns them into analytics events.
 * PreRaceSnapshot must run when a stage starts: it moves the pause count gathered outside the race
 * into the front-end figure, resets the counters, and records the starting damage and time. During
 * the stage, CountSuspension and the reset counters keep accumulating. PostRaceReport then builds
 * four RallyEvent records (config, damage, stage, progress), logs each through DebugLite, passes
 * them to AnalyticsManager, asks for an upload and clears the racing flag. The other report
 * methods each build one standalone event and request an upload straight away.
 */
using UnityEngine;
using System;

public static class AnalyticsReporter
{
    // Help function for search for particular competitor in championship and return ID if competitor is in our championship
    private const int NOT_FOUND = -9999;

    /// <summary>
    /// Pauses counted by CountSuspension since the last snapshot or report. Before a stage this is
    /// front-end pausing; between snapshot and report it is in-race pausing.
    /// </summary>
    private static uint m_pauses;
    /// <summary>
    /// Copy of m_pauses taken by PreRaceSnapshot, so the report can give front-end and in-race
    /// pauses as separate figures.
    /// </summary>
    private static uint m_FEpauses;
    private static uint m_autoResets;
    private static uint m_manualResets;
    /// <summary>
    /// The four damage readings captured at the snapshot, reported as the "Old" values beside the
    /// current readings.
    /// </summary>
    private static float m_damageEngine;
    private static float m_damageSuspension;
    private static float m_damageBodywork;
    private static float m_damageWheels;
    /// <summary>
    /// Time.time at the snapshot; ElapsedTime in the stage event is measured from it.
    /// </summary>
    private static float m_startTime;
    /// <summary>
    /// True between PreRaceSnapshot and PostRaceReport; each of those methods warns if it finds
    /// this flag in the wrong state.
    /// </summary>
    private static bool m_racing;
    /// <summary>
    /// Cleared by the snapshot and set by RetiredFromStage; the report sends its inverse as
    /// FinishedStage.
    /// </summary>
    private static bool m_retired = true; // prevent overcount when auto return called at conclusion of stage
    /// <summary>
    /// Holds "Y" or "N" after NoteRepairs, and "0" when no repair outcome has been noted since the
    /// last report; PostRaceReport restores "0".
    /// </summary>
    private static string m_repairOK = "0";

	public static void Initialise()
    {
    }

    public static void CountSuspension(bool paused)
    {
        // Only calls with paused true are counted, so a pause followed by a resume adds one.
        if (paused)
        {
            m_pauses++;
        }   
    }

    public static void CountAutoReset()
    {
        m_autoResets++;
    }

    public static void CountManualReset()
    {
        m_manualResets++;
    }

    public static bool MusicPlaying()
    {
        return false;
    }

    public static uint FreeRAM()
    {
        return 0; // Untestable
    }

    public static uint UsedRAM()
    {
        return 0; // Untestable
    }

    public static void NoteRepairs(bool done)
    {
        m_repairOK = boolToYN(done);
    }
    
    public static void RetiredFromStage()
    {
        // A second retirement without a snapshot in between is only logged; the flag ends up true
        // either way.
        if (m_retired)
        {
            DebugLite.LogWarning("Retired from stage more than once!");
        }
        m_retired = true;
    }

    public static void PreRaceSnapshot(Damage damage)
    {
        if (m_racing)
        {
            DebugLite.LogWarning("PreRaceSnapshot called again before PostRaceReport - report lost, error in flow!");
        }
        // Order matters here: m_FEpauses must take m_pauses before it is zeroed, otherwise the
        // front-end count is lost and in-race counting would not start from 0.
        m_racing = true;
        m_FEpauses = m_pauses;
        m_pauses = 0;
        m_damageEngine = damage.GetEngineTransmissionDamage();
        m_damageSuspension = damage.GetSuspensionDamage();
        m_damageBodywork = damage.GetBodyWorkDamage();
        m_damageWheels = damage.GetWheelsTyresDamage();
        m_startTime = Time.time;
        m_retired = false;
        m_autoResets = 0;
        m_manualResets = 0;
    }

    private static string boolToYN(bool flag)
    {
        return flag ? "Y" : "N";
    }

    private static string TextFormat(RallyEvent wrapper)
    {
        // Appends "key=value, " for every entry, leaving a trailing separator; for example,
        // entries A=1 and B=2 give "Analytics: A=1, B=2, ".
        string s = "Analytics: ";
        foreach (string key in wrapper.EventDictionary.Keys)
        {
            s += key + "=" + wrapper.EventDictionary[key] + ", ";
        }
        return s;
    }

    private static int FindCompetitorID()
    {
        // Linear search of the championship driver list by display name; returns the index of the
        // first match.
        for (int i = 0; i < RaceManager.m_ChDriverInfo.Count; i++)
        {
            if (RaceManager.m_ChDriverInfo[i].PositionName == RaceManager.PLAYER_NAME)
            {
                return i;
            }
        }
        return NOT_FOUND;
    }
    public static void PostRaceReport(Damage damage)
    {
        
        int ChampID = 0;
        int ChampPtsEnd = 0;
        int ChampPtsStart = 0;

        // Without a preceding snapshot, the stored damage values belong to no current stage, so
        // all four "Old" values are replaced by the one fixed value below before reporting.
        if (!m_racing)
        {
            DebugLite.LogWarning("PostRaceReport called without intervening call to PreRaceSnapshot - analytics invalid, error in flow!");
            float mdw = 104; // mechanic extremely drunk and/or angry
            m_damageBodywork = mdw;
            m_damageWheels = mdw;
            m_damageSuspension = mdw;
            m_damageEngine= mdw;
        }

        if (GameManager.GetCurrentGameMode() == GameManager.Mode_type.MODE_CHAMPIONSHIP)
        { 
            // Championship ids are reported 1-based. Outside championship mode, ChampID and both
            // point totals stay 0.
            ChampID = GameManager.GetSubsetChampId() + 1;
            int id = FindCompetitorID();
            if (id != NOT_FOUND)
            {
                ChampPtsEnd = RaceManager.m_ChDriverInfo[id].ChScore;
                // Points before this stage are derived by subtracting the last change; for
                // example, ChScore 40 with ChDifferenceScore 8 gives start 32 and end 40. If the
                // player is not found, both stay 0.
                ChampPtsStart = ChampPtsEnd - RaceManager.m_ChDriverInfo[id].ChDifferenceScore;
            }
        }

        RallyEvent config = new RallyEvent(RallyEvent.RallyEventType.GameConfig);
        config.EventDictionary.Add("HorizonTilt", boolToYN(RaceManager.m_horizon_tilt_on));
        config.EventDictionary.Add("Camera", CarFollow.GetCamMode().ToString());
        config.EventDictionary.Add("Control", InputSystem.GetCurrentInputSystemInputProfileName());
        config.EventDictionary.Add("SwitchesFE", m_FEpauses.ToString());
        config.EventDictionary.Add("SwitchesRace", m_pauses.ToString());
        config.EventDictionary.Add("AutoResets", m_autoResets.ToString());
        config.EventDictionary.Add("ManualResets", m_manualResets.ToString());
        // FinishedStage is Y unless RetiredFromStage ran after the snapshot.
        config.EventDictionary.Add("FinishedStage", boolToYN(!m_retired));
        DebugLite.Log(TextFormat(config));
        AnalyticsManager.Instance.LogEvent(config);

        RallyEvent dam = new RallyEvent(RallyEvent.RallyEventType.Damage);
        // Each damage area is sent twice: once as the value stored at the snapshot ("Old") and
        // once as the value read now from the passed Damage ("New").
        dam.EventDictionary.Add("DamageEngineOld", m_damageEngine.ToString());
        dam.EventDictionary.Add("DamageSuspensionOld", m_damageSuspension.ToString());
        dam.EventDictionary.Add("DamageBodyworkOld", m_damageBodywork.ToString());
        dam.EventDictionary.Add("DamageWheelsOld", m_damageWheels.ToString());
        dam.EventDictionary.Add("DamageEngineNew", damage.GetEngineTransmissionDamage().ToString());
        dam.EventDictionary.Add("DamageSuspensionNew", damage.GetSuspensionDamage().ToString());
        dam.EventDictionary.Add("DamageBodyworkNew", damage.GetBodyWorkDamage().ToString());
        dam.EventDictionary.Add("DamageWheelsNew", damage.GetWheelsTyresDamage().ToString());
        DebugLite.Log(TextFormat(dam));
        AnalyticsManager.Instance.LogEvent(dam);

        RallyEvent stage = new RallyEvent(RallyEvent.RallyEventType.Stage);
        // RandomStage is Y only in MODE_GO.
        stage.EventDictionary.Add("RandomStage", boolToYN(GameManager.GetCurrentGameMode() == GameManager.Mode_type.MODE_GO));
        stage.EventDictionary.Add("StageTime", Chrono.GetTime().ToString("F2"));
        // Real seconds since the snapshot, to two decimals, sent beside the chrono's stage time.
        stage.EventDictionary.Add("ElapsedTime", (Time.time - m_startTime).ToString("F2"));
        stage.EventDictionary.Add("CarName", GameManager.GetCurrentCarName());
        stage.EventDictionary.Add("StageNumber", (GameManager.GetSubsetTrackId()+1).ToString());
        // The rally number is 1-based in championship and single-rally modes and "0" in every
        // other mode.
        if(  (GameManager.GetCurrentGameMode() == GameManager.Mode_type.MODE_CHAMPIONSHIP)
          || (GameManager.GetCurrentGameMode() == GameManager.Mode_type.MODE_SINGLE_RALLY) )
        {
            stage.EventDictionary.Add("RallyNumber", (GameManager.GetSubsetRallyId()+1).ToString());
        }
        else
        {
            stage.EventDictionary.Add("RallyNumber", "0");
        }
        DebugLite.Log(TextFormat(stage));
        AnalyticsManager.Instance.LogEvent(stage);

        RallyEvent prog = new RallyEvent(RallyEvent.RallyEventType.Progress);
        prog.EventDictionary.Add("ChampNumber", ChampID.ToString());
        prog.EventDictionary.Add("ChampPointsStart", ChampPtsStart.ToString());
        prog.EventDictionary.Add("ChampPointsEnd", ChampPtsEnd.ToString());
        // Progress sends the counts of unlocked championships and cars, not their ids.
        prog.EventDictionary.Add("ChampUnlocked", ChampionshipManager.getUnlockedChampionships().Length.ToString());
        prog.EventDictionary.Add("CarsUnlocked", CarManager.GetUnlockedCars().Length.ToString());
        prog.EventDictionary.Add("RepairOK",m_repairOK);
        DebugLite.Log(TextFormat(prog));
        AnalyticsManager.Instance.LogEvent(prog);

        // Reset after reporting: the pause count restarts for front-end counting, the repair
        // outcome returns to "0", and racing is cleared so the next snapshot does not warn.
        // Damage, reset counters and start time are only replaced by the next snapshot.
        m_pauses=0;
        m_repairOK="0";
        m_racing = false;
        // The upload is requested once, after all four events have been logged.
        AnalyticsManager.Instance.UploadEvents();
    }

    public static void AnalyseHostSetup()
    {
    }

    public static void LeaderboardRallyReport(int rallyPosEnd)
    {
        // Valid positions run from 1 to the number of entries in RaceManager.m_DriverInfo.
        // Out-of-range values send nothing and are logged only when chatty.
        int fieldLen = RaceManager.m_DriverInfo.Count;
        if (rallyPosEnd <=0 || rallyPosEnd > fieldLen)
        {
            if (DebugLite.m_chatty)
            {
                DebugLite.LogError("Leaderboard position must be 1.." + fieldLen.ToString() + ", not " + rallyPosEnd.ToString());
            }
            return;
        }

        RallyEvent leaderboardRally = new RallyEvent(RallyEvent.RallyEventType.RallyPos);
        leaderboardRally.EventDictionary.Add("RallyPosEnd", rallyPosEnd.ToString());

        // Local logging happens only when chatty, but the event is sent either way.
        if (DebugLite.m_chatty)
        {
            DebugLite.Log(TextFormat(leaderboardRally));
        }
        AnalyticsManager.Instance.LogEvent(leaderboardRally);
        AnalyticsManager.Instance.UploadEvents();
    }

    public static void LeaderboardChampReport(int champPosEnd)
    {
        // Same range check as LeaderboardRallyReport, against the same driver list; here the event
        // text is logged unconditionally.
        int fieldLen = RaceManager.m_DriverInfo.Count;
        if (champPosEnd <=0 || champPosEnd > fieldLen)
        {
            if (DebugLite.m_chatty)
            {
                DebugLite.LogError("Leaderboard position must be 1.." + fieldLen.ToString() + ", not " + champPosEnd.ToString());
            }
            return;
        }

        RallyEvent leaderboardChamp = new RallyEvent(RallyEvent.RallyEventType.ChampPos);
        leaderboardChamp.EventDictionary.Add("ChampPosEnd", champPosEnd.ToString());
        DebugLite.Log(TextFormat(leaderboardChamp));
        AnalyticsManager.Instance.LogEvent(leaderboardChamp);
        AnalyticsManager.Instance.UploadEvents();
    }

    public static void GameCenterConnection(bool sent)
    {
        // Record if game tried to talk to (apple) gamecenter instead of not trying

        RallyEvent leaderboardChamp = new RallyEvent(RallyEvent.RallyEventType.GameCenter);
        leaderboardChamp.EventDictionary.Add("GameCenterConnection",boolToYN(sent));
        DebugLite.Log(TextFormat(leaderboardChamp));
        AnalyticsManager.Instance.LogEvent(leaderboardChamp);
        AnalyticsManager.Instance.UploadEvents();
    }

    public static void CalibrationReport(bool success, float factor)
    {
        // Was calibration successful, and how far off was it?

        RallyEvent cal = new RallyEvent(RallyEvent.RallyEventType.Calibration);
        cal.EventDictionary.Add("Calibrated", boolToYN(success));
        // The deviation is sent rounded to three decimal places.
        cal.EventDictionary.Add("Deviation", factor.ToString("F3"));
        DebugLite.Log(TextFormat(cal));
        AnalyticsManager.Instance.LogEvent(cal);
        AnalyticsManager.Instance.UploadEvents();
    }

    public static void AchievementReport(bool sent, int index)
    {
        // Player has earned/completed an achievement

        if (sent)
        {
            // The achievement sound plays only when sent is true, but the event is logged in both
            // cases, with AchievementLogged set to Y or N.
            AudioController.Play("Achievement");
        }
        RallyEvent ach = new RallyEvent(RallyEvent.RallyEventType.Achievement);
        ach.EventDictionary.Add("AchievementNumber",index.ToString());
        ach.EventDictionary.Add("AchievementLogged",boolToYN(sent));
        DebugLite.Log(TextFormat(ach));
        AnalyticsManager.Instance.LogEvent(ach);
        AnalyticsManager.Instance.UploadEvents();
    }

    public static void SocialScoreReport(bool sent, string rallyName, float time)
    {
        // Player has shared score on social media

        RallyEvent social = new RallyEvent(RallyEvent.RallyEventType.SocialScore);
        social.EventDictionary.Add("ScoreLogged",boolToYN(sent));
        social.EventDictionary.Add("RallyName",rallyName);
        social.EventDictionary.Add("RallyTime",time.ToString("F2"));
        DebugLite.Log(TextFormat(social));
        AnalyticsManager.Instance.LogEvent(social);
        AnalyticsManager.Instance.UploadEvents();
    }

    public static void VisitWebsite(string path)
    {
        // Player has visited the website

        RallyEvent site = new RallyEvent(RallyEvent.RallyEventType.Website);
        site.EventDictionary.Add("URL",path);
        DebugLite.Log(TextFormat(site));
        AnalyticsManager.Instance.LogEvent(site);
        AnalyticsManager.Instance.UploadEvents();
    }
}
