/*
 * Holds the four car setup choices, tyres, gear ratio, suspension and brake bias, as static enum
 * values shared by the whole program. Initialise fills one label array per choice from
 * StringTable, and the label getters index those arrays with the current value, so they return
 * null until Initialise has run. The Next and Previous methods step a choice by one and clamp at
 * either end, returning false when the step was blocked; the plain setters store any value
 * unchecked. Suspension and brake bias can also be read as a fraction from 0.0 to 1.0.
 */
using UnityEngine;

public class CarSetup {
	/// <summary>
	/// The NUMBER member counts the real options and serves as the upper bound; DEFAULT aliases an
	/// existing option and adds no index.
	/// </summary>
	public enum tyres_setup_type
	{
		TYRE_SETUP_TARMAC = 0,
		TYRE_SETUP_GRAVEL,
		TYRE_SETUP_MUD,
		TYRE_SETUP_NUMBER,
		TYRE_SETUP_DEFAULT = TYRE_SETUP_GRAVEL
	};
	
	public enum gear_ratio_setup_type
	{
		/// <summary>
		/// Eleven steps from minus five to plus five, indexed 0 to 10 with ZERO at 5; the
		/// suspension and brake bias enums share this layout.
		/// </summary>
		GEAR_RATIO_SETUP_MINUS_FIVE = 0,
		GEAR_RATIO_SETUP_MINUS_FOUR,
		GEAR_RATIO_SETUP_MINUS_THREE,
		GEAR_RATIO_SETUP_MINUS_TWO,
		GEAR_RATIO_SETUP_MINUS_ONE,
		GEAR_RATIO_SETUP_ZERO,
		GEAR_RATIO_SETUP_PLUS_ONE,
		GEAR_RATIO_SETUP_PLUS_TWO,
		GEAR_RATIO_SETUP_PLUS_THREE,
		GEAR_RATIO_SETUP_PLUS_FOUR,
		GEAR_RATIO_SETUP_PLUS_FIVE,
		GEAR_RATIO_SETUP_NUMBER,
		GEAR_RATIO_SETUP_DEFAULT = GEAR_RATIO_SETUP_ZERO
	};
	
	public enum suspension_setup_type
	{
		SUSPENSION_SETUP_MINUS_FIVE = 0,
		SUSPENSION_SETUP_MINUS_FOUR,
		SUSPENSION_SETUP_MINUS_THREE,
		SUSPENSION_SETUP_MINUS_TWO,
		SUSPENSION_SETUP_MINUS_ONE,
		SUSPENSION_SETUP_ZERO,
		SUSPENSION_SETUP_PLUS_ONE,
		SUSPENSION_SETUP_PLUS_TWO,
		SUSPENSION_SETUP_PLUS_THREE,
		SUSPENSION_SETUP_PLUS_FOUR,
		SUSPENSION_SETUP_PLUS_FIVE,
		SUSPENSION_SETUP_NUMBER,
		SUSPENSION_SETUP_DEFAULT = SUSPENSION_SETUP_ZERO
	};
	
	public enum brake_bias_setup_type
	{
		BRAKE_BIAS_SETUP_MINUS_FIVE = 0,
		BRAKE_BIAS_SETUP_MINUS_FOUR,
		BRAKE_BIAS_SETUP_MINUS_THREE,
		BRAKE_BIAS_SETUP_MINUS_TWO,
		BRAKE_BIAS_SETUP_MINUS_ONE,
		BRAKE_BIAS_SETUP_ZERO,
		BRAKE_BIAS_SETUP_PLUS_ONE,
		BRAKE_BIAS_SETUP_PLUS_TWO,
		BRAKE_BIAS_SETUP_PLUS_THREE,
		BRAKE_BIAS_SETUP_PLUS_FOUR,
		BRAKE_BIAS_SETUP_PLUS_FIVE,
		BRAKE_BIAS_SETUP_NUMBER,
		BRAKE_BIAS_SETUP_DEFAULT = BRAKE_BIAS_SETUP_ZERO
	};
	
	/// <summary>
	/// Starting values match each enum's DEFAULT member.
	/// </summary>
	private static tyres_setup_type m_current_tyres_setup = tyres_setup_type.TYRE_SETUP_GRAVEL;
	private static gear_ratio_setup_type m_current_gear_ratio_setup = gear_ratio_setup_type.GEAR_RATIO_SETUP_ZERO;
	private static suspension_setup_type m_current_suspension_setup = suspension_setup_type.SUSPENSION_SETUP_ZERO;
	private static brake_bias_setup_type m_current_brake_bias_setup = brake_bias_setup_type.BRAKE_BIAS_SETUP_ZERO;
	
