// Stand-in for NGUI's UISprite (a widget showing one sprite of an atlas, with this project's UV rect members), written for this project's callers.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] private UIAtlas m_atlas = null;
	[SerializeField] private string m_spriteName = string.Empty;
	// The sprite's rectangle in the atlas, in atlas pixels; set from the atlas when the sprite
	// changes, or by SetUVRect.
	private Rect m_uvRect = new Rect(0.0f, 0.0f, 0.0f, 0.0f);

	public UIAtlas atlas
	{
		get { return m_atlas; }
		set
		{
			m_atlas = value;
			RefreshUVRect();
		}
	}

	public string spriteName
	{
		get { return m_spriteName; }
		set
		{
			m_spriteName = value ?? string.Empty;
			RefreshUVRect();
		}
	}

	/// <summary>
	/// The sprite's rectangle in the atlas, in atlas pixels.
	/// </summary>
	public Rect GetUVRect()
	{
		return m_uvRect;
	}

	public void SetUVRect(Rect rect)
	{
		m_uvRect = rect;
	}

	/// <summary>
	/// The scale becomes the sprite's size in the atlas times the atlas pixel size.
	/// </summary>
	public override void MakePixelPerfect()
	{
		float pixelSize = m_atlas != null ? m_atlas.pixelSize : 1.0f;
		Vector3 scale = transform.localScale;
		scale.x = Mathf.Round(m_uvRect.width * pixelSize);
		scale.y = Mathf.Round(m_uvRect.height * pixelSize);
		scale.z = 1.0f;
		transform.localScale = scale;
	}

	public override string HostContent
	{
		get { return m_spriteName; }
	}

	private void RefreshUVRect()
	{
		UIAtlas.Sprite sprite = (m_atlas != null && m_spriteName.Length > 0) ? m_atlas.GetSprite(m_spriteName) : null;
		m_uvRect = sprite != null ? sprite.outer : new Rect(0.0f, 0.0f, 0.0f, 0.0f);
	}
}
