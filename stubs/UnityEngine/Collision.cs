// Stand-in for the engine's Collision (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	// Holds what it is given (by a test or the host); nothing generates collisions here.
	public class Collision
	{
		ContactPoint[] m_Contacts = new ContactPoint[0];

		public ContactPoint[] contacts
		{
			get { return m_Contacts; }
			set { m_Contacts = value ?? new ContactPoint[0]; }
		}

		public Vector3 impactForceSum { get; set; }
		public Collider collider { get; set; }
	}
}
