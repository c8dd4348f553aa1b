using UnityEngine;

/// <summary>
/// The special weapon state of a ship's animator. It holds the ship's weapon sound and particles,
/// which SpaceShipAnimations hands it at Start.
/// </summary>
public class ShipSpecialWeaponAnimationState : StateMachineBehaviour
{
	public AudioSource audioSource;
	public ParticleSystem particleSystem;
}
