/*
 * Shrinks or grows the main orthographic camera's size so the scene fits screens whose
 * width-to-height ratio differs from 9:16.
 */
using UnityEngine;

public class CameraAdjust : MonoBehaviour {

	void Awake () {
		float ratio = 1f * Screen.width / Screen.height;
		
		// 0.5625 is 9/16. At ratio 0.75 the size is divided by 1.333, so it becomes 0.75 of the
		// original.
		UnityEngine.Camera.main.GetComponent<Camera>().orthographicSize /= (ratio / 0.5625f);
		
		if( ratio > 0.62f )
		{
			UnityEngine.Camera.main.GetComponent<Camera>().orthographicSize *= ( ratio / 0.62f );
		}
	}
}
