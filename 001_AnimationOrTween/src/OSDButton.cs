/*
 * Wraps a sprite made by the given osd into a named, clickable object. The constructor adds a
 * BoxCollider and shifts its center by the sprite's pivot offset.
 */
using UnityEngine;

public class OSDButton
{
    public GameObject gameobject;
    UISprite m_Sprite;
    UILabel m_Label;
    
    public OSDButton(OSD osd, string name, string texture, Vector3 position, string text, UIWidget.Pivot pivot)
    {
        m_Sprite = osd.CreateSprite(texture, position, Vector2.zero, pivot);
        gameobject = m_Sprite.gameObject;
        gameobject.name = name;
        gameobject.AddComponent(typeof(BoxCollider));
        BoxCollider collider = (BoxCollider)gameobject.collider;
        // Shifts the box half a unit right and down from the pivot offset, so a pivot offset of
        // (-0.5, 0.5) gives a center of (0, 0).
        collider.center = new Vector3(m_Sprite.pivotOffset.x + 0.5f, m_Sprite.pivotOffset.y - 0.5f, 0.0f);
    }
    
    public UISprite GetSprite()
    {
        return m_Sprite;
    }
}
