using UnityEngine;

public partial class RemovablePart
{
	// The point dents pull the vertices toward: the mesh origin (the part's pivot).
	static readonly Vector3 kLocalPosition = Vector3.zero;
}
