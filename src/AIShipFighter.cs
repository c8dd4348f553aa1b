using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// AI pilot of a bot ship, on the battle host and in the tutorial. It flies the ship through the
/// controls a player uses (direction, throttle, afterburner) and fires weapon group 0 when its
/// target is in range and ahead. A passive bot only flies.
/// </summary>
public class AIShipFighter : MonoBehaviour
{
	// Bot ships keyed by connection id. Created here, because the tutorial reads the table before
	// GameNetworking assigns a fresh one for a battle map.
	public static Hashtable bots = new Hashtable();
	public static int botsCount = 6;
	// Connection id holding each bot slot (its name and ship configuration); 0 is a free slot.
	public static int[] botEmployment = new int[5];
	public static string[] botNames = { "Raven", "Kestrel", "Harrier", "Osprey", "Merlin" };

	// One configuration per bot slot for each rank, from the ships and modules of the catalogue.
	public static HttpShipset[] firstRankShipConfig = Configs("57c2b796555c3588345afd95",
		new[] { "57c4346d2dd1540c24d30e6e", "57c4346d2dd1540c24d30e6e" },
		new[] { "57c443770744f29c21d6fa77", "57c4433c0744f29c21d6fa76", "57a712bf4c3bbe3c24f539e8" });
	public static HttpShipset[] secondRankShipConfig = Configs("58b000000000000000000002",
		new[] { "57c4346d2dd1540c24d30e6e", "57c4346d2dd1540c24d30e6e" },
		new[] { "57c443770744f29c21d6fa77", "57c4433c0744f29c21d6fa76", "58b200000000000000000003" });
	public static HttpShipset[] thirdRankShipConfig = Configs("58b000000000000000000003",
		new[] { "58b100000000000000000002", "58b100000000000000000002", "57c4346d2dd1540c24d30e6e" },
		new[] { "57c443770744f29c21d6fa77", "57c4433c0744f29c21d6fa76", "58b200000000000000000003", "58b200000000000000000005" });
	public static HttpShipset[] fourthRankShipConfig = Configs("58b000000000000000000004",
		new[] { "58b100000000000000000003", "58b100000000000000000002", "58b100000000000000000002" },
		new[] { "57c443770744f29c21d6fa77", "57c4433c0744f29c21d6fa76", "58b200000000000000000004", "58b200000000000000000006" });
	public static HttpShipset[] fifthRankShipConfig = Configs("58b000000000000000000005",
		new[] { "58b100000000000000000003", "58b100000000000000000003", "58b100000000000000000002", "58b100000000000000000002" },
		new[] { "57c443770744f29c21d6fa77", "57c4433c0744f29c21d6fa76", "58b200000000000000000003", "58b200000000000000000005", "58b200000000000000000008" });

	// Set by SpaceShipFighter during the build, before GameNetworking gives the ship its team, so
	// the pilot reads the ship's objectGroup instead.
	public int group;
	public float maxFireRange = 1000f;
	public float minFireRange = 150f;
	public bool passive;

	// Largest angle off the nose, in degrees, at which the guns are fired.
	const float FIRE_ANGLE = 10f;
	// How hard the pilot steers into the error, and how much of its rate of change it takes off.
	const float STEER_GAIN = 6f;
	const float STEER_DAMPING = 2.5f;

	private SpaceShipFighter m_ship;
	private Vector3 m_lastError;
	private AIAutoTargetExtension m_autoTarget;
	private Vector3 m_point;
	private float m_range;
	private Vector3 m_waypoint;
	private bool m_breakOff;
	private bool m_isInit;

	static HttpShipset[] Configs(string shipId, string[] weapons, string[] subsystems)
	{
		HttpShipset[] configs = new HttpShipset[botEmployment.Length];
		for (int i = 0; i < configs.Length; i++)
		{
			configs[i] = new HttpShipset { shipId = shipId, name = "bot", weapons = (string[])weapons.Clone(), subsystems = (string[])subsystems.Clone() };
		}
		return configs;
	}

	/// <summary>
	/// The slot this connection already holds, else the first free one, or -1 when all are taken.
	/// </summary>
	public static int GetFreeBot(int connectionId)
	{
		int index = Array.IndexOf(botEmployment, connectionId);
		return index != -1 ? index : Array.IndexOf(botEmployment, 0);
	}

	public static void SetBotEmployment(int botIndex, int connectionId)
	{
		botEmployment[botIndex] = connectionId;
	}

	public static void ReleaseBotEmployment(int connectionId)
	{
		int index = Array.IndexOf(botEmployment, connectionId);
		if (index != -1)
		{
			botEmployment[index] = 0;
		}
	}

	void Awake()
	{
		m_ship = GetComponent<SpaceShipFighter>();
	}

