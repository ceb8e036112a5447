using UnityEngine;

public class CMR2Surfaces : MonoBehaviour 
{
    private const float CAM_SURF_LOW = 0.2f;
    private const float CAM_SURF_MIDDLE = 0.25f;
    private const float CAM_SURF_HIGHT = 0.3f;

    private static float MAGIC_TYRE_NUM = 0.02f; //I have no idea what this is
    public const int cSurfaceCount = 20; // the 19 Surfaces plus the default row

    //Here because other script get this info from here 
    public static readonly string[] cPhysicMaterialNames = 
    {
    "Wood",
    "Rock",
    "Metal",
    "Tree"
    };



    //Here because other script get this info from here 
    public static readonly string[] cPhysicMaterialInstanceNames = 
    {
    "Wood (instance)",
    "Rock (instance)",
    "Metal (instance)",
    "Tree (instance)"
    };

   //Destination names (as seen in the materials used by the sparks on the road).
    public static readonly string[] cSurfaceNames = 
    {
    "BUSH",
    "SAFARI_GRASS",
    "GRASS",
    "ROUND_GRAVEL",
    "HEAVY_GRAVEL_MERGE",
    "MEDIUM_GRAVEL_MERGE",
    "HEAVY_GRAVEL",
    "MEDIUM_GRAVEL",
    "LIGHT_GRAVEL",
    "MUD_TERRAIN",
    "MUD_ROAD",
    "SHALLOW_WATER",
    "DEEP_WATER",
    "ROCK_SURF",
    "DUSTY_TARMAC",
    "TARMAC",
    "MUD_AUSTRALIA_TERRAIN",
    "SAFARI_LIGHT_GRAVEL_1",
    "SAFARI_GRAVEL_MERGE_2"
    };

    //Originial words used in the surface CSV files. See TechArt_SpecT_Surfaces.doc for info.
    private static readonly string[] cActualSurfaceNames =
    {
    "ROADS",
    "ROADS GRAVEL",
    "ROADSGRAVEL",
    "GRAVELMIXES",
    "GRAVEL_JUNCTIONS",
    "GRAVEL",
    "MUD",
    "GRASS",
    "BUSH",
    "ROCK",
    "NEWBANKS",
    "BANKS",
    "BANK",
    "BANKROCK",
    "GRASSMERGE",
    "BANKROCKGRASSMIX",
    "BANKWALL",
    "ROADTARMAC",
    "MUDGRASSMIX",
    "ROADTARMACPATCH",
    "MUDMERGE",
    "MERGE",
    "LANDSCAPE",
    "ROCKFACE",
    "LIGHTMUD1",
    "GRASSBANK",
    "ROAD",
    "BANKSGRAVEL",
    "MUDGRASSMIXMERGE",
    "ROADSREDGRAVEL",
    "PLAIN",
    "GRASSYELLOWPATCH",
    "BUSHPATCH",
    "PLAINPATCH",
    "GRASSGREENPATCH",
    "NEWBUSH",
    "OTHERSSTREAM",
    "ROADSTARMAC",
    "GRASSYELLOW",
    "ROADSRED_GRAVEL",
    "GRASSGREEN",
    "MUD1BANK",
    "OTHERSLAKE",
    "DITCH",      //Shallow
    "TRANSITIONS",
    "BANKGRAVEL",
    "BANKROCKPATCH",
    "GRASSPATCH",
    "ROADSIDE-ROAD",
    "ROADSIDE-ROADPATCH",
    "BRIDGE",
    "RAILWAYLINE",
    "RAILWAYEMBANKMENT",
    "RAILWAYRAILS",
    "RAILWAYCROSSING",
    "DARKMUD2",
    "MUD2BANK",
    "GRAVELJUNCTIONS",
    "NEWSTUFF",
    "PLAINPATCHSHRUB",
    "PLAINPATCHBUSH",
    "PAVEMENT",
    "BANKGRAVELPATCH",
    "MUDPATCH",
    "NEWSPINOFF",
    "BUILDINGS",
    "WALLS",
    "INVISIBLE",
    "OTHERS",
    "NEW",
    "OTHER",
    "SHEETS",
    "ROCKBURNT",
    "STONE"
    };

	//A lookup table for the values Tyre Surface Value. 
    //these values are combined with the MAGIC_TYRE_NUM and a tyre class to produce a table of values
    //that for every combination of tyre and surface gives the Tyre Surface Multiplying factor.
    //for more information see "ProjectCarBugs\TechArt_SpecT_Surfaces.doc"
    private static readonly float[,] cmvTyreTable = 
    {
    { 0f, 0f, -1f, -0.5f, -1f, -1f, -1f, -2f, -1.5f        },        // normal 
    { 0f, -0.25f, -0.5f, -0.25f, -0.5f, 0f, -0.25f, -1f, -0.5f        },      // hard 
    { 0f, -0.25f, -0.5f, 0f, -0.25f, -0.25f, -0.5f, -1.5f, -0.5f        },      // soft 
    { 0f, -0.75f, 0f, -0.5f, -0.5f, -0.5f, -0.5f, -1.5f, -1f        },      // wet
    { 0f, -0.5f, -0.25f, -0.5f, -0.25f, -0.25f, 0f, -0.5f, 0f        },      // safarihard
    { 0f, -0.5f, -0.25f, -0.25f, 0f, -0.5f, -0.25f, -0.5f, 0f        },      // safarisoft
    { 0f, -1f, -0.75f, -1f, -0.25f, -0.5f, -0.5f, 0f, -0.25f        },      // safariwet
    };

