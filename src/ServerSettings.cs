/*
 * Holds the backend and battle server connection settings as an asset created from the Server
 * menu. The serialized fields are exposed only through read-only getters.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Server/Server Settings", order = 1)]
public class ServerSettings : ScriptableObject
{
	// __________________________backend__________________________
	[Header("Backend server")]
	[SerializeField]
	private string backendHost;
	
	public string GetBackendHost()
	{
		return backendHost;
	}

	// __________________________battle server__________________________
	[Header("Battle server")]
	[SerializeField]
    private string battleHost;

	public string GetBattleHost()
	{
		return battleHost;
	}

	[SerializeField]
	private int battlePort;

	public int GetBattlePort()
	{
		return battlePort;
	}

	public string GetAuthToken()
	{
		return string.Empty;
	}
}
