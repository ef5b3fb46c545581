/*
 * Exercises two network managers through the test scene's frame loop: MyNetMan, which plays lobby,
 * game server or queued client and reacts to lobby messages, and MyNetMan2, which is set up field
 * by field as the inspector would set it. Each helper builds a manager on the loopback address and
 * runs a few frames before the asserts, so that connections and messages can complete. Bare
 * NetworkClient objects stand in for phones or for servers' peers. The seat strings come from
 * SlotTests.Display, with every seat preset to "playing" so that a cleared seat shows up as an
 * empty string.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using Xunit;

/// <summary>The lobby and game network manager, and the hand-built network manager.</summary>
public class NetworkTests : Scene
{
    /// <summary>
    /// Each manager gets its own GameObject on the loopback address; 7777 is the lobby port every
    /// test here uses.
    /// </summary>
    static MyNetMan Manager(string name, MyNetMan.modes mode, int port = 7777)
    {
        var man = Add<MyNetMan>(name);
        man.mode = mode;
        man.localIP = "127.0.0.1";
        man.localPortNum = port;
        return man;
    }

    /// <summary>
    /// The two frames give the connection time to complete before the caller sends on it or checks
    /// isConnected.
    /// </summary>
    static NetworkClient Phone(int port)
    {
        var phone = new NetworkClient();
        phone.Connect("127.0.0.1", port);
        Frames(2);
        return phone;
    }

    /// <summary>
    /// The order is north, south, east, west, matching the expected arrays; after freeing north and
    /// south it reads {"", "", "playing", "playing"}.
    /// </summary>
    static string[] Seats(SlotDisplay d) { return new[] { d.northDisplayText, d.southDisplayText, d.eastDisplayText, d.westDisplayText }; }

    /// <summary>
    /// Every seat starts as "playing", so each free message can be seen by which entries it clears.
    /// </summary>
    static SlotDisplay Playing()
    {
        SlotDisplay display = SlotTests.Display();
        display.northDisplayText = display.southDisplayText = display.eastDisplayText = display.westDisplayText = "playing";
        return display;
    }

    [Theory]
    [InlineData(MyNetMan.modes.server)]
    [InlineData(MyNetMan.modes.host)]
    public void LobbyActsOnTheButtonsAndFreesSeats(MyNetMan.modes mode)
    {
        Add<Timer>("Timer");
        var panels = Add<GameControllerNet>("Panels");
        panels.startPanel = Make("Start");
        panels.endPanel = Make("End");
        SlotDisplay display = Playing();
        Manager("Lobby", mode);
        Frames(1);
        NetworkClient phone = Phone(7777);
        // An unknown button value comes first; the next asserts show it starts nothing: the timer
        // stays off and the start panel stays shown.
        phone.Send(MyNetMan.LobbyMsgId, new MyNetMan.MyMsg { type = "event", value = "no_such_button" });
        Frames(2);
        Assert.False(Timer.singleton.timerStarted);
        Assert.True(panels.startPanel.activeSelf);
        // The start button both starts the shared Timer and hides the start panel, checked after
        // two frames for delivery.
        MyNetMan.SendStartButton(phone);
        Frames(2);
        Assert.True(Timer.singleton.timerStarted);
        Assert.False(panels.startPanel.activeSelf);
        // again_button brings the start panel back with the end panel hidden.
        phone.Send(MyNetMan.LobbyMsgId, new MyNetMan.MyMsg { type = "event", value = "again_button" });
        Frames(2);
        Assert.True(panels.startPanel.activeSelf);
        Assert.False(panels.endPanel.activeSelf);
        // Free messages clear only their own pair: north and south first, then east and west,
        // leaving all four seats empty.
        MyNetMan.SendFreeNorthSouth(phone);
        Frames(2);
        Assert.Equal(new[] { "", "", "playing", "playing" }, Seats(display));
        MyNetMan.SendFreeEastWest(phone);
        Frames(2);
        Assert.Equal(new[] { "", "", "", "" }, Seats(display));
    }

    /// <summary>
    /// The listening port follows netManID, 7778 for NorthSouthServer and 7779 for EastWestServer,
    /// although Manager gave both the lobby port 7777.
    /// </summary>
    [Theory]
    [InlineData(MyNetMan.gameServerNames.NorthSouthServer, 7778)]
    [InlineData(MyNetMan.gameServerNames.EastWestServer, 7779)]
    public void GameServerListensOnItsPortAndLinksToTheLobby(MyNetMan.gameServerNames id, int port)
    {
        SlotDisplay display = Playing();
        Manager("Lobby", MyNetMan.modes.server);
        MyNetMan game = Manager("Game", MyNetMan.modes.server);
        // These are set after Add but before any frame runs, so the game server's start already
        // sees them.
        game.gameServer = true;
        game.netManID = id;
        Frames(3);
        Assert.Equal(port, game.networkPort);
        Assert.True(Phone(port).isConnected);
        // messengerClient is static and is expected to connect the game server to the lobby on
        // 7777 while its own phones use 7778 or 7779.
        Assert.True(MyNetMan.messengerClient.isConnected);
        Assert.Equal(7777, MyNetMan.messengerClient.serverPort);
        // A free message sent over that link clears the seats of the game server's own pair, shown
        // by the two expected arrays.
        if (port == 7778) MyNetMan.SendFreeNorthSouth(MyNetMan.messengerClient);
        else MyNetMan.SendFreeEastWest(MyNetMan.messengerClient);
        Frames(2);
        Assert.Equal(port == 7778 ? new[] { "", "", "playing", "playing" } : new[] { "playing", "playing", "", "" }, Seats(display));
    }

    [Fact]
    public void ClientGoesBackToTheQueueAndReconnectsWhenItsServerGoes()
    {
        // Plain listeners on the lobby port and on the game port take the server side; no MyNetMan
        // runs there.
        NetworkServer.Listen(7777);
        NetworkServer.Listen(7778);
        // SceneLoader is in place because the client is expected to end in the Menu level.
        Add<SceneLoader>("SceneLoader");
        MyNetMan man = Manager("Client", MyNetMan.modes.client, 7778);
        Frames(3);
        Assert.True(man.client.isConnected);
        Assert.Equal(7778, man.client.serverPort);
        // again_button sent from the game connection moves the client back to the queue: it
        // reconnects on 7777 instead of 7778.
        MyNetMan.SendAgainButton(man.client);
        Frames(2);
        Assert.True(man.client.isConnected);
        Assert.Equal(7777, man.client.serverPort);
        // Shutdown stops both listeners; after five frames the client shows as disconnected, and
        // three frames after 7777 listens again it is back on.
        NetworkServer.Shutdown();
        Frames(5);
        Assert.False(man.client.isConnected);
        NetworkServer.Listen(7777);
        Frames(3);
        Assert.True(man.client.isConnected);
        man.DestroySelf();
        Assert.Equal("Menu", Application.loadedLevelName);
    }

    /// <summary>
    /// mode is a private serialized field of a non-public nested enum, so the string is parsed into
    /// it by reflection. The object stays inactive while every field is set and is activated last,
    /// so the manager's startup sees the full setup.
    /// </summary>
    static MyNetMan2 Manager2(string mode, string address, string onlineScene, bool persistent, GameObject go = null)
    {
        go = go ?? Make("NetMan " + mode);
        go.SetActive(false);
        var man = go.AddComponent<MyNetMan2>();
        Serialized(man, "mode", Enum.Parse(typeof(MyNetMan2).GetNestedType("modes", BindingFlags.NonPublic), mode));
        Serialized(man, "m_PlayerSpawnMethod", PlayerSpawnMethod.RoundRobin);
        man.networkAddress = address;
        man.networkPort = 7777;
        man.onlineScene = onlineScene;
        man.offlineScene = "Offline";
        man.dontDestroyOnLoad = persistent;
        // The player prefab is a bare NetworkIdentity object; its spawned copies are named
        // "Player(Clone)", which Players filters on.
        man.playerPrefab = Add<NetworkIdentity>("Player").gameObject;
        PlayerLoop.Prefab(man.playerPrefab);
        go.SetActive(true);
        return man;
    }

    /// <summary>
    /// Only spawned players count, not the "Player" prefab objects that every Manager2 call makes.
    /// </summary>
    static GameObject[] Players() { return UnityEngine.Object.FindObjectsOfType<NetworkIdentity>().Select(p => p.gameObject).Where(p => p.name == "Player(Clone)").ToArray(); }

    /// <summary>
    /// Connects, readies and asks for a player with controller id 0, then waits two frames for the
    /// spawn.
    /// </summary>
    static NetworkClient Join()
    {
        NetworkClient phone = Phone(7777);
        ClientScene.Ready(phone.connection);
        ClientScene.AddPlayer(0);
        Frames(2);
        return phone;
    }

    [Fact]
    public void ServerLoadsItsSceneTellsJoinersAndAddsAndRemovesPlayers()
    {
        MyNetMan2 man = Manager2("server", "127.0.0.1", "Online", true);
        Frames(2);
        Assert.Equal("Online", Application.loadedLevelName);
        Add<NetworkStartPosition>("Start").transform.position = new Vector3(1, 0, 0);
        string told = null;
        // A raw client records the scene name the server sends on connect, to check that joiners
        // are told of the online scene.
        var phone = new NetworkClient();
        phone.RegisterHandler(MsgType.Scene, m => told = m.reader.ReadString());
        phone.Connect("127.0.0.1", 7777);
        Frames(3);
        Assert.Equal("Online", told);
        ClientScene.Ready(phone.connection);
        ClientScene.AddPlayer(0);
        // A second AddPlayer for the same controller id 0 still leaves a single player, as the
        // next assert expects.
        ClientScene.AddPlayer(0);
        Frames(2);
        Assert.True(NetworkServer.connections[0].isReady);
        // The player spawns at the only NetworkStartPosition, (1, 0, 0).
        Assert.Equal(new Vector3(1, 0, 0), Assert.Single(Players()).transform.position);
        // RemovePlayer from the client removes the spawned player on the server.
        phone.Send(MsgType.RemovePlayer, new RemovePlayerMessage());
        Frames(2);
        Assert.Empty(Players());
        // StopServer both ends the server and loads offlineScene.
        man.StopServer();
        Frames(1);
        Assert.False(NetworkServer.active);
        Assert.Equal("Offline", Application.loadedLevelName);
    }

    [Fact]
    public void RoundRobinWrapsOverTheStartPositions()
    {
        // An empty onlineScene means no level load, so the start positions added next stay in the
        // scene.
        Manager2("server", "127.0.0.1", "", false);
        Add<NetworkStartPosition>("Start A").transform.position = new Vector3(1, 0, 0);
        Add<NetworkStartPosition>("Start B").transform.position = new Vector3(2, 0, 0);
        Frames(1);
        // Three joins over two start positions: the third player lands where the first did, so
        // x[0] equals x[2] and differs from x[1].
        for (int i = 0; i < 3; i++) Join();
        float[] x = Players().Select(p => p.transform.position.x).ToArray();
        Assert.Equal(3, x.Length);
        Assert.NotEqual(x[0], x[1]);
        Assert.Equal(x[0], x[2]);
    }

    [Fact]
    public void ClientReadiesAddsItsPlayerAndStopsToTheOfflineScene()
    {
        Manager2("server", "127.0.0.1", "", true);
        // A second manager in client mode on the same address joins the first; within four frames
        // its connection is ready and has one player.
        MyNetMan2 client = Manager2("client", "127.0.0.1", "", false);
        Frames(4);
        Assert.True(NetworkServer.connections[0].isReady);
        Assert.Single(Players());
        // StopClient loads the offline scene, and the server drops the connection.
        client.StopClient();
        Frames(2);
        Assert.Equal("Offline", Application.loadedLevelName);
        Assert.Empty(NetworkServer.connections);
    }

    [Fact]
    public void ClientReadiesOnceTheOnlineSceneHasLoaded()
    {
        MyNetMan2 server = Manager2("server", "127.0.0.1", "Online", true);
        // The client manager shares the server's GameObject; it gets no player in the first two
        // frames, only after the Online level has loaded.
        Manager2("client", "127.0.0.1", "Online", false, server.gameObject);
        Frames(2);
        Assert.Empty(Players());
        Frames(2);
        Assert.Equal("Online", Application.loadedLevelName);
        Assert.Single(Players());
    }

    [Fact]
    public void SecondPersistentManagerIsDestroyedAndAnEmptyAddressIsReused()
    {
        MyNetMan2 first = Manager2("server", "127.0.0.1", "", true);
        // Both managers are persistent; one frame later the second one's object is destroyed,
        // which Unity's bool conversion of an object reports as false.
        MyNetMan2 second = Manager2("server", "", "", true);
        Frames(1);
        Assert.True(first.gameObject);
        Assert.False(second.gameObject);
        // A non-persistent manager with an empty address leaves setup with the first manager's
        // address, with no frame run.
        Assert.Equal("127.0.0.1", Manager2("server", "", "", false).networkAddress);
    }
}
