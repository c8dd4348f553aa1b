using System;
using UnityEngine;

/// <summary>
/// Base of a mission the game hosts itself, such as the tutorial: its panel is hidden until the
/// player's ship is out, then the screen fades in and OnMissionStart runs. HUDController leaves
/// that fade to the mission when the game is its own server.
/// </summary>
public class SingleMissionManager : UIObject
{
	public override void Awake()
	{
		base.Awake();
		Show(0f);
	}

	void Start()
	{
		SpaceShipFighter.OnLocalPlayerSpawn += OnLocalPlayerSpawn;
	}

	void OnDestroy()
	{
		SpaceShipFighter.OnLocalPlayerSpawn -= OnLocalPlayerSpawn;
	}

	void OnLocalPlayerSpawn(SpaceShip ship)
	{
		SpaceShipFighter.OnLocalPlayerSpawn -= OnLocalPlayerSpawn;
		Debug.LogFormat("{0} {1} - {2}: mission start", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);
		UIGlobalLoadingScreen.HideScreen(0.1f, null);
		UIGlobalScreenFade.FadeTo(0, 1, OnMissionStart);
	}

	public virtual void OnMissionStart()
	{
	}

	public void Hide()
	{
		Show(0f);
	}

	public void Hide(float time, Action callback)
	{
		Show(0f, time, callback);
	}
}
