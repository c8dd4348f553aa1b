using UnityEngine;

public partial class HUDCounterElement
{
	// Screen position of the text, reused each frame.
	private Vector3 currentPosition;
}
