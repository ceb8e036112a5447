// Stand-in for NGUI's BMGlyph (one character of a bitmap font), written for this project's callers.
using System.Collections.Generic;

public class BMGlyph
{
	public int index;
	// Horizontal distance to the next character, in font pixels.
	public int advance;

	// Kerning against the previous character, by that character's code.
	private Dictionary<int, int> m_kerning = new Dictionary<int, int>();

	public int GetKerning(int previousChar)
	{
		int amount;
		return m_kerning.TryGetValue(previousChar, out amount) ? amount : 0;
	}
}
