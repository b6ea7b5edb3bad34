/*
 * Switches the canvas to world space and assigns the main camera as its event camera.
 */
using UnityEngine;

public class CanvasAdjust3 : MonoBehaviour {
	
	// 适配画布
	private Canvas m_camvas;
	
	void Start()
	{
		m_camvas = GetComponent<Canvas>();
		m_camvas.renderMode = RenderMode.WorldSpace;
		m_camvas.worldCamera = UnityEngine.Camera.main.GetComponent<Camera>();
	}
	
	void Update()
	{
	}
}
