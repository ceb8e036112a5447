// Stand-in for NGUI's UIFont (a bitmap font whose glyphs live in an atlas), written for this project's callers.
using System.Text;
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
	/// The atlas holding the glyphs. A font with none gets a blank one of its own, as a child.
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
		set { m_atlas = value; }
	}

	/// <summary>
	/// Width of the widest line and the number of lines, in units of the font size. With encoding,
	/// colour codes ([rrggbb], [-]) take no room.
	/// </summary>
	public Vector2 CalculatePrintedSize(string text, bool encoding)
	{
		if (string.IsNullOrEmpty(text))
		{
			return Vector2.zero;
		}
		if (encoding)
		{
			text = StripEncoding(text);
		}
		string[] lines = text.Split('\n');
		float widest = 0.0f;
		for (int i = 0; i < lines.Length; i++)
		{
			widest = Mathf.Max(widest, MeasureLine(lines[i]));
		}
		float s = size;
		return new Vector2(widest / s, lines.Length);
	}

	/// <summary>
	/// Width of one line of plain text, in font pixels.
	/// </summary>
	internal float MeasureLine(string line)
	{
		float width = 0.0f;
		int prev = 0;
		for (int i = 0; i < line.Length; i++)
		{
			int c = line[i];
			BMGlyph glyph = m_font.GetGlyph(c);
			if (glyph == null)
			{
				continue;
			}
			width += glyph.advance + horizontalSpacing;
			if (prev != 0)
			{
				width += glyph.GetKerning(prev);
			}
			prev = c;
		}
		return width;
	}

	/// <summary>
	/// The text without its colour codes: [rrggbb] (six hex digits) and [-].
	/// </summary>
	internal static string StripEncoding(string text)
	{
		if (text.IndexOf('[') < 0)
		{
			return text;
		}
		StringBuilder sb = new StringBuilder(text.Length);
		int i = 0;
		while (i < text.Length)
		{
			char c = text[i];
			if (c == '[')
			{
				if (i + 2 < text.Length && text[i + 1] == '-' && text[i + 2] == ']')
				{
					i += 3;
					continue;
				}
				if (i + 7 < text.Length && text[i + 7] == ']' && IsHex(text, i + 1, 6))
				{
					i += 8;
					continue;
				}
			}
			sb.Append(c);
			i++;
		}
		return sb.ToString();
	}

	private static bool IsHex(string text, int start, int count)
	{
		for (int i = start; i < start + count; i++)
		{
			if (!System.Uri.IsHexDigit(text[i]))
			{
				return false;
			}
		}
		return true;
	}
}