    //This is a table of the terrain surfaces that Mechanical CMR2 uses 
    private static readonly Surfaces[] nTrackSurfToMechSurfMap = 
     {
         Surfaces.TARMAC,            // 0 ROADS
         Surfaces.LIGHT_GRAVEL,      // 1 ROADS GRAVEL
         Surfaces.LIGHT_GRAVEL,      // 2 ROADSGRAVEL
         Surfaces.MEDIUM_GRAVEL_MERGE,//3 GRAVELMIXES
         Surfaces.LIGHT_GRAVEL,      // 4 GRAVEL_JUNCTIONS
         Surfaces.MEDIUM_GRAVEL,     // 5 GRAVEL
         Surfaces.MUD_ROAD,          // 6 MUD
         Surfaces.GRASS,             // 7 GRASS
         Surfaces.BUSH,              // 8 BUSH
         Surfaces.ROCK_SURF,         // 9 ROCK
         Surfaces.MUD_TERRAIN,       //10 NEWBANKS
         Surfaces.HEAVY_GRAVEL,      //11 BANKS
         Surfaces.HEAVY_GRAVEL,      //12 BANK
         Surfaces.ROCK_SURF,         //13 BANKROCK
         Surfaces.GRASS,             //14 GRASSMERGE
         Surfaces.ROCK_SURF,         //15 BANKROCKGRASSMIX
         Surfaces.ROCK_SURF,         //16 BANKWALL
         Surfaces.TARMAC,            //17 ROADTARMAC
         Surfaces.GRASS,             //18 MUDGRASSMIX
         Surfaces.TARMAC,            //19 ROADTARMACPATCH
         Surfaces.MUD_TERRAIN,       //20 MUDMERGE
         Surfaces.GRASS,             //21 MERGE
         Surfaces.GRASS,             //22 LANDSCAPE
         Surfaces.ROCK_SURF,         //23 ROCKFACE
         Surfaces.MUD_ROAD,          //24 LIGHTMUD1
         Surfaces.GRASS,             //25 GRASSBANK
         Surfaces.TARMAC,            //26 ROAD
         Surfaces.HEAVY_GRAVEL,      //27 BANKSGRAVEL
         Surfaces.GRASS,             //28 MUDGRASSMIXMERGE
         Surfaces.ROUND_GRAVEL,      //29 ROADSREDGRAVEL
         Surfaces.ROUND_GRAVEL,      //30 PLAIN

         Surfaces.SAFARI_GRASS,      //31 GRASSYELLOWPATCH
         Surfaces.BUSH,              //32 BUSHPATCH
         Surfaces.ROUND_GRAVEL,      //33 PLAINPATCH
         Surfaces.GRASS,             //34 GRASSGREENPATCH
         Surfaces.BUSH,              //35 NEWBUSH
         Surfaces.SHALLOW_WATER,     //36 OTHERSSTREAM
         Surfaces.TARMAC,            //37 ROADSTARMAC
         Surfaces.SAFARI_GRASS,      //38 GRASSYELLOW
         Surfaces.ROUND_GRAVEL,      //39 ROADSRED_GRAVEL
         Surfaces.GRASS,             //40 GRASSGREEN
         Surfaces.MUD_TERRAIN,       //41 MUD1BANK
         Surfaces.DEEP_WATER,        //42 OTHERSLAKE
         Surfaces.MUD_AUSTRALIA_TERRAIN, //43 DITCH
         Surfaces.MEDIUM_GRAVEL,     //44 TRANSITIONS
         Surfaces.HEAVY_GRAVEL,      //45 BANKGRAVEL
         Surfaces.ROCK_SURF,         //46 BANKROCKPATCH
         Surfaces.GRASS,             //47 GRASSPATCH
         Surfaces.TARMAC,            //48 ROADSIDE-ROAD
         Surfaces.TARMAC,            //49 ROADSIDE-ROADPATCH
         Surfaces.TARMAC,            //50 BRIDGE
         Surfaces.LIGHT_GRAVEL,      //51 RAILWAYLINE
         Surfaces.HEAVY_GRAVEL,      //52 RAILWAYEMBANKMENT
         Surfaces.LIGHT_GRAVEL,      //53 RAILWAYRAILS
         Surfaces.LIGHT_GRAVEL,      //54 RAILWAYCROSSING
         Surfaces.MUD_ROAD,          //55 DARKMUD2
         Surfaces.MUD_TERRAIN,       //56 MUD2BANK
         Surfaces.MEDIUM_GRAVEL_MERGE, //57 GRAVELJUNCTIONS
         Surfaces.MEDIUM_GRAVEL,     //58 NEWSTUFF
         Surfaces.BUSH,              //59 PLAINPATCHSHRUB
         Surfaces.BUSH,              //60 PLAINPATCHBUSH
         Surfaces.ROCK_SURF,         //61 PAVEMENT
         Surfaces.MEDIUM_GRAVEL_MERGE, //62 BANKGRAVELPATCH
         Surfaces.MUD_TERRAIN,       //63 MUDPATCH
         Surfaces.MEDIUM_GRAVEL_MERGE, //64 NEWSPINOFF
         Surfaces.ROCK_SURF,         //65 BUILDINGS
         Surfaces.ROCK_SURF,         //66 WALLS
         Surfaces.TARMAC,            //67 INVISIBLE
         Surfaces.ROCK_SURF,         //68 OTHERS
         Surfaces.HEAVY_GRAVEL,      //69 NEW
         Surfaces.ROCK_SURF,         //70 OTHER
         Surfaces.DEEP_WATER,        //71 SHEETS
         Surfaces.ROCK_SURF,         //72 ROCKBURNT
         Surfaces.ROCK_SURF          //73 STONE
     };

