// Stand-in for the engine's MeshRenderer (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
