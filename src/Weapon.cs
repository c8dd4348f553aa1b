/*
 * A ship weapon module that goes from notReady through preparation to ready, then fires on a timer
 * while it is kept active. ActivateWeapon sets a flag, and a CalculatePreparation call that finds
 * the flag cleared drops a ready weapon back to notReady. So the weapon stays ready only while it
 * is activated between those calls. Each shot adds heat, spends a charge and advances the fire
 * point. An empty magazine starts a reload coroutine that blocks activation until the magazine
 * refills. Overheating adds a random delay before shots, and CalculateTurretRotation steers the
 * turret toward the attack point.
 */
using System.Collections;
using UnityEngine;

public class Weapon : SpaceShipModule
{
    #region API Methods

    public WeaponType weaponType;
    public WeaponTurretTrackingType trackingType;
    public Transform turretGun; // So we know what/how to rotate
    public int slotType;
    public int fireGroup;
    public Charge charge;

    [Header("Ballistic values")]
    public int chargeCount;
    public float preparationTime; //prepaing time
    public float tempOfFire; //delay between shooting in seconds
    public float rechargeTime; //rechargeTime in seconds
    public float overHeating; //Overheating
    public float heating; //heating by shotting
    public float cooling; //cooling generator

    public float recoilPower;

    [Header("Turret tracking")]
    public float trackingSpeed; // The maximum speed of tracking
    public bool trackingAngleClamping;
    /// <summary>
    /// CalculateTurretRotation passes y as the lower and x as the upper bound to ClampAngle, so the
    /// default lets pitch range from -90 (wrapped to 270) up to 10 degrees.
    /// </summary>
    public Vector2 trackingGunClampAngle = new Vector2(10, -90); // How much we can deviate from previous point on X axis

    //Start points
    public System.Collections.Generic.List<Transform> firePoint; //Point of fire

    public float dispersion;
    // Rotation of the last charge fired, muzzle plus dispersion; clients fire along it.
    public Vector3 chargeRotation;
    protected Vector3 randomDispersionVector;

    /// <summary>
    /// A Time.time value before which no shot fires; each shot pushes it forward by tempOfFire, so
    /// a call fires at most one shot.
    /// </summary>
    private float reloadTimer;
    /// <summary>
    /// The upper bound of a random extra shot delay. It is zero until currentHeating exceeds
    /// overHeating: heat 150 over a limit of 100 gives 50 * 0.02 = 1 s, capped at 2 s.
    /// </summary>
    private float faultFactor;
    private WeaponStatus status;
    private bool m_isRecharging;
    private float m_currentPreparationTime;
    private float m_shootingTimeOffset;
    /// <summary>
    /// Set by ActivateWeapon and cleared by CalculatePreparation; see the state handling there.
    /// </summary>
    private bool isReadyInLastFrame;
    protected bool isMenu;
    private int currentFirePoint;
    /// <summary>
    /// The running NetworkShooting coroutine, or null, so ForceActivateWeapon never starts a second
    /// one.
    /// </summary>
    private Coroutine m_shooting;
    private float m_shootingTimer;

    public int currentChargeCount { get; protected set; }
    public float currentHeating { get; protected set; }
    public SpaceObject target { get; private set; }
    public Vector3 attackPoint { get; private set; }

    public event System.Action<float> WeaponPreparationProcessEvent;

    public event System.Action<int> WeaponActivateEvent;

    public event System.Action<int> WeaponShootEvent;

    public event System.Action<int> WeaponReloadStartEvent;

    public event System.Action<int, float> WeaponReloadingProcessEvent;

    public event System.Action<int> WeaponReloadCompleteEvent;

    public event System.Action<int, WeaponStatus> WeaponStatusChangeEvent;

    #endregion

    #region getters setters

    //
    public Transform projectileStartPoint { get { return firePoint[currentFirePoint]; } }

    /// <summary>
    /// A zero attackPoint means none has been set; the fallback is one unit along the ship root's
    /// forward, offset from the turret position.
    /// </summary>
    public Vector3 GetAttackPoint
    {
        get
        {
            if (attackPoint == Vector3.zero)
                return transform.root.TransformDirection(Vector3.forward) + turretGun.position; // Target point

            return attackPoint;
        }
    }

