using UnityEngine;

/// <summary>
/// Base of the panel framework's parts. Update is virtual so a part can add to it.
/// </summary>
public class UIPanelBase : MonoBehaviour
{
	protected virtual void Update() { }
}
