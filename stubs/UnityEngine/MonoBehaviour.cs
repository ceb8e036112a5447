// Stand-in for the engine's MonoBehaviour (UnityEngine), written for this project's callers.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;
		internal int m_birthFrame;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return CoroutineRunner.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = EngineHost.FindMethod(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { value };
			IEnumerator routine = (IEnumerator)m.Invoke(this, args);
			return CoroutineRunner.Start(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			CoroutineRunner.Stop(this, methodName);
		}

		public void StopAllCoroutines()
		{
			CoroutineRunner.StopAll(this);
		}

	}
}