    /// <summary>
    /// A point 1000 units along the gun's forward axis.
    /// </summary>
    public Vector3 GetTurretDirection { get { return turretGun.transform.position + turretGun.transform.forward * 1000; } }

    public bool DontCalculatePredictive { get { return trackingType == WeaponTurretTrackingType.STATIC || trackingType == WeaponTurretTrackingType.AUTOMATIC; } }

    public WeaponStatus currentStatus
    {
        get
        {
            return status;
        }

        protected set
        {
            // The event is raised only when the status actually changes.
            if (status != value)
            {
                status = value;
                if (WeaponStatusChangeEvent != null)
                    WeaponStatusChangeEvent(moduleId, status);
            }
        }
    }

    #endregion

    #region config

    // Use this for initialization
    private void Start()
    {
        // CalculateTurretRotation uses this to keep non-automatic turrets still in the main menu.
        isMenu = Utilities.IsMainMenu();
    }

    #endregion

    #region core

    public override void Init(SpaceShip inputOwner, int inputModuleId)
    {
        base.Init(inputOwner, inputModuleId);
        // The starting count is far above chargeCount, so the first reload comes only once it is
        // used up; each reload then sets it to chargeCount.
        currentChargeCount = 999999999;

        attackPoint = Vector3.zero;
        // Staggers weapons on one ship: with tempOfFire 0.2, 4 weapon slots and module id 2, the
        // offset is 0.2 / 4 * 2 = 0.1 s before the first shot after preparation. The owner must be
        // a SpaceShipFighter or the cast throws.
        m_shootingTimeOffset = tempOfFire / ((SpaceShipFighter)owner).weaponSlots * inputModuleId;
    }

    /// <summary>
    /// Returns false only when the owner is the local player's ship and the current camera view
    /// mode exists with ship display switched off.
    /// </summary>
    public override bool CanShowEffects()
    {
        // If we are local player and were we allow to show weapons effect?
        if (owner != null && SpaceShipNetworkBehaviour.Local != null && SpaceShipNetworkBehaviour.Local.owner == (SpaceShipFighter)owner)
        {
            PlayerCameraViewMode currentCameraViewMode = PlayerCameraController.Instance.GetCurrentViewMode();

            if (currentCameraViewMode != null && !currentCameraViewMode.GetShowShipMode())
                return false;
        }
        return true;
    }

    public int GetCurrentChargeCount()
    {
        return currentChargeCount;
    }

    /// <summary>
    /// Heat as a fraction of overHeating; it goes above 1 once the weapon is overheated.
    /// </summary>
    public float GetCurrentHeating()
    {
        return currentHeating / overHeating;
    }

    public float GetPreparation()
    {
        return m_currentPreparationTime;
    }

    /// <summary>
    /// Cooling scales with the heat fraction: heat 50 of 100 with cooling 20 drops by 10 units per
    /// second, so heat falls ever more slowly as it nears zero.
    /// </summary>
    public virtual void CalculateCooling()
    {
        if (currentHeating > 0.001f)
            currentHeating -= cooling * (currentHeating / overHeating) * Time.deltaTime; //Then the generator cools down

        faultFactor = Mathf.Clamp(currentHeating - overHeating, 0, 100) * 0.02f;
    }

    /// <summary>
    /// If ActivateWeapon has not run since the last call, a ready weapon resets its preparation to
    /// 0 and must prepare again; otherwise the flag is cleared for the next check.
    /// </summary>
    public void CalculatePreparation()
    {
        if (currentStatus == WeaponStatus.ready)
        {
            if (!isReadyInLastFrame)
            {
                m_currentPreparationTime = 0f;
                currentStatus = WeaponStatus.notReady;
            } else
            {
                isReadyInLastFrame = false;
            };
        }
    }