	/// <summary>
	/// Sized with a literal 3, which equals TYRE_SETUP_NUMBER; the other arrays take their size
	/// from their NUMBER members. Every entry stays null until Initialise runs.
	/// </summary>
	private static string[] m_tyres_setup_string = new string[3];
	private static string[] m_gear_ratio_setup_string = new string[(int)gear_ratio_setup_type.GEAR_RATIO_SETUP_NUMBER];
	private static string[] m_suspension_setup_string = new string[(int)suspension_setup_type.SUSPENSION_SETUP_NUMBER];
	private static string[] m_brake_bias_setup_string = new string[(int)brake_bias_setup_type.BRAKE_BIAS_SETUP_NUMBER];
	
	/// <summary>
	/// Must run before any label getter; each label is stored at its enum index, so the arrays line
	/// up with the current values. Calling it again reloads the labels.
	/// </summary>
	public static void Initialise()
	{
		m_tyres_setup_string[(int)tyres_setup_type.TYRE_SETUP_TARMAC] = StringTable.Get( 174 );
		m_tyres_setup_string[(int)tyres_setup_type.TYRE_SETUP_GRAVEL] = StringTable.Get( 176 );
		m_tyres_setup_string[(int)tyres_setup_type.TYRE_SETUP_MUD] = StringTable.Get( 178 );
		
		m_gear_ratio_setup_string[(int)gear_ratio_setup_type.GEAR_RATIO_SETUP_MINUS_FIVE] =  StringTable.Get( 406 );
		m_gear_ratio_setup_string[(int)gear_ratio_setup_type.GEAR_RATIO_SETUP_MINUS_FOUR] =  StringTable.Get( 407 );
		m_gear_ratio_setup_string[(int)gear_ratio_setup_type.GEAR_RATIO_SETUP_MINUS_THREE] =  StringTable.Get( 408 );
		m_gear_ratio_setup_string[(int)gear_ratio_setup_type.GEAR_RATIO_SETUP_MINUS_TWO] =  StringTable.Get( 409 );
		m_gear_ratio_setup_string[(int)gear_ratio_setup_type.GEAR_RATIO_SETUP_MINUS_ONE] =  StringTable.Get( 410 );
		m_gear_ratio_setup_string[(int)gear_ratio_setup_type.GEAR_RATIO_SETUP_ZERO] =  StringTable.Get( 411 );
		m_gear_ratio_setup_string[(int)gear_ratio_setup_type.GEAR_RATIO_SETUP_PLUS_ONE] =  StringTable.Get( 412 );
		m_gear_ratio_setup_string[(int)gear_ratio_setup_type.GEAR_RATIO_SETUP_PLUS_TWO] =  StringTable.Get( 413 );
		m_gear_ratio_setup_string[(int)gear_ratio_setup_type.GEAR_RATIO_SETUP_PLUS_THREE] =  StringTable.Get( 414 );
		m_gear_ratio_setup_string[(int)gear_ratio_setup_type.GEAR_RATIO_SETUP_PLUS_FOUR] =  StringTable.Get( 415 );
		m_gear_ratio_setup_string[(int)gear_ratio_setup_type.GEAR_RATIO_SETUP_PLUS_FIVE] =  StringTable.Get( 416 );
		
		m_suspension_setup_string[(int)suspension_setup_type.SUSPENSION_SETUP_MINUS_FIVE] = StringTable.Get( 417 );
		m_suspension_setup_string[(int)suspension_setup_type.SUSPENSION_SETUP_MINUS_FOUR] = StringTable.Get( 418 );
		m_suspension_setup_string[(int)suspension_setup_type.SUSPENSION_SETUP_MINUS_THREE]= StringTable.Get( 419 );
		m_suspension_setup_string[(int)suspension_setup_type.SUSPENSION_SETUP_MINUS_TWO]= StringTable.Get( 420 );
		m_suspension_setup_string[(int)suspension_setup_type.SUSPENSION_SETUP_MINUS_ONE]= StringTable.Get( 421 );
		m_suspension_setup_string[(int)suspension_setup_type.SUSPENSION_SETUP_ZERO]= StringTable.Get( 422 );
		m_suspension_setup_string[(int)suspension_setup_type.SUSPENSION_SETUP_PLUS_ONE]= StringTable.Get( 423 );
		m_suspension_setup_string[(int)suspension_setup_type.SUSPENSION_SETUP_PLUS_TWO]= StringTable.Get( 424 );
		m_suspension_setup_string[(int)suspension_setup_type.SUSPENSION_SETUP_PLUS_THREE]= StringTable.Get( 425 );
		m_suspension_setup_string[(int)suspension_setup_type.SUSPENSION_SETUP_PLUS_FOUR]= StringTable.Get( 426 );
		m_suspension_setup_string[(int)suspension_setup_type.SUSPENSION_SETUP_PLUS_FIVE] = StringTable.Get( 427 );
		
		m_brake_bias_setup_string[(int)brake_bias_setup_type.BRAKE_BIAS_SETUP_MINUS_FIVE] = StringTable.Get( 428 );
		m_brake_bias_setup_string[(int)brake_bias_setup_type.BRAKE_BIAS_SETUP_MINUS_FOUR] = StringTable.Get( 429 );
		m_brake_bias_setup_string[(int)brake_bias_setup_type.BRAKE_BIAS_SETUP_MINUS_THREE] = StringTable.Get( 430 );
		m_brake_bias_setup_string[(int)brake_bias_setup_type.BRAKE_BIAS_SETUP_MINUS_TWO] = StringTable.Get( 431 );
		m_brake_bias_setup_string[(int)brake_bias_setup_type.BRAKE_BIAS_SETUP_MINUS_ONE] = StringTable.Get( 432 );
		m_brake_bias_setup_string[(int)brake_bias_setup_type.BRAKE_BIAS_SETUP_ZERO] = StringTable.Get( 433 );
		m_brake_bias_setup_string[(int)brake_bias_setup_type.BRAKE_BIAS_SETUP_PLUS_ONE] = StringTable.Get( 434 );
		m_brake_bias_setup_string[(int)brake_bias_setup_type.BRAKE_BIAS_SETUP_PLUS_TWO] = StringTable.Get( 435 );
		m_brake_bias_setup_string[(int)brake_bias_setup_type.BRAKE_BIAS_SETUP_PLUS_THREE] = StringTable.Get( 436 );
		m_brake_bias_setup_string[(int)brake_bias_setup_type.BRAKE_BIAS_SETUP_PLUS_FOUR] = StringTable.Get( 437 );
		m_brake_bias_setup_string[(int)brake_bias_setup_type.BRAKE_BIAS_SETUP_PLUS_FIVE] = StringTable.Get( 438 );
	}
	
