/*
 * Loads championship definitions from a CSV resource into a static list and serves lookups by
 * index or by id string. Initialise must run before any other call. It reads the optional saved
 * best positions from ChPositions.txt, then parses each CSV row after the header into a
 * Championship, pairing the nth row with the nth saved position. Rally and car names in the rows
 * are resolved through RallyManager and CarManager during loading. UpdateNewChampionshipPosition
 * changes positions only in memory; SavePersistentChPositions writes them back one per line in
 * list order, the same format Initialise reads.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChampionshipManager {
  
  public enum champ_best_end
  {
    NOT_FINISHED,
    FINISHED_NOT_FIRST,
    FINISHED_FIRST,
    LOCKED
  };

  /// <summary>
  /// Upper bound for a saved position read from ChPositions.txt. Values outside 0..100 are logged
  /// but still used.
  /// </summary>
  public const int MAX_NUM_CHAMPIONSHIP = 100;
  /// <summary>
  /// Position meaning "no result yet". Lower is better, and 0 is first place.
  /// </summary>
  public const int g_default_Pos = 100;

  /// <summary>
  /// One parsed CSV row. m_position is zero-based (0 is first), and g_default_Pos means no result
  /// has been recorded.
  /// </summary>
  public struct Championship
  {
    public string m_id;
    public string m_name;
    public int m_RepairMinutes;
    public CarManager.car_class m_CarClass;
    /// <summary>
    /// Rally ids from RallyManager.GetRallyId, in CSV column order, with at most ten.
    /// </summary>
    public int[] m_rally_list;
    public string m_FinishChampReward;
    public string m_FinishCarReward;
    public string m_FinishStagesReward;
    public string m_FirstPlaceCarReward;
    public string m_FirstPlaceChampReward;
    public string m_FirstPlaceStagesReward;

    //data read from another file
    public string m_FirstPlaceCarRewardDisplay;
    public string m_FinishCarRewardDisplay;
    public int m_stringNameId;
    public int m_stringDescriptionId;
    public int m_stringUnlockDescriptionId;
    public int m_position;
    public float m_difficultyAddition;
  };

  /// <summary>
  /// Indexed by load order. This index is the championship id used by every int-based method, and
  /// it also fixes the line order of ChPositions.txt.
  /// </summary>
  private static List<Championship> m_entries = new List<Championship>();

  private static readonly string g_null_str = "null";

    public static void Initialise()
    {
        string csvFilename = "Data/ChampionshipContents.csv";

        // The CSV must be present as a TextAsset; its text is then read line by line from memory.
        UnityEngine.TextAsset bindata = (TextAsset)Resources.Load(csvFilename, typeof(TextAsset));

        System.IO.StringReader reader = new System.IO.StringReader(bindata.text);
        string csvLine = reader.ReadLine();

        //Skip the first line, because contains just titles with no use
        csvLine = reader.ReadLine();

        //Read the championship position from the file named ChPositions.txt in the same directory as highscores.txt
        //Store all the positions in local list called ChPosition
        string chAchievementsPath = GameManager.GetDataPath() + "/ChPositions.txt";
        System.Collections.Generic.List<int> ChPosition = new System.Collections.Generic.List<int>();
        if (System.IO.File.Exists(chAchievementsPath))
        {
            System.IO.StreamReader chAchievements = new System.IO.StreamReader(chAchievementsPath);
            string line = chAchievements.ReadLine();

            while (line != null)
            {
                string[] split_into_comma = CsvReader.ParseCsvRow(line);
                // Only the first field of each saved line is used, parsed with the invariant
                // culture; a non-numeric line throws here.
                int playerPosition = System.Int32.Parse(split_into_comma[0], System.Globalization.CultureInfo.InvariantCulture);
                ChPosition.Add(playerPosition);

                // An out-of-range value is logged but has already been added to the list.
                if (playerPosition < 0 || playerPosition > MAX_NUM_CHAMPIONSHIP)
                {
                    DebugLite.LogError("ChampionshipManager: Positions read from ChPositions are wrong.");
                }

                line = chAchievements.ReadLine();
            }
            chAchievements.Close();
        }

        int ChPositionIndex = 0;
        while (csvLine != null)
        {
            var row = CsvReader.ParseCsvRow(csvLine);

            //create a championship object and try to read from the list, if nothing will parse to 0
            Championship ch;
            ch = new Championship();
            ch.m_id = row[0];
            ch.m_name = row[1];

            // Column layout: 0 id, 1 name, 2 repair minutes, 3 car class, 4-13 up to ten rally
            // names, 14-19 rewards, 20-22 string-table ids, 23 difficulty addition.
            ch.m_RepairMinutes = System.Int32.Parse(row[2]);
            ch.m_CarClass = CarManager.GetCarClassId(row[3]);

            int RallyCount = 0;
            // Rallies are read until the first "null" cell in columns 4-13, and anything after
            // that cell is ignored; for example, R1,R2,null,R4 gives a two-rally list.
            for (var it = 4; it < 14; it++)
            {
                if (g_null_str != row[it])
                {
                    RallyCount++;
                }
                else
                {
                    break;
                }
            }
            ch.m_rally_list = new int[RallyCount];

            for (var it = 0; it < ch.m_rally_list.Length; it++)
            {
                ch.m_rally_list[it] = RallyManager.GetRallyId(row[4 + it]);
            }

            ch.m_FinishChampReward = ParseNullStr(row[14]);
            ch.m_FinishCarReward = ParseNullStr(row[15]);
            ch.m_FinishStagesReward = ParseNullStr(row[16]);
            ch.m_FirstPlaceChampReward = ParseNullStr(row[17]);
            ch.m_FirstPlaceCarReward = ParseNullStr(row[18]);
            ch.m_FirstPlaceStagesReward = ParseNullStr(row[19]);
            //construct official car name using the basic car name
            ch.m_FirstPlaceCarRewardDisplay = CarManager.GetOfficialCarNameFromBasicCarName(ch.m_FirstPlaceCarReward);
            ch.m_FinishCarRewardDisplay = CarManager.GetOfficialCarNameFromBasicCarName(ch.m_FinishCarReward);
            ch.m_stringNameId = System.Int32.Parse(row[20]);
            ch.m_stringDescriptionId = System.Int32.Parse(row[21]);
            ch.m_stringUnlockDescriptionId = System.Int32.Parse(row[22]);
            // Parsed with the invariant culture, so a dot decimal point reads the same in any
            // locale.
            ch.m_difficultyAddition = System.Single.Parse(row[23], System.Globalization.CultureInfo.InvariantCulture);

            // Positions are matched to rows purely by order: the nth saved line belongs to the nth
            // CSV row. Extra saved lines are ignored, and rows beyond the end of the file get
            // g_default_Pos.
            if (ChPositionIndex < ChPosition.Count)
            {
                //Get the ranking for this stage from the list of rankings from file
                ch.m_position = ChPosition[ChPositionIndex];
            }
            else
            {
                //no position stored in the file for this championship, so use the default place
                ch.m_position = g_default_Pos;
            }


            m_entries.Add(ch);

            csvLine = reader.ReadLine();

            ChPositionIndex++;
        }
    }

    //json import does not accept null string so we have to put none
    private static string ParseNullStr(string to_parse)
    {
        // Turns the "null" placeholder into an empty string; any other text passes through
        // unchanged.
        if (g_null_str == to_parse)
        {
            return string.Empty;
        }
        return to_parse;
    }

    private static int ParseNullInt(string to_parse)
    {
        if (g_null_str == to_parse)
        {
            return 0;
        }
        return System.Int32.Parse(to_parse);
    }
  
  public static string getChampionshipIdString(int ch_id)
  {
    // Ids at or past the end of the list log an error when chatty and return an empty string; the
    // getters below follow the same pattern, returning -1 for numeric results.
    if(ch_id < m_entries.Count)
    {
        return m_entries[ch_id].m_id;
    }

    if(DebugLite.m_chatty)
    {
      DebugLite.LogError("ChampionshipManager: Error getting Id String from this Championship Id Number: "+ch_id);
    }
    return string.Empty;

  }


    public static string getChampionshipNameString(int ch_id)
    {
        if (ch_id < m_entries.Count)
        {
            return StringTable.Get(m_entries[ch_id].m_stringNameId);
        }

        if (DebugLite.m_chatty)
        {
            DebugLite.LogError("ChampionshipManager: Error getting name String from this Championship Id Number: " + ch_id);
        }
        return string.Empty;

    }

    /// <summary>
    /// Finds the index for the id string, then returns the localised name through that entry's
    /// string-table id.
    /// </summary>
    public static string getChampionshipNameIdFromStringTableId(string strChName)
    {
        int index = getChampionshipId(strChName);

        if (index >= 0)
        {
            return StringTable.Get(m_entries[index].m_stringNameId);
        }

        if (DebugLite.m_chatty)
        {
            DebugLite.LogError("ChampionshipManager: Error getting name String from this Championship Id String: " + strChName);
        }
        return string.Empty;

    }
    public static int getChampionshipId(string ch_str_Id)
    {
        // The literal "null" skips the search entirely; a string that is not found returns -1.
        if (ch_str_Id != "null")
        {
            for (var i = 0; i < m_entries.Count; i++)
            {
                if (ch_str_Id == m_entries[i].m_id)
                {
                    return i;
                }
            }

            if (DebugLite.m_chatty)
            {
                DebugLite.LogError("ChampionshipManager: Error getting id from this Championship string: " + ch_str_Id);
            }
        }
        if (DebugLite.m_chatty)
        {
            DebugLite.LogError("ChampionshipManager: Null string: Error getting id from this Championship string: " + ch_str_Id);
        }

        return -1;
    }

    public static int getChampionshipNameId(int ch_id)
    {
        if (ch_id < m_entries.Count)
        {
            return m_entries[ch_id].m_stringNameId;
        }

        if (DebugLite.m_chatty)
        {
            DebugLite.LogError("ChampionshipManager: Error getting name String from this Championship Id Number: " + ch_id);
        }
        return -1;

    }

    public static int getChampionshipDescriptionId(int ch_id)
    {
        if (ch_id < m_entries.Count)
        {
            return m_entries[ch_id].m_stringDescriptionId;
        }

        if (DebugLite.m_chatty)
        {
            DebugLite.LogError("ChampionshipManager: Error getting Description String from this Championship Id Number: " + ch_id);
        }
        return -1;
    }
    public static int getChampionshipUnlockDescriptionId(int ch_id)
    {
        if (ch_id < m_entries.Count)
        {
            return m_entries[ch_id].m_stringUnlockDescriptionId;
        }

        if (DebugLite.m_chatty)
        {
            DebugLite.LogError("ChampionshipManager: Error getting Unlock description String from this Championship Id Number: " + ch_id);
        }
        return -1;
    }
    
    public static int getChampionshipCount()
    {
        return m_entries.Count;
    }

    public static int[] GetAllChampionships()
    {
        var allChampionships = new int[m_entries.Count];
        for (var it = 0; it < allChampionships.Length; it++)
        {
            allChampionships[it] = it;
        }
        return allChampionships;
    }

    public static int[] getUnlockedChampionships()
    {
        int count = 0;
        for (var it = 0; it < m_entries.Count; it++)
        {
            if (!UnlockManager.IsLocked(UnlockManager.unlock_type.UNLOCK_CH, m_entries[it].m_id))
            {
                count++;
            }
        }

        var unlockedChampionships = new int[count];
        int index = 0;
        for (var it = 0; it < m_entries.Count; it++)
        {
            if (!UnlockManager.IsLocked(UnlockManager.unlock_type.UNLOCK_CH, m_entries[it].m_id))
            {
                unlockedChampionships[index] = it;
                index++;
            }
        }

        return unlockedChampionships;
    }

    /// <summary>
    /// Returns positions within this championship's rally list, not rally ids; for example, rallies
    /// A, B, C with B locked give {0, 2}. Returns null for an id past the end of the list.
    /// </summary>
    public static int[] GetUnlockedRallies(int ch_id)
    {
        int count = 0;
        if (ch_id < m_entries.Count)
        {
            for (var it = 0; it < m_entries[ch_id].m_rally_list.Length; it++)
            {
                if (!UnlockManager.IsLocked(UnlockManager.unlock_type.UNLOCK_RALLY, RallyManager.GetRallyIdString(m_entries[ch_id].m_rally_list[it])))
                {
                    count++;
                }
            }

            var unlockedRallies = new int[count];
            int index = 0;
            for (var it = 0; it < m_entries[ch_id].m_rally_list.Length; it++)
            {
                if (!UnlockManager.IsLocked(UnlockManager.unlock_type.UNLOCK_RALLY, RallyManager.GetRallyIdString(m_entries[ch_id].m_rally_list[it])))
                {
                    unlockedRallies[index] = it;
                    index++;
                }
            }
            return unlockedRallies;
        }
        return null;
    }

  //main accessor, so we can accress any attribute of each championship
  public static Championship Getchampionship( string ch_id_string )
  {
    // An unknown id string gives -1, which GetChampionship turns into a default Championship.
    return GetChampionship(getChampionshipId(ch_id_string));
  }
  
  public static Championship GetChampionship(int ch_id)
  {

    if (ch_id >= 0 && ch_id < m_entries.Count)
    {
      return m_entries[ch_id];
     }
      
     if(DebugLite.m_chatty)
     {
       DebugLite.LogError("ChampionshipManager: Error accessing invalid championship ID: "+ch_id);
     }
      
     // The default struct has null strings, a null rally list and zeroed numbers.
     return new Championship();
  }

  
  //main accessor, so we can accress any attribute of each championship
  public static int[] GetRallies( int ch_id )
  {

    // Returns the stored array itself, so the caller shares it with the entry.
    if(ch_id < m_entries.Count)
    {
      return m_entries[ch_id].m_rally_list;
    }

    if(DebugLite.m_chatty)
    {
      DebugLite.LogError("ChampionshipManager: Error getting Id String from this Championship Id Number: "+ch_id);
    }
    
    return null;

  }

    public static string GetChampionshipRankingPositionString(int chId)
    {
        const int Championship_Place_Not_Computed_Tag = 100;

        //first make sure that the index is not gong to return an exception
        if (chId < m_entries.Count)
        {
            //if the place is not set, return the default one which it is offline
            if (m_entries[chId].m_position >= Championship_Place_Not_Computed_Tag)
            {
                return StringTable.Get(523) + " -";
            }

            //else return the position in the correct format
            int nPlace = m_entries[chId].m_position + 1;
            string sRank = string.Empty;
            switch (nPlace)
            {
                case 1:
                    sRank = " 1" + StringTable.Get(535);
                    break;
                case 2:
                    sRank = " 2" + StringTable.Get(536);
                    break;
                case 3:
                    sRank = " 3" + StringTable.Get(537);
                    break;
                default: sRank = " " + nPlace + StringTable.Get(538);
                    break;
            }

            return StringTable.Get(523) + sRank;
        }
        else
        {
            if (DebugLite.m_chatty)
            {
                DebugLite.LogError("ChampionshipManager: there has been an error with the amount of Championships in the ChPosition file");
            }
        }
        //in the end return nothing
        return string.Empty;
    }

    public static int GetChampionshipRankingPosition(int chId)
    {
        //first make sure that the index is not gong to return an exception
        if (chId < m_entries.Count)
        {
            return m_entries[chId].m_position;
        }
        else
        {
            if (DebugLite.m_chatty)
            {
                DebugLite.LogError("ChampionshipManager: there has been an error with the amount of Championships in the ChPosition file");
            }

            return -1;
        }
    }
	
    public static bool UpdateNewChampionshipPosition(int chId, int newPosition)
    {
        if (chId < m_entries.Count)
        {
			//we need to check the same as when we submit to leaderboard in the race completed screen, where first we check if
			//position is a better one
			if( m_entries[chId].m_position > newPosition)
			{
            // Championship is a struct, so the element must be copied, changed and written back;
            // assigning m_entries[chId].m_position directly does not compile for a List.
            Championship ch = m_entries[chId];
            ch.m_position = newPosition;
            m_entries[chId] = ch;
				return true;
			}
        }
		return false;
    }

    public static void SavePersistentChPositions()
    {

        // Writes one position per line in list order, replacing any existing file, which is the
        // layout Initialise reads back.
        string chAchievementsPath = GameManager.GetDataPath() + "/ChPositions.txt";
        System.IO.StreamWriter highscores;
        if (!System.IO.File.Exists(chAchievementsPath))
        {
            highscores = System.IO.File.CreateText(chAchievementsPath);
        }
        else
        {
            highscores = new System.IO.StreamWriter(chAchievementsPath, false);
        }
        for (var it = 0; it < m_entries.Count; it++)
        {
            highscores.WriteLine(m_entries[it].m_position.ToString());
        }
        highscores.Close();


    }

    public static champ_best_end GetChampionshipBestPosition(int ch_id)
    {
        if (ch_id < m_entries.Count)
        {
            // Lock status takes precedence over any stored position.
            if (UnlockManager.IsLocked(UnlockManager.unlock_type.UNLOCK_CH, m_entries[ch_id].m_id))
            {
                return champ_best_end.LOCKED;
            }

            if (m_entries[ch_id].m_position == 0)
            {
                return champ_best_end.FINISHED_FIRST;
            }
            // Positions 1..99 count as finished but not first. g_default_Pos and higher, as well
            // as negative values, fall through to NOT_FINISHED.
            if (m_entries[ch_id].m_position > 0 && m_entries[ch_id].m_position < g_default_Pos)
            {
                return champ_best_end.FINISHED_NOT_FIRST;
            }
        }
        return champ_best_end.NOT_FINISHED;
    }

    public static float GetChampionshipDifficultyAddifier(int ch_id)
    {
        // Out-of-range ids are clamped to the first or last entry; for example, with 5 entries, 9
        // reads entry 4 and -1 reads entry 0.
        ch_id = Mathf.Clamp(ch_id, 0, m_entries.Count - 1);

        return m_entries[ch_id].m_difficultyAddition;
    }
}
