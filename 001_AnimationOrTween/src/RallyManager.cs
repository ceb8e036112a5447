/*
 * Static registry of rallies and their best times. Initialise reads RallyContents.csv from
 * Resources: one header line, then a rally id and six track names per row, kept in file order. It
 * then loads personal best times from PBTimes.txt under the data path, one per line in rally
 * order, and pads with zeros up to the rally count. A rally's number is its row index, which also
 * indexes the name, reward and flag tables. Initialise appends without clearing, so each call adds
 * the entries again.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;

public class RallyManager
{
	/// <summary>
	/// One CSV row: the rally id string and its six stages, resolved through
	/// TrackManager.getTrackId.
	/// </summary>
	private struct Rally
	{
		public string m_id;
		public TrackManager.track_type[] m_stage_list;
	}
	
	private static List<Rally> m_entries = new List<Rally>();
	
	private static List<float> m_pbTimes = new List<float>();
	
	public static void Initialise()
	{
		string fileName = "Data/RallyContents.csv";
		TextAsset txt = (TextAsset)Resources.Load(fileName, typeof(TextAsset));
		StringReader textReader = new StringReader(txt.text);
		
		// get rid of the first line
		string contentsString = textReader.ReadLine();
		contentsString = textReader.ReadLine();	
		while (contentsString != null)
		{
			string[] fields = CsvReader.ParseCsvRow(contentsString);

			Rally r = new Rally();
			
			r.m_id = fields[0];
			r.m_stage_list = new TrackManager.track_type [6];
			// Each row needs at least seven fields, because the stage count is fixed at six.
			for (int i = 0; i < 6; i++)
			{
				r.m_stage_list[i] = TrackManager.getTrackId(fields[1+i]);
			}
			
			m_entries.Add(r);
			
			contentsString = textReader.ReadLine();
		}
		
		string ptPath = GameManager.GetDataPath() + "/PBTimes.txt";
		int readIdx = 0;
		// Parses the first field of each line with the invariant culture, matching SaveBestTimes,
		// so the decimal point reads the same on any locale. Lines beyond the rally count are kept
		// as extra times.
		if(File.Exists(ptPath))
		{
			StreamReader reader = new StreamReader(ptPath);
			contentsString = reader.ReadLine();
			while (contentsString != null)
			{
				string[] fields = CsvReader.ParseCsvRow(contentsString);
				
				float pb = Single.Parse(fields[0], System.Globalization.CultureInfo.InvariantCulture);
				
				m_pbTimes.Add(pb);
				
				contentsString = reader.ReadLine();
				
				readIdx++;
			}
			reader.Close();
		}
		
		// if we didn't read any pb times, add zeros
		for (int i = readIdx; i < m_entries.Count; i++)
		{
			// Adds one zero per rally without a stored time; 6 rallies and 4 stored times add two
			// zeros, so every rally number indexes m_pbTimes.
			m_pbTimes.Add(0.0f);	
		}
		
	}
	
	// Rally data has to be added in the Corresponding Order in the Rally data file
    // e.g. RallyContents.csv in Data folder
    // Adding the rallies in the wrong order can led to errors
    public const int MAX_NUM_RALLY = 100; //100 should be the max number of rallies.
	
	// This function is to get Rally Code String: GREECE, CORSICA...
	// in case the rallies are in other order it will return the Rally name in String format.
	public static string GetRallyIdString(int rally_Id)
	{
		// rally_Id is the CSV row index. Ids past the list return an empty string and log an error
		// only in chatty mode.
		if(rally_Id < m_entries.Count)
		{
			return m_entries[rally_Id].m_id;
		}
		else
		{
			if(DebugLite.m_chatty)
			{
				DebugLite.LogError("RallyManager: Error getting Id String from this Rally Id Number: " + rally_Id);
			}
			return string.Empty;
		}
	}
	// String ids of the "long" Rally Text Strings
	// Mainly used in the Menu and in the Leader Board
	private static readonly int[] s_rallyLongNameStringIds = 
	{
		529,
		530,
		531,
		532,
		533,
		534,
	};

	// String ids of the "short" Rally Text Strings: "Rally de Portugal"
	// Mainly used in movies
	private static readonly int[] s_rallyShortNameStringIds = 
	{
		539,
		540,
		541,
		542,
		543,
		544
	};

	// Reward names, in the same order as the short name string ids
	private static readonly string[] s_rallyRewardNames = 
	{
		"Australia1",
		"Australia2",
		"Greece1", 
		"Greece2",
		"Corsica1",
		"Corsica2"
	};

	// Flag texture names
	private static readonly string[] s_flagNames =
	{
		"flag_aus_01",
		"flag_aus_02",
		"flag_gre_01",
		"flag_gre_02",
		"flag_fra_01",
		"flag_fra_02",
	};

	/// <summary>
	/// The index goes into s_rallyLongNameStringIds, so the CSV rows and this table have to line up
	/// one to one.
	/// </summary>
	public static string GetRallyLongTextString(int rally_Id)
	{
		if(rally_Id < m_entries.Count)
		{
			return StringTable.Get (s_rallyLongNameStringIds [rally_Id]);
		}
		else
		{
			if(DebugLite.m_chatty)
			{
				DebugLite.LogError("RallyManager: Error getting Id String from this Rally Id Number: " + rally_Id);
			}
			return string.Empty;
		}
	}

	public static string GetRallyShortTextString(int rally_Id)
	{
		if(rally_Id < m_entries.Count)
		{
			return StringTable.Get(s_rallyShortNameStringIds[rally_Id]);
		}
		else
		{
			if(DebugLite.m_chatty)
			{
				DebugLite.LogError("RallyManager: Error getting Id String from this Rally Id Number: " + rally_Id);
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// Reward names and short-name ids share positions, so Greece2 at index 3 maps to the fourth
	/// short string. An unknown reward returns the reward name itself instead of an empty string.
	/// </summary>
	public static string GetRallyShortTextStringFromRewardString(string rewardName)
	{
		for (int i = 0; i < s_rallyRewardNames.Length; i++)
		{
			if (rewardName == s_rallyRewardNames[i] && i < s_rallyShortNameStringIds.Length)
			{
				return StringTable.Get(s_rallyShortNameStringIds[i]);
			}
		}

		if(DebugLite.m_chatty)
		{
			DebugLite.LogError("RallyManager: Error getting Id String from this Rally reward: " + rewardName);
		}
		return rewardName;
	}

	/// <summary>
	/// The literal string null returns -1 without logging, and an unknown id returns -1 after a
	/// chatty log. If ids repeat, the first row wins.
	/// </summary>
	public static int GetRallyId(string rally_Id_str)
	{
		if(rally_Id_str != "null")
		{
			for(int i= 0; i < m_entries.Count; ++i)
			{
				if(rally_Id_str == m_entries[i].m_id)
				{
					return i;
				}
			}
			if(DebugLite.m_chatty)
			{
				DebugLite.LogError("RallyManager: Error getting id from this Rally string: " + rally_Id_str);
			}
		}
		return -1;
	}

	// This function let you know if the track_id is in the Rally "rally_id"
	public static bool IsThisTrackInThisRally(int rally_id, TrackManager.track_type track_id, ref int trackIdinRally)
	{
		if(rally_id < m_entries.Count)
		{
			for(int i = 0; i < m_entries[rally_id].m_stage_list.Length; ++i)
			{
				if(track_id == m_entries[rally_id].m_stage_list[i])
				{
					trackIdinRally = i;
					return true;
				}
			}
		}
		return false;
	}

	public static int[] GetAllRallies()
	{
		int[] allRallies = new int[m_entries.Count] ;
		
		for (int i = 0; i < allRallies.Length; ++i)
		{
			allRallies[i] = i;
		}		
		return allRallies;
	}

	public static int GetRallyNumber()
	{
		return  m_entries.Count;
	}

	/// <summary>
	/// Makes two passes: the first counts unlocked rallies to size the array, and the second fills
	/// it with their numbers in file order. The index bound keeps the second pass inside the array
	/// even if it finds more unlocked rallies than the first.
	/// </summary>
	public static int[] GetAllUnlockedRallies()
	{
		int num_rallies_unlocked = 0;
		for(int i = 0; i < m_entries.Count; ++i)
		{
			if(!UnlockManager.IsLocked(UnlockManager.unlock_type.UNLOCK_RALLY, m_entries[i].m_id))
			{
				num_rallies_unlocked++;
			}
		}

		int[] allUnlockedRallies = new int[num_rallies_unlocked] ;

		int index = 0;
		for (int i = 0; i < m_entries.Count && index < allUnlockedRallies.Length; ++i)
		{
			if(!UnlockManager.IsLocked(UnlockManager.unlock_type.UNLOCK_RALLY, m_entries[i].m_id))
			{
				allUnlockedRallies[index] = i;
				index++;
			}
		}		
		return allUnlockedRallies;
	}

	/// <summary>
	/// Scans rallies in order and reports the first one that contains the track; both ref values
	/// stay unchanged when it returns false.
	/// </summary>
	public static bool ObtainRallyWithThisTrackId(TrackManager.track_type trackId, ref int rallyId, ref int trackIdinRally)
	{
		int trackInRallyId = 0;
		for(int i = 0; i < m_entries.Count; ++i)
		{
			if(IsThisTrackInThisRally(i, trackId, ref trackInRallyId))
			{
				rallyId = i;
				trackIdinRally = trackInRallyId;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns a fresh array copied from the stored stage list, or null for ids past the list.
	/// </summary>
	public static TrackManager.track_type[] GetTracks(int rally_id)
	{
		if(rally_id < m_entries.Count)
		{
			int stage_count = m_entries[rally_id].m_stage_list.Length;
			TrackManager.track_type[] tracks = new TrackManager.track_type[stage_count];
			for(int i = 0; i < stage_count; ++i)
			{
				tracks[i] = m_entries[rally_id].m_stage_list[i];
			}
			return tracks;
		}
		return null;
	}
	#region PB management in Rally
	/// <summary>
	/// Reads from m_pbTimes, which Initialise pads to the rally count; 0 means either no stored
	/// time or an id past the list.
	/// </summary>
	public static float GetRallyBestTime(int rally_id)
	{
		if(rally_id < m_pbTimes.Count)
		{
			return m_pbTimes[rally_id];
		}
		return 0;
	}
	
	/// <summary>
	/// Ignores out-of-range ids. A new time stays in memory until SaveBestTimes runs.
	/// </summary>
	public static void SetRallyBestTime(float time, int rally_id)
	{
		if(rally_id < m_pbTimes.Count)
		{
			m_pbTimes[rally_id] = time;
		}
	}
	#endregion
	
	/// <summary>
	/// Both branches start an empty file. It writes one invariant-culture time per line in rally
	/// order, the format Initialise reads back.
	/// </summary>
	public static void SaveBestTimes()
	{
		string ptPath = GameManager.GetDataPath()  + "/PBTimes.txt";
		
		StreamWriter writer;
		if(!File.Exists(ptPath))
		{
			writer = File.CreateText(ptPath);
		}
		else
		{
			writer = new StreamWriter(ptPath, false);
		}
		
		for (int i = 0; i < m_pbTimes.Count; i++)
		{
			writer.WriteLine(m_pbTimes[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
		
		writer.Close();
	}
	
	/// <summary>
	/// Checks the id against the six flag names rather than the CSV row count, and always logs on
	/// failure, not only in chatty mode.
	/// </summary>
	public static string GetFlagName(int rally_Id)
	{
		if(rally_Id < s_flagNames.Length)
		{
			return s_flagNames[rally_Id];
		}
		else
		{
			DebugLite.LogError("RallyManager: Error getting GetFlagName from this Rally Id Number: " + rally_Id);
			return string.Empty;
		}
	}
}
