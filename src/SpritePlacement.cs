/*
 * Pins a UI element to a point given as fractions of the screen size, recomputed every frame so it
 * follows resolution changes.
 */
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

public class SpritePlacement : MonoBehaviour {
    public float widthPlacement, heightPlacement;
    private RectTransform localRect;
    private Vector2 placement;

    // Use this for initialization
    void Start () {
        localRect = GetComponent<RectTransform>();

        ValueClamp();
    }

    void ValueClamp() {
        widthPlacement = Mathf.Clamp(widthPlacement, 0, 1);
        heightPlacement = Mathf.Clamp(heightPlacement, 0, 1);
    }

    // Update is called once per frame
    void Placement () {
        // For example, fractions 0.5 and 0.25 on a 1920x1080 screen place the RectTransform at
        // (960, 270).
        float x = Screen.width * widthPlacement;
        float y = Screen.height * heightPlacement;
        placement = new Vector2(x, y);
        localRect.position = placement;
	}

    void Update () {
        ValueClamp();
        Placement();
    }
}
