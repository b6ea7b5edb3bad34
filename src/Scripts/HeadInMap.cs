/*
 * Runs the map screen's top bar: it shows gold and hearts, counts down to the next heart or
 * through an unlimited-life period, and opens the shop, get-more-hearts or special-offer prefab
 * when their buttons are clicked. Start finds child objects under "Scaler", fills the labels from
 * M_GameData, wires the click handlers and calls checkTime. Update then ticks m_time down and
 * calls checkTime again when it runs out. checkTime shows either the unlimited-life state or,
 * through ShowHeart, the heart count. The message members switch the message button's look and
 * track whether a panel is in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using CommonCode;

public class HeadInMap : MonoBehaviour {


	/// <summary>
	/// Assigned in Awake, so the most recently awakened instance is the one held here.
	/// </summary>
	public static HeadInMap Instance = null;
	
	
	public GameObject GetMore;
	public GameObject m_SpecialOffer;
	public GameObject Shop;
	
	private Transform m_head;
	private Transform m_transform;
	
	/// <summary>
	/// Countdown in seconds; 30 * 60 = 1800, which Update also restores when the countdown passes
	/// zero.
	/// </summary>
	private float m_time = 30 * 60; 
	
	private Text m_Gold;
	private Text m_heart;
	
	private Text m_Timer;
	private bool isTimerStart = true;
	private float m_timeStamp;
	/// <summary>
	/// Update rewrites the timer label only while this is 0; checkTime sets 1 or 2 for longer
	/// unlimited-life periods.
	/// </summary>
	private int TimeUnit;//0--sec
	private GameObject SpecialOfferButton;

	private GameObject LifeUnlimitedImage;	

	
	private GameObject AddHeart_Image;
	
	private GameObject AddGold;
	private GameObject AddHeart;
	
	//message
	[HideInInspector]
	public Vector2 m_HeartPos;
	
	private Image m_Message_Img;
	private Image m_Message_Img_Button;
	private Transform m_MessageItems;
	private Transform m_HideButton;
	private Transform m_ShowButton;
	private Transform m_lockedInfo;
	private Transform m_Panel_Message;
	[SerializeField]private Transform m_Panel_College;
	[SerializeField]private GameObject m_Msg_Count;
	[SerializeField]private GameObject m_LockedButton;
	private GameObject m_MessageButton;
	private GameObject m_NoMsgText;
	
	private GameObject m_Curtain;
	private GameObject m_Shadow;
	private GameObject m_Panels;
	
	private Vector2 m_origMsgButtonPos;
	private Vector2 m_origClgButtonPos;
	[SerializeField]private Text m_Text_Locked;
	[SerializeField]private Text m_Text_LockedDiscribe;
	[SerializeField]private Text m_Text_Msg_Count;
	[SerializeField]private Text m_TitleName;
	private Color m_Message_Background = new Color( 174f/255 ,135f/255 ,219f/255 );
	private Color m_Message_N_Mix = new Color( 137f/255,126f/255,145f/255);
	
	private Color m_Color_Msg_Count_P = new Color( 208f/255,248f/255,253f/255);
	private Color m_Color_Msg_Count_N = new Color( 147f/255,140f/255,164f/255);
	
	private Color m_Color_Msg_Table_P = new Color( 255f/255,38f/255,153f/255);
	private Color m_Color_Msg_Table_N = new Color( 123f/255,43f/255,120f/255 );
	private Color m_Color_Button_P = new Color( 92f/255, 54f/255, 180f/255);
	private Color m_Color_Button_N = new Color( 52f/255, 47f/255, 105f/255);	
	
	private ArrayList m_MessagesManagers = new ArrayList();

	
	//Locked Logic
	private int LockState;

	void Awake () 
	{
		Instance = this;
		// Needs _adIconFrame assigned in the inspector, because it is hidden here before Start
		// runs.
		_adIconFrame.SetActive(false);
	}
	
	void Start () {
		if (!M_Functions.IsTestMod) {
			Button_ClearData.SetActive (false);
		}
		// Every lookup below depends on this child hierarchy and these exact names; a missing
		// child makes the next FindChild call throw.
		m_transform = transform.FindChild("Scaler");
		
		// The 1f * forces float division. A 1080-wide, 1920-tall screen gives 1; a 1080-wide,
		// 2340-tall screen gives 2340 / 1920 = 1.21875.
		Scale = 1f * Screen.height / Screen.width / 1920f * 1080f;
		

		
		m_head = m_transform.FindChild("Head");
		m_Gold = m_head.FindChild("Golds").FindChild("Gold_Text").GetComponent<Text>();
		m_Gold.text = M_GameData.GetPlayerGold().ToString();
		m_Timer = m_head.FindChild("Heart").FindChild("Heart_Text").GetComponent<Text>();
		m_heart = m_head.FindChild("Heart").Find("Heart_Image").FindChild("Heart_Text").GetComponent<Text>();
		LifeUnlimitedImage = m_head.FindChild("Heart").Find("Heart_Image").FindChild("Image").gameObject;
		m_HeartPos = m_heart.transform.position;
		m_timeStamp = PlayerPrefs.GetFloat("TimeStamp", 0.0f);
		

		SpecialOfferButton = m_transform.FindChild("SpecialOfferButton").gameObject;
		
		
		AddHeart_Image = m_head.FindChild("Heart").FindChild("Add_button").gameObject;
		

		AddGold = m_head.FindChild("Golds").gameObject;			
		AddHeart = m_head.FindChild("Heart").gameObject;
		addListener(AddGold);
		addListener(AddHeart);
		// Must come after the label and image lookups, because checkTime writes to m_heart,
		// m_Timer, LifeUnlimitedImage and AddHeart_Image.
		checkTime();
		RefreshSpecialOffer();
	}
	
	void Update () {
		// _init is static, so this runs only on the first frame of the first instance. It replaces
		// the static defaults with the real positions; _goldUpPos takes the heart's position, so
		// GoldMove(true) slides gold to where the heart is.
		if (!_init) {
			_goldSize = _goldTrans.sizeDelta;
			_goldPos = _goldTrans.position;
			_goldUpPos = _heartTrans.position;
			_init = true;
		}
		
		
		if (isTimerStart) {
			m_time -= Time.deltaTime;
			if (m_time < 0) {
				// The 1800 reset is a fallback; checkTime may overwrite m_time straight away with
				// a real remaining time.
				m_time = 30 * 60;
				checkTime();
			}
			if (TimeUnit == 0 && isTimerStart) {
				// Minutes and seconds are not zero-padded: m_time 125.7 truncates to 125 and shows
				// "2:5".
				m_Timer.text = (((int)m_time/60) + ":" + ((int)m_time%60));
			}
		}
	}
	
	void OnApplicationPause(bool PauseState){
		// Rechecks only when the app resumes (PauseState false); any exception from checkTime is
		// swallowed.
		if (!PauseState) {
			try{
				checkTime();
			}catch{
				
			}
		}
	}
	
	public void checkTime()
	{
		if (M_GameData.IsLifeUnlimited()){
			
			m_heart.gameObject.SetActive(false);
			LifeUnlimitedImage.SetActive(true);
			
			AddHeart_Image.SetActive(false);
			
			string time = M_GameData.GetLifeUnlimitedTime();
			
			m_Timer.text = time;
			isTimerStart = true;
			
			int temp = M_GameData.GetLifeUnlimitedTimeLeft();
			// Under an hour, the full remaining seconds are counted. With 7265 left, m_time = 7265
			// % 60 = 5 and TimeUnit is 1, so checkTime runs again at the next minute boundary and
			// refreshes the text. With 90061 left, m_time = 90061 % 3600 = 61 and TimeUnit is 2,
			// so the refresh comes at the next hour boundary.
			if(temp < 3600){
				m_time = temp;
				TimeUnit = 0;
			}
			else if (temp < 86400){
				m_time = temp%60;
				TimeUnit = 1;
			}
			else {
				m_time = temp%3600;
				TimeUnit = 2;
			}
		}else{
			ShowHeart();
		}
	}
	
	private void ShowHeart()
	{
		m_heart.gameObject.SetActive(true);
		LifeUnlimitedImage.SetActive(false);
		
		M_GameData.UpdateHeart();
		int Leftheart = M_GameData.getHeart();
		// Only exactly 5 hearts counts as full; it stops the countdown and hides the add button.
		if (Leftheart == 5) {
			m_Timer.text = "FULL";
			isTimerStart = false;
			
			AddHeart_Image.SetActive(false);

		} else {
			isTimerStart = true;
			m_time = M_GameData.getTimer();
			m_Timer.text = (((int)m_time/60) + ":" + ((int)m_time%60));
			AddHeart_Image.SetActive(true);
		}
		
		m_heart.text = Leftheart.ToString();
	}
	public void refreshGold()
	{
		m_Gold.text = M_GameData.GetPlayerGold().ToString();
	}	
	private void checkCollege()
	{
		RefreshSpecialOffer();
	}
	public void RefreshTurnRewardButtonAnimation(){

	}
	
	public void RefreshSpecialOffer()
	{
		// The button is hidden first, then shown if test mode or rwHasCheapOffer holds.
		// addListener assigns onClick with =, so calling it again sets the same handler rather
		// than stacking handlers.
		SpecialOfferButton.SetActive(false);
		
		if (M_Functions.IsTestMod) {
			SpecialOfferButton.SetActive(true);
			addListener(SpecialOfferButton);
		}
		if (M_GameData.rwHasCheapOffer){
			SpecialOfferButton.SetActive(true);
			addListener(SpecialOfferButton);
		}
	}
	
	private void		addListener(GameObject m_obj)
	{
		EventTriggerListener.Get(m_obj).onClick = OnButtonClick;
	}
	
	
	private void 		OnButtonClick(GameObject go)
	{
		// Every click plays the button sound before the clicked object is compared against the
		// stored button references.
		Glb<SndMgr>.Inst.playSnd (Vals.Inst._sndList._btnClick.loaded,-1,1);
		if (go == AddGold) {
			Instantiate (Shop, Vector2.zero, Quaternion.identity);
		}
		else if (go == AddHeart) {
			// When lives are unlimited, the heart button opens nothing.
			if (M_GameData.IsLifeUnlimited()) {
				return;
			}
			Instantiate (GetMore, Vector2.zero, Quaternion.identity);
		}else if (go == m_Curtain) {
			PanelMoveOut(); 
		}else if (go == m_LockedButton) {
		}else if (go == SpecialOfferButton) {
			Instantiate (m_SpecialOffer, Vector2.zero, Quaternion.identity);
		}
	}

public void onBtnMsg()
{
		// _isPanelIn decides whether this click closes the panel or opens the message view.
		if (_isPanelIn) {
			PanelMoveOut ();
		} else {
			LoadMessagePopup ();
		}
	}
	void FbLoginCallBack (string result)
	{
		if (result == M_Functions.Success) {
			// After a successful Facebook login, the message view is opened only when LockState is
			// 0.
			if (LockState == 0) {
				LoadMessagePopup ();
			}
		}
		
	}
	
	private void LoadMessagePopup()
	{
		PanelMoveIn ();
		
		
		m_Panel_College.gameObject.SetActive(false);
		
		m_TitleName.text = "MESSAGE";
		
		
		// Message view setup: the college panel is hidden, the title is set, and the count badge
		// and locked prompt get their active colors and text.
		setMessegeButtonActive(true);
		
		
		
		m_Msg_Count.GetComponent<Image>().color = m_Color_Msg_Table_P;
		m_Text_Msg_Count.color = m_Color_Msg_Count_P;
		
		
		m_Text_Locked.text = M_Functions.Text_ConnectFacebook;
		m_LockedButton.SetActive(true);
		m_Text_LockedDiscribe.gameObject.SetActive(false);
	}
	
	private void PanelMoveIn()
	{
	}
	
	private void PanelMoveOut()
	{

	}
	
	
	private int Index_Anim;
	
	IEnumerator hidePanel( float time)
	{
		// Waits 80% of the given time, then hides the curtain, shadow and panels, restores the
		// message button and clears _isPanelIn.
		yield return new WaitForSeconds(time*0.8f);
		m_Curtain.SetActive (false);
		m_Shadow.SetActive (false);
		m_Panels.SetActive (false);
		
		setMessegeButtonActive(true);

		_isPanelIn = false;
	}
	
	private float Scale;
	
	//button Animation
	private bool isMessegeButtonActive = true;
	private void setMessegeButtonActive(bool TorF)
	{
		// Each real change shifts the button 50 units, left when activated and right when
		// deactivated. The early return keeps repeated calls from drifting the button, so its
		// position stays paired with the flag.
		if (isMessegeButtonActive == TorF) {
			return;
		}
		
		isMessegeButtonActive = TorF;
		if (TorF) {

			m_Message_Img.color = Color.white;
			m_Message_Img_Button.color = m_Color_Button_P;
			m_MessageButton.transform.localPosition += (Vector3)Vector2.left*50;
		} else {

			m_Message_Img.color = m_Message_N_Mix;
			m_Message_Img_Button.color = m_Color_Button_N;
			m_MessageButton.transform.localPosition += (Vector3)Vector2.right*50;
		}
	}
	
	
	public static Vector2 _goldSize = new Vector2(400,200);
	/// <summary>
	/// Startup defaults use the same height/width ratio as Scale, with x = 318 - 768 = -450;
	/// Update's first frame overwrites them.
	/// </summary>
	public static Vector2 _goldPos = new Vector2(318 - 768,-333f + 1024f * (1f * Screen.height / Screen.width / 1920f * 1080f));
	public static Vector2 _goldUpPos = new Vector2(318 - 768,-109f + 1024f * (1f * Screen.height / Screen.width / 1920f * 1080f));
	public RectTransform _heartTrans;
	public RectTransform _goldTrans;
	public RectTransform _goldImgTrans;
	
	static private bool _init = false;
	
	public void GoldMove( bool isUp) {
		if (isUp) {
			AddGold.transform.DOMove (_goldUpPos,0.4f);
		} else {
			AddGold.transform.DOMove (_goldPos,0.4f);
		}
	}

	public GameObject _adIconFrame;
	
	[SerializeField]private GameObject Button_ClearData;
	
	public void ClearData()
	{
		// Wipes every PlayerPrefs key, including the TimeStamp read in Start, then loads scene
		// index 1. Start hides this button outside test mode.
		PlayerPrefs.DeleteAll ();
		Application.LoadLevel (1);
	}
		private bool _isPanelIn = false;
}