    //This is a table that show the Slipperiness of a surface in exactly the same format the the TyreTable above
    private static readonly float[,] cmvFricSTable =      
    {
    // Static
    { 0.2f, 1.3f },        // ROADS 
    { 0.2f, 1.3f },        // ROADS GRAVEL
    { 0.2f, 1.3f },        // ROADSGRAVEL
    { 0.235f, 1.4f },        // GRAVELMIXES
    { 0.215f, 1.4f },        // GRAVEL_JUNCTIONS
    { 0.22f, 1.4f },        // GRAVEL
    { 0.225f, 1.4f },        // MUD
    { 0.22f, 1.4f },        // GRASS
    { 0.235f, 1.4f },        // BUSH
    { 0.24f, 1.5f },        // ROCK
    { 0.24f, 1.5f },        // NEWBANKS
    { 0.24f, 2.1f },        // BANKS 
    { 0.24f, 2.1f },        // BANK
    { 0.24f, 1.5f },        // BANKROCK
    { 0.22f, 3.1f },        // GRASSMERGE
    { 0.25f, 1.6f },        // BANKROCKGRASSMIX
    { 0.24f, 1.5f },        // BANKWALL
    { 0.235f, 1.4f },        // ROADTARMAC
    { 0.225f, 1.4f },        // MUDGRASSMIX
    };

    private static readonly float[,] cmvFricKTable =
    {
    // Dynamic
    { 0.16f, 1.3f },        // ROADS
    { 0.16f, 1.3f },        // ROADS GRAVEL
    { 0.16f, 1.3f },        // ROADSGRAVEL
    { 0.195f, 1.4f },        // GRAVELMIXES
    { 0.175f, 1.4f },        // GRAVEL_JUNCTIONS
    { 0.18f, 1.4f },        // GRAVEL
    { 0.19f, 1.4f },        // MUD
    { 0.195f, 1.4f },        // GRASS
    { 0.2f, 1.4f },        // BUSH
    { 0.2f, 1.5f },        // ROCK
    { 0.2f, 1.5f },        // NEWBANKS
    { 0.2f, 2.1f },        // BANKS 
    { 0.2f, 2.1f },        // BANK
    { 0.2f, 1.5f },        // BANKROCK
    { 0.21f, 3.0f },        // GRASSMERGE
    { 0.24f, 1.6f },        // BANKROCKGRASSMIX
    { 0.2f, 1.5f },        // BANKWALL
    { 0.195f, 1.4f },        // ROADTARMAC
    { 0.185f, 1.4f },        // MUDGRASSMIX
    };

    //LOOSENSESS STUFF!
    private static readonly float[] cmvLooseRamp =  
    {
    0.00f,            //0       ROADS
    0.00f,            //1       ROADS GRAVEL
    0.00f,            //2       ROADSGRAVEL
    0.04f,            //3       GRAVELMIXES
    0.10f,            //4       GRAVEL_JUNCTIONS
    0.08f,            //5       GRAVEL
    0.12f,            //6       MUD
    0.10f,            //7       GRASS
    0.06f,            //8       BUSH
    0.00f,            //9       ROCK
    0.00f,            //10      NEWBANKS
    0.00f,            //11      BANKS
    0.00f,            //12      BANK
    0.00f,            //13      BANKROCK
    0.00f,            //14      GRASSMERGE
    0.00f,            //15      BANKROCKGRASSMIX
    0.00f,            //16      BANKWALL
    0.06f,            //17      ROADTARMAC
    0.06f             //18      MUDGRASSMIX    
    };

