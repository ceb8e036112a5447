// Stand-in for NGUI's UIAtlas (a texture holding many named sprites), written for this project's callers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Art is not part of this build, so an atlas is blank: it answers every sprite name with a
/// sprite of the same fixed size.
/// </summary>
public class UIAtlas : MonoBehaviour
{
	public const int c_blankSpriteSize = 64;

	public class Sprite
	{
		public string name;
		// Rectangle in the atlas texture, in pixels.
		public Rect outer;
	}

	// Size of one atlas pixel on screen.
	public float pixelSize = 1.0f;

	private Dictionary<string, Sprite> m_sprites = new Dictionary<string, Sprite>();

	public Sprite GetSprite(string spriteName)
	{
		if (string.IsNullOrEmpty(spriteName))
		{
			return null;
		}
		Sprite sprite;
		if (!m_sprites.TryGetValue(spriteName, out sprite))
		{
			sprite = new Sprite();
			sprite.name = spriteName;
			sprite.outer = new Rect(0.0f, 0.0f, c_blankSpriteSize, c_blankSpriteSize);
			m_sprites.Add(spriteName, sprite);
		}
		return sprite;
	}
}
