/*
 * Wraps a text label as a screen element: each constructor replaces the base sprite with a label
 * and seeds the text scale from the font's point size. Setters store size, alignment, offset or
 * line mode and then reapply scale or position, so the label always reflects the stored fields.
 * Alignment and offset are applied only for the duration of the base positioning call and are
 * never written back into the stored origin or position. The width and height queries multiply
 * font measurements by the text scale, and some also by a screen-shape factor that is 1 at 4:3 and
 * grows halfway with wider screens.
 */
using UnityEngine;

public class FeStaticText : FeElement {

	private string				m_text;
	private float				m_textSize;
	private Vector2				m_textOffset;
	private FeTextAlignment		m_alignment;
	private bool				m_multiline;
	
	/// <summary>
	/// Destroys the sprite the base constructor made and puts a label in its place, so every later
	/// call can cast the sprite to a label.
	/// </summary>
	public FeStaticText( FeScreen screen) : base( screen ) {
		screen.DestroyWidget(GetSprite());
		m_sprite = screen.CreateLabel();
		
		UILabel label = GetSprite() as UILabel;
		
		if(label != null)
		{
			m_textSize = label.font.bmFont.pointSize;
		}
		
		SetText( string.Empty );
		m_multiline = false;
		ApplyPosition();

	}

	public FeStaticText( FeScreen screen, string font) : base( screen ) {
		screen.DestroyWidget(GetSprite());
		m_sprite = screen.CreateLabel(font);
		
		UILabel label = GetSprite() as UILabel;
		
		if(label != null)
		{
			m_textSize = label.font.bmFont.pointSize;
		}
		
		SetText( string.Empty );
		m_multiline = false;
		ApplyPosition();

	}
	
	/// <summary>
	/// Builds the label under the given panel, always with the font named "Helvetica".
	/// </summary>
	public FeStaticText( FeScreen screen, UIPanel panelParent) : base( screen ) {
		screen.DestroyWidget(GetSprite());
		m_sprite = screen.CreateLabel(panelParent, "Helvetica");
		
		UILabel label = GetSprite() as UILabel;
		
		if(label != null)
		{
			m_textSize = label.font.bmFont.pointSize;
		}
		
		SetText( string.Empty );
		m_multiline = false;
		ApplyPosition();
	}
	
	public override void Delete()
	{
		base.Delete();
	}
	
	public float GetTextSize() {
		return m_textSize;
	}

	public float GetTextWidth() {
		UILabel label = GetSprite() as UILabel;

		if(label != null)
		{
			// Measures the text after the label's own processing, so line breaking and other label
			// formatting are included in the width.
			float textWidth			= label.font.CalculatePrintedSize(label.processedText, false).x;
			textWidth			   *= m_textSize;
			
			float screenWidth = GetScreen().GetWidth();
			float screenHeight = GetScreen().GetHeight();
			
			// Screen-shape factor: aspect divided by 4:3, then halfway back towards 1. At
			// 1920x1080, 1.778 / 1.333 = 1.333, giving (1.333 - 1) * 0.5 + 1 = 1.167.
			float gameWidth = screenWidth / screenHeight;
			
			gameWidth /= (1024/768f);
			gameWidth -= 1f;
			gameWidth *= 0.5f;
			gameWidth += 1f;
			
			textWidth *= gameWidth;
			
			return textWidth;
		}
		return 0;
	}

	public float GetGlyphWidth( char c, char prev ) {
		UILabel label = GetSprite() as UILabel;

		if(label != null)
		{
			BMGlyph glyph = label.font.bmFont.GetGlyph(c);
			float kerning = 0;
			// A prev of zero means there is no preceding character, so no kerning pair is looked
			// up.
			if( prev != 0 && glyph != null )
			{
				kerning = glyph.GetKerning(prev);
			}
			if( glyph != null )
			{
				// Advance plus kerning plus the font's extra spacing, rescaled from the font's
				// char size to a base of 32. A character with no glyph in the font returns 0.
				return (glyph.advance + kerning + label.font.horizontalSpacing ) / label.font.bmFont.charSize * 32f;
			}
		}
		return 0;
	}

