// Stand-in for the engine's AudioListener (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	public sealed class AudioListener : Behaviour
	{
	}
}
