using UnityEngine;
using System.IO;
using System.Text;
using System.Collections.Generic;

	
public static class StringTable 
{
	// enums

    public enum LANGUAGE{ //this is not an exhaustive list
		ENGLISH,
		FRENCH,
		ITALIAN,
		GERMAN,
		SPANISH,
		PORTUGUESE,
		LANGUAGE_DEFAULT
    }

	// Named rows of the string table; each value is the row's id in the CSV files.
	public enum eStr
	{
		CH008_Resume_champioship_ = 555,
		LABEL_YES,
		LABEL_NO,
		rally_resume,
		rally_new,
		LABEL_PRESS_SELECT,
		LABEL_car_performance_description_0_performance_level_info,
		LABEL_car_performance_description_1_performance_level_info,
		LABEL_car_performance_description_2_performance_level_info,
		LABEL_car_performance_description_3_performance_level_info,
		LABEL_car_performance_description_1_locked_vehicle_info,
		LABEL_car_performance_description_2_locked_vehicle_info,
		LABEL_car_performance_description_3_locked_vehicle_info,
		resume_no_saved_event,
		resume_saved_event_unreadable,
		resume_saved_event_not_resumable
	}

	// data
	static private List<string> m_entries = new List<string>();
	static public LANGUAGE m_languageSelect = LANGUAGE.LANGUAGE_DEFAULT;

	// operations
	public static void Initialise()
	{
	    // Read on every call but used only when no language has been selected.
	    string language = PlayerPrefs.GetString("YourLanguageKey");

	    string path;

	    switch (m_languageSelect)
	    {
	    	case LANGUAGE.ENGLISH:		path =	 "Data/string_table.csv"; break;
	    	case LANGUAGE.FRENCH:		path =	 "Data/string_table_FRA.csv"; break;
	    	case LANGUAGE.SPANISH:		path =	 "Data/string_table_SPA.csv"; break;
	    	case LANGUAGE.GERMAN:		path =	 "Data/string_table_GER.csv"; break;
			case LANGUAGE.ITALIAN:		path =	 "Data/string_table_ITA.csv"; break;
			case LANGUAGE.PORTUGUESE:	path =	 "Data/string_table_POR.csv"; break;
	    	// GetPathFromLanguage also sets m_languageSelect, so later calls take an explicit
	    	// branch.
	    	default:					path =   GetPathFromLanguage(language ); break;
		}

		TextAsset desc_file	= (TextAsset) Resources.Load(path, typeof(TextAsset));
		StringReader reader = new StringReader(desc_file.text);

		// skip first line (titles)
		string line = reader.ReadLine();
		// 2nd
		line = reader.ReadLine();
		if(line != null && line.Length == 0) // just to make sure we're not reading a blank line
		{
			line = reader.ReadLine();
		}

		// Slot 0 is filled so an id from the file equals its list index; ids must run 1, 2, 3 in
		// order.
		m_entries.Add("Empty Value");
		int index = 1;
		while(line != null)
		{
			string[] csvs = CsvReader.ParseCsvRow(line);
			// A row whose id differs is logged and not stored, while index still moves on. A
			// non-numeric id makes int.Parse throw.
			if(int.Parse(csvs[0]) == index )
			{	
				int singledoubquote = 0;
				// Collapses the CSV doubled quote into one, e.g. say ""hi"" becomes say "hi".
				singledoubquote = csvs[2].IndexOf("\"\"");
				while( singledoubquote != -1)
				{
					csvs[2] = csvs[2].Remove(singledoubquote,1);
					singledoubquote = csvs[2].IndexOf("\"\"",singledoubquote);
				}
				m_entries.Add(csvs[2]);
			}
			else
			{
				DebugLite.LogError("StringTable Initialiser got a problem with ids reading from String Table file:" + 
					"" + index + "-file_id:" + csvs[0]);
			}

			line = reader.ReadLine();
			// Only a single blank line is skipped each time.
			if(line != null && line.Length == 0)
			{
				line = reader.ReadLine();
			}				
			index++;
		}	
	}

	static string GetPathFromLanguage(string language)
	{

		string path;
		switch (language)
		{
		    case "en":
		    	m_languageSelect = LANGUAGE.ENGLISH;
		        path = "Data/string_table.csv";
		        break;
		    case "fr":
		    	m_languageSelect = LANGUAGE.FRENCH;
		        path = "Data/string_table_FRA.csv";
		        break;
		    case "es":
		    	m_languageSelect = LANGUAGE.SPANISH;
		        path = "Data/string_table_SPA.csv";
		        break;
		    case "de":
		    	m_languageSelect = LANGUAGE.GERMAN;
		        path = "Data/string_table_GER.csv";
		        break;
			case "it":
				m_languageSelect = LANGUAGE.ITALIAN;
				path = "Data/string_table_ITA.csv";
				break;
			case "br":
				m_languageSelect = LANGUAGE.PORTUGUESE;
				path = "Data/string_table_POR.csv";
				break;

		    // Unknown or empty codes load the English file but leave the selection at
		    // LANGUAGE_DEFAULT.
		    default:
		    	m_languageSelect = LANGUAGE.LANGUAGE_DEFAULT;
		        path = "Data/string_table.csv";
		        break;
		}

		return (path);
	}

	// Change the language within the game (this is why the string_table has to be dynamic like below)
	static public void ChangeLanguage(LANGUAGE newLanguage)
	{
		if(newLanguage != m_languageSelect)
		{
			// Initialise appends, so the old entries must go first.
			m_entries.Clear();
			m_languageSelect = newLanguage;
			Initialise();
			
		}
	}
	
	// when we have parameters to pass into the string
	public static string Get(int id,string[] str_params)
	{
		if(id >= m_entries.Count) return Get(id);
		return string.Format(Get(id),str_params); //replace the {0} and so forth with the string value
	}
	
	public static string Get(eStr id)
	{
		return Get((int)id);
	}

	// simple no parameters case
	public static string Get(int id)
	{
		if(id < m_entries.Count)
		{
			return m_entries[id]; //properly return the string
		}
		else
		{
			return "!" + id + ":{MISSING}"; //the {missing} is a placeholder to show this error; note the exclamation mark is to indicate something
		}
		
	}
	
	
}
