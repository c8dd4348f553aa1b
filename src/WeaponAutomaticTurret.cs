/*
 * Aims and fires a Weapon without direct input. Every 0.1 s it picks the nearest enabled fighter
 * from another object group within radar locking range. It passes that fighter to the weapon and
 * fires through ForceActivateWeapon when accuracy is high enough and the last obstacle ray did not
 * hit something else. Every frame it sets the weapon's view point to the target, or to its
 * predicted intercept point. Without a target it picks a random point near the turret every 5 s.
 */
using UnityEngine;

public class WeaponAutomaticTurret : MonoBehaviour
{
    [SerializeField, Header("Input weapon")]
    private Weapon weapon;

    [Header("Auto search targets"), SerializeField]
    private bool searchingTargets = true;

    [SerializeField]
    private float serachingDistance = 1500;

    [SerializeField]
    private float requiredAccuracyToFire = 0.4f;

    [Header("Check obstacle"), SerializeField]
    private bool checkObstacle = true;

    [Header("Use intercept point?"), SerializeField]
    private bool calculateInterceptPoint = true;

    /// <summary>
    /// Time since the last random aim point while there is no target; it resets at 5 s.
    /// </summary>
    private float automaticTrackingTimer;

    private float searchingTime;
    /// <summary>
    /// True when the last ray hit something other than the target; it persists between probes.
    /// </summary>
    private bool obstacleProbeResult;
    /// <summary>
    /// Adds the scan interval on each scan that finds a target, so a ray is cast about every fifth
    /// such scan.
    /// </summary>
    private float searchObstacleTime;

    [SerializeField]
    private SpaceShip currentTarget; //Other ship

    [Header("Random behaviour simulation")]
    [SerializeField]
    private Vector2 randomTargetingZoneX = new Vector2(-100, 100);

    /// <summary>
    /// The offset is always positive, so random aim points sit 2 to 5 units above the turret.
    /// </summary>
    [SerializeField]
    private Vector2 randomTargetingZoneY = new Vector2(2, 5);

    [SerializeField]
    private Vector2 randomTargetingZoneZ = new Vector2(-100, 100);

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        if (weapon == null)
            return;

        if (searchingTargets)
        {
            searchingTime += Time.deltaTime;

            if (searchingTime > 0.1f)
            {
                if (weapon.owner != null)
                {
                    // The radar's locking range replaces the serialized search distance when a
                    // radar exists; the owner must be a SpaceShipFighter or the cast throws.
                    Radar radar = ((SpaceShipFighter)weapon.owner).GetRadar();
                    if (radar != null)
                        serachingDistance = radar.lockingRange;

                    float minDistance = float.MaxValue;
                    // The target is picked afresh each scan, so one gone out of range or disabled is dropped.
                    currentTarget = null;

                    foreach (System.Collections.DictionaryEntry targetObject in SpaceObject.spaceObjects)
                    {
                        // Only fighters are candidates; other space objects are skipped.
                        if (!targetObject.Value.GetType().Equals(typeof(SpaceShipFighter)))
                            continue;
                        SpaceShip ship = (SpaceShip)targetObject.Value;

                        if (!ship.enabled)
                            continue;
                        // Ships in the owner's object group are skipped.
                        if (ship.objectGroup == weapon.owner.objectGroup)
                            continue;

                        float distance = Vector3.Distance(transform.position, ship.transform.position);
                        if (distance > serachingDistance)
                            continue;

                        // Using <= means a tie goes to the ship found later in iteration order.
                        if (distance <= minDistance)
                        {
                            currentTarget = ship;
                            minDistance = distance;
                        }
                    }

                    if (checkObstacle && currentTarget != null)
                    {
                        searchObstacleTime += searchingTime;

                        if (searchObstacleTime > 0.5f)
                        {
                            RaycastHit hit = new RaycastHit();
                            bool raycast = Physics.Raycast(transform.position, currentTarget.transform.position - transform.position, out hit, serachingDistance);

                            // A ray that hits nothing leaves the previous result unchanged; the
                            // ray reaches only as far as the search distance.
                            if (raycast)
                                obstacleProbeResult = hit.transform != currentTarget.transform;

                            searchObstacleTime = 0f;
                        }
                    }

                    // Passes null when no candidate was found, clearing the weapon's target.
                    weapon.SetTarget(currentTarget);

                    if (currentTarget != null)
                    {
                        var crosshairAccuracy = weapon.GetAccuracy();
                        // With the default 0.4, the attack point must lie within 6 units of the
                        // gun's axis.
                        var isFiring = crosshairAccuracy >= requiredAccuracyToFire;
                        var firingAllowed = isFiring && !obstacleProbeResult;
                        if (firingAllowed)
                            weapon.ForceActivateWeapon();
                    }
                }

                searchingTime = 0f;
            }
        }

        // Aiming runs every frame, independent of the scan timer.
        SpaceObject target = weapon.target;
        if (target == null)
        {
            automaticTrackingTimer += Time.deltaTime;

            if (automaticTrackingTimer >= 5f)
            {
                automaticTrackingTimer = 0;
                weapon.SetViewPoint(new Vector3(transform.position.x + Random.Range(randomTargetingZoneX.x, randomTargetingZoneX.y), transform.position.y + Random.Range(randomTargetingZoneY.x, randomTargetingZoneY.y), transform.position.z + Random.Range(randomTargetingZoneZ.x, randomTargetingZoneZ.y)));
            }
        }
        else
        {
            Vector3 turretAndTargetVect = weapon.target.transform.position;

            if (calculateInterceptPoint)
            {
                float interceptTime = Radar.FirstOrderInterceptTime(
                    weapon.charge.chargeSpeed,
                    target.transform.position - weapon.projectileStartPoint.position,
                    target.velocity
                );
                // The aim leads the target by its velocity times the intercept time: at velocity
                // (10, 0, 0) and 2 s, the point is 20 units ahead along X.
                turretAndTargetVect = target.transform.position + interceptTime * target.velocity;
            }

            weapon.SetViewPoint(turretAndTargetVect);
        }
    }
}
