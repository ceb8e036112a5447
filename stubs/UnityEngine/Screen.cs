// Stand-in for the engine's Screen and ScreenOrientation (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
		Landscape = 3
	}

	public static class Screen
	{
		public static int width
		{
			get { return EngineHost.ScreenWidth; }
		}

		public static int height
		{
			get { return EngineHost.ScreenHeight; }
		}

		public static ScreenOrientation orientation
		{
			get { return EngineHost.Orientation; }
			set { EngineHost.Orientation = value; }
		}
	}
}
