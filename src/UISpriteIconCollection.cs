using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Icons by name: faction icons ("no_fraction", "mars", "usi") and shop icons named after the
/// backend ship or module. A name with no sprite gets a blank one, made once and kept, in place
/// of the missing art.
/// </summary>
public class UISpriteIconCollection : MonoBehaviour
{
	public static UISpriteIconCollection Instance { get; private set; }

	public Sprite[] factionSprites;

	public Sprite[] shopSprites;

	public Sprite defaultSprite;

	private Dictionary<string, Sprite> m_sprites = new Dictionary<string, Sprite>();

	public void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
	}

	public void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public Sprite GetFactionSprite(string key)
	{
		return GetSprite(factionSprites, key);
	}

	public Sprite GetShopSprite(string itemName)
	{
		return GetSprite(shopSprites, itemName);
	}

	public Sprite GetDefaultSprite()
	{
		if (defaultSprite == null)
		{
			defaultSprite = CreateBlankSprite("default");
		}

		return defaultSprite;
	}

	/// <summary>
	/// Answers on the next frame, as a load of the ship's icon would.
	/// </summary>
	public Coroutine GetShipSpriteAsync(string resourceName, Action<Sprite> callback)
	{
		return StartCoroutine(GetShipSpriteProcess(resourceName, callback));
	}

	private IEnumerator GetShipSpriteProcess(string resourceName, Action<Sprite> callback)
	{
		yield return null;

		callback(GetShopSprite(resourceName));
	}

	private Sprite GetSprite(Sprite[] sprites, string spriteName)
	{
		Sprite sprite;
		if (m_sprites.TryGetValue(spriteName, out sprite))
		{
			return sprite;
		}

		sprite = Array.Find(sprites, s => s != null && s.name == spriteName);

		if (sprite == null)
		{
			sprite = CreateBlankSprite(spriteName);
		}

		m_sprites.Add(spriteName, sprite);

		return sprite;
	}

	private Sprite CreateBlankSprite(string spriteName)
	{
		Sprite sprite = new Sprite();
		sprite.name = spriteName;

		return sprite;
	}
}
