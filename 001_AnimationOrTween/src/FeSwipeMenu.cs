using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Wrapping carousel. Button i sits at m_initial_pos_x + i*m_distance_x and wraps around a ring.
/// All positions, distances and speeds are in screen pixels; speed is in pixels per second until
/// docking.
/// </summary>
public class FeSwipeMenu : FeElement
{
	const float g_swipe_max_move	= 0.47f; // 900.0f/1920.0f
	/// <summary>
	/// In pixels. Within this distance a button counts as centred.
	/// </summary>
	const float CENTRE_POSITION_THRESHOLD = 4.0f;

	int								m_button_id				= 0;
	List <FeSwipeMenuButton> 		m_button_list 			= new List<FeSwipeMenuButton>();

	Rect							m_bound_box = new Rect();
	
	string							m_helpText;
	
	float							m_touched_start_pos_x = 0f;

	float							m_prev_pos_x;			
	float							m_next_pos_x;
	float							m_distance_x;

	float							m_swipe_max_move		= g_swipe_max_move;		// the maximium distance in x that will be considered for a swipe movement
	float							m_centre_pos_x			= 0.5f;					// in normalised screen coordinates, where the 0 is in the left corner, 0.5 in the middle centre and 1.0f in the right corner
	float							m_swipe_exit_activation	= 0.2f;
	float							m_initial_pos_x 		= 0.5f;

	bool							m_lock_FE				= false;				// helper flag to lock and unlock the screen to compare the difference between the first swipe position and any singular touch
	
	float							m_speed					= 10.0f;
	float							m_displacement_x		= 0f;

	int 							m_targetButton 			= -1;							//used to move to the selected button if the player doesn't manage it
	float							m_minSpeed				= 0.25f;						//the speed that defines whether the player has just looking or moving for another button
	float							m_maxSpeed				= 5f;							//maximum speed of scrolling
	float							m_autoDockingSpeed		= 2f;							//speed of the auto processing snap to the selected button

	float							m_screenWidth;
	float							m_screenHeight;
	
	bool							m_menuUpdated;											//this flag lets us know that the highlighted button has been updated, so we can set any new targets, the target button id should only be updated one time per opening of the menu 

	public FeSwipeMenu( FeScreen screen, float swipe_exit_activation, float max_swipe_move = g_swipe_max_move) :	base (screen) {
		
		m_swipe_max_move			= max_swipe_move;
		m_swipe_exit_activation		= swipe_exit_activation;
		// The previous and next positions are derived while still normalised. Everything below is
		// then scaled to pixels. At 1920 wide, the spacing is 902.4 px, the minimum speed 480
		// px/s, docking 3840 px/s and the maximum 9600 px/s.
		m_prev_pos_x				= m_centre_pos_x - m_swipe_max_move; 
		m_next_pos_x				= m_centre_pos_x + m_swipe_max_move; 
		m_distance_x				= m_swipe_max_move;
		
		m_screenWidth				= screen.GetWidth();
		m_screenHeight				= screen.GetHeight();
		
		m_swipe_max_move			*= m_screenWidth;
		m_swipe_exit_activation 	*= m_screenWidth;
		m_initial_pos_x				*= m_screenWidth;
		m_prev_pos_x				*= m_screenWidth;
		m_next_pos_x				*= m_screenWidth;
		m_centre_pos_x				*= m_screenWidth;
		m_distance_x				*= m_screenWidth;
		m_minSpeed					*= m_screenWidth;
		m_maxSpeed					*= m_screenWidth;
		m_autoDockingSpeed			*= m_screenWidth;
		
		FeSystem.ActivateSwipe();
		
		m_sprite.name = "SwiperElement";
		
		SetVisible( false );
		
		m_targetButton = 0;
	}
	
	public override void Delete()
	{
		base.Delete();
	}

	public string GetHelpText() {
		return m_helpText;
	}


	public void AddButton(FeSwipeMenuButton new_button)
	{
		new_button.Hide();
		
		m_button_list.Add(new_button);
		// m_button_id is 0 until Update runs, so this reads the first button's help text.
		m_helpText = m_button_list[m_button_id].getHelpText();
	}


	void updateTexture()
	{
		m_button_list[m_button_id].SetA(1.0f);
	}

	private void cancel_touch(float new_pos_x, float new_pos_y)
	{
	}
	
