// Part of the engine stand-in (UnityEngine): the engine imports meshes from art; this reads the placeholder geometry (Wavefront .obj) for Resources.Load.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	// Reads the plain subset of a Wavefront .obj file:
	//   v x y z [r g b]   a vertex, in the engine's space as written (metres, y up, left-handed; no axis flip),
	//                     with an optional vertex colour (default white)
	//   f a b c [d ...]   a face of 1-based vertex indices, fanned into triangles
	//   usemtl NAME       starts the next submesh (the renderer's material for it is set by the prefab)
	// Other lines (#) are ignored.
	internal static class ObjMeshReader
	{
		internal static Mesh Read(string name, string file)
		{
			List<Vector3> vertices = new List<Vector3>();
			List<Color> colors = new List<Color>();
			List<List<int>> subMeshes = new List<List<int>>();
			subMeshes.Add(new List<int>());
			foreach (string line in File.ReadAllLines(file))
			{
				string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length == 0)
				{
					continue;
				}
				if (parts[0] == "v")
				{
					vertices.Add(new Vector3(Number(parts[1]), Number(parts[2]), Number(parts[3])));
					colors.Add(parts.Length >= 7 ? new Color(Number(parts[4]), Number(parts[5]), Number(parts[6]), 1f) : new Color(1f, 1f, 1f, 1f));
				}
				else if (parts[0] == "usemtl")
				{
					if (subMeshes[subMeshes.Count - 1].Count > 0)
					{
						subMeshes.Add(new List<int>());
					}
				}
				else if (parts[0] == "f")
				{
					int[] face = new int[parts.Length - 1];
					for (int i = 1; i < parts.Length; i++)
					{
						face[i - 1] = int.Parse(parts[i], CultureInfo.InvariantCulture) - 1;
					}
					List<int> current = subMeshes[subMeshes.Count - 1];
					for (int i = 1; i + 1 < face.Length; i++)
					{
						current.Add(face[0]);
						current.Add(face[i]);
						current.Add(face[i + 1]);
					}
				}
			}

			Mesh mesh = new Mesh();
			mesh.name = name;
			mesh.vertices = vertices.ToArray();
			mesh.colors = colors.ToArray();
			SetSubMeshes(mesh, subMeshes);
			mesh.RecalculateBounds();
			return mesh;
		}

		private static void SetSubMeshes(Mesh mesh, List<List<int>> subMeshes)
		{
			mesh.subMeshCount = subMeshes.Count;
			for (int i = 0; i < subMeshes.Count; i++)
			{
				mesh.SetTriangles(subMeshes[i].ToArray(), i);
			}
		}

		private static float Number(string s)
		{
			return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
		}
	}
}
