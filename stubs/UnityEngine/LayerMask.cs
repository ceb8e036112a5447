// Stand-in for the engine's LayerMask (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	public struct LayerMask
	{
		// The engine's built-in layers, then the project's (as its Layers enum numbers them).
		static readonly string[] s_Names = new string[32]
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "",
			"Car", "Track", "Sheets", "Ornaments", "ResetLines", "Triggers", "", "",
			"", "", "", "", "", "", "", "",
			"", "", "", "", "", "", "", ""
		};

		int m_Mask;

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask = new LayerMask();
			mask.m_Mask = intVal;
			return mask;
		}

		// -1 for a name no layer has.
		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < s_Names.Length; i++)
			{
				if (s_Names[i] == layerName)
				{
					return i;
				}
			}
			return -1;
		}
	}
}
