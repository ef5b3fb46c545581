using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A device's player in the queue: its table side and its device id, synced by the server.
/// </summary>
public class QueuePlayerController : NetworkBehaviour {

	[SyncVar]
	public string zone = string.Empty;
	[SyncVar]
	public string playerID = string.Empty;

	/// <summary>
	/// The property UNET's weaver would make for zone.
	/// </summary>
	public string Networkzone {
		get { return zone; }
		set { zone = value; }
	}

	void Start () {
		if (isLocalPlayer) {
			playerID = SystemInfo.deviceUniqueIdentifier;
		}
	}
}