	public float GetTextHeight() {
		UILabel label = GetSprite() as UILabel;

		if(label != null)
		{
			// Measures the raw stored text with the encoding flag set, and applies no screen-shape
			// factor, unlike the processed-text queries.
			float textHeight			= label.font.CalculatePrintedSize(m_text, true).y;
			textHeight			   *= m_textSize;
			
			return textHeight;
		}
		return 0;
	}
	
	public float GetProcessedTextHeight() {
		UILabel label = GetSprite() as UILabel;

		if(label != null)
		{
			float textHeight			= label.font.CalculatePrintedSize(label.processedText, false).y;
			textHeight			   *= m_textSize;
			
			float screenWidth = GetScreen().GetWidth();
			float screenHeight = GetScreen().GetHeight();
			
			float gameWidth = screenWidth / screenHeight;
			
			gameWidth /= (1024/768f);
			gameWidth -= 1f;
			gameWidth *= 0.5f;
			gameWidth += 1f;
			
			textHeight *= gameWidth;
			
			return textHeight;
			
		}
		return 0;
	}

	public void SetTextSize( float size ) {
		m_textSize = size;
		ApplySize();
		ApplyPosition();
	}

	public FeTextAlignment GetTextAlignment() {
		return m_alignment;
	}

	public void SetTextAlignment( FeTextAlignment alignment ) {
		m_alignment = alignment;
		ApplyPosition();
	}

	public Vector2 GetTextOffset() {
		return m_textOffset;
	}

	public float GetTextOffsetX() {
		return m_textOffset.x;
	}
	
	public float GetTextOffsetY() {
		return m_textOffset.y;
	}
	
	public void SetTextOffset( float x, float y ) {
		m_textOffset.x = x;
		m_textOffset.y = y;
		ApplyPosition();
	}
	
	public void SetTextOffset( Vector2 offset ) {
		m_textOffset = offset;
		ApplyPosition();
	}
	
	public void SetTextOffsetX( float x ) {
		m_textOffset.x = x;
		ApplyPosition();
	}
	
	public void SetTextOffsetY( float y ) {
		m_textOffset.y = y;
		ApplyPosition();
	}

	public string GetText() {
		return m_text;
	}
	
	/// <summary>
	/// The text is stored even when the sprite is not a label, so GetText still returns it.
	/// </summary>
	public void SetText( string text ) {
		m_text = text;
		
		UILabel label = GetSprite() as UILabel;

		if(label != null)
		{
			label.text = m_text;
		}
	}
	
	/// <summary>
	/// Looks the string up by id in the string table; capitalise upper-cases the result before it
	/// is shown.
	/// </summary>
	public void SetText( int textId, bool capitalise = false ) {
		if (capitalise)
		{
			SetText(StringTable.Get(textId).ToUpper());
		}
		else
		{
			SetText(StringTable.Get(textId));
		}
	}
	
	public void SetText( StringTable.eStr textId, bool capitalise = false ) {
		SetText((int)textId, capitalise);
	}
	
	public  void SetMultiLine( bool multiline ) {
		UILabel label = GetSprite() as UILabel;
		
		if(label != null)
		{
			// The flag is stored only when the sprite is a label; otherwise the call changes
			// nothing.
			m_multiline = multiline;
			ApplySize();
		}

	}

