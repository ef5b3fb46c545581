using UnityEngine;

/// <summary>
/// Takes this device back to the queue (lobby) server.
/// </summary>
public class SceneLoader : MonoBehaviour {

	public static SceneLoader singleton;

	void Awake () {
		singleton = this;
	}

	public void ConnectQueueServer () {
		MyNetMan.singleton.StopClient ();
		MyNetMan.singleton.networkPort = 7777;
		MyNetMan.singleton.StartClient ();
	}
}
