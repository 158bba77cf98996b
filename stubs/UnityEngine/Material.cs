// Stand-in for Unity's Material, Shader, Texture and Texture2D (Unity 4), written from this game's calls; not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A material: a shader and the named values set on it, kept as given.</summary>
	public class Material : Object
	{
		Dictionary<string, object> mValues = new Dictionary<string, object>();

		public Shader shader;
		public Vector2 mainTextureOffset;

		Material() { }

		public Material(Shader shader) { this.shader = shader; }

		/// <summary>A copy of another material's shader and values.</summary>
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			mainTextureOffset = source.mainTextureOffset;
			mValues = new Dictionary<string, object>(source.mValues);
		}

		/// <summary>"_Color"; white until set.</summary>
		public Color color
		{
			get { return GetColor("_Color"); }
		}

		/// <summary>"_MainTex".</summary>
		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		/// <summary>Whether a value of that name has been set.</summary>
		public bool HasProperty(string propertyName) => mValues.ContainsKey(propertyName);

		public void SetVector(string propertyName, Vector4 value) { mValues[propertyName] = value; }
		public void SetTexture(string propertyName, Texture value) { mValues[propertyName] = value; }

		public Color GetColor(string propertyName) => mValues.TryGetValue(propertyName, out object v) ? (Color)v : Color.white;
		public Vector4 GetVector(string propertyName) => mValues.TryGetValue(propertyName, out object v) ? (Vector4)v : Vector4.zero;
		public Texture GetTexture(string propertyName) => mValues.TryGetValue(propertyName, out object v) ? (Texture)v : null;
	}

	/// <summary>A shader, known by name only.</summary>
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();

		Shader() { }

		/// <summary>The shader of that name; the same object for the same name.</summary>
		public static Shader Find(string name)
		{
			if (!sShaders.TryGetValue(name, out Shader s))
			{
				sShaders[name] = s = new Shader { name = name };
			}
			return s;
		}
	}

	/// <summary>An image; no pixels here.</summary>
	public class Texture : Object
	{
	}

	/// <summary>A 2D image; no pixels here.</summary>
	public class Texture2D : Texture
	{
	}
}
