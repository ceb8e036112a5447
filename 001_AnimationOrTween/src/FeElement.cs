using UnityEngine;

/// <summary>
/// A widget on an FeScreen, placed and sized in the screen's virtual units. Positions are measured
/// inward from the anchor's point of the screen; the origin is the point of the element (from its
/// top-left corner) that sits at the position.
/// </summary>
public class FeElement : FeObject
{
	protected UIWidget m_sprite;
	protected Vector2 m_position;
	protected Vector2 m_origin;

	private FeScreen m_screen;
	private Vector2 m_size;
	private FeAnchor m_anchor = FeAnchor.TopLeft;
	private int m_priority = 0;
	private string m_bitmap = null;
	private bool m_visible = true;

	public FeElement(FeScreen screen)
	{
		m_screen = screen;
		m_sprite = screen.CreateSprite();
		screen.AddElement(this);

		ApplySize();
		ApplyPosition();
	}

	public FeElement(FeScreen screen, string texturePath)
	{
		m_screen = screen;
		m_sprite = screen.CreateTexture(texturePath);
		screen.AddElement(this);

		ApplySize();
		ApplyPosition();
	}

	public FeScreen GetScreen()
	{
		return m_screen;
	}

	public UIWidget GetSprite()
	{
		return m_sprite;
	}

	public virtual void Update(float deltaTime)
	{
	}

	public override void Delete()
	{
		if (IsDeleted())
		{
			return;
		}

		base.Delete();
		m_screen.RemoveElement(this);
		m_screen.DestroyWidget(m_sprite);
	}

	public void SetAnchor(FeAnchor anchor)
	{
		m_anchor = anchor;
		ApplyPosition();
	}

	public FeAnchor GetAnchor()
	{
		return m_anchor;
	}

	public void SetPosition(float x, float y)
	{
		SetPosition(new Vector2(x, y));
	}

	public void SetPosition(Vector2 position)
	{
		m_position = position;
		ApplyPosition();
	}

	public Vector2 GetPosition()
	{
		return m_position;
	}

	public float GetX()
	{
		return m_position.x;
	}

	public float GetY()
	{
		return m_position.y;
	}

	public void SetX(float x)
	{
		m_position.x = x;
		ApplyPosition();
	}

	public void SetSize(float width, float height)
	{
		SetSize(new Vector2(width, height));
	}

	public void SetSize(Vector2 size)
	{
		m_size = size;
		ApplySize();
		ApplyPosition();
	}

	public Vector2 GetSize()
	{
		return m_size;
	}

	public float GetWidth()
	{
		return m_size.x;
	}

	public float GetHeight()
	{
		return m_size.y;
	}

	public void SetWidth(float width)
	{
		m_size.x = width;
		ApplySize();
		ApplyPosition();
	}

	public void SetHeight(float height)
	{
		m_size.y = height;
		ApplySize();
		ApplyPosition();
	}

	public void SetOrigin(float x, float y)
	{
		m_origin.x = x;
		m_origin.y = y;
		ApplyPosition();
	}

	public void SetOriginY(float y)
	{
		m_origin.y = y;
		ApplyPosition();
	}

	// The widget's depth: a higher priority is drawn over a lower one.
	public virtual void SetPriority(int priority)
	{
		m_priority = priority;

		if (m_sprite != null)
		{
			m_sprite.depth = priority;
		}
	}

	public int GetPriority()
	{
		return m_priority;
	}

	public void SetColor(Color color)
	{
		if (m_sprite != null)
		{
			m_sprite.color = color;
		}
	}

	public void SetColor(float r, float g, float b, float a)
	{
		SetColor(new Color(r, g, b, a));
	}

	public void SetA(float alpha)
	{
		if (m_sprite != null)
		{
			m_sprite.alpha = alpha;
		}
	}

	public virtual void SetBitmap(string spriteName)
	{
		m_bitmap = spriteName;

		UISprite sprite = m_sprite as UISprite;
		if (sprite != null && sprite.spriteName != spriteName)
		{
			sprite.spriteName = spriteName;
		}
	}

	public string GetBitmap()
	{
		return m_bitmap;
	}

	// The widget's enabled flag follows it, but can also be switched on its own (the swipe menu).
	public virtual void SetVisible(bool visible)
	{
		m_visible = visible;

		if (m_sprite != null)
		{
			m_sprite.enabled = visible;
		}
	}

	public bool IsVisible()
	{
		return m_visible;
	}

	// A point in the screen's virtual units, y down.
	public bool WithinBoundingRect(Vector2 point)
	{
		Vector2 topLeft = GetTopLeft();

		return point.x >= topLeft.x && point.x <= topLeft.x + m_size.x &&
			point.y >= topLeft.y && point.y <= topLeft.y + m_size.y;
	}

	// The element's top-left corner in the screen's virtual units, y down.
	protected Vector2 GetTopLeft()
	{
		float width = m_screen.GetWidth();
		float height = m_screen.GetHeight();
		Vector2 corner = Vector2.zero;

		switch (m_anchor)
		{
		case FeAnchor.TopCenter:
		case FeAnchor.Center:
		case FeAnchor.BottomCenter:
			corner.x = width * 0.5f + m_position.x;
			break;
		case FeAnchor.TopRight:
		case FeAnchor.RightMiddle:
		case FeAnchor.BottomRight:
			corner.x = width - m_position.x;
			break;
		default:
			corner.x = m_position.x;
			break;
		}

		switch (m_anchor)
		{
		case FeAnchor.LeftMiddle:
		case FeAnchor.Center:
		case FeAnchor.RightMiddle:
			corner.y = height * 0.5f + m_position.y;
			break;
		case FeAnchor.BottomLeft:
		case FeAnchor.BottomCenter:
		case FeAnchor.BottomRight:
			corner.y = height - m_position.y;
			break;
		default:
			corner.y = m_position.y;
			break;
		}

		corner -= m_origin;
		return corner;
	}

	// The widget's parent space is pixels from the screen's top-left corner, y up.
	public virtual void ApplyPosition()
	{
		if (m_sprite == null)
		{
			return;
		}

		Vector2 corner = GetTopLeft();
		Transform t = m_sprite.transform;
		Vector3 local = t.localPosition;
		local.x = corner.x * m_screen.GetScaleX();
		local.y = -corner.y * m_screen.GetScaleY();
		t.localPosition = local;
	}

	// An NGUI sprite is as big as its scale, in pixels.
	public virtual void ApplySize()
	{
		if (m_sprite == null)
		{
			return;
		}

		m_sprite.transform.localScale = new Vector3(m_size.x * m_screen.GetScaleX(), m_size.y * m_screen.GetScaleY(), 1.0f);
	}
}