    private static readonly float[,] cmvLooseChanges =   
    {
    // Grip along                //  Grip Perp
    { 0.00f, 0.00f },        //0 ROADS
    { 0.00f, 0.00f },        //1 ROADS GRAVEL
    { 0.00f, 0.00f },        //2 ROADSGRAVEL
    { 0.04f, 0.1f },        //3 GRAVELMIXES
    { 0.06f, 0.1f },        //4 GRAVEL_JUNCTIONS
    { 0.05f, 0.1f },        //5 GRAVEL
    { 0.06f, 0.1f },        //6 MUD
    { 0.05f, 0.1f },        //7 GRASS
    { 0.04f, 0.1f },        //8 BUSH
    { 0.00f, 0.00f },        //9 ROCK
    { 0.00f, 0.00f },        //10 NEWBANKS
    { 0.00f, 0.00f },        //11 BANKS
    { 0.00f, 0.00f },        //12 BANK
    { 0.00f, 0.00f },        //13 BANKROCK
    { 0.00f, 0.00f },        //14 GRASSMERGE
    { 0.00f, 0.00f },        //15 BANKROCKGRASSMIX
    { 0.00f, 0.00f },        //16 BANKWALL
    { 0.04f, 0.1f },        //17 ROADTARMAC
    { 0.04f, 0.1f }        //18 MUDGRASSMIX    
    };
    //instead of producing Vib effect, each value in this go into the amplitude(mag) of an advance function
    //which basically produce a pattern similar to vib for CameraShake.cs
    public static readonly float[] cmvRumblyMag =       
    {
    0.04f,        //0 ROADS
    0.04f,        //1 ROADS GRAVEL
    0.04f,        //2 ROADSGRAVEL
    0.05f,        //3 GRAVELMIXES
    0.07f,        //4 GRAVEL_JUNCTIONS
    0.04f,        //5 GRAVEL
    0.07f,        //6 MUD
    0.04f,        //7 GRASS
    0.04f,        //8 BUSH
    0.08f,        //9 ROCK 
    0.00f,        //10 NEWBANKS
    0.00f,        //11 BANKS
    0.00f,        //12 BANK
    0.12f,        //13 BANKROCK
    0.00f,        //14 GRASSMERGE
    0.02f,        //15 BANKROCKGRASSMIX
    0.08f,        //16 BANKWALL
    0.06f,        //17 ROADTARMAC
    0.14f         //18 MUDGRASSMIX
    };
    //similar to above, this is a frequency modifier(higher the faster - not a wave frequency) for cmvRumblyMag
    private static readonly float[] cmvRumblyFreq =
    {
    0.005f,        //0 ROADS
    0.005f,        //1 ROADS GRAVEL
    0.005f,        //2 ROADSGRAVEL
    0.007f,        //3 GRAVELMIXES
    0.001f,        //4 GRAVEL_JUNCTIONS
    0.003f,        //5 GRAVEL
    0.003f,        //6 MUD
    0.005f,        //7 GRASS
    0.01f,        //8 BUSH
    0.04f,        //9 ROCK
    0.00f,        //10 NEWBANKS
    0.00f,        //11 BANKS
    0.00f,        //12 BANK
    0.02f,        //13 BANKROCK
    0.00f,        //14 GRASSMERGE
    0.05f,        //15 BANKROCKGRASSMIX
    0.04f,        //16 BANKWALL
    0.01f,        //17 ROADTARMAC
    0.08f         //18 MUDGRASSMIX
    };
    //if any of this value is > 0 then the car will slow 
    private static readonly float[] cmvSlowDown =       
    {
    0.15f,        //0 ROADS
    0.1f,        //1 ROADS GRAVEL
    0.15f,        //2 ROADSGRAVEL
    0.0f,        //3 GRAVELMIXES
    0.0f,        //4 GRAVEL_JUNCTIONS
    0.0f,        //5 GRAVEL
    0.0f,        //6 MUD
    0.0f,        //7 GRASS
    0.0f,        //8 BUSH
    0.05f,        //9 ROCK
    0.0f,        //10 NEWBANKS
    0.0f,        //11 BANKS
    0.0f,        //12 BANK
    0.0f,        //13 BANKROCK
    0.0f,        //14 GRASSMERGE
    0.0f,        //15 BANKROCKGRASSMIX
    0.0f,        //16 BANKWALL
    0.0f,        //17 ROADTARMAC
    0.0f         //18 MUDGRASSMIX
    };

    //similar to above, this is used to modify how fast you can spin while on this surface
    private static readonly float[] cmvSlowTurnMod =    
    {
    0.0f,        //0 ROADS
    0.00f,        //1 ROADS GRAVEL
    0.00f,        //2 ROADSGRAVEL
    0.20f,        //3 GRAVELMIXES
    0.30f,        //4 GRAVEL_JUNCTIONS
    0.25f,        //5 GRAVEL
    0.30f,        //6 MUD
    0.25f,        //7 GRASS
    0.2f,        //8 BUSH
    0.50f,        //9 ROCK
    0.20f,        //10 NEWBANKS
    0.50f,        //11 BANKS
    0.50f,        //12 BANK
    0.25f,        //13 BANKROCK
    0.2f,        //14 GRASSMERGE
    0.25f,        //15 BANKROCKGRASSMIX
    0.2f,        //16 BANKWALL
    0.2f,        //17 ROADTARMAC
    0.2f         //18 MUDGRASSMIX
    };

