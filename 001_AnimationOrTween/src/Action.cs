using UnityEngine;

namespace InputSystemNamespace
{
	/// <summary>
	/// One slot of an InputProfile's action map. It reads one component of an Axis and shapes it:
	/// dead zone, response exponent, then scale and offset, clamped to [m_min_value, m_max_value].
	/// With no axis the value is the offset alone.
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
		public float m_offset = 0.0f;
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
			else if(m_dead_zone > 0.0f && m_dead_zone < 1.0f)
			{
				magnitude = (magnitude - m_dead_zone) / (1.0f - m_dead_zone);
			}
			if(m_exponent != 1.0f && magnitude > 0.0f)
			{
				magnitude = Mathf.Pow(magnitude, m_exponent);
			}
			float shaped = (raw < 0.0f) ? -magnitude : magnitude;

			return Mathf.Clamp(m_offset + shaped * m_scale, m_min_value, m_max_value);
		}
	}
}
