/*
 * Runs the animated loading overlay shown while switching scenes. startLoading records which
 * M_LoadingSence to go to, fades the overlay in and scales the lobby map or the level down. One
 * frame later it plays the Spine "RC" intro. When "RC" ends, state_End starts the looping "XH" on
 * track 1 and, after _stayTime seconds, calls LoadLevelSence on the manager matching the recorded
 * value, so the caller must fill in that manager field beforehand. endLoading reverses this: it
 * plays "TC", scales the scene back, restores ads and fades the overlay out. When "TC" ends, the
 * pool is cleared and the overlay is destroyed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

/// <summary>
/// Names the scene change in progress. state_End maps each value to the manager whose
/// LoadLevelSence it calls, and only LoadingFromFail and LoadingFromVictory_Replay use the bool
/// given to startLoading.
/// </summary>
public enum M_LoadingSence
{
    LoadingTitle,

    LoadingFromMap,//从关卡地图加载主场景

    LoadingFromVictory,

    LoadingFromVictory_Challenge,

    LoadingFromFail,

    LoadingExitLevel,

    LoadingChallenge,

    LoadingFromVictory_Replay

}

public class LoadingManager : MonoBehaviour {
    private int dotCount;
    private SkeletonAnimation m_animation;
    private Text m_LoadingGuideText;
    [SerializeField]
    private Text m_LoadText;
    [SerializeField]
    private Image _imgLoading;
    [SerializeField]
    private Image _imgLoadingShadow;
    private Color m_color_GuideText;
    private Color m_color;
    //场景切换参数
    private M_LoadingSence m_loadingSence;
    [HideInInspector]
    public PopupManager m_popupManager;
    [HideInInspector]
    public PopupManager_Victory m_popupManager_Victory;
    [HideInInspector]
    public PopupManager_Victory_Challenge m_popupManager_Victory_Challenge;
    [HideInInspector]
    public PopupManager_Fail m_popupManager_Fail;
    [HideInInspector]
    public TilteManager m_titleManager;
    [HideInInspector]
    public ExitLevelManager m_exitLevelManager;
    [HideInInspector]
    public ChallengeManager m_challengeManager;
    /// <summary>
    /// Holds the bool from the three-argument startLoading; the two-argument overload leaves
    /// whatever was stored last.
    /// </summary>
    private bool loadingArgument;
    //loading文本
    private string text_loading = "Loading";
    private string text_dot = "   ";
    private string text_progress = string.Empty;
    private string m_text = string.Empty;
    private float OutTime = 0.2f;
    private float changeTime = 0.3F;//角色进入地图后收起loading语料时间

    /// <summary>
    /// Seconds between the end of "RC" and the scene load call.
    /// </summary>
    [SerializeField]
    private float _stayTime = 4;
    /// <summary>
    /// Seconds between steps of the Loading dots animation.
    /// </summary>
    [SerializeField]
    private float _texAniInv = 0.25F;
    
    // Use this for initialization
    void Start () {
        //加载时不设定具体的骨骼动画
        m_animation = transform.FindChild("Scaler").FindChild("Loading").GetComponent<SkeletonAnimation>();
        // Scene dispatch and teardown are both driven from the Spine End event.
        m_animation.state.Event += state_Event;
        m_animation.state.End += state_End;
        m_LoadText = transform.FindChild("Scaler").FindChild("Text_Loading").GetComponent<Text>();
    }

    /// <summary>
    /// Finds the Loading skeleton on demand when m_animation is still null, as it is before Start
    /// runs.
    /// </summary>
    SkeletonAnimation skeletonAni
    {
        get
        {
            if (null == m_animation)
                m_animation = transform.FindChild("Scaler").FindChild("Loading").GetComponent<SkeletonAnimation>();
            return m_animation;
        }
    }

    void state_End(Spine.AnimationState state, int trackIndex)
    {
        // Compares the ended entry's string form with animation names, so only "RC" and "TC"
        // endings act.
        string curName = state.GetCurrent(trackIndex).ToString();
        if (curName == "RC")
        {
            Action onComplete = () =>
            {
                // Starts the looping "XH" on track 1 once the stay delay is over, just before the
                // scene load is requested.
                m_animation.state.SetAnimation(1, "XH", true);
                switch (m_loadingSence)
                {
                    case M_LoadingSence.LoadingFromMap:
                        // Map loads clear challenge mode and challenge loads set it, both before
                        // the manager's load call.
                        M_GameData.isChallengeMod = false;
                        m_popupManager.LoadLevelSence();
                        break;

                    case M_LoadingSence.LoadingFromVictory:
                        m_popupManager_Victory.LoadLevelSence(false);
                        break;

                    case M_LoadingSence.LoadingFromVictory_Challenge:
                        m_popupManager_Victory_Challenge.LoadLevelSence();
                        break;

                    case M_LoadingSence.LoadingFromFail:
                        m_popupManager_Fail.LoadLevelSence(loadingArgument);
                        break;

                    case M_LoadingSence.LoadingTitle:
                        m_titleManager.LoadLevelSence();
                        break;

                    case M_LoadingSence.LoadingExitLevel:
                        m_exitLevelManager.LoadLevelSence();
                        break;

                    case M_LoadingSence.LoadingChallenge:
                        M_GameData.isChallengeMod = true;
                        m_challengeManager.LoadLevelSence();
                        break;

                    case M_LoadingSence.LoadingFromVictory_Replay:
                        m_popupManager_Victory.LoadLevelSence(loadingArgument);
                        break;
                    default:
                        break;
                }
            };
            // The dispatch waits _stayTime seconds (4 by default) after "RC" ends.
            Common_Expand.delayCall(this, onComplete, _stayTime);
            
        }
        else if (curName == "TC")
        {
            // After the closing "TC", pooled objects are cleared and the overlay removes itself.
            PoolMaster.GetInstance().PoolClear();
            Destroy(gameObject);
        }
    }

    void state_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
    }
    /// <summary>
    /// Two-argument start; it keeps loadingArgument as it was. It hides the loading text, picks the
    /// guide entry, and sizes the scene scale tween by the "RC" length capped at one second: for
    /// example, 1.4 s gives 1 s and 0.6 s stays 0.6 s.
    /// </summary>
    public void startLoading(M_LoadingSence m_sence, int m_collegeSkillIndex)
    {
        m_loadingSence = m_sence;
        m_color = m_LoadText.color;
        m_color.a = 0;
        m_LoadText.color = m_color;
        changeTime = 0.3F;
        ChangeSkinAndText(m_collegeSkillIndex);

        float duration = Common_Expand.getDuration(skeletonAni.state, "RC");
        // In the lobby the map shrinks to Vals.Inst._changeSceneAniScale and the ad icon, banner
        // and icon frame are hidden. Inside a level, the level shrinks to 0.7 instead.
        if(MapsManager._inst != null)//from lobby
        {
            MapsManager._inst.glbScaleAni(1, Vals.Inst._changeSceneAniScale, duration > 1 ? 1 : duration);
            Glb<Aux_UnityAndroid>.Inst.showAdIcon(false, 0, 0, -1, -1);
            Glb<Aux_UnityAndroid>.Inst.showAdBanner(false, true);
            if(HeadInMap.Instance != null)
                HeadInMap.Instance._adIconFrame.SetActive(false);
        }
        else if(LevelManager.Instance != null)//from in level
        {
            LevelManager.Instance.glbScaleAni(1, 0.7F, duration > 1 ? 1 : duration);
        }
        // Overlay images and text fade in over the full "RC" length, not the capped one.
        StartCoroutine(coFadeImgAndText(0, 1, duration));
        StartCoroutine(coAniText());
        // A native ad is shown only while M_GameData reports ads as enabled.
        if (M_GameData.GetIsPlayAds())
            Glb<Aux_UnityAndroid>.Inst.showAdNative(-1, -1, -1, -1);

    }
    /// <summary>
    /// Same sequence as the two-argument overload, but it first stores TorF for the Fail and Replay
    /// dispatches.
    /// </summary>
    public void startLoading(M_LoadingSence m_sence, bool TorF, int m_collegeSkillIndex)
    {
        loadingArgument = TorF;
        m_loadingSence = m_sence;
        m_color = m_LoadText.color;
        m_color.a = 0;
        m_LoadText.color = m_color;
        changeTime = 0.3F;
        ChangeSkinAndText(m_collegeSkillIndex);

        float duration = Common_Expand.getDuration(skeletonAni.state, "RC");
        if (MapsManager._inst != null)//from lobby
        {
            MapsManager._inst.glbScaleAni(1, Vals.Inst._changeSceneAniScale, duration > 1 ? 1 : duration);
            Glb<Aux_UnityAndroid>.Inst.showAdIcon(false, 0, 0, -1, -1);
            Glb<Aux_UnityAndroid>.Inst.showAdBanner(false, true);
            if (HeadInMap.Instance != null)
                HeadInMap.Instance._adIconFrame.SetActive(false);
        }
        else if (LevelManager.Instance != null)//from in level
        {
            LevelManager.Instance.glbScaleAni(1, 0.7F, duration > 1 ? 1 : duration);
        }
        StartCoroutine(coFadeImgAndText(0, 1, duration));
        StartCoroutine(coAniText());
        if (M_GameData.GetIsPlayAds())
            Glb<Aux_UnityAndroid>.Inst.showAdNative(-1, -1, -1, -1);
    }
    /// <summary>
    /// Stores the index in M_GameData for endLoading to read back. Any index outside 0 to 11 is
    /// stored as 100, which endLoading sends to the default case.
    /// </summary>
    void ChangeSkinAndText(int m_collegeSkillIndex)
    {
        M_GameData.SetLoadingIndex(m_collegeSkillIndex);
        m_animation = transform.FindChild("Scaler").FindChild("Loading").GetComponent<SkeletonAnimation>();
        m_LoadingGuideText = transform.FindChild("Scaler").FindChild("Text_Guide").GetComponent<Text>();

        switch (m_collegeSkillIndex)
        {
            case 0:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_0;
                break;
            case 1:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_1;
                break;
            case 2:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_2;
                break;
            case 3:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_3;
                break;
            case 4:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_4;
                break;
            case 5:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_5;
                break;
            case 6:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_6;
                break;
            case 7:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_7;
                break;
            case 8:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_8;
                break;
            case 9:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_9;
                break;
            case 10:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_10;
                break;
            case 11:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_11;
                break;
            default:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_default;
                M_GameData.SetLoadingIndex(100);
                break;
        }
        m_LoadingGuideText.text = string.Empty;

        m_animation.skeleton.SetSlotsToSetupPose();
        m_color_GuideText = m_LoadingGuideText.color;
        // m_color.a is 0 when this is called from startLoading, so the guide text starts
        // invisible.
        m_color_GuideText.a = m_color.a;
        m_LoadingGuideText.color = m_color_GuideText;

        // Hidden here and shown again by showAnimation, which restarts the skeleton with "RC".
        m_animation.gameObject.SetActive(false);
        StartCoroutine(showAnimation());
    }
    IEnumerator showAnimation()
    {
        // Yielding a plain value waits one frame before the skeleton is shown.
        yield return 2;
        m_animation.gameObject.SetActive(true);
        m_animation.state.SetAnimation(0, "RC", false);
    }

    /// <summary>
    /// Closing half of the transition; it expects startLoading to have stored the loading index. It
    /// plays "TC", whose end makes state_End clear the pool and destroy this object.
    /// </summary>
    public void endLoading()
    {
        SkeletonAnimation testAni = transform.FindChild("Scaler").FindChild("Loading").GetComponent<SkeletonAnimation>();
        m_LoadingGuideText = transform.FindChild("Scaler").FindChild("Text_Guide").GetComponent<Text>();
        switch (M_GameData.GetLoadingIndex())
        {
            case 0:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_0;
                break;
            case 1:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_1;
                break;
            case 2:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_2;
                break;
            case 3:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_3;
                break;
            case 4:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_4;
                break;
            case 5:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_5;
                break;
            case 6:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_6;
                break;
            case 7:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_7;
                break;
            case 8:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_8;
                break;
            case 9:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_9;
                break;
            case 10:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_10;
                break;
            case 11:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_11;
                break;
            default:
                m_LoadingGuideText.text = M_Functions.Loading_GuideText_default;
                break;
        }
        m_LoadingGuideText.text = string.Empty;
        skeletonAni.skeleton.SetSlotsToSetupPose();
        skeletonAni.state.SetAnimation(0, "TC", false);
        m_color_GuideText = m_LoadingGuideText.color;
        
        float total = Common_Expand.getDuration(skeletonAni.state, "TC");
        if (MapsManager._inst != null)//to lobby
        {
            // Scales back from the loading scale to 1, using the "TC" length capped at one second.
            MapsManager._inst.glbScaleAni(Vals.Inst._changeSceneAniScale, 1, total > 1 ? 1 : total);
            Rect adRect = Vals.Inst._adIconRect;
            // The icon frame is shown only when showAdIcon reports success and the map head
            // exists.
            if (Glb<Aux_UnityAndroid>.Inst.showAdIcon(true, (int)adRect.width, (int)adRect.height, (int)adRect.x, (int)adRect.y)
                && HeadInMap.Instance != null)
                HeadInMap.Instance._adIconFrame.SetActive(true);

            if (M_GameData.GetIsPlayAds())
                Glb<Aux_UnityAndroid>.Inst.showAdBanner(true, false);
        }
        else if (LevelManager.Instance != null)//to in level
        {
            LevelManager.Instance.glbScaleAni(0.7F, 1, total > 1 ? 1 : total);
            // When going into a level, the sound manager's stopBgm is called with false.
            Glb<CommonCode.SndMgr>.Inst.stopBgm(false);
        }
        // Fades the overlay out over the full "TC" length while the animation plays.
        StartCoroutine(coFadeImgAndText(1, 0, total));
        Common_Expand.gc();

        Glb<Aux_UnityAndroid>.Inst.hideAdNative();
    }
    /// <summary>
    /// Linear alpha fade of the loading text and both images. From 0 to 1 over 0.5 s the speed is 2
    /// per second, so with 0.1 s frames alpha climbs 0.2, 0.4 and so on. A zero or negative time
    /// skips the loop, so only the final set runs.
    /// </summary>
    System.Collections.IEnumerator coFadeImgAndText(float from, float to, float time)
    {
        Common_Expand.setAlpha(m_LoadText, from);
        Common_Expand.setAlpha(_imgLoading, from);
        Common_Expand.setAlpha(_imgLoadingShadow, from);

        float dis = to - from;
        float speed = dis / time;
        while (time > 0)
        {
            from += speed * Time.deltaTime;
            time -= Time.deltaTime;
            Common_Expand.setAlpha(m_LoadText, from);
            Common_Expand.setAlpha(_imgLoading, from);
            Common_Expand.setAlpha(_imgLoadingShadow, from);
            yield return null;
        }
        // The last frame can step past "to"; this sets the exact end value.
        Common_Expand.setAlpha(m_LoadText, to);
        Common_Expand.setAlpha(_imgLoading, to);
        Common_Expand.setAlpha(_imgLoadingShadow, to);

    }
    /// <summary>
    /// Cycles the text captured at start through no dots, then one, two and three, one step per
    /// _texAniInv seconds. It has no end of its own and stops only when this object is destroyed or
    /// deactivated.
    /// </summary>
    System.Collections.IEnumerator coAniText()
    {
        string oriText = m_LoadText.text;
        int dotNum = 0;
        while (true)
        {
            yield return new WaitForSeconds(_texAniInv);
            if (dotNum > 0)
            {
                System.Text.StringBuilder str = new System.Text.StringBuilder();
                str.Append(oriText);
                for (int i = 0; i < dotNum; ++i)
                    str.Append('.');
                m_LoadText.text = str.ToString();
            }
            else
                m_LoadText.text = oriText;
            ++dotNum;
            if (dotNum > 3)
                dotNum = 0;
        }
    }
}
