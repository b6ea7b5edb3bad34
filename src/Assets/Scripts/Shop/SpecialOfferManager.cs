/*
 * Shows the special-offer popup with a Spine hero. Start slides the panel in, wires close and buy,
 * holds the hero still for half a second and shows the offer's remaining time. Either button sets
 * isEnd, slides the panel out and plays the exit animation. It also asks the map manager to step
 * to the next level, when initInMap provided one. Buying registers a purchase callback that grants
 * the pack and closes the offer.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SpecialOfferManager : MonoBehaviour {
    GameObject BuyButton;
    GameObject ButtonClose;
    GameObject m_Scaler;
    SkeletonAnimation m_HeroAnimation;
    Text m_TextLastTime;
    bool isEnd;
    MapsManager m_mapManager;

    void Start()
    {
        m_Scaler = transform.FindChild("Scaler").FindChild("Scaler").gameObject;

        UIMovement.GetInstance().UI_MoveIn(m_Scaler);

        ButtonClose = m_Scaler.transform.FindChild("Button_Close").gameObject;
        addListener(ButtonClose);
        BuyButton = m_Scaler.transform.FindChild("BUY").gameObject;
        addListener(BuyButton);

        m_HeroAnimation = m_Scaler.transform.FindChild("Hero").GetComponent<SkeletonAnimation>();
        // The end handler chains animations: the entry animation leads into a loop, and the exit
        // animation hides the hero.
        m_HeroAnimation.state.End += state_End;

        // A time scale of 0 freezes the hero until the delayed call restores it after 0.5 seconds.
        m_HeroAnimation.timeScale = 0f;
        Common_Expand.delayCall(this, () =>
        {
            m_HeroAnimation.timeScale = 1f;
            
        }, 0.5f);

        m_TextLastTime = m_Scaler.transform.FindChild("Text").GetComponent<Text>();
        m_TextLastTime.text = M_GameData.GetSpecialOfferTime();
    }

    void state_End(Spine.AnimationState state, int trackIndex)
    {
        // Matches the ended entry's string form against animation names. "huodong_RC" starts
        // "huodong_XH" looping on track 1; "huodong_TC" hides the hero.
        switch (state.GetCurrent(trackIndex).ToString())
        {
            
            case "huodong_RC" :
                m_HeroAnimation.state.SetAnimation(1, "huodong_XH", true);
                break;
            case "huodong_TC":
               m_HeroAnimation.gameObject.SetActive(false);
                break; 
            default:
                break;
        }
        
    }

    /// <summary>
    /// Optional. Without it, closing the popup does not advance the level.
    /// </summary>
    public void initInMap(MapsManager m_manager)
    {        
        m_mapManager = m_manager;
    }

    void addListener(GameObject m_obj)
    {
        EventTriggerListener.Get(m_obj).onClick = OnButtonClick;//添加监听函数
    }
    void OnButtonClick(GameObject go)
    {
        if (isEnd)
            return;

        Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._btnClick.loaded);
        if (go == ButtonClose)
        {
            isEnd = true;
            UIMovement.GetInstance().UI_MoveOut(m_Scaler);
            m_HeroAnimation.state.SetAnimation(2, "huodong_TC", false);
            if (m_mapManager != null)
                m_mapManager.TryStepToNextLevel(false, M_VungleAds.Ads_AdsRevive);
        }
        else if (go == BuyButton)
        {
            // Purchase reward: clears the cheap-offer flag and grants 599 gold, flown as 20 coins
            // of 30 minus 1 in the map scene. It then sets 3600 seconds of unlimited lives, closes
            // the offer and refreshes the map header.
            Action iniActAction = () =>
            {
                M_GameData.rwHasCheapOffer = false;
                //金币增加_兑换
                if (UnityEngine.SceneManagement.SceneManager.GetSceneByName("MapSence").isLoaded)
                    MapsManager._inst.AddFlyGold(HeadInMap.Instance._goldImgTrans.position, GoldFlyType.Buy_SpecialOffer);
                else
                    M_GameData.AddPlayerGold(599);
                M_GameData.SetUnlimitedLivesTimeStamp(3600); //设置1小时无限生命
                M_GameData.CloseSpecialOffer();
                if (Application.loadedLevelName == "MapSence")
                {
                    HeadInMap.Instance.RefreshSpecialOffer();
                    HeadInMap.Instance.checkTime();
                }
                Glb<Aux_UnityAndroid>.Inst.umengPay(Aux_UnityAndroid.product_package1);
            };

            Glb<Aux_UnityAndroid>.Inst.iapBuy(Aux_UnityAndroid.product_package1, iniActAction);
            // In the Windows editor the reward also runs directly, so that path works there
            // without a store.
            if (Application.platform == RuntimePlatform.WindowsEditor)  iniActAction();
            // The popup closes right away; it does not wait for the purchase result.
            isEnd = true;
            UIMovement.GetInstance().UI_MoveOut(m_Scaler);
            m_HeroAnimation.state.SetAnimation(2, "huodong_TC", false);
            if (m_mapManager != null)
                m_mapManager.TryStepToNextLevel(false, M_VungleAds.Ads_AdsRevive);
        }
    }


}
