/// <summary>
/// States of the old main menu sent as codes through UIMainMenuController.OnMenuStateChange. The
/// values sit above the UIMenuController.MenuState flags that share that call, so the codes never
/// collide.
/// </summary>
public enum MainMenuState
{
	PilotOffline = 64,
	GettingIntoBattle = 128
}