	private void update_touch(float new_pos_x, float new_pos_y)
	{
			
	}
	
	/// <summary>
	/// A tap while nearly still re-arms target selection. A tap while moving fast just stops the
	/// carousel where it is.
	/// </summary>
	private void start_touch(float new_pos_x, float new_pos_y)
	{
		//if we are not moving at a speed that would nullify our attempt to select a certain button, set the new cycle of button selections, otherwise just stop where you are
		if(Mathf.Abs(m_speed) < m_minSpeed)
		{
			//allow the button to reset the menu update so our new selections will apply
			m_menuUpdated = false;
		}
		
		m_speed = 0.0f;
		m_touched_start_pos_x = new_pos_x;
		
		m_targetButton = m_button_id;
		
		if(m_bound_box.Contains(new Vector3(new_pos_x, new_pos_y, 0)) && !m_lock_FE)
		{
			m_button_list[m_button_id].SetColorLerp(1f);
		}
	}
	
	private void release_touch(float new_pos_x, float new_pos_y)
	{
		// If the current button is not centred, the release point is fed in as a last swipe
		// sample.
		if((int)m_button_list[m_button_id].GetX() != (int)m_centre_pos_x)
		{
			update_swipe(new_pos_x, new_pos_y);
		}
		
		if(m_speed < m_minSpeed)
		{
			//Don't pass the menu if we haven't released
			if(m_menuUpdated)
			{	
				m_targetButton = m_button_id;
			}
			else
			{
				//dock either left or right depending on where we touched the screen. If we are near the bottom or near the top, don't snap anywhere.
				if(new_pos_y > m_screenHeight * 0.2f && new_pos_y < m_screenHeight * 0.8f)
				{
					int buttonCount = m_button_list.Count;
					if(new_pos_x > m_centre_pos_x + m_centre_pos_x * 0.6f)
					{
						m_speed = m_autoDockingSpeed;
						m_targetButton = m_button_id + 1;
					}
					else if(new_pos_x < m_centre_pos_x - m_centre_pos_x * 0.6f)
					{
						m_speed = m_autoDockingSpeed;
						m_targetButton = m_button_id - 1;
					}
					
					//wrap the target button id
					if(m_targetButton >= buttonCount)
					{
						m_targetButton = 0;
					}
					else if(m_targetButton < 0)
					{
						m_targetButton = buttonCount - 1;
					}
				}
			}
		}
	}
	
	private void release_swipe(float new_pos_x, float new_pos_y)
	{		
		//go to the button we recently onscreen if we were trying to select one
		if(Mathf.Abs(m_speed) < m_minSpeed && m_menuUpdated)
		{	
			m_targetButton = m_button_id;
		}
	}

	private void start_swipe(float new_pos_x, float new_pos_y)
	{

		m_speed = 0.0f;
		m_touched_start_pos_x = new_pos_x;
		
		if(m_button_list[m_button_id].GetX() == m_centre_pos_x)
		{
			m_lock_FE = false;
		}
	}

	private void update_swipe(float new_pos_x, float new_pos_y)
	{

		// Per-frame movement is clamped to ±m_swipe_max_move before being turned into a speed.
		m_displacement_x = new_pos_x - m_touched_start_pos_x;
		m_displacement_x = Mathf.Clamp(m_displacement_x, -m_swipe_max_move, m_swipe_max_move);
		m_touched_start_pos_x = new_pos_x;
		
		float calculated_speed_x			= m_displacement_x / Time.deltaTime;
		
		// Rising speeds follow the new sample at 90%. Falling speeds take only 25% of it, so a
		// flick keeps momentum while the finger slows.
		if(Mathf.Abs(calculated_speed_x) >= Mathf.Abs(m_speed)) 
		{
			m_speed = 0.90f * calculated_speed_x + 0.1f * m_speed;		
		}
		else
		{
			m_speed = 0.75f * m_speed + 0.25f * calculated_speed_x;
		}
		
		if(m_speed > 0.0f)
		{
			m_speed = Mathf.Clamp(m_speed, 0.0f, m_maxSpeed);
		}
		else if(m_speed < 0.0f)
		{
			m_speed = Mathf.Clamp(m_speed, -m_maxSpeed, 0.0f);
		}
	}
	
