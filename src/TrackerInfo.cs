using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps, for each trackable, whether it is tracked and the last camera pose reported for it.
/// </summary>
public class TrackerInfo : MonoBehaviour {

	public class TrackableState {
		public bool tracked;
		public Vector3 cameraPosition;
		public Quaternion cameraRotation;
	}

	public static TrackerInfo Instance;
	/// <summary>
	/// Seconds between two camera pose reports while a trackable is tracked.
	/// </summary>
	public float UpdatePeriod = 0.5f;
	public Dictionary<string, TrackableState> trackables = new Dictionary<string, TrackableState> ();

	void Awake () {
		Instance = this;
	}

	public void OnAddTrackable (string name) {
		if (!trackables.ContainsKey (name)) {
			trackables [name] = new TrackableState ();
		}
	}

	public void OnTrackableFound (string name, Vector3 cameraPosition, Quaternion cameraRotation) {
		OnAddTrackable (name);
		trackables [name].tracked = true;
		trackables [name].cameraPosition = cameraPosition;
		trackables [name].cameraRotation = cameraRotation;
	}

	public void OnTrackableLost (string name) {
		OnAddTrackable (name);
		trackables [name].tracked = false;
	}
}
