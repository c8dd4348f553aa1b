using UnityEngine;

/// <summary>
/// Highlight lights on a ship's hull, shown with the hull and only above the lowest graphics
/// level.
/// </summary>
public class FXShipHiglightController : MonoBehaviour
{
	public Light[] highlights;

	public void StateHighlights(bool on)
	{
		foreach (Light highlight in highlights)
		{
			highlight.enabled = on;
		}
	}

	public bool CanEnableHighlights()
	{
		return GraphicsUtilities.CurrentGraphicsLevel > 0;
	}
}
