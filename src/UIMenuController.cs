using System;
using UnityEngine;

/// <summary>
/// Base of the old hangar screens. A screen is shown while the main menu's state shares a flag
/// with its menuState.
/// </summary>
public class UIMenuController : MonoBehaviour
{
	/// <summary>
	/// Flags, so a screen or camera look point can serve several states. The codes are also sent
	/// as text: closed is 1 and outfitting 16.
	/// </summary>
	[Flags]
	public enum MenuState
	{
		unknown = 0,
		closed = 1,
		garage = 2,
		shipyard = 4,
		shipViewer = 8,
		outfitting = 16,
		weaponViewer = 32
	}

	public MenuState menuState;
}
