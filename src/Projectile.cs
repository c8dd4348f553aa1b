/*
 * Moves a fired charge either straight with Translate or, when guided, by setting Rigidbody
 * velocity with a spiral wobble and steering toward the target. OnChargeStart sets per-shot state:
 * trail visibility, guidance flags and an optional HUD danger marker, which CompleteUsing
 * destroys. Update moves the projectile, and LateUpdate then runs the base collision check. A hit
 * on a SpaceObject sends a damage command through the network owner, and every hit ends the
 * projectile.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using I2.Loc;

[RequireComponent(typeof(TrailRenderer))]
public class Projectile : Charge
{
    [SerializeField]
    private Rigidbody rigidbody;
    protected TrailRenderer trail;
    [SerializeField]
    private bool trailOptimization = true;
    [SerializeField]
    [Header("Guidance for missiles")]
    private bool guidance;
    [SerializeField]
    private GuidanceType guidanceType;
    [SerializeField]
    private float guidanceSpeed = 1;
    private bool guidanceMissed;
    [Range(0f, 1f), SerializeField]
    private float guidanceSearchTargetCone = 0.95f;
    [SerializeField]
    private Vector2 spiralSpeed = Vector2.zero;
    [SerializeField]
    private Vector2 spiralRamp = Vector2.one;
    [Header("Danger marker on HUD")]
    [SerializeField]
    private bool dangerMarker;
    /// <summary>
    /// Rolled in [0.5, 1) on each enable so missiles fired together do not wobble in step.
    /// </summary>
    private float spiralRandomValue = 1;
    private HUDDangerMarkerElement dangerMarkerElement = null;
    // Target position on the previous guidance step, for the predictive lead.
    private Vector3 targetLastPosition;
    /// <summary>
    /// Kept across frames so Predict can estimate target velocity from one frame's movement.
    /// </summary>
    private Quaternion targetRotation;

    public void Awake()
    {
        trail = GetComponent<TrailRenderer>();
    }

    public void OnEnable()
    {
        spiralRandomValue = UnityEngine.Random.Range(0.5f, 1f);
        if (trail != null && trail.enabled)
        {
            trail.Clear();
        }
    }

    public override void OnChargeStart(Transform startPoint, NetworkIdentity inputTarget)
    {
        base.OnChargeStart(startPoint, inputTarget);
        if (trail != null && trailOptimization)
        {
            SpaceShipNetworkBehaviour localPlayer = SpaceShipNetworkBehaviour.Local;
            if (localPlayer != null)
            {
                bool isOwnShot = owner == localPlayer.owner;
                if (trail.enabled != isOwnShot)
                {
                    trail.enabled = isOwnShot;
                }
            }
        }
        if (guidance)
        {
            // Reset so a new shot does not reuse the last target position from an earlier flight.
            targetLastPosition = Vector3.zero;
            guidanceMissed = false;
            if (target == null)
            {
                // Without a target at launch, steering is off for the whole flight, but the guided
                // velocity and spiral still apply.
                guidanceMissed = true;
            }
        }
        if (dangerMarker)
        {
            // The marker follows this transform and is labelled with the upper-cased "a-threat"
            // translation.
            dangerMarkerElement = HUDDangerMarkersController.Instance.CreateMarker(transform, LocalizationManager.GetTermTranslation("a-threat").ToUpper(), Color.red);
        }
    }

    public override void CompleteUsing()
    {
        base.CompleteUsing();
        if (dangerMarkerElement != null)
        {
            Destroy(dangerMarkerElement.gameObject);
        }
    }

    public void UpdateTransform()
    {
        // Guided flight overwrites velocity every frame: a spiralSpeed of zero gives pure forward
        // motion at chargeSpeed, and a ramp of 1 with a random factor of 0.5 gives a wobble of 2
        // radians per second.
        if (guidance && rigidbody != null)
        {
            //Transform velCum, wave and spiral
            rigidbody.velocity = transform.forward * chargeSpeed +
                transform.right * Mathf.Sin(Time.time / (spiralRamp.x * spiralRandomValue)) * spiralSpeed.x +
                transform.up * Mathf.Cos(Time.time / (spiralRamp.y * spiralRandomValue)) * spiralSpeed.y;
            //Guidance
            if (target != null && !guidanceMissed)
            {
                Vector3 targetVector = target.transform.position - transform.position;
                // Dot of unit vectors is the cosine of the angle, so 0.95 is a cone of about 18
                // degrees to each side.
                float angle = Vector3.Dot(transform.forward, targetVector.normalized);
                bool inSearchCone = angle >= guidanceSearchTargetCone;
                switch (guidanceType)
                {
                    case GuidanceType.Simple: //Slow guidance "S"
                        if (inSearchCone)
                        {
                            targetRotation = Quaternion.LookRotation(targetVector);
                            // RotateTowards turns at most guidanceSpeed degrees per frame, so the
                            // turn rate follows frame rate.
                            rigidbody.MoveRotation(Quaternion.RotateTowards(transform.rotation, targetRotation, guidanceSpeed));
                        }
                        break;
                    // Predictive steering ignores the search cone and aims at the predicted
                    // meeting point.
                    case GuidanceType.Predictive: //Predictive guidance "P"
                        targetRotation = Quaternion.LookRotation(Predict(transform.position, target.gameObject.transform.position,
                            targetLastPosition, chargeSpeed) - transform.position);
                        rigidbody.MoveRotation(Quaternion.RotateTowards(transform.rotation, targetRotation, guidanceSpeed));
                        targetLastPosition = target.gameObject.transform.position;
                        break;
                }
            }
        }
        else
        {
            transform.Translate(Vector3.forward * chargeSpeed * Time.deltaTime);
        }
    }

    public static Vector3 Predict(Vector3 sPos, Vector3 tPos, Vector3 tLastPos, float pSpeed)
    {
        // Target velocity is estimated from its displacement over this frame.
        Vector3 tVel = (tPos - tLastPos) / Time.deltaTime;
        float timeFly = GetProjFlightTime(tPos - sPos, tVel, pSpeed);
        if (timeFly > 0) //flyTime can be negative in some cases
        {
            return tPos + timeFly * tVel;
        }
        return tPos;
    }

    private static float GetProjFlightTime(Vector3 dist, Vector3 tVel, float pSpeed)
    {
        // Solves |dist + tVel·t| = pSpeed·t, a quadratic in t, with the coefficients below.
        float
            // Equation:
            a = Vector3.Dot(tVel, tVel) - pSpeed * pSpeed,
            b = 2.0f * Vector3.Dot(tVel, dist),
            c = Vector3.Dot(dist, dist),
            d = b * b - 4 * a * c;

        if (d > 0)
        {
            // This root form keeps a stationary target sane: tVel zero gives a = −s², b = 0, and t
            // = |dist| / pSpeed.
            return 2 * c / (Mathf.Sqrt(d) - b);
        }
        // Returns −1 when there is no real interception time, so Predict aims at the target's
        // current position.
        return -1;
    }

    public override void OnHit(RaycastHit hit)
    {
        base.OnHit(hit);
        SpaceObject spaceObject = hit.transform.GetComponent<SpaceObject>();

        if (spaceObject != null)
        {
            // The direction runs from the projectile to the hit point; the attack point is stored
            // in the receiver's local space.
            Vector3 point = hit.point - transform.position;
            point.Normalize();
            AttackArgs attackArgs = new AttackArgs()
            {
                attackDirection = point,
                attackPoint = spaceObject.transform.InverseTransformPoint(hit.point),
                damage = damage,
                receiver = spaceObject.GetComponent<NetworkIdentity>().netId,
                attacker = owner.networkBehaviour.netId
            };
            networkOwner.CallCmdDamage(attackArgs);
        }

        // Runs for every hit, including objects that are not SpaceObjects.
        CompleteUsing();
    }

    private void Update()
    {
        UpdateTransform();
    }

    /// <summary>
    /// Collision is checked in LateUpdate, after this frame's movement in Update.
    /// </summary>
    private void LateUpdate()
    {
        CheckCollision();
    }
}
