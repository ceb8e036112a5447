/// <summary>
/// One row of a stage result in RaceManager.m_DriverInfo (sorted by TotalTime).
/// </summary>
public class DriverInfo
{
	public const int SPLIT_COUNT = 8;

	// RaceManager.PLAYER_NAME for the player.
	public string Name = string.Empty;
	// Rank and name as shown on the stage leaderboard, e.g. "01 Player".
	public string PositionName = string.Empty;
	public string CarName = string.Empty;
	// Gap to the winner, already formatted, e.g. "+00:03.27"; empty for the winner.
	public string DifferenceTime = string.Empty;
	public float TotalTime = 0.0f;
	// Seconds per stage section; they add up to TotalTime.
	public float[] SplitTimes = new float[SPLIT_COUNT];
}
