/*
 * Reports the accelerometer reading, less a saved calibration, as the axis's three values.
 * SavingCalibration writes the calibration to PlayerPrefs. Update reads it back every frame, so a
 * new calibration applies from the next frame. When DebugLite is chatty, m_dText holds a readable
 * trace; otherwise it is empty.
 */
using UnityEngine;

/// <summary>
/// The accelerometer as an axis: Input.acceleration less the calibration saved in PlayerPrefs.
/// </summary>
public class TiltAxis : InputSystemNamespace.Axis
{
	public static string m_dText = string.Empty;

	private const string c_calibration_key_x = "TiltCalibrationX";
	private const string c_calibration_key_y = "TiltCalibrationY";
	private const string c_calibration_key_z = "TiltCalibrationZ";

	public static void SavingCalibration(Vector3 calibration)
	{
		PlayerPrefs.SetFloat(c_calibration_key_x, calibration.x);
		PlayerPrefs.SetFloat(c_calibration_key_y, calibration.y);
		PlayerPrefs.SetFloat(c_calibration_key_z, calibration.z);
		// Saving at once writes the keys to storage now, rather than waiting for the application
		// to exit.
		PlayerPrefs.Save();
		DebugLite.Log("TiltAxis: calibration saved " + calibration.ToString());
	}

	// Zero until a calibration has been saved.
	public static Vector3 GetCalibration()
	{
		// Missing keys read as 0, so an uncalibrated device reports the raw acceleration.
		return new Vector3(PlayerPrefs.GetFloat(c_calibration_key_x, 0.0f),
		                   PlayerPrefs.GetFloat(c_calibration_key_y, 0.0f),
		                   PlayerPrefs.GetFloat(c_calibration_key_z, 0.0f));
	}

	void Awake()
	{
		m_type = InputSystemNamespace.Axis.axis_type.TILT_AXIS;
	}

	void Update()
	{
		Vector3 acceleration = Input.acceleration;
		Vector3 calibration = GetCalibration();
		m_valueX = acceleration.x - calibration.x;
		m_valueY = acceleration.y - calibration.y;
		m_valueZ = acceleration.z - calibration.z;

		if(DebugLite.m_chatty)
		{
			m_dText = "Tilt\n" +
			          "acc: " + acceleration.ToString() + "\n" +
			          "cal: " + calibration.ToString() + "\n" +
			          "x: " + m_valueX.ToString("0.000") + "\n" +
			          "y: " + m_valueY.ToString("0.000") + "\n" +
			          "z: " + m_valueZ.ToString("0.000");
		}
		else
		{
			m_dText = string.Empty;
		}
	}

	void OnDestroy()
	{
		// Cleared so that no stale trace outlives the axis.
		m_dText = string.Empty;
	}
}