    //Roll over is when the car is thrown over during a tumble
    //it basically halts the tumble.
    //below are 2 % values that happens to be capped at f/2 and f/3 if a Car Hop is in play.
    //50% chance of 2.5% roll over (eg roll over for 2.5% of a second over a grass and if < 50% then nothing happens).    
    private static readonly int[,] bRollOverTable =
    {
       //technically impossible                         // when car hop
        {75,100},    // ROADS                              25/75
        {75,100},    // ROADS GRAVEL                       25/75
        {75,100},    // ROADSGRAVEL                        25/75
        {75,100},    // GRAVELMIXES                        25/75
        {75,100},    // GRAVEL_JUNCTIONS                   25/75
        {75,100},    // GRAVEL                             25/75
        {75,100},    // MUD                                25/75
        {75,100},    // GRASS                              25/75
        {75,100},    // BUSH                               25/75
        {75,100},    // ROCK                               25/75
        {75,100},    // NEWBANKS                           25/75
        {75,100},    // BANKS                              25/75
        {75,100},    // BANK                               25/75
        {50,80},    // BANKROCK                           50/80
        {75,100},    // GRASSMERGE                         25/75
        {75,100},    // BANKROCKGRASSMIX                   25/75
        {75,100},    // BANKWALL                           25/75
        {75,100},    // ROADTARMAC                         25/75
        {75,100}    // MUDGRASSMIX                        25/75
    };

    // LookLatency form GRIP
    // This table of number can be used to change the sluggishness of camLatency (how long it takes the camera to go from one point to another
    // The camera has 2 of these float, one for the X and one for the Y.
    // the lower the value the faster it goes and vice versa.
    // it is completely untested regards to the untapped potential it has! please don't change these recklessly.

    private static readonly int[] bCamLooseness
        = 
        {
        80,    // 80  02   ROADS                                  
        80,    // 80  02   ROADS GRAVEL                          
        80,    // 80  02   ROADSGRAVEL                            
        80,    // 80  02   GRAVELMIXES                            
        80,    // 80  02   GRAVEL_JUNCTIONS                       
        80,    // 80  02   GRAVEL                                 
        80,    // 80  02   MUD                               
        80,    // 80  02   GRASS                               
        80,    // 80  02   BUSH                                  
        80,    // 80  02   ROCK                               
        80,    // 80  02   NEWBANKS                            
        100,   // 100  02   BANKS                       
        100,   // 100  02   BANK                          
        100,   // 100  02   BANKROCK                           
        110,   // 110  02   GRASSMERGE                        
        130,   // 130  02   BANKROCKGRASSMIX                    
        80,    // 80  02   BANKWALL                             
        80,    // 80  02   ROADTARMAC                         
        80     // 80  02   MUDGRASSMIX                     
    };

    //Enter the Look Latency value here. if you'd like them to be different during air or on grass, make a new variable per each
    //the nubmber in cam rotation latancy will overwrite whatever it's been set to originally
    public static readonly float[,] CamRotationLatency =
    {
      {0.25f, 1f}, //0 ROADS
      {0.25f, 1f},//1 ROADS GRAVEL
      {0.25f, 1f},//2 ROADSGRAVEL
      {0.25f, 1f},//3 GRAVELMIXES
      {0.25f, 1f},//4 GRAVEL_JUNCTIONS
      {0.25f, 1f},//5 GRAVEL
      {0.25f, 1f},//6 MUD
      {0.25f, 1f},//7 GRASS
      {0.25f, 1f},//8 BUSH
      {0.25f, 1f},//9 ROCK
      {0.25f, 1f},//10 NEWBANKS
      {0.20f, 1f},//11 BANKS
      {0.20f, 1f},//12 BANK
      {0.20f, 1f},//13 BANKROCK
      {0.20f, 1f},//14 GRASSMERGE
      {0.20f, 1f},//15 BANKROCKGRASSMIX
      {0.25f, 1f},//16 BANKWALL
      {0.25f, 1f},//17 ROADTARMAC
      {0.25f, 1f},//18 MUDGRASSMIX
    };

    //This is a table of the terrain surfaces Mechanical CMR2 uses and alast their respective GenericSurfaceType
    private static readonly GenericSurfaceType[] cSurfaceTypeMap =
     {
         GenericSurfaceType.GRASS_TYPE,                      // 0 ROADS
         GenericSurfaceType.GRASS_TYPE,                      // 1 ROADS GRAVEL
         GenericSurfaceType.GRASS_TYPE,                      // 2 ROADSGRAVEL
         GenericSurfaceType.DRY_GRAVEL_TYPE,                 // 3 GRAVELMIXES
         GenericSurfaceType.DRY_GRAVEL_TYPE,                 // 4 GRAVEL_JUNCTIONS
         GenericSurfaceType.DRY_GRAVEL_TYPE,                 // 5 GRAVEL
         GenericSurfaceType.DRY_GRAVEL_TYPE,                 // 6 MUD
         GenericSurfaceType.DRY_GRAVEL_TYPE,                 // 7 GRASS
         GenericSurfaceType.DRY_GRAVEL_TYPE,                 // 8 BUSH
         GenericSurfaceType.DRY_MUD_TYPE,                    // 9 ROCK
         GenericSurfaceType.DRY_MUD_TYPE,                    // 10 NEWBANKS
         GenericSurfaceType.UNDEFINED_TYPE,                  // 11 BANKS
         GenericSurfaceType.UNDEFINED_TYPE,                  // 12 BANK
         GenericSurfaceType.DRY_TARMAC_TYPE,                 // 13 BANKROCK
         GenericSurfaceType.DRY_TARMAC_TYPE,                 // 14 GRASSMERGE
         GenericSurfaceType.DRY_TARMAC_TYPE,                 // 15 BANKROCKGRASSMIX
         GenericSurfaceType.DRY_MUD_TYPE,                    // 16 BANKWALL
         GenericSurfaceType.DRY_GRAVEL_TYPE,                 // 17 ROADTARMAC
         GenericSurfaceType.DRY_GRAVEL_TYPE,                 // 18 MUDGRASSMIX
         GenericSurfaceType.DRY_TARMAC_TYPE                  // 19
     };

