// Stand-in for the PlayHaven ad service's PlayHavenContentRequester (asks for the content of one placement), written for this project's callers.
using UnityEngine;

namespace PlayHaven
{
	public class PlayHavenContentRequester : MonoBehaviour
	{
		// The placement (the ad slot's name on the service) this requester asks for.
		public string placement;

		/// <summary>
		/// Asks for the placement's content: the request is logged and nothing is shown.
		/// </summary>
		public void Request()
		{
			Debug.Log("PlayHaven request: " + placement);
		}
	}
}
