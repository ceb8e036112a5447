using UnityEngine;

/// <summary>
/// One row of the service area's repair tab: a button with the part name (pressing it shows the
/// part's description) holding a damage bar, and beside it a repair button that sends its own
/// event. Each repair costs the same service time.
/// </summary>
public class FeRepairButton : FeButton
{
	private const int MS_PER_MINUTE = 60000;
	// String id of the repair button's label.
	private const int REPAIR_LABEL_ID = 202;

	private const float REPAIR_BUTTON_WIDTH = 330.0f;
	private const float REPAIR_BUTTON_GAP = 20.0f;
	private const float NAME_OFFSET_X = 30.0f;
	private const float TEXT_SIZE = 50.0f;
	// The bar takes the right half of the row, a third of its height, centred vertically.
	private const float BAR_START = 0.45f;
	private const float BAR_LENGTH = 0.5f;
	private const float BAR_HEIGHT = 0.3f;

	private FeButton m_repairButton;
	private FeElement m_barBackground;
	private FeElement m_barDamage;

	private Color m_damagedColor;
	private Color m_fixedColor;
	private string m_description;
	private int m_repairCostMinutes;
	// 0 for an undamaged part, 1 for a wrecked one.
	private float m_damage = 0.0f;
	private bool m_visible = true;

	public FeRepairButton(FeScreen screen, uint eventId, Color damagedColor, Color fixedColor, string partName, string description, int repairCostMinutes, string repairName)
		: base(screen)
	{
		m_damagedColor = damagedColor;
		m_fixedColor = fixedColor;
		m_description = description;
		m_repairCostMinutes = repairCostMinutes;

		SetEventId(eventId);
		SetText(partName);
		SetTextSize(TEXT_SIZE);
		SetTextAlignment(FeTextAlignment.LeftMiddle);
		SetTextOffsetX(NAME_OFFSET_X);

		m_barBackground = new FeElement(screen);
		m_barBackground.SetBitmap("white_pixel");
		m_barBackground.SetColor(m_fixedColor);

		m_barDamage = new FeElement(screen);
		m_barDamage.SetBitmap("white_pixel");
		m_barDamage.SetColor(m_damagedColor);

		m_repairButton = new FeButton(screen);
		m_repairButton.SetName(repairName);
		m_repairButton.SetButtonBitmaps("white_pixel", "white_pixel");
		m_repairButton.SetText(StringTable.Get(REPAIR_LABEL_ID));
		m_repairButton.SetTextSize(TEXT_SIZE);
		m_repairButton.SetTextAlignment(FeTextAlignment.Center);
		setRepairColor(FeHelpers.g_button_inactive, FeHelpers.g_button_touched);
		setRepairTextColor(FeHelpers.g_text_black, FeHelpers.g_text_black);

		Layout();
	}

	public void SetRepairEventId(uint eventId)
	{
		m_repairButton.SetEventId(eventId);
	}

	/// <summary>
	/// Damage of the part from 0 to 1, shown as the damaged share of the bar.
	/// </summary>
	public void SetDamage(float damage)
	{
		m_damage = Mathf.Clamp01(damage);
		Layout();
	}

	public bool IsFullyRepaired()
	{
		return m_damage <= 0.001f;
	}

	/// <summary>
	/// Service time one repair takes, in milliseconds.
	/// </summary>
	public int GetRepairCost()
	{
		return m_repairCostMinutes * MS_PER_MINUTE;
	}

	public string GetDescription()
	{
		return m_description;
	}

	public void setRepairColor(Color normal, Color highlighted)
	{
		m_repairButton.SetButtonColorNormal(normal);
		m_repairButton.SetButtonColorHighlighted(highlighted);
	}

	public void setRepairTextColor(Color normal, Color highlighted)
	{
		m_repairButton.SetTextColorNormal(normal);
		m_repairButton.SetTextColorHighlighted(highlighted);
	}

	public override void SetVisible(bool visible)
	{
		m_visible = visible;
		base.SetVisible(visible);
		Layout();
	}

	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);
		Layout();
	}

	public override void SetPriority(int priority)
	{
		base.SetPriority(priority);
		Layout();
	}

	public override void ApplyPosition()
	{
		base.ApplyPosition();
		Layout();
	}

	public override void ApplySize()
	{
		base.ApplySize();
		Layout();
	}

	public override void Delete()
	{
		if (m_repairButton != null)
		{
			m_repairButton.Delete();
			m_repairButton = null;
		}
		if (m_barDamage != null)
		{
			m_barDamage.Delete();
			m_barDamage = null;
		}
		if (m_barBackground != null)
		{
			m_barBackground.Delete();
			m_barBackground = null;
		}
		base.Delete();
	}

	/// <summary>
	/// Places the parts against this button with the same anchor and origin, one priority above
	/// it, and shows them with it.
	/// </summary>
	private void Layout()
	{
		// The base constructor may show the button before the parts exist.
		if (m_repairButton == null || m_barBackground == null || m_barDamage == null)
		{
			return;
		}

		Vector2 position = GetPosition();
		float width = GetWidth();
		float height = GetHeight();
		int priority = GetPriority() + 1;

		m_repairButton.SetAnchor(GetAnchor());
		m_repairButton.SetOrigin(m_origin.x, m_origin.y);
		m_repairButton.SetSize(REPAIR_BUTTON_WIDTH, height);
		m_repairButton.SetPosition(position.x + width + REPAIR_BUTTON_GAP, position.y);
		m_repairButton.SetPriority(priority);
		m_repairButton.SetVisible(m_visible);

		float barX = position.x + width * BAR_START;
		float barY = position.y + height * (1.0f - BAR_HEIGHT) * 0.5f;
		float barLength = width * BAR_LENGTH;
		float barHeight = height * BAR_HEIGHT;

		m_barBackground.SetAnchor(GetAnchor());
		m_barBackground.SetOrigin(m_origin.x, m_origin.y);
		m_barBackground.SetSize(barLength, barHeight);
		m_barBackground.SetPosition(barX, barY);
		m_barBackground.SetPriority(priority);
		m_barBackground.SetVisible(m_visible);

		m_barDamage.SetAnchor(GetAnchor());
		m_barDamage.SetOrigin(m_origin.x, m_origin.y);
		m_barDamage.SetSize(barLength * m_damage, barHeight);
		m_barDamage.SetPosition(barX, barY);
		m_barDamage.SetPriority(priority + 1);
		m_barDamage.SetVisible(m_visible && m_damage > 0.0f);
	}
}
