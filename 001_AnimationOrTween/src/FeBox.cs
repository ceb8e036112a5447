using UnityEngine;

/// <summary>
/// An element showing the atlas's white pixel (so its colour shows) unless given a bitmap.
/// </summary>
public class FeBox : FeElement
{
	private const string c_plainBitmap = "white_pixel";

	private bool m_fixU = false;
	private float m_u = 0.0f;

	public FeBox(FeScreen screen) : base(screen)
	{
		SetBitmap(c_plainBitmap);
	}

	/// <summary>
	/// Stretches one column of the bitmap, u texels in from its left edge, across the box.
	/// </summary>
	public void FixU(float u)
	{
		m_fixU = true;
		m_u = u;
		ApplyFixU();
	}

	public override void SetBitmap(string spriteName)
	{
		base.SetBitmap(spriteName);
		ApplyFixU();
	}

	private void ApplyFixU()
	{
		if (!m_fixU)
		{
			return;
		}

		UISprite sprite = (UISprite)m_sprite;
		Rect outer = sprite.atlas.GetSprite(sprite.spriteName).outer;
		sprite.SetUVRect(new Rect(outer.x + m_u, outer.y, 1.0f, outer.height));
	}
}
