using System.Collections.Generic;
using UnityEngine;

public partial class SpaceObject
{
	// Hits taken since the last respawn, one entry per attacker, the latest last.
	public List<AttackArgs> lastAttack;
	// Spawn pose, restored on respawn.
	protected Vector3 startPosition;
	protected Quaternion startRotation;
}
