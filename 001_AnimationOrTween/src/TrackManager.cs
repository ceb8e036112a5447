/*
 * Static lookup of per-track data keyed by track_type. Parallel arrays hold, at the same index, a
 * track name, a country atlas name, a front-end mapping name and two string-table ids. Each getter
 * checks the id against TRACK_COUNT. Anything else, such as TRACK_INVALID, is logged when
 * DebugLite.m_chatty is set and falls back to the first track's entry. getTrackId goes the other
 * way by searching track_names, and the list builders walk every id below TRACK_COUNT.
 */
using UnityEngine;
using System.Collections.Generic;

// Manages all the different track information required to generate the corresponding UI
// and hooks to corresponding images, etc.
public class TrackManager
{
	/// <summary>
	/// Every table here must hold TRACK_COUNT (30) entries in track_type order, since the getters
	/// index them by casting the enum. getTrackId matches against these exact, case-sensitive
	/// strings.
	/// </summary>
	private static readonly string[] track_names			= 	{
																	"Aus01",
																	"Aus02",
																	"Aus03",
																	"Aus04",
																	"Aus05",
																	"Aus06",
																	"Aus07",
																	"Aus08",
																	"Aus09",
																	"Aus10",
																	"Gre01",
																	"Gre02",
																	"Gre03",
																	"Gre04",
																	"Gre05",
																	"Gre06",
																	"Gre07",
																	"Gre08",
																	"Gre09",
																	"Gre10",
																	"Ita01",
																	"Ita02",
																	"Fra01",
																	"Fra02",
																	"Fra03",
																	"Fra04",
																	"Fra05",
																	"Fra06",
																	"Fra09",
																	"Fra10"
																};


	/// <summary>
	/// The two Italian entries (indices 20 and 21) use the Fra atlas, like the French ones.
	/// </summary>
	private static readonly string[] track_country_atlas	= 	{
																	"Aus",
																	"Aus",
																	"Aus",
																	"Aus",
																	"Aus",
																	"Aus",
																	"Aus",
																	"Aus",
																	"Aus",
																	"Aus",
																	"Gre",
																	"Gre",
																	"Gre",
																	"Gre",
																	"Gre",
																	"Gre",
																	"Gre",
																	"Gre",
																	"Gre",
																	"Gre",
																	"Fra",
																	"Fra",
																	"Fra",
																	"Fra",
																	"Fra",
																	"Fra",
																	"Fra",
																	"Fra",
																	"Fra",
																	"Fra"
																};

	/// <summary>
	/// From index 20 on, these names do not follow the track names. Ita01 and Ita02 map to cor09
	/// and cor10, and the eight French tracks map to cor01 through cor08.
	/// </summary>
	private static readonly string[] track_fe_mapping_names	= 	{
																	"aus01",
																	"aus02",
																	"aus03",
																	"aus04",
																	"aus05",
																	"aus06",
																	"aus07",
																	"aus08",
																	"aus09",
																	"aus10",
																	"gre01",
																	"gre02",
																	"gre03",
																	"gre04",
																	"gre05",
																	"gre06",
																	"gre07",
																	"gre08",
																	"gre09",
																	"gre10",
																	"cor09",
																	"cor10",
																	"cor01",
																	"cor02",
																	"cor03",
																	"cor04",
																	"cor05",
																	"cor06",
																	"cor07",
																	"cor08",
																};



	/// <summary>
	/// String-table ids returned by getTrackSurfaceDescriptionId; several tracks share an id.
	/// </summary>
	private static readonly int[] s_surfaceTypeDescriptionIds = new[]
	{
		301,			// Aus01
		301,			// Aus02
		301,			// Aus03
		291,			// Aus04
		292,			// Aus05
		290,			// Aus06
		291,			// Aus07
		292,			// Aus08
		301,			// Aus09
		301,			// Aus10
		301,			// Gre01
		301,			// Gre02
		301,			// Gre03
		301,			// Gre04
		301,			// Gre05
		301,			// Gre06
		301,			// Gre07
		301,			// Gre08
		301,			// Gre09
		301,			// Gre10
		302,			// Ita01
		302,			// Ita02
		302,			// Fra01
		302,			// Fra02
		302,			// Fra03
		302,			// Fra04
		302,			// Fra05
		302,			// Fra06
		302,			// Fra09
		302				// Fra10
	};

	/// <summary>
	/// String-table ids returned by getTrackDistanceId. The Ita ids (514, 515) come after the Fra
	/// ids in numbering, though the Ita entries come first in this array.
	/// </summary>
	private static readonly int[] s_trackLengthIds = new[]
	{
		486,			// Aus01
		487,			// Aus02
		488,			// Aus03
		489,			// Aus04
		490,			// Aus05
		491,			// Aus06
		492,			// Aus07
		493,			// Aus08
		494,			// Aus09
		495,			// Aus10
		496,			// Gre01
		497,			// Gre02
		498,			// Gre03
		499,			// Gre04
		500,			// Gre05
		501,			// Gre06
		502,			// Gre07
		503,			// Gre08
		504,			// Gre09
		505,			// Gre10
		514,			// Ita01
		515,			// Ita02
		506,			// Fra01
		507,			// Fra02
		508,			// Fra03
		509,			// Fra04
		510,			// Fra05
		511,			// Fra06
		512,			// Fra09
		513				// Fra10
	};

	/// <summary>
	/// Enum values double as array indices, so a new track must be inserted here and at the same
	/// position in every table.
	/// </summary>
	public enum track_type
	{
		// Australian tracks.
		TRACK_AUS_01,
		TRACK_AUS_02,
		TRACK_AUS_03,
		TRACK_AUS_04,
		TRACK_AUS_05,
		TRACK_AUS_06,
		TRACK_AUS_07,
		TRACK_AUS_08,
		TRACK_AUS_09,
		TRACK_AUS_10,

