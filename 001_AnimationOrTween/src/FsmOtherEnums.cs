using UnityEngine;
using System;

/// <summary>
/// Four wheel corners, then four roof corners. BOUNDING_POINTS is the count, usable as an array
/// length.
/// </summary>
public enum BoundingPoints
{
	WHEEL_FRONT_LEFT = 0,
	WHEEL_FRONT_RIGHT = 1,
	WHEEL_REAR_LEFT = 2,
	WHEEL_REAR_RIGHT = 3,
	ROOF_FRONT_LEFT = 4,
	ROOF_FRONT_RIGHT = 5,
	ROOF_REAR_LEFT = 6,
	ROOF_REAR_RIGHT = 7,
	BOUNDING_POINTS = 8
}

public enum FeAnchor
{
    TopLeft = 0,
    TopCenter = 1,
    TopRight = 2,
    LeftMiddle = 3,
    Center = 4,
    RightMiddle = 5,
    BottomLeft = 6,
    BottomCenter = 7,
    BottomRight = 8
}

/// <summary>
/// Same names and numbers as FeAnchor, so a cast between the two keeps the position.
/// </summary>
public enum FeTextAlignment
{
    TopLeft = 0,
    TopCenter = 1,
    TopRight = 2,
    LeftMiddle = 3,
    Center = 4,
    RightMiddle = 5,
    BottomLeft = 6,
    BottomCenter = 7,
    BottomRight = 8
}

/// <summary>
/// NO_OF_GENERIC_TYPES is the count, not a surface; UNDEFINED_TYPE is the default value 0.
/// </summary>
public enum GenericSurfaceType
{
	UNDEFINED_TYPE = 0,
	DRY_TARMAC_TYPE = 1,
	WET_TARMAC_TYPE = 2,
	DRY_MUD_TYPE = 3,
	WET_MUD_TYPE = 4,
	DRY_GRAVEL_TYPE = 5,
	WET_GRAVEL_TYPE = 6,
	SNOW_TYPE = 7,
	GRASS_TYPE = 8,
	NO_OF_GENERIC_TYPES = 9
}

public interface IFeEventListener  {
    void OnFeEvent(uint id);
}

public interface IRegisteredComponent
{
    Type GetRegisteredComponentBaseClassType();
}

/// <summary>
/// Each single-layer mask is 1 shifted by its Layers number, e.g. Car 8 gives 256. Camera_Raycast
/// is Sheets plus Ornaments, 1024 + 2048. Wheel_Raycast hits Track only, and Shadow_Ignore is every
/// layer but Track.
/// </summary>
enum LayerMasks {
    Car = 256,
    Track = 512,
    Sheets = 1024,
    Ornaments = 2048,
    ResetLines = 4096,
    Triggers = 8192,
    Camera_Raycast = 3072,
    Wheel_Raycast = 512,
    Shadow_Ignore = ~512,
}

/// <summary>
/// Members after Car number on from 8, Track 9 up to Triggers 13. Inserting one shifts the rest out
/// of step with LayerMasks.
/// </summary>
enum Layers {
    Car = 8,
    Track,
    Sheets,
    Ornaments,
    ResetLines,
    Triggers,
}
/// <summary>
/// Lists the different types of detectable object there may be in the game
/// </summary>
enum ObjectType
{
	NOTHING = 0,
	SMALL_SIGNS = 1,
	BUSHES = 2,
	TREES = 3,
	POSTS = 4,
	METAL = 5,
	ROCK = 6,
	GRAVEL_MOUND = 7,
	HAY_BALE = 8,
	METAL_SHEET = 9,
	BUSH_TREE = 10,
	STRAW = 11,
	METAL_PIPE = 12,
	PLASTIC = 13,
	CROWD = 14,
	OTHER_WOOD = 15,
	RUBBER = 16,
	SNOW_MOUND = 17,
	BODY_PART = 18,
	SPHERE = 19,
	CYLINDER = 20,
	NO_OF_OBJECT_TYPES = 21
}

