// Stand-in for the engine's Screen and ScreenOrientation (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4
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

		// The device is held landscape-left.
		public static ScreenOrientation orientation
		{
			get { return ScreenOrientation.LandscapeLeft; }
		}
	}
}
