// Stand-in for the PlayHaven ad service's PlayHavenContentRequester (asks for the content of one placement), written for this project's callers.
using UnityEngine;

namespace PlayHaven
{
	public class PlayHavenContentRequester : MonoBehaviour
	{
		/// <summary>
		/// The placement (the ad slot's name on the service) this requester asks for.
		/// </summary>
		public string placement;

		/// <summary>
		/// Asks the live PlayHavenManager for the placement's content; nothing is shown.
		/// </summary>
		public void Request()
		{
			PlayHavenManager manager = PlayHavenManager.Instance;
			if (manager == null)
			{
				Debug.LogWarning("PlayHaven request for " + placement + " without a PlayHavenManager: not sent.");
				return;
			}
			manager.ContentRequest(placement);
		}
	}
}