    //Used to fill in the data stored in the Car class as detailed in TechArt_SpecT_Surfaces.doc
    public static void setFrictionValues( ref CMR2CarData car, float cmvGroundCond, int wheelIndex )
    {
        int wheel, surface;
        int cam_lessy = 0;

        wheel = wheelIndex;
        surface = (int) car.surfaceUnderPoint[wheel];            // int value of actual surface under body

        // The tables below have 19 rows (0 to 18), so any surface index of 19 or more falls back
        // to row 0 (ROADS) rather than reading past the end.
        if ( surface >= 19 ) // if ( surface >= BUSH )
        {
            surface = 0;
        }

        float fricSGA = cmvFricSTable[surface, 0];
        float fricSGP = cmvFricSTable[surface, 1];

        float fricKGA = cmvFricKTable[surface, 0];
        float fricKGP = cmvFricKTable[surface, 1];

        float looseRamp = cmvLooseRamp[surface];
        float rumblyMag = cmvRumblyMag[surface];
        float tyreAlong;
        float rumblyFreq = cmvRumblyFreq[surface];
        float slowTurnMod = cmvSlowTurnMod[surface];
        float gripAlongAdd, gripPerpAdd, slowDown;
        slowTurnMod = cmvSlowTurnMod[surface];
        gripAlongAdd = cmvLooseChanges[surface, 0];
        gripPerpAdd = cmvLooseChanges[surface, 1];
        slowDown = cmvSlowDown[surface];
        float lossFac;

	    //Set smooth static friction
	    if ( car.cmvLooseFacAlong[wheel] != 0.0f )
	    {
		    lossFac = car.cmvLooseFacAlong[wheel];
		    if ( lossFac > 1.0f )   lossFac = 1.0f;
		    lossFac = lossFac * gripAlongAdd;
		
		    car.FrictionPointInfo[wheel].cmvFricSTable1 = lossFac + fricSGA;
		    car.FrictionPointInfo[wheel].cmvFricKTable1 = lossFac + fricKGA;
		    // With a loose factor, the along value rises but the product of the pair stays fixed.
		    // For example, GRAVEL (0.22, 1.4) with a loose factor of 1 gives 0.22 + 0.05 = 0.27
		    // and 0.308 / 0.27 ≈ 1.141, and 0.27 × 1.141 is still 0.308.
		    car.FrictionPointInfo[wheel].cmvFricSTable2 = fricSGA * fricSGP / car.FrictionPointInfo[wheel].cmvFricSTable1;
		    car.FrictionPointInfo[wheel].cmvFricKTable2 = fricKGA * fricKGP / car.FrictionPointInfo[wheel].cmvFricKTable1;
	    }
	    else
	    {
		    car.FrictionPointInfo[wheel].cmvFricSTable1 = fricSGA;
		    car.FrictionPointInfo[wheel].cmvFricKTable1 = fricKGA;
		    car.FrictionPointInfo[wheel].cmvFricSTable2 = fricSGP;
		    car.FrictionPointInfo[wheel].cmvFricKTable2 = fricKGP;
	    }

	    // This runs after the along block, so the perpendicular increase stacks on its result.
	    // With GRAVEL and a perpendicular factor of 0.5, 0.05 is added, which takes 1.141 to about
	    // 1.191.
	    if ( car.cmvLooseFacPerp[wheel] != 0.0f )
	    {
		    lossFac = car.cmvLooseFacPerp[wheel];
		    if ( lossFac > 1.0f )   lossFac = 1.0f;
		    lossFac = lossFac * gripPerpAdd;
		
		    car.FrictionPointInfo[wheel].cmvFricSTable2 = car.FrictionPointInfo[wheel].cmvFricSTable2 + lossFac;
		    car.FrictionPointInfo[wheel].cmvFricKTable2 = car.FrictionPointInfo[wheel].cmvFricKTable2 + lossFac;
	    }

	    car.FrictionPointInfo[wheel].cmvSlowDown = slowDown;			
	    car.FrictionPointInfo[wheel].cmvSlowTurnMod = slowTurnMod;
	    car.FrictionPointInfo[wheel].cmvLooseRamp = looseRamp;
	    car.FrictionPointInfo[wheel].cmvRumblyMag = rumblyMag;
	    car.FrictionPointInfo[wheel].cmvRumblyFreq = rumblyFreq;
	    
	    // The surface is read and clamped again here. The roll-over and tyre lookups need an index
	    // below 19 just as the earlier tables do.
	    surface = (int)car.surfaceUnderPoint[wheel];
	    if ( surface >= 19 )	surface = 0;
	    // Every roll-over entry is between 0 and 100, so the byte cast keeps the value.
	    car.FrictionWheelInfo[wheel].bRollOverTable1 = (byte)bRollOverTable[surface,0];
	    car.FrictionWheelInfo[wheel].bRollOverTable2 = (byte)bRollOverTable[surface,1];
	
	    //set car Tyre Lose & Surface Friction%
	    float magicNumber = MAGIC_TYRE_NUM;

        // The row is picked by the fitted tyre and the column by the generic surface type, then
        // scaled by 0.02. For example, a table entry of -1 gives -0.02.
        tyreAlong = cmvTyreTable[car.tyresUsed, (int)cSurfaceTypeMap[surface]] * magicNumber;

        car.FrictionWheelInfo[wheel].cmvTyreAlong = tyreAlong;
	    // The perpendicular tyre value is always zero, whatever the tyre or surface.
	    car.FrictionWheelInfo[wheel].cmvTyrePerp = 0;

        cam_lessy = cam_lessy + bCamLooseness[surface];
    }

