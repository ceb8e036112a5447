// Stand-in for the engine's coroutine types (YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame) (UnityEngine), written for this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal bool m_done;
		internal object m_wait;
		internal int m_waitFrame;
		internal float m_waitUntil;
	}

	// Runs the coroutines of all behaviours; the frame loop calls the Resume* steps.
	internal static class CoroutineRunner
	{
		private static List<Coroutine> s_running = new List<Coroutine>();

		internal static void Reset()
		{
			s_running.Clear();
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.m_owner = owner;
			co.m_routine = routine;
			s_running.Add(co);
			Step(co);
			return co;
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_running)
			{
				if (co.m_owner == (object)owner)
				{
					co.m_done = true;
				}
			}
			s_running.RemoveAll(c => c.m_done);
		}

		// Runs the routine until its next yield and records what it waits for.
		private static void Step(Coroutine co)
		{
			bool moved;
			try
			{
				moved = co.m_routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				moved = false;
			}
			if (!moved)
			{
				co.m_done = true;
				s_running.Remove(co);
				return;
			}
			co.m_wait = co.m_routine.Current;
			co.m_waitFrame = EngineHost.s_frameIndex;
			WaitForSeconds seconds = co.m_wait as WaitForSeconds;
			if (seconds != null)
			{
				co.m_waitUntil = Time.time + seconds.m_seconds;
			}
		}

		private static void Resume(Func<Coroutine, bool> ready)
		{
			foreach (Coroutine co in s_running.ToArray())
			{
				if (co.m_done)
				{
					continue;
				}
				MonoBehaviour owner = co.m_owner;
				if (!owner || !owner.m_gameObject.activeInHierarchy)
				{
					co.m_done = true;
					s_running.Remove(co);
					continue;
				}
				if (ready(co))
				{
					Step(co);
				}
			}
		}

		// After Update: WaitForSeconds (game time), WWW, anything else the next frame.
		internal static void ResumeAfterUpdate()
		{
			int frame = EngineHost.s_frameIndex;
			Resume(co =>
			{
				if (co.m_waitFrame >= frame || co.m_wait is WaitForEndOfFrame)
				{
					return false;
				}
				if (co.m_wait is WaitForSeconds)
				{
					return Time.time >= co.m_waitUntil;
				}
				if (co.m_wait is WWW)
				{
					return ((WWW)co.m_wait).isDone;
				}
				// A yielded Coroutine ends up here, so the outer routine resumes on the next frame
				// without waiting for the inner one to finish, unlike Unity, which holds it until
				// the inner coroutine ends.
				return true;
			});
		}

		internal static void ResumeEndOfFrame()
		{
			Resume(co => co.m_wait is WaitForEndOfFrame);
		}
	}
}
