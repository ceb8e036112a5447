// Stand-in for NGUI's UIWidget (base of the drawn UI elements, with this project's added placement members), written for this project's callers.
using System.Collections.Generic;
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

	private static List<UIWidget> s_widgets = new List<UIWidget>();

	[SerializeField] private Color m_color = Color.white;
	[SerializeField] private int m_depth = 0;
	[SerializeField] private Pivot m_pivot = Pivot.Center;
	private UIPanel m_panel = null;

	// The last percentage given to SetPositionPercent and the local position it produced, so that
	// GetPositionPercent gives back exactly what was set while nothing else moved the widget.
	private bool m_hasPercent = false;
	private Vector3 m_percent;
	private Vector3 m_percentLocal;
	private int m_percentScreenWidth;
	private int m_percentScreenHeight;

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
	/// The panel this widget was added to, or else the first panel above it.
	/// </summary>
	public UIPanel panel
	{
		get
		{
			if (m_panel == null)
			{
				m_panel = NGUITools.FindInParents<UIPanel>(gameObject);
			}
			return m_panel;
		}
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
	/// The rectangle then spans x in [offset.x, offset.x + 1] and y in [offset.y - 1, offset.y].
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
	/// Sets the scale to the widget's natural size in pixels. The base widget has none.
	/// </summary>
	public virtual void MakePixelPerfect()
	{
	}

	/// <summary>
	/// Size in the parent's units: relativeSize times the local scale (flips give no negative size).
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
	/// top-left corner (the OSD panels sit under a top-left anchor, pixel units, y up). z is the
	/// local z.
	/// </summary>
	public void SetPositionPercent(Vector3 percent)
	{
		int w = Screen.width;
		int h = Screen.height;
		Vector3 local = new Vector3(w * percent.x / 100.0f, -h * percent.y / 100.0f, percent.z);
		transform.localPosition = local;

		m_hasPercent = true;
		m_percent = percent;
		m_percentLocal = transform.localPosition;
		m_percentScreenWidth = w;
		m_percentScreenHeight = h;
	}

	/// <summary>
	/// The inverse of SetPositionPercent for the current local position.
	/// </summary>
	public Vector3 GetPositionPercent()
	{
		Vector3 local = transform.localPosition;
		int w = Screen.width;
		int h = Screen.height;
		if (m_hasPercent && local == m_percentLocal && w == m_percentScreenWidth && h == m_percentScreenHeight)
		{
			return m_percent;
		}
		float x = w > 0 ? local.x * 100.0f / w : 0.0f;
		float y = h > 0 ? -local.y * 100.0f / h : 0.0f;
		return new Vector3(x, y, local.z);
	}

	/// <summary>
	/// Places the widget at the other object's position moved right by percent.x and down by
	/// percent.y percent of the other's size (its widget rectangle, else its scale). For example
	/// (50,100) under a top-left pivoted button is the middle of its bottom edge. z is the local z.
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
		float width = Mathf.Abs(rel.x * lossy.x);
		float height = Mathf.Abs(rel.y * lossy.y);

		Vector3 target = otherTransform.position;
		target.x += width * percent.x / 100.0f;
		target.y -= height * percent.y / 100.0f;
		target.z = transform.position.z;
		transform.position = target;

		Vector3 local = transform.localPosition;
		local.z = percent.z;
		transform.localPosition = local;
	}

	/// <summary>
	/// Sets the local position (parent's units, pixels on the OSD).
	/// </summary>
	public void SetPosition(Vector3 position)
	{
		transform.localPosition = position;
	}

	// ---- Read by the host (screen dump) and by UICamera ----

	/// <summary>
	/// Every widget that has woken and is not destroyed.
	/// </summary>
	public static List<UIWidget> HostWidgets
	{
		get
		{
			s_widgets.RemoveAll(w => w == null);
			return s_widgets;
		}
	}

	/// <summary>
	/// Drawn: enabled, active in the hierarchy and not fully transparent.
	/// </summary>
	public bool HostIsVisible()
	{
		return enabled && gameObject.activeInHierarchy && m_color.a > 0.0f;
	}

	/// <summary>
	/// The widget's rectangle in world units (screen pixels, origin bottom-left), before clipping.
	/// </summary>
	public Rect HostScreenRect()
	{
		Vector2 rel = relativeSize;
		Vector2 offset = pivotOffset;
		Vector3 a = transform.TransformPoint(new Vector3(offset.x * rel.x, (offset.y - 1.0f) * rel.y, 0.0f));
		Vector3 b = transform.TransformPoint(new Vector3((offset.x + 1.0f) * rel.x, offset.y * rel.y, 0.0f));
		float xMin = Mathf.Min(a.x, b.x);
		float yMin = Mathf.Min(a.y, b.y);
		return new Rect(xMin, yMin, Mathf.Max(a.x, b.x) - xMin, Mathf.Max(a.y, b.y) - yMin);
	}

	/// <summary>
	/// What the widget shows: a label's text, a sprite's name, a texture's name.
	/// </summary>
	public virtual string HostContent
	{
		get { return name; }
	}

	// ---- Messages ----

	protected virtual void Awake()
	{
		if (!s_widgets.Contains(this))
		{
			s_widgets.Add(this);
		}
	}

	protected virtual void OnEnable()
	{
		// A widget joins the panel above it; one added elsewhere explicitly stays there.
		UIPanel p = panel;
		if (p != null)
		{
			p.AddWidget(this);
		}
	}

	protected virtual void OnDestroy()
	{
		if (m_panel != null)
		{
			m_panel.RemoveWidget(this);
		}
		m_panel = null;
		s_widgets.Remove(this);
	}

	// Called by UIPanel.AddWidget / RemoveWidget.
	internal UIPanel HostPanelField
	{
		get { return m_panel; }
		set { m_panel = value; }
	}
}
