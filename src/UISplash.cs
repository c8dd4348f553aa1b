/*
 * Splash UI object whose Awake only calls the base and whose animation hook does nothing.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class UISplash : UIObject
{

	public UISplash()
	{
	}

	public override void Awake()
	{

		base.Awake();
	}

	protected override void OnAnimation(float progress)
	{

	}
}
