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

	public void SetBinding(GameObject car, string unit, OSD osd)
	{
		m_car = car.GetComponent(typeof(CMR2Car)) as CMR2Car;
		m_unit = unit;
		m_factor = (unit == m_kph_string) ? c_mps_to_kph : c_mps_to_mph;

		// Bottom centre of the first panel, under the pause menu.
		int previousPanel = osd.GetCurrentPanelID();
		osd.SwitchPanel(0);
		m_label = osd.CreateLabel(new Vector3(50, 97, 2), UIWidget.Pivot.Bottom);
		osd.SwitchPanel(previousPanel);
		m_label.gameObject.name = "Speedometer";

		ShowSpeed();
	}

	void Update()
	{
		ShowSpeed();
	}

	private void ShowSpeed()
	{
		m_label.text = Mathf.RoundToInt(Mathf.Abs(m_car.car.cmvSpeed) * m_factor).ToString() + " " + m_unit;
	}
}
