using UnityEngine;
using Vuforia;

/// <summary>
/// Every 0.2 s this object parents itself under the image target and re-parents all bubbles under
/// itself, so they follow the tracked image.
/// </summary>
public class BubbleGroup : MonoBehaviour {
	
	private static BubbleGroup singleton;
	private GameObject imageTarget;
	private GameObject[] bubbleCache;

	private float period = 0.2f;
	private float elapsedTime;

	// Use this for initialization
	void Start ()
	{
		singleton = this;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (singleton == null) {
			singleton = this;
		}
		// The loop runs on the stored singleton, not on this instance, so with several copies the
		// stored one runs once per copy each frame.
		singleton.PeriodicLoop ();
	}

	void GetRef() {
		if (imageTarget == null) {
			imageTarget = GameObject.Find ("ImageTarget");
		}
	}

	void AttachImageTarget() {
		if (imageTarget != null) {
			this.transform.parent = imageTarget.transform;
			this.transform.localPosition = Vector3.zero;
		}
	}

	void FindBubble() {
		bubbleCache = GameObject.FindGameObjectsWithTag ("Bubble");
		for (int i = 0; i < bubbleCache.Length; i ++) {
			BubbleOperation (bubbleCache[i]);
		}
	}

	void BubbleOperation(GameObject g) {
		g.transform.parent = this.transform; //attach bubble to this bubble group

		// Renderers are only ever disabled here, so showing bubbles again must be done elsewhere.
		if (!DefaultTrackableEventHandler.isTracking) { //if image target not being detected, then it should be hidden
			RecursiveHide(g);
		}
	}

	void RecursiveHide(GameObject g) { //use recursive search to disable static mesh
		Renderer[] rends = g.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < rends.Length; i ++) {
			rends[i].enabled = false;
		}
	}

	public void PeriodicLoop()
	{
		//Count the time elapsed since the last call.  If the time exceeds the period, we're good to go.  Make sure
		//you subtract the period, so we don't lose any fractions of time that have accumulated.
		elapsedTime += Time.deltaTime;
		if (elapsedTime > period)
		{
			// Subtracting rather than resetting keeps leftover time. With period 0.2 and elapsed
			// 0.23, the next count starts at 0.03.
			elapsedTime -= period;

			MainTask();
		}
	}


	public void MainTask ()
	{
		GetRef ();

		AttachImageTarget ();

		FindBubble ();
	}
}