    /// <summary>
    /// StartCoroutine runs PreparationProcess up to its first yield at once, so the status is
    /// already preparation when this returns and repeated calls do not start it again.
    /// </summary>
    public void ActivateWeapon()
    {
        // IF gun is recharge NEXT RETURN
        if (m_isRecharging)
            return;

        isReadyInLastFrame = true;

        if (WeaponActivateEvent != null)
            WeaponActivateEvent(moduleId);

        switch (currentStatus)
        {
            case WeaponStatus.notReady:
                StartCoroutine(PreparationProcess());
                break;
            case WeaponStatus.preparation:
                if (WeaponPreparationProcessEvent != null)
                    WeaponPreparationProcessEvent(GetPreparation());
                break;
            case WeaponStatus.ready:
                // The shot time is pushed back by a random delay of 0 to faultFactor seconds, so
                // an overheated weapon fires irregularly.
                if (reloadTimer + Random.Range(0f, faultFactor) < Time.time)
                {
                    reloadTimer += tempOfFire;
                    if (currentChargeCount > 0)
                    {
                        Shoot();
                        if (WeaponShootEvent != null)
                            WeaponShootEvent(moduleId);

                        // Recharge returns early if a reload is already running, so this call does
                        // nothing more when ShootCounter has already started one.
                        if (currentChargeCount <= 0)
                            Recharge();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Fire points are used in turn: with three points the index runs 0, 1, 2, 0.
    /// </summary>
    public void ShootCounter()
    {
        currentChargeCount--;
        if (currentChargeCount <= 0)
            Recharge();

        currentFirePoint++;
        if (currentFirePoint >= firePoint.Count)
            currentFirePoint = 0;
    }

    /// <summary>
    /// The base shot only adds heat, counts the charge and applies recoil to the owner, and returns
    /// no object.
    /// </summary>
    public virtual GameObject Shoot()
    {
        currentHeating += heating;
        ShootCounter();

        if (owner != null)
            owner.AddOverGFX(recoilPower);

        return null;
    }

    public virtual void Recharge()
    {
        // Skips a full magazine and a reload already in progress.
        if (currentChargeCount == chargeCount || m_isRecharging)
            return;

        Debug.LogFormat("{0} {1} - {2}: start reloading", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);

        if (WeaponReloadStartEvent != null)
            WeaponReloadStartEvent(moduleId);

        StartCoroutine(ReloadProcess(rechargeTime));
    }

    /// <summary>
    /// The flag is set before the first yield, so Recharge and ActivateWeapon see it at once.
    /// Listeners get the time left each frame until the delay passes, and then the magazine is
    /// refilled.
    /// </summary>
    private IEnumerator ReloadProcess(float delay)
    {
        m_isRecharging = true;
        float startTimer = Time.time;

        while (Time.time < startTimer + delay)
        {
            if (WeaponReloadingProcessEvent != null)
            {
                float timeLeft = delay - (Time.time - startTimer);
                WeaponReloadingProcessEvent(moduleId, timeLeft);
            }
            yield return null;
        }

        currentChargeCount = chargeCount;
        m_isRecharging = false;

        if (WeaponReloadCompleteEvent != null)
            WeaponReloadCompleteEvent(moduleId);
    }

    public bool IsReady()
    {
        return !m_isRecharging && currentChargeCount >= 0 && currentStatus == WeaponStatus.ready;
    }

    /// <summary>
    /// Automatic turrets ignore this, so only SetViewPoint can move their aim.
    /// </summary>
    public void SetAttackPoint(Vector3 inputPoint)
    {
        if (trackingType == WeaponTurretTrackingType.AUTOMATIC)
            return;

        SetViewPoint(inputPoint);
    }

    public void SetViewPoint(Vector3 inputPoint)
    {
        attackPoint = inputPoint;
    }

    public virtual void SetTarget(SpaceShip inputTarget)
    {
        target = inputTarget;
    }

    public virtual void UnsetTarget()
    {
        target = null;
    }

    public bool GetTargetIsUnderCrosshair()
    {
        return GetAccuracy() > 0.3f;
    }

    /// <summary>
    /// The attack point's offset from the gun's forward axis, in gun-local X and Y, costs 0.1 per
    /// world unit. An offset of 3 units gives 0.7, and 10 or more gives 0. Because this is a
    /// distance, not an angle, the same angular error scores lower on a farther point.
    /// </summary>
    public float GetAccuracy()
    {
        if (attackPoint == Vector3.zero)
            return 0f;

        Vector3 localDirection = turretGun.InverseTransformDirection(GetAttackPoint - turretGun.position);
        float deviation = Vector2.Distance(Vector2.zero, new Vector2(localDirection.x, localDirection.y));
        return Mathf.Clamp(1f - deviation * 0.1f, 0f, 1f);
    }

	private IEnumerator PreparationProcess()
	{
		currentStatus = WeaponStatus.preparation;

		// Progress runs from 0 to 1. With preparationTime 2 and 0.5 s left it is 1 - 0.5 / 2.001,
		// about 0.75; the added 0.001 keeps the divisor above zero.
		float currentPreparationTime = Time.time + preparationTime;

		//Preparation
		while (currentPreparationTime > Time.time)
		{
			m_currentPreparationTime = 1 - (currentPreparationTime - Time.time) / (preparationTime + 0.001f);
			yield return null;
		}

		m_currentPreparationTime = 1;


		// The first shot waits at least until now plus the slot offset, but a later reloadTimer
		// from earlier firing is kept.
		if (reloadTimer <= Time.time + m_shootingTimeOffset)
		{
			reloadTimer = Time.time + m_shootingTimeOffset;
		}
		currentStatus = WeaponStatus.ready;
	}

	//Calculates the turrel rotation
	public void CalculateTurretRotation()
	{
		if (trackingType == WeaponTurretTrackingType.STATIC)
			return;

		Vector3 localDestination = Vector3.zero;

		switch (trackingType)
		{
			case WeaponTurretTrackingType.ROTATION_XY:
			case WeaponTurretTrackingType.AUTOMATIC:
				// In the main menu only automatic turrets move.
				if (isMenu && trackingType != WeaponTurretTrackingType.AUTOMATIC)
					return;

				localDestination = turretGun.InverseTransformDirection(GetAttackPoint - turretGun.position);
				localDestination = localDestination.normalized * 1000;
				localDestination.x = Mathf.Clamp(localDestination.x, -trackingSpeed, trackingSpeed);
				localDestination.y = Mathf.Clamp(localDestination.y, -trackingSpeed, trackingSpeed);

				transform.Rotate(new Vector3(0, localDestination.x, 0) * Time.deltaTime);
				turretGun.Rotate(new Vector3(-localDestination.y, 0, 0) * Time.deltaTime);

				if (trackingAngleClamping)
					turretGun.transform.localRotation = Quaternion.Euler(ClampAngle(turretGun.transform.localEulerAngles.x, trackingGunClampAngle.y, trackingGunClampAngle.x), 0, 0);
				break;
		}
	}

	/// <summary>
	/// All three values are wrapped into 0 to 360. Each bound check folds values above 180 down by
	/// 180 and flips the comparison once for each folded value. A failed check replaces the angle
	/// with that bound. With min 270 and max 10, angle 350 passes both checks and is kept. Angle 30
	/// passes the min check (30 &lt; 90 after folding min), then fails 30 &lt; 10 and becomes 10.
	/// </summary>
	public float ClampAngle(float angle, float min, float max)
	{
		angle = Mathf.Repeat(angle, 360);
		min = Mathf.Repeat(min, 360);
		max = Mathf.Repeat(max, 360);

		bool inverse = false;
		float tmin = min;
		float tangle = angle;
		if (min > 180)
		{
			inverse = !inverse;
			tmin -= 180;
		}
		if (angle > 180)
		{
			inverse = !inverse;
			tangle -= 180;
		}
		var result = !inverse ? tangle > tmin : tangle < tmin;
		if (!result)
			angle = min;

		inverse = false;
		tangle = angle;
		var tmax = max;
		if (angle > 180)
		{
			inverse = !inverse;
			tangle -= 180;
		}
		if (max > 180)
		{
			inverse = !inverse;
			tmax -= 180;
		}

		result = !inverse ? tangle < tmax : tangle > tmax;
		if (!result)
			angle = max;

		return angle;
	}

    /// <summary>
    /// Each call extends a 0.5 s window in which NetworkShooting calls ActivateWeapon every frame.
    /// </summary>
    public void ForceActivateWeapon() {
        m_shootingTimer = Time.time;
        if (m_shooting == null) {
            m_shooting = StartCoroutine(NetworkShooting());
        }
    }

    IEnumerator NetworkShooting() {
        while (m_shootingTimer + 0.5 > Time.time) {
            ActivateWeapon();

            yield return null;
        }
        m_shooting = null;

        yield break;
    }

    #endregion
}