/// These are the old used surfaces
public enum OldSurfaces	
{
	SAFARI_MUD_MERGE = 0,
	SAFARI_GRAVEL_MERGE = 1,
	BUSH = 2,
	MULCH = 3,
	SAFARI_GRASS = 4,
	GRASS = 5,
	ROUND_GRAVEL = 6,
	HEAVY_GRAVEL_MERGE = 7,
	MEDIUM_GRAVEL_MERGE = 8,
	HEAVY_GRAVEL = 9,
	MEDIUM_GRAVEL = 10,
	LIGHT_GRAVEL = 11,
	MUD_TERRAIN = 12,
	MUD_ROAD = 13,
	SHALLOW_WATER = 14,
	DEEP_WATER = 15,
	ROCK_SURF = 16,
	SNOW_ON_ICE = 17,
	ICE = 18,
	DEEP_SNOW = 19,
	SNOW_BANK_FRONT = 20,
	SNOW_BANK_REAR = 21,
	LIGHT_SNOW_ON_ROAD = 22,
	MEDIUM_SNOW_ON_ROAD = 23,
	DUSTY_TARMAC = 24,
	TARMAC = 25,
	MUD_AUSTRALIA_TERRAIN = 26,
	SAFARI_LIGHT_GRAVEL_1 = 27,
	SAFARI_GRAVEL_MERGE_2 = 28,
	WOODEN_BRIDGE = 29,
	HEAVY_SNOW_ON_ROAD = 30,
	// wet surfaces
	WET_SAFARI_GRAVEL_MERGE = 31,
	WET_LIGHT_GRAVEL = 32,
	WET_ROUND_GRAVEL = 33,
	WET_SAFARI_MUD_MERGE = 34,
	WET_MUD_ROAD = 35,
	WET_MUD_TERRAIN = 36,
	WET_MUD_AUSTRALIA_TERRAIN = 37,
	WET_MULCH = 38,
	WET_SAFARI_GRASS = 39,
	WET_GRASS = 40,
	WET_ROCK_SURF = 41,
	WET_DUSTY_TARMAC = 42,
	WET_TARMAC = 43,
	WET_SAFARI_LIGHT_GRAVEL_1 = 44,
	WET_SAFARI_GRAVEL_MERGE_2 = 45,
	WET_WOODEN_BRIDGE = 46,
	ON_WOBBLY_OBJECT = 47,
	NO_OF_SURFACES = 48
}

/// <summary>
/// Lists the different types of Physic Material there may be in the game
/// </summary>
public enum PhysicMaterialType
{
	WOOD_TYPE = 0,
	STONE_TYPE = 1,
	METAL_TYPE = 2,
	TREE_TYPE = 3,
	MATERIAL_TYPE_MAX = 4
}

/// This struct contains the physical parameters for a surface
/// cmvFricSTable1 & cmvFricSTable2, these are the two static friction reduction parameters from the LUT file
/// cmvFricKTable1 & cmvFricKTable2, these are the two dynamic friction reduction parameters from the LUT file
/// cmvSlowDown, this is a fixed slow down on the car when it is on this surface.  This is provided because the PhysX physics isn't able to give the
///              realistic frictional force to the wheels
/// cmvSlowTurnMod, this is a modifier that goes from -1.0 to 1.0, and is used to provide automatic oversteer/understeer
public struct PointInfo
{
	public float cmvFricSTable1;
	public float cmvFricSTable2;
	public float cmvFricKTable1;
	public float cmvFricKTable2;
	public float cmvSlowDown;
	public float cmvSlowTurnMod;
	public float cmvLooseRamp;
	public float cmvRumblyMag;
	public float cmvRumblyFreq;
}

/// <summary>
/// Lists the different surfaces there may be in the game
/// </summary>
public enum Surfaces
{
	BUSH = 0,
	SAFARI_GRASS = 1,
	GRASS = 2,
	ROUND_GRAVEL = 3,
	HEAVY_GRAVEL_MERGE = 4,
	MEDIUM_GRAVEL_MERGE = 5,
	HEAVY_GRAVEL = 6,
	MEDIUM_GRAVEL = 7,
	LIGHT_GRAVEL = 8,
	MUD_TERRAIN = 9,
	MUD_ROAD = 10,
	SHALLOW_WATER = 11,
	DEEP_WATER = 12,
	ROCK_SURF = 13,
	DUSTY_TARMAC = 14,
	TARMAC = 15,
	MUD_AUSTRALIA_TERRAIN = 16,
	SAFARI_LIGHT_GRAVEL_1 = 17,
	SAFARI_GRAVEL_MERGE_2 = 18,
	NO_OF_SURFACES = 19
}

/// <summary>
/// Contains the physical parameters on a wheel
/// </summary>
public struct WheelInfo
{
	public byte bRollOverTable1;
	public byte bRollOverTable2;
	public float cmvTyreAlong;
	public float cmvTyrePerp;
}
