/*
 * Moves one bubble during each physics step while the shared timer runs. A bubble with no
 * controller walks its colour's waypoints. A bubble with a controller object is pulled toward it,
 * and one pulled too far away is released and eases back to where it started. When a carried
 * bubble enters a filter station's trigger and the start zone allows that station, it detaches
 * from its controller and logs the deposit. It then scores if its type is in that station's answer
 * list, sets the popup panel number on the game controller and destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; 

public class BubbleController : MonoBehaviour {

	/// <summary>
	/// GetReference writes indices 0 to 3 of both arrays, and does so only while the green array
	/// has length four and its first slot is empty.
	/// </summary>
	public Transform[] greenPatrolPoints;
	public Transform[] purplePatrolPoints;
	public float autoMoveSpeed;
	public GameObject controller;
	public string choices;
	/// <summary>
	/// Start forces this to 1; score adds 2 and resets it to 1 whenever it is above 1.
	/// </summary>
	public int scoreValue;

	private int additionalScoreValue;
	private float maxSpeed = 5;
	private Vector3 input;
	/// <summary>
	/// Recorded in Start; a released bubble lerps back to this point.
	/// </summary>
	private Vector3 spawn;

	/// <summary>
	/// Index into the patrol array of the set colour flag; it only grows and stops at the last
	/// waypoint, so the bubble parks there.
	/// </summary>
	[SerializeField] private int currentPoint;
	/// <summary>
	/// If both flags are set, MoveInWaypoint steps toward both paths in one tick using the same
	/// index.
	/// </summary>
	[SerializeField] private bool isPurple;
	[SerializeField] private bool isGreen;

	/// <summary>
	/// Stays -1 unless Start finds a SphereCollider; with -1 the waypoint arrival test never
	/// passes, because a distance is never negative.
	/// </summary>
	public float colRadius = -1;
    private GameObject mainCamera;
    private GameObject carriedObject;
    private bool carrying;
    public float speed = 5f;
    public bool dropped = false;
 	public float distance;
 	public float smooth;
 	/// <summary>
 	/// MoveToPoint releases the bubble beyond this distance from the controller; two fifths of it
 	/// (4 at the default 10) switches the cursor to spill.
 	/// </summary>
 	public float dropThreshold = 10;
 	/// <summary>
 	/// Scaling by zeroY drops the y component, and adding shiftUp then pins the height at 4, so
 	/// carried and returned bubbles stay on one plane.
 	/// </summary>
 	private Vector3 zeroY = new Vector3 (1, 0, 1);
 	private Vector3 shiftUp = new Vector3 (0, 4, 0);

	/// <summary>
	/// A bubble type counts as correct at the reverse osmosis station if it is listed in ro_ans,
	/// and at the microfilter station if it is in mf_ans.
	/// </summary>
	public static List<string> ro_ans = new List<string>{"Bacteria", "Virus", "Chemical"};
	public static List<string> mf_ans = new List<string>{"Leaf", "Sand", "Hair"};

	private void GetReference() {
		// Called every FixedUpdate but searches only while green slot zero is null, so once that
		// slot is filled the search is skipped; unmatched waypoint names are ignored.
		if (greenPatrolPoints.Length == 4 && greenPatrolPoints[0] == null) {
			GameObject[] waypoints = GameObject.FindGameObjectsWithTag("Waypoint");
			for (int i = 0; i < waypoints.Length; i ++) {
				switch (waypoints[i].name) {
					case "gPoint1": {
						greenPatrolPoints [0] = waypoints [i].transform;
						break;
					}
					case "gPoint2": {
						greenPatrolPoints [1] = waypoints [i].transform;
						break;
					}
					case "gPoint3": {
						greenPatrolPoints [2] = waypoints [i].transform;
						break;
					}
					case "gPoint4": {
						greenPatrolPoints [3] = waypoints [i].transform;
						break;
					}
					case "pPoint1": {
						purplePatrolPoints [0] = waypoints [i].transform;
						break;
					}
					case "pPoint2": {
						purplePatrolPoints [1] = waypoints [i].transform;
						break;
					}
					case "pPoint3": {
						purplePatrolPoints [2] = waypoints [i].transform;
						break;
					}
					case "pPoint4": {
						purplePatrolPoints [3] = waypoints [i].transform;
						break;
					}
				}
			}
		}
	}

	// Use this for initialization
	void Start () {
		this.spawn = this.transform.position;
		this.mainCamera = GameObject.FindWithTag("MainCamera");
		SphereCollider sphere = GetComponent<SphereCollider> ();
		if (sphere != null) {
			colRadius = sphere.radius;
		}
		// Overwrites any inspector values for autoMoveSpeed and scoreValue.
		autoMoveSpeed = 20;
		scoreValue = 1;
	}

	void FixedUpdate() {
		GetReference ();
		// Nothing moves before the timer starts or after it ends; returning to spawn takes
		// priority over being carried, and being carried over patrolling.
		if (Timer.singleton.timerStarted && Timer.singleton.timerEnded == false) {

			if (dropped) {
				float distToSpawn = Vector3.Distance (this.transform.position, spawn);
				// Lerp closes a fraction of the gap per tick (speed 5 with a 0.02 s step gives
				// 0.3), so the bubble only nears spawn, and the 0.05 cutoff ends the return and
				// re-pins the height.
				if (distToSpawn > 0.05f) {
					this.transform.position = Vector3.Lerp (this.transform.position, spawn, Time.deltaTime * speed * 3);
				} else {
					this.transform.position = Vector3.Scale (this.transform.position, zeroY) + shiftUp;
					dropped = false;
				}
			} else if (controller != null) { //tagged 
				MoveToPoint ();
			} else { //auto control
				MoveInWaypoint();
			}
		}
	}

	void MoveInWaypoint() {
		if (isGreen == true) {
			this.transform.position = Vector3.MoveTowards (this.transform.position, greenPatrolPoints [currentPoint].position, autoMoveSpeed * Time.deltaTime);
			// Advances to the next waypoint once within a fraction of the collider radius, never
			// past the last index.
			if (Vector3.Distance (transform.position, greenPatrolPoints [currentPoint].position) < colRadius * 0.005 && currentPoint < greenPatrolPoints.Length - 1) {
				currentPoint++;
			}
		}
		if (isPurple == true) {         
			this.transform.position = Vector3.MoveTowards (this.transform.position, purplePatrolPoints [currentPoint].position, autoMoveSpeed * Time.deltaTime);
			if (Vector3.Distance (transform.position, purplePatrolPoints [currentPoint].position) < colRadius * 0.05 && currentPoint < purplePatrolPoints.Length - 1) {
				currentPoint++;
			}
		}
	}

	void MoveToPoint() {
		float distToController = Vector3.Distance (this.transform.position, controller.transform.position);
		// Past dropThreshold the link is cleared on both sides, the controller's TagBubble
		// reference first, and the bubble is flagged to return to spawn.
		if (distToController > dropThreshold) {
			TagBubble tagBubble = controller.GetComponent<TagBubble>();
			tagBubble.taggedBubble = null;
			controller = null;
			dropped = true; 
			CursorManager.singleton.SwitchState(CursorManager.CursorStates.neutral);
			return;
		}

		// Within colRadius times 0.05 (0.5 for a radius of 10), the bubble stays put and the
		// cursor state is left unchanged.
		if (distToController > colRadius * 0.05) { //if distance too far
			// At the default threshold, 4 to 10 units away shows spill and anything closer shows
			// captured; the string check skips re-entering spill when the cursor is already
			// spilling.
			if (distToController > dropThreshold * 2 / 5) {
				if (CursorManager.singleton.cursorStateStr != "spill") {
					CursorManager.singleton.SwitchState (CursorManager.CursorStates.spill);
				}
			} else {
				CursorManager.singleton.SwitchState (CursorManager.CursorStates.captured);
			}
			this.transform.position = Vector3.Lerp (this.transform.position, controller.transform.position, Time.deltaTime*speed);
			this.transform.position = Vector3.Scale(this.transform.position, zeroY) + shiftUp;
		}
	}

	IEnumerator DelayedStopSpillAnimation() {
		yield return new WaitForSeconds (1.5f);
		CursorManager.singleton.SwitchState (CursorManager.CursorStates.captured);	
	}

	void OnTriggerEnter(Collider other) {
		// Deposits count only while the bubble is carried. Microfilter accepts for start zones
		// north or west, reverse osmosis for south or east; entering the other station's trigger
		// does nothing.
		if (other.transform.tag == "Microfilter" && controller != null) {
			if (RotateGame.singleton.startZone == "north" || RotateGame.singleton.startZone == "west")
			{
                controller.GetComponent<TagBubble>().taggedBubble = null;
                controller = null;
                CursorManager.singleton.SwitchState(CursorManager.CursorStates.neutral);
                Recorder.singleton.LogEventName(EventNames.Names.depositBubble, this.gameObject.name);
                m_cases();
			}
        }

		if (other.transform.tag == "Reverse Osmosis" && controller != null) {
			if (RotateGame.singleton.startZone == "south" || RotateGame.singleton.startZone == "east")
			{
				controller.GetComponent<TagBubble>().taggedBubble = null;
				controller = null;
				CursorManager.singleton.SwitchState (CursorManager.CursorStates.neutral);
				Recorder.singleton.LogEventName(EventNames.Names.depositBubble, this.gameObject.name);
				r_cases();
			}
        }
    }

	void setExtraNum() {
		string choiceName = this.gameObject.name;
		switch (choiceName) {
			case "Bacteria":
				GameController.singleton.extraNum = 1;
				break;
			case "Virus":
				GameController.singleton.extraNum = 2;
				break;
			case "Chemical":
				GameController.singleton.extraNum = 3;
				break;
			case "Leaf":
				GameController.singleton.extraNum = 4;
				break;
			case "Sand":
				GameController.singleton.extraNum = 5;
				break;
			case "Hair":
				GameController.singleton.extraNum = 6;
				break;
		}
	}

	void m_cases() //microfilter station
	{

		// RetrieveTypeName keeps the text before the first space, so a name like "Leaf 2" is
		// checked as "Leaf".
		computeScore ("m", BubbleSpawn.RetrieveTypeName(this.gameObject.name));
        Debug.Log("m Comp scre " + this.gameObject.name);
        // Must follow computeScore, because setPopupPanelNum destroys this game object.
        setPopupPanelNum ("m");

        GameController.singleton.StartDelayedHide();
    }

    void r_cases() //osmosis
    {

        computeScore("r", BubbleSpawn.RetrieveTypeName(this.gameObject.name));
        Debug.Log("r sComp scre " + this.gameObject.name);
        setPopupPanelNum("r");

        GameController.singleton.StartDelayedHide();
    }

	void computeScore(string mode, string choice)
	{
		// Wrong answers add nothing to the score.
		if (answerCheck (mode, choice)) {
			score(mode);
		}
	}

	bool answerCheck(string mode, string choice)
	{
		switch (mode) {
			case "m":
				return mf_ans.Contains(choice);
			case "r":
				return ro_ans.Contains(choice);
			default:
				return false;
		}
	}

	void score(string mode)
	{
		Debug.Log(mode);
		Debug.Log(scoreValue);

		// A scoreValue of 3, for example, adds 2 points and drops back to 1, so later deposits add
		// 1.
		if (scoreValue <= 1) {
			GameController.singleton.AddScore(scoreValue);
		} else {
			GameController.singleton.AddScore(2); //mistake reset
			scoreValue = 1;
		}
	}

	void setPopupPanelNum(string mode)
	{
		string choice = BubbleSpawn.RetrieveTypeName(this.gameObject.name);

		// A correct deposit gives panel 1 to 6 by type, and a wrong one gives that type's number
		// plus 6. Any other name leaves the panel number unchanged, but the bubble is still
		// destroyed and counted.
		switch (choice) {
			case "Bacteria":
				if (answerCheck(mode, choice)) {
					GameController.singleton.popupPanelNum = 1;
				} else {
					GameController.singleton.popupPanelNum = 7;
				}
				break;
			case "Virus":
				if (answerCheck(mode, choice)) {
					GameController.singleton.popupPanelNum = 2;
				} else {
					GameController.singleton.popupPanelNum = 8;
				}
				break;
			case "Chemical":
				if (answerCheck(mode, choice)) {
					GameController.singleton.popupPanelNum = 3;
				} else {
					GameController.singleton.popupPanelNum = 9;
				}
				break;
			case "Leaf":
				if (answerCheck(mode, choice)) {
					GameController.singleton.popupPanelNum = 4;
				} else {
					GameController.singleton.popupPanelNum = 10;
				}
				break;
			case "Sand":
				if (answerCheck(mode, choice)) {
					GameController.singleton.popupPanelNum = 5;
				} else {
					GameController.singleton.popupPanelNum = 11;
				}
				break;
			case "Hair":
				if (answerCheck(mode, choice)) {
					GameController.singleton.popupPanelNum = 6;
				} else {
					GameController.singleton.popupPanelNum = 12;
				}
				break;
		}
		// Unity destroys the object after the current frame, so the counter increment below still
		// runs.
		Destroy (this.gameObject);
		GameController.singleton.destroyCount++;
	}
}
