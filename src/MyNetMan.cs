/*
 * Runs one node of a lobby-and-game-server setup on top of Unity's NetworkManager. Start copies
 * the configured address and port, then starts as client, server or host according to mode. Game
 * servers switch to a port picked by netManID and open a second client, messengerClient, to the
 * lobby port. Lobby events travel as MyMsg pairs under LobbyMsgId: the static Send helpers build
 * them, and OnMyMsg, registered whenever a server starts, turns them into timer, UI and
 * slot-display changes. A client that loses its server connection stops and starts again.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

public class MyNetMan : NetworkManager
{
    // Create a client and connect to the server port

    public void StartClient()
    {

        // Delegates to the base manager, which connects to the networkAddress and networkPort that
        // Start sets before calling this.
        base.StartClient();
    }

 
    // Create a server and listen on a port
    public void StartServer()
    {
        // Only game servers change the port: NorthSouthServer listens on 7778, EastWestServer on
        // 7779, and any other netManID keeps the port Start copied from localPortNum.
        if (gameServer)
        {
            if (netManID == gameServerNames.NorthSouthServer)
            {
                base.networkPort = 7778;
            }

            if (netManID == gameServerNames.EastWestServer)
            {
                base.networkPort = 7779;
            }
        }
        base.StartServer();

        // Every server, lobby or game, routes MyMsg events arriving on LobbyMsgId to OnMyMsg.
        NetworkServer.RegisterHandler(LobbyMsgId, OnMyMsg);

        if (gameServer)
        {
            // initialize the lobby network client
            messengerClient = new NetworkClient();
            // The second argument is this client's connection limit; it reuses the manager's
            // connection config and connects to port 7777 on localIP, the default localPortNum.
            messengerClient.Configure(base.connectionConfig, 4);
            messengerClient.Connect(localIP, 7777);
        }
    }

    // Create a local client and connect to the local server
    public override NetworkClient StartHost()
    {
        // Uses this class's StartServer so host mode gets the same port choice and handler, then
        // connects a local client through the base manager.
        StartServer();
        return base.StartClient();
    }

   public override void OnClientDisconnect(NetworkConnection conn)
    {
        base.OnClientDisconnect(conn);
        Debug.Log("server dc");
        // Every disconnect leads to Reconnect, so the client retries each time its connection
        // drops.
        Reconnect();
        
   }

    public override void OnClientConnect(NetworkConnection conn)
    {
        base.OnClientConnect(conn);
        Debug.Log("server connect");
        
    }

    public override void OnClientError(NetworkConnection conn, int errorCode)
    {
        base.OnClientError(conn, errorCode);
        Debug.Log("error code " + errorCode);
    }

    void Reconnect()
    {
        StopClient();
        StartClient();
        Debug.Log("Reconnecting...");
    }

    void Start()
    {
        // Address and port must be set before the start call below, since the start methods read
        // them.
        this.networkPort = localPortNum;
        this.networkAddress = localIP;

        // Determine if we are a server, client, or host
        switch (this.mode)
        {
            case modes.client:
                StartClient();
                break;

            case modes.server:
                StartServer();
                break;

            case modes.host:
                StartHost();
                break;

            default:
                break;
        }

        singleton = this;
    }

    void OnLevelWasLoaded(int level)
    {
    }

    // Used for switching scenes upon destruction
    public void DestroySelf()
    {
        Application.LoadLevel("Menu");
    }

    void Update()
    {
    }

    private void OnMyMsg(NetworkMessage netMsg)
    {
        // Fields are read in the order MyMsg.Deserialize defines, and values not matched below are
        // only logged.
        var lobbymsg = netMsg.ReadMessage<MyMsg>();
        Debug.Log("LobbyMsg " + lobbymsg.type + " " + lobbymsg.value);

        switch (lobbymsg.value)
        {
            case "start_button":
                Debug.Log("start button event logged");
                Timer.singleton.StartTimer();
                GameControllerNet.singleton.hide_start();
                if (mode == modes.server && gameServer == false)
                    Debug.LogWarning("WARNING");
                break;
            case "again_button":
                GameControllerNet.singleton.hide_end();
                GameControllerNet.singleton.show_start();
                break;
            case "free_north_south":
                // Frees the north-south pair by blanking both display texts; the east-west case
                // does the same for its pair.
                SlotDisplay.singleton.NetworknorthDisplayText = string.Empty;
                SlotDisplay.singleton.NetworksouthDisplayText = string.Empty;
                break;
            case "free_east_west":
                SlotDisplay.singleton.NetworkeastDisplayText = string.Empty;
                SlotDisplay.singleton.NetworkwestDisplayText = string.Empty;
                break;
        }

    }


    // Create a message and send it to the server
    public static void SendStartButton(NetworkClient client)
    {
       // The receiver switches on value, so this string must match the case in OnMyMsg.
       MyMsg msg = new MyMsg();
        msg.type = "event";
        msg.value = "start_button";
        client.Send(LobbyMsgId, msg);
    }

    public static void SendAgainButton(NetworkClient client)
    {
        // Instead of sending a message, hands off to SceneLoader to connect to the queue server.
        SceneLoader.singleton.ConnectQueueServer();
    }

    public static void SendFreeNorthSouth(NetworkClient client)
    {
        MyMsg msg = new MyMsg();
        msg.type = "event";
        msg.value = "free_north_south";
        client.Send(LobbyMsgId, msg);
    }

    public static void SendFreeEastWest(NetworkClient client)
    {
        Debug.Log("send freeeast west ");
        MyMsg msg = new MyMsg();
        msg.type = "event";
        msg.value = "free_east_west";
        client.Send(LobbyMsgId, msg);
    }

    public class MyMsg : MessageBase
    {
        public string type;
        public string value;

        /// <summary>
        /// Writes type and then value; Deserialize reads them in the same order, so the two methods
        /// must change together.
        /// </summary>
        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(type);
            writer.Write(value);
        }
        public override void Deserialize(NetworkReader reader)
        {
            type = reader.ReadString();
            value = reader.ReadString();
        }
    }

    /// <summary>
    /// Shared id for MyMsg traffic; the senders and the handler registered in StartServer must use
    /// the same value.
    /// </summary>
    public const short LobbyMsgId = 150;

    public bool gameServer;
    
    public enum gameServerNames { notGameServer, NorthSouthServer, EastWestServer };
    public gameServerNames netManID;

    public enum modes {client, server, host}
    public modes mode;

    /// <summary>
    /// Default listen port, and also the lobby port that messengerClient connects to.
    /// </summary>
    public int localPortNum = 7777;
    public string localIP = "192.168.1.143";

    public List<NetworkConnection> connList = new List<NetworkConnection>();

    public GameObject queuePlayerPrefab;
    public GameObject gamePlayerPrefab;

    public static MyNetMan singleton;

    // Create the network client
    public static NetworkClient thisClient;

    // Separate client connection to the lobby server
    public static NetworkClient messengerClient;

    private static Dictionary<string, int> cl;

    string laptop_ip = "192.168.1.44";
    string phone_ip = "192.168.1.19";
    string shield1_ip = "192.168.1.202";
    string phone_ip2 = "192.168.1.225";
}
