using UnityEngine;

public class UnityAxeAxis : InputSystemNamespace.Axis
{
	public string m_key_id = string.Empty;
	// Use this for initialization
	void Awake () 
	{
		m_type = InputSystemNamespace.Axis.axis_type.UNITY_AXE_AXIS;
	}
	
	// Update is called once per frame
	void FixedUpdate () 
	{
		// All three components carry the same Unity input axis value, sampled once per physics
		// step.
		this.m_valueX = this.m_valueY = this.m_valueZ = Input.GetAxis(m_key_id);
	}
}
