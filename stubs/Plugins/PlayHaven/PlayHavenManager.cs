// Stand-in for the PlayHaven ad service's PlayHavenManager (the ad service's session component), written for this project's callers.
using UnityEngine;

/// <summary>
/// The ad service's session. CMRPlayhavenInterface requires it on its object; nothing here needs
/// setting up, as requests show nothing (see PlayHavenContentRequester).
/// </summary>
public class PlayHavenManager : MonoBehaviour
{
}
