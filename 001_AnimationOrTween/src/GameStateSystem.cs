using UnityEngine;

/// <summary>
/// Runs one GameState at a time. SwitchState only records the next state; the next Update makes
/// the switch, so no state has its screens torn down under it. While the front end is up a switch
/// fades to black and back. m_fadeTimer is back at zero one frame before m_fadeIn is set, so
/// FeSystem samples the input once before any screen reads it.
/// </summary>
public static class GameStateSystem
{
	private const float c_fadeOutTime = 0.25f;
	private const float c_fadeInTime = 0.25f;

	private enum FadePhase
	{
		None,
		Out,
		In,
		Settle,
	}

	public static GameState m_currentState = null;

	private static GameState m_nextState = null;
	private static bool m_switchPending = false;
	private static FadePhase m_phase = FadePhase.None;
	private static float m_blackness = 0.0f;

	/// <summary>
	/// A later request before the switch replaces the earlier one. null (from Game.OnDestroy)
	/// leaves the current state at once.
	/// </summary>
	public static void SwitchState(GameState next)
	{
		if (next == null)
		{
			m_nextState = null;
			m_switchPending = false;
			LeaveCurrentState();

			m_phase = FadePhase.None;
			m_blackness = 0.0f;
			GameState.m_fadeTimer = 0.0f;
			GameState.m_fadeIn = true;
			return;
		}

		m_nextState = next;
		m_switchPending = true;
	}

	public static void Update(float deltaTime)
	{
		if (m_switchPending && m_phase != FadePhase.Out)
		{
			// No fade from no state, a race that faded itself out, or without a front end.
			if (m_currentState == null || GameState.m_disableFade || !FeHelpers.CanShowTransition())
			{
				ApplySwitch();
			}
			else
			{
				// A fade out that interrupts a fade in carries on from the blackness reached.
				m_phase = FadePhase.Out;
				GameState.m_fadeIn = false;
				GameState.m_fadeTimer = Mathf.Max(c_fadeOutTime * (1.0f - m_blackness), 0.0001f);
				SetBlackness(1.0f - GameState.m_fadeTimer / c_fadeOutTime);
			}
		}
		else
		{
			switch (m_phase)
			{
			case FadePhase.Out:
				GameState.m_fadeTimer -= deltaTime;

				if (GameState.m_fadeTimer <= 0.0f)
				{
					ApplySwitch();
				}
				else
				{
					SetBlackness(1.0f - GameState.m_fadeTimer / c_fadeOutTime);
				}
				break;

			case FadePhase.In:
				GameState.m_fadeTimer -= deltaTime;

				if (GameState.m_fadeTimer <= 0.0f)
				{
					GameState.m_fadeTimer = 0.0f;
					SetBlackness(0.0f);
					m_phase = FadePhase.Settle;
				}
				else
				{
					SetBlackness(GameState.m_fadeTimer / c_fadeInTime);
				}
				break;

			case FadePhase.Settle:
				GameState.m_fadeIn = true;
				m_phase = FadePhase.None;
				break;
			}
		}

		if (m_currentState != null)
		{
			m_currentState.Update(deltaTime);
		}
	}

	// A request made during OnLeave or OnEnter stays recorded for a later Update.
	private static void ApplySwitch()
	{
		GameState next = m_nextState;
		m_nextState = null;
		m_switchPending = false;
		GameState.m_disableFade = false;

		LeaveCurrentState();

		m_currentState = next;
		if (m_currentState != null)
		{
			m_currentState.OnEnter();
		}

		if (m_currentState != null && FeHelpers.CanShowTransition())
		{
			m_phase = FadePhase.In;
			GameState.m_fadeIn = false;
			GameState.m_fadeTimer = c_fadeInTime;
			SetBlackness(1.0f);
		}
		else
		{
			// Nothing to fade in; screens update from the next frame.
			m_phase = FadePhase.Settle;
			GameState.m_fadeTimer = 0.0f;
			SetBlackness(0.0f);
		}
	}

	private static void SetBlackness(float blackness)
	{
		m_blackness = blackness;
		FeHelpers.UpdateTransition(blackness);
	}

	private static void LeaveCurrentState()
	{
		GameState previous = m_currentState;

		// The state stays current during its OnLeave, for code that looks it up.
		if (previous != null)
		{
			previous.OnLeave();
			previous.DestroyInstances();
		}

		m_currentState = null;
	}
}
