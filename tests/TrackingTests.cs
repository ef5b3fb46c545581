/*
 * Tests pointer placement, image-target tracking and the one-time game set-up that follows
 * tracking, in a scene built with the inherited Add, Make and Frames helpers. Camera, Target and
 * Pointer build the shared fixtures: a downward-looking camera, a TrackerInfo plus an image target
 * whose tracking handler is given that camera, and a NetworkInput with a chosen zone. Each test
 * adds objects, steps frames, switches the target's tracking status with SetStatus, and then
 * checks transforms, enabled flags and singleton state such as TrackerInfo.Instance and
 * RotateGame.singleton.
 */
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;

/// <summary>The pointer, image tracking and the set-up after tracking.</summary>
public class TrackingTests : Scene
{
    // A camera looking straight down from 10 units: the pointer's ray meets the table 1.155 ahead.
    static GameObject Camera(float x, float z)
    {
        // Reuses the tagged main camera when one exists, so later calls move the same camera
        // instead of adding another; the first call creates it under the name "ARCamera", which
        // later tests look up by name.
        GameObject cam = GameObject.FindWithTag("MainCamera") ?? Add<Camera>("ARCamera", "MainCamera").gameObject;
        cam.transform.rotation = Quaternion.LookRotation(-Vector3.up, Vector3.forward);
        // Subtracting the offset from z makes the ray's hit land at the requested x and z, so
        // Camera(3, 0) should put the pointer at x 3, z 0.
        cam.transform.position = new Vector3(x, 10, z - 1.1547f);
        return cam;
    }

    static ImageTargetBehaviour Target()
    {
        Add<TrackerInfo>("TrackerInfo");
        var target = Add<ImageTargetBehaviour>("ImageTarget");
        // The handler is given a camera at the origin, so the pointer starts above the table's
        // centre.
        target.gameObject.AddComponent<DefaultTrackableEventHandler>().ARCamera = Camera(0, 0);
        return target;
    }

    static NetworkInput Pointer(SlotFilling.Zone zone)
    {
        var input = Add<NetworkInput>("PlayerInput");
        input.SetZone(zone);
        return input;
    }

    [Fact]
    public void PointerFollowsTheCameraOntoTheTable()
    {
        Target();
        NetworkInput input = Pointer(SlotFilling.Zone.east);
        // Scale 2 is why the expected height is 2 rather than 0.
        input.transform.localScale = new Vector3(2, 2, 2);
        // A second pointer named like a spawned clone, set to west, with a Text and a DebugScript
        // on it; the last assertion expects that Text to show the clone's zone.
        var label = Add<Text>("PlayerInput(Clone)");
        label.gameObject.AddComponent<NetworkInput>().SetZone(SlotFilling.Zone.west);
        label.gameObject.AddComponent<DebugScript>();
        // Two frames pass before the first check, and the pointer is then expected to sit under
        // the image target.
        Frames(2);
        Assert.True(Vector3.Distance(new Vector3(0, 2, 0), input.transform.position) < 0.01f);
        Assert.Equal("ImageTarget", input.transform.parent.name);
        Camera(3, 0);
        Frames(1);
        Assert.True(Vector3.Distance(new Vector3(3, 2, 0), input.transform.position) < 0.01f);
        // Moving the camera toward +x should also turn the pointer to face +x, while its own zone
        // stays east.
        Assert.True(input.transform.forward.x > 0);
        Assert.Equal("east", input.GetZone());
        Assert.Equal("west", label.text);
    }

    [Fact]
    public void RayThatMissesThePlaneLeavesThePointer()
    {
        Target();
        NetworkInput input = Pointer(SlotFilling.Zone.north);
        Frames(2);
        Vector3 before = input.transform.position;
        // Identity rotation points the camera horizontally along +z from height 10, so its ray
        // runs parallel to the table and never meets it.
        Camera(5, 5).transform.rotation = Quaternion.identity;
        Frames(3);
        Assert.Equal(before, input.transform.position);
    }

    [Fact]
    public void TrackingShowsTheBoardAndReportsTheCamera()
    {
        ImageTargetBehaviour target = Target();
        var offTrack = Add<OffTrackPanel>("OffTrackPanel");
        offTrack.panel = Make("Panel");
        var piece = Add<MeshRenderer>("Piece");
        piece.transform.parent = target.transform;
        var collider = piece.gameObject.AddComponent<SphereCollider>();
        Frames(1);
        Assert.True(offTrack.showing);
        // EXTENDED_TRACKED must count as tracked, just like TRACKED.
        target.SetStatus(TrackableBehaviour.Status.EXTENDED_TRACKED);
        Frames(1);
        Assert.True(DefaultTrackableEventHandler.isTracking);
        Assert.True(piece.enabled && collider.enabled);
        Assert.False(offTrack.showing || offTrack.panel.activeSelf);
        // The state is read once and checked again after tracking is lost, so this only works if
        // TrackableState is a reference type that the tracker updates in place.
        TrackerInfo.TrackableState state = TrackerInfo.Instance.trackables["ImageTarget"];
        Assert.True(state.tracked);
        Assert.Equal(GameObject.Find("ARCamera").transform.position, state.cameraPosition);
        target.SetStatus(TrackableBehaviour.Status.NOT_FOUND);
        Frames(1);
        Assert.False(piece.enabled || collider.enabled);
        Assert.False(state.tracked);
        Assert.True(offTrack.showing && offTrack.panel.activeSelf);
    }

