/*
 * Plays a near-miss sound when this projectile's trigger touches a layer-15 collider, provided the
 * projectile was not fired by the local player.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SFXBulletNear : SFXPlayer
{
	public Projectile projectile;

	public void OnTriggerEnter(Collider collider)
	{
		// Random.Range with ints excludes its upper bound, so it returns 0 to 3, and only 3
		// passes: one chance in four.
		if ((collider.gameObject.layer == 15) && SpaceShipNetworkBehaviour.Local != null && (projectile.owner.networkBehaviour.netId != SpaceShipNetworkBehaviour.Local.netId) && (Random.Range(0, 4) > 2))
		{
			Play();
		}
	}
}
