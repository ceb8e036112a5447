// Stand-in for the engine's Shader (UnityEngine), written for this project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
	// Shaders are names here; the global properties and keywords are held.
	public sealed class Shader : Object
	{
		static Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();
		static Dictionary<string, Vector4> s_GlobalVectors = new Dictionary<string, Vector4>();
		static Dictionary<string, float> s_GlobalFloats = new Dictionary<string, float>();
		static Dictionary<string, Texture> s_GlobalTextures = new Dictionary<string, Texture>();
		static HashSet<string> s_Keywords = new HashSet<string>();

		public Shader()
		{
		}

		// One shader per name, as the engine finds each built one once.
		public static Shader Find(string name)
		{
			Shader shader;
			if (!s_Found.TryGetValue(name, out shader))
			{
				shader = new Shader();
				shader.name = name;
				s_Found[name] = shader;
			}
			return shader;
		}

		public static void SetGlobalVector(string propertyName, Vector4 vec)
		{
			s_GlobalVectors[propertyName] = vec;
		}

		public static void SetGlobalFloat(string propertyName, float value)
		{
			s_GlobalFloats[propertyName] = value;
		}

		public static void SetGlobalTexture(string propertyName, Texture tex)
		{
			s_GlobalTextures[propertyName] = tex;
		}

		public static void EnableKeyword(string keyword)
		{
			s_Keywords.Add(keyword);
		}

		public static void DisableKeyword(string keyword)
		{
			s_Keywords.Remove(keyword);
		}
	}
}