	/// <summary>
	/// Moves the origin by the space left over between the element's size and the scaled text size:
	/// the whole gap for right or bottom alignment, half of it for centre or middle, and none for
	/// top-left. If the sprite is not a label, the text size counts as 0, so the whole element size
	/// is used.
	/// </summary>
	Vector2 AdjustForTextAlignment(Vector2 v) {
		
		float width = 0;
		float height = 0;
		
		UILabel label = GetSprite() as UILabel;

		if(label != null)
		{
			width = GetSprite().relativeSize.x * m_textSize * (((float)label.font.size) / ((float)label.font.bmFont.pointSize));
			height = GetSprite().relativeSize.y * m_textSize * (((float)label.font.size) / ((float)label.font.bmFont.pointSize));
		}
	
		switch( m_alignment ) {
		case FeTextAlignment.TopLeft:
			break;
		case FeTextAlignment.TopCenter:
			v.x -= ( GetWidth() - width ) / 2f;
			break;
		case FeTextAlignment.TopRight:
			v.x -= ( GetWidth() - width );
			break;
		case FeTextAlignment.LeftMiddle:
			v.y -= ( GetHeight() - height ) / 2f;
			break;
		case FeTextAlignment.Center:
			v.x -= ( GetWidth() - width ) / 2f;
			v.y -= ( GetHeight() - height ) / 2f;
			break;
		case FeTextAlignment.RightMiddle:
			v.x -= ( GetWidth() - width );
			v.y -= ( GetHeight() - height ) / 2f;
			break;
		case FeTextAlignment.BottomLeft:
			v.y -= ( GetHeight() - height );
			break;
		case FeTextAlignment.BottomCenter:
			v.x -= ( GetWidth() - width ) / 2f;
			v.y -= ( GetHeight() - height );
			break;
		case FeTextAlignment.BottomRight:
			v.x -= ( GetWidth() - width );
			v.y -= ( GetHeight() - height );
			break;
		}
		return v;
	}


	public override void ApplyPosition()
	{
		// Saves the real origin and position, hands the aligned and offset values to the base
		// call, and then restores them. Without the restore, every later call would add the offset
		// and alignment shift again.
		Vector2 origin = m_origin;
		Vector2 position = m_position;
		
		m_origin = AdjustForTextAlignment(m_origin);
		m_position += m_textOffset;
		
		base.ApplyPosition();

		m_origin = origin;
		m_position = position;
		
	}

	public void ForceHorizontalAlignment(UIWidget.Pivot pivot)
	{
		UILabel label = GetSprite() as UILabel;
		
		Vector3 localPosition = label.gameObject.transform.localPosition;
		
		label.pivot = pivot;
		
		// Puts the label at half the screen width in local coordinates, overriding whatever x
		// ApplyPosition set.
		localPosition.x = Screen.width/2;
		label.gameObject.transform.localPosition = localPosition;

	}

	public override void ApplySize()
	{
		UILabel label = GetSprite() as UILabel;
		
		if(label != null)
		{
			Vector3 size;
			// Scale is the text size times the font's size to point-size ratio, times the atlas
			// pixel size, and is used for both axes.
			size.x = m_textSize * (((float)label.font.size) / ((float)label.font.bmFont.pointSize)) * label.font.atlas.pixelSize;
			size.y = m_textSize * (((float)label.font.size) / ((float)label.font.bmFont.pointSize)) * label.font.atlas.pixelSize;
			size.z = 1.0f;
			GetSprite().transform.localScale = size;
			
			if(m_multiline)
			{
				float screenWidth = GetScreen().GetWidth();
				float screenHeight = GetScreen().GetHeight();
				
				float gameWidth = screenWidth / screenHeight;
				
				gameWidth /= (1024/768f);
				gameWidth -= 1f;
				gameWidth *= 0.5f;
				gameWidth += 1f;

				// The wrap width is the element's width in atlas pixels divided by the
				// screen-shape factor, then truncated to an int.
				label.lineWidth = (int)((GetWidth() * label.font.atlas.pixelSize) / gameWidth);
				label.multiLine = true;
			}
			else
			{
				label.multiLine = false;
			}
		}
	}
	
	public bool GetMultiLine() {
		return m_multiline;
	}
	
	public void SetPivot(UIWidget.Pivot pivot)
	{
		UILabel label = GetSprite() as UILabel;
		label.pivot = pivot;
	}
}
