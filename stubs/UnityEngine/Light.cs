// Stand-in for the engine's Light (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	// Holds its settings; lights nothing.
	public sealed class Light : Behaviour
	{
		Color m_Color = Color.white;

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}
}
