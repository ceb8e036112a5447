/*
 * Shows the accumulated rally standings after a stage, with one row per entry in
 * RaceManager.m_ChDriverInfo once UpdatePostRaceAccum has refreshed it. The player's index from
 * FindCompetitorChDriverList is zero-based. Analytics get it plus one, while StartWith4Lines takes
 * it as it is.
 */
using UnityEngine;

public class GameState_PostRaceMenuAccum : GameState_AbstractLeaderboard
{
    
    protected void GenerateLeaderboardList()
    {

        for (int i = 0; i < RaceManager.m_ChDriverInfo.Count; i++)
        {
            LeaderboardItem currentItem = new LeaderboardItem();

            // Prefixes a two-digit rank, so index 0 gives "01 " and index 11 gives "12 ".
            currentItem.name = (i + 1).ToString("00") + " " + RaceManager.m_ChDriverInfo[i].PositionName;
            currentItem.sub_name = RaceManager.m_ChDriverInfo[i].CarName;
            currentItem.score_time = Chrono.GetTimeString(RaceManager.m_ChDriverInfo[i].RallyTime, true, false);
            currentItem.difference = Chrono.GetTimeString(RaceManager.m_ChDriverInfo[i].RallyDifferenceTime, false, true);

            m_list_items.Add(currentItem);
        }
    }
    public override void OnEnter()
    {
        RaceManager.UpdatePostRaceAccum();
        
        GenerateLeaderboardList();
        int playerPos = RaceManager.FindCompetitorChDriverList(RaceManager.PLAYER_NAME);

        if (!GameManager.IsCurrentStepJustLoaded())
            AnalyticsReporter.LeaderboardRallyReport(playerPos + 1);
        
        StartWith4Lines(playerPos);
        
        m_stageName.SetText(StringTable.Get(526, new string[] { (GameManager.GetSubsetTrackId() + 1).ToString() }));

        m_PBName.SetVisible(false);

        m_bottomBar.HideGCIcon();
    }
}
