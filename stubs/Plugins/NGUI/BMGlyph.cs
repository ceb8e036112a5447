// Stand-in for NGUI's BMGlyph (one character of a bitmap font), written for this project's callers.

public class BMGlyph
{
	// Horizontal distance to the next character, in font pixels.
	public int advance;

	// The blank font has no kerning.
	public int GetKerning(int previousChar)
	{
		return 0;
	}
}
