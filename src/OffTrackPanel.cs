using UnityEngine;
using Vuforia;

/// <summary>
/// Shows its panel while the image target is not tracked.
/// </summary>
public class OffTrackPanel : MonoBehaviour {

	public static OffTrackPanel singleton;
	public GameObject panel;
	public bool showing;

	void Awake () {
		singleton = this;
	}

	void Update () {
		showing = !DefaultTrackableEventHandler.isTracking;
		panel.SetActive (showing);
	}
}
