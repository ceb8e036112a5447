// Stand-in for the engine's Texture (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	public class Texture : Object
	{
		protected int m_Width;
		protected int m_Height;

		// A blank texture (the resource loader's placeholder).
		public Texture()
		{
		}

		public int width
		{
			get { return m_Width; }
		}

		public int height
		{
			get { return m_Height; }
		}
	}
}
