/*
 * Shows the reward popup for a turntable spin and reports the claim back to its TurnTableManager.
 * InitRewardPopup must run before any click: it finds the child objects under "Scaler/Scaler",
 * hooks their clicks to OnButtonClick, fills in the icons and counts, and slides the panel in. The
 * plain open button and the close button claim the base count. The ads button plays a video, and
 * OnAdsFinish later claims double. isEnd and isPlayingAds shut off further clicks once the popup
 * is closing or a video is running.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupReward : MonoBehaviour {

	private GameObject Rewards_Claim;
	private GameObject Text_Clainmed;
	private GameObject Button_Close;
	private GameObject Button_Open;
	private GameObject Button_OpenAds;
	private Transform Rewards;

	private Transform m_transform;
	
	// Use this for initialization
	void Start () {

	}
	
	private TurnTableManager m_TurnTableManager;
	/// <summary>
	/// Each child name looked up here must exist, or FindChild returns null and the following call
	/// throws.
	/// </summary>
	public void InitRewardPopup(TurnTableManager manager, Sprite sprite, int Count) {
		m_TurnTableManager = manager;
		m_Count = Count;
		m_transform = transform.FindChild ("Scaler").FindChild ("Scaler");
		Transform m_BackGround = m_transform.FindChild ("Background_Level");
		Button_Close = m_transform.FindChild ("Button_Close").gameObject;
		Button_Open = m_BackGround.FindChild ("Open").gameObject;
		Button_OpenAds = m_BackGround.FindChild ("Open_Ads").gameObject;
		
		addListener (Button_Close);
		addListener (Button_Open);
		addListener (Button_OpenAds);
		
		Text_Clainmed = m_BackGround.FindChild ("Text_Claimed").gameObject;
		Text_Clainmed.SetActive (false);
		
		Transform m_Rewards = m_BackGround.FindChild ("Rewards");
		Image_Reward = m_Rewards.GetComponent<Image> ();
		Rewards_Claim = m_Rewards.FindChild ("Image").gameObject;
		Rewards_Claim.SetActive (false);
		Text_Reward = m_Rewards.FindChild ("Text").GetComponent<Text> ();
		
		Image_Icon = Button_Open.transform.FindChild ("Image").GetComponent<Image> ();
		Image_IconAds = Button_OpenAds.transform.FindChild ("Image").GetComponent<Image> ();
		Text_Count = Button_Open.transform.FindChild("Text_Count").GetComponent<Text>();
		Text_CountAds = Button_OpenAds.transform.FindChild("Text_Count").GetComponent<Text>();

		Text_Reward.text = "x" + Count;
		Text_Count.text = "x" + Count;
		// Multiplication binds before string concatenation, so Count 5 shows "x10", not "x52".
		Text_CountAds.text = "x" + Count * 2;
		Image_Reward.sprite = sprite;
		Image_Reward.SetNativeSize ();
		Image_Icon.sprite = sprite;
		Image_Icon.SetNativeSize ();
		Image_IconAds.sprite = sprite;
		Image_IconAds.SetNativeSize ();
		UIMovement.GetInstance ().UI_MoveIn (m_transform.gameObject);
	}

	void addListener (GameObject m_obj) {
		EventTriggerListener.Get (m_obj).onClick = OnButtonClick;
	}
	bool isEnd;
	bool isPlayingAds;

	public GameObject VideoNotReady;

	Image Image_Icon;
	Image Image_IconAds;
	Image Image_Reward;
	Text Text_Reward;
	Text Text_Count;
	Text Text_CountAds;

	int m_Count;
	bool isReward;
	bool isClaimed;
	void OnButtonClick(GameObject go) {
		if (isEnd || isPlayingAds)
			return;

        Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._btnClick.loaded);
		if (go == Button_Close) {
			isEnd = true;
			// isReward is set only by the open or ads paths, so closing before either still grants
			// the base reward.
			if (!isReward) {
				OpenReward();
				m_TurnTableManager.RewardClaimed(false);
			}
				
			UIMovement.GetInstance().UI_MoveOut(m_transform.gameObject);
		} else if (go == Button_OpenAds) {
			if (Glb<Aux_UnityAndroid>.Inst.hasAdVideo(true)) {
				float delayTime = Vals.Inst._adsVideoAwardDelay;
				// If the "ads" time lock reports locked for delayTime, the click is dropped before
				// any state changes.
				if (Common_Expand.isTimeLock("ads", delayTime)) {
					return;
				}

				bool hasAwarded = false;
				// endFunc is given to showAdVideo and is also scheduled after delayTime by
				// showFunc. hasAwarded lets only the first of these runs grant the reward.
				System.Action endFunc = () => {
					if (hasAwarded)
						return;

					// The reward goes to the object tagged TurnTableReward, found at run time
					// rather than through this reference.
					GameObject rewardPopup = GameObject.FindGameObjectWithTag("TurnTableReward");
					rewardPopup.GetComponent<PopupReward>().OnAdsFinish();
					hasAwarded = true;
				};

				System.Action showFunc = () => {
					Common_Expand.delayCall (this, endFunc, delayTime);
				};
				Glb<Aux_UnityAndroid>.Inst.showAdVideo(showFunc, endFunc);
				isReward = true;
				// While this is true, every click is ignored, including close, until OnAdsFinish
				// clears it.
				isPlayingAds = true;
			} else {
				Instantiate(VideoNotReady, Vector2.zero, Quaternion.identity);
			}
		} else if (go == Button_Open) {
			isReward = true;
			OpenReward();
			m_TurnTableManager.RewardClaimed(false);
		}
	}

	public void OnAdsFinish() {
		OpenReward ();
		// Replaces the base count with the doubled one, so m_Count 5 becomes "x10".
		Text_Reward.text = "x" + m_Count * 2;
		isPlayingAds = false;
		m_TurnTableManager.RewardClaimed(true);
	}

	void OpenReward () {
		Text_Clainmed.SetActive(true);

		Button_Open.SetActive(false);
		Button_OpenAds.SetActive(false);

		Rewards_Claim.SetActive(true);
	}
}