		// Greek tracks.
		TRACK_GRE_01,
		TRACK_GRE_02,
		TRACK_GRE_03,
		TRACK_GRE_04,
		TRACK_GRE_05,
		TRACK_GRE_06,
		TRACK_GRE_07,
		TRACK_GRE_08,
		TRACK_GRE_09,
		TRACK_GRE_10,

		// Italian tracks.
		TRACK_ITA_01,
		TRACK_ITA_02,

		// French tracks.
		TRACK_FRA_01,
		TRACK_FRA_02,
		TRACK_FRA_03,
		TRACK_FRA_04,
		TRACK_FRA_05,
		TRACK_FRA_06,
		TRACK_FRA_09,
		TRACK_FRA_10,

		/// <summary>
		/// TRACK_COUNT (30) bounds every lookup and loop. TRACK_INVALID (31) is above it, so a
		/// getter given it returns the TRACK_AUS_01 entry.
		/// </summary>
		TRACK_COUNT,
		TRACK_INVALID,
	}

	public static void Initialise()
	{

	}

	/// <summary>
	/// Country atlas name for a track; an out-of-range id returns the first entry, Aus.
	/// </summary>
	public static string GetCountryAtlasFeAssettName(track_type track_id)
	{
		if (track_id < TrackManager.track_type.TRACK_COUNT )
		{
			return( track_country_atlas[(int)track_id] );
		}
		else
		{
			if (DebugLite.m_chatty)
			{
				DebugLite.LogError("TrackManager: Error getting name from this trackId: " + track_id.ToString());
			}
			return( track_country_atlas[0] );
		}
	}

	public static string GetTrackFeAssettName(track_type track_id)
	{
		if (track_id < TrackManager.track_type.TRACK_COUNT )
		{
			return( track_fe_mapping_names[(int)track_id] );
		}
		else
		{
			if (DebugLite.m_chatty)
			{
				DebugLite.LogError("TrackManager: Error getting name from this carId: " + track_id.ToString());
			}
			return( track_fe_mapping_names[0] );
		}
	}

	public static string getTrackName(track_type track_id)
	{
		if (track_id < TrackManager.track_type.TRACK_COUNT)
		{
			return (track_names[(int)track_id]);
		}
		else
		{
			if(DebugLite.m_chatty)
			{
				DebugLite.LogError("TrackManager: Error getting name from this trackId: " + track_id.ToString());
			}
			return (track_names[0]);
		}
	}

	/// <summary>
	/// Linear search over the names. "Gre03" returns TRACK_GRE_03, while "gre03" or an unknown
	/// string returns TRACK_INVALID.
	/// </summary>
	public static track_type getTrackId(string track_str)
	{
		for (int i = 0; i < (int)TrackManager.track_type.TRACK_COUNT; i++) 
		{
			if (track_str == track_names[i]) 
			{
				return (track_type)i;
			}
		}

		if(DebugLite.m_chatty)
		{
			DebugLite.LogError("TrackManager: Error getting id from this track string: " + track_str);
		}
		return (track_type.TRACK_INVALID);
	}

	public static int getTrackSurfaceDescriptionId(track_type track_id)
	{
		if ( track_id < track_type.TRACK_COUNT )
		{
			return s_surfaceTypeDescriptionIds[(int) track_id];
		}
		else
		{
			if(DebugLite.m_chatty)
			{
				DebugLite.LogError("TrackManager: Error getting surface description from this trackId: " + track_id.ToString());
			}

			return s_surfaceTypeDescriptionIds[(int) track_type.TRACK_AUS_01];
		}
	}

	public static int getTrackDistanceId(track_type track_id)
	{
		if ( track_id < track_type.TRACK_COUNT )
		{
			return s_trackLengthIds[(int) track_id];
		}
		else
		{
			if(DebugLite.m_chatty)
			{
				DebugLite.LogError("TrackManager: Error getting distance from this trackId: " + track_id.ToString());
			}

			return s_trackLengthIds[(int) track_type.TRACK_AUS_01];
		}
	}

	/// <summary>
	/// Both overloads return true for every input, so GetAllUnlockedTracks yields the same list as
	/// GetAllTracks.
	/// </summary>
	public static bool IsThisTrackUnlocked( string track_name )
	{
		return true;
	}

	public static bool IsThisTrackUnlocked( track_type track_id )
	{
		return true;
	}

	/// <summary>
	/// Walks the enum from TRACK_AUS_01 up to TRACK_COUNT and keeps the ids the unlock check
	/// accepts.
	/// </summary>
	public static track_type[] GetAllUnlockedTracks()
	{
		List<TrackManager.track_type> local_track_array = new List<TrackManager.track_type>();
		for (track_type i = TrackManager.track_type.TRACK_AUS_01; i < TrackManager.track_type.TRACK_COUNT; i++) 
		{
			if( IsThisTrackUnlocked( i ) )
			{
				local_track_array.Add(i);
			}
		}

		return( local_track_array.ToArray() );
	}

	/// <summary>
	/// Returns all 30 ids in enum order.
	/// </summary>
	public static track_type[] GetAllTracks()
	{
		List<TrackManager.track_type> local_track_array = new List<TrackManager.track_type>();
		for (track_type i = TrackManager.track_type.TRACK_AUS_01; i < TrackManager.track_type.TRACK_COUNT; i++) 
		{
			local_track_array.Add(i);
		}
		
		return( local_track_array.ToArray() );
	}
}
