using UnityEngine;

/// <summary>
/// Takes the start zone from the pointer's zone and turns the game about the vertical to face
/// that side of the table.
/// </summary>
public class RotateGame : MonoBehaviour {

	public static RotateGame singleton;
	public string startZone = string.Empty;

	void Awake () {
		singleton = this;
	}

	public void RotateInit () {
		startZone = GameObject.Find ("PlayerInput").GetComponent<NetworkInput> ().GetZone ();
		int angle;
		if (StartZoneDebug.zoneAngles.TryGetValue (startZone, out angle)) {
			transform.rotation = Quaternion.AngleAxis (angle, Vector3.up) * transform.rotation;
		}
	}
}
