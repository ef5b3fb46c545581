using UnityEngine;

/// <summary>
/// On the pointer: the first bubble its trigger touches is tagged and follows the pointer until
/// BubbleController releases it.
/// </summary>
public class TagBubble : MonoBehaviour {

	public GameObject taggedBubble;

	void OnTriggerEnter (Collider other) {
		if (other.tag == "Bubble" && taggedBubble == null) {
			taggedBubble = other.gameObject;
			taggedBubble.GetComponent<BubbleController> ().controller = this.gameObject;
		}
	}
}
