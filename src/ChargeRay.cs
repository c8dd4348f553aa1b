/*
 * Beam-style charge that moves forward every frame and draws a line from its start point to its
 * current position, then checks for a hit. On hitting a SpaceObject it ends the line at the hit
 * point and sends damage through the owner's network behaviour.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ChargeRay : Charge
{
  public LineRenderer lineRenderer;

  public void UpdateTransform()
  {
    transform.Translate(Vector3.forward * chargeSpeed * Time.deltaTime);
  }

  public override void OnHit(RaycastHit hit)
  {
    SpaceObject so = hit.transform.GetComponent<SpaceObject>();
    if (so != null)
    {
      lineRenderer.SetPosition(0, m_startPoint.position);
      lineRenderer.SetPosition(1, hit.point);

      Vector3 direction = hit.point - transform.position;
      direction.Normalize();

      AttackArgs attackArg = new AttackArgs();
      attackArg.attackDirection = direction;
      // The attack point is stored in the receiver's local space.
      attackArg.attackPoint = so.transform.InverseTransformPoint(hit.point);
      attackArg.damage = damage;
      attackArg.receiver = so.GetComponent<NetworkIdentity>().netId;
      attackArg.attacker = owner.networkBehaviour.netId;

      networkOwner.CallCmdDamage(attackArg);
    }
  }

  public void Update()
  {
    UpdateTransform();
  }

  private void LateUpdate()
  {
    if (m_startPoint != null && lineRenderer != null)
    {
      lineRenderer.SetPosition(0, m_startPoint.position);
      lineRenderer.SetPosition(1, transform.position);
    }
    // Runs after the line is drawn, so on a hit frame OnHit's endpoint replaces it.
    CheckCollision();
  }
}
