using UnityEngine;

/// <summary>
/// Holds the panels of a screen; the current one is the last of them that is active.
/// </summary>
public class UIPanelsBehaviour : MonoBehaviour
{
	[SerializeField]
	private UIPanel[] panels;

	/// <summary>
	/// Null when no panel is active.
	/// </summary>
	public UIPanel GetCurrentPanel()
	{
		for (int i = panels.Length - 1; i >= 0; i--)
		{
			if (panels[i].gameObject.activeInHierarchy)
				return panels[i];
		}

		return null;
	}
}
