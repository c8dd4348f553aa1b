using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// One hit: who attacked whom, how much damage and from where. A struct, because ships copy an
/// entry, change its damage and store it back, and new AttackArgs() means "no attack".
/// </summary>
public struct AttackArgs
{
	public NetworkInstanceId attacker;
	public NetworkInstanceId receiver;
	public float damage;
	public Vector3 attackDirection;
	// In the receiver's local space.
	public Vector3 attackPoint;
}