    //Take the original word used in the surface files and return the game surface
    public static Surfaces getSurfaceTypeFromName( string surfaceName )
    {
        // cActualSurfaceNames and nTrackSurfToMechSurfMap are matched by position (74 entries
        // each), so entries must be added or reordered in both together. The match is exact and
        // case-sensitive, and the first hit wins.
        for (int i = 0; i < cActualSurfaceNames.Length; i++)
        {
            if (surfaceName.Equals(cActualSurfaceNames[i]))
            {
                Surfaces type = nTrackSurfToMechSurfMap[i];

                return type;
            }
        }  

        // An unknown name gives NO_OF_SURFACES when debug skipping is allowed, so it stands out.
        // Otherwise it quietly becomes TARMAC.
        if ( RaceControl.m_allowDebugSkip )
        {
            //If it's not found, report an error.
            return Surfaces.NO_OF_SURFACES;
        }
        return Surfaces.TARMAC;
    }


    //This function goes through all the meshes submeshes (whatever they are)
    //and checks to see if they have a material with a surface name. If they do it reads the string
    //and looks up the Surfaces enum for the string.
    //it then creates an enum type for every vertex. This is used for colission detection with track.
    //it basically build up all collision wheels on track at runtime.
    private static Surfaces[] surfaceMap;
    public static bool[] m_requiredSurfaces;

    //called by RaceControl when loading a track.
    //it pre-load all intersecting track surfaces to cut up on loading times.
    public static void initialiseSurfaceMap(GameObject track)
    {   
        m_requiredSurfaces = new bool[20];

        //Get all mesh filters and get the one with the name "track"
        MeshFilter[] meshes = track.GetComponentsInChildren<MeshFilter>(true);
        Renderer trackRenderer = null;
        Mesh trackMesh = null;
        for (int i = 0; i < meshes.Length; ++i)
        {
            if (meshes[i].name.Contains("track"))
            {
                trackMesh = meshes[i].sharedMesh;
                // This assumes the child Renderer list lines up with the child MeshFilter list, so
                // index i names the same object in both.
                trackRenderer = track.GetComponentsInChildren<Renderer>(true)[i];
                break;
            }
        }

        if (trackMesh && trackRenderer && trackMesh)
        {
            // Sized by index count, with three entries per triangle, so entry 3*t holds the
            // surface of triangle t.
            surfaceMap = new Surfaces[trackMesh.triangles.Length];
            int count = 0;
            for (int subMeshIndex = 0; subMeshIndex < trackMesh.subMeshCount; ++subMeshIndex)
            {
                //Get submesh, and material
                int[] submeshIndices = trackMesh.GetTriangles(subMeshIndex);

                Surfaces type = Surfaces.NO_OF_SURFACES;

                // The surface name sits between two '!' characters in the material name. For
                // example, "a!Mud!b" yields "MUD" after upper-casing.
                int startPos = trackRenderer.materials[subMeshIndex].name.IndexOf("!") + 1;

                //names are stored between index !. If the index is valid we grab the string. Else we have to 
                //compare the contents of the material with available possibilities.
                if (startPos > 0 && trackRenderer.materials[subMeshIndex].name.IndexOf("!", startPos) > startPos)
                {
                    int endPos = trackRenderer.materials[subMeshIndex].name.IndexOf("!", startPos) - startPos;

                    //Check that that the string exists, and get it
                    if (endPos > 0)
                    {
                        // The name is upper-cased because the lookup table holds only upper-case
                        // names and the match is case-sensitive.
                        string realSurface = trackRenderer.materials[subMeshIndex].name.Substring(startPos, endPos).ToUpper();

                        //if we are loading SHODOWN or SPRING_PROG_RALLY, and 
                        //there's a material "Roads" we'll need to change it .. its' "ROADS GRAVEL" 
                        if (track.name == "Gre02CollisionPref(Clone)" || track.name == "Gre03CollisionPref(Clone)" || track.name == "Gre04CollisionPref(Clone)")
                        {
                            if (realSurface == "ROADS")
                            {
                                realSurface = "ROADS GRAVEL";
                            }
                        }


                        type = getSurfaceTypeFromName(realSurface);
                        // This records which surface types the loaded track uses. The array is
                        // rebuilt empty on every track load.
                        m_requiredSurfaces[(int)type] = true;

                        //Fill in the surfaces. Same type for each face.
                        for (int i = 0; i < submeshIndices.Length; i += 3)
                        {
                            surfaceMap[count] = type;
                            surfaceMap[count + 1] = type;
                            surfaceMap[count + 2] = type;
                            count += 3;
                        }
                    }
                }
                else
                {
                    DebugLite.LogError("Track submesh doesn't have a valid surface name" + trackRenderer.materials[subMeshIndex].name);
                    for (int i = 0; i < submeshIndices.Length; ++i)
                    {
                        surfaceMap[count++] = type;
                    }
                }
            }
        }
    }

