/*
 * Plays a hit sound when the owning ship takes damage, but only on the local player's ship and
 * only while it has no fire on board.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SFXBulletHit : SFXPlayer
{
    public SpaceShipFighter owner;

    public override void Awake()
    {
        base.Awake();
        // owner must be assigned before Awake runs, because the subscription happens here and is
        // removed again in OnDestroy.
        owner.DamageTakenEvent += OnHit;
    }

    public void OnDestroy()
    {
        owner.DamageTakenEvent -= OnHit;
    }

    public void OnHit(float shieldDamage, float structureDamage, AttackArgs args)
    {
        if ((!owner.isFireOnBoard) && owner.networkBehaviour.isLocalPlayer)
        {
            Play();
        }
    }
}
