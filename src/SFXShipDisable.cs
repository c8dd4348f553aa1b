using UnityEngine;

/// <summary>
/// Shows a particle effect and plays a sound when the owner ship raises its disable event.
/// </summary>
public class SFXShipDisable : MonoBehaviour
{
	public SpaceShip owner;
	public SFXPlayer player;
	public ParticleSystem pSystem;

	public void Start()
	{
		owner.DisableSpaceObjectEvent += Play;
	}

	public void Play( SpaceObject sObject )
	{
		pSystem.gameObject.SetActive(true);
		pSystem.Play();
		player.Play();
	}
}
