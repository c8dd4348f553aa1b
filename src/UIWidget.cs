using UnityEngine;

/// <summary>
/// Base of the old hangar widgets. It declares nothing, because the widgets declare their own
/// Configure, CalculateStats, Reset and Start.
/// </summary>
public class UIWidget : MonoBehaviour
{
}
