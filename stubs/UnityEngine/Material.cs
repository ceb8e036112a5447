// Stand-in for the engine's Material (UnityEngine), written for this project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
	// Named shader properties held in dictionaries; nothing is drawn.
	public class Material : Object
	{
		Shader m_Shader;
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

		// A blank material (the resource loader's placeholder).
		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			m_Shader = source.m_Shader;
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
		}

		// The renderer that made this copy with its material / materials getter.
		internal Object HostOwner;

		public Shader shader
		{
			get { return m_Shader; }
			set { m_Shader = value; }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		// Colours and vectors share one slot per name, as in the engine.
		public void SetColor(string propertyName, Color color)
		{
			m_Vectors[propertyName] = color;
		}

		public Color GetColor(string propertyName)
		{
			return GetVector(propertyName);
		}

		public void SetVector(string propertyName, Vector4 vector)
		{
			m_Vectors[propertyName] = vector;
		}

		public Vector4 GetVector(string propertyName)
		{
			Vector4 v;
			return m_Vectors.TryGetValue(propertyName, out v) ? v : Vector4.zero;
		}

		public void SetFloat(string propertyName, float value)
		{
			m_Floats[propertyName] = value;
		}

		public float GetFloat(string propertyName)
		{
			float f;
			return m_Floats.TryGetValue(propertyName, out f) ? f : 0f;
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			m_Textures[propertyName] = texture;
		}

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return m_Textures.TryGetValue(propertyName, out t) ? t : null;
		}
	}
}
