// Stand-in for NGUI's UIFont (a bitmap font whose glyphs live in an atlas), written for this project's callers.
using UnityEngine;

/// <summary>
/// Art is not part of this build, so a font is blank with fixed metrics (see BMFont). Printed
/// sizes are measured in units of the font size: a line is 1 high, and a character is its advance
/// plus the horizontal spacing, over the size, wide.
/// </summary>
public class UIFont : MonoBehaviour
{
	public int horizontalSpacing = 0;

	private BMFont m_font = new BMFont();
	private UIAtlas m_atlas = null;

	public BMFont bmFont
	{
		get { return m_font; }
	}

	/// <summary>
	/// Line height in font pixels.
	/// </summary>
	public int size
	{
		get { return m_font.charSize; }
	}

	/// <summary>
	/// The atlas holding the glyphs: a blank one of the font's own, as a child.
	/// </summary>
	public UIAtlas atlas
	{
		get
		{
			if (m_atlas == null)
			{
				GameObject go = new GameObject(name + " Atlas");
				go.transform.parent = transform;
				m_atlas = go.AddComponent<UIAtlas>();
			}
			return m_atlas;
		}
	}

	/// <summary>
	/// Width of the widest line and the number of lines, in units of the font size. No text in
	/// this project has colour codes, so encoding changes nothing.
	/// </summary>
	public Vector2 CalculatePrintedSize(string text, bool encoding)
	{
		if (string.IsNullOrEmpty(text))
		{
			return Vector2.zero;
		}
		string[] lines = text.Split('\n');
		float widest = 0.0f;
		for (int i = 0; i < lines.Length; i++)
		{
			widest = Mathf.Max(widest, MeasureLine(lines[i]));
		}
		return new Vector2(widest / size, lines.Length);
	}

	/// <summary>
	/// Width of one line, in font pixels.
	/// </summary>
	internal float MeasureLine(string line)
	{
		float width = 0.0f;
		for (int i = 0; i < line.Length; i++)
		{
			BMGlyph glyph = m_font.GetGlyph(line[i]);
			if (glyph != null)
			{
				width += glyph.advance + horizontalSpacing;
			}
		}
		return width;
	}
}
