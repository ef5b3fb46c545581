using UnityEngine;
using UnityEngine.UI;

public class DebugScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		GameObject playerInputClone = GameObject.Find ("PlayerInput(Clone)");
		if (playerInputClone != null) {
			// Uses the clone that a network spawn creates and shows its zone in this object's
			// Text.
			NetworkInput networkInput = GameObject.Find ("PlayerInput(Clone)").GetComponent<NetworkInput> ();
			GetComponent<Text> ().text = networkInput.GetZone ();
		}
	}
}
