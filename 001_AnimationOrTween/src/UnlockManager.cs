using System;
using UnityEngine;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Holds unlock state for championships, rallies and cars. It is read from and written to CSV rows
/// of the form "Category,Content,Status".
/// </summary>
public class UnlockManager
{
	/// <summary>
	/// Indexed by (int)unlock_type. These are the Category strings in the CSV, so the order must
	/// match the enum.
	/// </summary>
	private static readonly string[] m_unlock_str = {
	                                                    "Championship",
	                                                    "Rally",
	                                                    "Car",
	};

	/// <summary>
	/// A struct, so list reads give copies. A change must be written back into m_entries, as
	/// LockMethod does.
	/// </summary>
	private struct Unlockable
	{
		public UnlockManager.unlock_type	m_type;
		public string                       m_id_str;
		public bool                         m_lock;
		
		public void SetLock(bool new_lock)
		{
			m_lock = new_lock;
		}
	}

	public enum unlock_type
	{
		UNLOCK_CH,
		UNLOCK_RALLY,
        UNLOCK_CAR,

		UNLOCK_COUNT,
		UNLOCK_INVALID
	}
	
	private static List<UnlockManager.Unlockable> m_entries = new List<UnlockManager.Unlockable>();
	/// <summary>
	/// Status column values, compared case-sensitively. "TRUE" means unlocked and "FALSE" means
	/// locked.
	/// </summary>
	private static readonly string g_unlocked_element = "TRUE";
	private static readonly string g_locked_element   = "FALSE";

	public static bool m_debug_unlock_all = false;

	private static int m_initial_unlock_elem = 0;
	private static float m_unlocked_percentage = 0.0f;

	public static void Initialise()
	{
		InitialiseDefaultUnlockedElem();
		LoadCurrentContent();
	}

	/// <summary>
	/// Counts rows of the starting content with Status "TRUE". UpdatePercentageUnlocked removes
	/// these from both sides of its ratio.
	/// </summary>
	private static void InitialiseDefaultUnlockedElem()
	{
		// Read list from file (resources). Doing it for file but also for Resources (android).
		string res_path = "Data/StartingContent.csv";
		TextAsset resource = (TextAsset) Resources.Load( res_path, typeof(TextAsset) );
		
		// File location checking.
		TextReader tr;
		if( resource == null )
		{
			tr = new StreamReader( res_path );
			if( tr == null )
			{
				DebugLite.Log("UnlockManager: Error reading file: " + res_path);
			}
		}
		else
		{
			tr = new StringReader( resource.text );
		}
		
		// Process the file Header.
		string line = tr.ReadLine();
		
		// Process our special empty lines.
		line = tr.ReadLine();
		
		// New read mechanism.
		// Given our beauty special content item cell, we need to use CsvReader sample code.
		m_initial_unlock_elem = 0;
		// Only the header is skipped: the line read just before is the first row handled here.
		// Every row needs at least three columns, or the [2] index throws.
		while( line != null )
		{
			string[] native_elements = CsvReader.ParseCsvRow( line );
			
			if( g_unlocked_element == native_elements[2] )
			{
				m_initial_unlock_elem++;
			}
			
			line = tr.ReadLine();
		}
	}

	/// <summary>
	/// Sets m_lock to !locking, so Unlock (locking true) clears the lock and Lock (false) sets it.
	/// The type and exact, case-sensitive id must match, and only the first match changes.
	/// </summary>
	private static bool LockMethod( unlock_type type, string id, bool locking )
	{
		// Find the Unlockable with this type and id.
		for (int i=0; i<m_entries.Count; i++)
		{
			if (m_entries[i].m_type==type)
			{
				if (id==m_entries[i].m_id_str)
				{
					// Copy, modify, write back, because Unlockable is a struct.
					UnlockManager.Unlockable local_unlo = m_entries[i];
					local_unlo.SetLock( !locking );
					m_entries[i] = local_unlo;
					
					return true;
				}
			}
		}
		
		DebugLite.LogError("UnlockManager: Error getting id from this unlock item with this type: " + m_unlock_str[(int)type] + " and this id: " + id);
		return (false);
	}

	public static bool Lock( unlock_type type, string id )
	{
		// Trivial mandatory check.
		if (id.Length==0) 
		{
			return (false);
		}
		return( LockMethod( type, id, false ) );
	}

	public static bool Unlock( unlock_type type, string id )
	{
		// Trivial mandatory check.
		if (id.Length==0) 
		{
			return (false);
		}

		return( LockMethod( type, id, true ) );
	}

	// Check for locking. Will find the first match and returns its lock state.
	public static bool IsLocked( unlock_type type, string id )
	{
		// Trivial debug unlock test. Should never be hit in non-dev build.
		if( m_debug_unlock_all )
		{
			// The debug flag reports everything unlocked, ignoring stored entries.
			return( false );
		}

		// Trivial mandatory check.
		if (id.Length==0) 
		{
			return (false);
		}

		// Unlike LockMethod, the id match here ignores case.
		for (int i=0; i<m_entries.Count; i++)
		{
			if (m_entries[i].m_type==type)
			{
				if ( id.ToLower() ==m_entries[i].m_id_str.ToLower() )
				{
					return( m_entries[i].m_lock );
				}
			}
		}
		
		if(DebugLite.m_chatty)
		{
			DebugLite.Log("UnlockManager: Error getting id from this unlock item with this type: " + m_unlock_str[(int)type] + " and this id: " + id.ToString());
		}
		// Items with no entry are reported as locked.
		return (true);
	}

