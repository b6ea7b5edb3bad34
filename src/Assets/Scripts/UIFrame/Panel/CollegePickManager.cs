/*
 * Drives a college-choice popup. Start finds its children under the fixed path Scaler/Scaler,
 * sends every button to one click handler and picks a random starting college. It then sets a
 * display mode from network reachability and shows the matching panel before sliding the panel in.
 * College button clicks store the choice in SelectedCollege and restyle all three cards through
 * resetCollegeSelected and setCollegeSelected. Closing, or a login or join callback that closes,
 * sets isEnd, and from then on every click is ignored.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class CollegePickManager : MonoBehaviour {

	Transform m_ActiveCollege;
	Transform m_NoActiveCollege;

	Transform m_College_Duggly;
	Transform m_College_Kilysicy;
	Transform m_College_Hepathet;

	Transform m_transform;

	GameObject m_Duggly_Button;
	GameObject m_Kilysicy_Button;
	GameObject m_Hepathet_Button;
	GameObject m_CloseButton;
	GameObject m_Img_ActiveButton;
	GameObject m_activeButton;
	GameObject m_TextResult;

	GameObject m_NoNet;
	GameObject m_CollegeDivide;
	GameObject m_ChallengeResult;

	Image m_Img_;
	Text m_Text_ActiveButton;

	/// <summary>
	/// Display mode read by initCanvas and ActiveButtonClick; checkMod sets it to 0 when the device
	/// has no network and 1 otherwise.
	/// </summary>
	int CanvasMod;
	M_CollegeName SelectedCollege;
	Font font_NoShadow;
	Font font_Shadow;

	/// <summary>
	/// Set once the panel starts moving out; OnButtonClick then ignores all input, so a second
	/// close or a late selection cannot run.
	/// </summary>
	bool isEnd;

	Color Cloud_NoNet = new Color(163f/255f,31f/255f,121f/255f);
	Color Cloud_Challenge_Win = new Color(250f/255f,55f/255f,232f/255f);
	Color Cloud_Challenge_Lose = new Color(195f/255f,220f/255f,1);
	Color Cloud_CollegePick = new Color(250f/255f,55f/255f,232f/255f);

	Color Name_O_P = new Color(1f,150f/255f,0f/255f);
	Color Name_O_N = new Color(159f/255f,110f/255f,16f/255f);
	Color Name_B_P = new Color(104f/255f,84f/255f,1f);
	Color Name_B_N = new Color(32f/255f,119f/255f,160f/255f);
	Color Name_P_P = new Color(229f/255f,13f/255f,1f);
	Color Name_P_N = new Color(160f/255f,53f/255f,157f/255f);

	Color Bottom_Win = new Color(245f/255f,207f/255f,30f/255f);
	Color Bottom_Lose = new Color(245f/255f,207f/255f,30f/255f);

	Color Word_Win = new Color(253f/255f,106f/255f,41f/255f);
	Color Word_Lose = new Color(37f/255f,141f/255f,184f/255f);

	Color First_Win_R = new Color(1f,0,96f/255f);
	Color First_Win_B = new Color(0,1f,246f/255f);
	Color First_Win_O = new Color(1f,204f/255f,0);

	Color Win_Loser_Count = new Color(1f,78f/255f,249f/255f);
	Color Lose_Loser_Count = new Color(200f/255f,236f/255f,254f/255f);

	Color BoardMix = new Color(152f/255f,152f/255f,152f/255f);

	/// <summary>
	/// Objects whose DOTween moves are killed on close; AddItweenMove keeps each entry unique.
	/// </summary>
	ArrayList m_ItweenOBJs = new ArrayList();
	// Use this for initialization
	void Start () {
		m_transform = transform.FindChild ("Scaler").FindChild ("Scaler");

		m_NoNet = m_transform.FindChild ("NoNet").gameObject;
		m_CollegeDivide = m_transform.FindChild ("CollegeDivide").gameObject;
		m_ChallengeResult = m_transform.FindChild ("ChallengeResult").gameObject;

		m_TextResult = m_transform.FindChild ("Text_Result").gameObject;;
		
		m_CloseButton = m_transform.FindChild ("CloseButton_Real").gameObject;
		addListener (m_CloseButton);
		
		m_activeButton = m_transform.FindChild ("ActiveButton").gameObject;
		addListener (m_activeButton);
		m_Img_ActiveButton = m_activeButton.transform.FindChild ("Image").gameObject;
		m_Text_ActiveButton = m_activeButton.transform.FindChild ("Text").GetComponent<Text>();

		m_College_Duggly = m_CollegeDivide.transform.FindChild ("Duggly");
		m_College_Kilysicy = m_CollegeDivide.transform.FindChild ("Kilysicy");
		m_College_Hepathet = m_CollegeDivide.transform.FindChild ("Hepathet");


		m_Duggly_Button = m_College_Duggly.FindChild("Card").FindChild("BoardButton").gameObject;
		addListener(m_Duggly_Button);

		m_Kilysicy_Button = m_College_Kilysicy.FindChild("Card").FindChild("BoardButton").gameObject;
		addListener(m_Kilysicy_Button);

		m_Hepathet_Button = m_College_Hepathet.FindChild("Card").FindChild("BoardButton").gameObject;
		addListener(m_Hepathet_Button);

		// Both fonts are read before resetCollegeSelected restyles anything, so they hold the
		// prefab's starting fonts; setCollegeSelected later swaps name texts between these two.
		font_Shadow = m_Duggly_Button.transform.FindChild("Text_Name").GetComponent<Text>().font;
		font_NoShadow = m_Hepathet_Button.transform.FindChild("Text_Name").GetComponent<Text>().font;


		// Doubling and adding one gives an odd value, e.g. a random result of 1 casts to
		// (M_CollegeName)3; a value matching none of the three cases in resetCollegeSelected
		// leaves the cards in their prefab state.
		SelectedCollege = (M_CollegeName)(M_Functions.RandomInt(3) * 2 +1);

		m_ActiveCollege = m_CollegeDivide.transform.FindChild("ActiveCollege");
		m_NoActiveCollege = m_CollegeDivide.transform.FindChild("NoActiveCollege");

		// checkMod must run before initCanvas, which switches on CanvasMod.
		checkMod ();
		initCanvas ();

		UIMovement.GetInstance().UI_MoveIn_Paper(m_transform.gameObject);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void checkMod(){

		if ( Application.internetReachability == NetworkReachability.NotReachable ) {
			CanvasMod = 0;
		}else{
			CanvasMod = 1;
		}
	}

	void initCanvas(){
		// All three panels are hidden first so each mode turns on exactly one of them.
		m_NoNet.SetActive (false);
		m_CollegeDivide.SetActive (false);
		m_ChallengeResult.SetActive (false);


		switch (CanvasMod) {
		case 0:
			m_NoNet.SetActive(true);

			m_TextResult.SetActive(false);
			m_Img_ActiveButton.SetActive(false);
			m_Text_ActiveButton.text = "OK";
			break;
		case 1:
			m_CollegeDivide.SetActive(true);

			m_TextResult.SetActive(false);
			m_Img_ActiveButton.SetActive(false);
			m_Text_ActiveButton.text = "JOIN";
			resetCollegeSelected();
			break;
		case 2:
			m_ChallengeResult.SetActive(true);
			
			m_TextResult.SetActive(true);
			m_Img_ActiveButton.SetActive(true);
			m_Text_ActiveButton.text = "    GO";
			break;
		case 3:
			m_ChallengeResult.SetActive(true);
			
			m_TextResult.SetActive(true);
			m_Img_ActiveButton.SetActive(true);
			m_Text_ActiveButton.text = "    GO";
			break;
		default:break;
		}
	}

	private void addListener(GameObject m_obj){
		EventTriggerListener.Get(m_obj).onClick = OnButtonClick;
	}

	/// <summary>
	/// Routes a click by comparing the clicked object with the stored button objects; an object
	/// matching none of them does nothing.
	/// </summary>
	private void OnButtonClick(GameObject go){

		if( isEnd ){ return; }

		if (go == m_activeButton) {
			ActiveButtonClick();
		}else if(go == m_CloseButton){

			// Tweens are killed before the move-out so they stop in place instead of fighting the
			// slide.
			stopAllItweenMove();
			UIMovement.GetInstance ().UI_MoveOut_Paper (m_transform.gameObject);
			isEnd = true;
		}else if (go == m_Duggly_Button) {

			SelectedCollege = M_CollegeName.Duggly;
			resetCollegeSelected ();
		}else if (go == m_Kilysicy_Button) {
			SelectedCollege = M_CollegeName.Kilysicy;

			resetCollegeSelected ();
		}else if (go == m_Hepathet_Button) {
			
			SelectedCollege = M_CollegeName.Hepathet;
			resetCollegeSelected ();
		}
	}

	/// <summary>
	/// Only mode 0 acts on the main button, closing the panel the same way the close button does;
	/// in the other modes the click has no effect.
	/// </summary>
	void ActiveButtonClick(){

		switch (CanvasMod) {
		case 0:
			stopAllItweenMove();
			UIMovement.GetInstance ().UI_MoveOut_Paper (m_transform.gameObject);
			isEnd = true;
			break;
		case 1:
			break;
		case 2:
			break;
		case 3:
			break;
		default:break;
		}

		
		
	}
	
	void tryLoginFB(bool isSuccess){
		
		if (isSuccess) {
			Debug.Log ("<<<<<<<<< 重新登录FB");
		} else {
			Debug.Log ("<<<<<<<<<< 初始化FB失败");
		}
	}

	/// <summary>
	/// A result other than "SUCCESS" ends the panel and slides it out; success only logs.
	/// </summary>
	void LoginCallBack(string result){
		if (result == "SUCCESS") {
			Debug.Log ("<<<<<<<<   注册成功，尝试加入学院！  >>>>  10000" + (int)SelectedCollege);

		}else{
			Debug.Log ("<<<<<<<<   注册失败，请重试！");
			isEnd = true;
			UIMovement.GetInstance().UI_MoveOut_Paper(m_transform.gameObject);
		}
	}

	/// <summary>
	/// Both outcomes close the panel; only success marks the college feature open in M_GameData.
	/// </summary>
	void JoinCollegeCallBack(string result){
		if (result == "SUCCESS") {
			Debug.Log("<<<<<<<<  成功加入学院！");
			M_GameData.SetIsCollegeOpen(true);

			isEnd = true;
			UIMovement.GetInstance().UI_MoveOut_Paper(m_transform.gameObject);
		}else{
			Debug.Log("<<<<<<<<  加入学院失败，请重试！");
			
			isEnd = true;
			UIMovement.GetInstance().UI_MoveOut_Paper(m_transform.gameObject);
		}
	}

	void SetFBID(string FBID){

		Debug.Log("<<<<<<<<<<   FBID:" + FBID);
		M_GameData.SetFBID(FBID);
		
	}

	void SetUserName(string UserName){

		Debug.Log("<<<<<<<<   userName:" + UserName);
		M_GameData.SetUserName(UserName);
		
	}

	void SetHeadImg(Sprite HeadImg){
		
		Debug.Log("<<<<<<<<   get head image!");
		
	}

	/// <summary>
	/// Keeps exactly one card selected: the chosen college gets the selected style and the other
	/// two the unselected one.
	/// </summary>
	void resetCollegeSelected(){
		switch (SelectedCollege) {
		case M_CollegeName.Duggly:
			setCollegeSelected(m_College_Duggly,true);
			setCollegeSelected(m_College_Hepathet,false);
			setCollegeSelected(m_College_Kilysicy,false);
			break;
		case M_CollegeName.Kilysicy:
			setCollegeSelected(m_College_Duggly,false);
			setCollegeSelected(m_College_Hepathet,false);
			setCollegeSelected(m_College_Kilysicy,true);
			break;
		case M_CollegeName.Hepathet:
			setCollegeSelected(m_College_Duggly,false);
			setCollegeSelected(m_College_Hepathet,true);
			setCollegeSelected(m_College_Kilysicy,false);
			break;
		default:break;
		}
	}

	/// <summary>
	/// Expects each college to hold Card, and Card to hold BoardButton with Text_Name, Line,
	/// Text_Describe and Crown. A selected card is drawn at full scale at y 174 under
	/// ActiveCollege, with an opaque card image, white button and crown, and the shadow font. An
	/// unselected card is drawn at 0.75 scale at y 31 under NoActiveCollege, with a hidden card
	/// image, grey tint and the plain font at size 120.
	/// </summary>
	void setCollegeSelected(Transform m_college,bool isSelected){
		
		Transform m_Card = m_college.FindChild("Card");
		
		Transform m_btn = m_Card.FindChild("BoardButton");
		Image m_img = m_Card.GetComponent<Image>();
		
		Image m_bbtn = m_btn.GetComponent<Image>();
		
		Text t_Name = m_btn.FindChild("Text_Name").GetComponent<Text>();
		Image m_Line = m_btn.FindChild("Line").GetComponent<Image>();
		Text t_Describe = m_btn.FindChild("Text_Describe").GetComponent<Text>();
		Image m_crown = m_btn.FindChild("Crown").GetComponent<Image>();
		if (isSelected) {
			
			
			m_Card.transform.localScale = Vector2.one;
			m_Card.transform.localPosition = new Vector2(m_Card.transform.localPosition.x,174f);
			
			// Card's parent is the college object, so this moves the whole college under the
			// active container.
			m_Card.gameObject.transform.parent.gameObject.transform.parent = m_ActiveCollege;
			
			ChangeAlpha(m_college.gameObject,0.3f,true);
			ChangeAlpha(m_img.gameObject,1f,true);
			
			m_bbtn.color = Color.white;
			m_crown.color = Color.white;
			
			t_Name.font = font_Shadow;
			t_Name.alignment = TextAnchor.LowerCenter;
			
			// Name colors toggle between paired dark (_N) and bright (_P) variants; a color
			// matching neither member of a pair is left as it is.
			if(t_Name.color == Name_B_N ){
				t_Name.color = Name_B_P;
			}else if(t_Name.color == Name_O_N ){
				
				t_Name.color = Name_O_P;
			}else if(t_Name.color == Name_P_N ){
				
				t_Name.color = Name_P_P;
			}
			
			ChangeAlpha(m_Line.gameObject,1f,true);
			ChangeAlpha(t_Describe.gameObject,1f,false);
			
		}else{
			
			
			
			m_Card.transform.localScale = Vector2.one * 0.75f;
			m_Card.transform.localPosition = new Vector2(m_Card.transform.localPosition.x,31f);
			
			m_Card.gameObject.transform.parent.gameObject.transform.parent = m_NoActiveCollege;
			
			ChangeAlpha(m_college.gameObject,0.5f,true);
			ChangeAlpha(m_img.gameObject,0,true);
			
			m_bbtn.color = BoardMix;
			m_crown.color = BoardMix;
			
			t_Name.font = font_NoShadow;
			// Font size is set only here, so the selected branch keeps whatever size the text
			// already has, e.g. a card once unselected stays at 120 after being selected.
			t_Name.fontSize = 120;
			t_Name.alignment = TextAnchor.MiddleCenter;

			if( t_Name.color == Name_B_P ){
				t_Name.color = Name_B_N;
			}else if(t_Name.color == Name_O_P ){
				
				t_Name.color = Name_O_N;
			}else if(t_Name.color == Name_P_P ){
				
				t_Name.color = Name_P_N;
			}



			
			ChangeAlpha(m_Line.gameObject,0,true);
			// Text_Describe carries a Text, not an Image, so the last argument is false.
			ChangeAlpha(t_Describe.gameObject,0,false);
			
		}
	}

	void AddItweenMove(GameObject go){
		if( !m_ItweenOBJs.Contains(go) ){
			m_ItweenOBJs.Add(go);
		}
	}
	
	void stopAllItweenMove(){
		// DOKill(false) stops each object's transform tweens without jumping them to their end
		// values.
		for(int i=0;i<m_ItweenOBJs.Count;i++){
			((GameObject)m_ItweenOBJs[i]).transform.DOKill(false);
		}
	}

	/// <summary>
	/// Replaces only the alpha of the Image or Text color and keeps its RGB, e.g. white with a =
	/// 0.3 becomes (1,1,1,0.3); isImage picks which component is read and written.
	/// </summary>
	void ChangeAlpha(GameObject go,float a,bool isImage){
		Debug.Log (go);
		if ( isImage ) {
			Color c = go.GetComponent<Image>().color;
			c.a = a;
			go.GetComponent<Image>().color = c;
			
		}else{
			Color c = go.GetComponent<Text>().color;
			c.a = a;
			go.GetComponent<Text>().color = c;
			
		}
		
	}
	
}
