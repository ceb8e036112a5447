// Stand-in for the engine's TextAsset (UnityEngine), written for this project's callers.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private byte[] m_bytes;

		internal TextAsset(string name, byte[] bytes)
		{
			m_name = name;
			m_bytes = bytes;
		}

		public string text
		{
			get
			{
				// A UTF-8 byte order mark is not part of the text.
				if (m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF)
				{
					return Encoding.UTF8.GetString(m_bytes, 3, m_bytes.Length - 3);
				}
				return Encoding.UTF8.GetString(m_bytes);
			}
		}

		public byte[] bytes
		{
			get { return m_bytes; }
		}

		public override string ToString()
		{
			return text;
		}
	}
}
