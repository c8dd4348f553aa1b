/*
 * On Start, replaces the shader on every material of every child MeshRenderer, inactive ones
 * included, with the shader listed for the current Unity quality level.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ShaderOptimizationLevel
{
	[SerializeField]
	private Shader shader;
	[SerializeField]
	private int graphicLevel;

	public Shader GetShader()
	{
		return shader;
	}
}

public class ShaderOptimizer : MonoBehaviour
{
	[SerializeField]
	private List<ShaderOptimizationLevel> graphicsLevels;

	private void Start()
	{
		ShaderOptimizationLevel graphicLevel = GetCurrentOptimizationShader();
		Shader shader = graphicLevel.GetShader();
		MeshRenderer[] childMeshes = transform.GetComponentsInChildren<MeshRenderer>(true);
		foreach (MeshRenderer childMesh in childMeshes)
		{
			// The materials property returns per-renderer material instances, so the shared
			// material assets are left unchanged.
			foreach (Material material in childMesh.materials)
			{
				material.shader = shader;
			}
		}
	}

	private ShaderOptimizationLevel GetCurrentOptimizationShader()
	{
		int qualityLevel = QualitySettings.GetQualityLevel();
		// The list is indexed directly by quality level, so it needs an entry for every quality
		// level starting at 0; a shorter list throws here.
		return graphicsLevels[qualityLevel];
	}
}
