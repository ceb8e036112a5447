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
			m_spriteName = value;
			RefreshUVRect();
		}
	}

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
		transform.localScale = new Vector3(Mathf.Round(m_uvRect.width * pixelSize), Mathf.Round(m_uvRect.height * pixelSize), 1.0f);
	}

	private void RefreshUVRect()
	{
		bool shown = m_atlas != null && !string.IsNullOrEmpty(m_spriteName);
		m_uvRect = shown ? m_atlas.GetSprite(m_spriteName).outer : new Rect(0.0f, 0.0f, 0.0f, 0.0f);
	}
}
