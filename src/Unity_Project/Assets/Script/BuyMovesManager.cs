/*
 * Runs a revive popup. On Start it finds its child widgets and sends their clicks to one handler.
 * It sets the gold price for a revive and fills up to three goal slots from the level manager's
 * targets. A click then declines, pays gold to revive (or opens the shop when gold is short), or
 * plays a video ad whose callback revives. Once any of these paths finishes, isEnd blocks further
 * clicks and the _out tweens are replayed.
 */
using UnityEngine;
using UnityEngine.UI;
using CommonCode;
using System;

public class BuyMovesManager : MonoBehaviour {

	// Use this for initialization
	public GameObject Shop;
	private GameObject Button_Ads, Button_Close, Button_PlayOn;

	private Transform Goals, GoalBoss, BossBloods;
	private Transform m_transform;
	/// <summary>
	/// The 80 here is only a default; Start recomputes it from ReviveTime before the price is
	/// shown.
	/// </summary>
	private int GoldNeeds = 80;
	LevelManager m_levelManager;
	/// <summary>
	/// This is set once a close, a paid revive or an ad revive completes, so taps that arrive
	/// during the exit tweens do nothing.
	/// </summary>
	private bool isEnd = false;

    [SerializeField]
    private GameObject VideoNotReady;
    [SerializeField]
    private CommonCode.Tween[] _out;
	void Start () {
		m_transform = transform.FindChild("Scaler").FindChild("Scaler");
		Transform background = m_transform.FindChild("Background_Level");
		Button_Close = m_transform.FindChild("Button_Close").gameObject;
		Button_PlayOn = background.FindChild("PlayOn").gameObject;
		Button_Ads = m_transform.FindChild("Background_Level").FindChild("Ads").gameObject;
		addListener(Button_Close);
		addListener(Button_PlayOn);
		addListener(Button_Ads);
		m_levelManager = LevelManager.Instance;
		// The price doubles with each earlier revive: ReviveTime 0 gives 80, 1 gives 160 and 2
		// gives 320.
		GoldNeeds = 80 * (int)Mathf.Pow(2.0f, m_levelManager.ReviveTime);
		Button_PlayOn.transform.FindChild("GoldBar").FindChild("Text_Count").GetComponent<Text>().text = GoldNeeds.ToString();

		// The ad button is hidden after an ad revive has been used or when no video is ready, and
		// PlayOn is moved to take its place in the layout.
		if (m_levelManager.isRevivedByAds || !Glb<Aux_UnityAndroid>.Inst.hasAdVideo(true))
		{
			Button_Ads.SetActive(false);
			Button_PlayOn.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -300, 0);
		}
		Goals = background.FindChild("Goals");
		GoalBoss = background.FindChild("GoalBoss");
		GoalBoss.gameObject.SetActive(false);
		UIHeadManager m_UIHeadManager = m_levelManager.m_UIHeadManager;
		int StarNum = 1;
			// Goal slots fill in cascade. If target 1 needs nothing, the whole goals row is
			// hidden. Otherwise the first later target that needs nothing hides the slots from
			// there on and shifts the shown slots right to recentre them: a single goal moves 300,
			// and two goals move 100 and 200.
			M_Functions.LevelTarget m_levelTarget = m_UIHeadManager.GetLevelTarget(1);
			if (m_levelTarget.NeedCount == 0)
			{
				Goals.gameObject.SetActive(false);
			}
			else
			{
				initTarget(Goals.FindChild("Goal1"),m_levelTarget);
				m_levelTarget = m_UIHeadManager.GetLevelTarget(2);
				if (m_levelTarget.NeedCount == 0)
				{
					Goals.FindChild("Goal2").gameObject.SetActive(false);
					Goals.FindChild("Goal3").gameObject.SetActive(false);
					Goals.FindChild("Goal1").localPosition += Vector3.right * 300;
				}
				else
				{
					initTarget(Goals.FindChild("Goal2"), m_levelTarget);
					m_levelTarget = m_UIHeadManager.GetLevelTarget(3);
					if (m_levelTarget.NeedCount == 0)
					{
						Goals.FindChild("Goal3").gameObject.SetActive(false);
						Goals.FindChild("Goal1").localPosition += Vector3.right * 100;
						Goals.FindChild("Goal2").localPosition += Vector3.right * 200;
					}
					else
					{
						initTarget(Goals.FindChild("Goal3"), m_levelTarget);
					}
				}
			}
        Glb<Aux_UnityAndroid>.Inst.umengEvent_Count(M_Functions.Event_Count_PageRevive_Show);
        Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._uiPopupShow.loaded, -1, 1);
	}
	void initTarget(Transform target,M_Functions.LevelTarget targetInfo)
	{
		Image img_target = target.FindChild("Target").GetComponent<Image>();
		img_target.sprite = targetInfo.m_TargetSprite;
		img_target.SetNativeSize();
		img_target.transform.localRotation = targetInfo.ImageRotation;
		
		target.FindChild("Text_Count").GetComponent<Text>().text = targetInfo.OwnCount + "/" + targetInfo.NeedCount;
		// A met target (own count at least need) gets green text and a green image and hides the
		// leak image; an unmet one hides the full image.
		if(targetInfo.OwnCount>=targetInfo.NeedCount)
		{
			target.FindChild("Text_Count").GetComponent<Text>().color =new Color( 12f/255f, 138f/255f, 56f/255f);
			target.FindChild("Image").GetComponent<Image>().color = new Color(110f / 255f, 220f / 255f, 21f / 255f);
			target.FindChild("Image_Leak").gameObject.SetActive(false);
		}
		else{
			target.FindChild("Image_Full").gameObject.SetActive(false);
		}

	}

	void addListener(GameObject m_obj)
	{
		EventTriggerListener.Get(m_obj).onClick = OnButtonClick;
	}
	void OnButtonClick(GameObject go)
	{
		if(isEnd)
			return;
		LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.UI_PushButton);
		if(go == Button_Close)
		{
			m_levelManager.ReviveTime = 5;
            M_GamePlay.Instance.m_gameState = M_GameState.playing;
			isEnd = true;
            Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._uiPopupEnd.loaded, -1, 1);
            foreach (CommonCode.Tween tt in _out)
            {
                tt.replay();
            }
		}
		else if(go == Button_PlayOn)
		{
            // This is read before Revive() so that the analytics label carries the same revive
            // count the price was computed from.
            int timeSure = m_levelManager.ReviveTime;
			if(M_GameData.GetPlayerGold() >= GoldNeeds)
			{
				M_GameData.AddPlayerGold(-GoldNeeds);
                Glb<Aux_UnityAndroid>.Inst.umengGoldCost("Revive" + timeSure, 1, GoldNeeds);           
				m_levelManager.Revive();
                Glb<Aux_UnityAndroid>.Inst.umengEvent_Count(M_Functions.Event_Count_Revive_Gold);

                isEnd = true;
                foreach (CommonCode.Tween tt in _out)
                {
                    tt.replay();
                }
			}
			else
			{
				// When gold is short, the shop opens on top and isEnd stays false, so the player
				// can buy gold and press PlayOn again.
				Instantiate(Shop,Vector2.zero,Quaternion.identity);
			}
            
		}
		else if(go == Button_Ads)
		{
            // A one-second lock drops repeated taps on the ad button.
            if (Common_Expand.isTimeLock("button_ads", 1))
            {
                return;
            }
            if (Glb<Aux_UnityAndroid>.Inst.hasAdVideo(true))
            {
                float delayTime = Vals.Inst._adsVideoAwardDelay;
                // A second lock, lasting the award delay, stops a new video request while an
                // earlier award may still be pending.
                if (Common_Expand.isTimeLock("ads", delayTime))
                {
                    return;
                }
                // adsRevvice is handed to showAdVideo directly and also through the delayed
                // endDelayAction, so it can run twice; this flag limits the revive to the first
                // call.
                bool hasAwarded = false;
                Action adsRevvice = delegate()
                {
                    if (hasAwarded)
                    {
                        return;
                    }
                    m_levelManager.AdsRevive();
                    isEnd = true;
                    foreach (Tween tt in this._out)
                    {
                        tt.replay();
                    }
                   hasAwarded=true;
                };
                Action endDelayAction = delegate()
                {
                    Common_Expand.delayCall(this, adsRevvice, delayTime);
                };
                Glb<Aux_UnityAndroid>.Inst.showAdVideo(endDelayAction,adsRevvice);
                Glb<Aux_UnityAndroid>.Inst.umengEvent_Count(M_Functions.Event_Count_Revive_Ads);
            }
            else
            {
                Instantiate(VideoNotReady, Vector2.zero, Quaternion.identity);
            }
		}
	}
    public void ui_destroy()
    {
        // This destroys the whole popup object, not just the scaled child that the buttons live
        // under.
        Destroy(gameObject);
    }
}
