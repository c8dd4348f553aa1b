// Stand-in for the Unity engine: LayerMask (layer names and masks).
namespace UnityEngine
{
	public partial struct LayerMask
	{
		// Unity's built-in layers; the project's own layers were named in its settings, which the start gives with SetLayerName.
		static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int mask) { LayerMask result = new LayerMask(); result.m_Mask = mask; return result; }

		// Stand-in for the project's layer settings (Tags and Layers).
		public static void SetLayerName(int layer, string name)
		{
			s_names[layer] = name;
		}

		public static int NameToLayer(string layerName)
		{
			return string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(s_names, layerName);
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer >= 0)
				{
					mask |= 1 << layer;
				}
			}
			return mask;
		}
	}
}