	/// <summary>
	/// The bot keeps to the area of the given radius around point: it patrols there and engages
	/// enemies inside it, or any that come within its fire range.
	/// </summary>
	public void Init(Vector3 point, float range)
	{
		Debug.LogFormat("{0} {1} - {2}: init at {3}, range {4}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, point, range);
		m_point = point;
		m_range = range;
		m_autoTarget = GetComponentInChildren<AIAutoTargetExtension>(true);
		m_waypoint = NextWaypoint();
		m_isInit = true;
	}

	/// <summary>
	/// Gives each gun a pool group of its own whose charges carry this damage, since the pooled
	/// charges are shared with every other ship.
	/// </summary>
	public void SetChargeDamage(float damage)
	{
		foreach (Weapon weapon in m_ship.weapons)
		{
			if (weapon == null)
				continue;
			Charge charge = Instantiate(weapon.charge.gameObject).GetComponent<Charge>();
			charge.name = string.Format("{0} {1}", weapon.charge.name, GetInstanceID());
			charge.damage = damage;
			weapon.charge = charge;
			ResourceLoader.Instance.PutReusableInPool(charge.gameObject);
			weapon.WeaponShootEvent += OnOwnChargeShot;
		}
	}

	// Gun.Shoot loads the charge by its name, and a renamed one cannot be loaded from Resources,
	// so the group always keeps one spare for the next shot.
	void OnOwnChargeShot(int moduleId)
	{
		Charge charge = m_ship.weapons[moduleId].charge;
		GameObject spare = ResourceLoader.Instance.GetReusableFromPool(charge.name);
		if (spare == null)
		{
			spare = Instantiate(charge.gameObject);
			spare.name = charge.name;
		}
		ResourceLoader.Instance.PutReusableInPool(spare);
	}

	void Update()
	{
		// A disabled ship is a wreck waiting to be destroyed.
		if (!m_isInit || !m_ship.enabled)
			return;

		SpaceShipFighter target = m_autoTarget.target;
		if (passive || target == null || !target.enabled
			|| (Vector3.Distance(target.transform.position, m_point) > m_range && Vector3.Distance(target.transform.position, transform.position) > maxFireRange))
		{
			Patrol();
			return;
		}
		Attack(target);
	}

	void Patrol()
	{
		if (Vector3.Distance(transform.position, m_waypoint) < 100f)
		{
			m_waypoint = NextWaypoint();
		}
		Steer(m_waypoint - transform.position);
		m_ship.SetThrottle(0.5f);
	}

	// The flight model turns by the sideways part of the wanted direction. The pilot leads the
	// turn: the sideways error is amplified and the rate at which it is closing is taken off, so
	// the nose settles on the aim without swinging past it. A direction behind is flown as a loop
	// over the nose's side, since its sideways part vanishes.
	void Steer(Vector3 direction)
	{
		Vector3 local = transform.InverseTransformDirection(direction.normalized);
		if (local.z < 0f)
		{
			local = new Vector3(local.x, local.y, 0f);
			local = local.sqrMagnitude > 0.0001f ? local.normalized : Vector3.up;
		}
		Vector3 closing = (local - m_lastError) / Time.deltaTime;
		m_lastError = local;
		local.x = local.x * STEER_GAIN + closing.x * STEER_DAMPING;
		local.y = local.y * STEER_GAIN + closing.y * STEER_DAMPING;
		m_ship.SetDirection(transform.TransformDirection(local));
	}

	Vector3 NextWaypoint()
	{
		return m_point + UnityEngine.Random.rotation * Vector3.forward * UnityEngine.Random.Range(0f, m_range);
	}

	void Attack(SpaceShipFighter target)
	{
		Vector3 toTarget = target.transform.position - transform.position;
		float distance = toTarget.magnitude;

		// Too close: turn away and come round again from fire range rather than ram the target.
		if (distance < minFireRange)
		{
			m_breakOff = true;
		}
		else if (distance > (minFireRange + maxFireRange) * 0.5f)
		{
			m_breakOff = false;
		}
		if (m_breakOff)
		{
			Steer(-toTarget + transform.right * distance);
			m_ship.SetThrottle(1f);
			return;
		}

		// Aims where the target will be when a shot reaches it. A charge does not take on the
		// ship's velocity, so the lead is the target's own motion.
		Vector3 aimPoint = target.transform.position;
		foreach (Weapon weapon in m_ship.weapons)
		{
			if (weapon != null)
			{
				aimPoint = Radar.FirstOrderIntercept(transform.position, Vector3.zero, weapon.charge.chargeSpeed, target.transform.position, target.velocity);
				break;
			}
		}
		Vector3 aim = aimPoint - transform.position;
		Steer(aim);

		if (distance > maxFireRange)
		{
			m_ship.SetThrottle(1f);
			// Closes in on the afterburner when headed at the target; Forsage itself checks the fuel.
			if (!m_ship.GetForsage() && distance > maxFireRange * 1.5f && Vector3.Angle(transform.forward, aim) < 20f)
			{
				m_ship.Forsage();
			}
			return;
		}

		m_ship.SetThrottle(0.6f);
		if (Vector3.Angle(transform.forward, aim) < FIRE_ANGLE)
		{
			m_ship.ActivateWeapon(0);
		}
	}
}
