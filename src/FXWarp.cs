using UnityEngine;

/// <summary>
/// Warp effect on the battle HUD. HUDController holds a reference for the inspector; the warp
/// itself is played by HUDWarpEffect.
/// </summary>
public class FXWarp : MonoBehaviour
{
}
