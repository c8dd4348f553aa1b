using UnityEngine;

/// <summary>
/// A screen of the panel framework. The main panel is the root one, with no way back.
/// </summary>
public class UIPanel : UIPanelBase
{
	[SerializeField]
	private bool mainPanel;

	public bool IsMainPanel()
	{
		return mainPanel;
	}
}
