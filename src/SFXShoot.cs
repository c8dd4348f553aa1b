using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays a shot sound each time the weapon animation handler raises its shoot event, and
/// unsubscribes on destroy.
/// </summary>
public class SFXShoot : MonoBehaviour
{
	public FXWeaponAnimationHandler eventCaster;
	public SFXPlayer shootPlayer;
	
	public void Start()
	{
		eventCaster.shootAnimationEvent += Shoot;
	}

	public void OnDestroy()
	{
		eventCaster.shootAnimationEvent -= Shoot;
	}

	public void Shoot()
	{
		shootPlayer.Play();
	}
}
