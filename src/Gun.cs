/*
 * Fires a single projectile with heat-dependent random spread and passes it the target's network
 * identity. Each frame it runs cooling and turret rotation in Update, then preparation in
 * LateUpdate.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Gun : Weapon
{
	public static string ChargesPath => string.Empty;

	public override GameObject Shoot()
	{
		chargeRotation = projectileStartPoint.rotation.eulerAngles;
		// Spread grows linearly with heat, from dispersion when cold up to three times dispersion
		// at overHeating. For example, dispersion 1 at half heat gives 1 × 0.5 × 2 + 1 = 2.
		float spread = dispersion * (currentHeating / overHeating) * 2f + dispersion;
		randomDispersionVector = new Vector3(Random.Range(0f - spread, spread), Random.Range(0f - spread, spread), 0f);
		// The random x/y offset is scaled by 0.005 before it tilts the forward vector, so the
		// extra rotation stays small.
		chargeRotation += Quaternion.FromToRotation(Vector3.forward, Vector3.forward + randomDispersionVector * 0.005f).eulerAngles;
		Charge firedCharge = ResourceLoader.Instance.Load(ChargesPath + charge.name, true).GetComponent<Charge>();
		firedCharge.transform.position = projectileStartPoint.transform.position;
		firedCharge.transform.rotation = Quaternion.Euler(chargeRotation);
		NetworkIdentity networkIdentity = null;
		// When there is no target, the charge is started with a null network identity.
		if (target != null)
		{
			networkIdentity = target.GetComponent<NetworkIdentity>();
		}
		firedCharge.StartCharge(projectileStartPoint, networkIdentity, (SpaceShipFighter)owner);
		base.Shoot();
		return firedCharge.gameObject;
	}

	public void Update()
	{
		CalculateCooling();
		CalculateTurretRotation();
	}

	public void LateUpdate()
	{
		CalculatePreparation();
	}
}
