// Stand-in for the Unity engine: Material (holds its shader, keywords and property values; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Material : Object
	{
		readonly Dictionary<int, object> m_properties = new Dictionary<int, object>();
		string[] m_keywords = new string[0];

		// The renderer whose own copy this is (Renderer.material clones a material it does not own).
		[System.NonSerialized] internal Renderer instanceOwner;

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			renderQueue = source.renderQueue;
			m_keywords = (string[])source.m_keywords.Clone();
			foreach (KeyValuePair<int, object> property in source.m_properties)
			{
				m_properties[property.Key] = property.Value;
			}
		}

		public string[] shaderKeywords
		{
			get { return (string[])m_keywords.Clone(); }
			set { m_keywords = (string[])value.Clone(); }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		// The shader has a property when the material holds a value for it.
		public bool HasProperty(string name)
		{
			return m_properties.ContainsKey(Shader.PropertyToID(name));
		}

		T Get<T>(int id)
		{
			object value;
			return m_properties.TryGetValue(id, out value) && value is T ? (T)value : default(T);
		}

		public void SetFloat(int nameID, float value) { m_properties[nameID] = value; }
		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
		public float GetFloat(string name) { return Get<float>(Shader.PropertyToID(name)); }

		public void SetColor(string name, Color value) { m_properties[Shader.PropertyToID(name)] = value; }
		public Color GetColor(string name) { return Get<Color>(Shader.PropertyToID(name)); }

		public void SetVector(int nameID, Vector4 value) { m_properties[nameID] = value; }
		public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }

		// A texture's offset is kept under "<name>_ST", the property Unity keeps its scale and offset in.
		public void SetTextureOffset(string name, Vector2 value) { m_properties[Shader.PropertyToID(name + "_ST")] = value; }
		public Vector2 GetTextureOffset(string name) { return Get<Vector2>(Shader.PropertyToID(name + "_ST")); }
	}
}
