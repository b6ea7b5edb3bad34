/*
 * Shows an update prompt that slides in on Start. The close button slides it out and sets isEnd so
 * later clicks do nothing. The update button opens the store page and slides the prompt out
 * without setting isEnd.
 */
using UnityEngine;

public class UpdateManager : MonoBehaviour {
	private GameObject Button_Close;
	private GameObject Button_Update;

	private Transform m_transform;
	// Use this for initialization
	void Start () {
		m_transform = transform.FindChild ("Scaler").FindChild("Scaler");
		UIMovement.GetInstance().UI_MoveIn(m_transform.gameObject);

		Button_Close = m_transform.FindChild ("Button_Close").gameObject;
		Button_Update = m_transform.FindChild ("Background_Level").FindChild("Update").gameObject;

		addListener(Button_Close);
		addListener(Button_Update);
	}

	void addListener (GameObject m_obj) {
		EventTriggerListener.Get (m_obj).onClick = OnButtonClick;
	}
	/// <summary>
	/// Latched once closing starts; OnButtonClick returns at once while it is set.
	/// </summary>
	bool isEnd;
	void OnButtonClick(GameObject go) {
		if (isEnd)
			return;

		if (go == Button_Close) {
			isEnd = true;
			UIMovement.GetInstance().UI_MoveOut(m_transform.gameObject);
		} else if (go == Button_Update) {
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.puzzlegame");
			UIMovement.GetInstance().UI_MoveOut(m_transform.gameObject);
		}
	}
}
