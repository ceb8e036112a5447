/*
 * Turns a quad under an orthographic UI camera into an on-screen touch button that reports whether
 * it is pressed and where. Awake sets up the material and, through updateButtonValues, works out
 * the button's rectangle in viewport coordinates from its local position, renderer extents and the
 * parent camera. Each frame, Update tests every touch against that rectangle and averages the
 * positions of the touches inside it. It swaps texture and shader only when the pressed state
 * changes, and other code reads the result through getValueX, getValueY and getHit.
 */
using UnityEngine;

public class ButtonBehaviour : MonoBehaviour 
{
	/// <summary>
	/// Per-frame result: valueX and valueY are the touch position inside the button, scaled to 0..1
	/// across its width and height, and hit says whether any touch lies inside.
	/// </summary>
	public struct touch_value_type
	{
		public float valueY;
		public float valueX;
		public bool hit;
	}

	public Texture m_plane_ON;
	public Texture m_plane_OFF;
	public string m_shader_ON = "GUI/Text Shader";
	public string m_shader_OFF = "GUI/Text Shader";
	private Shader m_shader_shader_ON = null;
	private Shader m_shader_shader_OFF = null;
	private ButtonBehaviour.touch_value_type m_current_position;
	public bool m_draw_button;
	public GUIText m_debugText;
	private Camera m_UICamera;
	private Vector3 m_init_button_pos;
	private Vector3 m_final_button_pos;
	private Vector3 m_size_vector;
	/// <summary>
	/// Set in Awake when the OFF shader is the text shader, so every later press or release also
	/// tints the material with the ON or OFF colour.
	/// </summary>
	private bool m_debug_color = false;
	private Color m_debug_color_ON = new Color32(0,0,0,102);
	private Color m_debug_color_OFF = new Color32(255,255,255,51);

	// Use this for initialization
	void Awake ()
	{
		renderer.castShadows = false;
		renderer.receiveShadows = false;
		if(m_draw_button)
		{
			m_shader_shader_ON = Shader.Find(m_shader_ON);
			m_shader_shader_OFF = Shader.Find(m_shader_OFF);
			renderer.materials[0].shader = m_shader_shader_OFF;
			renderer.materials[0].mainTexture = m_plane_OFF;
			renderer.materials[0].SetFloat("_Cutoff",0.135f);
			if(m_shader_OFF == "GUI/Text Shader")
			{
				m_debug_color = true;
				renderer.materials[0].SetColor ("_Color", m_debug_color_OFF);
			}
		}
		else
		{
			renderer.enabled = false;
		}
		// NGUI camera reference:
		m_UICamera = transform.parent.gameObject.GetComponent<Camera>();
		// updateButtonValues reads this camera's aspect and orthographicSize, so the button has to
		// sit directly under a GameObject that carries a Camera.
		if(!m_UICamera)
		{
			DebugLite.Log("ERROR: Missing Camera for this button.");
		}
		updateButtonValues();
	}

	/// <summary>
	/// Uses Camera.main, not the UI camera, to turn a screen pixel position into viewport space,
	/// and clamps both axes to 0..1; without a main camera every touch maps to the origin.
	/// </summary>
	Vector3 normPositionOnScreen (Vector3 screenVector)
	{
		if (Camera.main)
		{
			Vector3 aux = Camera.main.ScreenToViewportPoint(screenVector);
			return new Vector3(Mathf.Clamp (aux.x,0,1),Mathf.Clamp (aux.y,0,1), 0);
		}
		return new Vector3(0,0,0);
	}

	public float getValueX()
	{
		return this.m_current_position.valueX;
	}

	public float getValueY()
	{
		return this.m_current_position.valueY;
	}

	public bool getHit()
	{
		return this.m_current_position.hit;
	}

