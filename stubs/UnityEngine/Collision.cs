// Stand-in for the engine's Collision (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	// What OnCollisionEnter/Stay read; there is no contact solver, so nothing sends collisions here.
	public class Collision
	{
		ContactPoint[] m_Contacts = new ContactPoint[0];

		public ContactPoint[] contacts
		{
			get { return m_Contacts; }
		}

		public Vector3 impactForceSum { get; }
		public Collider collider { get; }
	}
}
