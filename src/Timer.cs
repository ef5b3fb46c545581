using UnityEngine;

/// <summary>
/// Round timer: StartTimer starts a round of duration seconds, and Update sets timerEnded once it
/// is up.
/// </summary>
public class Timer : MonoBehaviour {

	public static Timer singleton;
	public float duration = 60;
	public bool timerStarted;
	public bool timerEnded;

	private float startTime;

	void Awake () {
		singleton = this;
	}

	public void StartTimer () {
		startTime = Time.time;
		timerStarted = true;
		timerEnded = false;
	}

	void Update () {
		if (timerStarted && !timerEnded && Time.time - startTime >= duration) {
			timerEnded = true;
		}
	}
}
