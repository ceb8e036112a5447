// Stand-in for the engine's MeshFilter (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		Mesh m_Mesh;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; }
		}
	}
}
