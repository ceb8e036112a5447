/*
 * Turns an on-screen OSD sprite into an input axis whose value ramps up while a pointer holds it.
 * setWidget must run first, because without a sprite IsHeld always reports released and the value
 * stays 0. Each Update, IsHeld checks the mouse and every live touch against the sprite's screen
 * rectangle from GetScreenRect. SetValue then writes the result to the base axis's three values.
 * Pulsing only changes the sprite's alpha. Delete and OnDestroy remove the sprite.
 */
using UnityEngine;

/// <summary>
/// An on-screen pedal or steering button of the race OSD. Held, its value starts at m_start_value
/// and rises by m_progression per second up to m_max_value; released, it is 0.
/// </summary>
public class NGUIAxis : InputSystemNamespace.Axis
{
	public string m_sprite_name = "white_pixel";
	// x and y in percent of the OSD (y from the top), z the depth.
	public Vector3 m_position = Vector3.zero;
	// Pixels; zero keeps the sprite's own size.
	public Vector2 m_size = Vector2.zero;
	public UIWidget.Pivot m_pivot = UIWidget.Pivot.Center;
	public float m_alpha = 1.0f;
	public float m_start_value = 1.0f;
	public float m_progression = 0.0f;
	public float m_max_value = 1.0f;

	public UISprite m_widget = null;

	private const float c_pulse_period = 0.8f;
	private const float c_pulse_min_alpha = 0.3f;

	private bool m_pulsing = false;
	private float m_pulse_time = 0.0f;
	private float m_value = 0.0f;

	void Awake()
	{
		m_type = InputSystemNamespace.Axis.axis_type.NGUI_AXIS;
	}

	public void setWidget(OSD osd)
	{
		// Made on the first panel, under the pause menu and the fade.
		int previousPanel = osd.GetCurrentPanelID();
		osd.SwitchPanel(0);
		m_widget = osd.CreateSprite(m_sprite_name, m_position, m_size, m_pivot);
		// Restores whichever panel was current, so callers that create widgets afterwards still
		// land on their own panel.
		osd.SwitchPanel(previousPanel);

		m_widget.gameObject.name = gameObject.name;
		// The z coordinate is truncated to an int, so a z of 2.7 gives depth 2.
		m_widget.depth = (int)m_position.z;
		m_widget.alpha = m_alpha;
		// Restarting the phase at zero makes a pulse begin at full alpha, since cos(0) gives a
		// wave of 1.
		m_pulse_time = 0.0f;
	}

	public void Delete()
	{
		Object.Destroy(m_widget.gameObject);
		m_widget = null;
		// The value is zeroed as well as the sprite removed; with no widget, IsHeld keeps
		// returning false, so later Updates hold the value at 0.
		SetValue(0.0f);
	}

	public void SetPulsing(bool pulsing)
	{
		m_pulsing = pulsing;
		// A restarted pulse begins at its brightest. Turning pulsing off puts back the plain
		// alpha, because Update stops touching it.
		m_pulse_time = 0.0f;
		if(!pulsing && m_widget)
		{
			m_widget.alpha = m_alpha;
		}
	}

	void Update()
	{
		float dt = Time.deltaTime;
		if(IsHeld())
		{
			// A value of 0 marks the first held frame after a release, which jumps straight to
			// m_start_value. If m_start_value is 0 or less, it is applied again on every held
			// frame, so the value never ramps.
			if(m_value <= 0.0f)
			{
				m_value = m_start_value;
			}
			else
			{
				m_value += m_progression * dt;
			}
			// SetValue stores the clamped value back in m_value, so the ramp stops at the cap.
			// With start 1, progression 0.5 and max 1.5, holding for 0.4 s gives 1.2, and the
			// value reaches 1.5 after 1 s.
			SetValue(Mathf.Min(m_value, m_max_value));
		}
		else
		{
			SetValue(0.0f);
		}

		if(m_pulsing && m_widget)
		{
			m_pulse_time += dt;
			// The wave goes 1, 0, 1 over each 0.8 s period. At 0.4 s, cos(π) = -1, so the wave is
			// 0 and the alpha is 0.3 × m_alpha.
			float wave = 0.5f + 0.5f * Mathf.Cos(m_pulse_time * 2.0f * Mathf.PI / c_pulse_period);
			m_widget.alpha = m_alpha * Mathf.Lerp(c_pulse_min_alpha, 1.0f, wave);
		}
	}

