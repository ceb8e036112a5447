/*
 * Shows the single race just finished as a leaderboard, with one row per entry in
 * RaceManager.m_DriverInfo. OnEnter rebuilds the competitor list, fills the rows, calls
 * UpdatePostRace with the current Chrono time and then starts the list at the player's last race
 * position. Analytics are posted only when IsCurrentStepJustLoaded is false.
 */
using UnityEngine;

public class GameState_PostRaceMenu : GameState_AbstractLeaderboard
{    
    protected void GenerateLeaderboardList()
    {

        for (int i = 0; i < RaceManager.m_DriverInfo.Count; i++)
        {
            LeaderboardItem currentItem = new LeaderboardItem();

            currentItem.name = RaceManager.m_DriverInfo[i].PositionName;
            currentItem.sub_name = RaceManager.m_DriverInfo[i].CarName;
            currentItem.difference = RaceManager.m_DriverInfo[i].DifferenceTime;
            // The total time is formatted with flags true and false. The difference column takes
            // DifferenceTime exactly as stored.
            currentItem.score_time = Chrono.GetTimeString(RaceManager.m_DriverInfo[i].TotalTime, true, false);
            m_list_items.Add(currentItem);
        }
    }
    public override void OnEnter()
    {
        FeSystem.Initialise(false, false);

        RaceManager.GenerateRaceCompetitorList();

        GenerateLeaderboardList();
        RaceManager.UpdatePostRace(Chrono.GetTime());

        StartWith4Lines(RaceManager.GetLastRacePlayerPosition());

        m_PBName.SetVisible(false);
        // The stage title's string id is offset by the subset track id.
        m_stageName.SetText(StringTable.Get(85 + GameManager.GetSubsetTrackId()));
        Damage currentDamage = RaceManager.m_currentDamage;

        m_bottomBar.HideGCIcon();

        if (!GameManager.IsCurrentStepJustLoaded())
            AnalyticsReporter.PostRaceReport(currentDamage);

        CMRPlayhavenInterface.LaunchPlacement(CMRPlayhavenInterface.CMRPlacement.PostRaceResults);
    }
}
