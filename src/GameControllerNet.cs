using UnityEngine;

/// <summary>
/// Shows and hides the start panel and the end panel when the servers say so.
/// </summary>
public class GameControllerNet : MonoBehaviour {

	public static GameControllerNet singleton;
	public GameObject startPanel;
	public GameObject endPanel;

	void Awake () {
		singleton = this;
	}

	public void hide_start () {
		startPanel.SetActive (false);
	}

	public void show_start () {
		startPanel.SetActive (true);
	}

	public void hide_end () {
		endPanel.SetActive (false);
	}
}
