/*
 * Per-wheel settings; CMWheel reads this radius when drawing its suspension debug line.
 */
using UnityEngine;

public class CMWheelData : MonoBehaviour {
	public bool displayWheelForces;
	
	public float radius = 0.38f;
	public float width = 0.21f;
	
	public float mass = 20;
	
	public CMWheelData() {
		
	}
}
