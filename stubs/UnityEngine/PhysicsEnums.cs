// Stand-in for the engine's physics enums (ForceMode, CollisionDetectionMode, RigidbodyInterpolation), written for this project's callers.
namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Acceleration = 5,
		Impulse = 1,
		VelocityChange = 2
	}

	public enum CollisionDetectionMode
	{
		Discrete = 0,
		Continuous = 1,
		ContinuousDynamic = 2
	}

	public enum RigidbodyInterpolation
	{
		None = 0,
		Interpolate = 1,
		Extrapolate = 2
	}
}
