// Stand-in for NGUI's UITexture (a widget showing a whole texture, with this project's SetResourceTexture), written for this project's callers.
using UnityEngine;

public class UITexture : UIWidget
{
	private Texture m_texture = null;

	/// <summary>
	/// Shows the texture at a Resources path.
	/// </summary>
	public void SetResourceTexture(string path)
	{
		m_texture = Resources.Load(path, typeof(Texture2D)) as Texture;
	}

	/// <summary>
	/// The scale becomes the texture's size in pixels. A blank placeholder texture (no pixels,
	/// art is not part of this build) counts as the blank sprite size of an atlas.
	/// </summary>
	public override void MakePixelPerfect()
	{
		int w = m_texture.width;
		int h = m_texture.height;
		if (w <= 0 || h <= 0)
		{
			w = UIAtlas.c_blankSpriteSize;
			h = UIAtlas.c_blankSpriteSize;
		}
		transform.localScale = new Vector3(w, h, 1.0f);
	}
}
