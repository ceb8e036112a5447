// Stand-in for the engine's physics enums (ForceMode, CollisionDetectionMode, RigidbodyInterpolation), written for this project's callers.
namespace UnityEngine
{
	public enum ForceMode
	{
		Impulse = 1
	}

	public enum CollisionDetectionMode
	{
		Discrete = 0,
		ContinuousDynamic = 2
	}

	public enum RigidbodyInterpolation
	{
		None = 0,
		Interpolate = 1
	}
}
