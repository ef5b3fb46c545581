using UnityEngine;

/// <summary>
/// Shows the station that the start zone deposits into and hides the other.
/// </summary>
public class FilterPlacement : MonoBehaviour {

	public static FilterPlacement singleton;
	public GameObject microfilter;
	public GameObject reverseOsmosis;

	void Awake () {
		singleton = this;
	}

	public void PlaceFilter () {
		string zone = RotateGame.singleton.startZone;
		microfilter.SetActive (zone == "north" || zone == "west");
		reverseOsmosis.SetActive (zone == "south" || zone == "east");
	}
}
