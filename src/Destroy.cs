using UnityEngine;

public class Destroy : MonoBehaviour {
    public float lifetime;
	// Use this for initialization
    void Start()
    {
        // Removes the object after lifetime seconds. Zero removes it at the end of this frame.
        Destroy(this.gameObject, lifetime);
    }
}
