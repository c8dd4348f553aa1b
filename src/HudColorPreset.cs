/// <summary>
/// HUD colour scheme, one per faction look.
/// </summary>
public enum HudColorPreset
{
	Default = 0,
	Mars = 1,
	Usi = 2
}
