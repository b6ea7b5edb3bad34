/*
 * Renders the canvas in camera space on the main camera. The "Scaler" child is resized to a fixed
 * width with a height following the screen aspect.
 */
using UnityEngine;

public class CanvasAdjust2 : MonoBehaviour {

	
	// 适配画布
	private Canvas m_camvas;
	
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
			RectTransform rect = m_Scaler.GetComponent<RectTransform>();
			
			// A 1080x1920 screen gives height 2730; taller screens grow it proportionally.
			rect.sizeDelta = new Vector2(1536f, (1f * Screen.height / Screen.width / 1920f * 1080f * 2730));
		}
	}
}
