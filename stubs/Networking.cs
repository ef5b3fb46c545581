// Stand-in for Unity's UNET networking (UnityEngine.Networking, .Match, .NetworkSystem). Not UNET:
// one process and no sockets. Servers listen on port numbers; a client on this machine's address
// reaches the server listening on its port; messages are serialized and handed on in the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.Networking
{
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public class MsgType
    {
        public const short Connect = 1, Disconnect = 2, Error = 3, Ready = 4, AddPlayer = 5, RemovePlayer = 6, Scene = 7;
    }

    public enum QosType { Reliable, Unreliable, ReliableSequenced, UnreliableSequenced, AllCostDelivery, StateUpdate }
    public enum PlayerSpawnMethod { Random, RoundRobin }

    public class ConnectionConfig
    {
        public List<QosType> Channels = new List<QosType>();
        public byte AddChannel(QosType value) { Channels.Add(value); return (byte)(Channels.Count - 1); }
    }

    public static class LogFilter
    {
        public enum FilterLevel { Developer, Debug, Info, Warn, Error, Fatal }
        public static int currentLogLevel = (int)FilterLevel.Info;
        public static bool logDebug { get { return currentLogLevel <= (int)FilterLevel.Debug; } }
        public static bool logWarn { get { return currentLogLevel <= (int)FilterLevel.Warn; } }
        public static bool logError { get { return currentLogLevel <= (int)FilterLevel.Error; } }
    }

    public static class NetworkCRC
    {
        public static bool scriptCRCCheck;
    }

    public class NetworkWriter
    {
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer;
        public NetworkWriter() { writer = new BinaryWriter(stream); }
        public void Write(string value) { writer.Write(value ?? string.Empty); }
        public void Write(short value) { writer.Write(value); }
        public byte[] ToArray() { writer.Flush(); return stream.ToArray(); }
    }

    public class NetworkReader
    {
        BinaryReader reader;
        public NetworkReader(byte[] data) { reader = new BinaryReader(new MemoryStream(data)); }
        public string ReadString() { return reader.ReadString(); }
        public short ReadInt16() { return reader.ReadInt16(); }
    }

    public class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer) { }
        public virtual void Deserialize(NetworkReader reader) { }
    }

    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;
        public T ReadMessage<T>() where T : MessageBase, new() { var msg = new T(); msg.Deserialize(reader); return msg; }
        public void ReadMessage<T>(T msg) where T : MessageBase { msg.Deserialize(reader); }
    }

    /// <summary>Hands messages on in the frame after they were sent.</summary>
    public static class Transport
    {
        static List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();

        internal static void Post(Action delivery) { queue.Add(new KeyValuePair<int, Action>(PlayerLoop.frame, delivery)); }

        internal static void Deliver()
        {
            var due = queue.Where(d => d.Key < PlayerLoop.frame).ToList();
            queue.RemoveAll(due.Contains);
            foreach (var d in due) d.Value();
        }

        internal static void Reset()
        {
            NetworkServer.Shutdown();
            queue.Clear();
            ClientScene.localPlayers.Clear();
        }
    }

    public class NetworkConnection
    {
        public bool isReady;
        public List<PlayerController> playerControllers = new List<PlayerController>();
        internal NetworkConnection peer;
        internal NetworkClient client;
        internal Dictionary<short, NetworkMessageDelegate> handlers;
        internal bool open = true;

        /// <summary>
        /// Does nothing here, unlike UNET, where it sets how long outgoing messages may wait in a
        /// buffer before they are sent.
        /// </summary>
        public void SetMaxDelay(float seconds) { }

        public bool Send(short msgType, MessageBase msg)
        {
            if (!open || peer == null) return false;
            var writer = new NetworkWriter();
            msg.Serialize(writer);
            byte[] data = writer.ToArray();
            NetworkConnection to = peer;
            Transport.Post(() => { if (to.open) to.Receive(msgType, data); });
            return true;
        }

        internal void Receive(short msgType, byte[] data)
        {
            if (!handlers.TryGetValue(msgType, out NetworkMessageDelegate handler)) return;
            // The engine logs what a handler throws and goes on with the other messages.
            try { handler(new NetworkMessage { msgType = msgType, conn = this, reader = new NetworkReader(data) }); }
            catch (Exception e) { Debug.LogError(e); }
        }

        /// <summary>Closes this end; the other end hears Disconnect in the next frame.</summary>
        internal void Close()
        {
            if (!open) return;
            open = false;
            NetworkConnection other = peer;
            if (other != null) Transport.Post(() => other.Lost());
        }

        internal void Lost()
        {
            if (!open) return;
            open = false;
            if (client != null) client.isConnected = false;
            NetworkServer.connections.Remove(this);
            Receive(MsgType.Disconnect, new byte[0]);
        }
    }

    public class PlayerController
    {
        public short playerControllerId = -1;
        public GameObject gameObject;
        public PlayerController() { }
        public PlayerController(GameObject go, short playerControllerId) { gameObject = go; this.playerControllerId = playerControllerId; }
        public bool IsValid { get { return playerControllerId != -1; } }
    }

    public static class NetworkServer
    {
        public static List<NetworkConnection> connections = new List<NetworkConnection>();
        static HashSet<int> ports = new HashSet<int>();
        static Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        public static bool sendPeerInfo;

        public static bool active { get; private set; }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }
        /// <summary>
        /// Ignores both the config and the connection limit and returns true, so any number of
        /// clients may connect, unlike UNET, which applies both.
        /// </summary>
        public static bool Configure(ConnectionConfig config, int maxConnections) { return true; }
        public static bool Listen(int serverPort) { active = true; ports.Add(serverPort); return true; }
        /// <summary>
        /// The address is ignored and only the port counts, unlike UNET, which listens on the given
        /// address.
        /// </summary>
        public static bool Listen(string ipAddress, int serverPort) { return Listen(serverPort); }

        public static void Shutdown()
        {
            foreach (NetworkConnection c in connections.ToArray()) c.Close();
            connections.Clear();
            ports.Clear();
            handlers.Clear();
            active = false;
        }

        /// <summary>A client on this machine connects to the server listening on its port.</summary>
        internal static bool Accept(NetworkClient client, string address, int port)
        {
            if (!(address == "127.0.0.1" || address == "localhost") || !ports.Contains(port)) return false;
            var server = new NetworkConnection { handlers = handlers };
            client.connection.peer = server;
            server.peer = client.connection;
            client.isConnected = true;
            connections.Add(server);
            client.connection.Receive(MsgType.Connect, new byte[0]);
            server.Receive(MsgType.Connect, new byte[0]);
            return true;
        }

        public static void SendToAll(short msgType, MessageBase msg)
        {
            foreach (NetworkConnection c in connections.ToArray()) c.Send(msgType, msg);
        }

        public static void SetClientReady(NetworkConnection conn) { conn.isReady = true; }
        public static void SetAllClientsNotReady() { foreach (NetworkConnection c in connections) c.isReady = false; }

        /// <summary>Activates the scene's networked objects.</summary>
        public static bool SpawnObjects()
        {
            // No spawn message goes to clients and no network id is assigned, unlike UNET's
            // SpawnObjects: objects here are only switched on.
            foreach (GameObject g in PlayerLoop.scene.ToArray())
                if (g && g.GetComponent<NetworkIdentity>() != null) g.SetActive(true);
            return true;
        }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            while (conn.playerControllers.Count <= playerControllerId) conn.playerControllers.Add(new PlayerController());
            var controller = new PlayerController(player, playerControllerId);
            conn.playerControllers[playerControllerId] = controller;
            // Every player added here is marked local, whichever connection owns it, unlike UNET,
            // where only the owning client sees isLocalPlayer as true.
            player.GetComponent<NetworkIdentity>().isLocalPlayer = true;
            ClientScene.localPlayers.Add(controller);
            return true;
        }

        public static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            foreach (PlayerController p in conn.playerControllers) Object.Destroy(p.gameObject);
            conn.playerControllers.Clear();
        }

        public static void Destroy(GameObject obj) { Object.Destroy(obj); }
    }

    public class NetworkClient
    {
        internal Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        public NetworkConnection connection;
        public bool isConnected;
        public int serverPort;

        public bool Configure(ConnectionConfig config, int maxConnections) { return true; }
        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }

        /// <summary>Connects in the next frame; a client that reaches no server gets Disconnect.</summary>
        public void Connect(string serverIp, int serverPort)
        {
            this.serverPort = serverPort;
            connection = new NetworkConnection { handlers = handlers, client = this };
            NetworkConnection attempt = connection;
            Transport.Post(() => { if (attempt.open && !NetworkServer.Accept(this, serverIp, serverPort)) attempt.Lost(); });
        }

        public bool Send(short msgType, MessageBase msg) { return isConnected && connection.Send(msgType, msg); }

        public void Disconnect()
        {
            isConnected = false;
            connection?.Close();
        }

        /// <summary>
        /// Only drops the handlers and leaves the connection as it is, unlike UNET, whose Shutdown
        /// also disconnects the client.
        /// </summary>
        public void Shutdown() { handlers.Clear(); }
    }

    public static class ClientScene
    {
        public static List<PlayerController> localPlayers = new List<PlayerController>();
        static NetworkConnection readyConnection;
        // One process: the server's objects are the client's, so no prefab needs registering to spawn.
        public static void RegisterPrefab(GameObject prefab) { }

        public static bool Ready(NetworkConnection conn)
        {
            readyConnection = conn;
            return conn.Send(MsgType.Ready, new MessageBase());
        }

        public static bool AddPlayer(short playerControllerId)
        {
            return readyConnection.Send(MsgType.AddPlayer, new NetworkSystem.AddPlayerMessage { playerControllerId = playerControllerId });
        }

        public static void DestroyAllClientObjects()
        {
            foreach (PlayerController p in localPlayers) Object.Destroy(p.gameObject);
            localPlayers.Clear();
        }
    }

    /// <summary>
    /// No field marked with this attribute is ever sent, because both ends share the same objects
    /// in this one process, unlike UNET, which sends marked fields from the server to clients.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute { }

    public class NetworkIdentity : MonoBehaviour
    {
        public bool isLocalPlayer;
    }

    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        /// <summary>
        /// True on every networked object whenever any server is listening, unlike UNET, where it
        /// depends on whether this object was spawned on the server.
        /// </summary>
        public bool isServer { get { return NetworkServer.active; } }
        public bool isLocalPlayer { get { NetworkIdentity id = GetComponent<NetworkIdentity>(); return id != null && id.isLocalPlayer; } }
    }

    public class NetworkStartPosition : MonoBehaviour { }

    public class NetworkManager : MonoBehaviour
    {
        public int networkPort = 7777;
        public string networkAddress = "localhost";
        public ConnectionConfig connectionConfig = new ConnectionConfig();
        public NetworkClient client;

        /// <summary>
        /// Only starts listening and registers no server handlers, unlike UNET's NetworkManager,
        /// which also wires up its server callbacks.
        /// </summary>
        public bool StartServer() { return NetworkServer.Listen(networkPort); }

        public NetworkClient StartClient()
        {
            client = new NetworkClient();
            client.RegisterHandler(MsgType.Connect, m => OnClientConnect(m.conn));
            client.RegisterHandler(MsgType.Disconnect, m => OnClientDisconnect(m.conn));
            client.RegisterHandler(MsgType.Error, m => OnClientError(m.conn, m.reader.ReadInt16()));
            client.Connect(networkAddress, networkPort);
            return client;
        }

        public virtual NetworkClient StartHost()
        {
            StartServer();
            return StartClient();
        }

        public void StopClient()
        {
            if (client == null) return;
            client.Disconnect();
            client.Shutdown();
            client = null;
        }

        /// <summary>
        /// The base does nothing, unlike UNET's, which readies the connection and, when set to
        /// create players, adds one.
        /// </summary>
        public virtual void OnClientConnect(NetworkConnection conn) { }
        public virtual void OnClientDisconnect(NetworkConnection conn) { }
        public virtual void OnClientError(NetworkConnection conn, int errorCode) { }
    }
}

namespace UnityEngine.Networking.Match
{
    public class MatchInfo { }
}

namespace UnityEngine.Networking.NetworkSystem
{
    public class StringMessage : MessageBase
    {
        public string value;
        public StringMessage() { }
        public StringMessage(string v) { value = v; }
        public override void Serialize(NetworkWriter writer) { writer.Write(value); }
        public override void Deserialize(NetworkReader reader) { value = reader.ReadString(); }
    }

    public class AddPlayerMessage : MessageBase
    {
        public short playerControllerId;
        public override void Serialize(NetworkWriter writer) { writer.Write(playerControllerId); }
        public override void Deserialize(NetworkReader reader) { playerControllerId = reader.ReadInt16(); }
    }

    public class RemovePlayerMessage : MessageBase
    {
        public short playerControllerId;
        public override void Serialize(NetworkWriter writer) { writer.Write(playerControllerId); }
        public override void Deserialize(NetworkReader reader) { playerControllerId = reader.ReadInt16(); }
    }
}