	public static tyres_setup_type GetTyreSetup()
	{
		return m_current_tyres_setup;
	}
	
	public static gear_ratio_setup_type GetGearRatioSetup()
	{
		return m_current_gear_ratio_setup;
	}
	
	public static suspension_setup_type GetSuspensionSetup()
	{
		return m_current_suspension_setup;
	}
	
	/// <summary>
	/// Maps index 0–10 onto 0.0–1.0, so ZERO (index 5) gives 0.5 and PLUS_FIVE gives 1.0.
	/// </summary>
	public static float GetSuspensionSetupAsFloat()
	{
		float suspensionFloat = ((float)m_current_suspension_setup)/10.0f;
		
		return suspensionFloat;
	}
	
	public static brake_bias_setup_type GetBrakeBiasSetup()
	{ 
		return m_current_brake_bias_setup;
	}
	
	public static float GetBrakeBiasSetupAsFloat()
	{
		// Same mapping as suspension: MINUS_TWO (index 3) gives 0.3.
		float brakeBiasFloat = ((float)m_current_brake_bias_setup)/10.0f;
		
		return brakeBiasFloat;
	}
	
	/// <summary>
	/// A current value outside 0 to NUMBER − 1 would throw an index error here; the plain setters
	/// allow such a value.
	/// </summary>
	public static string GetCurrentTyreSetupString()
	{
		return m_tyres_setup_string[(int)m_current_tyres_setup];
	}
	
	public static string GetGearRatioSetupString()
	{
		return m_gear_ratio_setup_string[(int)m_current_gear_ratio_setup];
	}
	
	public static string GetSuspensionSetupString()
	{
		return m_suspension_setup_string[(int)m_current_suspension_setup];
	}
	
	public static string GetBrakeBiasSetupString()
	{
		return m_brake_bias_setup_string[(int)m_current_brake_bias_setup];
	}
	
