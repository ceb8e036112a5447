using UnityEngine;

/// <summary>
/// Shows the bound car's speed on the race OSD, in mph or km/h by the unit caption it is given.
/// </summary>
public class SpeedometerControl : MonoBehaviour
{
	public static string m_mph_string = "mph";
	public static string m_kph_string = "km/h";

	private const float c_mps_to_mph = 2.2369363f;
	private const float c_mps_to_kph = 3.6f;

	private CMR2Car m_car = null;
	private UILabel m_label = null;
	private string m_unit = string.Empty;
	private float m_factor = c_mps_to_mph;
	private int m_shown_speed = -1;

	public void SetBinding(GameObject car, string unit, OSD osd)
	{
		m_car = (car != null) ? car.GetComponent(typeof(CMR2Car)) as CMR2Car : null;
		m_unit = unit;
		m_factor = (unit == m_kph_string) ? c_mps_to_kph : c_mps_to_mph;

		// Bottom centre of the first panel, under the pause menu.
		int previousPanel = osd.GetCurrentPanelID();
		osd.SwitchPanel(0);
		m_label = osd.CreateLabel(new Vector3(50, 97, 2), UIWidget.Pivot.Bottom);
		osd.SwitchPanel(previousPanel);
		m_label.gameObject.name = "Speedometer";

		if(!m_car)
		{
			DebugLite.LogWarning("SpeedometerControl: the car has no CMR2Car, speed stays at 0.");
		}
		m_shown_speed = -1;
		ShowSpeed();
	}

	void Update()
	{
		ShowSpeed();
	}

	void OnDestroy()
	{
		if(m_label)
		{
			Object.Destroy(m_label.gameObject);
		}
	}

	private void ShowSpeed()
	{
		if(!m_label)
		{
			return;
		}
		float metresPerSecond = 0.0f;
		if(m_car && m_car.car != null)
		{
			metresPerSecond = Mathf.Abs(m_car.car.cmvSpeed);
		}
		int speed = Mathf.RoundToInt(metresPerSecond * m_factor);
		if(speed != m_shown_speed)
		{
			m_shown_speed = speed;
			m_label.text = speed.ToString() + " " + m_unit;
		}
	}
}
