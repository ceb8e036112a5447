// Stand-in for the engine's RenderSettings (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	public enum FogMode
	{
		Linear = 1,
		ExponentialSquared = 3
	}

	// The scene's lighting and fog settings, held; nothing is drawn.
	public sealed class RenderSettings
	{
		public static bool fog { get; set; }
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static float fogStartDistance { get; set; } = 0f;
		public static float fogEndDistance { get; set; } = 300f;
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static Material skybox { get; set; }
	}
}
