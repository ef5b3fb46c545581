/*
 * Assigns the four table-side slots from the positions of the player cameras on every physics
 * tick. For each zone, FilterPlayersByZone briefly reparents every camera under the Anchors object
 * to read its position in anchor space. It classifies the camera by its dominant horizontal axis,
 * then returns it to the AR camera's origin. The first camera found in a zone fills that slot,
 * which SlotDisplay reads on the server, and the zone name is pushed to a player object through
 * SetPlayerZone.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Vuforia;
using UnityEngine.Networking;

public class SlotFilling : MonoBehaviour {
    //update these variables to fill player slots
    public GameObject slotNorth, slotSouth, slotEast, slotWest;

    //update this way points
    //north is top of the desk
    //south is bottom
    //east is right
    //west is left
    public GameObject north, south, east, west;

    //track players in the scene
    GameObject anchors;
    GameObject arCamera;
    [SerializeField]
    private GameObject[] playerCams;
    [SerializeField]
    private GameObject[] players;

    /// <summary>
    /// The names match the zone strings SlotDisplay switches on, because SetPlayerZone stores
    /// zone.ToString(), for example "north".
    /// </summary>
    public enum Zone { north, south, east, west, undefined };

    /// <summary>
    /// Finds objects by name and tag only once, so cameras or players created later are not
    /// classified.
    /// </summary>
    void Start() {
        anchors = GameObject.Find("Anchors");
        arCamera = GameObject.Find("ARCamera");
        playerCams = GameObject.FindGameObjectsWithTag("PlayerCam");
        players = GameObject.FindGameObjectsWithTag("Player");
    }

    void FixedUpdate() {
        ProcessDirections(playerCams);
    }

    /// <summary>
    /// Zones are handled in the order north, south, east, west, so each camera is reparented four
    /// times per tick. Each zone that has a camera calls SetPlayerZone on players[0], so after the
    /// pass players[0] holds the last such zone in that order.
    /// </summary>
    void ProcessDirections(GameObject[] playerCams) {
        //Processes playerCams and assigns slots based on their position relative
        //to reference game objects placed on the table

        //NORTH
        GameObject[] northPlayers = FilterPlayersByZone(playerCams, Zone.north);
        if (northPlayers.Length > 0) {
            slotNorth = northPlayers[0];
            SetPlayerZone(players[0], Zone.north);
        } else
            slotNorth = null;

        //SOUTH
        GameObject[] southPlayers = FilterPlayersByZone(playerCams, Zone.south);
        if (southPlayers.Length > 0) {
            slotSouth = southPlayers[0];
            SetPlayerZone(players[0], Zone.south);
        } else
            slotSouth = null;

        //EAST
        GameObject[] eastPlayers = FilterPlayersByZone(playerCams, Zone.east);
        if (eastPlayers.Length > 0) {
            slotEast = eastPlayers[0];
            SetPlayerZone(players[0], Zone.east);
        } else
            slotEast = null;

        //WEST
        GameObject[] westPlayers = FilterPlayersByZone(playerCams, Zone.west);
        if (westPlayers.Length > 0) {
            slotWest = westPlayers[0];
            SetPlayerZone(players[0], Zone.west);
        } else
            slotWest = null;
    }

    /// <summary>
    /// Maps one of the four waypoint objects to its Zone by reference; any other object gives
    /// undefined.
    /// </summary>
    Zone GetZone(GameObject target) {
        if (target == north)
            return Zone.north;

        if (target == south)
            return Zone.south;

        if (target == east)
            return Zone.east;

        if (target == west)
            return Zone.west;

        return Zone.undefined;
    }

    GameObject FindNearestPlayer(GameObject[] mPlayers, GameObject target) {
        Zone z = GetZone(target);
        mPlayers = FilterPlayersByZone(mPlayers, z);
        GameObject result = null;
        if (target != null && mPlayers.Length > 0) {
            float closestPlayer = float.PositiveInfinity;
            for (int i = 0; i < mPlayers.Length; i++) {
                bool isTracking = DefaultTrackableEventHandler.isTracking;
                if (isTracking) { //only players tracked
                    float dist = Vector3.Distance(mPlayers[i].transform.position, target.transform.position);
                    if (dist < closestPlayer) {
                        result = mPlayers[i];
                        closestPlayer = dist;
                    }
                }
            }
        }
        SetPlayerZone(players[0], z);
        return result;
    }

    /// <summary>
    /// A QueuePlayerController takes precedence and receives the zone name as a string. Otherwise a
    /// NetworkInput receives the enum value, and an object with neither component is left
    /// unchanged.
    /// </summary>
    void SetPlayerZone(GameObject player, Zone zone) {
        QueuePlayerController qpScript = player.GetComponent<QueuePlayerController>();
        if (qpScript != null)
            qpScript.Networkzone = zone.ToString();
        else {
            NetworkInput niScript = player.GetComponent<NetworkInput>();
            if(niScript != null)
                niScript.SetZone(zone);
        }
    }

    /// <summary>
    /// Returns null for undefined rather than an empty array. Setting transform.parent keeps the
    /// world position, so after reparenting, localPosition is the camera's offset from Anchors.
    /// </summary>
    GameObject[] FilterPlayersByZone(GameObject[] players, Zone zone) {
        if (zone == Zone.undefined)
            return null;

        List<GameObject> result = new List<GameObject>();

        for (int i = 0; i < players.Length; i++) {
            //translate playercam position back to anchors
            players[i].transform.parent = anchors.transform;
            Vector3 localposition = players[i].transform.localPosition;

            switch (zone) {
                case Zone.north:
                    // A tie between |z| and |x| goes to north/south, because east/west need |x|
                    // strictly larger. A 0.05 band around the anchor excludes cameras near the
                    // centre. For example, local (0.2, 0, 0.3) is north, (0.3, 0, 0.2) is east,
                    // and (0.01, 0, 0.04) is in no zone.
                    if (Mathf.Abs(localposition.z) >= Mathf.Abs(localposition.x)) {
                        if (localposition.z > 0.05)
                            result.Add(players[i]);
                    }
                    break;

                case Zone.south:
                    if (Mathf.Abs(localposition.z) >= Mathf.Abs(localposition.x)) {
                        if (localposition.z < -0.05)
                            result.Add(players[i]);
                    }
                    break;

                case Zone.east:
                    if (Mathf.Abs(localposition.x) > Mathf.Abs(localposition.z)) {
                        if (localposition.x > 0.05)
                            result.Add(players[i]);
                    }
                    break;

                case Zone.west:
                    if (Mathf.Abs(localposition.x) > Mathf.Abs(localposition.z)) {
                        if (localposition.x < -0.05)
                            result.Add(players[i]);
                    }
                    break;

                default:
                    break; //shouldn't get here anyway as checked earlier
            }

            //return playercam to arcamera local 0;
            players[i].transform.parent = arCamera.transform;
            players[i].transform.localPosition = Vector3.zero;
        }
        return result.ToArray();
    }
}
