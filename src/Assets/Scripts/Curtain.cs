/*
 * Rescales the object once at startup so it fits the screen's aspect ratio against a 9:16 layout.
 */
using UnityEngine;

public class Curtain : MonoBehaviour {

	// Use this for initialization
	void Start () {
        Vector2 scale = transform.localScale;
        float width2Height = (float)Screen.width / Screen.height;
        scale.x *= width2Height / (9F / 16F);
        if (width2Height > 0.62F)
        {
            // Caps the width gain at aspect 0.62.
            scale.x /= width2Height / 0.62F;
        }
        scale.y /= Screen.height / 1920F / (Screen.width / 1080F);
        transform.localScale = scale;
    }
}