    [Fact]
    public void PoseReportsRepeatEachPeriodAndStopWhenLost()
    {
        ImageTargetBehaviour target = Target();
        Frames(1);
        target.SetStatus(TrackableBehaviour.Status.TRACKED);
        Frames(1);
        TrackerInfo.TrackableState state = TrackerInfo.Instance.trackables["ImageTarget"];
        Vector3 first = state.cameraPosition;
        Camera(4, 4);
        Frames(20);
        // After 20 more frames the report still holds the first pose, yet six frames later it
        // matches the moved camera, so the report period falls between 21 and 26 frames.
        Assert.Equal(first, state.cameraPosition);
        Frames(6);
        Assert.Equal(GameObject.Find("ARCamera").transform.position, state.cameraPosition);
        target.SetStatus(TrackableBehaviour.Status.UNKNOWN);
        // Once tracking is lost, the last reported position must stay unchanged even while the
        // camera moves.
        Vector3 last = state.cameraPosition;
        Camera(-4, -4);
        Frames(60);
        Assert.Equal(last, state.cameraPosition);
    }

    /// <summary>
    /// Four separate instances, so Assert.Same can tell which one StartZoneDebug chose; indices 0
    /// to 3 are green, yellow, blue and red, in the order assigned in SetUp.
    /// </summary>
    static Material[] materials = { new Material(), new Material(), new Material(), new Material() };

    static void SetUp(SlotFilling.Zone zone)
    {
        ImageTargetBehaviour target = Target();
        Pointer(zone);
        Add<RotateGame>("Game");
        var filters = Add<FilterPlacement>("FilterPlacement");
        filters.microfilter = Make("Microfilter");
        filters.reverseOsmosis = Make("Reverse Osmosis");
        var debug = Add<Image>("StartZoneDebug").gameObject.AddComponent<StartZoneDebug>();
        debug.green = materials[0]; debug.yellow = materials[1]; debug.blue = materials[2]; debug.red = materials[3];
        Add<TrackedTracking>("TrackedTracking");
        // One frame passes untracked before tracking starts, so the components see the change from
        // untracked to tracked.
        Frames(1);
        target.SetStatus(TrackableBehaviour.Status.TRACKED);
    }

    [Theory]
    [InlineData(SlotFilling.Zone.north, 0, 1, true, 0)]
    [InlineData(SlotFilling.Zone.east, 1, 0, false, 1)]
    [InlineData(SlotFilling.Zone.south, 0, -1, false, 2)]
    [InlineData(SlotFilling.Zone.west, -1, 0, true, 3)]
    public void SetupAfterTrackingTurnsTheGameAndPlacesTheStation(SlotFilling.Zone zone, float x, float z, bool microfilter, int material)
    {
        SetUp(zone);
        Frames(90);
        Assert.Equal(zone.ToString(), RotateGame.singleton.startZone);
        Assert.True(Vector3.Distance(new Vector3(x, 0, z), RotateGame.singleton.transform.forward) < 0.001f);
        Assert.Equal(microfilter, GameObject.Find("FilterPlacement").GetComponent<FilterPlacement>().microfilter.activeSelf);
        Assert.NotEqual(microfilter, GameObject.Find("FilterPlacement").GetComponent<FilterPlacement>().reverseOsmosis.activeSelf);
        Assert.Same(materials[material], GameObject.Find("StartZoneDebug").GetComponent<Image>().material);
    }

    [Fact]
    public void SetupWaitsForItsDelayAndRunsOnce()
    {
        SetUp(SlotFilling.Zone.east);
        // The set-up must not have run after 82 frames but must be done by 86, which brackets its
        // delay.
        Frames(82);
        Assert.Equal(string.Empty, RotateGame.singleton.startZone);
        Frames(4);
        Assert.Equal("east", RotateGame.singleton.startZone);
        // Changing the zone and losing then regaining tracking must not run the set-up again: the
        // start zone stays east and the game still faces +x.
        GameObject.Find("PlayerInput").GetComponent<NetworkInput>().SetZone(SlotFilling.Zone.west);
        GameObject.Find("ImageTarget").GetComponent<ImageTargetBehaviour>().SetStatus(TrackableBehaviour.Status.NOT_FOUND);
        Frames(5);
        GameObject.Find("ImageTarget").GetComponent<ImageTargetBehaviour>().SetStatus(TrackableBehaviour.Status.TRACKED);
        Frames(100);
        Assert.Equal("east", RotateGame.singleton.startZone);
        Assert.True(Vector3.Distance(Vector3.right, RotateGame.singleton.transform.forward) < 0.001f);
    }
}
