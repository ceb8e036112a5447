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

		public virtual int width
		{
			get { return m_Width; }
			set { m_Width = value; }
		}

		public virtual int height
		{
			get { return m_Height; }
			set { m_Height = value; }
		}
	}
}
