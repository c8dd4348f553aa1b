/*
 * Adds a line to an on-screen battle log when a client joins, leaves or a ship is destroyed. It
 * subscribes to the three static LevelManager events in Start and unsubscribes in OnDestroy. Each
 * handler turns client info into a display name with the ship's localized name in brackets. The
 * name is green when the client's group matches the local ship owner's group, and red otherwise.
 * Each line is a new instance of textTemplate, parented under this object.
 */
using UnityEngine;
using UnityEngine.Networking;

public class UIKillLogController : MonoBehaviour
{
    public UIKillLogText2 textTemplate;

	/// <summary>
	/// A snapshot of LevelManager's client dictionary values, refilled in Start and on each join or
	/// leave.
	/// </summary>
	private ClientInfo[] clients;

	public void Start()
	{
		// These are static events, so the unsubscriptions in OnDestroy are needed to stop a
		// destroyed log from still receiving calls.
		LevelManager.KillShipEvent += OnKillShip;
        LevelManager.ClientsListAddEvent += OnClientListAdd;
        LevelManager.ClientsListRemoveEvent += OnClientListRemove;

        // The array is sized from the dictionary's current count before copying. CopyTo needs at
        // least that much room.
        clients = new ClientInfo[LevelManager.Instance.clientsInfo.Count];
        LevelManager.Instance.clientsInfo.Values.CopyTo(clients, 0);
    }

	public void OnDestroy()
	{
		LevelManager.KillShipEvent -= OnKillShip;
        LevelManager.ClientsListAddEvent -= OnClientListAdd;
        LevelManager.ClientsListRemoveEvent -= OnClientListRemove;

    }

    public void OnClientListAdd(ClientInfo client)
    {
		string playerName = string.Empty;
		string action = string.Empty;
		Color playerColor = Color.black;

		playerName = Utilities.PlayerNameStringToPlayerName(client.userName);
		action = string.Empty;
		// Depends on SpaceShipNetworkBehaviour.Local being set when a client joins.
		playerColor = client.group == SpaceShipNetworkBehaviour.Local.owner.objectGroup ? Color.green : Color.red;

		clients = new ClientInfo[LevelManager.Instance.clientsInfo.Count];
		LevelManager.Instance.clientsInfo.Values.CopyTo(clients, 0);

		action = I2.Loc.LocalizationManager.GetTermTranslation("joined-to-battle").ToLower();

		// After SetParent, the local position, scale and rotation are reset so the line sits at
		// the container's origin at normal size.
		UIKillLogText2 logText = Instantiate(textTemplate);
		logText.transform.SetParent(transform);
		logText.transform.localPosition = Vector3.zero;
		logText.transform.localScale = new Vector3(1f, 1f, 1f);
		logText.transform.localRotation = Quaternion.identity;
		// The second name is empty, so the log line hides its second text field.
		logText.Init(playerName + " (" + Utilities.ItemNameToLocalizedName(BackendManager.GetShip(client.shipConfig.shipId).name) + ")", playerColor, action, string.Empty, Color.black);
	}

    public void OnClientListRemove(ClientInfo client)
    {
		string playerName = string.Empty;
		string action = string.Empty;
		Color playerColor = Color.black;

		playerName = Utilities.PlayerNameStringToPlayerName(client.userName);
		action = string.Empty;
		playerColor = client.group == SpaceShipNetworkBehaviour.Local.owner.objectGroup ? Color.green : Color.red;

		clients = new ClientInfo[LevelManager.Instance.clientsInfo.Count];
		LevelManager.Instance.clientsInfo.Values.CopyTo(clients, 0);

		action = I2.Loc.LocalizationManager.GetTermTranslation("left-the-battle").ToLower();

		UIKillLogText2 logText = Instantiate(textTemplate);
		logText.transform.SetParent(transform);
		logText.transform.localPosition = Vector3.zero;
		logText.transform.localScale = new Vector3(1f, 1f, 1f);
		logText.transform.localRotation = Quaternion.identity;
		logText.Init(playerName + " (" + Utilities.ItemNameToLocalizedName(BackendManager.GetShip(client.shipConfig.shipId).name) + ")", playerColor, action, string.Empty, Color.black);
	}

    /// <summary>
    /// Gets both ships from their network ids on this client. A kill is logged as "killed name,
    /// action, attacker name", each name colored by team.
    /// </summary>
    public void OnKillShip(AttackArgs attackArgs, int exp, int cr)
	{
		GameObject killedObject = ClientScene.FindLocalObject(attackArgs.receiver);
		GameObject attackerObject = ClientScene.FindLocalObject(attackArgs.attacker);

		// If either object is not present on this client, no line is written.
		if (killedObject == null || attackerObject == null)
		{
			return;
		}

		// Client info is looked up by the asset id of each object's NetworkIdentity.
		ClientInfo killedClient = LevelManager.Instance.GetClientInfo(killedObject.GetComponent<UnityEngine.Networking.NetworkIdentity>().assetId);
		ClientInfo attackerClient = LevelManager.Instance.GetClientInfo(attackerObject.GetComponent<UnityEngine.Networking.NetworkIdentity>().assetId);

		string killedName = string.Empty;
		string attackerName = string.Empty;
		string action = string.Empty;

		Color killedColor = killedClient.group == SpaceShipNetworkBehaviour.Local.owner.objectGroup ? Color.green : Color.red;
		Color attackerColor = attackerClient.group == SpaceShipNetworkBehaviour.Local.owner.objectGroup ? Color.green : Color.red;

		killedName = Utilities.PlayerNameStringToPlayerName(killedClient.userName) + " (" + Utilities.ItemNameToLocalizedName(BackendManager.GetShip(killedClient.shipConfig.shipId).name) + ")";
		action = I2.Loc.LocalizationManager.GetTermTranslation("destroyed-by").ToLower();
		attackerName = Utilities.PlayerNameStringToPlayerName(attackerClient.userName) + " (" + Utilities.ItemNameToLocalizedName(BackendManager.GetShip(attackerClient.shipConfig.shipId).name) + ")";

		UIKillLogText2 logText = Instantiate(textTemplate);
		logText.transform.SetParent(transform);
		logText.transform.localPosition = Vector3.zero;
		logText.transform.localScale = new Vector3(1f, 1f, 1f);
		logText.transform.localRotation = Quaternion.identity;
		logText.Init(killedName, killedColor, action, attackerName, attackerColor);
	}
}
