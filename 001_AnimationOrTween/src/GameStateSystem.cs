using UnityEngine;

/// <summary>
/// Runs one GameState at a time. SwitchState only records the next state: the switch is made by
/// the next Update, so a state's OnFeEvent or Update never has its screens torn down under it,
/// and the new state's screens never see the input that asked for the switch.
///
/// While the front end is up a switch fades: the transition box goes from clear to black over
/// c_fadeOutTime while the old state is still shown, then the old state is left, the new one
/// entered, and the box goes back to clear over c_fadeInTime. During a fade m_fadeIn is false, so
/// FeSystem neither updates screens nor (m_fadeTimer not zero) samples input. At the end of the
/// fade in m_fadeTimer is set back to exactly zero one frame before m_fadeIn is set, so FeSystem
/// samples the input once before any screen reads it.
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
	private static float m_lastRealTime = 0.0f;

	/// <summary>
	/// Asks for next to become the current state. A later request before the switch replaces the
	/// earlier one without restarting a fade that is running. null from Game.OnDestroy leaves the
	/// current state at once.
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
		// Fades run while the game is paused too (a time scale of 0 gives no frame time).
		float now = Time.realtimeSinceStartup;
		float fadeStep = deltaTime > 0.0f ? deltaTime : Mathf.Clamp(now - m_lastRealTime, 0.0f, 0.1f);
		m_lastRealTime = now;

		if (m_switchPending && m_phase != FadePhase.Out)
		{
			// A state with nothing shown, a race that has already faded itself out, or a game
			// without a front end up switches at once.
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
				GameState.m_fadeTimer -= fadeStep;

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
				GameState.m_fadeTimer -= fadeStep;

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

	/// <summary>
	/// Leaves the current state, enters the recorded one and starts its fade in. A request made
	/// during OnLeave or OnEnter stays recorded for a later Update.
	/// </summary>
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
			// Nothing to fade in; input is sampled again this frame and screens update from the
			// next one.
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
