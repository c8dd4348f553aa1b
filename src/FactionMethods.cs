/*
 * Extension methods that map a Faction to its display name and to its icon, which is looked up by
 * key in the sprite collection.
 */
using UnityEngine;

public static class FactionMethods {
    public static string GetName(this Faction fac)
	{
		switch (fac)
		{
			case Faction.MARS:
				return "MARS";
			case Faction.USI:
				return "UNITED SPACE INDUSTRY";
			case Faction.NO_FRACTION:
				return "NO FRACTION";
		}

		// Factions without a case get an empty name, and GetIcon returns null for them.
		return string.Empty;
	}

	public static Sprite GetIcon(this Faction fac)
	{
		switch (fac)
		{
			case Faction.NO_FRACTION:
				return UISpriteIconCollection.Instance.GetFactionSprite("no_fraction");
			case Faction.MARS:
				return UISpriteIconCollection.Instance.GetFactionSprite("mars");
			case Faction.USI:
				return UISpriteIconCollection.Instance.GetFactionSprite("usi");
        }

		return null;
	}
}
