/*
 * Draws a full-screen black box on its own screen at priority 500. Callers fade it in and out
 * through UpdateTransition.
 */
using UnityEngine;

public class FeTransitionBox : FeObject
{
	private FeScreen m_screen;
	
	private FeBox m_transitionBox;

	public FeTransitionBox()
	{
		m_screen = new FeScreen("Art/OSD/transitions/transitions");
		m_screen.SetSize(1920.0f, 1920 * Screen.height / Screen.width);

		m_transitionBox = new FeBox(m_screen);
		m_transitionBox.GetSprite().name = "TransitionsBox";
		// The box is 200 wider than the screen and moved 100 left, so it overhangs both edges by
		// 100.
		m_transitionBox.SetSize(m_screen.GetWidth() + 200.0f, m_screen.GetHeight());
		m_transitionBox.SetX(-100.0f);
		m_transitionBox.SetColor(0.0f, 0.0f, 0.0f, 1.0f);
		m_transitionBox.SetPriority(500);
	}

	public void UpdateTransition(float factor)
	{
		// factor goes to SetA, which sets the fourth channel that SetColor gave as 1.
		m_transitionBox.SetA(factor);
	}

	enum EventId
	{
		Purchase = 10000,
		Back = 10001
	}

	public override void Delete()
	{
		m_transitionBox.Delete();

		m_screen.Delete();
		
		base.Delete();
	}
}// end of FeTransitionBox class
