/*
 * Flies the ship by physics. Owner events set a desired world direction and a throttle, and each
 * physics step turns the direction error into local torque, adds forward engine force and reports
 * vertical local speed as over-G. LateUpdate then caps angular speed on each axis. Disabling the
 * ship zeroes drag and stops the component, and ToSpecificationString builds a localized stats
 * sheet.
 */
using UnityEngine;
using System.Text;

[RequireComponent(typeof(Rigidbody))]
public class SpaceShipPhysicalBasedModel : MonoBehaviour
{
	public SpaceShip owner;
	public Rigidbody rigidBody;

	public float throttle { get; private set; }
	public Vector3 direction { get; private set; }

	public AnimationCurve zAxisPower;
	public float engiePower;
	public Vector3 thrustersPower { get; private set; }
	public float pitch;
	public float yaw;
	public float roll;
	public float maxPitch;
	public float maxYaw;
	public float maxRoll;

	public float forsagePower;
	public float forsageTime;

	public bool useAutoHorizont;
	/// <summary>
	/// Read from player preferences in Awake, defaulting to on; the auto-horizon roll is applied
	/// only when both this flag and useAutoHorizont are set.
	/// </summary>
	bool autoHorizon;

	#region UNITY_LIFECYCLE
	public void Awake()
	{
		//passing events
		owner.DisableSpaceObjectEvent += DisablePhysicalBasedModel;
		owner.SetDirectionEvent += SetDirection;
		owner.SetThrottleEvent += SetThrottle;

        autoHorizon = PlayerPrefs.GetInt("auto-horizon", 1) == 1;
	}

	public void OnDestroy()
	{
		//passing events
		owner.DisableSpaceObjectEvent -= DisablePhysicalBasedModel;
		owner.SetDirectionEvent -= SetDirection;
		owner.SetThrottleEvent -= SetThrottle;
	}

	public void FixedUpdate()
	{
		SpaceShipPhysicalBasedModelProcessing();
	}
	#endregion

	public Vector3 GetLocalVelocity()
	{
		// this != null uses Unity's destroyed-object check, so a destroyed component returns zero
		// instead of throwing.
		if (this != null && transform != null && rigidBody != null)
		{
			return transform.InverseTransformDirection(rigidBody.velocity);
		}
		return Vector3.zero;
	}

	#region PHYSICAL_BASED_MODEL
	public void Init()
	{
		Debug.LogFormat("{0} {1} - {2}: initialization", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, name);
		rigidBody.mass = owner.mass;

        // Aiming at the current forward leaves no pitch or yaw error right after Init.
        SetDirection(transform.forward);
    }
    public void SetDirection(Vector3 inputDirection)
    {
		direction = inputDirection.normalized;
    }

	public void SetThrottle(float inputThrottle)
	{
		throttle = inputThrottle;
	}

    public void DisablePhysicalBasedModel(SpaceObject owner)
	{
		Debug.LogFormat("{0} {1} - {2}: disable", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, name);
		// With zero drag and the component disabled, FixedUpdate and LateUpdate stop, so the body
		// keeps its last velocity and spin.
		rigidBody.angularDrag = 0;
		rigidBody.drag = 0;
		enabled = false;
	}

	void SpaceShipPhysicalBasedModelProcessing()
	{
		//get direction
		Vector3 angles = transform.InverseTransformDirection(direction);

		float pitch = angles.y * (-1);
		float yaw = angles.x;
		// Banks against the sideways error through zAxisPower: with angles (0.4, −0.2) pitch is
		// 0.2 and yaw 0.4, and if the curve gives 0.3 at 0.4 the roll is −0.3.
		float roll = (-1) * zAxisPower.Evaluate(Mathf.Abs(angles.x)) * Mathf.Sign(angles.x);

		if (pitch > 0)
		{
			// For positive pitch the roll is recomputed from half of |pitch + roll| and keeps
			// roll's sign; in the example that is curve(0.05) with a negative sign.
			roll = zAxisPower.Evaluate(Mathf.Abs(pitch + roll) * 0.5f) * Mathf.Sign(roll);
		}

		float autoHorizonRoll = 0;
		if (useAutoHorizont)
		{
			// The current roll angle mapped to −180..180, so 350° becomes −10°.
			autoHorizonRoll = rigidBody.rotation.eulerAngles.z > 180f ? rigidBody.rotation.eulerAngles.z - 360f : rigidBody.rotation.eulerAngles.z;
			// The factor is −0.004 × (1 − misalignment): when aligned, −10° gives +0.04 back
			// toward level; at misalignment 1 it is zero, and beyond that it reverses.
			autoHorizonRoll *= -0.004f + 0.004f * (transform.forward - direction).magnitude;
		}

		if (autoHorizon)
		{
			thrustersPower = new Vector3(pitch * this.pitch, yaw * this.yaw, (roll + autoHorizonRoll) * this.roll);
		}
		else
		{
			thrustersPower = new Vector3(pitch * this.pitch, yaw * this.yaw,  roll * this.roll);
		}
	
		rigidBody.AddRelativeTorque(thrustersPower);
		// Thrust acts along local z, and throttle is used as given with no clamp here.
		rigidBody.AddRelativeForce(new Vector3(0, 0, engiePower * throttle));

		// A vertical local speed of 50 gives an over-G value of 0.1.
		float overg = Mathf.Abs(GetLocalVelocity().y * 0.002f);
		owner.AddOverGFX(overg);
	}

