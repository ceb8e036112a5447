/// <summary>
/// One row of the rally and championship standings in RaceManager.m_ChDriverInfo.
/// </summary>
public class ChDriverInfo
{
	// Driver name without rank; RaceManager.PLAYER_NAME for the player.
	public string PositionName = string.Empty;
	public string CarName = string.Empty;
	// Sum of the stage times of the current rally, in seconds.
	public float RallyTime = 0.0f;
	// RallyTime minus the rally leader's RallyTime.
	public float RallyDifferenceTime = 0.0f;
	public int ChScore = 0;
	// Points gained in the last rally.
	public int ChDifferenceScore = 0;
}
