/*
 * Shows one inbox message. InitMessageItem must be called first: it stores the message and map
 * head script, finds the children, shows the heart or unlock icon and button label for the message
 * Type, and registers the button click. OnButtonClick then acts on the same Type. The "Recive"
 * types update M_GameData and delete the message at once, while the "AskFor" types only store the
 * request id. The callbacks delete the message when given M_Functions.Success.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageItemManager : MonoBehaviour {
	
	M_GameData.MessageInfo m_messageInfo;
	HeadInMap m_headInMap;

	GameObject Type_Heart;
	GameObject Type_Unlock;
	GameObject Button;

	Text Text_Discribe;
	Text Text_Button;

	Transform m_transform;
	
	string m_RequestID;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void InitMessageItem( M_GameData.MessageInfo message, HeadInMap headInMapScript){
		m_messageInfo = message;
		m_headInMap = headInMapScript;

		m_transform = this.transform;
		
		Type_Heart = m_transform.FindChild ("Type_Heart").gameObject;
		Type_Unlock = m_transform.FindChild ("Type_Unlock").gameObject;
		Button = m_transform.FindChild ("Button").gameObject;
		
		Text_Discribe = m_transform.FindChild ("Text_Discribe").GetComponent<Text> ();
		Text_Button = Button.transform.FindChild ("Text_Button").GetComponent<Text> ();

		// A Type matching none of the four strings leaves the icons and label as the prefab has
		// them, and clicking such an item does nothing.
		switch (m_messageInfo.Type) {
		case "AskForLive":
			Type_Unlock.SetActive(false);
			Type_Heart.SetActive(true);

			Text_Button.text = "SEND";
			break;
		case "ReciveLive":
			Type_Unlock.SetActive(false);
			Type_Heart.SetActive(true);
			
			Text_Button.text = "GOT IT";
			break;
		case "AskForLevel":
			Type_Unlock.SetActive(true);
			Type_Heart.SetActive(false);
			
			Text_Button.text = "SEND";
			break;
		case "ReciveLevel":
			Type_Unlock.SetActive(true);
			Type_Heart.SetActive(false);
			
			Text_Button.text = "GOT IT";
			break;

		default:break;
		}


		// An empty message shows a placeholder instead of blank text.
		if (m_messageInfo.Message == string.Empty) {
			Text_Discribe.text = "(Empty!)";
		}else{
			Text_Discribe.text = m_messageInfo.Message;
		}
		addListener (Button);
	}

	private void addListener(GameObject m_obj){
		EventTriggerListener.Get(m_obj).onClick = OnButtonClick;
	}
	private void OnButtonClick(GameObject go){
		if (go == Button) {

			switch(m_messageInfo.Type){
			case "AskForLive":
				m_RequestID = m_messageInfo.ReQuestID;

				break;
			case "ReciveLive":

				M_GameData.AddHeart();
				// Refreshes the map head after the heart count changes.
				m_headInMap.checkTime();
				M_GameData.DeleteMessage(m_messageInfo);

				break;
			case "AskForLevel":
				m_RequestID = m_messageInfo.ReQuestID;
				break;
			case "ReciveLevel":

				Debug.Log("增加一个解锁位哦！");

				M_GameData.SetMapUnlockInfo(new M_MapUnlockHelperInfo(){isBought = false,isGetHelp = true,HelperFBID = m_messageInfo.FBID,HelperName = m_messageInfo.Name});
				

				M_GameData.DeleteMessage(m_messageInfo);
				
				break;
			default:break;
			}
		}
	}
	
	void AskForLiveCallBack(string isSuccess){
		if(isSuccess == M_Functions.Success){
			M_GameData.DeleteMessage(m_messageInfo);
		}
	}
	

	void AskForLevelCallBack(string isSuccess){
		if(isSuccess == M_Functions.Success){
			M_GameData.DeleteMessage(m_messageInfo);
		}
	}
	


	
}
