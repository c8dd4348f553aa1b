/*
 * Sets one shader, chosen by GraphicsUtilities.CurrentShipsLevel, on the ship's renderers. Awake
 * fills shipMeshes with child renderers that have any material whose shader name contains
 * "Standard", unless the serialized list already has entries. Start then applies the shader.
 * UpdateOptimization can be called again to reapply the shader after the level changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShipOptimizer : MonoBehaviour
{
	[SerializeField]
	private List<ShaderOptimizationLevel> graphicsLevels;

	[SerializeField]
	private List<MeshRenderer> shipMeshes;

	private void Awake()
	{
		CacheRenderers(false);
	}

	private void Start()
	{
		UpdateOptimization();
	}

	public void CacheRenderers(bool force = false)
	{
		// With force set, the existing list is kept and only renderers not already in it are
		// added.
		if (shipMeshes != null && shipMeshes.Count > 0 && !force)
		{
			return;
		}

		if (shipMeshes == null)
		{
			shipMeshes = new List<MeshRenderer>();
		}

		MeshRenderer[] childMeshes = transform.GetComponentsInChildren<MeshRenderer>(true);
		foreach (MeshRenderer childMesh in childMeshes)
		{
			// Outside play mode, reading materials would create material copies, so the shared
			// materials are read instead.
			Material[] materials = Application.isPlaying ? childMesh.materials : childMesh.sharedMaterials;
			foreach (Material material in materials)
			{
				if (material.shader.name.Contains("Standard") && !shipMeshes.Contains(childMesh))
				{
					shipMeshes.Add(childMesh);
				}
			}
		}
	}

	public void UpdateOptimization()
	{
		ShaderOptimizationLevel graphicLevel = GetCurrentOptimizationShader();
		Shader shader = graphicLevel.GetShader();
		MeshRenderer[] childMeshes = transform.GetComponentsInChildren<MeshRenderer>(true);
		foreach (MeshRenderer shipMesh in shipMeshes)
		{
			// The material property is only the renderer's first material, so any further
			// materials keep their shader. Once replaced, the shader name may no longer contain
			// "Standard", and a forced CacheRenderers keeps these renderers only because it never
			// clears the list.
			shipMesh.material.shader = shader;
		}
	}

	private ShaderOptimizationLevel GetCurrentOptimizationShader()
	{
		int shipLevel = GraphicsUtilities.CurrentShipsLevel;
		// The list is indexed by the ships level, so it needs an entry for every level the setting
		// can return.
		return graphicsLevels[shipLevel];
	}
}
