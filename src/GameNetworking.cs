/*
 * Runs both sides of a ship battle on top of UNet's NetworkManager: the client finds a match
 * through BattlesClient, loads the map and joins the battle server, and the server builds ships
 * for players and bots. Player setup is a three-step handshake. After the scene loads, the client
 * sends PlayersData with its identity. The server stores a ClientInfo under asset id "player-ship
 * N" and replies with every known ClientInfo. The client then marks itself ready and calls
 * AddPlayer, and OnServerAddPlayer builds the ship from the stored ClientInfo. Bots fill the same
 * numbered slots and share the static AIShipFighter.bots table, spawn points and LevelManager's
 * client list with real players.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

using I2.Loc;
using LitJson;

public class GameNetworking : NetworkManager
{
	/// <summary>
	/// Custom message id used for the PlayersData handshake; the server registers its handler in
	/// OnStartServer and the client in OnStartClient, so both must agree on this value.
	/// </summary>
	public class GameServerMsgType
	{
		public const short PlayersSyncData = 10000;
	}

	/// <summary>
	/// Carries data in both directions: client to server fills only the user and token fields,
	/// server to client fills only data with every ClientInfo known so far.
	/// </summary>
	public class PlayersData : MessageBase
	{
		public ClientInfo[] data;
		public string userId;
		public string userName;
		public string accessToken;
		public string verifyToken;
	}

	private string m_targetScene;
	/// <summary>
	/// Set only by StartSelfServer; it lets OnClientSceneChanged run the player handshake on a
	/// host, where NetworkServer.active is also true.
	/// </summary>
	public bool selfServer = false;

	/// <summary>
	/// True from the moment a battle address is received in StartNetworkGame until the scene
	/// changes or the hangar sees a disconnect.
	/// </summary>
	public bool battleServerConnectionRequest;
	/// <summary>
	/// Server-side latch so OnServerConnect starts the battle and spawns bots only for the first
	/// connection.
	/// </summary>
	public bool battleIsStarted;

	/// <summary>
	/// Hangar UI root, found by tag the first time it is needed and reused afterwards.
	/// </summary>
	private GameObject hangarui;

	/// <summary>
	/// Handle to the running AddPlayerProcess so OnClientPlayersData can stop it once the server
	/// has answered.
	/// </summary>
	private Coroutine m_PlayerAddProcess;

    // Events fired on various network conditions.
    // May be useful for multiplayer game to display sign of online gameplay and waiting screen
    public static event Action SearchMatchesEvent;
	public static event Action CreateMatchEvent;
    public static event Action ConnectingEvent;
    public static event Action ConnectedEvent;
    public static event Action DisconnectClientEvent;
    /// <summary>
    /// Set by the first instance to run Start and cleared only by that same instance in OnDestroy.
    /// </summary>
    public static GameNetworking Instance { get; private set; }

	/////////////////////
	// Generic methods
	/////////////////////
	public void Start()
	{
		if ( Instance == null ) 
		{
			Instance = this;
		}

		// A dedicated server never uses matchmaking, so only clients listen for BattlesClient
		// connection results.
		if ( !ApplicationManager.Instance.isServer )
		{
			BattlesClient.connectEvent += OnBattleClientConnectEvent;
		}
	}

	private int battlePostAttemptsCount;
	/// <summary>
	/// Does nothing on success. On failure it stops the UNet client and, depending on the active
	/// scene, either closes the search window or tears down the battle view and sends the player
	/// back to the hangar; on "start-screen" neither branch runs.
	/// </summary>
	public void OnBattleClientConnectEvent( bool success )
	{
		if ( success )
		{
			return;
		}

		// Still in the hangar: the search is cancelled and the screen fades back in, with no
		// dialog.
		if ( SceneManager.GetActiveScene().name == "hangar" )
		{
			base.StopClient();
			UIGameSearchWindow.Instance.Cancel();
			UIGlobalScreenFade.FadeTo( 0.0f, 1.0f, null );
		}

		if ( ( SceneManager.GetActiveScene().name != "hangar" ) && ( SceneManager.GetActiveScene().name != "start-screen" ) )
		{
			base.StopClient();

			if ( HUDMarkersController.Instance != null  )
            {
            	 // Removes the whole object tree under the HUD game camera so the handheld camera,
            	 // re-enabled next, is the one that renders.
            	 GameObject.Destroy( HUDMarkersController.Instance.gameCamera.transform.root.gameObject );
			}

			HandheldCameraController.Instance.gameObject.SetActive( true );

            // The dialog appears only after the fade finishes; its button calls LeaveGame to
            // return to the hangar.
            UIGlobalScreenFade.FadeTo( 0.0f, 1.0f, delegate {

            	UIGlobalDialogWindow.GlobalNotify( LocalizationManager.GetTermTranslation("connection-error").ToUpper(), 
                                                 LocalizationManager.GetTermTranslation("connection-is-lost"),
                                                 LocalizationManager.GetTermTranslation("to-hangar").ToUpper(),
                                                 delegate {
                                                 	LeaveGame();
                                                 }
                                               );
            });           
		}
	}

    /// <summary>
    /// Only the registered singleton unsubscribes, matching the subscription made while it was
    /// Instance.
    /// </summary>
    public void OnDestroy()
    {
        if (Instance == this) 
		{
			BattlesClient.connectEvent -= OnBattleClientConnectEvent;
			Instance = null;
		}
    }

	////////////////////////////
	// Client methods
	///////////////////////////
	public void StartNetworkGame()
	{
		// An open search window means a search is already running, so a second call is ignored.
		if ( UIGameSearchWindow.Instance.isOpen )
		{
			return;
		}

		if ( SearchMatchesEvent != null )
        {
            SearchMatchesEvent();
		}

		// The join callback may arrive after the player closed the search window; the check below
		// drops that late result.
		BattlesClient.Instance.Join( delegate( BattlesJoinMessage battleJoinMsg ) {

			if ( !UIGameSearchWindow.Instance.isOpen )
			{
				return;
			}
		
			AppMetrica.Instance.ReportEvent("Start Game Search");
			Corousync.StopTimer("gameSearching");

			UIGameSearchWindow.Instance.Show(0f);

			// Host and port come from the matchmaking reply and must be set before StartClient
			// runs in the last Waterfall step.
			NetworkManager.singleton.networkAddress = battleJoinMsg.host;
            NetworkManager.singleton.networkPort = battleJoinMsg.port;

            // The map name is kept here so OnClientConnect knows which scene to load once
            // connected.
            ApplicationManager.currentMap = battleJoinMsg.map;
            battleServerConnectionRequest = true;

            Debug.LogFormat("{0} {1} - {2}: {5}: connecting to {3}:{4}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, NetworkManager.singleton.networkAddress, NetworkManager.singleton.networkPort, battleJoinMsg.map );

            // Each step receives a callback that starts the next one: fade to black, hide the
            // hangar and show the loading screen, fade back in, then start the client. The last
            // step never calls its callback.
            Corousync.Waterfall(
				delegate( Action callback ) {
					UIGlobalScreenFade.FadeTo( 1.0f, 1.0f, callback );
				},
				delegate( Action callback ) { 

		          	if ( hangarui == null )
		          	{
		          	  hangarui = GameObject.FindWithTag( "hangarui" );
		          	}
		          	
					// Throws if no object with the "hangarui" tag exists in the scene.
					hangarui.SetActive( false );
				
					UIGlobalLoadingScreen.SetLoadingState( LocalizationManager.GetTermTranslation("connecting-process") );
					UIGlobalLoadingScreen.ShowScreen( 0.1f, callback );
				},
				delegate( Action callback ) { 
					UIGlobalScreenFade.FadeTo( 0.0f, 1.0f, callback );
				},
				delegate( Action callback ) { 

					base.StartClient();
				}
				
			);
		});
    }

	////////////////////////////
	// Server methods
	///////////////////////////
    public override void OnStartServer()
    {
        base.OnStartServer();
        Debug.LogWarning("OnStartServer");

        // Registered after base.OnStartServer so the server can answer PlayersSyncData requests.
        NetworkServer.RegisterHandler(GameServerMsgType.PlayersSyncData, OnServerPlayersData);
    }

    /// <summary>
    /// Turns a client's PlayersData into a ClientInfo, stores it in LevelManager and replies to
    /// that client alone with all stored ClientInfo records. The training scene uses a fixed
    /// shipset; other scenes fetch the player's shipset from the backend, so the reply there
    /// arrives asynchronously or not at all.
    /// </summary>
    public void OnServerPlayersData( NetworkMessage message )
    {
    	PlayersData inputData = message.ReadMessage<PlayersData>();

    	// The host's local connection has id 0, so it is mapped to slot 1; the asset id and group
    	// use this slot, while ClientInfo.connectionId keeps the raw id.
    	int id = message.conn.connectionId.Equals(0) ? 1 : message.conn.connectionId;

    	ClientInfo clientInfo = new ClientInfo();
    	// The asset id ties this ClientInfo to the client spawn handlers registered for
    	// "player-ship 0" through "player-ship 10".
    	clientInfo.assetId = NetworkHash128.Parse( "player-ship " + id );
    	clientInfo.connectionId = message.conn.connectionId;
    	clientInfo.userId = inputData.userId;
    	clientInfo.userName = inputData.userName;
    	// Odd slots go to group 1 and even slots to group 2, e.g. slot 1 → 1, slot 2 → 2, slot 3 →
    	// 1.
    	clientInfo.group = id % 2 == 1 ? 1 : 2;

    	// Training - navigation
    	if ( SceneManager.GetActiveScene().name == "training-navigation")
    	{
    		// The training mission runs without a backend, so a built-in shipset is parsed from
    		// JSON instead of being fetched.
    		clientInfo.shipConfig = JsonMapper.ToObject<HttpShipset>("{\"_id\":\"57c3d8282dd1540c24d30e4f\",\"shipId\":\"57c2b796555c3588345afd95\",\"name\":\"shipset3\",\"active\":true,\"characterId\":\"57c2b80d555c3588345afd98\",\"__v\":1,\"subsystems\":[\"57c443770744f29c21d6fa77\",\"57c4433c0744f29c21d6fa76\",\"57a712bf4c3bbe3c24f539e8\"],\"weapons\":[\"57c4346d2dd1540c24d30e6e\",\"57c4346d2dd1540c24d30e6e\"]}").ToNetworkShipset();
    		LevelManager.Instance.AddClientInfo( clientInfo );

    		PlayersData outputData = new PlayersData();
    		// The array is sized from the current count, so the reply includes this client,
    		// earlier clients and any bots already added.
    		outputData.data = new ClientInfo[ LevelManager.Instance.clientsInfo.Count ];

    		LevelManager.Instance.clientsInfo.Values.CopyTo( outputData.data, 0 );

			message.conn.Send(GameServerMsgType.PlayersSyncData, outputData);
    	}
    	// Other techs
    	else
    	{
    		// The user id and tokens go to the backend. If the lookup fails, the connection is
    		// dropped and no ClientInfo is stored for it.
    		BackendManager.GetCharacterShipset( inputData.userId, new HttpAuth { accessToken = inputData.accessToken, verifyToken = inputData.verifyToken }, delegate( Exception ex ) {
				Debug.LogFormat("{0} {1} - {2}: Cant get player info, disconnected {3} (connid {4})", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, inputData.userId, message.conn.connectionId );
				message.conn.Disconnect();
			},
			delegate( HttpShipset shipset ) {
			  clientInfo.shipConfig = shipset.ToNetworkShipset();
	    	  LevelManager.Instance.AddClientInfo( clientInfo );

			  ClientShip ship = new ClientShip();
		      ship.shipset = shipset;
			  // Ship base modifiers plus the sum over every listed weapon and subsystem; e.g. base
			  // expMod 1.0, two weapons at 0.1 and one subsystem at 0.2 give 1.4. A weapon listed
			  // twice counts twice.
			  ship.expMod = BackendManager.GetShip( shipset.shipId ).expMod;
		      ship.crMod = BackendManager.GetShip( shipset.shipId ).crMod;
		      
		      foreach( string weaponId in shipset.weapons )
		      {
		      	HttpModule weaponModule = BackendManager.GetModule( weaponId );

		      	ship.expMod += weaponModule.expMod;
		      	ship.crMod += weaponModule.crMod;
		      }

		      foreach( string subsystemId in shipset.subsystems )
		      {
		      	HttpModule subsystemModule = BackendManager.GetModule( subsystemId );

		      	ship.expMod += subsystemModule.expMod;
		      	ship.crMod += subsystemModule.crMod;
		      }

		      // Keyed by the connection id as a string; OnServerDisconnect removes it with the
		      // same key.
		      LevelManager.Instance.shipSetsInfo.Add(
				 clientInfo.connectionId.ToString(),
				 ship
			  );

			  //// Send player data
			  PlayersData outputData = new PlayersData();
			  outputData.data = new ClientInfo[ LevelManager.Instance.clientsInfo.Count ];
			  LevelManager.Instance.clientsInfo.Values.CopyTo( outputData.data, 0 );

			  message.conn.Send(GameServerMsgType.PlayersSyncData, outputData);
		 	});	
		}
    }

    /// <summary>
    /// Logs the connection, starts the battle on the first dedicated-server connection, and on bot
    /// maps removes a bot that holds the same connection id, so the arriving player takes that
    /// slot.
    /// </summary>
    public override void OnServerConnect(NetworkConnection conn)
    {
        Debug.LogFormat("{0} {1} - {2}: new connection, connectionId {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, conn.connectionId);

        string sceneName = SceneManager.GetActiveScene().name;

        if ( !battleIsStarted )
		{
			if ( ApplicationManager.Instance.isServer )
			{
				// With the battleIsStarted latch, the battle is started only once.
				if ( NetworkServer.connections.Count > 0 )
				{
					OnServerSceneLoaded();
					battleIsStarted = true;
				}
			}
		}

        // unspawn bots after client enter game
        switch( sceneName )
		{
		  // Only these three maps have bots, so only here can a real player's connection id
		  // collide with a bot slot.
		  case "abandoned-mine-base":
		  	if ( AIShipFighter.bots.Contains( conn.connectionId ) )
		  	{
		  		UnspawnBot( conn.connectionId );
		  	}
            break;
          case "damaged-station":
            if ( AIShipFighter.bots.Contains( conn.connectionId ) )
		  	{
		  		UnspawnBot( conn.connectionId );
		  	}
		    break;
          case "federal-logistic":
            if ( AIShipFighter.bots.Contains( conn.connectionId ) )
		  	{
		  		UnspawnBot( conn.connectionId );
		  	}
		    break;
          default:
            break;
        }

        // Called last so base UNet handling runs after any bot in this slot has been removed.
        base.OnServerConnect( conn );
    }

    /// <summary>
    /// Waits one second, then spawns the scene's networked objects, starts the battle and spawns
    /// bots for the current map through OnServerSceneChanged.
    /// </summary>
    public void OnServerSceneLoaded()
    {
    	Corousync.Wait( 1.0f, delegate () { 
    		NetworkServer.SpawnObjects();
    		LevelManager.Instance.StartBattle();
    		OnServerSceneChanged( ApplicationManager.currentMap );
    	}); 
    }

    /// <summary>
    /// Spawns scene network objects after a one-second delay; called from OnClientConnect for a
    /// connection with id 0 on a process that is not the dedicated server.
    /// </summary>
    public void OnLocalMissionStart( NetworkConnection conn )
    {
		Corousync.Wait( 1.0f, delegate () { 
    		NetworkServer.SpawnObjects();
    	});   
    }

    /// <summary>
    /// On bot maps it resets the bot table and fills bot slots 6 to 10.
    /// </summary>
    public override void OnServerSceneChanged(string sceneName)
    {
        switch (sceneName)
        {
            case "abandoned-mine-base":
            case "damaged-station":
            case "federal-logistic":
                // Post-increment passes 6, 7, 8, 9, 10 to SpawnBot and leaves botsCount at 11.
                // These ids map to spawnPoints[5..9] and to groups 2, 1, 2, 1, 2.
                AIShipFighter.botsCount = 6;
                AIShipFighter.bots = new Hashtable();
                // Five entries, one per bot name index handed out by GetFreeBot.
                AIShipFighter.botEmployment = new int[5];

                // Spawn bot
                SpawnBot(AIShipFighter.botsCount++);
                SpawnBot(AIShipFighter.botsCount++);
                SpawnBot(AIShipFighter.botsCount++);
                SpawnBot(AIShipFighter.botsCount++);
                SpawnBot(AIShipFighter.botsCount++);

                break;
        }
    }

    // Server lost connection
    public override void OnServerDisconnect(NetworkConnection conn)
    {
    	// After base cleanup, the player's ClientInfo and shipset record are removed and a bot
    	// takes over the same connection id, slot and spawn point, unless that slot already holds
    	// a bot.
    	base.OnServerDisconnect(conn);

    	LevelManager.Instance.RemoveClientInfo( conn.connectionId );
    	LevelManager.Instance.shipSetsInfo.Remove( conn.connectionId.ToString() );

        if ( !AIShipFighter.bots.Contains( conn.connectionId ) )
        {
	    	SpawnBot( conn.connectionId );
	    }
    }

    /// <summary>
    /// StartHost runs the server and a local client in one process; selfServer marks this case for
    /// OnClientSceneChanged.
    /// </summary>
    protected void StartSelfServer()
	{
		selfServer = true;
		NetworkManager.singleton.StartHost();
	}
	/// <summary>
	/// Loads the training scene and starts a host; OnServerPlayersData and OnServerAddPlayer
	/// recognise this scene by name.
	/// </summary>
	public void LoadBasicTrainingMission()
	{
		m_targetScene = "training-navigation";
		SceneManager.LoadScene( m_targetScene );
		StartSelfServer();
	}

	/// <summary>
	/// Spawns a bot under a connection id. Its slot, spawn point, group and asset id all come from
	/// that id, and its shipset comes from a per-rank table indexed by the free bot index.
	/// </summary>
	public void SpawnBot(int connectionId)
	{
		Debug.LogFormat("{0} {1} - {2}: add new bot {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, connectionId ); 

        // -1 means GetFreeBot found no bot index, so nothing is spawned.
        int botIndex = AIShipFighter.GetFreeBot( connectionId );
		  if ( botIndex == -1 ) return;

		  ClientInfo clientInfo = new ClientInfo();

		  clientInfo.assetId = NetworkHash128.Parse("player-ship " + connectionId);
		  clientInfo.connectionId = connectionId;
		  // The "bot-" prefix is what RespawnBotProcess checks to decide whether a destroyed ship
		  // is a bot.
		  clientInfo.userId = string.Format("bot-{0}", AIShipFighter.botNames[botIndex]);
		  clientInfo.userName = AIShipFighter.botNames[botIndex];

        // Ranks 1 to 5 select their own table; any other rank falls back to the first-rank table.
        switch (ApplicationManager.Instance.rank)
        {
            case 1:
                clientInfo.shipConfig = AIShipFighter.firstRankShipConfig[botIndex].ToNetworkShipset();
                break;
            case 2:
                clientInfo.shipConfig = AIShipFighter.secondRankShipConfig[botIndex].ToNetworkShipset();
                break;
            case 3:
                clientInfo.shipConfig = AIShipFighter.thirdRankShipConfig[botIndex].ToNetworkShipset();
                break;
            case 4:
                clientInfo.shipConfig = AIShipFighter.fourthRankShipConfig[botIndex].ToNetworkShipset();
                break;
            case 5:
                clientInfo.shipConfig = AIShipFighter.fifthRankShipConfig[botIndex].ToNetworkShipset();
                break;
            default:
                clientInfo.shipConfig = AIShipFighter.firstRankShipConfig[botIndex].ToNetworkShipset();
                break;
        }

        clientInfo.group = connectionId % 2 == 1 ? 1 : 2;

		LevelManager.Instance.AddClientInfo( clientInfo );

        HttpShipset shipConfig = new HttpShipset(clientInfo.shipConfig);
        SpaceShipFighter player = ResourceBuildManager.Instance.BuildFullConstructionSpaceShipFighter( shipConfig, ResourceBuildManager.BuildType.ai );

        // Connection id N uses spawnPoints[N-1], e.g. bot 6 starts at spawnPoints[5].
        Vector3 spawnPosition = LevelManager.Instance.spawnPoints[ connectionId - 1 ].position;
		Quaternion spawnRotation = LevelManager.Instance.spawnPoints[ connectionId - 1 ].rotation;

		player.GetComponent<SpaceShipFighter>().objectGroup = clientInfo.group;
		// The network behaviour and transform sync are added before SetupTransform and Spawn, so
		// the object spawns already configured.
		player.gameObject.AddComponent<SpaceShipNetworkBehaviour>().owner = player;

		player.gameObject.AddComponent<NetworkTransformSync>().Init( spawnPosition, spawnRotation );
		player.SetupTransform( spawnPosition, spawnRotation );

		player.tag = clientInfo.group.ToString();

		player.name = "bot " + clientInfo.connectionId + " " + clientInfo.userId;

        // Hashtable.Add throws if the key is already present, which is why callers check
        // bots.Contains before calling.
        AIShipFighter.bots.Add(connectionId, player.gameObject);
		AIShipFighter.SetBotEmployment( botIndex, connectionId );

		// The asset id makes clients build this ship with SpawnShip.
		NetworkServer.Spawn( player.gameObject, clientInfo.assetId );
	}

	/// <summary>
	/// Spawns a bot at a caller-chosen position and group and returns it. Every bot made this way
	/// uses connection id 10 and asset "player-ship 10", so a new call replaces the previous entry
	/// in bots.
	/// </summary>
	public SpaceShipFighter SpawnBot( string botName, HttpShipset shipConfig, int group, Vector3 position, Quaternion rotation )
	{
		Debug.LogFormat("{0} {1} - {2}: add new bot {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, botName );

        SpaceShipFighter player = ResourceBuildManager.Instance.BuildFullConstructionSpaceShipFighter( shipConfig, ResourceBuildManager.BuildType.ai );

		ClientInfo clientInfo = new ClientInfo();

		  clientInfo.assetId = NetworkHash128.Parse("player-ship " + 10);
		  clientInfo.connectionId = 10;
		  // The user id has no "bot-" prefix, so RespawnBotProcess never rebuilds bots created by
		  // this overload.
		  clientInfo.userId = "10";
		  clientInfo.userName = botName;
		  clientInfo.shipConfig = shipConfig.ToNetworkShipset();
		  clientInfo.group = group;

		LevelManager.Instance.AddClientInfo( clientInfo );

		player.GetComponent<SpaceShipFighter>().objectGroup = group;
		player.gameObject.AddComponent<SpaceShipNetworkBehaviour>().owner = player;

		player.gameObject.AddComponent<NetworkTransformSync>().Init( position, rotation );
		player.SetupTransform( position, rotation );

		player.tag = group.ToString();

		player.name = botName;

		// Removing first keeps Add from throwing when slot 10 is already taken.
		AIShipFighter.bots.Remove( clientInfo.connectionId );
        AIShipFighter.bots.Add( clientInfo.connectionId, player.gameObject );

		NetworkServer.Spawn( player.gameObject, clientInfo.assetId );

		return player;
	}


	/// <summary>
	/// Starts the delayed rebuild; it runs as a coroutine on this component.
	/// </summary>
	public void RespawnBot( NetworkIdentity networkIdentity )
	{
		StartCoroutine( RespawnBotProcess( networkIdentity ) );
	}

	/// <summary>
	/// Waits ten seconds, then rebuilds a bot from its stored ClientInfo at its original spawn
	/// point, but only inside a battle scene and only for user ids that start with "bot-".
	/// </summary>
	IEnumerator RespawnBotProcess( NetworkIdentity networkIdentity )
	{
		yield return new WaitForSeconds(10f);

		if ( ( SceneManager.GetActiveScene().name != "start-screen") && ( SceneManager.GetActiveScene().name != "hangar") )
		{
			ClientInfo clientInfo = LevelManager.Instance.GetClientInfo( networkIdentity.assetId );

			if ( (clientInfo.userId[0] == 'b') && (clientInfo.userId[1] == 'o') && (clientInfo.userId[2] == 't') && (clientInfo.userId[3] == '-') )
			{
				Debug.LogFormat("{0} {1} - {2}: player respawn, JSONMessage {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, clientInfo.userName, clientInfo.shipConfig );

				HttpShipset shipConfig = new HttpShipset(clientInfo.shipConfig);
		        SpaceShipFighter player = ResourceBuildManager.Instance.BuildFullConstructionSpaceShipFighter( shipConfig, ResourceBuildManager.BuildType.ai );

				Vector3 spawnPosition = LevelManager.Instance.spawnPoints[ clientInfo.connectionId - 1 ].position;
				Quaternion spawnRotation = LevelManager.Instance.spawnPoints[ clientInfo.connectionId - 1 ].rotation;

				player.GetComponent<SpaceShipFighter>().objectGroup = clientInfo.group;
				player.gameObject.AddComponent<SpaceShipNetworkBehaviour>().owner = player;

				player.gameObject.AddComponent<NetworkTransformSync>().Init( spawnPosition, spawnRotation );
				player.SetupTransform( spawnPosition, spawnRotation );

				player.tag = clientInfo.group.ToString();

				player.name = "bot " + clientInfo.connectionId + " " + clientInfo.userId;

				// The old entry is replaced so bots holds the new object for this slot.
				AIShipFighter.bots.Remove( clientInfo.connectionId );
		        AIShipFighter.bots.Add( clientInfo.connectionId, player.gameObject );

				NetworkServer.Spawn( player.gameObject, clientInfo.assetId );
			}
		}
	}

	/// <summary>
	/// Unspawns and destroys the bot's object and frees its slot, employment and ClientInfo. The
	/// caller must make sure the id is in bots.
	/// </summary>
	public void UnspawnBot(int connectionId)
	{
		NetworkServer.UnSpawn( (GameObject)AIShipFighter.bots[connectionId] );
		GameObject.Destroy( (GameObject)AIShipFighter.bots[connectionId] );

		AIShipFighter.bots.Remove( connectionId );
		// Keeps botsCount in step with the number of bots that remain.
		AIShipFighter.botsCount --;
		AIShipFighter.ReleaseBotEmployment( connectionId );

		LevelManager.Instance.RemoveClientInfo( connectionId );
	}

	/// <summary>
	/// Removes every bot from the server.
	/// </summary>
	public void UnspawnAllBots()
	{
		// Keys are copied first because UnspawnBot removes entries from bots, and changing a
		// Hashtable while it is being enumerated throws.
		int[] keys = new int[ AIShipFighter.bots.Count ];
		int i = 0;
		foreach( DictionaryEntry bot in AIShipFighter.bots )
		{
    		keys[i++] = (int)bot.Key;
		}

		foreach( int key in keys )
		{
			UnspawnBot(key);
		}	
	}

	/////////////////////////
	// Player ship info
	////////////////////////

	public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader )
	{
    	// The extra message is the PlayerNetworkInfo the client sent with ClientScene.AddPlayer in
    	// OnClientPlayersData.
    	PlayerNetworkInfo playerInfo = extraMessageReader.ReadMessage<PlayerNetworkInfo>();

    	// The same 0 → 1 mapping as OnServerPlayersData, so this lookup finds the ClientInfo
    	// stored for this connection.
    	int connectionId = conn.connectionId.Equals(0) ? 1 : conn.connectionId;

    	Debug.LogWarningFormat("{0} {1} - {2}: add new player {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, playerInfo.userId);

        ClientInfo clientInfo = LevelManager.Instance.GetClientInfo( NetworkHash128.Parse( "player-ship " + connectionId ) );

        // Training builds the ship after a half-second delay. Elsewhere the ship is built at once
        // and handed to the connection one second later.
        if ( SceneManager.GetActiveScene().name == "training-navigation" )
        {
			Corousync.Wait( 0.5f, delegate () { 

	        	SpaceShipFighter player = ResourceBuildManager.Instance.BuildFullConstructionSpaceShipFighter( new HttpShipset(clientInfo.shipConfig), ResourceBuildManager.BuildType.network );
		        Vector3 spawnPosition = LevelManager.Instance.spawnPoints[ connectionId - 1 ].position;
				Quaternion spawnRotation = LevelManager.Instance.spawnPoints[ connectionId - 1 ].rotation;

				player.GetComponent<SpaceShipFighter>().objectGroup = clientInfo.group;
				player.gameObject.AddComponent<SpaceShipNetworkBehaviour>().owner = player;

				player.gameObject.AddComponent<NetworkTransformSync>().Init( spawnPosition, spawnRotation );
				player.SetupTransform( spawnPosition, spawnRotation );

				player.tag = clientInfo.group.ToString();

				player.name = "player " + clientInfo.connectionId + " " + clientInfo.userId;

				NetworkServer.AddPlayerForConnection( conn, player.gameObject, playerControllerId, clientInfo.assetId );
			}); 
		}
		else
		{
			SpaceShipFighter player = ResourceBuildManager.Instance.BuildFullConstructionSpaceShipFighter( new HttpShipset(clientInfo.shipConfig), ResourceBuildManager.BuildType.network );
	        Vector3 spawnPosition = LevelManager.Instance.spawnPoints[ connectionId - 1 ].position;
			Quaternion spawnRotation = LevelManager.Instance.spawnPoints[ connectionId - 1 ].rotation;

			player.GetComponent<SpaceShipFighter>().objectGroup = clientInfo.group;
			player.gameObject.AddComponent<SpaceShipNetworkBehaviour>().owner = player;

			player.gameObject.AddComponent<NetworkTransformSync>().Init( spawnPosition, spawnRotation );
			player.SetupTransform( spawnPosition, spawnRotation );

			player.tag = clientInfo.group.ToString();

			player.name = "player " + clientInfo.connectionId + " " + clientInfo.userId;

			// The ship exists locally for one second before AddPlayerForConnection spawns it to
			// clients.
			Corousync.Wait( 1.0f, delegate () { 
				NetworkServer.AddPlayerForConnection( conn, player.gameObject, playerControllerId, clientInfo.assetId );
			});
		}
	}

	/// <summary>
	/// Rebuilds a player's ship after a delay and swaps it in as the connection's player object.
	/// </summary>
	public void RespawnPlayer( NetworkHash128 assetId, NetworkConnection connection )
	{
		StartCoroutine( RespawnPlayerProcess( assetId, connection ) );
	}

	IEnumerator RespawnPlayerProcess( NetworkHash128 assetId, NetworkConnection connection )
	{
		yield return new WaitForSeconds(10f);

		ClientInfo clientInfo = LevelManager.Instance.GetClientInfo( assetId );
		// Maps connection 0 to 1 as elsewhere, so the host respawns at spawnPoints[0].
		int id = clientInfo.connectionId.Equals(0) ? 1 : clientInfo.connectionId;

		Debug.LogFormat("{0} {1} - {2}: player respawn, JSONMessage {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, clientInfo.userName, clientInfo.shipConfig );

    	HttpShipset shipConfig = new HttpShipset(clientInfo.shipConfig);
    	SpaceShipFighter player = ResourceBuildManager.Instance.BuildFullConstructionSpaceShipFighter( shipConfig, ResourceBuildManager.BuildType.network );
        Vector3 spawnPosition = LevelManager.Instance.spawnPoints[ id - 1 ].position;
		Quaternion spawnRotation = LevelManager.Instance.spawnPoints[ id - 1].rotation;

		player.GetComponent<SpaceShipFighter>().objectGroup = clientInfo.group;
		player.gameObject.AddComponent<SpaceShipNetworkBehaviour>().owner = player;

		player.gameObject.AddComponent<NetworkTransformSync>().Init( spawnPosition, spawnRotation );
		player.SetupTransform( spawnPosition, spawnRotation );

		player.tag = clientInfo.group.ToString();

		player.name = "player " + clientInfo.connectionId + " " + clientInfo.userId;

		// Controller id 0 matches the single player each client adds in OnClientPlayersData.
		NetworkServer.ReplacePlayerForConnection( connection, player.gameObject, (short)0, clientInfo.assetId );
	}

    /// <summary>
    /// Ends the match: after one second the results go to the backend and the application quits.
    /// </summary>
    public void StopMatch()
    {
    	Debug.LogWarning("@@@@@@@@@@@@@@@ stop match");
    	StartCoroutine( RestartMatchProcess() );
    }

    IEnumerator RestartMatchProcess()
    {
    	yield return new WaitForSeconds(1f);

    	// Both lists are copied to arrays before the backend call, so later changes to
    	// LevelManager do not affect what is sent.
    	ClientInfo[] clients = new ClientInfo[ LevelManager.Instance.clientsInfo.Count ];
    	LevelManager.Instance.clientsInfo.Values.CopyTo( clients, 0);

		ClientInfo[] disconnectedClients = new ClientInfo[ LevelManager.Instance.disconnectedClients.Count ];
    	LevelManager.Instance.disconnectedClients.Values.CopyTo( disconnectedClients, 0);

        // The process quits whether the upload succeeds or fails.
        BackendManager.PushBattles(
	    	clients,
	    	disconnectedClients,
	    	delegate( Exception ex ) {
	    		ApplicationManager.Instance.Quit();
	    	},
	    	delegate () {
	    		ApplicationManager.Instance.Quit();
	    	}
	    );
    }

	//
	// Client methods implementations 
    //
    bool isStarted;
    /// <summary>
    /// isStarted is reset so the first PlayersSyncData reply of each new client session is handled.
    /// </summary>
    public override void OnStartClient( NetworkClient inputClient )
    {
        base.OnStartClient( inputClient );
		isStarted = false;

        inputClient.RegisterHandler(GameServerMsgType.PlayersSyncData, OnClientPlayersData);
    }

    /// <summary>
    /// Handles only the first PlayersSyncData reply. Once LevelManager exists, it applies the
    /// player list, marks the client ready and adds its player, which leads to OnServerAddPlayer on
    /// the server.
    /// </summary>
    public void OnClientPlayersData( NetworkMessage message )
    {
    	if ( isStarted ) return;
		isStarted = true;
		
		// The server has answered, so the coroutine that sent the request is no longer needed.
		StopCoroutine( m_PlayerAddProcess );
    	Debug.Log("Wait init");
    	// Read now: the message's reader is reused once this handler returns.
    	PlayersData data = message.ReadMessage<PlayersData>();

		StartCoroutine( WaitInit(delegate() {

			Debug.Log("Init competed");

	    	// ClientInfo must be applied before any ship spawns, because SpawnShip looks each ship
	    	// up by asset id.
	    	LevelManager.Instance.ApplyPlayersData( data.data );
			
			ClientScene.Ready(client.connection);

			PlayerNetworkInfo player = new PlayerNetworkInfo();
	    	player.userId = UserManager.Instance.userInfo.userId;
	    	player.userName = UserManager.Instance.userInfo.name;

	    	ClientScene.AddPlayer( client.connection, 0, player );
	    }));
    }

    /// <summary>
    /// Polls every 0.1 s until LevelManager exists in the loaded scene, then runs the callback
    /// once.
    /// </summary>
    public IEnumerator WaitInit( Action callback )
    {
    	while( LevelManager.Instance == null )
    	{
    		yield return new WaitForSeconds(0.1f);
    	}

    	if(callback != null)
    	{
    		callback();
    	}
    }

	/// <summary>
	/// Leaves matchmaking, stops the client, fades to black and loads the hangar in the background,
	/// activating it only when loading is done.
	/// </summary>
	public void LeaveGame()
	{
		BattlesClient.Instance.Leave();
		base.StopClient();

		// Leaving process
		UIGlobalScreenFade.FadeTo( 1.0f, 1.0f, delegate {
			Corousync.StartTimer("hangar");
			ApplicationManager.Instance.LoadLevelAsync( "hangar", delegate( AsyncOperation asyncOperation ) {
				AppMetrica.Instance.ReportEvent("Leave game");
				Corousync.StopTimer("hangar");
				asyncOperation.allowSceneActivation = true;
		    });
		});
	}

    /// <summary>
    /// Runs when the client connects. It registers ship spawn handlers and raises ConnectedEvent,
    /// and a pure client also loads the battle map chosen in StartNetworkGame.
    /// </summary>
    public override void OnClientConnect(NetworkConnection conn)
    {
    	// Stops every coroutine running on this component, including pending respawns and the
    	// handshake from an earlier session.
    	StopAllCoroutines();

        RegisterShipsSpawnHandlers();

        if ( (conn.connectionId == 0) && !ApplicationManager.Instance.isServer )
        {
        	OnLocalMissionStart( conn );
        }

        if ( ConnectedEvent != null)
        {
            ConnectedEvent();
        }

        // On a host the server has already loaded the scene, so only remote clients load the map
        // here.
        if ( !NetworkServer.active ) // only clients do this
        {
		    var label = LocalizationManager.GetTermTranslation("scene-loading");
            Corousync.StartTimer( ApplicationManager.currentMap );
		    ApplicationManager.Instance.LoadLevelAsync( ApplicationManager.currentMap, delegate( float progress ) {
			  // Progress from 0 to 1 is shown as a whole percentage, e.g. 0.456 → "46%".
			  UIGlobalLoadingScreen.SetLoadingState( label + " " + (progress*100f).ToString("F0") + "%" );
		    }, delegate( AsyncOperation asyncOperation ) {
		    	AppMetrica.Instance.ReportEvent("Loading Map: " + ApplicationManager.currentMap );
		    	Corousync.StopTimer( ApplicationManager.currentMap );
		    	asyncOperation.allowSceneActivation = true;
		    });
		}
    }

    /// <summary>
    /// A disconnect in the hangar means the server refused the connection. Anywhere else, the
    /// battle view is torn down, and the player is sent back to the hangar with or without a
    /// lost-connection dialog.
    /// </summary>
    public override void OnClientDisconnect(NetworkConnection conn)
    {
        base.OnClientDisconnect( conn );

        if ( SceneManager.GetActiveScene().name == "hangar" )
		{
			battleServerConnectionRequest = false;

			// Server reject client
			UIGlobalDialogWindow.GlobalNotify( LocalizationManager.GetTermTranslation("connection-error").ToUpper(), 
			                                 LocalizationManager.GetTermTranslation("cant-connect-to-battle"),
			                                 LocalizationManager.GetTermTranslation("ok").ToUpper(),
			                                 delegate {

											  	// Undoes the StartNetworkGame transition in reverse:
											  	// leave matchmaking, stop the client, close the
											  	// search, restore the hangar UI and hide the loading
											  	// screen.
											  	BattlesClient.Instance.Leave();
												base.StopClient();
												UIGameSearchWindow.Instance.Cancel(true);

												Corousync.Waterfall(
													delegate( Action callback ) {
														UIGlobalScreenFade.FadeTo( 1.0f, 1.0f, callback );
													},
													delegate( Action callback ) { 
											          	if ( hangarui == null )
											          	{
											          	  hangarui = GameObject.FindWithTag( "hangarui" );
											          	}
											          	
														hangarui.SetActive( true );
											
														UIGlobalLoadingScreen.SetLoadingState( LocalizationManager.GetTermTranslation("connecting-process") );
														UIGlobalLoadingScreen.HideScreen( 0.1f, callback );
													},
													delegate( Action callback ) {
														UIGlobalScreenFade.FadeTo( 0.0f, 1.0f, callback );
													}
												);
                                               }
                                             );
        }
        else
		{
			if ( HUDMarkersController.Instance != null  )
            {
            	 GameObject.Destroy( HUDMarkersController.Instance.gameCamera.transform.root.gameObject );
			}
			HandheldCameraController.Instance.gameObject.SetActive( true );

			// A disconnect during a battle that has not finished counts as a lost connection and
			// asks the player before leaving.
			if ( !LevelManager.battleIsComplete )
			{
				UIGlobalLoadingScreen.HideScreen();

				UIGlobalDialogWindow.GlobalNotify( LocalizationManager.GetTermTranslation("connection-error").ToUpper(), 
                                                 LocalizationManager.GetTermTranslation("connection-is-lost"),
                                                 LocalizationManager.GetTermTranslation("to-hangar").ToUpper(),
                                                 delegate {
                                                 	UIGlobalLoadingScreen.HideScreen( 0.1f, null );
                                                 	LeaveGame();
                                                 }
                                               );
			}
			else
			{
				// The host ends the round by quitting; the player goes back to the hangar.
				LeaveGame();
			}
		}

        // Raised after every disconnect, whichever branch ran.
        if (DisconnectClientEvent != null)
        {
            DisconnectClientEvent();
        }
    }

    /// <summary>
    /// A dedicated server returns at once. Clients and a self-hosted training host record the
    /// loaded map and start the player handshake.
    /// </summary>
    public override void OnClientSceneChanged(NetworkConnection conn)
    {
        battleServerConnectionRequest = false;

        if ( NetworkServer.active && !selfServer )
        {
            return;
        }

        // Taken from the active scene so currentMap also matches when the scene was loaded without
        // StartNetworkGame, as in training.
        ApplicationManager.currentMap = SceneManager.GetActiveScene().name;

        UIGlobalLoadingScreen.SetLoadingState(LocalizationManager.GetTermTranslation("starting"));
        m_PlayerAddProcess = StartCoroutine(AddPlayerProcess(conn));
    }

    /// <summary>
    /// Sends this player's id, name and, when logged in, tokens to the server, then idles for two
    /// seconds unless OnClientPlayersData stops it first.
    /// </summary>
    public IEnumerator AddPlayerProcess( NetworkConnection conn )
	{
    	PlayersData playersData = new PlayersData();
    	playersData.userId = UserManager.Instance.userInfo.userId;
    	playersData.userName = UserManager.Instance.userInfo.name;
    	// The host checks the id against the player's token; the first run's tutorial has none and needs none.
    	if ( BackendManager.auth != null )
    	{
    		playersData.accessToken = BackendManager.auth.accessToken;
    		playersData.verifyToken = BackendManager.auth.verifyToken;
    	}

		conn.Send(GameServerMsgType.PlayersSyncData, playersData);

        yield return new WaitForSeconds(2f);
	}

	/////////////////////////////////////////////
    // Spawn SpaceShipFighters
    ///////////////////////////////////////////	
	public void RegisterShipsSpawnHandlers()
	{
		// Covers asset ids 0 to 10, the range used by player slots and by bots 6 to 10. A ship
		// with any other asset id has no spawn handler on clients.
		ClientScene.RegisterSpawnHandler( NetworkHash128.Parse("player-ship 0"), SpawnShip, UnspawnShip);
		ClientScene.RegisterSpawnHandler( NetworkHash128.Parse("player-ship 1"), SpawnShip, UnspawnShip);
		ClientScene.RegisterSpawnHandler( NetworkHash128.Parse("player-ship 2"), SpawnShip, UnspawnShip);
		ClientScene.RegisterSpawnHandler( NetworkHash128.Parse("player-ship 3"), SpawnShip, UnspawnShip);
		ClientScene.RegisterSpawnHandler( NetworkHash128.Parse("player-ship 4"), SpawnShip, UnspawnShip);
		ClientScene.RegisterSpawnHandler( NetworkHash128.Parse("player-ship 5"), SpawnShip, UnspawnShip);
		ClientScene.RegisterSpawnHandler( NetworkHash128.Parse("player-ship 6"), SpawnShip, UnspawnShip);
		ClientScene.RegisterSpawnHandler( NetworkHash128.Parse("player-ship 7"), SpawnShip, UnspawnShip);
		ClientScene.RegisterSpawnHandler( NetworkHash128.Parse("player-ship 8"), SpawnShip, UnspawnShip);
		ClientScene.RegisterSpawnHandler( NetworkHash128.Parse("player-ship 9"), SpawnShip, UnspawnShip);
		ClientScene.RegisterSpawnHandler( NetworkHash128.Parse("player-ship 10"), SpawnShip, UnspawnShip);
	}

	/// <summary>
	/// Client-side spawn handler: it builds the ship from the ClientInfo already received for this
	/// asset id and places it at the position the server sends.
	/// </summary>
	public GameObject SpawnShip( Vector3 position, NetworkHash128 assetId )
	{
 		ClientInfo clientInfo = LevelManager.Instance.GetClientInfo( assetId );
        
        HttpShipset shipConfig = new HttpShipset(clientInfo.shipConfig);
        SpaceShipFighter player = ResourceBuildManager.Instance.BuildFullConstructionSpaceShipFighter( shipConfig, ResourceBuildManager.BuildType.network );
		// Only the rotation comes from the slot's spawn point; the position is the one the server
		// spawned the ship at.
		Quaternion spawnRotation = LevelManager.Instance.spawnPoints[ clientInfo.connectionId - 1 ].rotation;

		player.GetComponent<SpaceShipFighter>().objectGroup = clientInfo.group;
		player.gameObject.AddComponent<SpaceShipNetworkBehaviour>().owner = player;

		player.gameObject.AddComponent<NetworkTransformSync>().Init( position, spawnRotation );
		player.SetupTransform( position, spawnRotation );

        return player.gameObject;
	}

	/// <summary>
	/// Removes the client's local copy when the server unspawns the ship.
	/// </summary>
	public void UnspawnShip( GameObject ship )
	{
		GameObject.Destroy( ship );
	}
}
