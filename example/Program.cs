// The start: the host's part that Unity would play. It builds the table scene in code, as the
// engine would load it, and runs frames while a person plays one round on one phone.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Vuforia;

static class Program
{
    static GameObject Make(string name, string tag = "Untagged", float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.position = new Vector3(x, y, z);
        return go;
    }

    // What the inspector would hold in a prefab's private [SerializeField] fields.
    static void Serialized(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    static GameObject Bubble(string name, bool green)
    {
        GameObject bubble = Make(name, "Bubble");
        bubble.AddComponent<SphereCollider>();
        bubble.AddComponent<MeshRenderer>();
        var controller = bubble.AddComponent<BubbleController>();
        controller.greenPatrolPoints = new Transform[4];
        controller.purplePatrolPoints = new Transform[4];
        Serialized(controller, green ? "isGreen" : "isPurple", true);
        PlayerLoop.Prefab(bubble);
        return bubble;
    }

    static Texture[] Blank(int frames)
    {
        var textures = new Texture[frames];
        for (int i = 0; i < frames; i++) textures[i] = new Texture { width = 64, height = 64 };
        return textures;
    }

    static void Main()
    {
        // The camera, and the printed image that anchors the board.
        GameObject arCamera = Make("ARCamera", "MainCamera");
        arCamera.AddComponent<Camera>();
        arCamera.transform.rotation = Quaternion.LookRotation(-Vector3.up, Vector3.forward);
        GameObject imageTarget = Make("ImageTarget");
        var target = imageTarget.AddComponent<ImageTargetBehaviour>();
        imageTarget.AddComponent<DefaultTrackableEventHandler>().ARCamera = arCamera;
        Make("TrackerInfo").AddComponent<TrackerInfo>();

        // The board: waypoints, spawn points, bubble prefabs and the bubble group prefab.
        for (int i = 1; i <= 4; i++)
        {
            Make("gPoint" + i, "Waypoint", -6 + 2 * i, 1, 4);
            Make("pPoint" + i, "Waypoint", -6 + 2 * i, 1, -4);
        }
        Make("Leaf 1", "Spawn", -5, 1, 2);
        Make("Virus 1", "Spawn", 5, 1, -2);
        var spawn = Make("BubbleSpawn").AddComponent<BubbleSpawn>();
        spawn.pLeaf = Bubble("Leaf", true);
        spawn.pSand = Bubble("Sand", true);
        spawn.pHair = Bubble("Hair", true);
        spawn.pBacteria = Bubble("Bacteria", false);
        spawn.pChemical = Bubble("Chemical", false);
        spawn.pVirus = Bubble("Virus", false);
        spawn.pGroup = Make("BubbleGroup");
        spawn.pGroup.AddComponent<BubbleGroup>();
        PlayerLoop.Prefab(spawn.pGroup);

        // The pointer, and the cursor that shows what it holds.
        GameObject pointer = Make("PlayerInput");
        var input = pointer.AddComponent<NetworkInput>();
        pointer.AddComponent<TagBubble>();
        pointer.AddComponent<SphereCollider>().isTrigger = true;
        input.SetZone(SlotFilling.Zone.north); // the side that the queue server gave this phone
        var cursor = Make("CursorManager").AddComponent<CursorManager>();
        cursor.spriteAnim = Make("Cursor").AddComponent<SpriteAnimation>();
        cursor.spriteAnim.gameObject.AddComponent<RawImage>();
        cursor.captureFrames = Blank(4);
        cursor.spillingFrames = Blank(4);
        cursor.neutralFrames = Blank(1);
        cursor.capturedFrames = Blank(4);

        // The round, its score and record, the stations and the set-up after tracking.
        Make("Timer").AddComponent<Timer>();
        var game = Make("GameController").AddComponent<GameController>();
        game.popupPanels = new GameObject[12];
        for (int i = 0; i < 12; i++) { game.popupPanels[i] = Make("Popup " + (i + 1)); game.popupPanels[i].SetActive(false); }
        Make("Recorder").AddComponent<Recorder>();
        Make("Game").AddComponent<RotateGame>();
        GameObject microfilter = Make("Microfilter", "Microfilter", 2, 4, 0);
        microfilter.AddComponent<SphereCollider>().isTrigger = true;
        GameObject osmosis = Make("Reverse Osmosis", "Reverse Osmosis", -2, 4, 0);
        osmosis.AddComponent<SphereCollider>().isTrigger = true;
        var filters = Make("FilterPlacement").AddComponent<FilterPlacement>();
        filters.microfilter = microfilter;
        filters.reverseOsmosis = osmosis;
        Make("TrackedTracking").AddComponent<TrackedTracking>();

        // The lobby server on this machine, and the panels it drives.
        var net = Make("NetworkManager").AddComponent<MyNetMan>();
        net.mode = MyNetMan.modes.server;
        net.localIP = "127.0.0.1";
        var panels = Make("GameControllerNet").AddComponent<GameControllerNet>();
        panels.startPanel = Make("Start panel");
        panels.endPanel = Make("End panel");

        Action<string> report = step => Console.WriteLine(
            "{0,-44} cursor {1,-9} score {2}  popup {3}  destroyed {4}",
            step, cursor.cursorStateStr, game.score, game.popupPanelNum, game.destroyCount);

        PlayerLoop.Frame();
        Console.WriteLine("Spawned: " + string.Join(", ", Array.ConvertAll(GameObject.FindGameObjectsWithTag("Bubble"), b => b.name)));

        // Another phone presses start.
        var phone = new NetworkClient();
        phone.Connect("127.0.0.1", 7777);
        for (int i = 0; i < 3; i++) PlayerLoop.Frame();
        MyNetMan.SendStartButton(phone);
        for (int i = 0; i < 3; i++) PlayerLoop.Frame();
        Console.WriteLine("Start pressed: timer started " + Timer.singleton.timerStarted + ", start panel shown " + panels.startPanel.activeSelf);

        // The camera sees the image; 1.68 s later the game is set up for this side.
        target.SetStatus(TrackableBehaviour.Status.TRACKED);
        for (int i = 0; i < 90; i++) PlayerLoop.Frame();
        Console.WriteLine("Tracked: start zone " + RotateGame.singleton.startZone + ", Microfilter shown " + microfilter.activeSelf + ", Reverse Osmosis shown " + osmosis.activeSelf);
        report("Before tagging:");

        // The person aims the phone at the leaf bubble until the pointer touches it. The camera
        // looks straight down from 10 units; the pointer's ray meets the table 1.155 units ahead.
        GameObject leaf = Array.Find(GameObject.FindGameObjectsWithTag("Bubble"), b => b.name == "Leaf 1");
        Action<Vector3> aim = p => arCamera.transform.position = new Vector3(p.x, 10, p.z - 10 * (float)Math.Tan(Math.PI / 6) * 0.2f);
        TagBubble tag = pointer.GetComponent<TagBubble>();
        for (int i = 0; i < 20 && tag.taggedBubble == null; i++) { aim(leaf.transform.position); PlayerLoop.Frame(); }
        PlayerLoop.Frame();
        report("Tagged " + (tag.taggedBubble ? tag.taggedBubble.name : "nothing") + ":");

        // ...and carries it to the Microfilter.
        for (int i = 0; i < 200 && leaf; i++)
        {
            Vector3 from = pointer.transform.position, to = microfilter.transform.position;
            aim(Vector3.MoveTowards(from, new Vector3(to.x, from.y, to.z), 0.1f));
            PlayerLoop.Frame();
            if (i == 10) report("Carrying, bubble at " + leaf.transform.position + ":");
        }
        report("Deposited in the Microfilter:");
        Console.WriteLine("Popup " + game.popupPanelNum + " shown " + game.popupPanels[game.popupPanelNum - 1].activeSelf);
        Console.WriteLine("Recorded: " + string.Join(", ", Recorder.singleton.entries.ConvertAll(e => e.name + " " + e.detail)));
    }
}
