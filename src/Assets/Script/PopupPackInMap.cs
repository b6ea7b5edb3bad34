/*
 * Shows a gift pack on the map through a Spine animation and grants its contents, either as they
 * are or doubled after a video ad. InitPack must be called first: it stores the pack's gift list,
 * finds both buttons, wires their clicks and subscribes to the animation's End and Event
 * callbacks. Animation events reveal gift slots one at a time, and the end of "RC" shows the
 * buttons. Either payout path advances the map level, raises _onClose and plays "TC", whose end
 * destroys the popup. The hasAwarded and isEnd flags are shared by both paths.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using System.Collections.Generic;
using DG.Tweening;

public class PopupPackInMap : MonoBehaviour
{
	

	/// <summary>
	/// Raised after a payout path has granted the rewards, just before the closing animation
	/// starts.
	/// </summary>
	public event Action _onClose;

	GameObject Button_Close;

	GameObject Button_Open;

	Transform m_transform;

	MapsManager m_mapsManager;

	/// <summary>
	/// Both payout paths return early when this is true, so the rewards are granted at most once.
	/// </summary>
	bool hasAwarded = false;
	/// <summary>
	/// Once set, every later click is ignored, including clicks during the fade-out.
	/// </summary>
	bool isEnd = false;

	/// <summary>
	/// Indexed directly by gift id, so it needs a sprite for every id the pack can return.
	/// </summary>
	public Sprite[] m_tools;

    public GameObject VideoNotReady;

	[SerializeField]
	GameObject[] _treasureList;

	[SerializeField]
	SkeletonAnimation m_Anim;

	[SerializeField]
	Sprite m_ButtonSpr;

	AdsGiftPack _popPack;

	List<int> _giftInPack;

	/// <summary>
	/// Rolled only when a gold gift is revealed, then read by both payout paths.
	/// </summary>
	int _goldInPack = -1;

	/// <summary>
	/// Set by AdsComplete and passed on to TryStepToNextLevel.
	/// </summary>
	bool isClaimed = false;
	/// <summary>
	/// 初始化奖励界面资源
	/// </summary>
	public void InitPack(MapsManager m_manager, AdsGiftPack pack) {
		this._popPack = pack;

		this._giftInPack = this._popPack.getGiftList();

		

		m_transform = transform.FindChild ("Scaler").FindChild ("Scaler");
		var bg = m_transform.FindChild ("Background_Level");
		this.m_mapsManager = m_manager;

		//隐藏起来的两个按钮
		Button_Close = m_transform.FindChild ("Background_Level").FindChild("Button_Close").gameObject;
		Button_Open = m_transform.FindChild ("Background_Level").FindChild("Open").gameObject;

		// Both buttons share OnButtonClick, which tells them apart by reference.
		addListener (Button_Close);
		addListener (Button_Open);

		//出现
		Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._uiPopupShow.loaded, -1f, 1f);
		Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._sndThrowGold.loaded, -1f, 1f);

		// Queues the looping "XH" after the current animation on track 0.
		m_Anim.state.AddAnimation(0, "XH", true, 0);
		m_Anim.state.End += state_End;
		m_Anim.state.Event += state_Event;
	}

    private void state_End(Spine.AnimationState state, int trackIndex) {
		// The current entry's text is the animation name that the switch matches.
		string animName = state.GetCurrent(trackIndex).ToString();
		switch (animName) {
			case "RC":
				bool isAdsReady = Glb<Aux_UnityAndroid>.Inst.hasAdVideo(true);
				if (isAdsReady) {
					Common_Expand.delayCall(this, () => {
						Button_Open.SetActive(true);
					}, UnityEngine.Random.Range(0f, .2f));
				}
				// The close button always appears after a random delay of 0 to 0.2 s. With no ad
				// ready, it is centred and enlarged to 640x210 so it fills the space left by the
				// hidden open button.
				Common_Expand.delayCall(this, () => {
					Button_Close.SetActive(true);
					//如果视频广告没有准备好，那么放大关闭按钮
					if (!isAdsReady) {
						var bRC = Button_Close.GetComponent<RectTransform>();
						bRC.anchoredPosition = new Vector3(0f, bRC.anchoredPosition.y, 0f);
						bRC.sizeDelta = new Vector2(640f, 210f);
						Button_Close.GetComponent<Image>().sprite = m_ButtonSpr;
					}
				}, UnityEngine.Random.Range(0f, .2f));
				break;
			// "TC" is started by ButtonsOut, so the popup is destroyed only after the closing
			// animation ends.
			case "TC":
				Destroy(this.gameObject);
				break;
			default:
				break;
				
		}
	}

	private void state_Event(Spine.AnimationState state, int trackIndex, Spine.Event e) {
		// DJRC1 to DJRC3 reveal slots 0 to 2, so the gift list needs at least three entries.
		string eName = e.ToString();
		switch (eName) {
			case "DJRC1":
				this.ShowAnReward(0);
				break;
			case "DJRC2":
				this.ShowAnReward(1);
				break;
			case "DJRC3":
				this.ShowAnReward(2);
				break;
			default:
				break;
		}
	}

	void ShowAnReward(int index) {
		int g = this._giftInPack[index];
		this._treasureList[index].SetActive(true);
		//开启淡入动画
		_treasureList[index].GetComponent<CanvasGroup>().DOFade(0, .5f).From();
		//设置图片资源
		Image tmpIm = _treasureList[index].transform.FindChild("Image").GetComponent<Image>();

		tmpIm.sprite = m_tools [g];
		tmpIm.SetNativeSize();

		switch (g) {
			case 0:
				_treasureList[index].setLabel("Text_Name", "Lollipop");
				break;
			case 1:
				_treasureList[index].setLabel("Text_Name", "Grip Glove");
				break;
			case 2:
				_treasureList[index].setLabel("Text_Name", "Firework");
				break;
			case 3:
				_treasureList[index].setLabel("Text_Name", "Fairy Wand");
				break;
			case 4:
				_treasureList[index].setLabel("Text_Name", "Flying Saucer");
				break;
			case 5:
				_treasureList[index].setLabel("Text_Name", "Golds");
				// The integer Range excludes its maximum, giving 40 to 59. For example, a roll of
				// 45 shows "x45" and pays 45 on close, or 90 after an ad.
				this._goldInPack = UnityEngine.Random.Range(40, 60);
				_treasureList[index].setLabel("Text_Count", "x" + this._goldInPack.ToString());
				break;
			case 6:
				_treasureList[index].setLabel("Text_Name", "Unlimited Life");
				break;
			default:
				break;
		}
	}


	/// <summary>
	/// Only hides the buttons and marks the pack as claimed; it grants no rewards itself.
	/// </summary>
	public void AdsComplete() {
		Button_Open.SetActive(false);
        Button_Close.SetActive(false);
		isClaimed = true;
	}


	

	void addListener(GameObject m_obj) {
		EventTriggerListener.Get (m_obj).onClick = OnButtonClick;
	}

	void OnButtonClick(GameObject go) {

		if (isEnd) return;

		Debug.Log ("开礼包click@" + Time.time);
		Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._btnClick.loaded, -1f, 1f);

		if (go == Button_Close) {
			if (hasAwarded) return;

			
			
			if (this._popPack == null) {
				throw new UnityException("no pop pack!");
			}

			// The plain path grants one of each tool, the gold once, and an unlimited-lives value
			// of 3600, half the ad path's.
			var len = this._giftInPack.Count;
			len.logConsole();
			for (int i = 0; i < len; i++) {
				int g = this._giftInPack[i];
				switch (g) {
					case 0:
						M_GameData.AddTool (M_Tool_Type.Hammer, 1);
						break;
					case 1:
						M_GameData.AddTool (M_Tool_Type.ExchangeItems, 1);
						break;
					case 2:
						M_GameData.AddTool (M_Tool_Type.FlyBroom, 1);
						break;
					case 3:
						M_GameData.AddTool (M_Tool_Type.ResetAllItems, 1);
						break;
					case 4:
						M_GameData.AddTool (M_Tool_Type.MagicCap, 1);
						break;
					case 5:
						M_GameData.AddPlayerGold (this._goldInPack);
						Glb<Aux_UnityAndroid>.Inst.umengBonus_Gold (Aux_UnityAndroid.BonusID_Gold_StarPack, this._goldInPack);
						break;
					case 6:
						M_GameData.SetUnlimitedLivesTimeStamp(3600);
						break;
					default:
						break;
				}
			}


			hasAwarded = true;
			isEnd = true;
			if (m_mapsManager != null) {
				m_mapsManager.TryStepToNextLevel(isClaimed, M_VungleAds.Ads_Pack_Level_109);
			}

			if (this._onClose != null) {
				this._onClose();
			}
			this.ButtonsOut();
		} else if (go == Button_Open) {
			if (Glb<Aux_UnityAndroid>.Inst.hasAdVideo(false) || M_Functions.IsTestMod) {
				Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._GetItemReward.loaded, -1f, 1f);

				float delayTime = Vals.Inst._adsVideoAwardDelay;
				// While the "ads" time lock is active, the click does nothing.
				if (Common_Expand.isTimeLock("ads", delayTime)) {
					return;
				}
				// Grants double amounts. It may be reached both directly and through the delayed
				// completion callback; the hasAwarded check lets only the first call pay.
				System.Action endFunc1 = () => {
					if (hasAwarded) return;

					if (this._popPack == null) {
						throw new UnityException("no pop pack!");
					}

					var len = this._giftInPack.Count;
					len.logConsole();
					for (int i = 0; i < len; i++) {
						int g = this._giftInPack[i];
						switch (g) {
							case 0:
								M_GameData.AddTool (M_Tool_Type.Hammer, 2);
								break;
							case 1:
								M_GameData.AddTool (M_Tool_Type.ExchangeItems, 2);
								break;
							case 2:
								M_GameData.AddTool (M_Tool_Type.FlyBroom, 2);
								break;
							case 3:
								M_GameData.AddTool (M_Tool_Type.ResetAllItems, 2);
								break;
							case 4:
								M_GameData.AddTool (M_Tool_Type.MagicCap, 2);
								break;
							case 5:
								M_GameData.AddPlayerGold (this._goldInPack * 2);
								Glb<Aux_UnityAndroid>.Inst.umengBonus_Gold (Aux_UnityAndroid.BonusID_Gold_StarPack, this._goldInPack * 2);
								break;
							case 6:
								//获得了2个小时无限生命
								M_GameData.SetUnlimitedLivesTimeStamp(7200);
								break;
							default:
								break;
						}
					}

					hasAwarded = true;

					isEnd = true;
					if (m_mapsManager != null) {
						m_mapsManager.TryStepToNextLevel(isClaimed, M_VungleAds.Ads_Pack_Level_109);
					}

					if (this._onClose != null) {
						this._onClose();
					}
					this.ButtonsOut();
				};

				// After the ad completes, waits delayTime before granting the rewards.
				System.Action onAdComplete = () => {
					Common_Expand.delayCall(this, endFunc1, delayTime);
				};
				// In the Windows editor the ad is skipped and the doubled rewards are granted at
				// once.
				if (UnityEngine.Application.platform == RuntimePlatform.WindowsEditor) {
					endFunc1();
				} else {
					Glb<Aux_UnityAndroid>.Inst.showAdVideo(onAdComplete, endFunc1, null);
				}

			} else {
				// Shown when no ad is available and test mode is off.
				Instantiate(this.VideoNotReady, Vector2.zero, Quaternion.identity);
			}

		}
	}

	void ButtonsOut() {
		Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._uiPopupEnd.loaded, -1f, 1f);
		m_Anim.state.SetAnimation(0, "TC", false);
		// The buttons get a new CanvasGroup for the fade, while the treasure slots reuse their
		// existing one.
		Button_Close.AddComponent<CanvasGroup>().DOFade(0f, .5f);
		Button_Open.AddComponent<CanvasGroup>().DOFade(0f, .5f);
		for (int i = 0, l = _treasureList.Length; i < l; i++) {
			_treasureList[i].GetComponent<CanvasGroup>().DOFade(0f, .5f);
		}
	}


}
