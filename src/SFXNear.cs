using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays a fly-by sound for fast ships and a whiz sound for other players' charges that enter this
/// trigger. Both sounds play only when a local player's ship exists.
/// </summary>
public class SFXNear : MonoBehaviour
{
	public SFXPlayer nearShipPlayer;
	public SFXPlayer nearBulletPlayer;

	public void OnTriggerEnter(Collider collider)
	{
		switch(collider.gameObject.layer)
		{
			// For layer 9, the ship is found on the collider's root. It must move at 30 or more,
			// and at 30 or more relative to the local ship, so a ship flying alongside stays
			// silent.
			case 9:
				SpaceShipFighter ship = collider.transform.root.GetComponent<SpaceShipFighter>();
                if (ship == null)
                {
                    return;
                }
				if (ship.velocity.magnitude < 30f)
                {
                    return;
                }
				// With no local ship (a server, or before the spawn) there is no one to hear it.
				if( SpaceShipNetworkBehaviour.Local == null || ( ship.velocity - SpaceShipNetworkBehaviour.Local.owner.velocity ).magnitude < 30f )
                {
                    return;
                }
				nearShipPlayer.Play();
				break;
			// For layer 10, the charge must have an owner with a network behaviour, and that owner
			// must not be the local player.
			case 10:
				Charge bullet = collider.GetComponent<Charge>();
				if (bullet != null && SpaceShipNetworkBehaviour.Local != null && bullet.owner.networkBehaviour != null && bullet.owner.networkBehaviour.netId != SpaceShipNetworkBehaviour.Local.netId)
                {
                    nearBulletPlayer.Play();
                }
				break;
		}
    }
}