	// Should be called on game start.
	private static void LoadContentFromFile( string res_path )
	{
		// Read list from file (resources). Doing it for file but also for Resources (android).
		TextAsset resource = (TextAsset)Resources.Load(res_path, typeof(TextAsset));

		// File location checking.
		TextReader tr;
		// Without a TextAsset, res_path is opened as a plain file path. The saved file under the
		// data path is read this way.
		if (resource == null)
		{
			tr = new StreamReader(res_path);
			if (tr == null)
			{
				if( DebugLite.m_chatty )
				{
					DebugLite.Log("UnlockManager: Error reading file: " + res_path);
				}
			}
		}
		else
		{
			tr = new StringReader(resource.text);
		}

		// Process the file Header.
		string line = tr.ReadLine(); 

		// Process our special empty lines.
		line = tr.ReadLine(); 
		
		// New read mechanism.
		// Given our beauty special content item cell, we need to use CsvReader sample code.
		while( line != null )
		{
			string[] native_elements = CsvReader.ParseCsvRow( line );
			
			UnlockManager.Unlockable local_unlo = new Unlockable();
			// An unknown Category becomes UNLOCK_INVALID, which no lookup by a real type will
			// match.
			local_unlo.m_type		= getUnlocktypeId(native_elements[0]);
			local_unlo.m_id_str		= native_elements[1];
            // Only an exact "FALSE" loads as locked. Any other status loads as unlocked.
            local_unlo.m_lock		= (g_locked_element == native_elements[2]);

			// Rows are appended and m_entries is never cleared, so a second load adds duplicates
			// that lookups shadow with the first match.
			m_entries.Add( local_unlo );
			
			line = tr.ReadLine();
		}

		tr.Close();
		tr = null;
	}

	// Should be called in order to load mem from defaults, prior to attempt to launch load from local file.
	public static void LoadDefaultContent()
	{
		string res_path = "Data/StartingContent.csv";
		LoadContentFromFile(res_path);
	}

	public static void LoadCurrentContent()
	{
		// Path to our Edited-Save File.
		string res_path = GameManager.GetDataPath() + "/CurrentContents.csv";

		// On First launch or after TCR/Debug/Clean, we need to create the user CsvFile.
		if ( !File.Exists(res_path) )
		{
			// On the default path, every entry is in its starting state, so the percentage is 0
			// and needs no recompute.
			LoadDefaultContent();
			
			SaveCurrentContent();
		}
		else
		{
			LoadContentFromFile(res_path);

			// Request video unlocked percentage update (needed for top-bar)
			UnlockManager.UpdatePercentageUnlocked();
		}
	}


	/// <summary>
	/// Rewrites the whole file. The column order and status strings must match what
	/// LoadContentFromFile parses.
	/// </summary>
	public static void SaveCurrentContent()
	{
		string res_path = GameManager.GetDataPath() + "/CurrentContents.csv";;
		StreamWriter tw;
		if (!File.Exists(res_path))
		{
			tw = File.CreateText(res_path);
		}
		else
		{
			tw = new StreamWriter(res_path, false);
		}

		string local_str = "Category,Content,Status";
		tw.WriteLine(local_str);
		for (int i = 0; i < m_entries.Count; i++)
		{
			local_str = m_unlock_str[(int)m_entries[i].m_type] + ",";
			local_str += m_entries[i].m_id_str + ",";
			local_str += m_entries[i].m_lock ? g_locked_element : g_unlocked_element;

			tw.WriteLine(local_str);			
		}

		tw.Close();
	}


	private static unlock_type getUnlocktypeId(string unlock_str)
	{
		for (int i = 0; i < m_unlock_str.Length; i++)
		{
			if (unlock_str == m_unlock_str[i])
			{
				return (unlock_type)i;
			}
		}

		if(DebugLite.m_chatty)
		{
			DebugLite.LogError("UnlockManager: Error getting id from this unlock string: " + unlock_str);
		}
		return (unlock_type.UNLOCK_INVALID);
	}


	/// <summary>
	/// First place receives both the first-place and the finish rewards. An empty reward id is
	/// skipped, because Unlock returns false on an empty id.
	/// </summary>
	public static void RewardsCompletedChampionship( int ch_id, int position )
	{
		ChampionshipManager.Championship ch = ChampionshipManager.GetChampionship( ch_id );

		if ( position==1 ) 
		{
			Unlock(unlock_type.UNLOCK_CH,    ch.m_FirstPlaceChampReward);
			Unlock(unlock_type.UNLOCK_CAR,   ch.m_FirstPlaceCarReward);
			Unlock(unlock_type.UNLOCK_RALLY, ch.m_FirstPlaceStagesReward);

		}
		Unlock(unlock_type.UNLOCK_CH,    ch.m_FinishChampReward);
		Unlock(unlock_type.UNLOCK_CAR,   ch.m_FinishCarReward);
		Unlock(unlock_type.UNLOCK_RALLY, ch.m_FinishStagesReward);

		UpdatePercentageUnlocked();
	}

	/// <summary>
	/// Example: 50 entries with 10 unlocked at start gives a denominator of 40. With 20 unlocked
	/// now, (20-10)*100/40 = 25. If every entry starts unlocked, the float division is by zero and
	/// the result is not finite.
	/// </summary>
	public static void UpdatePercentageUnlocked()
	{
		float original_lock_amount     = (float)m_entries.Count - (float)m_initial_unlock_elem;
		float current_unlocked_content = 0.0f - (float)m_initial_unlock_elem;
		for( int i = 0; i < m_entries.Count; ++i )
		{
			if( m_entries[i].m_lock == false )
			{
				current_unlocked_content += 1.0f;
			}
		}

		m_unlocked_percentage = (current_unlocked_content * 100.0f) / original_lock_amount;
	}

	public static float GetPercentageUnlocked()
	{
		return m_unlocked_percentage;
	}
}
