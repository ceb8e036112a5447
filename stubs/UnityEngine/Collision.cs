// Stand-in for the engine's Collision (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	// What OnCollisionEnter/Stay read: one contact, and the impulse the receiver was given.
	public class Collision
	{
		ContactPoint[] m_Contacts;

		internal Collision(Collider other, Vector3 point, Vector3 normal, Vector3 impulse)
		{
			m_Contacts = new ContactPoint[] { new ContactPoint(point, normal, other) };
			impactForceSum = impulse;
			collider = other;
		}

		public ContactPoint[] contacts
		{
			get { return m_Contacts; }
		}

		public Vector3 impactForceSum { get; }
		public Collider collider { get; }
	}
}
