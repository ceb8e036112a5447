using UnityEngine;

namespace InputSystemNamespace
{
	/// <summary>
	/// Base of the input sources of a profile: a subclass writes its reading into m_valueX/Y/Z.
	/// </summary>
	public class Axis : MonoBehaviour
	{
		public enum axis_type
		{
			UNITY_AXE_AXIS,
			NGUI_AXIS,
			TILT_AXIS
		}

		public axis_type m_type = axis_type.UNITY_AXE_AXIS;

		public float m_valueX = 0.0f;
		public float m_valueY = 0.0f;
		public float m_valueZ = 0.0f;
	}
}
