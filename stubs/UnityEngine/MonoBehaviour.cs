// Stand-in for the engine's MonoBehaviour (UnityEngine), written for this project's callers.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;
		internal int m_birthFrame;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return CoroutineRunner.Start(this, routine);
		}

		// Stops the coroutines started by that method name; the project starts its coroutines from an
		// IEnumerator, which (as in the engine) this does not stop.
		public void StopCoroutine(string methodName)
		{
		}
	}
}
