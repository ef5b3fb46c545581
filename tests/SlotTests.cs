/*
 * Covers seat assignment and the seat display. SlotFilling is expected to put the AR camera's
 * first PlayerCam child into the slot matching the camera's position, and to hand the
 * Player-tagged object that zone. SlotDisplay is driven two ways: on the server it fills the seat
 * strings from each slot's occupant, and on a client it compares the strings with this device's ID
 * and zone to pick the textures and the OK button. Show and Shown turn those states into name
 * arrays, since each texture is named after the SlotDisplay field that holds it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Vuforia;
using Xunit;

/// <summary>Seat assignment and the seat display.</summary>
public class SlotTests : Scene
{
    /// <summary>
    /// "Cam 0", the first of the two PlayerCam children, is the object the asserts expect in the
    /// chosen slot.
    /// </summary>
    static GameObject Cameras()
    {
        Make("Anchors");
        GameObject arCamera = Make("ARCamera");
        for (int i = 0; i < 2; i++) Make("Cam " + i, "PlayerCam").transform.parent = arCamera.transform;
        return arCamera;
    }

    /// <summary>
    /// One frame after the camera moves is enough for SlotFilling to re-pick the side.
    /// </summary>
    static SlotFilling Sides(GameObject arCamera, float x, float z)
    {
        arCamera.transform.position = new Vector3(x, 0, z);
        Frames(1);
        return GameObject.Find("SlotFilling").GetComponent<SlotFilling>();
    }

    [Fact]
    public void CameraPositionPicksTheSideAndGivesThePlayerItsZone()
    {
        GameObject arCamera = Cameras();
        var player = Add<QueuePlayerController>("Player", "Player");
        Add<SlotFilling>("SlotFilling");
        // z = 2 gives north; (3, 1) gives east and clears north; (0, -2) gives south.
        SlotFilling slots = Sides(arCamera, 0, 2);
        Assert.Equal("Cam 0", slots.slotNorth.name);
        Assert.Null(slots.slotSouth ?? slots.slotEast ?? slots.slotWest);
        Assert.Equal("north", player.zone);
        Sides(arCamera, 3, 1);
        Assert.Null(slots.slotNorth);
        Assert.Equal("Cam 0", slots.slotEast.name);
        Assert.Equal("east", player.zone);
        Sides(arCamera, 0, -2);
        Assert.Equal("south", player.zone);
    }

    /// <summary>
    /// When |x| and |z| are equal, as at (-1, 1), north wins; at (-0.2, 0.1) the larger |x| gives
    /// west; at (0.04, -0.01), near the centre, no slot is set and the zone stays west.
    /// </summary>
    [Fact]
    public void LargerAxisDecidesAndTheCentreIsNoSide()
    {
        GameObject arCamera = Cameras();
        var input = Add<NetworkInput>("Player", "Player");
        // Disabled, so NetworkInput does no frame work of its own; only GetZone is read.
        input.enabled = false;
        Add<SlotFilling>("SlotFilling");
        Sides(arCamera, -1, 1);
        Assert.Equal("north", input.GetZone());
        Sides(arCamera, -0.2f, 0.1f);
        Assert.Equal("west", input.GetZone());
        SlotFilling slots = Sides(arCamera, 0.04f, -0.01f);
        Assert.Null(slots.slotNorth ?? slots.slotSouth ?? slots.slotEast ?? slots.slotWest);
        Assert.Equal("west", input.GetZone());
    }

    internal static SlotDisplay Display()
    {
        var display = Add<SlotDisplay>("SlotDisplay");
        // Each public Texture field gets a texture named after the field, so Shown can report e.g.
        // "top_bottom".
        foreach (var f in typeof(SlotDisplay).GetFields())
            if (f.FieldType == typeof(Texture)) f.SetValue(display, new Texture { name = f.Name });
        display.northDisplay = Add<Text>("North").gameObject;
        display.southDisplay = Add<Text>("South").gameObject;
        display.eastDisplay = Add<Text>("East").gameObject;
        display.westDisplay = Add<Text>("West").gameObject;
        display.smallImage = Add<RawImage>("Small");
        display.mainPanel = Add<RawImage>("Main");
        display.textImage = Add<RawImage>("Words");
        display.okButton = Make("OK");
        display.slotfill = Add<SlotFilling>("SlotFilling");
        // Disabled so the camera cannot change the slots; tests set the slots or strings by hand.
        display.slotfill.enabled = false;
        return display;
    }

    static QueuePlayerController Device(string id)
    {
        // Tagged PlayerCam like a real device; the display reads its playerID when it sits in a
        // slot.
        var device = Add<QueuePlayerController>("Device " + id, "PlayerCam");
        device.playerID = id;
        return device;
    }

    [Fact]
    public void ServerFillsTheSlotStringsFromTheOccupants()
    {
        // Listening makes this the server side, where the strings are filled from the slots.
        NetworkServer.Listen(7777);
        SlotDisplay display = Display();
        display.westDisplayText = "playing";
        display.slotfill.slotNorth = Device("A").gameObject;
        display.slotfill.slotEast = Device("B").gameObject;
        display.slotfill.slotWest = Device("C").gameObject;
        Frames(1);
        // Occupied slots show their occupant's ID and the empty south gives "", but west keeps
        // "playing" although Device C sits there.
        Assert.Equal(new[] { "A", "", "B", "playing" }, new[] { display.northDisplayText, display.southDisplayText, display.eastDisplayText, display.westDisplayText });
        Assert.Equal("A", display.northDisplay.GetComponent<Text>().text);
        Assert.Equal("playing", display.westDisplay.GetComponent<Text>().text);
    }

    // This device, on the client side, with its local player on the north side.
    static SlotDisplay Client()
    {
        // "phone-1" is the device ID the display looks for in the seat strings; it also becomes
        // the player's playerID.
        SystemInfo.deviceUniqueIdentifier = "phone-1";
        DefaultTrackableEventHandler.isTracking = true;
        Add<OffTrackPanel>("OffTrackPanel").panel = Make("Panel");
        var player = Add<QueuePlayerController>("Player", "Player");
        player.zone = "north";
        player.GetComponent<NetworkIdentity>().isLocalPlayer = true;
        return Display();
    }

    static void Show(SlotDisplay display, params string[] slots)
    {
        // The order is north, south, east, west, and one frame applies the change.
        display.northDisplayText = slots[0]; display.southDisplayText = slots[1];
        display.eastDisplayText = slots[2]; display.westDisplayText = slots[3];
        Frames(1);
    }

    static string[] Shown(SlotDisplay display)
    {
        // A hidden OK button gives "", a shown one "ok".
        return new[] { display.smallImage.texture?.name, display.mainPanel.texture?.name, display.textImage.texture?.name, display.okButton.activeSelf ? "ok" : "" };
    }

    [Fact]
    public void ClientSeesItIsMatched()
    {
        SlotDisplay display = Client();
        // Own ID in north and another in south make a match: the pair texture, matched background
        // and OK button.
        Show(display, "phone-1", "phone-2", "", "");
        Assert.Equal("phone-1", GameObject.Find("Player").GetComponent<QueuePlayerController>().playerID);
        Assert.Equal(new[] { "top_bottom", "matched_bg", "textStandInFront", "ok" }, Shown(display));
        Assert.Equal("north", display.GetLocalPlayerZone());
        Assert.Equal("phone-1", display.GetLocalZoneDisplay());
    }

    [Fact]
    public void ClientInstructionsForEachState()
    {
        SlotDisplay display = Client();
        for (int second = 0; second < 2; second++)
        {
            while ((int)(Time.time + 0.02f) % 2 != second) Frames(1);
            Show(display, "phone-1", "", "", "");
            Assert.Equal(new[] { second == 0 ? "top_blink1" : "top_blink2", "waiting_bg", "textWaitingPlayer2", "" }, Shown(display));
        }
        // Another ID holds the local player's north seat while east and west are free, so the
        // display offers a free slot on that axis.
        Show(display, "phone-9", "", "", "");
        Assert.StartsWith("free_slot_blink_ew", Shown(display)[0]);
        Assert.Equal(new[] { "waiting_bg", "textFreeSlot", "" }, Shown(display).Skip(1));
        Show(display, "phone-9", "b", "c", "d");
        // All seats held by others gives the crowded set; the local zone reads empty as this ID is
        // in no slot, while the zone display still gives the string in the player's zone.
        Assert.Equal(new[] { "crowded", "crowded_bg", "textCrowded", "" }, Shown(display));
        Assert.Equal(string.Empty, display.GetLocalPlayerZone());
        Assert.Equal("phone-9", display.GetLocalZoneDisplay());
        // Only the free slots on the other axis count: the side opposite a taken one is no way out.
        Show(display, "phone-9", "", "c", "d");
        Assert.Equal("crowded", Shown(display)[0]);
        var player = GameObject.Find("Player").GetComponent<QueuePlayerController>();
        player.zone = "east";
        // From east, north and south are taken and only the opposite west is free, so it stays
        // crowded.
        Show(display, "a", "b", "phone-9", "");
        Assert.Equal("crowded", Shown(display)[0]);
        player.zone = "north";

        Show(display, "phone-1", "phone-2", "", "");
        Assert.True(display.mainPanel.gameObject.activeSelf);
        // Once in the game all three images hide, and losing tracking hides them too, even out of
        // the game.
        display.enteredGame = true;
        Frames(1);
        Assert.False(display.smallImage.gameObject.activeSelf || display.mainPanel.gameObject.activeSelf || display.textImage.gameObject.activeSelf);
        display.enteredGame = false;
        DefaultTrackableEventHandler.isTracking = false;
        Frames(2);
        Assert.False(display.smallImage.gameObject.activeSelf || display.mainPanel.gameObject.activeSelf || display.textImage.gameObject.activeSelf);
    }
}
