using UnityEngine;

/// <summary>
/// Plays the explosion of a space object where it is disabled. A hangar dummy turns it off.
/// </summary>
public class FXSpaceObjectDestroyHandler : MonoBehaviour
{
	public GameObject explosion;

	// Seconds the explosion is kept before it is removed.
	public float explosionLifetime = 5f;

	void Start()
	{
		GetComponent<SpaceObject>().DisableSpaceObjectEvent += OnDisableSpaceObject;
	}

	void OnDestroy()
	{
		SpaceObject owner = GetComponent<SpaceObject>();
		if (owner != null)
		{
			owner.DisableSpaceObjectEvent -= OnDisableSpaceObject;
		}
	}

	void OnDisableSpaceObject(SpaceObject owner)
	{
		if (!enabled)
			return;
		GameObject fx = Instantiate(explosion);
		fx.transform.position = owner.transform.position;
		fx.SetActive(true);
		Destroy(fx, explosionLifetime);
	}
}
