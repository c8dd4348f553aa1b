/*
 * A ship module with an Activate hook that does nothing unless a subclass overrides it.
 */
using UnityEngine;

public class Subsystem : SpaceShipModule
{
	public virtual void Activate()
	{
	}
}