	void OnDestroy()
	{
		if(m_widget)
		{
			Object.Destroy(m_widget.gameObject);
		}
	}

	private void SetValue(float value)
	{
		m_value = value;
		m_valueX = m_valueY = m_valueZ = value;
	}

	private bool IsHeld()
	{
		// A missing, disabled or inactive sprite counts as released.
		if(!m_widget || !m_widget.enabled || !m_widget.gameObject.activeInHierarchy)
		{
			return false;
		}
		Rect area = GetScreenRect();
		// The left mouse button or any one touch inside the rectangle is enough.
		if(Input.GetMouseButton(0))
		{
			Vector3 mouse = Input.mousePosition;
			if(area.Contains(new Vector2(mouse.x, mouse.y)))
			{
				return true;
			}
		}
		for(int i=0; i<Input.touchCount; ++i)
		{
			Touch touch = Input.GetTouch(i);
			// Touches that have ended or been cancelled in this frame no longer hold the button.
			if(touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled && area.Contains(touch.position))
			{
				return true;
			}
		}
		return false;
	}

	// The sprite's rectangle in screen pixels, through the OSD's camera.
	private Rect GetScreenRect()
	{
		Transform widgetTransform = m_widget.transform;
		// The world scale is taken as the sprite's extent, and its sign is dropped.
		Vector3 scale = widgetTransform.lossyScale;
		float width = Mathf.Abs(scale.x);
		float height = Mathf.Abs(scale.y);

		// fx and fy are the pivot's offset from the lower-left corner, as fractions of the size.
		// For example, a TopLeft pivot at (100,200) with size 40×20 gives corners (100,180) and
		// (140,200).
		float fx = 0.5f;
		float fy = 0.5f;
		switch(m_widget.pivot)
		{
		case UIWidget.Pivot.TopLeft:		fx = 0.0f; fy = 1.0f; break;
		case UIWidget.Pivot.Top:			fx = 0.5f; fy = 1.0f; break;
		case UIWidget.Pivot.TopRight:		fx = 1.0f; fy = 1.0f; break;
		case UIWidget.Pivot.Left:			fx = 0.0f; fy = 0.5f; break;
		case UIWidget.Pivot.Right:			fx = 1.0f; fy = 0.5f; break;
		case UIWidget.Pivot.BottomLeft:		fx = 0.0f; fy = 0.0f; break;
		case UIWidget.Pivot.Bottom:			fx = 0.5f; fy = 0.0f; break;
		case UIWidget.Pivot.BottomRight:	fx = 1.0f; fy = 0.0f; break;
		}

		Vector3 min = widgetTransform.position - new Vector3(width * fx, height * fy, 0.0f);
		Vector3 max = min + new Vector3(width, height, 0.0f);

		Camera osdCamera = null;
		// Searches the widget itself, then each parent in turn, and stops at the first Camera
		// found.
		for(Transform parent = widgetTransform; parent != null && osdCamera == null; parent = parent.parent)
		{
			osdCamera = parent.GetComponent<Camera>();
		}
		// With no camera found, the corners stay in world units.
		if(osdCamera)
		{
			min = osdCamera.WorldToScreenPoint(min);
			max = osdCamera.WorldToScreenPoint(max);
		}
		// Min and Abs keep the rectangle's size positive even if the projection swaps the corners.
		return new Rect(Mathf.Min(min.x, max.x), Mathf.Min(min.y, max.y), Mathf.Abs(max.x - min.x), Mathf.Abs(max.y - min.y));
	}
}
