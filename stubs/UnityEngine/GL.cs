// Stand-in for the engine's GL (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	// Nothing is drawn; the colour of the last clear is kept as the screen's colour.
	public sealed class GL
	{
		static Color s_ClearColor = new Color(0f, 0f, 0f, 1f);

		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
		{
			if (clearColor)
			{
				s_ClearColor = backgroundColor;
			}
		}

		internal static Color HostClearColor
		{
			get { return s_ClearColor; }
		}
	}
}
