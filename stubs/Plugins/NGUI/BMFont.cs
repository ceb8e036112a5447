// Stand-in for NGUI's BMFont (the glyph table of a bitmap font), written for this project's callers.

/// <summary>
/// Art is not part of this build, so the font is blank with fixed metrics: every printable
/// character is half the character size wide.
/// </summary>
public class BMFont
{
	// Line height of the font, in font pixels.
	public int charSize = 64;
	// Point size the font was made at.
	public int pointSize = 64;

	/// <summary>
	/// The glyph of a character code, or null for control characters.
	/// </summary>
	public BMGlyph GetGlyph(int index)
	{
		if (index < 32)
		{
			return null;
		}
		BMGlyph glyph = new BMGlyph();
		glyph.advance = charSize / 2;
		return glyph;
	}
}
