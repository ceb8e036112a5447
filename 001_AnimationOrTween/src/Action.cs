using UnityEngine;

namespace InputSystemNamespace
{
	/// <summary>
	/// One slot of an InputProfile: one component of an Axis, with a dead zone, a response exponent
	/// and a scale, clamped to [m_min_value, m_max_value].
	/// </summary>
	public class Action : MonoBehaviour
	{
		public enum axis_component
		{
			X,
			Y,
			Z
		}

		public Axis m_axis;
		public axis_component m_component = axis_component.X;
		public float m_dead_zone = 0.0f;
		public float m_exponent = 1.0f;
		public float m_scale = 1.0f;
		public float m_min_value = -1.0f;
		public float m_max_value = 1.0f;

		public float getValue()
		{
			float raw = 0.0f;
			if(m_axis)
			{
				switch(m_component)
				{
				case axis_component.X:
					raw = m_axis.m_valueX;
					break;
				case axis_component.Y:
					raw = m_axis.m_valueY;
					break;
				case axis_component.Z:
					raw = m_axis.m_valueZ;
					break;
				}
			}

			// Past the dead zone the reading starts again from 0, so there is no jump at its edge.
			float magnitude = Mathf.Abs(raw);
			if(magnitude <= m_dead_zone)
			{
				magnitude = 0.0f;
			}
			else
			{
				magnitude = Mathf.Pow((magnitude - m_dead_zone) / (1.0f - m_dead_zone), m_exponent);
			}
			float shaped = (raw < 0.0f) ? -magnitude : magnitude;

			return Mathf.Clamp(shaped * m_scale, m_min_value, m_max_value);
		}
	}
}
