/*
 * Connects a SpaceShipFighter's events to UNet commands and client RPCs, so that every copy of a
 * ship shows the same forsage, throttle, weapon activation, hits, damage, fire, locking, disabling
 * and destruction. Owner events are hooked in OnStartClient and weapon events in
 * OnStartLocalPlayer or OnStartAI; OnDestroy unhooks them all, so owner must be assigned before
 * the client starts. Most flows go from a Push method that filters by authority, to a Cmd on the
 * server, to an Rpc on clients. The Rpc usually skips the local player or the host, which has
 * already applied the change. The static Local holds the first local player's ship, and the static
 * events announce when that ship arrives and when it is destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;

/// <summary>
/// Sends on channel 1. The 0.1 second send interval is also what GetNetworkSendInterval returns in
/// CmdThrottle.
/// </summary>
[NetworkSettings(channel = 1, sendInterval = 0.1f)]
public class SpaceShipNetworkBehaviour : NetworkBehaviour
{
	public static Action StartLocalPlayerEvent;
	public static Action DestroyLocalPlayerEvent;

	/// <summary>
	/// Only the first local player sets this, and OnDestroy clears it only when that same instance
	/// is destroyed.
	/// </summary>
	public static SpaceShipNetworkBehaviour Local { get; private set; }

	/// <summary>
	/// Raised on clients by RpcLocking with the lock state and the netId of the ship that sent
	/// CmdLocking.
	/// </summary>
	public Action<bool,NetworkInstanceId> LockingEvent;

	public SpaceShipFighter owner;

	/// <summary>
	/// Server-side time of the last relayed throttle value, used to rate-limit RpcThrottle.
	/// </summary>
	float syncTime;
	int chargeCounter;

	public override void OnStartClient()
	{
		base.OnStartClient();

		// The owner is started before its events are subscribed, so anything it raises during
		// OnStartClient is not forwarded.
		owner.OnStartClient();

		owner.ForsageModeEvent += PushForsage;
		owner.SetThrottleEvent += PushThrottle;
		owner.FireOnBoardNetworkEvent += PushFire;
		owner.DisableSpaceObjectEvent += PushShipDisable;
		owner.DestroyShipEvent += PushDestroy;
	}

	public override void OnStartLocalPlayer()
	{
		// A later local player never replaces an existing Local.
		if (Local == null)
			Local = this;

		if (isLocalPlayer && StartLocalPlayerEvent != null)
			StartLocalPlayerEvent();

		base.OnStartLocalPlayer();

		owner.OnStartLocalPlayer();

		// Null weapon slots are skipped. Indices still match owner.weapons, because
		// RpcActivateWeapon indexes that list with the same moduleId.
		for (int i = 0; i < owner.weapons.Count; i++)
		{
			if (owner.weapons[i] == null)
				continue;

			owner.weapons[i].WeaponActivateEvent += PushActivateWeapon;
		}

	}

	/// <summary>
	/// Gives bot ships, which have no local player, the same weapon subscriptions that
	/// OnStartLocalPlayer gives players.
	/// </summary>
	public void OnStartAI()
	{
		for (int i = 0; i < owner.weapons.Count; i++)
		{
			if (owner.weapons[i] == null)
				continue;

			owner.weapons[i].WeaponActivateEvent += PushActivateWeapon;
		}
	}

	public void OnDestroy()
	{
		if (Local == this)
		{
			Local = null;

			if (DestroyLocalPlayerEvent != null)
				DestroyLocalPlayerEvent();
		}

		owner.ForsageModeEvent -= PushForsage;
		owner.SetThrottleEvent -= PushThrottle;
		owner.FireOnBoardNetworkEvent -= PushFire;
		owner.DisableSpaceObjectEvent -= PushShipDisable;
		owner.DestroyShipEvent -= PushDestroy;

		for (int i = 0; i < owner.weapons.Count; i++)
		{
			if (owner.weapons[i] == null)
				continue;

			owner.weapons[i].WeaponActivateEvent -= PushActivateWeapon;
		}
	}

	#region Forsage
	public void PushForsage(bool forsage)
	{
		if (!isLocalPlayer)
			return;

		// Only switching forsage on is broadcast; switching it off is never sent.
		if (!forsage)
			return;

		CmdForsage (forsage);
	}

	[Command]
	public void CmdUseConsumable(int type)
	{
		// Relays to every client, including the sender; RpcConsumable casts the int back to
		// ConsumableType.
		RpcConsumable(type);
	}

	[ClientRpc]
	public void RpcConsumable(int type)
	{
		owner.UseConsumable((ConsumableType)type);
	}

	[Command]
	public void CmdForsage(bool forsage)
	{
		RpcForsage(forsage);
	}

	[ClientRpc]
	public void RpcForsage(bool forsage)
	{
		// Доступен только в клиенте 

		if (!isLocalPlayer)
			owner.Forsage();
	}
	#endregion

	#region Throttle
	public void PushThrottle(float inputThrottle)
	{
		if (!isLocalPlayer)
			return;

		// Throttle is sent only from a local player running in a process where ApplicationManager
		// reports server.
		if (!ApplicationManager.Instance.isServer)
			return;

		CmdThrottle(inputThrottle);
	}

	[Command]
	public void CmdThrottle(float inputThrottle)
	{
		// With a 0.1 interval and a last relay at 5.00, a value arriving at 5.05 is dropped and
		// one at 5.11 is relayed. Dropped values are not queued.
		if (Time.time > syncTime + GetNetworkSendInterval())
		{
			RpcThrottle(inputThrottle);

			syncTime = Time.time;
		}
	}

	[ClientRpc]
	public void RpcThrottle(float inputThrottle)
	{
		// The local player already set its own throttle before pushing it.
		if (isLocalPlayer)
			return;

		owner.SetThrottle(inputThrottle);
	}
	#endregion

	#region Activate weapon
	/// <summary>
	/// Per-instance time of the last weapon activation sent.
	/// </summary>
	float pushTimer;

	public void PushActivateWeapon(int moduleId)
	{
		// AI ships always pass; player ships send only from their local player.
		if (owner.objectType != ResourceBuildManager.BuildType.ai && !isLocalPlayer)
			return;

		// Allows at most one activation per 0.3 seconds: a send at 10.0 blocks 10.2 and allows
		// 10.31.
		if (pushTimer + 0.3f < Time.time)
		{
			pushTimer = Time.time;

			CmdActivateWeapon(moduleId, Quaternion.Euler(owner.weapons[moduleId].chargeRotation));
		}
	}

	[Command]
	public void CmdActivateWeapon(int moduleId, Quaternion rotation)
	{
		RpcActivateWeapon(moduleId);
	}

	[ClientRpc]
	public void RpcActivateWeapon(int moduleId)
	{
		if (isLocalPlayer)
			return;

		owner.weapons[moduleId].ForceActivateWeapon();
	}
	#endregion

	#region Direct Hit
	[Command]
	public void CmdHit(NetworkInstanceId target, Vector3 position, Quaternion rotation, string collideMaterial, int prefabId)
	{
		RpcHit(target, position, rotation, collideMaterial, prefabId);
	}

	[ClientRpc]
	public void RpcHit(NetworkInstanceId target, Vector3 position, Quaternion rotation, string collideMaterial, int prefabId)
	{
		// The shooter's own client skips, and so does a ship whose owner is already gone.
		if (isLocalPlayer || owner == null)
		{
			return;
		}

		GameObject FXHit = null;

		// The incoming prefabId is replaced with 0, so the first entry of metalHitFxs is always
		// used.
		prefabId = 0;

		// Uses weapon 0's charge effects. Weapon 1 is used only when slot 0 is missing or null;
		// with neither, the name is empty and the method returns.
		string hitFxName = owner.weapons.Count > 0 && owner.weapons[0] != null ? owner.weapons[0].charge.metalHitFxs[prefabId] :
			owner.weapons.Count > 1 && owner.weapons[1] != null ? owner.weapons[1].charge.metalHitFxs[prefabId] : string.Empty;

		if (string.IsNullOrEmpty(hitFxName))
			return;

		GameObject spaceObject = ClientScene.FindLocalObject(target);

		// An effect is spawned only when the target exists locally and ObjectInScreen accepts its
		// position with 500f.
		bool activeSpace = spaceObject != null && Utilities.ObjectInScreen(spaceObject.transform.position, 500f);

		if (activeSpace)
		{
			switch (collideMaterial)
			{
				case "metal (Instance)": FXHit = ResourceLoader.Instance.Load(hitFxName, true); break;
				case "ground (Instance)": FXHit = ResourceLoader.Instance.Load(hitFxName, true); break;
				default: FXHit = ResourceLoader.Instance.Load(hitFxName, true); break;
			}

			if (spaceObject != null)
			{
				// The position and rotation are applied relative to the target, so the effect
				// follows it.
				FXHit.transform.SetParent(spaceObject.transform);
				FXHit.transform.localPosition = position;
				FXHit.transform.localRotation = rotation;
			}
			else
			{
				FXHit.transform.position = position;
				FXHit.transform.rotation = rotation;
			}

			// The effect goes back to the pool after 3 seconds, through a coroutine on its own
			// MonoBehaviour.
			FXHit.GetComponent<MonoBehaviour>().StartCoroutine(Corousync.WaitProcess(3f, null, () => ResourceLoader.Instance.PutReusableInPool(FXHit)));
		}
	}
	#endregion

	#region Direct Damage
	[Command]
	public void CmdDamage(AttackArgs attackArgs)
	{
		// If the receiver is not found on the server, the damage is dropped.
		GameObject receiverObject = NetworkServer.FindLocalObject(attackArgs.receiver);

		if (receiverObject == null)
			return;

		SpaceShip receiver = receiverObject.GetComponent<SpaceShip>();

		// The callback sends RpcDamage on the receiver's behaviour, so the result is replayed on
		// the receiver's clients, not the attacker's.
		receiver.ApplyDamage(attackArgs, (shieldDamage, structureDamage) => receiver.GetComponent<SpaceShipNetworkBehaviour>().RpcDamage(shieldDamage, structureDamage, attackArgs));
	}

	[ClientRpc]
	public void RpcDamage(float shieldDamage, float structureDamage, AttackArgs attackArgs)
	{
		// Only the receiver's own non-host client applies the damage, because the host's copy
		// already took it in ApplyDamage.
		if (isServer)
			return;

		if (!isLocalPlayer)
			return;

		owner.ForceApplyDamage(shieldDamage, structureDamage, attackArgs);
	}
	#endregion

	#region Fire Damage
	[Command]
	public void CmdFireDamage(float shieldDamage, float structureDamage, AttackArgs attackArgs)
	{
		GameObject receiverObject = NetworkServer.FindLocalObject(attackArgs.receiver);

		if (receiverObject == null)
			return;

		receiverObject.GetComponent<SpaceShipNetworkBehaviour>().RpcFireDamage(shieldDamage, structureDamage, attackArgs);
	}

	[ClientRpc]
	public void RpcFireDamage(float shieldDamage, float structureDamage, AttackArgs attackArgs)
	{
		// The host's copy burnt already in SpaceShip.FireProcess.
		if (isServer)
			return;

		// The attack direction is zeroed before fire damage is applied.
		attackArgs.attackDirection *= 0;

		owner.ForceApplyDamage(shieldDamage, structureDamage, attackArgs);
	}
	#endregion

	#region Fire
	public void PushFire(bool fire)
	{
		// Only the server broadcasts fire state, and every client, host included, applies it.
		if (!isServer)
			return;

		RpcFire(fire);
	}

	[ClientRpc]
	public void RpcFire(bool fire)
	{
		owner.ForceFire(fire);
	}
	#endregion

	#region Locking
	[Command]
	public void CmdLocking(bool isLocked, NetworkInstanceId targetInstanceId)
	{
		var targetObj = NetworkServer.FindLocalObject (targetInstanceId);
		if (targetObj) {
			// The RPC runs on the target's object and passes this ship's netId, so the target's
			// clients learn who is locking them.
			targetObj.GetComponent<SpaceShipNetworkBehaviour> ().RpcLocking (isLocked, netId);
		}
	}

	[ClientRpc]
	public void RpcLocking(bool isLocked, NetworkInstanceId targetInstanceId)
	{
		if (LockingEvent != null)
			LockingEvent(isLocked,targetInstanceId);
	}
	#endregion

	#region Ship disable
	public void PushShipDisable(SpaceObject disabledObject)
	{
		if (!isServer)
			return;

		// Респавн игрока
		NetworkIdentity iden = GetComponent<NetworkIdentity>();

		// Bots and players are respawned by different calls; a player's respawn uses its asset id
		// and connection.
		if (owner.objectType == ResourceBuildManager.BuildType.ai)
			GameNetworking.Instance.RespawnBot(iden);
		else
			GameNetworking.Instance.RespawnPlayer(iden.assetId, iden.connectionToClient);

		// The disable RPC is sent after the respawn is requested, carrying the last attack that
		// hit the ship.
		RpcShipDisable(owner.GetLastAttackArgs());
	}

	[ClientRpc]
	public void RpcShipDisable(AttackArgs attackArgs)
	{
		owner.ForceDisableSpaceObject();

		// Only the disabled ship's own player sees the camera sequence, and their results table is
		// hidden.
		if (isLocalPlayer)
		{
			HandheldCameraController.Instance.Show(transform.position, owner.velocity, attackArgs);
			UIBattleResultsTable.Instance.HideForce();
		}
	}
	#endregion

	#region Destroy
	public void PushDestroy()
	{
		if (!isServer)
			return;

		RpcDestroy();
	}

	[ClientRpc]
	public void RpcDestroy()
	{
		// The host's owner raised DestroyShipEvent itself, so only remote clients call DestroyShip
		// here.
		if (isServer)
			return;

		owner.DestroyShip();
	}
	#endregion
	#region Weaver calls
	// UNet's weaver generated these senders. Server and clients share this process, so a command
	// runs directly on the object.
	public void CallCmdHit(NetworkInstanceId target, Vector3 position, Quaternion rotation, string collideMaterial, int prefabId)
	{
		CmdHit(target, position, rotation, collideMaterial, prefabId);
	}

	public void CallCmdDamage(AttackArgs attackArgs)
	{
		CmdDamage(attackArgs);
	}

	public void CallCmdFireDamage(float shieldDamage, float structureDamage, AttackArgs attackArgs)
	{
		CmdFireDamage(shieldDamage, structureDamage, attackArgs);
	}

	public void CallCmdLocking(bool inputLocking, NetworkInstanceId targetInstanceId)
	{
		CmdLocking(inputLocking, targetInstanceId);
	}

	public void CallCmdUseConsumable(int type)
	{
		CmdUseConsumable(type);
	}
	#endregion
}
