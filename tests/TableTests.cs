/*
 * Runs table play in the empty scene one behaviour at a time: BubbleSpawn turns Spawn-tagged
 * points into bubbles and a group, BubbleGroup hangs them under the image target, BubbleController
 * patrols while the Timer runs, and TagBubble links a pointer to a bubble, carries it and hands it
 * to GameController at the Microfilter station. The cursor, sprite sizing and drag tests check
 * their components alone. Helpers build prefabs and fixtures; the asserts name the expected
 * positions, counts and states, read after a fixed number of frames.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;

/// <summary>Table play: spawn, group, patrol, tag and carry, deposit, timer, cursor, layout, drag.</summary>
public class TableTests : Scene
{
    /// <summary>
    /// route names a private bool field such as isGreen, set by reflection. Registering as a prefab
    /// keeps the template out of scene searches: in the spawn test only the two spawned bubbles are
    /// found, not the six tagged templates.
    /// </summary>
    static GameObject BubblePrefab(string name, string route = null)
    {
        GameObject b = Make(name, "Bubble");
        b.AddComponent<SphereCollider>();
        b.AddComponent<MeshRenderer>();
        var c = b.AddComponent<BubbleController>();
        c.greenPatrolPoints = new Transform[4];
        c.purplePatrolPoints = new Transform[4];
        if (route != null) Serialized(c, route, true);
        PlayerLoop.Prefab(b);
        return b;
    }

    static BubbleController Bubble(string name, Vector3 at, string route = null)
    {
        // The prefab is named by the first word: "Leaf 1" comes from prefab "Leaf", and the clone
        // takes the full name.
        var b = (GameObject)Object.Instantiate(BubblePrefab(name.Split(' ')[0], route), at, Quaternion.identity);
        b.name = name;
        return b.GetComponent<BubbleController>();
    }

    static Texture[] Blank(int n) { return Enumerable.Range(0, n).Select(i => new Texture { name = "frame " + i }).ToArray(); }

    /// <summary>
    /// Capture, spilling and captured get four frames each and neutral one; the animation drives
    /// the RawImage's texture.
    /// </summary>
    static CursorManager Cursor()
    {
        var cursor = Add<CursorManager>("CursorManager");
        cursor.spriteAnim = Add<RawImage>("Cursor").gameObject.AddComponent<SpriteAnimation>();
        cursor.captureFrames = Blank(4);
        cursor.spillingFrames = Blank(4);
        cursor.neutralFrames = Blank(1);
        cursor.capturedFrames = Blank(4);
        return cursor;
    }

    // A running round, a cursor and a pointer with TagBubble and its trigger.
    static TagBubble Round()
    {
        // The timer is started because bubbles do not move before it starts.
        Add<Timer>("Timer").StartTimer();
        Cursor();
        var pointer = Add<TagBubble>("PlayerInput");
        // The trigger on the pointer is what lets it touch and tag a bubble.
        pointer.gameObject.AddComponent<SphereCollider>().isTrigger = true;
        return pointer;
    }

    static BubbleSpawn Spawner()
    {
        // One prefab per bubble kind; the group prefab is registered too, so only its clone
        // appears in the scene.
        var spawn = Add<BubbleSpawn>("BubbleSpawn");
        spawn.pLeaf = BubblePrefab("Leaf"); spawn.pSand = BubblePrefab("Sand"); spawn.pHair = BubblePrefab("Hair");
        spawn.pBacteria = BubblePrefab("Bacteria"); spawn.pChemical = BubblePrefab("Chemical"); spawn.pVirus = BubblePrefab("Virus");
        spawn.pGroup = Add<BubbleGroup>("BubbleGroup").gameObject;
        PlayerLoop.Prefab(spawn.pGroup);
        return spawn;
    }

    [Fact]
    public void SpawnMakesABubbleAtEachSpawnPointThenTheGroup()
    {
        // A Spawn point's first word picks the kind; each bubble takes the point's name and
        // position.
        Make("Leaf 2", "Spawn", new Vector3(1, 1, 1));
        Make("Virus 1", "Spawn", new Vector3(-1, 1, 2));
        Spawner();
        Frames(1);
        GameObject[] bubbles = GameObject.FindGameObjectsWithTag("Bubble");
        Assert.Equal(new[] { "Leaf 2", "Virus 1" }, bubbles.Select(b => b.name));
        Assert.Equal(new Vector3(-1, 1, 2), bubbles[1].transform.position);
        // Spawning also makes the "Bubbles" object tagged Grouping and a group clone.
        Assert.Equal("Bubbles", GameObject.FindWithTag("Grouping").name);
        Assert.NotNull(GameObject.Find("BubbleGroup(Clone)"));
    }

    [Fact]
    public void SpawnFailsOnAnUnknownNameOrAMissingPrefab()
    {
        Make("Leaf 1", "Spawn");
        // "Rock" names no kind: the Leaf bubble is still made, but no group follows.
        Make("Rock 1", "Spawn");
        BubbleSpawn spawn = Spawner();
        Frames(1);
        Assert.Null(GameObject.Find("BubbleGroup(Clone)"));
        Assert.Single(GameObject.FindGameObjectsWithTag("Bubble"));
        spawn.pHair = null;
        // With a prefab missing, SpawnBubbles returns false even though no Hair point exists, and
        // a second Grouping object is not made.
        Assert.False(spawn.SpawnBubbles());
        Assert.Single(GameObject.FindGameObjectsWithTag("Grouping"));
    }

    [Fact]
    public void GroupHangsUnderTheTargetAndHidesBubblesWhileUntracked()
    {
        GameObject target = Make("ImageTarget", "Untagged", new Vector3(3, 0, 0));
        BubbleController hidden = Bubble("Leaf 1", new Vector3(0, 1, 0));
        var group = Add<BubbleGroup>("Group");
        // Eleven frames are enough for the group to sit under ImageTarget at local zero and take
        // the bubble as its child.
        Frames(11);
        Assert.Same(target.transform, group.transform.parent);
        Assert.Equal(Vector3.zero, group.transform.localPosition);
        Assert.Same(group.transform, hidden.transform.parent);
        // While untracked, bubbles under the group have their renderer off; after tracking starts,
        // a new bubble is shown within ten frames.
        Assert.False(hidden.GetComponent<Renderer>().enabled);
        DefaultTrackableEventHandler.isTracking = true;
        BubbleController shown = Bubble("Sand 1", Vector3.zero);
        Frames(10);
        Assert.Same(group.transform, shown.transform.parent);
        Assert.True(shown.GetComponent<Renderer>().enabled);
    }

    [Fact]
    public void BubblesPatrolTheirRouteAndStayOnTheLastPoint()
    {
        for (int i = 1; i <= 4; i++)
        {
            // Green points lie on z = 4 and purple on z = -4, at x = 2, 4, 6, 8.
            Make("gPoint" + i, "Waypoint", new Vector3(2 * i, 1, 4));
            Make("pPoint" + i, "Waypoint", new Vector3(2 * i, 1, -4));
        }
        BubbleController green = Bubble("Leaf 1", Vector3.zero, "isGreen");
        BubbleController purple = Bubble("Virus 1", Vector3.zero, "isPurple");
        Add<Timer>("Timer").StartTimer();
        var seen = new List<Vector3>();
        // Both positions are recorded each frame, so every waypoint must be an exact position on
        // the way, and both bubbles end on the fourth point.
        for (int i = 0; i < 60; i++) { Frames(1); seen.Add(green.transform.position); seen.Add(purple.transform.position); }
        for (int i = 1; i <= 4; i++)
        {
            Assert.Contains(new Vector3(2 * i, 1, 4), seen);
            Assert.Contains(new Vector3(2 * i, 1, -4), seen);
        }
        Assert.Equal(new Vector3(8, 1, 4), green.transform.position);
        Assert.Equal(new Vector3(8, 1, -4), purple.transform.position);
    }

    [Fact]
    public void NothingMovesBeforeTheTimerStartsOrAfterItEnds()
    {
        Make("gPoint1", "Waypoint", new Vector3(10, 1, 0));
        BubbleController bubble = Bubble("Leaf 1", Vector3.zero, "isGreen");
        var timer = Add<Timer>("Timer");
        // A tenth of a second ends the timer within ten frames after StartTimer.
        timer.duration = 0.1f;
        // Before StartTimer the bubble stays at the origin; after the timer ends it no longer
        // moves.
        Frames(5);
        Assert.Equal(Vector3.zero, bubble.transform.position);
        timer.StartTimer();
        Frames(10);
        Vector3 stopped = bubble.transform.position;
        Assert.True(timer.timerEnded);
        Assert.NotEqual(Vector3.zero, stopped);
        Frames(5);
        Assert.Equal(stopped, bubble.transform.position);
    }

    [Fact]
    public void TaggedBubbleFollowsThePointerAtHeightFour()
    {
        TagBubble pointer = Round();
        BubbleController bubble = Bubble("Leaf 1", new Vector3(0, 1, 0));
        // 0.3 from the bubble is close enough for the trigger to tag it within two frames, linking
        // pointer and bubble both ways.
        pointer.transform.position = new Vector3(0.3f, 1, 0);
        Frames(2);
        Assert.Same(bubble.gameObject, pointer.taggedBubble);
        Assert.Same(pointer.gameObject, bubble.controller);
        pointer.transform.position = new Vector3(2, 1, 0);
        Frames(1);
        // Moving the pointer away with the bubble tagged puts the cursor in captured.
        Assert.Equal("captured", CursorManager.singleton.cursorStateStr);
        Frames(40);
        // The carried bubble settles at height 4 under the pointer's x = 2 within 40 frames.
        Assert.Equal(4, bubble.transform.position.y, 3);
        Assert.Equal(2, bubble.transform.position.x, 1);
        pointer.transform.position = new Vector3(8, 1, 0);
        Frames(1);
        // Jumping the pointer to x = 8 switches the cursor to spill.
        Assert.Equal("spill", CursorManager.singleton.cursorStateStr);
    }

    [Fact]
    public void PullPastDropThresholdDropsTheBubbleBackToItsSpawnPoint()
    {
        TagBubble pointer = Round();
        BubbleController bubble = Bubble("Leaf 1", new Vector3(5, 1, 5));
        pointer.transform.position = new Vector3(5, 1, 5.2f);
        Frames(2);
        // Moving 14.8 away drops the bubble: both links cleared, dropped set, cursor neutral.
        pointer.transform.position = new Vector3(5, 1, 20);
        Frames(1);
        Assert.Null(pointer.taggedBubble);
        Assert.Null(bubble.controller);
        Assert.True(bubble.dropped);
        Assert.Equal("neutral", CursorManager.singleton.cursorStateStr);
        Frames(100);
        Assert.False(bubble.dropped);
        // Within 100 frames the bubble goes back to its spawn point at height 4, (5, 4, 5), and
        // dropped is cleared.
        Assert.True(Vector3.Distance(new Vector3(5, 4, 5), bubble.transform.position) < 0.05f);
    }

    // Tags the bubble, then carries it into the station at (10, 4, 0).
    static void Deposit(TagBubble pointer, BubbleController bubble)
    {
        pointer.transform.position = bubble.transform.position;
        Frames(2);
        Assert.Same(pointer.gameObject, bubble.controller);
        // The bubble is carried at height 4, so with the pointer at (10, 1, 0) it reaches the
        // station at (10, 4, 0).
        pointer.transform.position = new Vector3(10, 1, 0);
        Frames(60);
    }

    static GameController Stations(string startZone)
    {
        Add<Recorder>("Recorder");
        // RotateGame's startZone picks which deposits score.
        Add<RotateGame>("Game").startZone = startZone;
        var game = Add<GameController>("GameController");
        // Twelve popup panels, all hidden; popupPanelNum counts from 1, so number 4 is
        // popupPanels[3].
        game.popupPanels = Enumerable.Range(1, 12).Select(i => Make("Popup " + i)).ToArray();
        foreach (GameObject panel in game.popupPanels) panel.SetActive(false);
        // A trigger tagged Microfilter marks the station.
        Add<SphereCollider>("Microfilter", "Microfilter").isTrigger = true;
        GameObject.Find("Microfilter").transform.position = new Vector3(10, 4, 0);
        return game;
    }

    [Fact]
    public void DepositInTheRightStationScoresAndShowsThePopup()
    {
        GameController game = Stations("north");
        game.hideDelay = 1;
        TagBubble pointer = Round();
        BubbleController bubble = Bubble("Leaf 1", new Vector3(6, 1, 0));
        Deposit(pointer, bubble);
        // The deposited bubble is destroyed and the tag cleared: score 1, popup 4, one entry in
        // Recorder naming the bubble.
        Assert.False(bubble.gameObject);
        Assert.Null(pointer.taggedBubble);
        Assert.Equal(1, game.score);
        Assert.Equal(4, game.popupPanelNum);
        Assert.Equal(1, game.destroyCount);
        Assert.Equal("neutral", CursorManager.singleton.cursorStateStr);
        Recorder.Entry entry = Assert.Single(Recorder.singleton.entries);
        Assert.Equal(EventNames.Names.depositBubble, entry.name);
        Assert.Equal("Leaf 1", entry.detail);
        Assert.True(game.popupPanels[3].activeSelf);
        // With hideDelay 1 the popup hides again within 60 frames.
        Frames(60);
        Assert.False(game.popupPanels[3].activeSelf);
    }

    [Fact]
    public void WrongStationScoresNothingAndARefusedZoneKeepsTheTag()
    {
        GameController game = Stations("west");
        TagBubble pointer = Round();
        Deposit(pointer, Bubble("Virus 1", new Vector3(6, 1, 0)));
        Assert.Equal(0, game.score);
        // From west, the Virus bubble scores nothing and picks popup 8, but is still destroyed.
        Assert.Equal(8, game.popupPanelNum);
        Assert.Equal(1, game.destroyCount);

        // From south the deposit is refused: the bubble lives on, stays tagged, and destroyCount
        // stays 1.
        RotateGame.singleton.startZone = "south";
        BubbleController kept = Bubble("Leaf 1", new Vector3(6, 1, 0));
        Deposit(pointer, kept);
        Assert.True(kept.gameObject);
        Assert.Same(kept.gameObject, pointer.taggedBubble);
        Assert.Equal(1, game.destroyCount);
    }

    [Fact]
    public void TimerEndsAfterItsDuration()
    {
        var timer = Add<Timer>("Timer");
        timer.duration = 1;
        // Frames before StartTimer don't count: the timer runs at least 45 frames after start and
        // ends by the 55th.
        Frames(5);
        timer.StartTimer();
        Frames(45);
        Assert.True(timer.timerStarted);
        Assert.False(timer.timerEnded);
        Frames(10);
        Assert.True(timer.timerEnded);
    }

    [Fact]
    public void CursorStatesDriveTheAnimation()
    {
        CursorManager cursor = Cursor();
        SpriteAnimation anim = cursor.spriteAnim;
        Frames(1);
        Assert.Equal("neutral", cursor.cursorStateStr);
        // Neutral has one frame and does not play.
        Assert.False(anim.playing);
        cursor.SwitchState(CursorManager.CursorStates.spill);
        Assert.Same(cursor.spillingFrames, anim.frames);
        Assert.True(anim.playing && anim.loop);
        // Spill loops its frames at 6 fps; 30 frames later it shows frame 3, on the RawImage too.
        Assert.Equal(6, anim.fps);
        Frames(30);
        Assert.Equal(3, anim.frameIndex);
        Assert.Same(cursor.spillingFrames[3], anim.GetComponent<RawImage>().texture);
        // Setting the state string directly takes effect on the next frame: captured at 10 fps.
        cursor.cursorStateStr = "captured";
        Frames(1);
        Assert.Same(cursor.capturedFrames, anim.frames);
        Assert.Equal(10, anim.fps);
        cursor.SwitchState(CursorManager.CursorStates.capturing);
        // SwitchState applies at once: capturing at 2 fps.
        Assert.Equal(2, anim.fps);
    }

    [Fact]
    public void SpritesAreSizedAndPlacedFromTheScreen()
    {
        SpriteScaling Scaled(Texture texture, bool keepAspect)
        {
            var image = Add<RawImage>("Image");
            image.texture = texture;
            var scaling = image.gameObject.AddComponent<SpriteScaling>();
            scaling.keepAspect = keepAspect;
            scaling.widthProportion = 0.5f;
            scaling.heightProportion = 0.5f;
            return scaling;
        }
        // On the 1920 by 1080 screen, halves give a 960 by 540 box. Keeping aspect, the tall 100
        // by 200 texture is height-bound, 540 by 270; the wide 400 by 100 is width-bound, 960 by
        // 240; the free one fills 960 by 540.
        var tall = Scaled(new Texture { width = 100, height = 200 }, true);
        var wide = Scaled(new Texture { width = 400, height = 100 }, true);
        var free = Scaled(new Texture { width = 100, height = 100 }, false);
        var placed = Add<RectTransform>("Placed").gameObject.AddComponent<SpritePlacement>();
        placed.widthPlacement = 0.25f;
        placed.heightPlacement = 1.5f;
        Frames(1);
        Assert.Equal(new Vector3(270, 540, 0), (Vector3)tall.GetComponent<RectTransform>().sizeDelta);
        Assert.Equal(new Vector3(960, 240, 0), (Vector3)wide.GetComponent<RectTransform>().sizeDelta);
        Assert.Equal(new Vector3(960, 540, 0), (Vector3)free.GetComponent<RectTransform>().sizeDelta);
        // x is 0.25 of 1920, 480; a height placement of 1.5 gives 1080, the screen height.
        Assert.Equal(new Vector3(480, 1080, 0), placed.transform.position);
    }

    [Fact]
    public void DragPicksUpCarriesAndDropsNearAnEntry()
    {
        Add<Camera>("Main Camera", "MainCamera");
        var box = Add<SphereCollider>("Box");
        // The box starts 30 in front of the camera with a Pickupable, and the first frame picks it
        // up with gravity off.
        box.transform.position = new Vector3(0, 0, 30);
        box.gameObject.AddComponent<Pickupable>();
        var body = box.gameObject.AddComponent<Rigidbody>();
        Add<SphereCollider>("Green", "Green Entry").transform.position = new Vector3(0, 0, 100);
        Add<SphereCollider>("Purple", "Purple Entry").transform.position = new Vector3(0, 0, 200);
        var drag = Add<DragV2>("Drag");
        drag.distance = 5;
        drag.smooth = 5;
        Frames(1);
        Assert.False(body.useGravity);
        Frames(100);
        Assert.False(body.useGravity);
        // Carried, it settles at the drag distance 5 from the camera.
        Assert.Equal(5, box.transform.position.z, 1);
        // Purple entry 10 from the box drops it with gravity on; moving it away gets the box
        // picked up again within two frames.
        GameObject.Find("Purple").transform.position = new Vector3(10, 0, 5);
        Frames(1);
        Assert.True(body.useGravity);
        GameObject.Find("Purple").transform.position = new Vector3(0, 0, 200);
        Frames(2);
        Assert.False(body.useGravity);
        // The green entry at z = 15, 10 from the box, drops it as well.
        GameObject.Find("Green").transform.position = new Vector3(0, 0, 15);
        Frames(1);
        Assert.True(body.useGravity);
    }
}
