using UnityEngine;

/// <summary>
/// Manoeuvring thruster effects of a ship, hidden with the hull in the cockpit views.
/// </summary>
public class FXThrusters : MonoBehaviour
{
	public void StateRenders(bool state)
	{
		foreach (Renderer thruster in GetComponentsInChildren<Renderer>(true))
		{
			thruster.enabled = state;
		}
	}
}
