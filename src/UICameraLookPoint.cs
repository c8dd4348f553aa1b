using UnityEngine;

/// <summary>
/// A pose of the hangar camera. HangarCamera moves to the first point whose widgetType shares a
/// flag with the menu state.
/// </summary>
public class UICameraLookPoint : MonoBehaviour
{
	public UIMenuController.MenuState widgetType;
}
