using UnityEngine;
using System.Collections;

/// <summary>
/// Keeps the score and shows the popup panel that explains the last deposit.
/// </summary>
public class GameController : MonoBehaviour {

	public static GameController singleton;
	public int score;
	public int extraNum;
	public int popupPanelNum;
	public int destroyCount;
	/// <summary>
	/// Panels 1 to 12, in the order of popupPanelNum.
	/// </summary>
	public GameObject[] popupPanels;
	public float hideDelay = 3;

	void Awake () {
		singleton = this;
	}

	public void AddScore (int value) {
		score += value;
	}

	public void StartDelayedHide () {
		StartCoroutine (DelayedHide (popupPanels [popupPanelNum - 1]));
	}

	IEnumerator DelayedHide (GameObject panel) {
		panel.SetActive (true);
		yield return new WaitForSeconds (hideDelay);
		panel.SetActive (false);
	}
}
