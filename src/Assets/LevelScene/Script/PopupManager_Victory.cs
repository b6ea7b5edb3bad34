/*
 * Runs the victory popup after a normal level: Start records the win, builds the star row and
 * starts two coroutines, one keeping the mesh-rendered hero's tint in step with the popup's fade
 * and one (coEndProcess) that lights the earned stars and advances the gift progress bar. When the
 * bar fills, coEndProcess stops before any buttons appear; Spine events then show the gift box and
 * open the pack popup, whose close callback reruns coEndProcess with skipStar set, which now finds
 * no new stars and shows the buttons. The three button handlers share _isLocked, so only the first
 * accepted click starts a scene load through a LoadingManager.
 */
using System;
using System.Collections;
using DG.Tweening;
using MNImagePlayer;
using Spine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Widget;
using CommonCode;

public class PopupManager_Victory : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the latest awoken instance; OnDestroy does not clear it.
    /// </summary>
    public static PopupManager_Victory _inst;

    [SerializeField]
    private Vector3 _starOffset;

    [SerializeField]
    private Vector3 _starScale;

    [SerializeField]
    private AudioClip _sndVictory;

    [SerializeField]
    private MeshRenderer _heroRender;

    [SerializeField]
    private GameObject _btnNext;

    [SerializeField]
    private GameObject _btnReplay;

    [SerializeField]
    private GameObject _btnClose;

    [SerializeField]
    private Slider _process;

    [SerializeField]
    private Text _processVal;

    [SerializeField]
    private SkeletonAnimation _skGiftBox;

    [SerializeField]
    private SkeletonAnimation _skHero;

    [SerializeField]
    private SkeletonAnimation _skHintStar;

    [SerializeField]
    private GameObject _uiOpenGift;

    [SerializeField]
    private Image _curtain;

    private GameObject Star1;

    private GameObject Star2;

    private GameObject Star3;

    private Transform Part_Level;

    private Transform m_transform;

    private Text Text_Level;

    private int m_level;

    private AsyncOperation async;

    private bool _isLocked = false;

    /// <summary>
    /// The pack currently being filled, chosen by coEndProcess and handed to the pack popup on the
    /// wupin_RC event.
    /// </summary>
    private AdsGiftPack resGift;
    /// <summary>
    /// Curtain alpha saved before the curtain fades out for the gift, faded back to when the pack
    /// popup closes.
    /// </summary>
    private float oriA;

    private void Awake()
    {
        _inst = this;
        // Both stay hidden until coHeroColor activates them one frame later and starts driving the
        // hero's tint.
        _heroRender.gameObject.SetActive(false);
        _skHintStar.gameObject.SetActive(false);
    }

    private void Start()
    {
        m_level = M_GameData.getMapLevel();
        // Stores the level after this one, e.g. winning level 7 passes 8.
        M_GameData.SetWinLevel(m_level + 1);
        Glb<Aux_UnityAndroid>.Inst.umengLevel("level_" + m_level, Aux_UnityAndroid.eUmengLevelState.Win);

        initCanvas();

        UIMovement.GetInstance().UI_MoveIn_Popup(base.transform.FindChild("Scaler").gameObject);

        Glb<SndMgr>.Inst.stopBgm();
        Glb<SndMgr>.Inst.playSnd(Vals.Inst._sndList._uiLevelEnd.loaded);
        StartCoroutine(coHeroColor());
        StartCoroutine(coEndProcess(skipStar: false));
    }

    private void state_End(Spine.AnimationState state, int trackIndex)
    {
        // Only the end of TC, which ClickToOpenGift starts, hides the gift box.
        if (state.GetCurrent(trackIndex).ToString() == "TC")
        {
            _skGiftBox.gameObject.SetActive(false);
        }
    }

    private void state_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        switch (e.ToString())
        {
            // Shows the gift box, routes its events and end callbacks to these handlers too, and
            // queues its XH loop after whatever is on track 0.
            case "UI":
                _skGiftBox.gameObject.SetActive(true);
                _skGiftBox.state.Event += state_Event;
                _skGiftBox.state.End += state_End;
                _skGiftBox.state.AddAnimation(0, "XH", true, 0f);
                break;
            case "wupin_RC":
                // Closing the pack popup resumes the hero loop, fades the curtain back to oriA and
                // reruns coEndProcess without lighting stars again.
                openPackPopup(resGift, delegate
                    {
                        Debug.Log("开礼包@" + Time.time);
                        _skHero.state.SetAnimation(0, "SL_XH", true);
                        _curtain.DOFade(oriA, 0.9f);
                        StartCoroutine(coEndProcess(skipStar: true));
                    }
                );
                break;
        }
    }

    private System.Collections.IEnumerator coEndProcess(bool skipStar = false)
    {
        // totalStar is the player's star total now, ownStar the total already counted toward
        // gifts; the gap is what this popup animates.
        int totalStar = M_GameData.getTotalStar(M_GameData.getLastLevel());
        int ownStar = M_GameData.rwOwnStar;
        AdsGiftPack[] giftList = Vals.Inst._adsGiftPacks;
        int giftStartBase = 0;
        resGift = null;
        int calVal = 0;
        // Packs are consecutive star thresholds: each _level is added to a running sum and the
        // first sum above ownStar picks the pack. Example: levels 10 and 20 with ownStar 15 give
        // sums 10 then 30, so the second pack, base 10, progress 5/20.
        for (int i = 0; i < giftList.Length; ++i)
        {
            var pack = giftList[i];
            calVal += pack._level;
            if (ownStar < calVal)
            {
                resGift = pack;
                giftStartBase = calVal - pack._level;
                break;
            }
        }
        // Past the last pack, gifts repeat in a 50-star cycle of a 20-star then a 30-star pack.
        // Example: sum 30, ownStar 55 gives less 25, so a 30-star pack with base 50 and progress
        // 5/30.
        if (resGift == null)
        {
            resGift = new AdsGiftPack();
            int less = (ownStar - calVal) % 50;
            resGift._level = 20;
            if (less >= 20)
            {
                resGift._level = 30;
                less -= 20;
            }
            giftStartBase = ownStar - less;
        }
        int processStar = ownStar - giftStartBase;
        float fillRate = (float)processStar / resGift._level;

        _process.value = fillRate;
        _processVal.text = string.Format("{0}/{1}", processStar, resGift._level);
        if (!skipStar)
        {
            int starCount = LevelManager.Instance.m_UIHeadManager.lightStar;
            yield return lightingAStar(starCount);
            Glb<SndMgr>.Inst.playSnd(_sndVictory);
        }

        // Only stars gained since the last count are animated; with none, the buttons appear at
        // once.
        if (totalStar > ownStar)
        {
            int getStarNum = totalStar - ownStar;
            int processLeftStar = resGift._level - processStar;
            // Caps the count at the stars still missing from this pack so the bar never passes
            // full, e.g. 3 gained with 2 missing animates 2; finalRate is clamped to 1 for the
            // same reason.
            if (getStarNum > processLeftStar)
            {
                getStarNum = processLeftStar;
            }
            float finalRate = (float)(totalStar - giftStartBase) / resGift._level;
            finalRate = Mathf.Min(1f, finalRate);
            float changeTime = -1f;
            yield return new WaitForSeconds(0.3f);
            for (int i = 0; i < getStarNum; ++i)
            {
                _skHintStar.state.SetAnimation(0, "DL", false);
                yield return new WaitForSeconds(0.25f);
                Glb<SndMgr>.Inst.playSnd(Vals.Inst._sndList._sndStarGet.loaded);
                _processVal.text = string.Format("{0}/{1}", ++processStar, resGift._level);
                if (changeTime < 0f)
                {
                    // The bar tween starts with the first star and its length grows with the
                    // count, e.g. 3 stars give 1.701 s, so the bar keeps moving while the
                    // remaining stars tick.
                    changeTime = 0.667f * getStarNum - 0.3f;
                    DOTween.To(() => _process.value, (val) => _process.value = val, finalRate, changeTime).SetEase(Ease.Linear);
                }
                if (i + 1 < getStarNum)
                {
                    yield return new WaitForSeconds(0.4f);
                }
            }
            _skHintStar.state.SetAnimation(0, "XH", false);
            // Stores the full total even when fewer stars were animated, so stars past a filled
            // pack count toward the next pack on a later run.
            M_GameData.rwOwnStar = totalStar;
            // A filled pack ends the coroutine here without buttons; the gift flow in state_Event
            // starts it again.
            if (processStar == resGift._level)
            {
                //显示开礼包界面
                Glb<SndMgr>.Inst.playSnd(Vals.Inst._sndList._Voice_OpenGift.loaded);
                _skHero.state.SetAnimation(0, "SL_CF", false);
                yield return new WaitForSeconds(0.8f);
                oriA = _curtain.color.a;
                _curtain.DOFade(0f, 0.9f);
                yield break;
            }
        }
        _btnNext.SetActive(true);
        _btnNext.onGui().click += ui_btnNext;
        // Tweens of a local float act as short random delays (up to 0.2 s and 0.1 s) before the
        // replay and close buttons appear; both start together, so close can appear first.
        float timer = 0f;
        DOTween.To(() => timer, (x) => timer = x, 1f, UnityEngine.Random.Range(0f, 0.2f)).OnComplete(() =>
            {
                _btnReplay.SetActive(true);
                _btnReplay.onGui().click += ui_btnReplay;
            }
        );
        timer = 0f;
        DOTween.To(() => timer, (x) => timer = x, 1f, UnityEngine.Random.Range(0f, 0.1f)).OnComplete(() =>
            {
                _btnClose.SetActive(true);
                _btnClose.onGui().click += ui_btnClose;
            }
        );
    }

    private IEnumerator coHeroColor()
    {
        yield return null;
        var canvasGrp = transform.FindChild("Scaler").GetComponent<CanvasGroup>();
        _heroRender.gameObject.SetActive(true);
        _skHero.state.Event += state_Event;
        _heroRender.material.SetColor("_cColor", Color.clear);
        _skHintStar.gameObject.SetActive(true);
        Color lastCol = Color.white;
        // Runs for the object's life, copying the Scaler CanvasGroup alpha into every channel of
        // the material's _cColor each frame; CanvasGroup alpha does not reach a MeshRenderer, so
        // this makes the hero fade with the popup.
        while (true)
        {
            float alp = canvasGrp.alpha;
            lastCol.r = alp;
            lastCol.g = alp;
            lastCol.b = alp;
            lastCol.a = alp;
            _heroRender.material.SetColor("_cColor", lastCol);
            yield return null;
        }

    }

    private GameObject openPackPopup(AdsGiftPack pack, Action onClose)
    {
        // The prefab is spawned at the origin and the given callback is added to its
        // PopupPackInMap _onClose.
        var result = (GameObject)Instantiate(_uiOpenGift, Vector2.zero, Quaternion.identity);
        result.GetComponent<PopupPackInMap>().InitPack(null, pack);
        if (onClose != null)
        {
            result.GetComponent<PopupPackInMap>()._onClose += onClose;
        }
        return result;
    }

    private void initCanvas()
    {
        // Expects Scaler/Scaler/Background_Level with Stars_lighting and LevelInfo children;
        // FindChild returns null for a missing name and the next call then throws.
        m_transform = base.transform.FindChild("Scaler").FindChild("Scaler");
        Part_Level = m_transform.FindChild("Background_Level");
        Star1 = Part_Level.FindChild("Stars_lighting").FindChild("Star1").gameObject;
        Star2 = Part_Level.FindChild("Stars_lighting").FindChild("Star2").gameObject;
        Star3 = Part_Level.FindChild("Stars_lighting").FindChild("Star3").gameObject;
        // Placeholder images are hidden; lit stars are spawned as children of these objects.
        Star1.GetComponent<Image>().enabled = false;
        Star2.GetComponent<Image>().enabled = false;
        Star3.GetComponent<Image>().enabled = false;
        Text_Level = Part_Level.FindChild("LevelInfo").FindChild("Text_Level").GetComponent<Text>();
        InitLevelInfo();
    }

    private System.Collections.IEnumerator lightingAStar(int n)
    {
        yield return new WaitForSeconds(0.5f);
        GameObject target = Star1;
        // Stars go to Star1, Star2, Star3 in order; any count above 3 keeps stacking on Star3.
        for (int i = 0; i < n; ++i)
        {
            if (i == 1)
            {
                target = Star2;
            }
            else if (i == 2)
            {
                target = Star3;
            }
            GameObject m_star = ScoreManager.Instance.LightingAVictoryStar(Vector2.zero, target.transform.localRotation);
            m_star.GetComponent<EvaluateAnim>().setVictoryStar();
            // Parent is set first so _starOffset and _starScale apply in the slot's local space.
            m_star.transform.parent = target.transform;
            m_star.transform.localPosition = _starOffset;
            m_star.transform.localScale = _starScale;
            yield return new WaitForSeconds(0.1f);
        }
    }

    private void InitLevelInfo()
    {
        Text_Level.text = "Level " + m_level;
        int score = LevelManager.Instance.m_scoreInLevel;
        string text_score = M_Functions.commafy(score);
    }

    #region ui_cb
    public void ui_btnClose(GameObject sender, PointerEventData e)
    {
        // _isLocked is set by the first accepted click and never cleared, so all three buttons
        // stop responding once a load has started.
        if (_isLocked)
        {
            return;
        }
        LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.UI_PushButton);
        this._isLocked = true;
        loadLevel();
    }

    public void ui_btnNext(GameObject sender, PointerEventData e)
    {
        if (_isLocked)
        {
            return;
        }
        LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.UI_PushButton);
        M_GameData.UpdateHeart();
        // Without a heart only the log runs and the buttons stay usable.
        if (M_GameData.getHeart() > 0)
        {
            // Moves the map on only while the last level is within the level count; otherwise it
            // loads without advancing.
            if (M_GameData.getLastLevel() <= Vals.Inst._totalLevelCount)
            {
                M_GameData.setMapLevel_Next(m_level);
                M_GameData.setTurnNextLevel(true);
            }
            _isLocked = true;
            this.loadLevel();
        }
        else
        {
            Debug.Log("体力不足");
        }
    }

    public void ui_btnReplay(GameObject sender, PointerEventData e)
    {
        if (_isLocked)
        {
            return;
        }
        LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.UI_PushButton);
        this._isLocked = true;
        this.replay();
        _isLocked = true;
    }
    #endregion

    private void replay()
    {
        GameObject m_LoadingCanvas = (GameObject)Instantiate(M_GamePlay.Instance.LoadingCanvas, Vector2.zero, Quaternion.identity);
        // Replay uses its own loading mode plus the extra true flag; loadLevel uses the plain
        // victory mode.
        m_LoadingCanvas.GetComponent<LoadingManager>().startLoading(M_LoadingSence.LoadingFromVictory_Replay, true, M_Functions.RandomLoading);
        // The loading manager keeps this popup; LoadLevelSence is the public entry that loads the
        // next scene.
        m_LoadingCanvas.GetComponent<LoadingManager>().m_popupManager_Victory = this;
    }

    private void loadLevel()
    {
        GameObject m_LoadingCanvas = (GameObject)Instantiate(M_GamePlay.Instance.LoadingCanvas, Vector2.zero, Quaternion.identity);
        m_LoadingCanvas.GetComponent<LoadingManager>().startLoading(M_LoadingSence.LoadingFromVictory, M_Functions.RandomLoading);
        m_LoadingCanvas.GetComponent<LoadingManager>().m_popupManager_Victory = this;
    }

    public void LoadLevelSence(bool isReplay = false)
    {
        StartCoroutine(loadSence(isReplay));
    }

    private IEnumerator loadSence(bool isReplay)
    {
        string Name = "MapSence";
        // Replay returns to the level scene, anything else to the map.
        if (isReplay)
        {
            Name = "LevelSence";
        }
        async = Application.LoadLevelAsync(Name);
        yield return async;
    }

    private void OnDestroy()
    {
        // Counts destroyed victory popups in a static across scenes; every third one shows an
        // interstitial if ads are enabled, then the count resets.
        Vals._playTimes++;
        if (Vals._playTimes == 3)
        {
            if (M_GameData.GetIsPlayAds())
            {
                Glb<Aux_UnityAndroid>.Inst.showAdInter("main");
            }
            Vals._playTimes = 0;
        }
    }

    public void ClickToOpenGift()
    {
        // Clicks while the one-second lock is active are ignored, so TC is not restarted.
        if (Common_Expand.isTimeLock("isClickToOpenGift", 1f))
        {
            return;
        }

        _skGiftBox.state.SetAnimation(0, "TC", false);
    }
}
