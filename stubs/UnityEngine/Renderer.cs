// Stand-in for the Unity engine: Renderer (holds its materials and flags; nothing is drawn).
namespace UnityEngine
{
	public partial class Renderer : Component
	{
		Material[] m_materials = new Material[0];

		// Renderer.enabled is the renderer's own flag, not Behaviour.enabled.
		public bool enabled { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
		public int sortingOrder { get; set; }

		public Material sharedMaterial
		{
			get { return m_materials.Length > 0 ? m_materials[0] : null; }
			set
			{
				if (m_materials.Length == 0)
				{
					m_materials = new Material[1];
				}
				m_materials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_materials.Clone(); }
			set { m_materials = (Material[])value.Clone(); }
		}

		// The first read gives this renderer its own copy of the shared material; later reads return that copy.
		// Assigning sets the shared material, which is copied again on the next read, as in Unity.
		public Material material
		{
			get
			{
				if (m_materials.Length == 0 || m_materials[0] == null)
				{
					return null;
				}
				m_materials[0] = Instanced(m_materials[0]);
				return m_materials[0];
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_materials.Length; i++)
				{
					if (m_materials[i] != null)
					{
						m_materials[i] = Instanced(m_materials[i]);
					}
				}
				return (Material[])m_materials.Clone();
			}
		}

		Material Instanced(Material shared)
		{
			if (shared.instanceOwner == this)
			{
				return shared;
			}
			Material copy = new Material(shared);
			copy.name = shared.name + " (Instance)";
			copy.instanceOwner = this;
			return copy;
		}
	}
}