    public void LateUpdate()
    {
		Vector3 angular = transform.InverseTransformDirection(rigidBody.angularVelocity);
		// Caps each local angular velocity axis at max × 0.001 rad/s, so maxPitch 1000 allows ±1
		// rad/s, then converts the result back to world space.
		angular.x = Mathf.Clamp(angular.x, (-maxPitch) * 0.001f, maxPitch * 0.001f);
		angular.y = Mathf.Clamp(angular.y, (-maxYaw) * 0.001f, maxYaw * 0.001f);
		angular.z = Mathf.Clamp(angular.z, (-maxRoll) * 0.001f, maxRoll * 0.001f);

		rigidBody.angularVelocity = transform.TransformDirection(angular);
	}
    #endregion


    public string ToSpecificationString()
	{
		StringBuilder builder = new StringBuilder();

		// Full mass is the body's mass plus every non-null weapon and subsystem mass; owner must
		// be a SpaceShipFighter or the cast throws.
		float fullMass = rigidBody.mass;

		var ship = (SpaceShipFighter)owner;

		for (int i = 0; i < ship.weapons.Count; i++)
		{
			if (ship.weapons[i] == null)
			{
				continue;
			}

			fullMass += ship.weapons[i].mass;
		}

		for (int i = 0; i < ship.subsystems.Count; i++)
		{
			if (ship.subsystems[i] == null)
			{
				continue;
			}

			fullMass += ship.subsystems[i].mass;
		}

		builder.AppendLine(string.Format("{0}", I2.Loc.LocalizationManager.GetTermTranslation("aircraft_performance").ToUpper()));
		builder.AppendLine(string.Format("{0}: {1}T", I2.Loc.LocalizationManager.GetTermTranslation("mass"), fullMass));
		builder.AppendLine(string.Format("{0}: {1}N", I2.Loc.LocalizationManager.GetTermTranslation("engine_power"), engiePower));
		builder.AppendLine(string.Format("{0}: {1}%", I2.Loc.LocalizationManager.GetTermTranslation("forsage_power"), forsagePower * 100.0f));
		builder.AppendLine(string.Format("{0}: {1}SEC", I2.Loc.LocalizationManager.GetTermTranslation("forsage_time"), forsageTime));

		builder.AppendLine(string.Format("{0}", I2.Loc.LocalizationManager.GetTermTranslation("thrusters_specific_impulse")));
		// The torque coefficients are listed as specific impulse and the angular caps as power.
		builder.AppendLine(string.Format("{0}: {1}SI", I2.Loc.LocalizationManager.GetTermTranslation("roll"), roll));
		builder.AppendLine(string.Format("{0}: {1}SI", I2.Loc.LocalizationManager.GetTermTranslation("pitch"), pitch));
		builder.AppendLine(string.Format("{0}: {1}SI", I2.Loc.LocalizationManager.GetTermTranslation("yaw"), yaw));

		builder.AppendLine(string.Format("{0}", I2.Loc.LocalizationManager.GetTermTranslation("thrusters_power")));
		builder.AppendLine(string.Format("{0}: {1}N", I2.Loc.LocalizationManager.GetTermTranslation("roll"), maxRoll));
		builder.AppendLine(string.Format("{0}: {1}N", I2.Loc.LocalizationManager.GetTermTranslation("pitch"), maxPitch));
		builder.AppendLine(string.Format("{0}: {1}N", I2.Loc.LocalizationManager.GetTermTranslation("yaw"), maxYaw));

		return builder.ToString();
	}
}
