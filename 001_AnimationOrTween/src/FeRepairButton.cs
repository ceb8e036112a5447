using UnityEngine;

/// <summary>
/// One row of the service area's repair tab: a button with the part name and a damage bar, and
/// beside it a repair button with its own event.
/// </summary>
public class FeRepairButton : FeButton
{
	private const int MS_PER_MINUTE = 60000;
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

	public void SetDamage(float damage)
	{
		m_damage = Mathf.Clamp01(damage);
		Layout();
	}

	public bool IsFullyRepaired()
	{
		return m_damage <= 0.001f;
	}

	// Milliseconds.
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
		base.SetVisible(visible);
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
		m_repairButton.Delete();
		m_barDamage.Delete();
		m_barBackground.Delete();
		base.Delete();
	}

	// The parts go against this button, with its anchor and origin, above it and shown with it.
	private void Layout()
	{
		// The base constructor lays out before the parts exist; the repair button is made last.
		if (m_repairButton == null)
		{
			return;
		}

		Vector2 position = GetPosition();
		float width = GetWidth();
		float height = GetHeight();
		int priority = GetPriority() + 1;
		float barX = position.x + width * BAR_START;
		float barY = position.y + height * (1.0f - BAR_HEIGHT) * 0.5f;
		float barLength = width * BAR_LENGTH;
		float barHeight = height * BAR_HEIGHT;

		Place(m_repairButton, position.x + width + REPAIR_BUTTON_GAP, position.y, REPAIR_BUTTON_WIDTH, height, priority, IsVisible());
		Place(m_barBackground, barX, barY, barLength, barHeight, priority, IsVisible());
		Place(m_barDamage, barX, barY, barLength * m_damage, barHeight, priority + 1, IsVisible() && m_damage > 0.0f);
	}

	private void Place(FeElement part, float x, float y, float width, float height, int priority, bool visible)
	{
		part.SetAnchor(GetAnchor());
		part.SetOrigin(m_origin.x, m_origin.y);
		part.SetSize(width, height);
		part.SetPosition(x, y);
		part.SetPriority(priority);
		part.SetVisible(visible);
	}
}
