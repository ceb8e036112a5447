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
	// With multiLine, text longer than lineWidth wraps at spaces; without, it is cut.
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
	/// The text as printed: wrapped (multiLine) or cut to lineWidth.
	/// </summary>
	public string processedText
	{
		get
		{
			if (m_font == null || lineWidth <= 0 || m_text.Length == 0)
			{
				return m_text;
			}
			float scaleX = Mathf.Abs(transform.localScale.x);
			if (scaleX <= 0.0f)
			{
				return m_text;
			}
			float maxWidth = lineWidth / scaleX * m_font.size;
			string[] lines = m_text.Split('\n');
			StringBuilder sb = new StringBuilder(m_text.Length + 16);
			for (int i = 0; i < lines.Length; i++)
			{
				if (i > 0)
				{
					sb.Append('\n');
				}
				if (multiLine)
				{
					Wrap(lines[i], maxWidth, sb);
				}
				else
				{
					sb.Append(Cut(lines[i], maxWidth));
				}
			}
			return sb.ToString();
		}
	}

	public override Vector2 relativeSize
	{
		get
		{
			if (m_font == null)
			{
				return Vector2.zero;
			}
			return m_font.CalculatePrintedSize(processedText, true);
		}
	}

	/// <summary>
	/// The scale becomes the font size in pixels (times its atlas pixel size).
	/// </summary>
	public override void MakePixelPerfect()
	{
		if (m_font == null)
		{
			return;
		}
		float s = m_font.size * m_font.atlas.pixelSize;
		transform.localScale = new Vector3(s, s, 1.0f);
	}

	public override string HostContent
	{
		get { return m_text; }
	}

	private float Measure(string part)
	{
		return m_font.MeasureLine(UIFont.StripEncoding(part));
	}

	private void Wrap(string line, float maxWidth, StringBuilder sb)
	{
		string[] words = line.Split(' ');
		string current = string.Empty;
		for (int i = 0; i < words.Length; i++)
		{
			string candidate = i == 0 ? words[i] : current + " " + words[i];
			if (i > 0 && current.Length > 0 && Measure(candidate) > maxWidth)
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

	private string Cut(string line, float maxWidth)
	{
		int end = line.Length;
		while (end > 0 && Measure(line.Substring(0, end)) > maxWidth)
		{
			end--;
		}
		return line.Substring(0, end);
	}
}
