// Stand-in for NGUI's UIAtlas (a texture holding many named sprites), written for this project's callers.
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
		// Rectangle in the atlas texture, in pixels.
		public Rect outer;
	}

	// Size of one atlas pixel on screen.
	public float pixelSize = 1.0f;

	public Sprite GetSprite(string spriteName)
	{
		Sprite sprite = new Sprite();
		sprite.outer = new Rect(0.0f, 0.0f, c_blankSpriteSize, c_blankSpriteSize);
		return sprite;
	}
}
