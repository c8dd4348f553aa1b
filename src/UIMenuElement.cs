using UnityEngine;

/// <summary>
/// Base of the old main-menu elements.
/// </summary>
public class UIMenuElement : MonoBehaviour
{
}
