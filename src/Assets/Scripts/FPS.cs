/*
 * Counts frames over windows of f_UpdateInterval real-time seconds and shows the average rate in a
 * UI Text.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
	public float f_UpdateInterval = 0.5f;
	private float f_LastInterval;
	private int i_Frames = 0;
	private float f_Fps;
	private UnityEngine.UI.Text m_text;
	void Start()
	{
		f_LastInterval = Time.realtimeSinceStartup;
		i_Frames = 0;

		m_text = GetComponent<UnityEngine.UI.Text>();
	}

	private void Update()
	{
		++i_Frames;

		if (Time.realtimeSinceStartup > f_LastInterval + f_UpdateInterval)
		{
			// For example, 30 frames over 0.51 s gives 58.82; the text shows 0.00 until the first
			// window closes.
			f_Fps = i_Frames / (Time.realtimeSinceStartup - f_LastInterval);
			i_Frames = 0;
			f_LastInterval = Time.realtimeSinceStartup;
		}

		m_text.text = "FPS:" + f_Fps.ToString("f2");
	}
}