	/// <summary>
	/// Maps localPosition from the camera's -1..1 range to 0..1, dividing x by the aspect first,
	/// then builds the rectangle from half-sizes. Example: localPosition.x 0.5 with aspect 2 gives
	/// x_init (0.25+1)/2 = 0.625. It runs only from Awake, so the rectangle does not follow later
	/// moves or scaling.
	/// </summary>
	private void updateButtonValues()
	{
		// Y coordinates
		float y_init = (this.transform.localPosition.y+1.0f)/2.0f;
		// X coordinates
		float x_init = ((this.transform.localPosition.x/m_UICamera.aspect)+1.0f)/2.0f;
		
		// My normalized bounding
		m_size_vector = this.renderer.bounds.extents * this.m_UICamera.orthographicSize *0.5f;
		m_size_vector.x /= m_UICamera.aspect;
		m_init_button_pos = new Vector3(x_init - m_size_vector.x, y_init - m_size_vector.y, 0);
		m_final_button_pos = new Vector3(x_init + m_size_vector.x, y_init + m_size_vector.y, 0);
	}

	// Update is called once per frame
	void Update () 
	{
		if(m_debugText)
		{
			m_debugText.text = string.Empty;
		}
		touch_value_type current_real_point; 
		current_real_point.valueX = 0.0f;
		current_real_point.valueY = 0.0f;
		current_real_point.hit = false;
		int touch_count=0;
		// Hit and value: Case Touch Control activated
		for(int i=0;i<Input.touchCount; ++i)
		{
			Vector3 currentTouchWithoutParams = normPositionOnScreen(Input.touches[i].position);
			if((currentTouchWithoutParams.x > m_init_button_pos.x) && (currentTouchWithoutParams.x < m_final_button_pos.x) &&
			   (currentTouchWithoutParams.y > m_init_button_pos.y) && (currentTouchWithoutParams.y < m_final_button_pos.y))
			{
				touch_count++;
				current_real_point.hit = true;
				current_real_point.valueX += (currentTouchWithoutParams.x-m_init_button_pos.x)/(m_size_vector.x*2);
				current_real_point.valueY += (currentTouchWithoutParams.y-m_init_button_pos.y)/(m_size_vector.y*2);
			}
		}
		// Averages over the touches inside; two touches at 0.2 and 0.6 give valueX 0.4. With no
		// hit, both values drop back to 0.
		if(current_real_point.hit)
		{
			m_current_position.valueX = current_real_point.valueX/touch_count;
			m_current_position.valueY = current_real_point.valueY/touch_count;
		}
		else
		{
			m_current_position.valueX = 0;
			m_current_position.valueY = 0;
		}

		// Change texture and shader
		if(current_real_point.hit != m_current_position.hit)
		{
			m_current_position.hit = current_real_point.hit;
			if(m_draw_button)
			{
				if(current_real_point.hit)
				{
					renderer.materials[0].mainTexture = m_plane_ON;
					renderer.materials[0].shader = m_shader_shader_ON;
					renderer.materials[0].SetFloat("_Cutoff",0.135f);
					if(m_debug_color)
					{
						renderer.materials[0].SetColor ("_Color", m_debug_color_ON);
					}
				}
				else
				{
					renderer.materials[0].mainTexture = m_plane_OFF;
					renderer.materials[0].shader = m_shader_shader_OFF;
					renderer.materials[0].SetFloat("_Cutoff",0.135f);
					if(m_debug_color)
					{
						renderer.materials[0].SetColor ("_Color", m_debug_color_OFF);
					}
				}
			}
		}
		if(m_debugText && DebugLite.m_chatty)
		{
			m_debugText.text += "mouse         : " + this.m_current_position;
			m_debugText.text += "\ninitButtonPos : " + m_init_button_pos.ToString("0.000");
			m_debugText.text += "\nfinalButtonPos: " + m_final_button_pos.ToString("0.000");
			m_debugText.text += "\nbuttonSideValu: " + m_size_vector.ToString("0.000");
			m_debugText.text += "\nExtents       :" + renderer.bounds.extents.ToString("0.000");
			m_debugText.text += "\nSize          :" + renderer.bounds.size.ToString("0.000");
			m_debugText.text += "\nValueX    : " + m_current_position.valueX.ToString("0.000");
			m_debugText.text += "\nValueY    : " + m_current_position.valueY.ToString("0.000");
			m_debugText.text += "\n--------------------------\n";
		}
	}
}
