using UnityEngine;

/// <summary>
/// A plain box: an element showing the atlas's white pixel, so its colour is what shows, unless a
/// bitmap is given.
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
	/// Samples the bitmap at one column only, u texels in from its left edge, so it is stretched
	/// across the box (a shade that only changes from top to bottom).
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
		UISprite sprite = GetSprite() as UISprite;
		if (!m_fixU || sprite == null || sprite.atlas == null)
		{
			return;
		}

		UIAtlas.Sprite atlasSprite = sprite.atlas.GetSprite(sprite.spriteName);
		if (atlasSprite != null)
		{
			Rect outer = atlasSprite.outer;
			sprite.SetUVRect(new Rect(outer.x + m_u, outer.y, 1.0f, outer.height));
		}
	}
}
