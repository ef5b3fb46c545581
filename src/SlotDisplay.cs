/*
 * Turns the four table slots into on-screen labels and a per-device instruction panel. On the
 * server, each FixedUpdate copies the playerID held by SlotFilling's north, south, east and west
 * slot objects into four synced strings. Every instance then writes those strings to the four Text
 * labels. On clients the same tick reads the local player's zone, compares the slot strings with
 * this device's unique identifier, and picks a MatchingState that selects the textures of three
 * RawImages and whether the OK button shows. Slots pair across the table, north with south and
 * east with west, and the local player controller is looked up again each tick until it is found.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class SlotDisplay : NetworkBehaviour {
    public GameObject northDisplay;
    public GameObject southDisplay;
    public GameObject eastDisplay;
    public GameObject westDisplay;
    public GameObject beginButton;
    public QueuePlayerController localPC;

    /// <summary>
    /// Outcome of ShowInstructions. The matched and waiting values name the local slot's side: east
    /// uses matched_left and waiting_right, and west uses matched_right and waiting_left. The
    /// freeslot values point to a free slot on the other axis, crowded means that axis has no free
    /// slot, and undefined hides the panel.
    /// </summary>
    public enum MatchingState { matched_top, matched_bottom, matched_left, matched_right, waiting_top, waiting_bottom, waiting_left, waiting_right, freeslot_ns, freeslot_ew, crowded, undefined };

    [SerializeField]
    MatchingState mState;

    /// <summary>
    /// Read only on the server, where its four slot objects feed the synced slot strings.
    /// </summary>
    public SlotFilling slotfill;

    /// <summary>
    /// Set in Start to whichever instance started last; GetLocalZoneDisplay reaches the local
    /// controller through it.
    /// </summary>
    public static SlotDisplay singleton;

    // UI Resource
    public Texture top_blink1, top_blink2, bottom_blink1, bottom_blink2, left_blink1, left_blink2, right_blink1, right_blink2, free_slot_blink_ns1, free_slot_blink_ns2, free_slot_blink_ew1, free_slot_blink_ew2, top_bottom, bottom_top, left_right, right_left, crowded, textCrowded, textEmptySlot, textWaitingPlayer2, textStandInFront, textLoading, textFreeSlot, matched_bg, waiting_bg, crowded_bg;
    public RawImage smallImage, mainPanel, textImage;
    public GameObject okButton;
    public bool enteredGame = false;

    /// <summary>
    /// Each slot string is empty when the slot object is null, "playing" once set to that, or
    /// otherwise the playerID of the slot's QueuePlayerController. Only the server writes them, and
    /// the SyncVar carries the values to clients.
    /// </summary>
    [SyncVar]
    public string northDisplayText = string.Empty;
    public string NetworknorthDisplayText { get { return northDisplayText; } set { northDisplayText = value; } }
    [SyncVar]
    public string southDisplayText = string.Empty;
    public string NetworksouthDisplayText { get { return southDisplayText; } set { southDisplayText = value; } }
    [SyncVar]
    public string eastDisplayText = string.Empty;
    public string NetworkeastDisplayText { get { return eastDisplayText; } set { eastDisplayText = value; } }
    [SyncVar]
    public string westDisplayText = string.Empty;
    public string NetworkwestDisplayText { get { return westDisplayText; } set { westDisplayText = value; } }

    [SerializeField]
    string localNorthDisplayText;
    [SerializeField]
    string localSouthDisplayText;
    [SerializeField]
    string localEastDisplayText;
    [SerializeField]
    string localWestDisplayText;

    /// <summary>
    /// Text names of the chosen graphic and panel, set alongside mState in ShowInstructions. The
    /// default branch clears both, but the per-zone undefined branches leave them at their previous
    /// values.
    /// </summary>
    public string mainGraphicState = string.Empty;
    public string mainPanelState = string.Empty;

    /// <summary>
    /// Registers the singleton and tries an early lookup of the local controller; FixedUpdate
    /// retries through GetRef while it is still null.
    /// </summary>
    private void Start() {
        singleton = this;
        localPC = getLocalPC();
    }

    void buttonprint(string val) {
        GameObject textval = GameObject.Find("DebugText");
        if (textval != null) {
            textval.GetComponent<Text>().text = val;
        }
    }

    /// <summary>
    /// The order matters: the controller is fetched first, then the slot strings and labels are
    /// refreshed, and only then is the instruction panel drawn from those strings.
    /// OffTrackPanel.singleton must exist once localPC is set.
    /// </summary>
    void FixedUpdate() {
        GetRef();

        SlotDisplayUpdate(); //if display has changed, then update

        if (localPC != null)
            ShowInstructions(localPC.zone, OffTrackPanel.singleton.showing);
    }

    /// <summary>
    /// Returns the slot string for the local player's zone, or empty for any zone name other than
    /// the four; relies on singleton.localPC already being found.
    /// </summary>
    public string GetLocalZoneDisplay() {
        switch (singleton.localPC.zone) {
            case "north":
                return northDisplayText;

            case "south":
                return southDisplayText;

            case "east":
                return eastDisplayText;

            case "west":
                return westDisplayText;
        }
        return string.Empty;
    }

    void GetRef() {
        if (localPC == null)
            localPC = getLocalPC();
    }

    /// <summary>
    /// Scans every object tagged Player and returns the first QueuePlayerController that is the
    /// local player, or null if none is. The warning is suppressed on the server, where there may
    /// be no local player.
    /// </summary>
    QueuePlayerController getLocalPC() {
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        QueuePlayerController lPC = null;

        for (int i = 0; i < players.Length; i++) {
            QueuePlayerController cur = players[i].GetComponent<QueuePlayerController>();
            if (cur.isLocalPlayer) {
                lPC = cur;
                break;
            }
        }
        if (lPC == null && !isServer)
            Debug.Log("warning localpc not found ");
        return lPC;
    }

    /// <summary>
    /// A slot belongs to this device only when its string equals SystemInfo.deviceUniqueIdentifier
    /// exactly (ordinal, case-sensitive).
    /// </summary>
    bool IsMyDeviceID(string id) {
        return (id == SystemInfo.deviceUniqueIdentifier);
    }

    /// <summary>
    /// Checks north, south, east, west in that order, so the first slot holding this device's
    /// identifier wins; returns empty when none does.
    /// </summary>
    public string GetLocalPlayerZone() {
        if (IsMyDeviceID(northDisplayText))
            return "north";
        if (IsMyDeviceID(southDisplayText))
            return "south";
        if (IsMyDeviceID(eastDisplayText))
            return "east";
        if (IsMyDeviceID(westDisplayText))
            return "west";
        return string.Empty;
    }

    bool FreeSlotExists() {
        return ((northDisplayText == string.Empty) || (southDisplayText == string.Empty) || (eastDisplayText == string.Empty) || (westDisplayText == string.Empty));
    }

    /// <summary>
    /// True when north or south is empty; used when the local zone is east or west and its slot is
    /// held by someone else, so the player can be pointed to the other axis.
    /// </summary>
    bool FreeSlotNS() {
        return ((northDisplayText == string.Empty) || (southDisplayText == string.Empty));
    }

    bool FreeSlotEW() {
        return ((eastDisplayText == string.Empty) || (westDisplayText == string.Empty));
    }

    /// <summary>
    /// Client-only. The zone name decides which slot is tested. If that slot holds this device's
    /// identifier, the state is matched when the opposite slot is non-empty and waiting otherwise.
    /// If another player holds it, the state is free slot when the other axis has room and crowded
    /// when it does not. If the slot is empty, the state stays undefined. Example: with zone
    /// "north", the north slot equal to this device's ID and south holding "playing", south is
    /// non-empty, so the state is matched_top.
    /// </summary>
    void ShowInstructions(string localPlayerZone, bool offtrack) {
        if (isServer)
            return;

        // The log prints four booleans, true meaning present, in the order localPC, smallImage,
        // mainPanel, textImage. For example, "True True False True" means mainPanel is unassigned.
        if (localPC == null || smallImage == null || mainPanel == null || textImage == null) {
            Debug.LogError("ShowInstructions found null " +
                (localPC != null) + " " +
                (smallImage != null) + " " +
                (mainPanel != null) + " " +
                (textImage != null)
            );
            return;
        }

        // When the player is off the track or already in the game, the zone is blanked so the
        // default branch hides the whole panel.
        if (offtrack || enteredGame)
            localPlayerZone = string.Empty;

        // Reset on each call, so a branch that assigns nothing leaves the state undefined rather
        // than the last frame's value.
        mState = MatchingState.undefined;

        switch (localPlayerZone) {
            case "north":
                if (IsMyDeviceID(northDisplayText)) {
                    if (!(southDisplayText == string.Empty)) {
                        mainGraphicState = "top_bottom";
                        mainPanelState = "matched";
                        mState = MatchingState.matched_top;
                    } else {
                        mainGraphicState = "top_blink";
                        mainPanelState = "waiting";
                        mState = MatchingState.waiting_top;
                    }
                } else if (!(northDisplayText == string.Empty)) {
                    if (FreeSlotEW()) {
                        mainGraphicState = "free_slot_blink_ew";
                        mainPanelState = "free_slot";
                        mState = MatchingState.freeslot_ew;
                    } else {
                        mainGraphicState = "crowded";
                        mainPanelState = "crowded";
                        mState = MatchingState.crowded;
                    }
                } else {
                    mState = MatchingState.undefined;
                }
                break;

            case "south":
                if (IsMyDeviceID(southDisplayText)) {
                    if (!(northDisplayText == string.Empty)) {
                        mainGraphicState = "bottom_top";
                        mainPanelState = "matched";
                        mState = MatchingState.matched_bottom;
                    } else {
                        mainGraphicState = "bottom_blink";
                        mainPanelState = "waiting";
                        mState = MatchingState.waiting_bottom;
                    }
                } else if (!(southDisplayText == string.Empty)) {
                    if (FreeSlotEW()) {
                        mainGraphicState = "free_slot_blink_ew";
                        mainPanelState = "free_slot";
                        mState = MatchingState.freeslot_ew;
                    } else {
                        mainGraphicState = "crowded";
                        mainPanelState = "crowded";
                        mState = MatchingState.crowded;
                    }
                } else {
                    mState = MatchingState.undefined;
                }
                break;

            // East pairs with west. Its states use the right-side graphic names, and the matched
            // state leads to the right_left texture below.
            case "east":
                if (IsMyDeviceID(eastDisplayText)) {
                    if (!(westDisplayText == string.Empty)) {
                        mainGraphicState = "right_left";
                        mainPanelState = "matched";
                        mState = MatchingState.matched_left;
                    } else {
                        mainGraphicState = "right_blink";
                        mainPanelState = "waiting";
                        mState = MatchingState.waiting_right;
                    }
                } else if (!(eastDisplayText == string.Empty)) {
                    if (FreeSlotNS()) {
                        mainGraphicState = "free_slot_blink_ns";
                        mainPanelState = "free_slot";
                        mState = MatchingState.freeslot_ns;
                    } else {
                        mainGraphicState = "crowded";
                        mainPanelState = "crowded";
                        mState = MatchingState.crowded;
                    }
                } else {
                    mState = MatchingState.undefined;
                }
                break;

            case "west":
                if (IsMyDeviceID(westDisplayText)) {
                    if (!(eastDisplayText == string.Empty)) {
                        mainGraphicState = "left_right";
                        mainPanelState = "matched";
                        mState = MatchingState.matched_right;
                    } else {
                        mainGraphicState = "left_blink";
                        mainPanelState = "waiting";
                        mState = MatchingState.waiting_left;
                    }
                } else if (!(westDisplayText == string.Empty)) {
                    if (FreeSlotNS()) {
                        mainGraphicState = "free_slot_blink_ns";
                        mainPanelState = "free_slot";
                        mState = MatchingState.freeslot_ns;
                    } else {
                        mainGraphicState = "crowded";
                        mainPanelState = "crowded";
                        mState = MatchingState.crowded;
                    }
                } else {
                    mState = MatchingState.undefined;
                }
                break;

            default:
                mainGraphicState = string.Empty;
                mainPanelState = string.Empty;
                mState = MatchingState.undefined;
                break;
        }

        // All three images are switched on and the OK button off before each state applies its
        // textures. As a result, only the four matched states show the button, and only undefined
        // hides the images.
        smallImage.gameObject.SetActive(true);
        mainPanel.gameObject.SetActive(true);
        textImage.gameObject.SetActive(true);
        okButton.SetActive(false);
        switch (mState) {
            case MatchingState.matched_top:
                smallImage.texture = top_bottom;
                mainPanel.texture = matched_bg;
                textImage.texture = textStandInFront;
                okButton.SetActive(true);
                break;

            case MatchingState.matched_bottom:
                smallImage.texture = bottom_top;
                mainPanel.texture = matched_bg;
                textImage.texture = textStandInFront;
                okButton.SetActive(true);
                break;

            case MatchingState.matched_left:
                smallImage.texture = right_left;
                mainPanel.texture = matched_bg;
                textImage.texture = textStandInFront;
                okButton.SetActive(true);
                break;

            case MatchingState.matched_right:
                smallImage.texture = left_right;
                mainPanel.texture = matched_bg;
                textImage.texture = textStandInFront;
                okButton.SetActive(true);
                break;

            // (int)Time.time truncates to whole seconds, so the two blink frames swap once a
            // second. At Time.time 4.2 the even 4 picks top_blink1; at 5.9 the odd 5 picks
            // top_blink2.
            case MatchingState.waiting_top:
                mainPanel.texture = waiting_bg;
                textImage.texture = textWaitingPlayer2;
                if (EvenCheck((int)Time.time))
                    smallImage.texture = top_blink1;
                else
                    smallImage.texture = top_blink2;
                break;

            case MatchingState.waiting_bottom:
                mainPanel.texture = waiting_bg;
                textImage.texture = textWaitingPlayer2;
                if (EvenCheck((int)Time.time))
                    smallImage.texture = bottom_blink1;
                else
                    smallImage.texture = bottom_blink2;
                break;

            case MatchingState.waiting_left:
                mainPanel.texture = waiting_bg;
                textImage.texture = textWaitingPlayer2;
                if (EvenCheck((int)Time.time))
                    smallImage.texture = left_blink1;
                else
                    smallImage.texture = left_blink2;
                break;

            case MatchingState.waiting_right:
                mainPanel.texture = waiting_bg;
                textImage.texture = textWaitingPlayer2;
                if (EvenCheck((int)Time.time))
                    smallImage.texture = right_blink1;
                else
                    smallImage.texture = right_blink2;
                break;

            // The free-slot states set no mainPanel texture, so the panel keeps whatever
            // background the previous state left on it.
            case MatchingState.freeslot_ns:
                textImage.texture = textFreeSlot;
                if (EvenCheck((int)Time.time))
                    smallImage.texture = free_slot_blink_ns1;
                else
                    smallImage.texture = free_slot_blink_ns2;
                break;

            case MatchingState.freeslot_ew:
                textImage.texture = textFreeSlot;
                if (EvenCheck((int)Time.time))
                    smallImage.texture = free_slot_blink_ew1;
                else
                    smallImage.texture = free_slot_blink_ew2;
                break;

            case MatchingState.crowded:
                smallImage.texture = crowded;
                textImage.texture = textCrowded;
                mainPanel.texture = crowded_bg;
                break;

            case MatchingState.undefined:
                smallImage.gameObject.SetActive(false);
                mainPanel.gameObject.SetActive(false);
                textImage.gameObject.SetActive(false);
                break;
        }
    }

    bool EvenCheck(int num) {
        return (num % 2 == 0);
    }

    /// <summary>
    /// Only the server derives slot strings from SlotFilling, and clients receive them through the
    /// SyncVars. Every instance copies them into the four label Text components each tick.
    /// </summary>
    void SlotDisplayUpdate() {
        if (isServer) {
            northDisplayText = SlotDisplayUpdateHelper(northDisplayText, slotfill.slotNorth);
            southDisplayText = SlotDisplayUpdateHelper(southDisplayText, slotfill.slotSouth);
            eastDisplayText = SlotDisplayUpdateHelper(eastDisplayText, slotfill.slotEast);
            westDisplayText = SlotDisplayUpdateHelper(westDisplayText, slotfill.slotWest);
        }

        northDisplay.GetComponent<Text>().text = northDisplayText;
        southDisplay.GetComponent<Text>().text = southDisplayText;
        eastDisplay.GetComponent<Text>().text = eastDisplayText;
        westDisplay.GetComponent<Text>().text = westDisplayText;
    }

    /// <summary>
    /// A slot string that is already "playing" is returned unchanged whatever the slot object
    /// holds, so this helper never turns it back into empty or an ID. Otherwise a null slot gives
    /// empty and an occupied slot gives its controller's playerID. For example, "playing" with a
    /// null slotNorth stays "playing", while "x" with a null slotNorth becomes empty.
    /// </summary>
    string SlotDisplayUpdateHelper(string displayText, GameObject slot) {
        if (displayText == "playing")
            return "playing";
        if (slot == null)
            return string.Empty;
        else
            return slot.GetComponent<QueuePlayerController>().playerID;
    }
}
