/*
 * Shows the standings after a whole rally and records the player's best time for that rally.
 * GeneratePostRallyList builds one leaderboard row per entry in RaceManager.m_ChDriverInfo, with
 * columns that depend on the game mode. It finds the player's row and saves that time as the new
 * best when none is stored or it is faster. OnEnter refreshes the results with UpdatePostRally,
 * builds the list and starts it at the player's row. It then sets the title and resets the damage,
 * catseye progress and dirt values.
 */
using UnityEngine;

public class GameState_PostRally : GameState_AbstractLeaderboard
{
    /// <summary>
    /// Zero-based index of the player's row in m_ChDriverInfo. It stays -1 until found and is reset
    /// on every list build.
    /// </summary>
    int m_playerRallyId = -1;
	
    protected void GeneratePostRallyList()
    {
        m_playerRallyId = -1;
        for (int i = 0; i < RaceManager.m_ChDriverInfo.Count; i++)
        {
            LeaderboardItem currentItem = new LeaderboardItem();  
			
            if (RaceManager.m_ChDriverInfo[i].PositionName == RaceManager.PLAYER_NAME)
            {
                m_playerRallyId = i;
                
                float best = RallyManager.GetRallyBestTime(GameManager.GetGlobalRallyId());
                float player = RaceManager.m_ChDriverInfo[m_playerRallyId].RallyTime;
                
                // A stored best of 0 means no time has been recorded. A stored 0 is always
                // replaced. A stored 300.5 is replaced by 298.2 but not by 301.0.
                if (best == 0.0f || player < best)
                {
                    RallyManager.SetRallyBestTime(player, GameManager.GetGlobalRallyId());
                    RallyManager.SaveBestTimes();
                }
            }
            
            currentItem.name = (i+1).ToString("00") + " " + RaceManager.m_ChDriverInfo[i].PositionName;
            currentItem.sub_name = RaceManager.m_ChDriverInfo[i].CarName;
            
            // Championship mode shows points and a points gap with a "+" prefix. Single-rally mode
            // shows the rally time and the time gap. Any other mode leaves both columns empty.
            if (GameManager.GetCurrentGameMode() == GameManager.Mode_type.MODE_CHAMPIONSHIP)
            {
                currentItem.score_time = RaceManager.m_ChDriverInfo[i].ChScore.ToString();
                currentItem.difference = "+" + RaceManager.m_ChDriverInfo[i].ChDifferenceScore.ToString();
            }
            else if (GameManager.GetCurrentGameMode() == GameManager.Mode_type.MODE_SINGLE_RALLY)
            {
                currentItem.score_time = Chrono.GetTimeString(RaceManager.m_ChDriverInfo[i].RallyTime, true, false);
                currentItem.difference = Chrono.GetTimeString(RaceManager.m_ChDriverInfo[i].RallyDifferenceTime, false, true);
            }
            else
            {
                currentItem.score_time = string.Empty;
                currentItem.difference = string.Empty;
            }

            m_list_items.Add(currentItem);
        }
        // Retrieve teh player position
        if (m_playerRallyId == -1)
        {
            m_playerRallyId = RaceManager.FindCompetitorChDriverList(RaceManager.PLAYER_NAME);

            float best = RallyManager.GetRallyBestTime(GameManager.GetGlobalRallyId());
            float player = RaceManager.m_ChDriverInfo[m_playerRallyId].RallyTime;

            if (best == 0.0f || player < best)
            {
                RallyManager.SetRallyBestTime(player, GameManager.GetGlobalRallyId());
                RallyManager.SaveBestTimes();
            }
        }
    }
	
    public override void OnEnter()
    {   
        RaceManager.UpdatePostRally();
        if (GameManager.GetCurrentGameMode() == GameManager.Mode_type.MODE_CHAMPIONSHIP)
        {
            // This position is one-based, which is why one is subtracted for StartWith4Lines
            // below. It is sorted before the list is built.
            int playerPos = RaceManager.SortChampionshipPosition();
            GeneratePostRallyList();

            if (!GameManager.IsCurrentStepJustLoaded())
                AnalyticsReporter.LeaderboardChampReport(playerPos);
			
            StartWith4Lines(playerPos - 1);
        }
        else
        {
            GeneratePostRallyList();

            if (!GameManager.IsCurrentStepJustLoaded())
                AnalyticsReporter.LeaderboardRallyReport(m_playerRallyId + 1);

            StartWith4Lines(m_playerRallyId);

            // The rally profile is removed only outside championship mode.
            GameManager.RemoveRallyProfile();
        }
        
        string currentRallyName = GameManager.GetCurrentRallyName();
        float[] times = new float[2];

        if (currentRallyName.Contains("Australia"))
        {
            times[0] = RallyManager.GetRallyBestTime(RallyManager.GetRallyId("Greece1")) + RallyManager.GetRallyBestTime(RallyManager.GetRallyId("Greece2"));
            times[1] = RallyManager.GetRallyBestTime(RallyManager.GetRallyId("Corsica1")) + RallyManager.GetRallyBestTime(RallyManager.GetRallyId("Corsica2"));
        }
        else if (currentRallyName.Contains("Corsica"))
        {
            times[0] = RallyManager.GetRallyBestTime(RallyManager.GetRallyId("Greece1")) + RallyManager.GetRallyBestTime(RallyManager.GetRallyId("Greece2"));
            times[1] = RallyManager.GetRallyBestTime(RallyManager.GetRallyId("Australia1")) + RallyManager.GetRallyBestTime(RallyManager.GetRallyId("Australia2"));
        }
        else if (currentRallyName.Contains("Greece"))
        {
            times[0] = RallyManager.GetRallyBestTime(RallyManager.GetRallyId("Corsica1")) + RallyManager.GetRallyBestTime(RallyManager.GetRallyId("Corsica2"));
            times[1] = RallyManager.GetRallyBestTime(RallyManager.GetRallyId("Australia1")) + RallyManager.GetRallyBestTime(RallyManager.GetRallyId("Australia2"));
        }
		
        // String 282 is used only for the last rally in the subset list. For example, with 4
        // rallies, ids 0 to 2 get 280 and id 3 gets 282.
        if (GameManager.GetSubsetRallyId() < GameManager.GetRallySubsetList().Length - 1)
        {
            m_stageName.SetText(StringTable.Get(280));
        }
        else
        {
            m_stageName.SetText(StringTable.Get(282));
        }
		
        m_bottomBar.ShowGCIcon();
        // Clears the damage, progression and dirt values before the next run.
        VisualDamage.BonnetInfo = 0;
        VisualDamage.BumperInfo = 0;
        VisualDamage.SpoilerInfo = 0;
        CatseyesManager.m_TotalProgression = 0.0f;
		CarLighting.m_DirtAmount = 0.0f;
    }
}
