/*
 * Runs the shop panel: gold packs bought by in-app purchase, a rewarded video that grants gold
 * behind a cooldown, a remove-ads entry and a restore-purchases button. Start lays out the panel
 * and moves the gold counter to the raised position taken from HeadInMap. It also hides the map's
 * gold, heart and ad icon, and OnDestroy shows them again. refreshAdsBtn and the refreshAdsCDTime
 * coroutine share CDTimeInSeconds and isAdsCDing to draw the cooldown. Each reward goes to one of
 * three places: the map's fly-gold effect, coGiftGoldFly (which credits gold as each coin lands),
 * or straight into saved gold when neither view is up.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System;
using UnityEngine.UI;
public class ShopManager : MonoBehaviour
{
    public GameObject[] BuyButtons;
    public GameObject VideoNotReady;
    public GameObject RemoveAds;
    [SerializeField]
    GameObject ButtonClose;
    [SerializeField]
    GameObject ButtonRestore;
    [SerializeField]
    GameObject CD_Mask;
    [SerializeField]
    GameObject CD_Ads;
    [SerializeField]
    GameObject Ads_Img;
    [SerializeField]
    Text CDTimer;
    [SerializeField]
    Text _gold;
    [SerializeField]
    RectTransform _goldImgTrans_shop;
    [SerializeField]
    RectTransform _top;
    [SerializeField]
    RectTransform _btnClose;
    [SerializeField]
    GameObject _FlyGold;
    [SerializeField]
    AnimationCurve _FlyGoldCurve;
    GameObject m_Panel_Gold;
    GameObject NoAdsButton;
    GameObject AdsButton;
    GameObject m_Scaler;
    /// <summary>
    /// Seconds left on the video cooldown; refreshAdsBtn sets it and the coroutine counts it down.
    /// </summary>
    int CDTimeInSeconds;
    /// <summary>
    /// Ensures the video reward is granted once, even though endFunc can be reached both through
    /// the delayed call and through the video callbacks.
    /// </summary>
    bool hasAwarded = false;
    /// <summary>
    /// True while the countdown coroutine runs. It stops a second coroutine from starting and makes
    /// ui_btnAds ignore clicks.
    /// </summary>
    bool isAdsCDing = false;
    /// <summary>
    /// Makes the close sequence one-shot.
    /// </summary>
    bool isEnd = false;
    /// <summary>
    /// Divisor applied to the HeadInMap gold positions. It stays 1 in the map scene; elsewhere it
    /// is this panel's x scale.
    /// </summary>
    float UIScale = 1f;
    // Use this for initialization
    void Start()
    {
        m_Scaler = transform.FindChild("Scaler").FindChild("Scaler").gameObject;

        if (Application.loadedLevelName != "MapSence") UIScale = GetComponent<RectTransform>().localScale.x;

        Transform k_Level = m_Scaler.transform.FindChild("Background_Level");
        AdsButton = k_Level.FindChild("Ads").gameObject;
        NoAdsButton = k_Level.FindChild("NoAds").gameObject;
        refreshAdsBtn();

        m_Panel_Gold = m_Scaler.transform.FindChild("Panel_Gold").gameObject;

        m_Scaler.transform.localPosition = Vector2.zero;
        // Top bar and close button take on the parent's scale; with a parent scale of 0.8 they
        // shrink to 0.8 of their own scale.
        var f_scale = m_Scaler.transform.parent.localScale.x;
        _top.localScale *= f_scale;
        _btnClose.localScale *= f_scale;

        var _goldImg = _gold.transform.parent as RectTransform;
        _goldImg.sizeDelta = HeadInMap._goldSize;
        _goldImg.position = HeadInMap._goldPos / UIScale;
        _gold.text = M_GameData.GetPlayerGold().ToString();
        // isShopOpen turns true only when this tween ends; rewards granted before then skip the
        // shop's coin flight.
        _goldImg.DOMove(HeadInMap._goldUpPos / UIScale, 0.4f).OnComplete(() =>
        {
            M_Functions.isShopOpen = true;
        });

        // Hides the native ad icon while the shop is up; OnDestroy shows it again in the map
        // scene.
        Glb<Aux_UnityAndroid>.Inst.showAdIcon(false, 0, 0, -1, -1);
        var k_map = HeadInMap.Instance;
        // HeadInMap.Instance can be null outside the map scene, so the map widgets are touched
        // only when it exists.
        if (k_map != null)
        {
            k_map.GoldMove(true);
            k_map._goldTrans.gameObject.SetActive(false);
            k_map._heartTrans.gameObject.SetActive(false);
            k_map._adIconFrame.SetActive(false);
        }
    }

    /// <summary>
    /// With cooldown left, the ad button shows the mask, timer and cooling art. Mask fill is
    /// remaining over total; for example, 1800 seconds left of 3600 gives a fill of 0.5. With no
    /// cooldown, the button shows only if a video is available.
    /// </summary>
    public void refreshAdsBtn()
    {
        CDTimeInSeconds = M_GameData.GetRewardAdsCDTime(AdsCDType.Ads_AddGold);
        if (CDTimeInSeconds > 0)
        {
            AdsButton.SetActive(true);
            CD_Mask.SetActive(true);
            CD_Ads.SetActive(true);
            Ads_Img.SetActive(false);
            CD_Mask.GetComponent<Image>().fillAmount = (float)CDTimeInSeconds / M_Functions.AdsCDTimeInSeconds;
            CDTimer.text = M_Functions.IntToTimeType_Hour(CDTimeInSeconds);
            // Starts the countdown only if one is not already running; two coroutines would each
            // subtract a second every tick.
            if (!isAdsCDing)
                StartCoroutine(refreshAdsCDTime());
            isAdsCDing = true;

            // hasAwarded is true only right after a video reward, so the button animation and
            // cooldown fade-in play only then.
            if (hasAwarded)
            {
                AdsButton.GetComponent<Aux_BtnAni>().ui_onClick(null, null);
                if (CD_Ads.GetComponent<CanvasGroup>() != null)
                    CD_Ads.GetComponent<CanvasGroup>().DOFade(1f, 0.3f);
            }

        }
        else
            if (Glb<Aux_UnityAndroid>.Inst.hasAdVideo(true))
                AdsButton.SetActive(true);
            else
                AdsButton.SetActive(false);

        // Remove-ads and restore show only while ads still play; restore also needs iOS or test
        // mode.
        if (M_GameData.GetIsPlayAds())
        {
            NoAdsButton.GetComponent<Image>().enabled = true;
            NoAdsButton.setChildrenActive(true);
            //恢复购买按钮
            if (Glb<Aux_UnityAndroid>.Inst.isIos() || M_Functions.IsTestMod)
                ButtonRestore.SetActive(true);
        }
        else
        {
            NoAdsButton.GetComponent<Image>().enabled = false;
            NoAdsButton.setChildrenActive(false);
            //恢复购买按钮
            ButtonRestore.SetActive(false);
        }

    }
    /// <summary>
    /// Ticks once a second until the cooldown reaches zero, updating the mask and timer. It then
    /// fades the video art in, hides the mask, and fades out and deactivates the cooldown art.
    /// </summary>
    IEnumerator refreshAdsCDTime()
    {
        while (CDTimeInSeconds > 0)
        {
            yield return new WaitForSeconds(1f);
            CDTimeInSeconds--;
            CD_Mask.GetComponent<Image>().fillAmount = (float)CDTimeInSeconds / M_Functions.AdsCDTimeInSeconds;
            CDTimer.text = M_Functions.IntToTimeType_Hour(CDTimeInSeconds);
        }
        Ads_Img.SetActive(true);
        // From() makes the fade run from alpha 0 up to the current alpha, so the art fades in.
        Ads_Img.AddComponent<CanvasGroup>().DOFade(0, 0.3f).From();
        CD_Mask.SetActive(false);
        CD_Ads.AddComponent<CanvasGroup>().DOFade(0, 0.3f).OnComplete(() =>
        {
            CD_Ads.SetActive(false);
        });
        // Clearing the flag lets the ad button take clicks again and lets a later refreshAdsBtn
        // start a new countdown.
        isAdsCDing = false;
        AdsButton.GetComponent<Aux_BtnAni>().ui_onClick(null, null);
    }

    /// <summary>
    /// The map gold is re-shown whenever the map exists. The ad icon is re-shown only in the map
    /// scene, and its frame only if showAdIcon returns true.
    /// </summary>
    void OnDestroy()
    {
        var _map = HeadInMap.Instance;
        if (_map != null)
            _map._goldTrans.gameObject.SetActive(true);

        if (Application.loadedLevelName != "MapSence")
            return;


        var _r = Vals.Inst._adIconRect;
        if (Glb<Aux_UnityAndroid>.Inst.showAdIcon(true, (int)_r.width, (int)_r.height, (int)_r.x, (int)_r.y) && _map != null)
            _map._adIconFrame.SetActive(true);

        Common_Expand.logConsole("shop destroy");
    }
    #region UI事件
    //按钮——购买礼包
    public void ui_btnBuy(int i)
    {
        Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._btnClick.loaded);
        if (Common_Expand.isTimeLock("btn", 1))
            return;
        var productName = Aux_UnityAndroid.productList[i];

        Glb<Aux_UnityAndroid>.Inst.iapBuy(productName, () =>
       {
           switch (i)
           {
               case 0:
                   // The reward is routed in this order: the map's flying gold if the map scene is
                   // loaded; otherwise the shop's own coin flight if the shop is open, with the
                   // close button locked for a second; otherwise a direct credit.
                   if (UnityEngine.SceneManagement.SceneManager.GetSceneByName("MapSence").isLoaded)
                       MapsManager._inst.AddFlyGold(HeadInMap.Instance._goldImgTrans.position, GoldFlyType.Buy_Gold100, refreshGold);
                   else if (M_Functions.isShopOpen)
                   {
                       StartCoroutine(coGiftGoldFly(_goldImgTrans_shop.position, GoldFlyType.Buy_Gold100, refreshGold));
                       // Closing destroys this object, which stops coGiftGoldFly. That coroutine
                       // credits gold coin by coin, so the close button is locked while it runs.
                       Common_Expand.isTimeLock("lockCloseButton", duration: 1);
                   }
                   else
                       M_GameData.AddPlayerGold(100);
                   // Under the flight routes the gold is credited as coins land, and refreshGold
                   // keeps the label current.
                   _gold.text = M_GameData.GetPlayerGold().ToString();
                   break;
               case 1:
                   if (UnityEngine.SceneManagement.SceneManager.GetSceneByName("MapSence").isLoaded)
                       MapsManager._inst.AddFlyGold(HeadInMap.Instance._goldImgTrans.position, GoldFlyType.Buy_Gold550, refreshGold);
                   else if (M_Functions.isShopOpen)
                   {
                       StartCoroutine(coGiftGoldFly(_goldImgTrans_shop.position, GoldFlyType.Buy_Gold550, refreshGold));
                       Common_Expand.isTimeLock("lockCloseButton", duration: 1);
                   }
                   else
                       M_GameData.AddPlayerGold(550);
                   M_GameData.SetIsPlayAds(false);
                   Glb<Aux_UnityAndroid>.Inst.cancelAdInterHome();
                   _gold.text = M_GameData.GetPlayerGold().ToString();
                   break;
               case 2:
                   if (UnityEngine.SceneManagement.SceneManager.GetSceneByName("MapSence").isLoaded)
                       MapsManager._inst.AddFlyGold(HeadInMap.Instance._goldImgTrans.position, GoldFlyType.Buy_Gold1200, refreshGold);
                   else if (M_Functions.isShopOpen)
                   {
                       StartCoroutine(coGiftGoldFly(_goldImgTrans_shop.position, GoldFlyType.Buy_Gold1200, refreshGold));
                       Common_Expand.isTimeLock("lockCloseButton", duration: 1);
                   }
                   else
                       M_GameData.AddPlayerGold(1200);
                   _gold.text = M_GameData.GetPlayerGold().ToString();
                   M_GameData.SetIsPlayAds(false);
                   Glb<Aux_UnityAndroid>.Inst.cancelAdInterHome();
                   break;
           }
           // Analytics for the purchase are sent after the reward has been routed.
           Glb<Aux_UnityAndroid>.Inst.umengPay(productName);
       });

    }

    //返回按钮
    public void ui_btnCancel()
    {
        Common_Expand.logConsole("btnCancel click");
        // This check comes first, so close is refused for a second after a coin flight starts.
        if (Common_Expand.isTimeLock("lockCloseButton", 1))
            return;

        if (isEnd)
            return;
        isEnd = true;

        Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._btnClick.loaded);
        var _goldImg = _gold.transform.parent as RectTransform;
        var _map = HeadInMap.Instance;
        if (_map != null)
            _map._heartTrans.gameObject.SetActive(true);
        // Both this tween and the group exit animation end by destroying the panel, so it goes
        // away when the first of them finishes.
        _goldImg.DOMove(HeadInMap._goldPos / UIScale, 0.4f).OnComplete(() =>
        {
            if (this.gameObject != null) Destroy(this.gameObject);
        });
        if (UnityEngine.SceneManagement.SceneManager.GetSceneByName("MapSence").isLoaded)
            HeadInMap.Instance.GoldMove(false);

        // Cleared at once, so purchase callbacks arriving after this point credit gold directly
        // instead of flying it here.
        M_Functions.isShopOpen = false;
        Aux_BtnAni.grpOut("shop", () =>
        {
            Common_Expand.logConsole("shop close");
            if (this.gameObject != null) Destroy(this.gameObject);
        });


    }

    /// <summary>
    /// Spawns count coins, each worth goldAdd. The totals match the packs: video 25x2=50,
    /// Buy_Gold100 20x5=100, Buy_Gold550 22x25=550, Buy_Gold1200 24x50=1200, and special offer
    /// 20x30-1=599.
    /// </summary>
    IEnumerator coGiftGoldFly(Vector3 startPos, GoldFlyType m_type, Action callBackFun = null)
    {
        var oriScale = _FlyGold.transform.localScale;
        int count = 20;
        int goldAdd = 5;
        int OffsetGold = 0;
        bool isOffset = false;
        bool isStandPos = false;
        switch (m_type)
        {
            case GoldFlyType.GoldPack:
                count = M_Functions.RandomInt(10) + 15;
                goldAdd = 2;
                // OffsetGold is still 0 here, so the logged amount is count times 2.
                Glb<Aux_UnityAndroid>.Inst.umengBonus_Gold(Aux_UnityAndroid.BonusID_Gold_GoldPack, count * goldAdd - OffsetGold);
                break;
            case GoldFlyType.Ads_Gold:
                count = 25;
                goldAdd = 2;
                isStandPos = true;
                break;
            case GoldFlyType.Buy_Gold100:
                count = 20;
                goldAdd = 5;
                isStandPos = true;
                break;
            case GoldFlyType.Buy_Gold550:
                count = 22;
                goldAdd = 25;
                isStandPos = true;
                break;
            case GoldFlyType.Buy_Gold1200:
                count = 24;
                goldAdd = 50;
                isStandPos = true;
                break;
            case GoldFlyType.Buy_SpecialOffer:
                count = 20;
                goldAdd = 30;
                isOffset = true;
                OffsetGold = -1;
                isStandPos = true;
                break;
        }

        var finalPos = _goldImgTrans_shop.position;
        for (int i = 0; i < count; i++)
        {
            // Flight time is 0.6 to 1.2 seconds; fixed-start types scale it by 0.8, giving 0.48 to
            // 0.96.
            float time = 0.8f + UnityEngine.Random.Range(-0.2f, 0.4f);
            if (isStandPos)
                time *= 0.8f;
            var flyGold = Instantiate(_FlyGold, startPos, Quaternion.identity) as GameObject;
            // Catmull-Rom path with four points: the start; a random outward point 100 to 600
            // units away (64 to 384 for GoldPack); the halfway vector to the target rotated by up
            // to 15 degrees; and the gold icon.
            Vector3[] flyPath = new Vector3[4];
            flyPath[0] = flyGold.transform.position;
            flyPath[3] = finalPos;
            Vector3 randDir = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
            randDir.Normalize();
            if (isStandPos)
                flyPath[1] = flyPath[0] + randDir * UnityEngine.Random.Range(100f, 600f);
            else
                flyPath[1] = flyPath[0] + randDir * UnityEngine.Random.Range(64f, 384f);
            flyPath[2] = flyPath[1] + ((flyPath[3] - flyPath[1]) * 0.5f).rotateZ(UnityEngine.Random.Range(-15f, 15f));
            var tween = flyGold.transform.DOPath(flyPath, time, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(_FlyGoldCurve);
            // Grows to 1.6 times a random 0.8 to 1.5 over the first two thirds of the flight, then
            // shrinks back to the original scale over the last third.
            flyGold.transform.DOScale(1.6f * UnityEngine.Random.Range(0.8f, 1.5f), time * 0.6666f).SetEase(Ease.OutCirc);
            flyGold.transform.DOScale(oriScale, time * 0.3333f).SetEase(Ease.InCirc).SetDelay(time * 0.6666f);
            if (isStandPos)
                flyGold.GetComponent<SpriteRenderer>().DOFade(0, time * 0.8f).SetEase(Ease.InExpo).From();
            flyGold.transform.localEulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(-45f, 45f));
            var lr = UnityEngine.Random.Range(0, 2) == 1 ? 1f : -1f;
            var randRot = Vector3.zero;
            randRot.z = UnityEngine.Random.Range(0f, 90f) * lr;
            flyGold.transform.DORotate(randRot, time, RotateMode.LocalAxisAdd);
            // All the landing closures share the same isOffset and OffsetGold. The first coin to
            // land gets the offset (30-1=29) and clears it, so every later coin adds the full 30.
            tween.OnComplete(() =>
            {
                Destroy(flyGold.gameObject);
                if (isOffset)
                {
                    M_GameData.AddPlayerGold(goldAdd + OffsetGold);
                    isOffset = false;
                }
                else
                    M_GameData.AddPlayerGold(goldAdd);
                refreshGold();
                if (callBackFun != null)
                    callBackFun();
                Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._sndFlyGold.loaded);
            });
            // A wait of at most 5 ms between spawns, so all coins leave within a few frames.
            yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.005f));
        }
        // Runs before the coins land, so it shows the total as it stands then; each landing
        // refreshes the label again.
        refreshGold();
    }

    void refreshGold()
    {
        // Skips the update while the label is hidden.
        if (_gold.isActiveAndEnabled)
            _gold.text = M_GameData.GetPlayerGold().ToString();
    }

    //按钮——不再看广告
    public void ui_btnNoAds()
    {
        Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._btnClick.loaded);
        if (Common_Expand.isTimeLock("btn", 1))
            return;
        // Opens the remove-ads popup as a separate object.
        GameObject m_RemoveAds = Instantiate(RemoveAds, Vector3.zero, Quaternion.identity) as GameObject;

    }

    #endregion



    #region 看视频得金币


    //看视频按钮——看视频得奖励
    public void ui_btnAds()
    {
        // Checked before the click sound, so a cooling button stays silent.
        if (isAdsCDing)
            return;
        Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._btnClick.loaded);
        if (Common_Expand.isTimeLock("btn", 1))
            return;
        if (Glb<Aux_UnityAndroid>.Inst.hasAdVideo(true))
        {
            float delayTime = Vals.Inst._adsVideoAwardDelay;
            // Uses a separate "ads" lock that lasts as long as the award delay.
            if (Common_Expand.isTimeLock("ads", delayTime))
                return;



            hasAwarded = false;
            // The reward routine. It resets the cooldown, routes 50 gold the same way purchases
            // do, logs the bonus, then marks the reward as given.
            Action endFunc = () =>
            {
                if (hasAwarded)
                    return;
                M_GameData.resetRewardAdsCDTime(AdsCDType.Ads_AddGold);
                if (UnityEngine.SceneManagement.SceneManager.GetSceneByName("MapSence").isLoaded)
                    MapsManager._inst.AddFlyGold(HeadInMap.Instance._goldImgTrans.position, GoldFlyType.Ads_Gold, refreshGold);
                else if (M_Functions.isShopOpen)
                {
                    StartCoroutine(coGiftGoldFly(_goldImgTrans_shop.position, GoldFlyType.Ads_Gold, refreshGold));
                    Common_Expand.isTimeLock("lockCloseButton", duration: 1);
                }
                else
                    M_GameData.AddPlayerGold(50);
                _gold.text = M_GameData.GetPlayerGold().ToString();
                Glb<Aux_UnityAndroid>.Inst.umengBonus_Gold(Aux_UnityAndroid.BonusID_Gold_WatchAds, 50);
                hasAwarded = true;
                // Runs after hasAwarded is set, so refreshAdsBtn sees the new cooldown and plays
                // the award animation.
                refreshAdsBtn();
            };

            Action iniDelayAct_ads = () =>
            {
                Common_Expand.delayCall(this, endFunc, delayTime);
            };
            // Schedules endFunc after delayTime right away, and also hands the same scheduler and
            // endFunc to showAdVideo; hasAwarded keeps the reward to one grant.
            iniDelayAct_ads();
            Glb<Aux_UnityAndroid>.Inst.showAdVideo(iniDelayAct_ads, endFunc, null);
        }
        else
        {
            // With no video available, a not-ready popup is shown instead.
            GameObject m_NotReady = Instantiate(VideoNotReady, Vector3.zero, Quaternion.identity) as GameObject;
        }
    }
    #endregion


    #region 恢复购买
    //按钮——恢复购买
    public void ui_btnRestore()
    {
        Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._btnClick.loaded);
        if (Common_Expand.isTimeLock("btn", 1))
            return;
        // Hands the restore request to the platform layer.
        Glb<Aux_UnityAndroid>.Inst.Restore();
    }
    #endregion
}
