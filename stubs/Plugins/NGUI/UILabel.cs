// Stand-in for NGUI's UILabel (a widget printing text in a bitmap font), written for this project's callers.
using System.Text;
using UnityEngine;

/// <summary>
/// The label's relativeSize is its printed size in units of the font size, so its scale is the
/// font size in pixels (MakePixelPerfect) and its rectangle is the text's extent.
/// </summary>
public class UILabel : UIWidget
{
	[SerializeField] private UIFont m_font = null;
	[SerializeField] private string m_text = string.Empty;

	// Wrapping width in the parent's units (pixels); 0 means no wrapping.
	public int lineWidth = 0;
	// The project only sets this to true: text longer than lineWidth wraps at spaces.
	public bool multiLine = true;

	public UIFont font
	{
		get { return m_font; }
		set { m_font = value; }
	}

	public string text
	{
		get { return m_text; }
		set { m_text = value ?? string.Empty; }
	}

	/// <summary>
	/// The text as printed: wrapped at spaces to lineWidth.
	/// </summary>
	public string processedText
	{
		get
		{
			if (lineWidth <= 0)
			{
				return m_text;
			}
			float maxWidth = lineWidth / Mathf.Abs(transform.localScale.x) * m_font.size;
			string[] lines = m_text.Split('\n');
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < lines.Length; i++)
			{
				if (i > 0)
				{
					sb.Append('\n');
				}
				Wrap(lines[i], maxWidth, sb);
			}
			return sb.ToString();
		}
	}

	public override Vector2 relativeSize
	{
		get { return m_font.CalculatePrintedSize(processedText, true); }
	}

	/// <summary>
	/// The scale becomes the font size in pixels (times its atlas pixel size).
	/// </summary>
	public override void MakePixelPerfect()
	{
		float s = m_font.size * m_font.atlas.pixelSize;
		transform.localScale = new Vector3(s, s, 1.0f);
	}

	private void Wrap(string line, float maxWidth, StringBuilder sb)
	{
		string[] words = line.Split(' ');
		string current = words[0];
		for (int i = 1; i < words.Length; i++)
		{
			string candidate = current + " " + words[i];
			if (current.Length > 0 && m_font.MeasureLine(candidate) > maxWidth)
			{
				sb.Append(current);
				sb.Append('\n');
				current = words[i];
			}
			else
			{
				current = candidate;
			}
		}
		sb.Append(current);
	}
}
