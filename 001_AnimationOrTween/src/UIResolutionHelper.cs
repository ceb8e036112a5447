using UnityEngine;

static public class UIResolutionHelper
{
	static public bool GetUseHighResAssets()
	{
		// systemMemorySize is in megabytes; 768 or less selects low-res art on every platform, not
		// just Android.
		return SystemInfo.systemMemorySize > c_memForLowResImagesAndroid;			
	}

	const string	 c_lowResAppendage = "_lowres";
	const int 		 c_memForLowResImages = 512; // in megabytes
	const int 		 c_memForLowResImagesAndroid = 768; //the android build needs to know if it's a 1gb or 2gb device

	//use this static method to figure out if we should be using high or low res ui assets
	static public string GetDeviceSpecificAtlasAddition()
	{
		// High res adds no suffix to the atlas name.
		return GetUseHighResAssets() ? string.Empty : c_lowResAppendage;
	}
	
	//a multiplier for the default uv coordinates
	static public float GetDeviceSpecificUITextureMultiplier()
	{
		return 1.0f;
	}
	
	
}
