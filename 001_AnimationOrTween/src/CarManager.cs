/// <summary>
/// Maps between the car_type and car_class enums, their basic name strings, and several parallel
/// per-car tables: display model name, front-end asset name, and string-table ids for official
/// names. Every table is indexed by the enum value, so entries must stay in enum order, with one
/// entry for each value below CAR_COUNT or CAR_CLASS_COUNT. Lookups by enum fall back to the first
/// car or class, or to an empty string, when given a COUNT or INVALID value. Lookups by string
/// return the INVALID member. Unlock queries go through UnlockManager, using the basic car name as
/// the key.
/// </summary>
public class CarManager {
  
  public enum car_type
  {
    //Car Lineup stuff
    CAR_FOCUS1,
    CAR_IMPREZA1,
    CAR_LANCER1,
    CAR_STRATOS1,
    
    /// <summary>
    /// CAR_COUNT and CAR_INVALID sit after the real cars, so every "id &lt; CAR_COUNT" check below
    /// accepts exactly the real cars; new cars must go above CAR_COUNT and get an entry in every
    /// table.
    /// </summary>
    CAR_COUNT,
    CAR_INVALID
    
  }

  public enum car_class
  {
    CAR_CLASS_2WD,
    CAR_CLASS_4WD,

    /// <summary>
    /// Same layout as car_type: the COUNT member bounds the two real classes used to index
    /// m_car_class_names.
    /// </summary>
    CAR_CLASS_COUNT,
    CAR_CLASS_INVALID

  }
  
  private static readonly string[] m_car_class_names = new string[] { "2WD", "4WD" };
 
  private static readonly string[] m_car_names = new string[]{ 
    "Focus",
    "Impreza",
    "Lancer",
    "Stratos"
  };
  /// <summary>
  /// Ids passed to StringTable.Get for the official names, one per car in enum order.
  /// </summary>
  private static readonly int[] m_official_car_names = new int[] {
    19,
    22,
    25,
    34
  };

  private static readonly string[] m_car_model = new string[]{
    "Focus",
    "Impreza",
    "Lancer",
    "Stratos"
  };

    private static readonly string[] m_car_fe_mapping_table = new string[]{
    "focus1",
    "impreza1",
    "lancer1",
    "stratos_1"
  };

    public static void Initialise()
    {
    }

    /// <summary>
    /// Resolves a basic name such as "Impreza" to its enum value and then to the official string.
    /// Unknown, empty or "null" names yield an empty string.
    /// </summary>
    public static string GetOfficialCarNameFromBasicCarName(string car_name)
    {

        car_type carID = GetCarId(car_name);
        if (carID < CarManager.car_type.CAR_COUNT)
        {
            return GetOfficialCarName(carID);
        }
        return string.Empty;
    }
    public static string GetOfficialCarName(car_type car_id)
    {
        if (car_id < CarManager.car_type.CAR_COUNT)
        {
            return StringTable.Get(m_official_car_names[(int)car_id]);
        }
        else
        {
            if (DebugLite.m_chatty)
            {
                DebugLite.LogError("CarManager: Error getting name from this carId: " + car_id);
            }

            return string.Empty;
        }
    }

    public static string GetCarName(car_type car_id)
    {
        if (car_id < CarManager.car_type.CAR_COUNT)
        {
            return m_car_names[(int)car_id];
        }
        else
        {
            if (DebugLite.m_chatty)
            {
                DebugLite.LogError("CarManager: Error getting name from this carId: " + car_id);
            }

            // Unlike GetOfficialCarName, an invalid id falls back to the first car's entry rather
            // than to an empty string; the two getters below behave the same way.
            return m_car_names[(int)car_type.CAR_FOCUS1];
        }
    }

    public static string GetCarModelName(car_type car_id)
    {
        if (car_id < CarManager.car_type.CAR_COUNT)
        {
            return m_car_model[(int)car_id];
        }
        else
        {
            if (DebugLite.m_chatty)
            {
                DebugLite.LogError("CarManager: Error getting name from this carId: " + car_id);
            }

            return m_car_model[(int)car_type.CAR_FOCUS1];
        }
    }

    public static string GetCarFeAssettName(car_type car_id)
    {
        if (car_id < CarManager.car_type.CAR_COUNT)
        {
            return m_car_fe_mapping_table[(int)car_id];
        }
        else
        {
            if (DebugLite.m_chatty)
            {
                DebugLite.LogError("CarManager: Error getting name from this carId: " + car_id);
            }

            return m_car_fe_mapping_table[(int)car_type.CAR_FOCUS1];
        }
    }

    public static string GetCarClassName(car_class car_class_id)
    {
        if (car_class_id < CarManager.car_class.CAR_CLASS_COUNT)
        {
            return m_car_class_names[(int)car_class_id];
        }
        else
        {
            if (DebugLite.m_chatty)
            {
                DebugLite.LogError("CarManager: Error getting name from this carClassId: " + car_class_id);
            }

            return m_car_class_names[(int)car_class.CAR_CLASS_2WD];
        }
    }

    public static car_type GetCarId(string car_str)
    {
        // The literal "null" and the empty string (which ParseNullStr produces for empty reward
        // cells) skip both the search and the error log and go straight to CAR_INVALID.
        if(car_str != "null" && car_str.Length > 0)
        {
        for (var it = 0; it < (int)car_type.CAR_COUNT; it++)
        {
            // Matching is exact and case-sensitive against m_car_names.
            if (car_str == m_car_names[it])
            {
                return (car_type)it;
            }
        }
        
        if(DebugLite.m_chatty)
        {
            DebugLite.LogError("CarManager: Error getting id from this car string: " + car_str);
        }
        }
        // Default return
        return CarManager.car_type.CAR_INVALID;
    }

    public static car_class GetCarClassId(string car_class_str)
    {
    for (var it = 0; it < (int)car_class.CAR_CLASS_COUNT; it++)
    {
      if (car_class_str == m_car_class_names[it])
      {
        return (car_class)it;
      }
    }
    
    if( DebugLite.m_chatty)
    {
      DebugLite.LogError("CarManager: Error getting id from this car class string: "+car_class_str);
    }
    // Default return
    return CarManager.car_class.CAR_CLASS_INVALID;
    }
    
    public static car_type[] GetUnlockedCars()
    {
        // Two passes over all cars: the first counts unlocked cars to size the array, the second
        // fills it in enum order. For example, if only Focus and Stratos are unlocked, the result
        // is {CAR_FOCUS1, CAR_STRATOS1}.
        int count = 0;
        for (var it = 0; it < (int)car_type.CAR_COUNT; it++)
        {
            if (!UnlockManager.IsLocked(UnlockManager.unlock_type.UNLOCK_CAR, m_car_names[it]))
            {
                count++;
            }
        }

        car_type[] carList = new car_type[count];
        int index = 0;
        for (var it = 0; it < (int)car_type.CAR_COUNT; it++)
        {
            if (!UnlockManager.IsLocked(UnlockManager.unlock_type.UNLOCK_CAR, m_car_names[it]))
            {
                carList[index] = (car_type)it;
                index++;
            }
        }

        return carList;
    }

    public static car_type[] GetAllCars()
    {
        car_type[] carList = new car_type[(int)car_type.CAR_COUNT];
        for (var it = 0; it < carList.Length; it++)
        {
            carList[it] = (car_type)it;
        }
        return carList;
    }
}
