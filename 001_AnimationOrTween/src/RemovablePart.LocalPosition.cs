using UnityEngine;

public partial class RemovablePart
{
	/// <summary>
	/// The point, in the part mesh's own space, that its vertices are pulled toward as it is
	/// dented: the mesh origin, which is the part's pivot.
	/// </summary>
	static readonly Vector3 kLocalPosition = Vector3.zero;
}
