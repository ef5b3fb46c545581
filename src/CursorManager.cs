/*
 * Keeps the cursor's animation state as a string and drives a SpriteAnimation from it. SwitchState
 * sets frames, looping, playback and frame rate for a state and records its name. Every physics
 * step re-applies the state parsed from that string, so writing cursorStateStr directly also
 * changes the animation.
 */
using UnityEngine;

public class CursorManager : MonoBehaviour {

	public enum CursorStates {capturing, spill, neutral, captured}
	public static CursorManager singleton;
	public string cursorStateStr;
	public Texture[] captureFrames;
	public Texture[] spillingFrames;
	public Texture[] neutralFrames;
	public Texture[] capturedFrames;
	public SpriteAnimation spriteAnim;

	// Use this for initialization
	void Start () {
		SwitchState (CursorStates.neutral);
		singleton = this;
	}

	void SetStateString(string state) {
		this.cursorStateStr = state;
	}

	/// <summary>
	/// Frame rate rises by state: capturing 2, spill 6, captured 10; neutral stops playback at 1
	/// fps without setting loop.
	/// </summary>
	public void SwitchState(CursorStates state) {
		switch (state) {
		case CursorStates.capturing:
			SetStateString (state.ToString ());
			spriteAnim.frames = captureFrames;
			spriteAnim.playing = true;
			spriteAnim.loop = true;
			spriteAnim.SetFPS (2);
			break;
		case CursorStates.spill:
			SetStateString (state.ToString ());
			spriteAnim.frames = spillingFrames;
			spriteAnim.playing = true;
			spriteAnim.loop = true;
			spriteAnim.SetFPS (6);
			break;
		case CursorStates.captured:
			SetStateString (state.ToString ());
			spriteAnim.frames = capturedFrames;
			spriteAnim.playing = true;
			spriteAnim.loop = true;
			spriteAnim.SetFPS (10);
			break;
		default:
			SetStateString("neutral");
			spriteAnim.frames = neutralFrames;
			spriteAnim.playing = false;
			spriteAnim.SetFPS (1);
			break;
		}
	}

	/// <summary>
	/// Accepts "capture" as another name for capturing; any unrecognised string falls back to
	/// neutral.
	/// </summary>
	CursorStates StringToState(string str) {
		switch (str) {
		case "capture":
		case "capturing":
			return CursorStates.capturing;
		case "spill":
			return CursorStates.spill;
		case "captured":
			return CursorStates.captured;
		case "neutral":
			return CursorStates.neutral;
		default:
			return CursorStates.neutral;
		}
	}

	/// <summary>
	/// Runs every physics step even when the state is unchanged, so the animation settings are
	/// reset each time.
	/// </summary>
	void FixedUpdate() {
		SwitchState (StringToState (cursorStateStr));
	}
}
