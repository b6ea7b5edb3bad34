/*
 * Runs a popup that refills hearts either for gold or by watching a rewarded video ad. Start finds
 * the buttons under the nested Scaler objects and prices the gold refill from the current heart
 * count. It then either starts a countdown coroutine for the ad cooldown or shows or hides the ad
 * button depending on whether a video is available. Every button routes through OnButtonClick, and
 * the isEnd flag stops further clicks once the popup is closing. A successful refill or ad reward
 * calls moveOut, which flies the panel toward the map's heart icon, shrinks it and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using CC;

public class GetMoreManager : MonoBehaviour
{
    Transform m_transform;

    int GoldNeeds = 200;
    int CurrentHeart;

    int CDTimeInSeconds;

    [SerializeField]
    Text MSG;

    GameObject Button_Ads;
    GameObject Button_Close;
    GameObject Button_RefillLives;

    [SerializeField]
    Text CDTimer;
    [SerializeField]
    Text Text_Golds;

    public GameObject VideoNotReady;
    public GameObject Shop;

    [SerializeField]
    GameObject CD_Mask;
    [SerializeField]
    GameObject CD_Ads;
    [SerializeField]
    GameObject Ads_Img;

    HeadInMap m_headInMap;

    bool isAdsCDing;
    bool isEnd = false;

    // Use this for initialization
    void Start()
    {
        // Two nested children share the name Scaler. m_transform is the inner one, while moveOut
        // looks up Curtain under the outer one.
        m_transform = transform.FindChild("Scaler").FindChild("Scaler");

        Button_Close = m_transform.FindChild("Button_Close").gameObject;
        Button_RefillLives = m_transform.FindChild("Background_Level").FindChild("RefillLives").gameObject;
        Button_Ads = m_transform.FindChild("Background_Level").FindChild("AdsButton").gameObject;

        addListener(Button_Close);
        addListener(Button_RefillLives);
        addListener(Button_Ads);
        Button_RefillLives.transform.FindChild("GoldBar").FindChild("Text_Count").GetComponent<Text>().text = GoldNeeds.ToString();

        if (Application.loadedLevelName == "MapSence")
        {
            // Outside the map scene this stays null. Its later uses sit in empty catch blocks, so
            // the map update and the fly-to-heart move are simply skipped there.
            m_headInMap = HeadInMap.Instance;
        }
        if (M_GameData.getHeart() > 4)
        {
            Button_RefillLives.SetActive(false);
        }
        else
        {
            Button_RefillLives.SetActive(true);
            CurrentHeart = M_GameData.getHeart();
            // Each heart lowers the price by 40. For example, 2 hearts cost 200 - 80 = 120 gold,
            // and 4 hearts cost 40.
            GoldNeeds = 200 - CurrentHeart * 40;
            Text_Golds.text = GoldNeeds.ToString();
        }
        CDTimeInSeconds = M_GameData.GetRewardAdsCDTime(AdsCDType.Ads_AddHeart);

        if (CDTimeInSeconds > 0)
        {
            Button_Ads.SetActive(true);
            CD_Mask.SetActive(true);
            CD_Ads.SetActive(true);
            Ads_Img.SetActive(false);

            isAdsCDing = true;
            // The mask shows the fraction of cooldown left. For example, if the remaining time is
            // half of M_Functions.AdsCDTimeInSeconds, the fill is 0.5.
            CD_Mask.GetComponent<Image>().fillAmount = CDTimeInSeconds * 1.0f / M_Functions.AdsCDTimeInSeconds;
            CDTimer.text = M_Functions.IntToTimeType_Hour(CDTimeInSeconds);
            // Stopping by name first keeps a single countdown running.
            StopCoroutine("refreshAdsCDTime");
            StartCoroutine("refreshAdsCDTime");
            if(M_GameData.getHeart() >= 5)
            {
                MSG.text = "Your life is full!";
            }
        }
        else
        {
            if (Glb<Aux_UnityAndroid>.Inst.hasAdVideo(true))
            {
                Button_Ads.SetActive(true);
                if (M_GameData.getHeart() >= 5)
                {
                    MSG.text = "Your life is full!";
                }
            }
            else
            {
                Button_Ads.SetActive(false);
                if(M_GameData.getHeart() < 5)
                {
                    Button_RefillLives.SetActive(true);
                    MSG.text = "Refill lives with coins!";
                    // With no video available, the refill button takes the hidden ad button's
                    // place.
                    Button_RefillLives.transform.position = Button_Ads.transform.position;
                }
                else
                {
                    MSG.text = "Your life is full!";
                }
            }
        }


        UIMovement.GetInstance().UI_MoveIn(m_transform.gameObject);
    }

    IEnumerator refreshAdsCDTime()
    {
        // Counts down one second per tick. When the count reaches zero, it fades the ad image in
        // and the cooldown overlay out, clears isAdsCDing and triggers the ad button's Aux_BtnAni
        // click handler.
        while (CDTimeInSeconds > 0)
        {
            yield return new WaitForSeconds(1);
            CDTimeInSeconds--;
            CD_Mask.GetComponent<Image>().fillAmount = CDTimeInSeconds * 1.0f / M_Functions.AdsCDTimeInSeconds;
            CDTimer.text = M_Functions.IntToTimeType_Hour(CDTimeInSeconds);
        }
        Ads_Img.SetActive(true);
        // From() animates from alpha 0 up to the current alpha, which gives a fade-in.
        Ads_Img.AddComponent<CanvasGroup>().DOFade(0, 0.3f).From();
        CD_Mask.SetActive(false);
        CD_Ads.AddComponent<CanvasGroup>().DOFade(0, 0.3f).OnComplete(() => {
            CD_Ads.SetActive(false);
        });
        isAdsCDing = false;
        Button_Ads.GetComponent<Aux_BtnAni>().ui_onClick(null,null);
    }

    /// <summary>
    /// Adds the listener.
    /// when clicked to sth.
    /// </summary>
    void addListener(GameObject m_obj)
    {
        // Assigns rather than adds, so each object has exactly this one click handler.
        EventTriggerListener.Get(m_obj).onClick = OnButtonClick;
    }

    void OnButtonDown(GameObject go)
    {
    }

    void OnButtonClick(GameObject go)
    {
        if (isEnd) return;
        if (Application.loadedLevelName == "MapSence")
        {
            Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._btnClick.loaded);
        }
        else
        {
            Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._btnClick.loaded);
        }
        if (go == Button_Close)
        {
            isEnd = true;
            UIMovement.GetInstance().UI_MoveOut(m_transform.gameObject);
        }

        else if (go == Button_RefillLives)
        {
            // With enough gold, the cost is deducted and reported, and hearts are set to the full
            // 5. Otherwise the shop prefab is opened instead.
            if (M_GameData.GetPlayerGold() >= GoldNeeds)
            {
                M_GameData.AddPlayerGold(-GoldNeeds);
                Glb<Aux_UnityAndroid>.Inst.umengGoldCost("Heart", 1, GoldNeeds);
                M_GameData.setHeart(5);
                CurrentHeart = 5;
                try
                {
                    m_headInMap.checkTime();
                }
                catch { }
                moveOut();
            }
            else
            {
                Instantiate(Shop, Vector2.zero, Quaternion.identity);
            }
        }

        else if (go == Button_Ads)
        {
            // While the cooldown runs, taps on the ad button are ignored.
            if (isAdsCDing) return;
            if (Glb<Aux_UnityAndroid>.Inst.hasAdVideo(true))
            {
                float delayTime = Vals.Inst._adsVideoAwardDelay;

                // When the "ads" time lock reports true for this delay, the tap is dropped.
                if (Common_Expand.isTimeLock("ads", delayTime))
                {
                    return;
                }

                // endFunc can be reached both from the ad's end callback and from the delayed call
                // that startFunc schedules. The flag makes the cooldown reset, the heart and the
                // close happen only once.
                bool hasAwarded = false;
                System.Action endFunc = () =>
                {
                    if (hasAwarded) { return; }

                    M_GameData.resetRewardAdsCDTime(AdsCDType.Ads_AddHeart);
                    M_GameData.AddHeart();
                    moveOut();
                    hasAwarded = true;
                };
                System.Action startFunc = () =>
                {
                    Common_Expand.delayCall(this, endFunc, delayTime);
                };
                Glb<Aux_UnityAndroid>.Inst.showAdVideo(startFunc, endFunc, null);
            }
            else
            {
                Instantiate(VideoNotReady, Vector2.zero, Quaternion.identity);
                return;
            }
        }
    }

    void moveOut()
    {
        isEnd = true;
        // Clearing the curtain lets the scene show while the panel flies out.
        transform.FindChild("Scaler").FindChild("Curtain").GetComponent<Image>().color = Color.clear;
        try
        {
            m_transform.DOMove(m_headInMap.m_HeartPos, 0.5f);
        }
        catch { }
        m_transform.DOScale(0, 0.5f);
        // The move, scale and rotate tweens all last 0.5 seconds, and the object is destroyed when
        // the rotation finishes.
        m_transform.DORotate(Vector2.left, 0.5f).OnComplete(() => Destroy(gameObject));
    }
}
