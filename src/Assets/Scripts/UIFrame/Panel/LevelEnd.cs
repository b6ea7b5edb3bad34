using UnityEngine;
using UnityEngine.UI;

public class LevelEnd : MonoBehaviour {

	public Text m_endText;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void setText(string m_text){

		m_endText.text = m_text;
	}

	public void restartLevel(){
		LevelManager.Instance.restartLevel ();
	}

	public void startNextLevel(){

		// With no saved value this reads 8 and starts level 9. Level 10 and above never advance.
		int m_mapLevel = PlayerPrefs.GetInt ("MapLevel", 8);
		
		if (m_mapLevel < 10) {
			LevelManager.Instance.startLevel(m_mapLevel + 1);
		}
	}
}
