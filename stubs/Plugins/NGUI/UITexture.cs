// Stand-in for NGUI's UITexture (a widget showing a whole texture, with this project's SetResourceTexture), written for this project's callers.
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField] private Texture m_texture = null;
	private Material m_material = null;

	public Texture mainTexture
	{
		get { return m_texture; }
		set { m_texture = value; }
	}

	public Material material
	{
		get { return m_material; }
		set { m_material = value; }
	}

	/// <summary>
	/// Shows the texture at a Resources path.
	/// </summary>
	public void SetResourceTexture(string path)
	{
		m_texture = Resources.Load(path, typeof(Texture2D)) as Texture;
		if (m_texture == null)
		{
			Debug.LogWarning("UITexture: no texture at " + path);
		}
	}

	/// <summary>
	/// The scale becomes the texture's size in pixels. A blank placeholder texture (no pixels,
	/// art is not part of this build) counts as the blank sprite size of an atlas.
	/// </summary>
	public override void MakePixelPerfect()
	{
		if (m_texture == null)
		{
			return;
		}
		int w = m_texture.width;
		int h = m_texture.height;
		if (w <= 0 || h <= 0)
		{
			w = UIAtlas.c_blankSpriteSize;
			h = UIAtlas.c_blankSpriteSize;
		}
		transform.localScale = new Vector3(w, h, 1.0f);
	}

	public override string HostContent
	{
		get { return m_texture != null ? m_texture.name : name; }
	}
}
