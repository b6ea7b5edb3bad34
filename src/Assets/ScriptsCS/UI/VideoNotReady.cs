/*
 * Shows a paper-style notice that slides in on Start. Its exit button slides the notice out once,
 * and isEnd makes later clicks do nothing.
 */
using UnityEngine;

public class VideoNotReady : MonoBehaviour {
	private GameObject Button_Exit;
	private Transform m_transform;

	// Use this for initialization
	void Start () {
		m_transform = transform.FindChild ("Scaler").FindChild("Scaler");
		
		Button_Exit = m_transform.FindChild ("Background_Level").FindChild("Exit").gameObject;

		addListener(Button_Exit);
		UIMovement.GetInstance().UI_MoveIn_Paper(m_transform.gameObject);
	}

	void addListener (GameObject m_obj) {
		EventTriggerListener.Get (m_obj).onClick = OnButtonClick;
	}
	bool isEnd;
	void OnButtonClick(GameObject go) {
        // The click sound plays before the isEnd check, so it still sounds on clicks made after
        // closing has begun.
        Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._btnClick.loaded);
		if (isEnd)
			return;
		
		if (go == Button_Exit) {
			isEnd = true;
			UIMovement.GetInstance().UI_MoveOut_Paper(m_transform.gameObject);
		}
	}
}
