/*
 * Refreshes a countdown label about once a second with the special offer's remaining time. When
 * the hours field is "00" it shows minutes and seconds; otherwise it shows hours and minutes. When
 * no time comes back, it shows "00:00" and hides itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpecialOfferTimeLeft : MonoBehaviour {

    Text m_text;

    float waitTime = 1f;

    void Start()
    {
        m_text = GetComponent<Text>();        
    }

	// Update is called once per frame
	void Update () {

        // waitTime counts down by frame time, so the first refresh comes about a second after
        // start.
        if (waitTime < 0f)
        {
            waitTime = 1f;
            string m_lastTime = M_GameData.GetSpecialOfferTime();
            if (m_lastTime == null)
            {
                m_text.text = "00:00";
                gameObject.SetActive(false);
            }
            else
            {
                string[] m_string = m_lastTime.Split(new string[] { ":" }, System.StringSplitOptions.RemoveEmptyEntries);
                // For example, "00:12:34" becomes "12:34" and "01:12:34" becomes "01:12".
                if (m_string[0] == "00")
                {
                    m_lastTime = m_string[1] + ":" + m_string[2];
                }
                else
                {
                    m_lastTime = m_string[0] + ":" + m_string[1];
                }

                m_text.text = m_lastTime;
            }
        }
        else
        {
            waitTime -= Time.deltaTime;
        }
	}
}
