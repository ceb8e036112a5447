// Stand-in for the engine's PhysicMaterial (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	// Friction values are held; nothing simulates contacts.
	public class PhysicMaterial : Object
	{
		public float dynamicFriction { get; set; }
		public float staticFriction { get; set; }
		public float dynamicFriction2 { get; set; }
		public float staticFriction2 { get; set; }

		// The collider that made this copy with its material getter.
		internal Object HostOwner;

		internal PhysicMaterial HostCopy()
		{
			PhysicMaterial copy = new PhysicMaterial();
			copy.name = name;
			copy.dynamicFriction = dynamicFriction;
			copy.staticFriction = staticFriction;
			copy.dynamicFriction2 = dynamicFriction2;
			copy.staticFriction2 = staticFriction2;
			return copy;
		}
	}
}
