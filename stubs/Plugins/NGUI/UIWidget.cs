// Stand-in for NGUI's UIWidget (base of the drawn UI elements, with this project's added placement members), written for this project's callers.
using UnityEngine;

/// <summary>
/// NGUI 2.x geometry: world units are screen pixels. The widget's rectangle in its own local space
/// is relativeSize wide and high, placed so that the transform's position sits at the pivot; the
/// transform's scale turns it into pixels (a sprite's relativeSize is 1x1, so its localScale is
/// its size).
/// </summary>
public class UIWidget : MonoBehaviour
{
	// Same order and numbers as FeAnchor / FeTextAlignment.
	public enum Pivot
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

	[SerializeField] private Color m_color = Color.white;
	[SerializeField] private int m_depth = 0;
	[SerializeField] private Pivot m_pivot = Pivot.Center;

	public Color color
	{
		get { return m_color; }
		set { m_color = value; }
	}

	public float alpha
	{
		get { return m_color.a; }
		set { m_color.a = value; }
	}

	public int depth
	{
		get { return m_depth; }
		set { m_depth = value; }
	}

	public Pivot pivot
	{
		get { return m_pivot; }
		set { m_pivot = value; }
	}

	public Transform cachedTransform
	{
		get { return transform; }
	}

	/// <summary>
	/// Size of the widget's rectangle in its local space, before the transform's scale.
	/// </summary>
	public virtual Vector2 relativeSize
	{
		get { return Vector2.one; }
	}

	/// <summary>
	/// Offset of the rectangle's top-left corner from the position, as a fraction of relativeSize:
	/// x from 0 (left pivots) to -1 (right pivots), y from 0 (top pivots) to 1 (bottom pivots).
	/// </summary>
	public Vector2 pivotOffset
	{
		get
		{
			float x = 0.0f;
			float y = 0.0f;
			switch (m_pivot)
			{
			case Pivot.Top:
			case Pivot.Center:
			case Pivot.Bottom:
				x = -0.5f;
				break;
			case Pivot.TopRight:
			case Pivot.Right:
			case Pivot.BottomRight:
				x = -1.0f;
				break;
			}
			switch (m_pivot)
			{
			case Pivot.Left:
			case Pivot.Center:
			case Pivot.Right:
				y = 0.5f;
				break;
			case Pivot.BottomLeft:
			case Pivot.Bottom:
			case Pivot.BottomRight:
				y = 1.0f;
				break;
			}
			return new Vector2(x, y);
		}
	}

	/// <summary>
	/// Sets the scale to the widget's natural size in pixels.
	/// </summary>
	public virtual void MakePixelPerfect()
	{
	}

	/// <summary>
	/// Size in the parent's units: relativeSize times the local scale.
	/// </summary>
	public Vector2 GetSize()
	{
		Vector2 rel = relativeSize;
		Vector3 scale = transform.localScale;
		return new Vector2(Mathf.Abs(rel.x * scale.x), Mathf.Abs(rel.y * scale.y));
	}

	/// <summary>
	/// Places the widget at x percent of the screen width from the left and y percent of the
	/// screen height down from the top, in its parent's space, whose origin is the screen's
	/// top-left corner (the OSD panels sit under a top-left anchor). z is the local z.
	/// </summary>
	public void SetPositionPercent(Vector3 percent)
	{
		transform.localPosition = new Vector3(Screen.width * percent.x / 100.0f, -Screen.height * percent.y / 100.0f, percent.z);
	}

	/// <summary>
	/// The inverse of SetPositionPercent for the current local position.
	/// </summary>
	public Vector3 GetPositionPercent()
	{
		Vector3 local = transform.localPosition;
		return new Vector3(local.x * 100.0f / Screen.width, -local.y * 100.0f / Screen.height, local.z);
	}

	/// <summary>
	/// Places the widget at the other object's position moved right by percent.x and down by
	/// percent.y percent of the other's size (its widget rectangle, else its scale). z is the local z.
	/// </summary>
	public void SetPositionRelative(Vector3 percent, GameObject other)
	{
		Transform otherTransform = other.transform;
		Vector3 lossy = otherTransform.lossyScale;
		Vector2 rel = Vector2.one;
		UIWidget otherWidget = other.GetComponent<UIWidget>();
		if (otherWidget != null)
		{
			rel = otherWidget.relativeSize;
		}

		Vector3 target = otherTransform.position;
		target.x += Mathf.Abs(rel.x * lossy.x) * percent.x / 100.0f;
		target.y -= Mathf.Abs(rel.y * lossy.y) * percent.y / 100.0f;
		target.z = transform.position.z;
		transform.position = target;

		Vector3 local = transform.localPosition;
		local.z = percent.z;
		transform.localPosition = local;
	}

	/// <summary>
	/// Sets the local position.
	/// </summary>
	public void SetPosition(Vector3 position)
	{
		transform.localPosition = position;
	}
}
