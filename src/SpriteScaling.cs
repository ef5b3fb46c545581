/*
 * Sizes a RawImage's RectTransform as fractions of the screen every frame. It either stretches to
 * both fractions or, with keepAspect, fits one dimension and derives the other from the texture
 * aspect ratio measured in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

public class SpriteScaling : MonoBehaviour {
	public bool keepAspect;
	public float widthProportion, heightProportion;
	float aspectRatio, screenAspectRatio;
	RawImage img;
	int textureWidth, textureHeight;
	RectTransform localRect;

    // Use this for initialization
    void Start () {
        GetImageAspectRatio();
    }

	/// <summary>
	/// Runs only from Start, so aspectRatio reflects the texture assigned at that time; with no
	/// texture it stays 0 and KeepAspectRatio changes nothing.
	/// </summary>
	void GetImageAspectRatio(){
		
		if (localRect == null)
			localRect = this.GetComponent<RectTransform> ();

		img = this.GetComponent<RawImage> ();
		if (localRect != null && img != null && img.texture != null) {
			if (textureWidth != img.texture.width || textureHeight != img.texture.height) {
				if (img.texture != null)
					aspectRatio = ((float)img.texture.width) / (float)img.texture.height;
				else
					aspectRatio = 0;
			}
			screenAspectRatio = (float)Screen.width / ((float)Screen.height);
		}
	}

	// Update is called once per frame
	void Update () {
        
        ValueClamp ();
		if (keepAspect) {
			KeepAspectRatio ();
		} else
			Scale ();
	}

	void KeepAspectRatio(){
		
		if (aspectRatio != 0) {
			// A texture narrower than the screen is sized by height, a wider one by width. For
			// example, 512x256 (2.0) on 1920x1080 (1.78) with widthProportion 0.5 gives 960 by
			// 480.
			if (aspectRatio < screenAspectRatio) {
				float height = Screen.height * heightProportion;			//height
				float width = height * aspectRatio;	//width
				localRect.sizeDelta = new Vector2 (width, height);
			} else {
				float width = Screen.width * widthProportion;						//width
				float height = width / aspectRatio;	//height
				localRect.sizeDelta = new Vector2 (width, height);
			}
		} else {
		}
	}

	void ValueClamp(){
		widthProportion = Mathf.Clamp (widthProportion, 0, 1);
		heightProportion = Mathf.Clamp (heightProportion, 0, 1);
	}

	void Scale(){
		localRect.sizeDelta = new Vector2 (Screen.width * widthProportion, Screen.height * heightProportion);
	}
}
