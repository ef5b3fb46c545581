/*
 * Flip-book animation on a RawImage. Update adds up elapsed time, and each time a full period has
 * passed it advances frameIndex and shows that entry of frames. fps and period are kept as
 * reciprocals, and fps is reapplied every Update so Inspector edits take effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteAnimation : MonoBehaviour {
	public Texture[] frames;
	RawImage img;
	public int frameIndex;
	public bool playing;
	public bool loop;
	float period;
	public float fps;
	float elapsedTime;

	// Use this for initialization
	void Start () {
		frameIndex = 0;
		img = this.GetComponent<RawImage>();

		if (fps != 0)
			SetFPS (fps);
		else
			SetFPS (1.0f);
		
	}

	/// <summary>
	/// Zero is rejected and both values are left as they were; otherwise fps becomes 1/period, so a
	/// period of 0.25 gives fps 4.
	/// </summary>
	public void SetPeriod(float period){
		if (period == 0) {
			Debug.LogWarning ("Cannot set 0 to period in SpriteAnimation, value ignored");
			return;
		}
		this.period = period;
		fps = 1.0f / period;
	}

	public void SetFPS(float fps){
		if (fps == 0) {
			Debug.LogWarning ("Cannot set 0 to fps in SpriteAnimation, value ignored");
			return;
		}
		this.fps = fps;
		this.period = 1.0f / fps;
	}

	// Update is called once per frame
	void Update () {
		SetFPS (fps);
		PeriodicLoop ();
	}

	void StartPlaying(){
		playing = true;
		frameIndex = 0;
		UpdateTexture ();
	}

	void StopPlaying(){
		playing = false;
		frameIndex = 0;
		UpdateTexture ();
	}

	/// <summary>
	/// Subtracting the period keeps the remainder so timing does not drift, but at most one frame
	/// advances per Update.
	/// </summary>
	void PeriodicLoop(){
		elapsedTime += Time.deltaTime;
		if (elapsedTime > period) {
			elapsedTime -= period;
			SwitchFrame ();
		}
	}

	/// <summary>
	/// Past the last frame, a looping animation wraps to frame 0. A non-looping one clears playing,
	/// and UpdateTexture's bounds check leaves the last texture shown.
	/// </summary>
	void SwitchFrame(){
		frameIndex++;
		if (frameIndex >= frames.Length) {
			if (loop == false)
				playing = false;
			else
				frameIndex = 0;
		}
			
			UpdateTexture ();
	}

	void UpdateTexture(){
		if(frameIndex < frames.Length)
			img.texture = frames [frameIndex];
	}
}
