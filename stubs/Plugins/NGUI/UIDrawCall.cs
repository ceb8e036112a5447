// Stand-in for NGUI's UIDrawCall (only its clipping modes are used here), written for this project's callers.

public class UIDrawCall
{
	public enum Clipping
	{
		None,
		HardClip,
		SoftClip,
	}
}
