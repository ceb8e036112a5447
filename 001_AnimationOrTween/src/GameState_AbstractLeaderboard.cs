/*
 * Abstract leaderboard screen state that shows a fixed number of visible rows over a scrollable
 * list of LeaderboardItem entries and reacts to front-end button events. A subclass fills
 * m_list_items, then calls StartWithTabs (three rows) or StartWith4Lines (four rows plus the
 * player's index). Both run CommonStart, which builds every element, picks the first visible item
 * and paints the rows. Up and Down events move m_currentArrayPos within 0..Count − rows and
 * repaint through UpdateResultArray and UpdateArrowButtons. Proceed and Quit unregister the screen
 * and hand control to GameManager, and OnLeave deletes every element CommonStart created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class GameState_AbstractLeaderboard : GameState, IFeEventListener 
{

	/// <summary>
	/// Values are cast to uint as event ids in CommonStart and cast back in OnFeEvent, so this
	/// numbering is what links a click to its case.
	/// </summary>
	protected enum EventId
	{
		Up,
		Down,
		Proceed,
		Underline,
		GameCenter,
		Quit,
	}

	
	/// <summary>
	/// One entry as display strings. name, difference and score_time fill the three columns of a
	/// row's first line, and sub_name fills its second line.
	/// </summary>
	public struct LeaderboardItem
	{
		public string name;
		public string sub_name;	
		public string difference;	
		public string score_time;	
	}


	/// <summary>
	/// Widgets for one visible row: a highlight backdrop plus four texts, refilled from whichever
	/// items are scrolled into view.
	/// </summary>
	public struct ResultRow
	{
		public FeElement  	containers;
		public FeStaticText[] 	texts;
	}
	
	protected FeScreen 				m_screen 	=  null;
	protected FeBox				m_background =  null;
	protected FeElement 			m_tableBack =  null;
	protected FeBottomBar			m_bottomBar =  null;
	
	protected FeStaticText			m_trackName =  null;
	protected FeStaticText			m_stageName =  null;
	protected FeStaticText			m_PBName = null;
	
	protected FeButton				m_upButton =  null;
	protected FeButton				m_downButton =  null;
	
	protected FeElement 			m_separator =  null;
	
	/// <summary>
	/// Number of visible rows. Each start method sets it to 3 or 4 before CommonStart uses it for
	/// the row height and the loop bounds.
	/// </summary>
	protected int 					m_max_array_elem = 4;
	
	protected List<ResultRow>	 	m_results = new List<ResultRow>();
	protected List<LeaderboardItem> m_list_items = new List<LeaderboardItem>();

	protected bool m_game_center_connected = false;
	
	/// <summary>
	/// Index in m_list_items of the item shown in the top row.
	/// </summary>
	protected int m_currentArrayPos = 0;
	/// <summary>
	/// Index of the player's own item, highlighted when it is visible. Only StartWith4Lines sets
	/// it, so under StartWithTabs a fresh instance keeps 0.
	/// </summary>
	private int m_playerPos = 0;

	
	public GameState_AbstractLeaderboard()
	{
	}
	
	public override void OnEnter ()
	{	
	}

	protected void StartWithTabs()
	{
		m_max_array_elem = 3;
		CommonStart();
	}

	protected void StartWith4Lines( int playerPos )
	{
		m_playerPos = playerPos;
		m_max_array_elem = 4;
		CommonStart();
	}
	
	/// <summary>
	/// Precondition: m_list_items must already hold at least m_max_array_elem items, because the
	/// row loop and UpdateResultArray index it directly.
	/// </summary>
	protected void CommonStart ()
	{			
		m_screen = new FeScreen("Art/OSD/buttons/buttons" + UIResolutionHelper.GetDeviceSpecificAtlasAddition());
		// Width is fixed at 1920 and height follows the screen aspect with integer division. A
		// 2048x1536 screen gives 1920x1440, and a 1920x1080 screen gives 1920x1080.
		m_screen.SetSize(1920, 1920 * Screen.height / Screen.width);	
		m_screen.RegisterEventListener(this);
		
		// header bar height
		float offsetSize = (float)m_screen.GetHeight() / 1440.0f;

		// main background
		m_background = new FeBox(m_screen);
		m_background.SetSize(m_screen.GetWidth(), m_screen.GetHeight());
		m_background.SetColor(FeHelpers.g_fe_screen_background_colour);		
		m_background.SetPriority(0);
		

		// bottom bar
		m_bottomBar = new FeBottomBar();	
		
		// header bar and text
		m_trackName = new FeStaticText(m_screen);
		
		string text_header = GameManager.GetCurrentLongRallyTextString();
		m_trackName.SetText( text_header.ToUpper() );
		m_trackName.SetAnchor(FeAnchor.TopLeft);
		m_trackName.SetTextAlignment(FeTextAlignment.TopLeft);
		m_trackName.SetPosition(FeHelpers.g_pos_header_x, FeHelpers.g_pos_header_y);
		m_trackName.SetPriority(8);
			
		m_trackName.SetTextSize(FeHelpers.g_text_size_header);
		
		// header bar and text
		m_stageName = new FeStaticText(m_screen);
		m_stageName.SetText(StringTable.Get( 85 + GameManager.GetSubsetTrackId() ));
		m_stageName.SetTextAlignment(FeTextAlignment.TopLeft);
		m_stageName.SetAnchor(FeAnchor.TopLeft);
		m_stageName.SetTextSize(60.0f * offsetSize ); 
		// This nudge grows with the square of the scale. At height 1080 offsetSize is 0.75, so
		// 0.5625 × 31 ≈ 17.4.
		float offsetHeight = offsetSize * offsetSize;
		offsetHeight *=  31;
		// The stage name sits 10 units right of the rendered track name, so the track name's text
		// and size must be set first.
		m_stageName.SetPosition(m_trackName.GetPosition().x + 10.0f + m_trackName.GetTextWidth(), FeHelpers.g_pos_header_y + offsetHeight);
		m_stageName.SetColor(FeHelpers.g_fe_top_box_background);
		m_stageName.SetPriority(8);				
			
		
		// best overall times background.
		m_tableBack = new FeElement(m_screen);
		m_tableBack.SetAnchor(FeAnchor.LeftMiddle);
		m_tableBack.SetSize(m_screen.GetWidth(), 689.60004f);
		m_tableBack.SetOriginY(m_tableBack.GetHeight() * 0.5f);
		m_tableBack.SetBitmap("white_pixel");
		m_tableBack.SetColor(FeHelpers.g_fe_swiper_bar_background);
		m_tableBack.SetPriority(7);

		// best overall times background.
		m_PBName =  new FeStaticText(m_screen);

		float fastestTime = RallyManager.GetRallyBestTime( GameManager.GetGlobalRallyId() );
		// A stored best time of exactly 0 counts as no time yet, and a dashed placeholder follows
		// the label.
		if( fastestTime == 0.0f )
		{
			m_PBName.SetText( StringTable.Get( 283 ) + "--:--.--"	);
		}
		else
		{		
			string fastestTime_str = Chrono.GetTimeString(fastestTime, false, false );
			m_PBName.SetText( StringTable.Get( 283 ) + fastestTime_str	);
		}

		// calculate to verify it will not collide on the buttons
		float top_space = 640.0f;
		// Top space is capped at background height − 740. At height 1080 it drops to 340, giving
		// aux1 = 170 + 105 × 0.75 = 248.75. At 1440 it stays 640, giving 425.
		float available_space = m_background.GetHeight() - 740.0f;
		if( top_space > available_space )
		{
			top_space = available_space;
		}
		float aux1 = top_space / 2.0f + 105.0f * offsetSize;


		m_PBName.SetAnchor(FeAnchor.LeftMiddle);
		m_PBName.SetPriority(8);
		m_PBName.SetTextSize( 70.0f * offsetSize );
		m_PBName.SetPosition( 20.0f, aux1 );
		m_PBName.SetColor( FeHelpers.g_text_color_description ); 

		// button down/up
		// fe position button
		Vector2 linesXY = Vector2.zero;
		// Rows start at the top of the vertically centred table plus 14. At height 1440 that is
		// (1440 − 689.6) / 2 + 14 = 389.2.
		linesXY.y = (m_screen.GetHeight() - m_tableBack.GetHeight()) / 2.0f;
		linesXY.y += 14.0f;
		linesXY.x = m_tableBack.GetPosition().x + 100.0f;
				
		// button up
		m_upButton = new FeButton(m_screen);	
		m_upButton.SetButtonBitmaps("button_up_off", "button_up_off");
		m_upButton.SetName("GoodUp");
		m_upButton.SetSize(280.0f, 166.0f);
		m_upButton.SetPriority(9);
		// The up button sits at the table's right side: 1920 − (280 + 140) = 1500 across.
		m_upButton.SetPosition(m_tableBack.GetSize().x - (m_upButton.GetWidth() + 140.0f), linesXY.y);

		// button down
		m_downButton = new FeButton(m_screen);	
		m_downButton.SetButtonBitmaps("button_down_off", "button_down_off");
		m_downButton.SetName("GoodDown");
		m_downButton.SetSize(280.0f, 166.0f);
		m_downButton.SetPriority(9);
		// The down button shares the up button's x, and its bottom sits 32 above the table's
		// bottom, at linesXY.y + 491.6.
		m_downButton.SetPosition(m_upButton.GetPosition().x, linesXY.y + (m_tableBack.GetSize().y - 32.0f) - m_downButton.GetHeight());
			

		// calculate height of two rows + separators
		float height_new = m_tableBack.GetHeight() / (float)m_max_array_elem - 8.0f;
		// width of 2 columns
		float width_of_left_column = m_upButton.GetPosition().x + 4.0f - linesXY.x;
		width_of_left_column -= 32.0f;
		// Each row gets table height / rows − 8, which is 164.4 with four rows and about 221.9
		// with three. The left column spans from linesXY.x to 28 short of the up button. Texts
		// written here are rewritten by UpdateResultArray once the start offset is known.
		for (int i = 0; i < m_max_array_elem; i++)
		{
			// create new row of icon/text		
			ResultRow row = CreateNewRow(new Vector2(linesXY.x, linesXY.y + height_new * i + 2.0f), new Vector2(width_of_left_column,height_new));
			row.texts[0].SetText(m_list_items[i].name);
			row.texts[1].SetText(m_list_items[i].difference);
			row.texts[2].SetText(m_list_items[i].score_time);
			row.texts[3].SetText(m_list_items[i].sub_name);
	
			// text color
			row.texts[3].SetColor(new Color(200.0f / 255.0f, 200.0f / 255.0f, 200.0f / 255.0f));			

			// add it to list
			m_results.Add(row);		
		}
	
		
		// verticar line separator
		m_separator = new FeElement(m_screen);
		m_separator.SetPosition(m_upButton.GetPosition().x - 6.0f, linesXY.y);
		// put on top
		m_separator.SetPriority(12);
		m_separator.SetSize(6.0f, m_tableBack.GetHeight() - 32.0f);
		m_separator.SetBitmap("white_pixel");	
		
		// The initial scroll puts the player in the third visible row and clamps to the last full
		// window. With 10 items and 4 rows, player 7 starts at 5 and player 9 starts at 6 (the
		// clamp). Players 0 to 2 keep a start of 0.
		if( m_playerPos > 2 )
		{
			m_currentArrayPos = m_playerPos - 2;
			int diff = (int)m_list_items.Count - m_max_array_elem ;
			if( m_currentArrayPos > diff )
			{
				m_currentArrayPos = diff;
			}
		}



		// Rows are repainted for the final offset before the arrows are tinted from that same
		// offset.
		UpdateResultArray();
		UpdateArrowButtons();

		FeHelpers.CreateTopBar();
		FeHelpers.ShowTopBarBackButton(false);
		FeHelpers.ShowTopBarQuitButton(true);

		FeHelpers.SetTopLeftIdEvent(this,(uint)EventId.Quit);
		
		// set click events
		m_upButton.SetEventId((uint)EventId.Up);
		m_downButton.SetEventId((uint)EventId.Down);
		m_bottomBar.EnableProceedButton(this,(uint)EventId.Proceed);
		m_bottomBar.ShowGCIcon();
	}
	
	protected ResultRow CreateNewRow(Vector2 startpos, Vector2 size)
	{		
		ResultRow row = new ResultRow();				
		
		// leftpane: containers
		row.containers = new FeElement(m_screen);
		row.containers.SetColor(Color.white);
		row.containers.SetAnchor(FeAnchor.TopLeft);	
		Vector2 aux1 = startpos;
		aux1.x += 32.0f;
		row.containers.SetPosition(aux1);		
		Vector2 aux2 = size;
		aux2.x -= 32.0f;
		row.containers.SetSize(aux2);
		row.containers.SetPriority(9);
		row.containers.SetBitmap("white_pixel");
		// Alpha 0 hides the backdrop until UpdateResultArray tints it for the player's row.
		row.containers.SetColor(1.0f, 1.0f, 1.0f, 0);	
		
		// number of text element per row
		row.texts = new FeStaticText[4];

		// text size calc
		float offsetSize = (float)m_screen.GetHeight() / 1440.0f;

		// left pane: text
		for (int j = 0; j < 4; j++)
		{
			// create text
			if( j== 1 || j == 3 ) // text 1 need 2 different colors and text3 two different fonts
			{
				// Columns 1 and 3 use HelveticaRegular at priority 60, while columns 0 and 2 use
				// the default font at priority 10.
				row.texts[j] = new FeStaticText(m_screen,"HelveticaRegular");
				row.texts[j].SetPriority(60);
			}
			else
			{
				row.texts[j] = new FeStaticText(m_screen);
				row.texts[j].SetPriority(10);
			}
			row.texts[j].SetTextSize( 64.0f * offsetSize );
			row.texts[j].SetAnchor(FeAnchor.TopLeft);	
			row.texts[j].SetTextAlignment(FeTextAlignment.TopLeft);
			row.texts[j].SetText("Default");
		}
		// position column 0
		startpos.x += 50.0f;
		// Offsets accumulate on startpos, so columns land at +50, +770 and +1110 from the row's x.
		// Column 3 then steps back to +150 and drops 80 × offsetSize (60 at height 1080) onto a
		// second line.
		row.texts[0].SetPosition(startpos);
		// position column 1
		startpos.x += 720.0f;
		row.texts[1].SetPosition(startpos);
		// position column 2
		startpos.x += 340.0f;
		row.texts[2].SetPosition(startpos);
		// position column 3
		startpos.x -= 960.0f;
		startpos.y +=  80.0f * offsetSize;

		row.texts[3].SetPosition(startpos);		
		return row;
	}
	
	/// <summary>
	/// Visible row i shows item m_currentArrayPos + i, so offset 5 with four rows shows items 5 to
	/// 8. Only the row whose item equals m_playerPos gets the highlight colour.
	/// </summary>
	protected void UpdateResultArray()
	{
		for(int i = 0; i < m_max_array_elem; i++)
		{
			m_results[i].texts[0].SetText(m_list_items[m_currentArrayPos + i].name);
			m_results[i].texts[1].SetText(m_list_items[m_currentArrayPos + i].difference);
			m_results[i].texts[2].SetText(m_list_items[m_currentArrayPos + i].score_time);
			m_results[i].texts[3].SetText(m_list_items[m_currentArrayPos + i].sub_name);

			if( m_playerPos == ( m_currentArrayPos + i ) )
			{
				m_results[i].containers.SetColor(FeHelpers.g_fe_leaderboard_highlight);	
			}
			else
			{
				m_results[i].containers.SetColor(1.0f, 1.0f, 1.0f, 0);	
			}
		}
	}		
		
	public override void Update (float deltaTime)
	{
	}	

	/// <summary>
	/// Buttons stay clickable at the limits; only their tint and sound change to invalid and error.
	/// Down is marked invalid once the offset reaches Count − rows, the last full window.
	/// </summary>
	protected void UpdateArrowButtons()
	{
		if(m_currentArrayPos <= 0)
		{
			m_upButton.SetAudioSample("error");
			m_upButton.SetButtonColorNormal(FeHelpers.g_button_invalid); 
			m_upButton.SetButtonColorHighlighted(FeHelpers.g_button_invalid); 
		}
		else
		{
			m_upButton.SetAudioSample("select");
			m_upButton.SetButtonColorNormal(FeHelpers.g_button_inactive); 
			m_upButton.SetButtonColorHighlighted(FeHelpers.g_button_touched); 
		}
		
		if(m_currentArrayPos >= m_list_items.Count - m_max_array_elem)
		{
			m_downButton.SetAudioSample("error");
			m_downButton.SetButtonColorNormal(FeHelpers.g_button_invalid); 
			m_downButton.SetButtonColorHighlighted(FeHelpers.g_button_invalid); 
		}
		else
		{
			m_downButton.SetAudioSample("select");
			m_downButton.SetButtonColorNormal(FeHelpers.g_button_inactive); 
			m_downButton.SetButtonColorHighlighted(FeHelpers.g_button_touched); 
		}
	}

	/// <summary>
	/// Up and Down move by one item and always repaint, even at a limit, while the guards keep the
	/// offset within 0..Count − rows.
	/// </summary>
	public void OnFeEvent(uint id)
	{
		switch ((EventId)id)
		{
			case EventId.Up:
				if(m_currentArrayPos > 0)
				{				
					-- m_currentArrayPos;
				}		
				UpdateResultArray();			
				UpdateArrowButtons();
			break;
			
			case EventId.Down:
				if(m_currentArrayPos < m_list_items.Count - m_max_array_elem)
				{				
					++ m_currentArrayPos;			
				}
				UpdateResultArray();			
				UpdateArrowButtons();		
			break;
			
			case EventId.Proceed:
				{
					// The screen is unregistered as a listener before GameManager moves the flow
					// on.
					FeHelpers.UnregisterScreen(this);
					GameManager.NextStep();
				}
			break;
			
			// Underline and GameCenter are accepted but do nothing.
			case EventId.Underline:
				{
				}
				break;

			case EventId.GameCenter:
				{
				}
				break;

			case EventId.Quit:
				{
					FeHelpers.UnregisterScreen(this);
					GameManager.QuitFlow();
				}
				break;

			default:
			break;
		}
	}

	/// <summary>
	/// Deletes every element CommonStart made, including each row's backdrop and four texts, then
	/// empties both lists and drops m_results.
	/// </summary>
	public override void OnLeave ()
	{
		m_background.Delete();
		
		m_tableBack.Delete();
		
		m_bottomBar.Delete();
		
		m_PBName.Delete();
		m_trackName.Delete();
		
		m_stageName.Delete();
		
		m_upButton.Delete();
		m_downButton.Delete();

		m_separator.Delete();

		
		for(int i = 0; i <  m_results.Count; ++i)
		{
			m_results[i].containers.Delete();
			for(int j = 0; j < m_results[i].texts.Length; ++j)
			{	
				m_results[i].texts[j].Delete();				
			}
		}
		
		m_list_items.Clear();
		m_results.Clear();			
		m_results = null;

	}
}
