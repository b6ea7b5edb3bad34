/*
 * Renders the canvas in camera space on the main camera. Its "Scaler" child is scaled by the
 * screen's height/width ratio, relative to 1920/1080.
 */
using UnityEngine;

public class CanvasAdjust : MonoBehaviour {

	// 适配画布
	private Canvas m_camvas;
	
	// 即将刚进入游戏的画布
	private Transform m_Scaler2;
	
	private Transform m_Scaler;
		
	void Start()
	{
		m_camvas = GetComponent<Canvas>();
		m_camvas.renderMode = RenderMode.ScreenSpaceCamera;
		m_camvas.worldCamera = UnityEngine.Camera.main.GetComponent<Camera>();

		try {
			m_Scaler = transform.FindChild("Scaler");
		} catch {
			return;
		}


		if( m_Scaler != null )
		{
			// A 1080x1920 screen gives scale 1, and a 1080x2340 screen gives 2340/1080×0.5625 ≈
			// 1.22.
			m_Scaler.localScale = Vector3.one * (1f * Screen.height / Screen.width / 1920f * 1080f);
		}
	}
}
