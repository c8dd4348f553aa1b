using UnityEngine;

/// <summary>
/// Base of the old main-menu category screens.
/// </summary>
public class UICategory : MonoBehaviour
{
}
