/*
 * Base for ship parts: Init records the owning ship and module id, marks the module as
 * initialized, and fills the renderer list if it is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpaceShipModule : MonoBehaviour
{
	[SerializeField]
	private List<MeshRenderer> meshRenderers;

	public float mass;

	public SpaceShip owner
	{
		get;
		protected set;
	}

	public bool isInit
	{
		get;
		private set;
	}

	public int moduleId
	{
		get;
		private set;
	}

	/// <summary>
	/// Uses the runtime type, so each subclass reports its own class name.
	/// </summary>
	public string itemName => GetType().Name;

	public List<MeshRenderer> GetMeshRenderers()
	{
		return meshRenderers;
	}

	/// <summary>
	/// The subclasses shown call this first, so owner is already set when they change the ship.
	/// </summary>
	public virtual void Init(SpaceShip inputOwner, int inputModuleId)
	{
		Debug.LogFormat("{0} {1} - {2}: initialization, owner - {3}, moduleId - {4}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, inputOwner.name, inputModuleId);
		owner = inputOwner;
		moduleId = inputModuleId;
		isInit = true;
		CacheMeshRenderers();
	}

	public virtual bool CanShowEffects()
	{
		return true;
	}

	private void CacheMeshRenderers()
	{
		// A renderer list set in the inspector is kept, and it is filled from the hierarchy only
		// when it is null or empty.
		if (meshRenderers == null || meshRenderers.Count == 0)
		{
			meshRenderers = Utilities.CacheMeshRenderers(base.transform);
		}
	}
}