    //Gets surface type of a particular triangle played an intersepeting colission wheel.
    //triangleIndex = (actual triangle index * 3).
    //This function is only called by CMR2CarPhysics 
    //basically you can get more info using the HitInfo object and the RayCast from the Cmr2CarPhysics
    public static Surfaces getSurfaceType( int triangleIndex )
    {
        if ( surfaceMap == null ) 
        {
            return Surfaces.NO_OF_SURFACES;
        }

        // A raycast triangle number t is turned into entry 3*t. A missing map, a box hit (-1) or an
        // index past the end gives NO_OF_SURFACES.
        if ( triangleIndex >= 0 && triangleIndex * 3 < surfaceMap.Length )
        {
            //Which means the 3 faces have the same surface. So find one of them by multiplying by 3
            return surfaceMap[triangleIndex * 3];
        }
        else
        {
            return Surfaces.NO_OF_SURFACES;
        }
    }

    public static string getPhysicMaterialName(PhysicMaterialType type)
    {
        // Only the upper bound is checked, and MATERIAL_TYPE_MAX or beyond gives null.
        if ( (int) type < (int) PhysicMaterialType.MATERIAL_TYPE_MAX )
        {
            return cPhysicMaterialNames[(int) type];
        }
        return null;
    }
    public static PhysicMaterialType getPhysicMaterialType(string name)
    {
        for (PhysicMaterialType x = 0; x < PhysicMaterialType.MATERIAL_TYPE_MAX; ++x)
        {
            // Contains is used so that Unity's runtime copies, such as "Wood (instance)", still
            // match. The first name in array order wins, and no match gives MATERIAL_TYPE_MAX.
            if (name.Contains(cPhysicMaterialNames[(int)x]))
            {
                return x;
            }
        }
        return PhysicMaterialType.MATERIAL_TYPE_MAX;
    }




    private static PhysicMaterial[] m_physicsMaterials = null;


    public static PhysicMaterial getPhysicMaterial(PhysicMaterialType type)
    {
        // Gives null until allocatePhysicsMaterialData has run, or for an index past the array.
        if ( m_physicsMaterials != null && (int) type <  m_physicsMaterials.Length )
        {
            return m_physicsMaterials[(int)type];
        }
        return null;
    }

    //called by RaceControl.cs when loading a track.
    //it pre-load all physic materials to cut down on track loading time.
    public static void allocatePhysicsMaterialData()
    {
        if (m_physicsMaterials == null)
        {
            m_physicsMaterials = new PhysicMaterial[(int)PhysicMaterialType.MATERIAL_TYPE_MAX];
        }
    }

    public static void loadPhysicMaterialPrefabs(int index)
    {
        if ( m_physicsMaterials == null || m_physicsMaterials.Length < cPhysicMaterialNames.Length )
        {
            allocatePhysicsMaterialData();
        }
        // A slot is loaded only while empty, so repeated calls don't reload. DontDestroyOnLoad
        // keeps the asset alive across scene loads.
        if (m_physicsMaterials[index] == null)
        {
            m_physicsMaterials[index] = (PhysicMaterial)Resources.Load("Prefabs/PhysicMaterials/" + cPhysicMaterialNames[index]);
            UnityEngine.Object.DontDestroyOnLoad(m_physicsMaterials[index]);
        }
    }
    public static void loadAllPhysicMaterialPrefabs()
    {
        allocatePhysicsMaterialData();
        // Fills every slot from Resources, one file per name in cPhysicMaterialNames.
        for (int i = 0; i < (int)PhysicMaterialType.MATERIAL_TYPE_MAX; ++i)
        {
            loadPhysicMaterialPrefabs(i);
        }
    }
}
