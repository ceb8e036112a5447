// Stand-in for the engine's GUIText (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	// Holds its text; draws nothing.
	public sealed class GUIText : Behaviour
	{
		string m_Text = string.Empty;

		public string text
		{
			get { return m_Text; }
			set { m_Text = value; }
		}
	}
}
