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
		internal enum Wait { NextFrame, Seconds, EndOfFrame, Www, Routine }

		internal MonoBehaviour m_owner;
		internal string m_methodName;
		internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done;
		internal Wait m_wait;
		internal int m_waitFrame;
		internal float m_waitUntil;
		internal WWW m_waitWww;
		internal Coroutine m_waitRoutine;
	}

	// Runs the coroutines of all behaviours; the frame loop calls the Resume* steps.
	internal static class CoroutineRunner
	{
		private static List<Coroutine> s_running = new List<Coroutine>();

		internal static void Reset()
		{
			s_running.Clear();
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				return null;
			}
			if (owner.m_gameObject == null || !owner.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.m_owner = owner;
			co.m_methodName = methodName;
			co.m_stack.Push(routine);
			s_running.Add(co);
			Step(co);
			return co;
		}

		internal static void Stop(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in s_running)
			{
				if (co.m_owner == (object)owner && co.m_methodName == methodName)
				{
					co.m_done = true;
				}
			}
			s_running.RemoveAll(c => c.m_done);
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
			while (!co.m_done)
			{
				if (co.m_stack.Count == 0)
				{
					co.m_done = true;
					break;
				}
				IEnumerator top = co.m_stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					EngineHost.ReportException(e);
					co.m_done = true;
					break;
				}
				if (!moved)
				{
					co.m_stack.Pop();
					continue;
				}
				object current = top.Current;
				co.m_waitFrame = EngineHost.s_frameIndex;
				if (current is IEnumerator)
				{
					co.m_stack.Push((IEnumerator)current);
					continue;
				}
				if (current is Coroutine)
				{
					Coroutine other = (Coroutine)current;
					if (other.m_done)
					{
						continue;
					}
					co.m_wait = Coroutine.Wait.Routine;
					co.m_waitRoutine = other;
					return;
				}
				if (current is WaitForSeconds)
				{
					co.m_wait = Coroutine.Wait.Seconds;
					co.m_waitUntil = Time.time + ((WaitForSeconds)current).m_seconds;
					return;
				}
				if (current is WaitForEndOfFrame)
				{
					co.m_wait = Coroutine.Wait.EndOfFrame;
					return;
				}
				if (current is WWW)
				{
					co.m_wait = Coroutine.Wait.Www;
					co.m_waitWww = (WWW)current;
					return;
				}
				co.m_wait = Coroutine.Wait.NextFrame;
				return;
			}
			if (co.m_done)
			{
				s_running.Remove(co);
			}
		}

		private static bool OwnerAlive(Coroutine co)
		{
			MonoBehaviour o = co.m_owner;
			return o && o.m_gameObject != null && o.m_gameObject.activeInHierarchy;
		}

		private static void Resume(Func<Coroutine, bool> ready)
		{
			Coroutine[] snapshot = s_running.ToArray();
			foreach (Coroutine co in snapshot)
			{
				if (co.m_done)
				{
					continue;
				}
				if (!OwnerAlive(co))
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

		// After Update: null, WaitForSeconds (game time), WWW and nested routines.
		internal static void ResumeAfterUpdate()
		{
			int frame = EngineHost.s_frameIndex;
			Resume(co =>
			{
				if (co.m_waitFrame >= frame)
				{
					return false;
				}
				switch (co.m_wait)
				{
				case Coroutine.Wait.NextFrame:
					return true;
				case Coroutine.Wait.Seconds:
					return Time.time >= co.m_waitUntil;
				case Coroutine.Wait.Www:
					return co.m_waitWww == null || co.m_waitWww.isDone;
				case Coroutine.Wait.Routine:
					return co.m_waitRoutine == null || co.m_waitRoutine.m_done;
				}
				return false;
			});
		}

		internal static void ResumeEndOfFrame()
		{
			Resume(co => co.m_wait == Coroutine.Wait.EndOfFrame);
		}
	}
}
