// Part of the stand-in for Unity's engine (headless, no renderer): a bag of shader properties.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, object> props = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			shader = source.shader;
			props = new Dictionary<string, object>(source.props);
			name = source.name;
		}

		public Shader shader { get; set; }

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return Get("_MainTex_ST.offset", Vector2.zero); }
			set { SetTextureOffset("_MainTex", value); }
		}

		T Get<T>(string key, T def) { object v; return props.TryGetValue(key, out v) && v is T ? (T)v : def; }

		public void SetTexture(string propertyName, Texture texture) { props[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
		public void SetTextureOffset(string propertyName, Vector2 offset) { props[propertyName + "_ST.offset"] = offset; }
		public void SetTextureScale(string propertyName, Vector2 scale) { props[propertyName + "_ST.scale"] = scale; }
		public void SetColor(string propertyName, Color color) { props[propertyName] = color; }
		public void SetFloat(string propertyName, float value) { props[propertyName] = value; }
		public void SetInt(string propertyName, int value) { props[propertyName] = (float)value; }
		public void SetVector(string propertyName, Vector4 vector) { props[propertyName] = vector; }
		/// <summary>
		/// A value stored under the same name by SetColor comes back here as a zero vector, while
		/// Unity keeps colors and vectors in one store and returns either through GetVector.
		/// </summary>
		public Vector4 GetVector(string propertyName) { return Get(propertyName, new Vector4()); }

		internal override Object CloneObject() { return new Material(this); }
	}
}
