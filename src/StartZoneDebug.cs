/*
 * Each frame, tints a UI Image by swapping its material according to RotateGame's current start
 * zone: north is green, south blue, east yellow and west red.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StartZoneDebug : MonoBehaviour {

    public Material green;
    public Material yellow;
    public Material blue;
    public Material red;

    private Image img;

    void Start() {
        img = GetComponent<Image>();
    }

    void SetColor() {
        // An unmatched or null zone string hits no case, so the previous material stays in place.
        switch (RotateGame.singleton.startZone) {

            case "north":
            img.material = green;
            break;
            
            case "south":
            img.material = blue;
            break;

            case "east":
            img.material = yellow;
            break;

            case "west":
            img.material = red;
            break;

        }
    }

    /// <summary>
    /// Maps each zone name to a heading in degrees, clockwise from north in steps of 90.
    /// </summary>
    public static Dictionary<string, int> zoneAngles = new Dictionary<string, int> {
        {"north", 0},
        {"east", 90},
        {"south", 180},
        {"west", 270},
    };

	// Update is called once per frame
	void Update () {
        SetColor();
	}
}
