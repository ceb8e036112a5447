// Stand-in for the engine's Gizmos (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	// Editor drawing: the colour is held, nothing is drawn.
	public sealed class Gizmos
	{
		static Color s_Color = Color.white;

		public static Color color
		{
			get { return s_Color; }
			set { s_Color = value; }
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}
	}
}
