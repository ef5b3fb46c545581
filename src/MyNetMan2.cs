/*
 * Starts as either a server or a client, chosen by mode, and handles connection, readiness, player
 * add/remove and scene messages itself. Server-side scene changes load asynchronously, and each
 * client is told of them through a Scene message. Update polls the pending load through
 * UpdateScene, and FinishLoadScene then resumes any client connection that was deferred while the
 * scene was loading, respawns scene objects and readies the client. Static fields hold the pending
 * load, the start-position cache and round-robin index, the deferred connection, the last address
 * used and the singleton, so they are shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.NetworkSystem;


public class MyNetMan2 : MonoBehaviour {

    /// <summary>
    /// Holds the scene the network is in. ClientChangeScene compares against it to skip reloads,
    /// and servers send it to each client that connects.
    /// </summary>
    public static string networkSceneName = "";

    /// <summary>
    /// Cache of spawn transforms. GetStartPosition fills it lazily, and ServerChangeScene clears it
    /// because the transforms belong to the old scene.
    /// </summary>
    static List<Transform> s_StartPositions = new List<Transform>();

    /// <summary>
    /// These message objects are reused, and each ReadMessage call overwrites their fields.
    /// </summary>
    static AddPlayerMessage s_AddPlayerMessage = new AddPlayerMessage();
    static RemovePlayerMessage s_RemovePlayerMessage = new RemovePlayerMessage();

    private enum modes {
        server,
        client
    };

    [SerializeField]
    private    LogFilter.FilterLevel m_LogLevel;
    private bool sendPeerInfo;
    private bool isNetworkActive;
    private bool serverBindToIP;
    private bool runInBackground;
    private bool scriptCRCCheck;
    private bool customConfig;
    private bool useSimulator;
    public bool dontDestroyOnLoad;
    public int maxConnections;
    public int networkPort;
    public string networkAddress;
    private string serverBindAddress;
    private ConnectionConfig connectionConfig;
    public string onlineScene;
    public string offlineScene;
    public GameObject playerPrefab;
    public List<GameObject> spawnPrefabs;
    /// <summary>
    /// Applied to every new connection, on both the server and the client side.
    /// </summary>
    public float maxDelay;
    /// <summary>
    /// Null whenever no client is running; IsClientConnected and FinishLoadScene rely on that.
    /// </summary>
    private NetworkClient client;
    /// <summary>
    /// When customConfig is set, this QoS list replaces the channels of connectionConfig.
    /// </summary>
    private List<QosType> channels;
    [SerializeField]
    private modes mode;

    /// <summary>
    /// Set in Awake; UpdateScene does nothing while it is null.
    /// </summary>
    private static MyNetMan2 singleton;

    /// <summary>
    /// Static, so it outlives this instance; Awake uses it to fill in an empty networkAddress on a
    /// later instance.
    /// </summary>
    static string address;

    [SerializeField]
    private PlayerSpawnMethod m_PlayerSpawnMethod;

    /// Starts a network server.
    /// <returns>Always returns true.</returns>
    public bool StartServer()
    {
         // The overload's result is dropped, so a failed Listen still returns true here.
         StartServer(null, null, 2);
        return true;
    }

    public NetworkClient StartClient()
    {
        return StartClient(null, null);
    }   
    
    /// <summary>
    /// Pending async scene load; UpdateScene polls it and sets it back to null once it is done.
    /// </summary>
    static AsyncOperation s_LoadingSceneAsync;

    /// Start a network server with full params.
    /// <param name="info">MatchInfo to determine if server is matchmade on a particular network.</param>
    /// <param name="config"><see cref="UnityEngine.Networking.ConnectionConfig"/></param>
    /// <param name="maxConnections">The Max amount of connections to allow for this server.</param>
    /// <returns>Returns true if the server was able to start.</returns>
    /// 
    /// <seealso cref="UnityEngine.Networking.ConnectionConfig"/>

    bool StartServer(MatchInfo info, ConnectionConfig config, int maxConnections)
    {
        if (runInBackground)
        {
            Application.runInBackground = true;
        }

        // Copied each time a server starts, so the library uses the current setting.
        NetworkCRC.scriptCRCCheck = this.scriptCRCCheck;

        // The custom config applies only when no config is passed. Its channels are cleared and
        // rebuilt from channels, so it matches the list exactly, and the maxConnections field is
        // used rather than the parameter.
        if (this.customConfig && this.connectionConfig != null && config == null)
        {
            connectionConfig.Channels.Clear();
            foreach (var ch in channels)
            {
                this.connectionConfig.AddChannel(ch);
            }
            NetworkServer.Configure(connectionConfig, this.maxConnections);
        }

        // Handlers are registered before Listen, so the first connect message already has a
        // handler.
        RegisterServerMessages();
        NetworkServer.sendPeerInfo = sendPeerInfo;

        if (config != null)
        {
            NetworkServer.Configure(config, maxConnections);
        }

        // Binds to one address only when the flag is set and serverBindAddress is non-empty;
        // otherwise it listens on the port alone.
        if (this.serverBindToIP && !string.IsNullOrEmpty(this.serverBindAddress))
        {
            if (!NetworkServer.Listen(this.serverBindAddress, this.networkPort))
            {
                return false;
            }
        }
        else
        {
            if (!NetworkServer.Listen(this.networkPort))
            {
                return false;
            }
        }

        // Set only after Listen succeeds, so an early false return leaves the previous value.
        isNetworkActive = true;

        // Example: onlineScene "Game", with "Menu" loaded and offlineScene "Menu", starts a scene
        // change; an empty onlineScene, or one that is already loaded or equals offlineScene, does
        // not.
        if (onlineScene != string.Empty && onlineScene != Application.loadedLevelName && onlineScene != offlineScene)
        {
            ServerChangeScene(onlineScene);
        }

        // Spawns the network objects of the current scene. After an async scene change,
        // FinishLoadScene spawns again for the new scene.
        NetworkServer.SpawnObjects();
        Debug.Log("after network server spawn objects");
        return true;
    }

    /// <summary>
    /// Starts a network client.
    /// </summary>
    /// <param name="info">Created by serverside matchmaker.</param>
    /// <param name="config"><see cref="UnityEngine.Networking.ConnectionConfig"/></param>
    /// <returns>Returns the NetworkClient object started.</returns>

    public NetworkClient StartClient(MatchInfo info, ConnectionConfig config)
    {
        if (runInBackground)
        {
            Application.runInBackground = true;
        }

        isNetworkActive = true;

        // Each call creates a new client and replaces the field.
        client = new NetworkClient();

        if (config != null)
        {
            // A config passed by the caller wins and allows one connection; otherwise customConfig
            // rebuilds the channels the same way StartServer does.
            client.Configure(config, 1);
        }
        else if (customConfig && connectionConfig != null)
        {
            connectionConfig.Channels.Clear();
            foreach (var ch in channels)
            {
                this.connectionConfig.AddChannel(ch);
            }
            client.Configure(connectionConfig, this.maxConnections);
        }

        // Handlers and prefabs are registered before Connect, so the connect message and any
        // spawns are handled.
        RegisterClientMessages(client);

        client.Connect(networkAddress, networkPort);
        address = networkAddress;
        return client;
    }

    /// <summary>
    /// this stops the server thread and closes all the connections. the server instance is destroyed.
    /// </summary>
    public void StopServer()
    {
        // Returns early when no server is running, so calling this twice is harmless.
        if (!NetworkServer.active)
        {
            return;
        }

        if (LogFilter.logDebug) { Debug.Log("NetMan StopServer"); }

        isNetworkActive = false;

        NetworkServer.Shutdown();

        if (offlineScene != string.Empty)
        {
            ServerChangeScene(offlineScene);
        }
    }

    /// <summary>
    /// disconnect from the remote connection, also shut down client instance.
    /// </summary>
    public void StopClient()
    {
        if (LogFilter.logDebug) { Debug.Log("NetMan StopClient"); }

        isNetworkActive = false;

        // Clearing client afterwards makes IsClientConnected false.
        if (client != null)
        {
            client.Disconnect();
            client.Shutdown();
            client = null;
        }
        // Runs even when no client existed, removing any client-side spawned objects.
        ClientScene.DestroyAllClientObjects();

        if (offlineScene != string.Empty)
        {
            // forceReload is false, so nothing loads if the network scene is already offlineScene.
            ClientChangeScene(offlineScene, false);
        }
    }

    /// <summary>
    /// This changes the scene on the network server and client. offlineScene changes will happen locally without this command.
    /// </summary>
    /// <param name="newSceneName">Name of the new scene.</param>

    public virtual void ServerChangeScene(string newSceneName)
    {
        Debug.Log("changing to scene " + newSceneName);
        if (string.IsNullOrEmpty(newSceneName))
        {
            if (LogFilter.logError) { Debug.LogError("ServerChangeScene empty scene name"); }
            return;
        }

        if (LogFilter.logDebug) { Debug.Log("ServerChangeScene " + newSceneName); }
        // Clients are marked not ready, so the server stops sending them state until they report
        // ready after loading.
        NetworkServer.SetAllClientsNotReady();
        networkSceneName = newSceneName;
        // The load is only started here; UpdateScene notices when it finishes.
        s_LoadingSceneAsync = Application.LoadLevelAsync(newSceneName);

        StringMessage msg = new StringMessage(networkSceneName);
        // Each client receives this through OnClientSceneInternal.
        NetworkServer.SendToAll(MsgType.Scene, msg);

        s_StartPositionIndex = 0;
        s_StartPositions.Clear();
    }

    internal void ClientChangeScene(string newSceneName, bool forceReload)
    {
        if (string.IsNullOrEmpty(newSceneName))
        {
            if (LogFilter.logError) { Debug.LogError("ClientChangeScene empty scene name"); }
            return;
        }

        if (LogFilter.logDebug) { Debug.Log("ClientChangeScene newSceneName:" + newSceneName + " networkSceneName:" + networkSceneName); }

        // Skips reloading the current network scene unless forced; scene messages from the server
        // always force a reload.
        if (newSceneName == networkSceneName && !forceReload)
        {
            return;
        }

        s_LoadingSceneAsync = Application.LoadLevelAsync(newSceneName);
        networkSceneName = newSceneName;
    }

    internal void RegisterServerMessages()
    {
        NetworkServer.RegisterHandler(MsgType.Connect, OnServerConnectInternal);
        NetworkServer.RegisterHandler(MsgType.Disconnect, OnServerDisconnectInternal);
        NetworkServer.RegisterHandler(MsgType.Ready, OnServerReadyMessageInternal);
        NetworkServer.RegisterHandler(MsgType.AddPlayer, OnServerAddPlayerMessageInternal);
        NetworkServer.RegisterHandler(MsgType.RemovePlayer, OnServerRemovePlayerMessageInternal);
    }

    internal void RegisterClientMessages(NetworkClient client)
    {
        client.RegisterHandler(MsgType.Connect, OnClientConnectInternal);
        client.RegisterHandler(MsgType.Disconnect, OnClientDisconnectInternal);
        client.RegisterHandler(MsgType.Scene, OnClientSceneInternal);

        // Prefabs must be registered so that ClientScene can spawn them; null entries are skipped,
        // but spawnPrefabs itself must not be null.
        if (playerPrefab != null)
        {
            ClientScene.RegisterPrefab(playerPrefab);
        }
        foreach (var prefab in spawnPrefabs)
        {
            if (prefab != null)
            {
                ClientScene.RegisterPrefab(prefab);
            }
        }
    }

    internal void OnServerConnectInternal(NetworkMessage netMsg)
    {
        if (LogFilter.logDebug) { Debug.Log("NetMan:OnServerConnectInternal"); }

        // A late joiner is told the current network scene; nothing is sent while that scene is
        // empty or is offlineScene.
        netMsg.conn.SetMaxDelay(maxDelay);

        if(networkSceneName != string.Empty && networkSceneName != offlineScene)
        {
            var msg = new StringMessage(networkSceneName);
            netMsg.conn.Send(MsgType.Scene, msg);
        }
    }

    internal void OnServerDisconnectInternal(NetworkMessage netMsg)
    {
        if (LogFilter.logDebug) { Debug.Log("NetMan:OnServerDisconnectInternal"); }

        OnServerDisconnect(netMsg.conn);
    }

    public virtual void OnServerDisconnect(NetworkConnection conn)
    {
        // Removes every player object owned by the dropped connection.
        NetworkServer.DestroyPlayersForConnection(conn);
    }

    internal void OnServerReadyMessageInternal(NetworkMessage netMsg)
    {
        if (LogFilter.logDebug) { Debug.Log("NetMan:OnServerReadyMessageInternal"); }

        OnServerReady(netMsg.conn);
    }

    public virtual void OnServerReady(NetworkConnection conn)
    {
        // A connection may become ready with no player; this is only logged.
        if (conn.playerControllers.Count == 0)
        {
            // this is now allowed
            if (LogFilter.logDebug) { Debug.Log("Ready with no player object"); }
        }
        NetworkServer.SetClientReady(conn);
    }

    internal void OnServerAddPlayerMessageInternal(NetworkMessage netMsg)
    {
        if (LogFilter.logDebug) { Debug.Log("NetMan:OnServerAddPlayerMessageInternal"); }

        // Fills the shared s_AddPlayerMessage before its id is read.
        netMsg.ReadMessage(s_AddPlayerMessage);
        OnServerAddPlayer(netMsg.conn, s_AddPlayerMessage.playerControllerId);
    }

    public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
    {
        OnServerAddPlayerInternal(conn, playerControllerId);
    }

    void OnServerAddPlayerInternal(NetworkConnection conn, short playerControllerId)
    {
        // Refuses, with a logged error, when the prefab is missing or has no NetworkIdentity.
        if (playerPrefab == null)
        {
            if (LogFilter.logError) { Debug.LogError("The PlayerPrefab is empty on the NetMan. Please setup a PlayerPrefab object."); }
            return;
        }

        if (playerPrefab.GetComponent<NetworkIdentity>() == null)
        {
            if (LogFilter.logError) { Debug.LogError("The PlayerPrefab does not have a NetworkIdentity. Please add a NetworkIdentity to the player prefab."); }
            return;
        }

        // Duplicate guard: for example, with id 0 already holding a valid controller whose object
        // still exists, the request is refused.
        if (playerControllerId < conn.playerControllers.Count && conn.playerControllers[playerControllerId].IsValid && conn.playerControllers[playerControllerId].gameObject != null)
        {
            if (LogFilter.logError) { Debug.LogError("There is already a player at that playerControllerId for this connections."); }
            return;
        }

        // With no start position, the player spawns at the origin with no rotation.
        Transform startPos = GetStartPosition();
        GameObject player;
        if (startPos != null)
        {
            player = (GameObject)Instantiate(playerPrefab, startPos.position, startPos.rotation);
        }
        else
        {
            player = (GameObject)Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
        }

        NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
    }

    public Transform GetStartPosition()
    {
        // first remove any dead transforms
        if (s_StartPositions.Count > 0)
        {
            // Iterates backwards so that RemoveAt does not skip the element after each one it
            // removes.
            for (int i = s_StartPositions.Count - 1; i >= 0; i--)
            {
                if (s_StartPositions[i] == null)
                    s_StartPositions.RemoveAt(i);
            }
        }
        // Rescans the scene for NetworkStartPosition objects only when the cache is empty.
        if (s_StartPositions.Count == 0)
            foreach (var startPosition in FindObjectsOfType<NetworkStartPosition>()) s_StartPositions.Add(startPosition.transform);

        if (m_PlayerSpawnMethod == PlayerSpawnMethod.Random && s_StartPositions.Count > 0)
        {
            // try to spawn at a random start location
            int index = UnityEngine.Random.Range(0, s_StartPositions.Count);
            return s_StartPositions[index];
        }

        if (m_PlayerSpawnMethod == PlayerSpawnMethod.RoundRobin && s_StartPositions.Count > 0)
        {
            // Wraps around: with 3 positions the index goes 0, 1, 2 and then back to 0.
            if (s_StartPositionIndex >= s_StartPositions.Count)
            {
                s_StartPositionIndex = 0;
            }

            var startPos = s_StartPositions[s_StartPositionIndex];
            s_StartPositionIndex += 1;
            return startPos;
        }

        return null;
    }

    internal void OnServerRemovePlayerMessageInternal(NetworkMessage netMsg)
    {
        if (LogFilter.logDebug) { Debug.Log("NetMan:OnServerRemovePlayerMessageInternal"); }

        netMsg.ReadMessage(s_RemovePlayerMessage);

        // Looks up the controller, lets OnServerRemovePlayer destroy its object, then blanks its
        // slot.
        PlayerController player = GetPlayerController(s_RemovePlayerMessage.playerControllerId, netMsg.conn);
        OnServerRemovePlayer(netMsg.conn, player);
        RemovePlayerController(s_RemovePlayerMessage.playerControllerId, netMsg.conn);
    }

    PlayerController GetPlayerController(short playerControllerId, NetworkConnection conn)
    {
        foreach (var controller in conn.playerControllers)
        {
            if (controller.IsValid && controller.playerControllerId == playerControllerId)
                return controller;
        }
        return null;
    }

    void RemovePlayerController(short playerControllerId, NetworkConnection conn)
    {
        for (int i = conn.playerControllers.Count - 1; i >= 0; i--)
        {
            // Matches only a slot whose list index equals the id and whose controller carries that
            // id.
            if (playerControllerId == i && playerControllerId == conn.playerControllers[i].playerControllerId)
            {
                // The slot is replaced with a blank controller instead of being removed, so the
                // other controllers keep their indices.
                conn.playerControllers[i] = new PlayerController();
                return;
            }
        }
        if (LogFilter.logError) { Debug.LogError("RemovePlayer player at playerControllerId " + playerControllerId + " not found"); }
    }

    public virtual void OnServerRemovePlayer(NetworkConnection conn, PlayerController player)
    {
        if (player.gameObject != null)
        {
            NetworkServer.Destroy(player.gameObject);
        }
    }

    internal void OnClientConnectInternal(NetworkMessage netMsg)
    {
        if (LogFilter.logDebug) { Debug.Log("NetMan:OnClientConnectInternal"); }

        netMsg.conn.SetMaxDelay(maxDelay);
        // With no online scene, the client becomes ready at once; otherwise the connection waits
        // in s_ClientReadyConnection until FinishLoadScene.
        if (string.IsNullOrEmpty(onlineScene) || onlineScene == offlineScene)
        {
            OnClientConnect(netMsg.conn);
        }
        else
        {
            s_ClientReadyConnection = netMsg.conn;
        }
    }

    public virtual void OnClientConnect(NetworkConnection conn)
    {
        // When an online scene is configured, readiness comes from OnClientSceneChanged instead,
        // so this returns early.
        if (!string.IsNullOrEmpty(onlineScene) && onlineScene != offlineScene)
        {
            return;
        }

        // Readies the connection, then requests player controller id 0.
        ClientScene.Ready(conn);
        ClientScene.AddPlayer(0);
    }

    internal void OnClientDisconnectInternal(NetworkMessage netMsg)
    {
        if (LogFilter.logDebug) { Debug.Log("NetMan:OnClientDisconnectInternal"); }

        // Moves to the offline scene before StopClient runs through OnClientDisconnect.
        if (offlineScene != string.Empty)
        {
            ClientChangeScene(offlineScene, false);
        }
        OnClientDisconnect(netMsg.conn);
    }

    public virtual void OnClientDisconnect(NetworkConnection conn)
    {
        StopClient();
    }

    internal void OnClientSceneInternal(NetworkMessage netMsg)
    {
        if (LogFilter.logDebug) { Debug.Log("NetMan:OnClientSceneInternal"); }

        // The scene name is read from the message before the checks below.
        string newSceneName = netMsg.reader.ReadString();

        // Ignored when not connected, or on a host whose server side already started this load in
        // ServerChangeScene.
        if (!IsClientConnected() || NetworkServer.active)
        {
            return;
        }
        ClientChangeScene(newSceneName, true);
    }

    public bool IsClientConnected()
    {
        return client != null && client.isConnected;
    }

    /// <summary>
    /// Index of the next RoundRobin spawn; it is reset on each server scene change.
    /// </summary>
    static int s_StartPositionIndex;
    /// <summary>
    /// Connection whose connect handling waits for the scene load to finish.
    /// </summary>
    static NetworkConnection s_ClientReadyConnection;

    public virtual void OnClientSceneChanged(NetworkConnection conn)
    {
        // always become ready.
        ClientScene.Ready(conn);

        // Adds a player when there are no local players, or when all of their game objects are
        // gone.
        bool addPlayer = (ClientScene.localPlayers.Count == 0);
        bool foundPlayer = false;
        foreach (var playerController in ClientScene.localPlayers)
        {
            if (playerController.gameObject != null)
            {
                foundPlayer = true;
                break;
            }
        }
        if (!foundPlayer)
        {
            // there are players, but their game objects have all been deleted
            addPlayer = true;
        }
        if (!addPlayer)
        {
            return;
        }
        ClientScene.AddPlayer(0);
    }

    internal static void UpdateScene()
    {
        // Static, so it works only after Awake has set the singleton.
        if (singleton == null)
            return;

        if (s_LoadingSceneAsync != null && s_LoadingSceneAsync.isDone)
        {
            if (LogFilter.logDebug) { Debug.Log("ClientChangeScene done readyCon:" + s_ClientReadyConnection); }
            // FinishLoadScene runs before activation is allowed and the pending load is cleared.
            singleton.FinishLoadScene();
            s_LoadingSceneAsync.allowSceneActivation = true;
            s_LoadingSceneAsync = null;
        }
    }

    private void FinishLoadScene()
    {
        // called after scene is loaded, isClientConnected will be true.

        if ((client != null) && (s_ClientReadyConnection != null))
        {
            // Resumes the connect that OnClientConnectInternal deferred, then clears it so it runs
            // once.
            OnClientConnect(s_ClientReadyConnection);
            s_ClientReadyConnection = null;
        }

        // On a server, the new scene's network objects are spawned.
        if (NetworkServer.active)
        {
            NetworkServer.SpawnObjects();
        }

        if (IsClientConnected() && client != null)
        {
            // Handlers and prefabs are registered again for the new scene, and then the client is
            // readied.
            RegisterClientMessages(client);
            OnClientSceneChanged(client.connection);
        }
    }

    void Awake()
    {
        // The inspector log level takes effect as soon as this object wakes.
        LogFilter.currentLogLevel = (int)m_LogLevel;

        // In dontDestroyOnLoad mode the first instance survives scene loads and later ones destroy
        // themselves; otherwise the last instance to wake becomes the singleton.
        if (dontDestroyOnLoad == true)
        {
            if (singleton != null)
            {
                if (LogFilter.logWarn) { Debug.LogWarning("Multiple NetMans detected in the scene. Only one NetMan can exist at a time. The duplicate NetMan will not be used."); }
                Destroy(this.gameObject);
                return;
            }
            else
            {
                singleton = this;
                DontDestroyOnLoad(this.gameObject);
            }
        }
        else
        {
            singleton = this;
        }
        
        // A non-empty networkAddress is remembered statically; an empty one is filled from the
        // stored address.
        if(networkAddress != string.Empty)
        {
            address = networkAddress;
        }
        else if(address != string.Empty)
        {
            networkAddress = address;
        }
    }

    void Start()
    {
        // Only server and client modes exist, so exactly one of them starts.
        switch(this.mode)
        {
            case modes.server:
                StartServer();
                break;
            case modes.client:
                StartClient();
                break;
        }
        
    }

    void Update()
    {
        // Polls the pending scene load every frame.
        UpdateScene();
    }

    void OnLevelWasLoaded(int level)
    {
        // Spawns network objects after every level load, not only loads that this class starts.
        NetworkServer.SpawnObjects();
    }
}
