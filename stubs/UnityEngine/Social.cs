// Stand-in for the engine's Social API (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	// A plain sign-in stand-in: the leaderboard UI is only logged.
	public static class Social
	{
		public static void ShowLeaderboardUI()
		{
			Debug.Log("Social.ShowLeaderboardUI");
		}
	}
}
