using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the game's events in order, each with the time it happened.
/// </summary>
public class Recorder : MonoBehaviour {

	public class Entry {
		public float time;
		public EventNames.Names name;
		public string detail;
	}

	public static Recorder singleton;
	public List<Entry> entries = new List<Entry> ();

	void Awake () {
		singleton = this;
	}

	public void LogEventName (EventNames.Names name, string detail) {
		entries.Add (new Entry { time = Time.time, name = name, detail = detail });
		Debug.Log (Time.time + " " + name + " " + detail);
	}
}
