/*
 * Polls the shared touch state in Update and highlights the button while the touch is inside its
 * rectangle and no swipe is under way. On release it plays its sample and passes its event id to
 * its screen's SendEvent. The label is a separate FeStaticText on the same screen, kept one
 * priority higher. It is laid out again whenever the button moves or resizes. Normal and
 * highlighted bitmaps and colours are stored, and each change of state applies them together.
 */
using UnityEngine;

/// <summary>
/// An element that sends its event id to its screen's listeners when a tap is released on it,
/// highlighted while the touch is over it, with a text label over its rectangle.
/// </summary>
public class FeButton : FeElement
{
	/// <summary>
	/// This value is sent if SetEventId is never called.
	/// </summary>
	private uint m_eventId = uint.MaxValue;

	private string m_bitmapNormal = null;
	private string m_bitmapHighlighted = null;

	private Color m_colorNormal = Color.white;
	private Color m_colorHighlighted = Color.white;
	private Color m_textColorNormal = Color.white;
	private Color m_textColorHighlighted = Color.white;

	private string m_audioSample = "select";

	private bool m_highlighted = false;

	private FeStaticText m_text;

	private bool m_ownTextPosition = false;
	private Vector2 m_textPosition;
	private bool m_ownTextWidth = false;
	private float m_textWidth;

	public FeButton(FeScreen screen) : base(screen)
	{
		m_text = new FeStaticText(screen);
		m_text.SetColor(m_textColorNormal);
		LayoutText();
		UpdateTextVisibility();
	}

	public override void Update(float deltaTime)
	{
		// A hidden button never fires, and SetVisible(false) has already cleared its highlight.
		if (!IsVisible())
		{
			return;
		}

		// The touch position is converted by the screen, because the bounding rectangle is in the
		// screen's virtual units.
		Vector2 touch = GetScreen().AdjustFromScreenSize(new Vector2(FeSystem.GetTouchX(), FeSystem.GetTouchY()));
		bool over = WithinBoundingRect(touch) && !FeSystem.IsSwipping();

		// This runs every frame; the base SetBitmap only rewrites the sprite name when it differs,
		// but both colours are set each time.
		SetHighlighted(over);

		if (over && FeSystem.WasTouchReleased())
		{
			// An empty sample name makes the tap silent.
			if (m_audioSample.Length > 0)
			{
				AudioController.Play(m_audioSample);
			}
			GetScreen().SendEvent(m_eventId);
		}
	}

	public override void Delete()
	{
		m_text.Delete();
		base.Delete();
	}

	public void SetEventId(uint id)
	{
		m_eventId = id;
	}

	public void SetName(string name)
	{
		m_sprite.name = name;
		m_text.GetSprite().name = name + "Text";
	}

	public void SetButtonBitmaps(string normal, string highlighted)
	{
		m_bitmapNormal = normal;
		m_bitmapHighlighted = highlighted;
		SetBitmap(m_highlighted ? m_bitmapHighlighted : m_bitmapNormal);
	}

	public void SetButtonColorNormal(Color color)
	{
		m_colorNormal = color;
		// The colour is stored either way, and a colour for the other state waits for the next
		// SetHighlighted.
		if (!m_highlighted)
		{
			SetColor(m_colorNormal);
		}
	}

	public void SetButtonColorHighlighted(Color color)
	{
		m_colorHighlighted = color;
		if (m_highlighted)
		{
			SetColor(m_colorHighlighted);
		}
	}

	public void SetTextColorNormal(Color color)
	{
		m_textColorNormal = color;
		if (!m_highlighted)
		{
			m_text.SetColor(m_textColorNormal);
		}
	}

	public void SetTextColorHighlighted(Color color)
	{
		m_textColorHighlighted = color;
		if (m_highlighted)
		{
			m_text.SetColor(m_textColorHighlighted);
		}
	}

	public void SetAudioSample(string sample)
	{
		m_audioSample = sample;
	}

	public override void SetVisible(bool visible)
	{
		base.SetVisible(visible);

		if (!visible)
		{
			// A button shown again therefore starts in its normal look.
			SetHighlighted(false);
		}

		UpdateTextVisibility();
	}

	public override void SetPriority(int priority)
	{
		base.SetPriority(priority);
		// The label sits one priority above, so it draws over the button face.
		m_text.SetPriority(priority + 1);
	}

	public void SetText(string text)
	{
		m_text.SetText(text);
		// The label's wrap and placement depend on its text, so its size and position are applied
		// again.
		m_text.ApplySize();
		m_text.ApplyPosition();
		UpdateTextVisibility();
	}

	public void SetTextSize(float size)
	{
		m_text.SetTextSize(size);
	}

	public float GetTextWidth()
	{
		return m_text.GetTextWidth();
	}

	public float GetTextHeight()
	{
		return m_text.GetTextHeight();
	}

	public void SetTextAlignment(FeTextAlignment alignment)
	{
		m_text.SetTextAlignment(alignment);
	}

	public void SetTextOffset(float x, float y)
	{
		m_text.SetTextOffset(x, y);
	}

	public void SetTextOffsetX(float x)
	{
		m_text.SetTextOffsetX(x);
	}

	public void SetTextOffsetY(float y)
	{
		m_text.SetTextOffsetY(y);
	}

	// In the button's anchor space.
	public void SetTextPosition(Vector2 position)
	{
		m_ownTextPosition = true;
		m_textPosition = position;
		LayoutText();
	}

	public void SetTextPivot(UIWidget.Pivot pivot)
	{
		m_text.SetPivot(pivot);
	}

	public void SetTextWidth(float width)
	{
		m_ownTextWidth = true;
		m_textWidth = width;
		// The label still takes the button's height.
		LayoutText();
	}

	public void SetTextMultiLine(bool multiLine)
	{
		m_text.SetMultiLine(multiLine);
	}

	public override void ApplyPosition()
	{
		base.ApplyPosition();
		LayoutText();
	}

	public override void ApplySize()
	{
		base.ApplySize();
		LayoutText();
	}

	private void SetHighlighted(bool highlighted)
	{
		m_highlighted = highlighted;

		if (highlighted)
		{
			if (m_bitmapHighlighted != null)
			{
				SetBitmap(m_bitmapHighlighted);
			}
			SetColor(m_colorHighlighted);
			m_text.SetColor(m_textColorHighlighted);
		}
		else
		{
			if (m_bitmapNormal != null)
			{
				SetBitmap(m_bitmapNormal);
			}
			SetColor(m_colorNormal);
			m_text.SetColor(m_textColorNormal);
		}
	}

	private void UpdateTextVisibility()
	{
		// An empty label stays hidden even on a visible button.
		m_text.SetVisible(IsVisible() && !string.IsNullOrEmpty(m_text.GetText()));
	}

	private void LayoutText()
	{
		// Called from the base constructor before the text exists.
		if (m_text == null)
		{
			return;
		}

		// Because the label shares the anchor and origin, placing it at the button's own position
		// makes it cover the same rectangle.
		m_text.SetAnchor(GetAnchor());
		m_text.SetOrigin(m_origin.x, m_origin.y);
		m_text.SetSize(m_ownTextWidth ? m_textWidth : GetWidth(), GetHeight());
		m_text.SetPosition(m_ownTextPosition ? m_textPosition : m_position);
	}
}
