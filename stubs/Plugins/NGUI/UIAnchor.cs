// Stand-in for NGUI's UIAnchor (keeps its object on a side or corner of the screen), written for this project's callers.
using UnityEngine;

/// <summary>
/// On enable and each frame moves its transform to the chosen point of the screen, in world units (screen
/// pixels, origin bottom-left): TopLeft is (0, height), Center (width/2, height/2) and so on. Its
/// z stays as it is.
/// </summary>
public class UIAnchor : MonoBehaviour
{
	// Same order and numbers as FeAnchor and UIWidget.Pivot.
	public enum Side
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public Side side = Side.Center;

	protected virtual void OnEnable()
	{
		Place();
	}

	protected virtual void Update()
	{
		Place();
	}

	private void Place()
	{
		float w = Screen.width;
		float h = Screen.height;
		float x = w * 0.5f;
		float y = h * 0.5f;
		switch (side)
		{
		case Side.TopLeft:
		case Side.Left:
		case Side.BottomLeft:
			x = 0.0f;
			break;
		case Side.TopRight:
		case Side.Right:
		case Side.BottomRight:
			x = w;
			break;
		}
		switch (side)
		{
		case Side.TopLeft:
		case Side.Top:
		case Side.TopRight:
			y = h;
			break;
		case Side.BottomLeft:
		case Side.Bottom:
		case Side.BottomRight:
			y = 0.0f;
			break;
		}
		transform.position = new Vector3(x, y, transform.position.z);
	}
}