	/// <summary>
	/// Stepping past the last option restores it and returns false: MUD (2) + 1 = 3 reaches NUMBER,
	/// so the value goes back to MUD.
	/// </summary>
	public static bool SetNextTyreSetup()
	{
		m_current_tyres_setup = m_current_tyres_setup + 1;
	
		if( (int)m_current_tyres_setup >= (int)tyres_setup_type.TYRE_SETUP_NUMBER )
		{
			m_current_tyres_setup = tyres_setup_type.TYRE_SETUP_MUD;
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Stepping below TARMAC gives −1, which is reset to TARMAC with a false result.
	/// </summary>
	public static bool SetPreviousTyreSetup()
	{
		m_current_tyres_setup = m_current_tyres_setup - 1;
		
		if( (int)m_current_tyres_setup < 0 )
		{
			m_current_tyres_setup = tyres_setup_type.TYRE_SETUP_TARMAC;
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// At PLUS_FIVE (10) the step gives 11, equal to NUMBER, so the value stays PLUS_FIVE and false
	/// is returned.
	/// </summary>
	public static bool SetNextGearRatioSetup()
	{
		m_current_gear_ratio_setup = m_current_gear_ratio_setup + 1;
	
		if( (int)m_current_gear_ratio_setup >= (int)gear_ratio_setup_type.GEAR_RATIO_SETUP_NUMBER )
		{
			m_current_gear_ratio_setup = gear_ratio_setup_type.GEAR_RATIO_SETUP_PLUS_FIVE;
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// From MINUS_FIVE (0) the step gives −1 and is reset to MINUS_FIVE; any other start returns
	/// true.
	/// </summary>
	public static bool SetPreviousGearRatioSetup()
	{
		m_current_gear_ratio_setup = m_current_gear_ratio_setup - 1;
		
		if( (int)m_current_gear_ratio_setup < 0 )
		{
			m_current_gear_ratio_setup = gear_ratio_setup_type.GEAR_RATIO_SETUP_MINUS_FIVE;
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Same clamping as the gear ratio, so these steppers keep the value within 0 to 10.
	/// </summary>
	public static bool SetNextSuspensionSetup()
	{
		m_current_suspension_setup = m_current_suspension_setup + 1;
	
		if( (int)m_current_suspension_setup >= (int)suspension_setup_type.SUSPENSION_SETUP_NUMBER )
		{
			m_current_suspension_setup = suspension_setup_type.SUSPENSION_SETUP_PLUS_FIVE;
			return false;
		}
		
		return true;
	}
	
	public static bool SetPreviousSuspensionSetup()
	{
		m_current_suspension_setup = m_current_suspension_setup - 1;
		
		if( (int)m_current_suspension_setup < 0 )
		{
			m_current_suspension_setup = suspension_setup_type.SUSPENSION_SETUP_MINUS_FIVE;
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Same clamping again, so GetBrakeBiasSetupAsFloat stays between 0.0 and 1.0 when only the
	/// steppers change it.
	/// </summary>
	public static bool SetNextBrakeBiasSetup()
	{
		m_current_brake_bias_setup = m_current_brake_bias_setup + 1;
	
		if( (int)m_current_brake_bias_setup >= (int)brake_bias_setup_type.BRAKE_BIAS_SETUP_NUMBER )
		{
			m_current_brake_bias_setup = brake_bias_setup_type.BRAKE_BIAS_SETUP_PLUS_FIVE;
			return false;
		}
		
		return true;
	}
	
	public static bool SetPreviousBrakeBiasSetup()
	{
		m_current_brake_bias_setup = m_current_brake_bias_setup - 1;
		
		if( (int)m_current_brake_bias_setup < 0 )
		{
			m_current_brake_bias_setup = brake_bias_setup_type.BRAKE_BIAS_SETUP_MINUS_FIVE;
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Stores the value as given with no range check, so the caller must pass a real option, not
	/// NUMBER.
	/// </summary>
	public static void SetTyreSetup( tyres_setup_type tyre_setup )
	{
		m_current_tyres_setup = tyre_setup;
	}
	
	public static void SetGearRatioSetup( gear_ratio_setup_type gear_ratio )
	{
		m_current_gear_ratio_setup = gear_ratio;
	}
	
	public static void SetSuspensionSetup( suspension_setup_type suspension_setup )
	{
		m_current_suspension_setup = suspension_setup;
	}
	
	public static void SetBrakeBiasSetup( brake_bias_setup_type brake_setup )
	{
		m_current_brake_bias_setup = brake_setup;
	}
	
	
	
	/// <summary>
	/// Forward-step prompts; the tyre prompt reads the same entry as its backward prompt, while the
	/// other three choices each use a separate entry.
	/// </summary>
	public static string GetTyreNextString()
	{
		return StringTable.Get( 405 );
	}
	
	public static string GetGearRatioNextString()
	{
		return StringTable.Get( 400 );
	}
	
	public static string GetSuspensionNextString()
	{
		return StringTable.Get( 401 );
	}
	
	public static string GetBrakeBiasNextString()
	{
		return StringTable.Get( 403 );
	}
	
	/// <summary>
	/// Backward-step prompts are read from StringTable on every call rather than cached by
	/// Initialise.
	/// </summary>
	public static string GetTyrePrevString()
	{
		return StringTable.Get( 405 );
	}
	
	public static string GetGearRatioPrevString()
	{
		return StringTable.Get( 399 );
	}
	
	public static string GetSuspensionPrevString()
	{
		return StringTable.Get( 402 );
	}
	
	public static string GetBrakeBiasPrevString()
	{
		return StringTable.Get( 404 );
	}
}
