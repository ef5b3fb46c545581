/// <summary>
/// Names of the events that Recorder keeps.
/// </summary>
public class EventNames {
	public enum Names { depositBubble }
}
