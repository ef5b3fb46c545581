using UnityEngine;

/// <summary>
/// Marks what DragV2 may pick up.
/// </summary>
public class Pickupable : MonoBehaviour {
}
