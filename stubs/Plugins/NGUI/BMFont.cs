// Stand-in for NGUI's BMFont (the glyph table of a bitmap font), written for this project's callers.
using System.Collections.Generic;

/// <summary>
/// Art is not part of this build, so the font is blank with fixed metrics: every printable
/// character is half the character size wide, with no kerning.
/// </summary>
public class BMFont
{
	public const int c_blankCharSize = 64;

	// Line height of the font, in font pixels.
	public int charSize = c_blankCharSize;
	// Point size the font was made at.
	public int pointSize = c_blankCharSize;

	private Dictionary<int, BMGlyph> m_glyphs = new Dictionary<int, BMGlyph>();

	/// <summary>
	/// The glyph of a character code, or null for control characters.
	/// </summary>
	public BMGlyph GetGlyph(int index)
	{
		if (index < 32)
		{
			return null;
		}
		BMGlyph glyph;
		if (!m_glyphs.TryGetValue(index, out glyph))
		{
			glyph = new BMGlyph();
			glyph.index = index;
			glyph.advance = charSize / 2;
			m_glyphs.Add(index, glyph);
		}
		return glyph;
	}
}