	public override void Update(float deltaTime) 
	{
		float posX = FeSystem.GetNormTouchX() * GetScreen().GetWidth();
		float posY = FeSystem.GetNormTouchY() * GetScreen().GetHeight();
		bool touching = false;
		
		// Only one input branch runs per frame, in this priority order.
		if(FeSystem.WasJustSwipped()) 
		{
			start_swipe(posX, posY);
			touching = true;	
		}
		else if(FeSystem.WasTouchJustPressed())
		{
			start_touch(posX, posY);
			touching = true;	
		}
		else if(FeSystem.WasSwipeReleased())
		{
			// Cleared so docking picks a target from the direction of motion, unless release_swipe
			// restores the current one.
			m_targetButton = -1;
			
			release_swipe(posX, posY);
		}
		else if(FeSystem.WasTouchReleased())
		{
			release_touch(posX, posY);
		}
		else if(FeSystem.IsSwipping())
		{
			update_swipe(posX, posY);
			touching = true;
		}
		else if(FeSystem.IsTouching())
		{
			update_touch(posX, posY);
			touching = true;
		}
		
		// Damping is per frame, not per second, so it depends on the frame rate.
		m_speed *= 0.95f; //dampen the movement
		
		float new_pos_x = m_initial_pos_x + m_speed * deltaTime;
		
		
		if(!touching)
		{
			//update our target button id - could already be selected by the buttons, or it may contain the current button
			if(Mathf.Abs(m_speed) < m_autoDockingSpeed || m_targetButton != -1)
			{
				if(m_targetButton == -1)
				{
					//if we are slowing down, but are not completely to a stop, then checkout the direction of the movement and pick the nearest button in that direection
					if(Mathf.Abs(m_speed) > m_minSpeed * 0.1f)
					{
						if(m_speed > 0)
						{
							m_targetButton = m_button_id - 1;
						}
						else
						{
							m_targetButton = m_button_id + 1;
						}
						
						//wrap the target button id
						int buttonCount = m_button_list.Count;
						if(m_targetButton >= buttonCount)
						{
							m_targetButton = 0;
						}
						else if(m_targetButton < 0)
						{
							m_targetButton = buttonCount - 1;
						}
					}
					else
					{
						m_targetButton = m_button_id;
					}
				}
				
				if(m_targetButton != -1)
				{
					// Positive means the target is right of centre, so the sign is flipped below
					// to move left.
					float distanceToTargetButton = m_button_list[m_targetButton].GetPosition().x - m_centre_pos_x;
					
					//try to get close to the target button - threshold snap to hit the button with accuracy
					if(Mathf.Abs(distanceToTargetButton) > CENTRE_POSITION_THRESHOLD)
					{
						//calculated the normalised result of the distancefrom centre and the button distance
						float calculatedButtonSpeed = Mathf.Abs(distanceToTargetButton / m_distance_x);
						
						//make sure we are not going too fast
						calculatedButtonSpeed = Mathf.Min(calculatedButtonSpeed, 2.0f);
						
						//add some smoothing by using the normalised exponent
						calculatedButtonSpeed = Mathf.Pow(calculatedButtonSpeed, 1.0f);
						
						//convert to full ball park figure
						calculatedButtonSpeed *= m_autoDockingSpeed;
						
						//get the current speed value as positive
						m_speed = Mathf.Abs(m_speed);
						
						//if we are already scrolling faster than the docking speed, choose the speed which is slower so the result speed wont jump
						if(m_speed > m_autoDockingSpeed)
						{
							m_speed = Mathf.Min(calculatedButtonSpeed, m_speed);
						}
						else
						{
							m_speed = Mathf.Min(calculatedButtonSpeed, m_autoDockingSpeed);
						}
						
						//choose positive or negative speed depending on the distance from the button
						if(distanceToTargetButton > 0.0f)
						{
							m_speed *= -1.0f;
						}
					}
					else
					{
						// Inside the threshold, the whole remaining distance is used, so the clamp
						// below lands on centre.
						m_speed = -distanceToTargetButton;
					}
					
					//clamp to avoid overshooting our target button
					if(m_speed > 0)
					{
						m_speed = Mathf.Min(m_speed * deltaTime, Mathf.Abs(distanceToTargetButton));
					}
					else
					{
						m_speed = Mathf.Max(m_speed * deltaTime, -Mathf.Abs(distanceToTargetButton));				
					}
					
					new_pos_x = m_initial_pos_x + m_speed;
				}
			}
		}
		
		// The ring length is count*spacing, centred on the screen centre. With 4 buttons at 902.4
		// px on 1920, the range is [-844.8, 2764.8] and displacement_diff is 3609.6.
		float displacement = m_distance_x * m_button_list.Count; 
		displacement *= 0.5f;
		float displacement_min = -displacement;


		displacement += m_centre_pos_x;
		displacement_min += m_centre_pos_x;
		
		float displacement_diff = displacement - displacement_min;
		
		// Screen width serves as "farther than any visible button" for the nearest search.
		float x_distance_temp = m_screenWidth;
		
		int currentButton = 0;
		
		
		//move the menu around and have a think about which menu is best highlighted - make one button bigger if the highlighted is bigger (depending on the button width
		for(int buttonCounter = 0; buttonCounter < m_button_list.Count; buttonCounter++)
		{
			float button_new_pos_x = (float)buttonCounter * m_distance_x  + new_pos_x;
			
			float buttonWidth = m_button_list[buttonCounter].GetWidth();
			
			//cycle to the new positions of the buttons
			while(button_new_pos_x > displacement)
			{
				button_new_pos_x -= displacement_diff;
			}
			
			while(button_new_pos_x < displacement_min)
			{
				button_new_pos_x += displacement_diff;
			}
			
			m_button_list[buttonCounter].SetX(button_new_pos_x);


				//if the button isn't on the screen, hide it (saves on the fillrate - this is really important)
				if((button_new_pos_x + buttonWidth > 0) && (button_new_pos_x - buttonWidth < m_screenWidth))
				{
					//buttons menu								
					float distance_button_center = Mathf.Abs(button_new_pos_x - m_centre_pos_x);

					//we want to bring forward the button which is in the middle of the screen, so we can actually activate it, so just halve the distance from the centre for it
					if(buttonCounter == m_button_id)
					{
						distance_button_center *= 0.5f;
					}

					if(distance_button_center < x_distance_temp)
					{
						x_distance_temp = Mathf.Abs(button_new_pos_x - m_centre_pos_x);
						currentButton = buttonCounter;
					}
					
					// Because of the (int) truncation and the halving above, the current button
					// activates under 10 px from centre and the others under 5 px.
					if((int)distance_button_center <= CENTRE_POSITION_THRESHOLD && !FeSystem.IsSwipping())
					{
						//update colour lerping for the background and reset it for the highlighted background
						m_button_list[buttonCounter].UpdateColorLerping();
						
						m_button_list[buttonCounter].Activate();
					}
					else
					{
						// 0 at centre, 1 at m_swipe_exit_activation (scaled by screen width). Color.Lerp
						// clamps, so farther buttons stay fully normal.
						float lerping_value = Mathf.Abs(m_centre_pos_x - button_new_pos_x) / m_swipe_exit_activation;
						
						m_button_list[buttonCounter].SetColorLerp(lerping_value);
						
						m_button_list[buttonCounter].Deactivate();
					}
					
					m_button_list[buttonCounter].Show();
				}
				else
				{
					//we are not on screen so hide me hide me
					m_button_list[buttonCounter].Hide();
				}
		}
		
		//Set the new current button if we have moed onto another
		if(currentButton != m_button_id)
		{
			// Once the centred button changes, release logic re-targets it instead of stepping to
			// a neighbour.
			m_menuUpdated = true;
			
			m_button_id = currentButton;
			
		}
		
		//if we have landed dead on the target button, make it active
		if(m_button_list[m_button_id].GetX() == m_centre_pos_x)
		{
			m_button_list[m_button_id].Activate();
		}
		
		m_helpText = m_button_list[m_button_id].getHelpText();
		
		// The base position is wrapped into the same range so it stays bounded however far the
		// user swipes.
		m_initial_pos_x = new_pos_x;
		
		while(m_initial_pos_x > displacement)
		{
			m_initial_pos_x -= displacement_diff;
		}
		
		while(m_initial_pos_x < displacement_min)
		{
			m_initial_pos_x += displacement_diff;
		}
		
		
	
	}

	public int getCurrentButtonId()
	{
		return m_button_id;
	}
}
