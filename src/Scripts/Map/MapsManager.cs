/*
 * Builds a vertically scrolling level map and drives what happens on it after a level ends. At
 * start-up, initBtnLevels creates one button per level and hangs each on a slot of a seeded-random
 * background cloud. It adds a lock cloud at segment boundaries near the player's progress and one
 * background fade band per segment, then sizes the scroll content and places the step marker. When
 * a new level opens, OpenNextLevel runs a chain of coroutines: joker placement or a joker jump,
 * the step move, a gift or coin burst, the gold pack payout and finally the level popup. The flags
 * isGoingNextLevel and _isJokerAni are raised during that chain, and every click and drag handler
 * checks them so input is ignored meanwhile. Update shows only the background and curtain graphics
 * whose fade band covers the current scroll position.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using DG.Tweening;
using CommonCode;
using Spine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Chooses the coin count and the gold paid per coin in coGiftGoldFly; Default falls through the
/// switch and keeps 20 coins of 5 gold each.
/// </summary>
public enum GoldFlyType
{
    GoldPack,
    Ads_Gold,
    Buy_Gold100,
    Buy_Gold550,
    Buy_Gold1200,
    Buy_SpecialOffer,
    Default
}

/// <summary>
/// A single instance is expected: Awake stores it in _inst, and the static properties below read
/// their values through it.
/// </summary>
public class MapsManager : MonoBehaviour {
	public GameObject m_PopupCanvas;
	public GameObject m_Popup_Fabulous;
	public GameObject Step;
    public GameObject SpecialOffer;

    private GameObject m_CollegePickUI;

    private GameObject m_loadingImg;

    public SkeletonDataAsset[] m_MapsAssetes;

    /// <summary>
    /// Set by CheckGoldPack once the last level reaches the pack's level; StepToNextLevel reads it
    /// to pay the pack out during a level transition.
    /// </summary>
    private bool isGetGoldPack       = false;

    /// <summary>
    /// Raised from the start of OpenNextLevel until the end of StepToNextLevel; while it is true,
    /// level clicks and map drags are ignored.
    /// </summary>
    private bool isGoingNextLevel    = false;
    /// <summary>
    /// Loaded from saved data in Start and raised again after a gift at a gift level; when true,
    /// StepToNextLevel opens the level popup and then clears both this field and the saved flag.
    /// </summary>
    private bool isTurnNext          = false;

	public GameObject TestLevel;

    /// <summary>
    /// Read from saved data in Start, and used to pick the saved level list and the previous level
    /// for this map.
    /// </summary>
    private int mapIndex;
    /// <summary>
    /// Previous level reached in this map; StepToNextLevel animates the step marker only when the
    /// new level is more than one past it.
    /// </summary>
    private int preLevelInMap;

    private Vector3 stepPos          = new Vector3(-137, +112);
    private float waitToTurnNext     = 5.0f;

    private Color m_PositiveColor_star  = new Color(1f, 1f, 1f, 1f);
    private Color m_NegativeCilor_star  = new Color(0.21568628f, 0.14509805f, 0.7490196f, 0.47843137f);
    private Color m_PositiveColor_image = new Color(0.70980394f, 0.0627451f, 0.827451f, 1f);
    private Color m_PositiveColor_text  = new Color(0.7529412f, 1f, 0f, 1f);
    private Color m_NegativeColor_image = new Color(0.08235294f, 0.6f, 0.70980394f, 0.7f);
    private Color m_NegativeColor_text  = new Color(0.5058824f, 0.8f, 0.72156864f, 0.7f);

    private bool isWaitToUnlockMap   = false;
    private bool isPopupOpened       = false;

    private GameObject ScreenShot;

    /// <summary>
    /// Assigned in Awake, so rChangeDis and rCloudsRoot can only be read after this component has
    /// woken.
    /// </summary>
    public static MapsManager _inst;
    [SerializeField]
    private Transform _glbScaleTrans;
    [SerializeField]
    private Transform _viewRootTrans;
    [SerializeField]
    private ScrollRect _scrollRect;
    [SerializeField]
    private Transform _cloudsRootTrans;
    [SerializeField]
    private GameObject _btnLevelPfb;
    [SerializeField]
    private Map_GiftJoker _giftJoker;
    [SerializeField]
    private Transform _cloudEnd;
    [SerializeField]
    private GameObject _giftFlyGold;
    [SerializeField]
    private AnimationCurve _giftFlyGoldCurve;
    [SerializeField]
    private Vector3 _giftFlyGoldOffset;

    [SerializeField]
    private MapStyle[] _mapStyles;
    /// <summary>
    /// Seed used just before initRandImg, so cloud images come out the same on every load.
    /// </summary>
    [SerializeField]
    private int _randSeed = 66;
    /// <summary>
    /// Half of this distance is added to each fade band's upper bound in initBtnLevels.
    /// </summary>
    [SerializeField]
    private float _styleChangeDis = 256;
    /// <summary>
    /// Indexed by map style id in initBtnLevels, whose id wraps at _mapStyles.Length, so it needs
    /// at least that many entries; Update also indexes _curtainList with the same index.
    /// </summary>
    [SerializeField]
    private Graphic[] _bgList;
    /// <summary>
    /// Kept parallel to _bgList: entry i belongs to the same style as _bgList[i].
    /// </summary>
    [SerializeField]
    private Graphic[] _curtainList;

    /// <summary>
    /// Number of levels per map segment; map style, lock clouds, sorting order and fade bands all
    /// change every 30 levels.
    /// </summary>
    private static readonly int _cloudSegLen = 30;   //not const, change to editable when debug

    /// <summary>
    /// 记录显示级别的最高上限，随着玩家当前游戏进度而更新
    /// </summary>
    private int lastShowBtnIndex;

    [SerializeField]
    private GameObject DailyBonus;

    //golden pack netreword
    [SerializeField]
    private GoldPack m_GoldPack;

    /// <summary>
    /// Entry i is the button for level i + 1, matching Map_BtnLevel.rwIndex and the
    /// InitLevel(rwIndex + 1) call in onBtnLevel.
    /// </summary>
    private List<UnityEngine.Transform> _btnLevelTransList;
    /// <summary>
    /// Parallel to m_PackAdsID: TryStepToNextLevel matches an ad id at index i and closes the pack
    /// object at the same index.
    /// </summary>
    private System.Collections.ArrayList m_PackGameObjects = new System.Collections.ArrayList();
    private System.Collections.ArrayList m_PackAdsID = new System.Collections.ArrayList();

    /// <summary>
    /// Lock clouds are created only for segment starts beyond the step level and within 30 levels
    /// of the last level; StepToNextLevel plays the exit animation on element 0.
    /// </summary>
    private List<GameObject> _lockClouds = new List<GameObject>(16);

    /// <summary>
    /// One band per segment; each band's lower bound is the previous band's rBorder, so the bands
    /// form a chain up the map.
    /// </summary>
    private List<MapStyle_Fade> _fadeList = new List<MapStyle_Fade>(16);
    /// <summary>
    /// Rebuilt every frame in Update from the bands that are active at the current scroll position.
    /// </summary>
    private List<MapStyle_Fade> _runFadeList = new List<MapStyle_Fade>(2);

    private RectTransform _viewRectTrans;
    /// <summary>
    /// Every background cloud in creation order, from the bottom of the map upward; Update polls
    /// each one every frame.
    /// </summary>
    private List<Map_BgCloud> bgCloudList = new List<Map_BgCloud>();
    /// <summary>
    /// Only read here: when true it blocks OnButtonClick and keeps vertical scrolling off at the
    /// end of StepToNextLevel.
    /// </summary>
    private bool isMapLock2 = false;

    /// <summary>
    /// True while coGiftJoker runs, which blocks level clicks and every drag handler.
    /// </summary>
    private bool _isJokerAni = false;

    [SerializeField]
    private Image m_HeadImg;

    /// <summary>
    /// Cleared and refilled each frame in Update rather than recreated.
    /// </summary>
    private HashSet<Graphic> _activeGraphicList = new HashSet<Graphic>();
    /// <summary>
    /// Sets the singleton and hides the joker and the gold pack until later code positions them. It
    /// also resets the menu click counter and spawns the daily bonus when the free turn reward
    /// check passes.
    /// </summary>
    void Awake()
    {
        _inst = this;

        // This starting value is overwritten for every button in initBtnLevels, which Start calls.
        lastShowBtnIndex = Vals.Inst._totalLevelCount; //加载初始就显示30个，以后随鼠标滚动进度而增加，初始为最低就行

        // Both objects stay inactive until showJoker, coGiftJoker or CheckGoldPack activates them.
        _giftJoker.gameObject.SetActive(false);
        m_GoldPack.gameObject.SetActive(false);

        Aux_UnityAndroid aux_Umeng = Glb<Aux_UnityAndroid>.Inst;

        Vals._menuClickTimes = 0;

        if (M_GameData.CheckFreeTurnReward())
            Instantiate(DailyBonus, Vector2.zero, Quaternion.identity);
    }

    /// <summary>
    /// Order matters here: initBtnLevels must fill _btnLevelTransList before checkAndShowJoker,
    /// OpenNextLevel or the gold pack code index it.
    /// </summary>
    void Start() {
        // PlayerPrefs is wiped before any saved value is read below.
        if (Vals.Inst._clearSave)
            PlayerPrefs.DeleteAll();

        Glb<Aux_UnityAndroid>.Inst.hideAdNative();
        UIMovement uIMovement = UIMovement.GetInstance();

        M_GameData.CheckPreitem();
        isTurnNext                                      = M_GameData.getTurnNextLevel();

        mapIndex						= M_GameData.getMapIndex();

        System.Collections.ArrayList mapArrayList = M_GameData.ReadMapLevels((M_FightMaps)mapIndex);
        initBtnLevels();
        preLevelInMap = M_GameData.getPreLevelInMap(mapIndex);

        // The loading canvas is created and told to end its loading display straight away.
        GameObject t_obj = Instantiate(MapSource.Instance.m_LoadingCanvas, Vector2.zero, Quaternion.identity) as GameObject;
        t_obj.GetComponent<LoadingManager>().endLoading();

        // Test mode shows the TestLevel button and routes its click to OnButtonClick; otherwise
        // the button is hidden.
        if (M_Functions.IsTestMod) {
			addListener(TestLevel);
		}
		else {
			TestLevel.SetActive(false);
		}

        // Requires a Scaler/ScreenShot child path under this object; the button only appears in
        // test mode.
        ScreenShot = transform.FindChild("Scaler").FindChild("ScreenShot").gameObject;
        if (M_Functions.IsTestMod) {
            addListener(ScreenShot);
        }
        else {
            ScreenShot.SetActive(false);
        }
        
        // With no new level opening, the joker is placed statically; when a level is opening,
        // OpenNextLevel handles the joker instead.
        if (!M_GameData.getIsOpenNewLevel())
            checkAndShowJoker(M_GameData.getLastLevel());
        

        // The Fabulous popup takes precedence; in that case OpenNextLevel waits until
        // FabulousClose is called.
        if (M_GameData.GetIsReadyToShowFabulous())
            Instantiate(m_Popup_Fabulous, Vector2.zero, Quaternion.identity);
        else if (M_GameData.getIsOpenNewLevel())
            StartCoroutine(OpenNextLevel());
	}

    /// <summary>
    /// Resumes the level-opening sequence that Start deferred while the Fabulous popup was shown.
    /// </summary>
    public void FabulousClose()
    {
        if (M_GameData.getIsOpenNewLevel())
            StartCoroutine(OpenNextLevel());
    }

    /// <summary>
    /// Read through _inst, so it only works after Awake.
    /// </summary>
    public static float rChangeDis
    {
        get { return _inst._styleChangeDis; }
    }

    public static Transform rCloudsRoot
    {
        get { return _inst._cloudsRootTrans; }
    }

    /// <summary>
    /// Builds the whole map in one pass. The delegate creates clouds on demand while the loop asks
    /// for one attach slot per level in increasing order. Fade bands are then created per segment,
    /// the step marker and scroll height are set, and the view is centred on the step.
    /// </summary>
    void initBtnLevels()
    {
        // Drags on the viewport go through the custom handlers, which scale pointer positions
        // before ScrollRect sees them.
        _viewRootTrans.parent.gameObject.onGui().dragStart += onScrollDragStart;
        _viewRootTrans.parent.gameObject.onGui().dragEnd += onScrollDragEnd;
        _viewRootTrans.parent.gameObject.onGui().drag += onScrollDrag;

            // Fixed seed, so cloud prefab choice, side and offsets come out the same on every
            // load.
            Random.InitState(8);
            // stayLevel is the zero-based index of the step's button, clamped to the last button.
            // It is one less while a new level opens, so the step can move forward later. Example:
            // last level 5 while opening gives stayLevel 3 and oriStayLevel 4.
            int pcMaxLevel = Vals.Inst._totalLevelCount - 1;
            int stayLevel = M_GameData.getLastLevel() - 1;
            if (stayLevel > pcMaxLevel) {
                stayLevel = pcMaxLevel;
            }

            int oriStayLevel = stayLevel;
            if (M_GameData.getIsOpenNewLevel()) {
                --stayLevel;
            }

            // Capacity estimate only; the list grows if more clouds are created.
            bgCloudList = new List<Map_BgCloud>(Vals.Inst._totalLevelCount / 3);

            GameObject preBgCloudPfb = null;
            Map_BgCloud curBgCloud = null;
            // Highest level index the current cloud can host; starting at -1 forces index 0 to
            // create the first cloud.
            int slotCap = -1;
            int cloudSlotStart = -1;
            float cloudStartY = 0.0f;
            // Sorting orders fall by 2 per segment, so earlier segments get higher values.
            // Example: 90 levels gives (90 / 30 + 1) * 2 = 8, so segments 0, 1 and 2 get 8, 6 and
            // 4.
            int orderLen = (Vals.Inst._totalLevelCount / _cloudSegLen + 1) * 2;
            // Side for optional extra decorations; it flips after each one so they alternate left
            // and right.
            bool exDir = (Random.Range(0, 2) == 1);
            // Y of each lock cloud minus 256; used below as the fade band boundaries.
            List<float> splitLinesY = new List<float>(16);
            // Returns the attach slot for level index and creates a new cloud once index passes
            // slotCap. It must be called with consecutive increasing indices, because index -
            // cloudSlotStart is the slot number inside the current cloud.
            System.Func<int, Transform> dlgGetLevelAttachPt = (int index) => {
                if (index > slotCap)
                {
                    // Style cycles every segment: with 3 styles, index 95 gives (95 / 30) % 3 = 0.
                    int mapStyleId = (index / _cloudSegLen) % _mapStyles.Length;
                    MapStyle mapStyle = _mapStyles[mapStyleId];
                    // Only at a segment start other than 0, and only within 30 levels of the last
                    // level. Example: with last level 20, index 30 qualifies (difference 10) but
                    // index 60 does not (40), so it gets no lock cloud and no split line.
                    if (index > 0 && index % _cloudSegLen == 0 && index - M_GameData.getLastLevel() < 30)
                    {
                        // Uses the same Y that the new cloud below receives, so the lock cloud
                        // sits on it.
                        float lockCloudY = cloudStartY + Vals.Inst._mapCloudDis;
                        // Segments the step has already reached get a split line but no lock
                        // cloud.
                        if (index > stayLevel)
                        {
                            GameObject lockCloud = GameObject.Instantiate(Vals.Inst._lockClouds.loaded) as GameObject;
                            Transform lockCloudTrans = lockCloud.transform;
                            lockCloudTrans.parent = _cloudsRootTrans;
                            lockCloudTrans.localPosition = new Vector3(0.0f, lockCloudY);
                            lockCloud.name = string.Format("lock_{0}", _lockClouds.Count);

                            string cloudInitImg = "BBT";
                            // The skin is picked from the segment number index / 30 + 1; segments
                            // 2 to 10 have named skins and any other keeps the initial value.
                            switch (index / _cloudSegLen + 1) {
                                case 2:
                                    cloudInitImg = "BBT";
                                    break;
                                case 3:
                                    cloudInitImg = "GZ";
                                    break;
                                case 4:
                                    cloudInitImg = "CD"; 
                                    break;
                                case 5:
                                    cloudInitImg = "BG";
                                    break;
                                case 6:
                                    cloudInitImg = "ZD";
                                    break;
                                case 7:
                                    cloudInitImg = "ND";
                                    break;
                                case 8:
                                    cloudInitImg = "BK";
                                    break;
                                case 9:
                                    cloudInitImg = "FC";
                                    break;
                                case 10:
                                    cloudInitImg = "DG";
                                    break;
                                default:
                                    break;
                            }
                            // Reset follows the skin change so the skeleton is rebuilt with the
                            // new initial skin.
                            lockCloud.GetComponentInChildren<SkeletonAnimation>().initialSkinName = cloudInitImg;
                            lockCloud.GetComponentInChildren<SkeletonAnimation>().Reset();
                            _lockClouds.Add(lockCloud);
                        }
                        // Recorded even when no lock cloud was created, so the fade bands still
                        // split at reached segments.
                        splitLinesY.Add(lockCloudY - 256.0f);
                    }

                    // A copy is made so removing the previous prefab leaves the style's array
                    // untouched; it keeps two neighbouring clouds from using the same prefab.
                    List<GameObject> bgCloudPfbs = new List<GameObject>(mapStyle._bgCloudPfbs);
                    bgCloudPfbs.Remove(preBgCloudPfb);
                    GameObject bgCloudPfb = bgCloudPfbs.randGet();
                    preBgCloudPfb = bgCloudPfb;

                    GameObject bgCloud = GameObject.Instantiate(bgCloudPfb) as GameObject;
                    Transform bgCloudTrans = bgCloud.transform;
                    bgCloudTrans.parent = _cloudsRootTrans;
                    // Each new cloud moves to the front of the root's child order, so later clouds
                    // come earlier in the hierarchy.
                    bgCloudTrans.SetAsFirstSibling();
                    curBgCloud = bgCloud.GetComponent<Map_BgCloud>();
                    // Example: if the first cloud has 4 slots, slotCap goes from -1 to 3, so it
                    // hosts indices 0 to 3 and index 4 creates the next cloud.
                    slotCap += curBgCloud.getAttachPtCount();
                    cloudSlotStart = index;
                    // Each cloud sits _mapCloudDis above the previous one, and cloudStartY follows
                    // it.
                    float cloudY = cloudStartY + Vals.Inst._mapCloudDis;
                    cloudStartY = cloudY;
                    // Random side, with an X offset between half and all of _mapCloudRandX.
                    float lr = ((Random.Range(0, 2) == 1) ? 1.0f : -1.0f);
                    bgCloudTrans.localPosition = new Vector3(lr * Random.Range(Vals.Inst._mapCloudRandX * 0.5f, Vals.Inst._mapCloudRandX), cloudY);
                    curBgCloud.SetStartPos();

                    // Sorting order is set per segment, not per cloud, so all clouds in a segment
                    // share one value.
                    int sortingOrder = orderLen - (index / _cloudSegLen) * 2;
                    curBgCloud.initMapStyle(mapStyle, sortingOrder);
                    bgCloudList.Add(curBgCloud);

                    // Extra decorations hang under the cloud itself, offset to the side given by
                    // exDir.
                    if (mapStyle._exCloudPfbs.Length > 0) {
                        GameObject exCloudPfb = mapStyle._exCloudPfbs.randGet();
                        GameObject exCloud = GameObject.Instantiate(exCloudPfb) as GameObject;
                        Transform exCloudTrans = exCloud.transform;
                        exCloudTrans.parent = bgCloudTrans;
                        exCloudTrans.SetAsFirstSibling();
                        exCloudTrans.localPosition = new Vector3((exDir ? mapStyle._exOffsetX.RandVal : (-mapStyle._exOffsetX.RandVal)), 0.0f, 0.0f);
                        exDir = !exDir;
                    }
                }

                // Slot number relative to the first level this cloud hosts.
                Transform attachPt = curBgCloud.getAttachPt(index - cloudSlotStart);
                return attachPt;
            };

            

            // Clouds used to size the scroll content: lmParent hosts the first level past the
            // reached segment, and stayParent hosts the step's level.
            Transform stayParent = null;
            Transform lmParent = null;
            // Segment of the step level; example: oriStayLevel 10 gives 0.
            int lockMapLv = oriStayLevel / _cloudSegLen;
            _btnLevelTransList = new List<Transform>(Vals.Inst._totalLevelCount);
            for (int ii = 0; ii < Vals.Inst._totalLevelCount; ++ii) {
                GameObject btnLevel = GameObject.Instantiate(_btnLevelPfb) as GameObject;
                Transform btn = btnLevel.transform;
                _btnLevelTransList.Add(btn);

                Transform attachPt = dlgGetLevelAttachPt(ii);
                btn.parent = attachPt;
                ((RectTransform)btn).anchoredPosition = Vector2.zero;

                // With lockMapLv 0, the first ii where (ii + 1) / 30 > 0 is 29, so lmParent is the
                // cloud of level 30. The attach slot's parent is the cloud itself.
                if (null == lmParent && (ii + 1) / _cloudSegLen > lockMapLv) {
                    lmParent = attachPt.parent; //第一个要出现的最后一关
                }
                else if (ii == oriStayLevel)
                {
                    stayParent = attachPt.parent;
                }

                {
                    // curBgCloud is the cloud that just supplied this button's slot, because the
                    // delegate has already run for ii.
                    Map_BtnLevel mapBtn = btnLevel.GetComponent<Map_BtnLevel>();
                    mapBtn.rwIndex = ii;
                    mapBtn.rwOnCloud = curBgCloud;

                    // Buttons forward drags too, so dragging from a button still scrolls the map.
                    btnLevel.onGui().click += onBtnLevel;
                    btnLevel.onGui().drag += onBtnLevelDrag;
                    btnLevel.onGui().dragStart += onBtnLevelDragStart;
                    btnLevel.onGui().dragEnd += onBtnLevelDragEnd;
                }

                //进入level1和2时隐藏超过默认显示最大上限的按钮
                lastShowBtnIndex = (M_GameData.getLastLevel() - 1 - M_Functions.BoolToInt(M_GameData.getIsOpenNewLevel())) / 30 * 30 + 30;
                // The upper bound is the next multiple of 30 above progress; example: last level
                // 31, not opening, gives (31 - 1 - 0) / 30 * 30 + 30 = 60, so indices 60 and up
                // stay hidden. Test mode shows all of them.
                if (ii >= lastShowBtnIndex && !M_Functions.IsTestMod)
                {
                    btnLevel.gameObject.SetActive(false);
                }
            }

        // One fade band per segment, with the style id wrapping in step with the clouds.
        int mapId = 0; int splitIndex = 0;
        for (int ii = 0; ii < Vals.Inst._totalLevelCount; ii += _cloudSegLen) {
            Graphic ctBg = _bgList[mapId];
            Graphic ctCurtain = _curtainList[mapId];

            // The first band starts at -1000, and later bands start at the previous band's
            // rBorder.
            float minY = -1000.0f;
            float maxY = (_styleChangeDis * 0.5f);
            if (splitIndex < splitLinesY.Count)
                maxY += splitLinesY[splitIndex];
            else
                maxY = float.MaxValue;

            // The last band has no split line and is given an unbounded upper limit.
            if (_fadeList.Count > 0) {
                minY = _fadeList[_fadeList.Count - 1].rBorder;
            }
            MapStyle_Fade mapFade = new MapStyle_Fade(ctBg, ctCurtain, minY, maxY);
            _fadeList.Add(mapFade);

            // Wraps like the style id in the cloud delegate.
            if (++mapId == _mapStyles.Length) {
                mapId = 0;
            }
            ++splitIndex;
        }

        // Button the step marker sits on after loading.
        Transform parent = _btnLevelTransList[stayLevel];
        Transform stepTrans = Step.transform;

        // Past the final level, the step goes on the last button.
        if (M_GameData.getLastLevel() > Vals.Inst._totalLevelCount)
        {
            stepTrans.SetParent(_btnLevelTransList[Vals.Inst._totalLevelCount - 1]);
            stepTrans.localPosition = Vector3.zero;
        }
        else
        {
            stepTrans.parent = parent;
            stepTrans.localPosition = Vector3.zero;
            // Makes the step the button's last child so it draws over the button's other children.
            Step.transform.SetAsLastSibling();
        }

        // Content height is the top of lmParent's cloud (or stayParent's) plus 1945.6, capped at
        // the top of the final cloud plus 1792 and never below 2800. Test mode uses the full
        // height so every level is reachable.
        float minHeight = 2800.0f;
        float height = 4000.0f;
        float lastH = curBgCloud.transform.localPosition.y + curBgCloud.getHeightHalf() + 1792.0f;
        if (!M_Functions.IsTestMod) {
            if (null != lmParent) {
                // GetComponent on the slot's parent relies on attach slots being direct children
                // of a Map_BgCloud.
                height = lmParent.localPosition.y + lmParent.GetComponent<Map_BgCloud>().getHeightHalf() + 1945.6f;
                height = Mathf.Min(height, lastH);
            }
            else
            {
                height = stayParent.localPosition.y + stayParent.GetComponent<Map_BgCloud>().getHeightHalf() + 1945.6f;
                height = Mathf.Min(height, lastH);
            }
        }
        else
        {
            height = lastH;
        }
        if (height < minHeight)
            height = minHeight;
        _viewRootTrans.GetComponent<RectTransform>().sizeDelta = new Vector2(0.0f, (height + 30.0f));//整体上移30,露陆地

        // The end cloud is parented to the last cloud created, 540 above its centre and scaled by
        // 1.2.
        _cloudEnd.parent = curBgCloud.transform;
        _cloudEnd.localPosition = new Vector3(0.0f, 540.0f);
        _cloudEnd.localScale = new Vector3(1.2f, 1.2f, 1.0f);
        _cloudEnd.SetAsFirstSibling();

        // Step cloud Y plus cloud root Y plus an offset, clamped to 1400 to height - 1400. Height
        // is at least 2800, so the range is never empty; at 2800 the result is always 1400.
        float locY = parent.parent.localPosition.y + parent.parent.parent.localPosition.y + Vals.Inst._initStepOffect;
        locY = Mathf.Max(1400f, locY);
        locY = Mathf.Min(locY, height - 1400f);
        _viewRootTrans.localPosition = new Vector2(0.0f, -locY);

        // Reseeding here makes cloud images independent of how many random calls the layout made.
        Random.InitState(_randSeed);
        foreach (Map_BgCloud bgCloud in bgCloudList) {
            bgCloud.initRandImg();
        }

        // Seeded from the clock so later randomness, such as coin flights and gold pack counts,
        // varies between runs.
        Random.InitState((int)System.DateTime.Now.Ticks);

        CheckGoldPack();
    }

    //netreword's golden pack init
    void CheckGoldPack()
    {
        // Runs only if a pack is ready and its level is within the shown buttons. The pack is
        // placed on that level's button after delayTime. It is paid out at once if reached and no
        // level is opening; otherwise StepToNextLevel pays it.
        if (M_GameData.GetIsGoldPackReady() && M_GameData.GetGoldPackLevel() <= lastShowBtnIndex)
        {
            bool isNewPack = false;
            float delayTime = 0f;
            // A pack counts as new when no start time is stored, the start time equals the current
            // stamp, or a level is opening at a segment start. Example: last level 31 while
            // opening gives (31 - 1) % 30 == 0.
            if (PlayerPrefs.GetString("GoldPackStartTime", "0") == "0" || PlayerPrefs.GetString("GoldPackStartTime", "0") == M_Functions.GetTimeStamp() || ((M_GameData.getLastLevel() - 1) % 30 == 0 && M_GameData.getIsOpenNewLevel()))
            {
                isNewPack = true;
                delayTime = 0.5f;
            }

            // A new pack waits 0.5 s and queues its loop after the current animation; an existing
            // pack switches to the loop straight away.
            Common_Expand.delayCall(this, () => {
                m_GoldPack.gameObject.SetActive(true);
                m_GoldPack.isTimeOut = false;
                m_GoldPack.transform.SetParent(_btnLevelTransList[M_GameData.GetGoldPackLevel() - 1]);
                // Three parents up is the cloud (button, then slot, then cloud), so the pack draws
                // with that cloud's canvas order.
                m_GoldPack.GetComponent<MeshRenderer>().sortingOrder = m_GoldPack.transform.parent.parent.parent.GetComponent<Canvas>().sortingOrder;
                m_GoldPack.transform.localPosition = new Vector3(0f, 0f, -200f);
                if (isNewPack)
                {
                    m_GoldPack.rState.AddAnimation(0, "XH", true, 0f);
                }                    
                else
                {
                    m_GoldPack.rState.SetAnimation(0, "XH", true);
                }

                // An empty tween is used as a timer that fires 0.02 s after the placement delay,
                // then sets the remaining time.
                float timer = 0f;
                DOTween.To(() => timer, x => timer = x, 1f, delayTime + 0.02f).OnComplete(() => {
                    //init goldpack time left value
                    m_GoldPack.TimeLeft = M_GameData.GetGoldPackLeftTime();
                });
            }, delayTime);

            // Reaching the pack's level marks it collected. The payout waits 0.8 s and then 0.1 s,
            // and CheckGoldPack calls itself to place the next pack.
            if (M_GameData.getLastLevel() >= M_GameData.GetGoldPackLevel())
            {
                isGetGoldPack = true;

                if (!M_GameData.getIsOpenNewLevel())
                {
                    Common_Expand.delayCall(this, () => {
                        m_GoldPack.GoldPackGet();
                        Common_Expand.delayCall(this, () => {
                            StartCoroutine(coGiftGoldFly(_btnLevelTransList[M_GameData.getLastLevel() - 1].transform.position, GoldFlyType.GoldPack));
                            m_GoldPack.ShowGoldPackAgain();
                            CheckGoldPack();
                        }, 0.1f);
                    }, 0.8f);
                }
            }
        }
    }

    /// <summary>
    /// Content moves down as the player scrolls up, so the anchored Y is negated to give a positive
    /// scroll distance; the cast is cached on first call.
    /// </summary>
    public float getScrollY()
    {
        if (null == _viewRectTrans) {
            _viewRectTrans = _viewRootTrans as RectTransform;
        }
        return -_viewRectTrans.anchoredPosition.y;
    }

    /// <summary>
    /// Sets the start scale immediately, then tweens uniformly to the target.
    /// </summary>
    public void glbScaleAni(float from, float to, float time) {
        _glbScaleTrans.localScale = new Vector3(from, from, 1.0f);
        _glbScaleTrans.DOScale(to, time);
    }
	
	/// <summary>
	/// The offer's Scaler child is hidden at once; StepToNextLevel waits until the returned object
	/// is destroyed.
	/// </summary>
	GameObject openSpecailOffer()
	{
		GameObject spOfferObj = Instantiate (SpecialOffer, Vector2.zero, Quaternion.identity) as GameObject;
		spOfferObj.transform.FindChild ("Scaler").gameObject.SetActive (false);

		return spOfferObj;
	}

	/// <summary>
	/// Locks vertical scrolling and places the joker. At a gift level it stands on that level's
	/// button. At level 2, or one past the start or gold gift level, it is left for coGiftJoker to
	/// animate. After 0.5 s the step sequence starts.
	/// </summary>
	IEnumerator OpenNextLevel()
    {
        isGoingNextLevel = true;
        _scrollRect.vertical = false;

        int newLevel = M_GameData.getLastLevel();

        if (newLevel == Vals.Inst._giftStartLevel)
            showJoker(Vals.Inst._giftStartLevel);
        else if (newLevel == Vals.Inst._giftGoldLevel)
            showJoker(Vals.Inst._giftGoldLevel);
        else if (newLevel == Vals.Inst._spOfferLevel)
            showJoker(Vals.Inst._spOfferLevel);
        else if (newLevel != 2 && newLevel != Vals.Inst._giftStartLevel + 1 && newLevel != Vals.Inst._giftGoldLevel + 1)
            checkAndShowJoker(newLevel);

        yield return new WaitForSeconds(0.1f);

        yield return new WaitForSeconds(0.4f);

        // Only at these levels does the joker jump ahead to its next gift level before the step
        // moves.
        if (newLevel == 2 || newLevel == Vals.Inst._giftStartLevel + 1 || newLevel == Vals.Inst._giftGoldLevel + 1)
            yield return coGiftJoker(newLevel);

        StartCoroutine(StepToNextLevel(newLevel));
    }

    /// <summary>
    /// Sets the target gift level from newLevel: level 2 jumps to the start gift, one past it jumps
    /// to the gold gift, and one past that to the offer level. The joker appears on the current
    /// button, laughs, then hops along the way and lands on the target.
    /// </summary>
    IEnumerator coGiftJoker(int newLevel)
    {
        int endLevel = -1;

        if (newLevel == 2)
            endLevel = Vals.Inst._giftStartLevel;
        else if (newLevel == Vals.Inst._giftStartLevel + 1)
            endLevel = Vals.Inst._giftGoldLevel;
        else if (newLevel == Vals.Inst._giftGoldLevel + 1)
            endLevel = Vals.Inst._spOfferLevel;

        // Raised for the whole animation so clicks and drags are ignored.
        _isJokerAni = true;

        yield return new WaitForSeconds(0.2f);

        _giftJoker.gameObject.SetActive(true);
        Vector3 startPos = _btnLevelTransList[newLevel - 1].position;
        _giftJoker.rTrans.position = startPos;

        // Plays "RC" once and queues the "XH" loop, then waits the length of "RC" plus 1 s.
        Glb<SndMgr>.Inst.playSnd(Vals.Inst._sndList._Voice_Haha.loaded, -1.0f, 1.0f);
        _giftJoker.rState.AddAnimation(0, "RC", false, 0.0f);
        _giftJoker.rState.AddAnimation(0, "XH", true, 0.0f);

        float duration = _giftJoker.rState.getDuration("RC");
        yield return new WaitForSeconds(duration + 1.0f);

        // The current button is removed first and the target button next, then the joker lands on
        // every second remaining button. Example: newLevel 2 with target 6 leaves indices 2, 3 and
        // 4, so it hops to 2 and 4, then to 5.
        List<Transform> btnTransList = new List<Transform>();
        for (int ii = newLevel - 1; ii < endLevel; ++ii)
        {
            Transform btnTrans = _btnLevelTransList[ii];
            btnTransList.Add(btnTrans);
        }
        btnTransList.RemoveAt(0);

        Transform theLastStand = _btnLevelTransList[endLevel - 1];
        Map_BgCloud theLastCloud = theLastStand.GetComponent<Map_BtnLevel>().rwOnCloud;
        btnTransList.Remove(theLastStand);

        // Each hop lasts as long as the "T" animation, and the joker takes the scale and colour of
        // the cloud it lands on.
        duration = _giftJoker.rState.getDuration("T");

        float targetScale = 1.0f;
        for (int ii = 0; ii < btnTransList.Count; ii += 2)
        {
            Map_BgCloud jumpCloud = btnTransList[ii].GetComponent<Map_BtnLevel>().rwOnCloud;
            targetScale = jumpCloud.transform.localScale.x;
            _giftJoker.rState.SetAnimation(0, "T", false);
            yield return _giftJoker.coJumpToPos(btnTransList[ii].position, duration, targetScale, jumpCloud.rCurColor);
        }

        targetScale = theLastCloud.transform.localScale.x;
        _giftJoker.rState.SetAnimation(0, "T", false);
        // The final landing is 40 units above the target button, matching showJoker.
        yield return _giftJoker.coJumpToPos(theLastStand.position + Vector3.up * 40, duration, targetScale, theLastCloud.rCurColor);
        // Parenting to the cloud makes the joker scroll with it; z is then zeroed in anchored
        // space.
        _giftJoker.rTrans.parent = theLastCloud.transform;

        Vector3 Pos = _giftJoker.GetComponent<RectTransform>().anchoredPosition;
        Pos.z = 0.0f;
        _giftJoker.GetComponent<RectTransform>().anchoredPosition = Pos;

        _giftJoker.rState.AddAnimation(0, "XH", true, 0.0f);

        // Records the cloud the joker now stands on, as showJoker also does.
        _giftJoker.wLastStand = theLastCloud;

        _isJokerAni = false;
    }

    /// <summary>
    /// Places the joker directly on a level's button, 40 units up, parented to that button's cloud.
    /// It is scaled by the inverse of the minimum map image scale and plays the "XH" loop.
    /// </summary>
    void showJoker(int standLevel)
    {
        _giftJoker.gameObject.SetActive(true);

        Transform parent = _btnLevelTransList[standLevel - 1];
        Vector3 parentPos = parent.position;
        parentPos.z = 0.0f;
        Map_BgCloud cloud = parent.GetComponent<Map_BtnLevel>().rwOnCloud;

        _giftJoker.rTrans.position = parentPos;
        _giftJoker.rTrans.parent = cloud.transform;

        Vector3 Pos = _giftJoker.GetComponent<RectTransform>().anchoredPosition;
        Pos.z = 0.0f;
        Pos.y += 40;
        _giftJoker.GetComponent<RectTransform>().anchoredPosition = Pos;

        _giftJoker.rTrans.localScale = Vector3.one / Vals.Inst._mapImgScale._min;
        _giftJoker.rState.SetAnimation(0, "XH", true);

        _giftJoker.wLastStand = cloud;
    }

    /// <summary>
    /// Levels strictly between two gift levels show the joker waiting at the next gift. Level 1,
    /// the gift levels themselves and anything past the offer level destroy the joker object
    /// instead.
    /// </summary>
    void checkAndShowJoker(int newLevel)
    {
        if (newLevel > 1 && newLevel < Vals.Inst._giftStartLevel)
            showJoker(Vals.Inst._giftStartLevel);
        else if (newLevel > Vals.Inst._giftStartLevel && newLevel < Vals.Inst._giftGoldLevel)
            showJoker(Vals.Inst._giftGoldLevel);
        else if (newLevel > Vals.Inst._giftGoldLevel && newLevel < Vals.Inst._spOfferLevel)
            showJoker(Vals.Inst._spOfferLevel);
        else
            Destroy(_giftJoker.gameObject);
    }

    /// <summary>
    /// Past the final level, the step is reset on its button and the sequence ends without clearing
    /// the new-level flag.
    /// </summary>
    IEnumerator StepToNextLevel(int newLevel)
    {
        if (newLevel > Vals.Inst._totalLevelCount)
        {
            Step.transform.localPosition  = Vector3.zero;
            isGoingNextLevel = false;
            yield break;
        }

        //显示下一个30个
        if (newLevel % _cloudSegLen == 1) {
            // At the first level of a segment, the first lock cloud plays "TC", and after 1.8 s
            // the next 30 buttons are activated.
            GameObject lockObj = _lockClouds[0];
            lockObj.GetComponentInChildren<SkeletonAnimation>().state.SetAnimation(0, "TC", false);
            yield return new WaitForSeconds(1.8f);
            // The new-level flag is still set here because it is cleared further down. Example:
            // newLevel 31 gives (31 - 1 - 1) / 30 * 30 + 30 = 30, so indices 30 to 59 are
            // activated.
            int lastShowBtnIndex = (M_GameData.getLastLevel() - 1 - M_Functions.BoolToInt(M_GameData.getIsOpenNewLevel())) / 30 * 30 + 30;
            for (int temIndex = 0; temIndex < 30; temIndex++)
            {
                if(_btnLevelTransList[lastShowBtnIndex + temIndex] != null)
                    _btnLevelTransList[lastShowBtnIndex + temIndex].gameObject.SetActive(true);
            }
        }

        bool isStepMove = false;
        // The step jumps to the previous button and then eases to the new one, taking 2 s when a
        // level is opening and 1.3 s otherwise; it is re-parented when the tween completes.
        if (newLevel - preLevelInMap > 1)
        {
            Vector3 step1Pos = _btnLevelTransList[newLevel - 2].position;
            Step.transform.position = step1Pos;

            float dura = 1.3f;

            if (M_GameData.getIsOpenNewLevel()) {
                dura = 2.0f;
            }

            Step.transform.DOMove(_btnLevelTransList[newLevel - 1].position, dura).SetEase(Ease.OutExpo).OnComplete(() =>
            {
                Step.transform.SetParent(_btnLevelTransList[newLevel - 1]);
            });

            isStepMove = true;
        }

        yield return new WaitForSeconds(0.25f);

        // Cleared only after the short wait, so a reload before this point replays the opening.
        M_GameData.setIsOpenNewLevel(false);

        // At a gift level the joker plays "CF", and the code waits for any Spine event on that
        // entry before continuing; "TC" follows when "CF" completes.
        if (newLevel == Vals.Inst._giftStartLevel || newLevel == Vals.Inst._giftGoldLevel || newLevel == Vals.Inst._spOfferLevel)
        {
            Vector3 jokerPos = _giftJoker.rTrans.position;
            bool goOn = false;

            Glb<SndMgr>.Inst.playSnd(Vals.Inst._sndList._Voice_OpenGift.loaded, -1.0f, 1.0f);
            
            TrackEntry ent = _giftJoker.rState.SetAnimation(0, "CF", false);
            ent.Event += (Spine.AnimationState s, int id, Spine.Event e) => 
            {
                goOn = true;
            };
            ent.Complete += (Spine.AnimationState s, int id, int c) =>
            {
                _giftJoker.rState.SetAnimation(0, "TC", false);
            };

            while(!goOn) {
                yield return null;
            }
            // Makes the level popup open at the end of this sequence.
            isTurnNext = true;

            Glb<SndMgr>.Inst.playSnd(Vals.Inst._sndList._sndThrowGold.loaded, -1.0f, 1.0f);

            // The gold gift bursts coins from the joker plus an offset; the offer level opens the
            // offer UI and waits until it is destroyed.
            if (newLevel == Vals.Inst._giftGoldLevel)
                yield return coGiftGoldFly(jokerPos + _giftFlyGoldOffset, GoldFlyType.Default);
            else if (newLevel == Vals.Inst._spOfferLevel)
            {
                GameObject offerUIObj = openSpecailOffer();

                while (null != offerUIObj)
                    yield return null;
            }
        }

        // The gold pack pays out here when it was reached during a transition, and waits an extra
        // second before the popup.
        if (isGetGoldPack)
        {
            m_GoldPack.GoldPackGet();

            yield return new WaitForSeconds(0.1f);

            yield return coGiftGoldFly(_btnLevelTransList[M_GameData.getLastLevel() - 1].transform.position, GoldFlyType.GoldPack);
            m_GoldPack.ShowGoldPackAgain();
            CheckGoldPack();

            if (isTurnNext)
                yield return new WaitForSeconds(1.0f);
        }

        if (isTurnNext)
        {
            GameObject pop_canvas = Instantiate(m_PopupCanvas, Vector2.zero, Quaternion.identity) as GameObject;
            pop_canvas.GetComponent<PopupManager>().InitLevel(newLevel);
            // Clears the saved flag together with the field, so the popup is not shown again on
            // reload.
            M_GameData.setTurnNextLevel(false);
            isTurnNext = false;
        }

        isGoingNextLevel = false;

        // 0.25 s plus 1.75 s covers the longest step tween of 2 s before scrolling is re-enabled.
        if (isStepMove)
            yield return new WaitForSeconds(1.75f);

        if (!isMapLock2)
            _scrollRect.vertical = true;
    }

    /// <summary>
    /// Spawns count coins from startPos to the gold icon, each paying goldAdd on arrival. The
    /// offset case sends all coins but only pays the first arrival one gold less. Example: a
    /// special offer pays 29 + 19 * 30 = 599.
    /// </summary>
    IEnumerator coGiftGoldFly(Vector3 startPos, GoldFlyType m_type, System.Action callBackFun = null)
    {
        // Original scale of the coin template, which each coin shrinks back to in the last third
        // of its flight.
        Vector3 oriScale = _giftFlyGold.transform.localScale;

        int count = 20;
        int goldAdd = 5;
        int OffsetGold = 0;
        bool isOffset = false;
        bool isStandPos = false;

        // Only the gold pack type reports its total here, count * goldAdd, since OffsetGold is
        // still 0 in that case.
        switch (m_type) {
            case GoldFlyType.GoldPack:
                count = M_Functions.RandomInt(10) + 15;
                goldAdd = 2;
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
            default:
                break;
        }

        // Each coin's time is 0.6 to 1.2 s, or 0.48 to 0.96 s for isStandPos types.
        for (int ii = 0; ii < count; ++ii)
        {
            float time = 0.8f + UnityEngine.Random.Range(-0.2f, 0.4f);

            if(isStandPos)
                time *= 0.8f;

            // Target is read per coin, so coins follow the gold icon if it moves.
            Vector3 finalPos = HeadInMap.Instance._goldImgTrans.position;
            GameObject flyGold = (GameObject)Instantiate(_giftFlyGold, startPos, Quaternion.identity);
            // Four-point Catmull-Rom path: start, a random scatter point (64 to 384 units, or 100
            // to 600), a point halfway to the target rotated by up to 15 degrees, then the target.
            Vector3[] flyPath = new Vector3[4];

            flyPath[0] = flyGold.transform.position;
            flyPath[3] = finalPos;

            Vector3 randDir = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 1.0f));
            randDir.Normalize();

            if (isStandPos) {
                flyPath[1] = flyPath[0] + randDir * UnityEngine.Random.Range(100f, 600f);
            } else {
                flyPath[1] = flyPath[0] + randDir * UnityEngine.Random.Range(64.0f, 384.0f);
            }

            flyPath[2] = flyPath[1] + Common_Expand.rotateZ((flyPath[3] - flyPath[1]) * 0.5f, UnityEngine.Random.Range(-15.0f, 15.0f));

            DG.Tweening.Tween tween = flyGold.transform.DOPath(
                flyPath, time,
                PathType.CatmullRom,
                PathMode.Full3D, 10).
                SetEase(_giftFlyGoldCurve);

            // Grows to 1.6 times a random 0.8 to 1.5 over two thirds of the flight, then shrinks
            // back over the last third.
            flyGold.transform.DOScale(1.6f * UnityEngine.Random.Range(0.8f, 1.5f), time * 0.6666f).SetEase(Ease.OutCirc);
            flyGold.transform.DOScale(oriScale, time * 0.3333f).SetEase(Ease.InCirc).SetDelay(time * 0.6666f);
            flyGold.transform.localEulerAngles = new Vector3(0.0f, 0.0f, UnityEngine.Random.Range(-45.0f, 45.0f));

            if (isStandPos) {
                // From() makes the coin fade in from transparent instead of fading out.
                flyGold.GetComponent<SpriteRenderer>().DOFade(0.0f, time * 0.8f).SetEase(Ease.InExpo).From();
            }

            float lr = ((UnityEngine.Random.Range(0, 2) == 1) ? 1.0f : -1.0f);
            Vector3 randRot = Vector3.zero;
            randRot.z = UnityEngine.Random.Range(0.0f, 90.0f) * lr;
            flyGold.transform.DORotate(randRot, time, RotateMode.LocalAxisAdd);

            // isOffset is one local shared by every coin's callback, so only the first coin to
            // arrive pays the reduced amount.
            tween.OnComplete(() =>
            {
                Destroy(flyGold.gameObject);
                HeadInMap.Instance._goldImgTrans.GetComponent<CommonCode.Tween>().replay();

                if (isOffset) {
                    M_GameData.AddPlayerGold(goldAdd + OffsetGold);
                    isOffset = false;
                }
                else {
                    M_GameData.AddPlayerGold(goldAdd);
                }

                HeadInMap.Instance.refreshGold();

                // The callback runs once per coin, not once per burst.
                if (callBackFun != null)
                    callBackFun();

                Glb<SndMgr>.Inst.playSnd(Vals.Inst._sndList._sndFlyGold.loaded, -1.0f, 1.0f);
            });

            // Tiny random stagger between spawns, at most 5 ms.
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, 0.005f));
        }

        // Runs once every coin is spawned, while coins may still be in flight; each arrival also
        // refreshes.
        HeadInMap.Instance.refreshGold();
    }

    /// <summary>
    /// Called when a popup closes. It resumes the step sequence if a transition was in progress,
    /// and when an ad reward was claimed it closes the matching pack and removes it from both
    /// parallel lists.
    /// </summary>
    public void TryStepToNextLevel(bool isClaimed, M_VungleAds m_adsID)
    {
        isPopupOpened = false;

        if (isGoingNextLevel)
            StartCoroutine(StepToNextLevel(M_GameData.getLastLevel()));

        if (isClaimed)
        {
            for (int ii = 0, nn = m_PackAdsID.Count; ii < nn; ++ii)
            {
                if ((M_VungleAds)m_PackAdsID[ii] == m_adsID)
                {
                    Debug.Log(m_PackGameObjects[ii]);
                    ((GameObject)m_PackGameObjects[ii]).transform.FindChild("Pack").GetComponent<PackInMap>().ClosePack();
                    m_PackGameObjects.RemoveAt(ii);
                    m_PackAdsID.RemoveAt(ii);
                }
            }
        }
    }

    void loadLevelInfo(int LevelID)
    {
    }

	// Update is called once per frame
	void Update () {
        // Clouds are polled first. Then the fade bands active at the current scroll are collected
        // and only their graphics are kept active; SetActive is called only when the state
        // differs. Finally the active bands are updated.
        for (int ii = 0, nn = bgCloudList.Count; ii < nn; ++ii) {
            bgCloudList[ii].CheckActive();
        }

        float locY = getScrollY();
        _runFadeList.Clear();
        _activeGraphicList.Clear();
        int fadeCount = _fadeList.Count;
        for (int ii = 0; ii < fadeCount; ++ii)
        {
            MapStyle_Fade mapFade = _fadeList[ii];
            if (mapFade.isActive(locY)) {
                _runFadeList.Add(mapFade);
                _activeGraphicList.Add(mapFade.rBg);
                _activeGraphicList.Add(mapFade.rCurtain);
            }
        }
        for (int ii = 0; ii < _bgList.Length; ++ii) {
            if (_activeGraphicList.Contains(_bgList[ii]))
            {
                if (!_bgList[ii].gameObject.activeSelf) {
                    _bgList[ii].gameObject.SetActive(true);
                }
            }
            else if (_bgList[ii].gameObject.activeSelf) {
                _bgList[ii].gameObject.SetActive(false);
            }

            if (_activeGraphicList.Contains(_curtainList[ii])) {
                if (!_curtainList[ii].gameObject.activeSelf)
                {
                    _curtainList[ii].gameObject.SetActive(true);
                }
            }
            else if (_curtainList[ii].gameObject.activeSelf) {
                _curtainList[ii].gameObject.SetActive(false);
            }
        }

        fadeCount = _runFadeList.Count;
        for (int ii = 0; ii < fadeCount; ++ii) {
            _runFadeList[ii].update(locY);
        }
    }

	void addListener(GameObject m_obj)
	{
		EventTriggerListener.Get (m_obj).onClick = OnButtonClick;
	}

	/// <summary>
	/// Clicks are ignored while a transition runs and the last level is within preLevelInMap plus
	/// the level count, and also while isMapLock2 is set.
	/// </summary>
	void OnButtonClick(GameObject go)
    {
        if (isGoingNextLevel && M_GameData.getLastLevel() <= preLevelInMap + Vals.Inst._totalLevelCount) {
            return;
        }
        if (isMapLock2) {
            return;
        }
        Glb<SndMgr>.Inst.playSnd(Vals.Inst._sndList._btnClick.loaded, -1.0f, 1.0f);

        // The test button opens the popup for level 0.
        if (go == TestLevel) {
            GameObject pop_canvas = Instantiate(m_PopupCanvas, Vector2.zero, Quaternion.identity) as GameObject;
            pop_canvas.GetComponent<PopupManager>().InitLevel(0);
        }
        else if (go == ScreenShot) {
            // Screenshot mode saves to the persistent data path, sets the map level to 1 and loads
            // scene index 2.
            M_Functions.IsScreenshotMod = true;
            Debug.Log("截图存储位置：" + Application.persistentDataPath);
            M_GameData.setMapLevel(1);
            Application.LoadLevel(2);
        }
	}

	void InitHeadImg()
	{
	}

	/// <summary>
	/// Stores the sprite in slot 0 of the shared head image list when that source exists, shows it
	/// and removes the loading image.
	/// </summary>
	void changeHeadImg(Sprite NewImg)
	{
		if(MapSource.Instance!=null)
		{
			MapSource.Instance.HeadImgs[0]=NewImg;
		}
		
		m_HeadImg.sprite=NewImg;
		
		if(m_loadingImg!=null)
			Destroy(m_loadingImg);
	}

    /// <summary>
    /// Ignores clicks during a drag, a transition or a joker animation. Outside test mode, only
    /// buttons below the last level respond. Example: last level 5 allows indices 0 to 4, and index
    /// 4 opens level 5.
    /// </summary>
    public void onBtnLevel(GameObject sender, UnityEngine.EventSystems.PointerEventData evtData) {
        if (_inDraging || isGoingNextLevel || _isJokerAni) {
            return;
        }
        Map_BtnLevel btnLevel = sender.GetComponent<Map_BtnLevel>();
        if (!M_Functions.IsTestMod && btnLevel.rwIndex > M_GameData.getLastLevel() - 1) {
            return;
        }

        Glb<SndMgr>.Inst.playSnd(Vals.Inst._sndList._btnClick.loaded, -1.0f, 1.0f);

        // Both play modes are reset before the level popup opens.
        M_GameData.isModGrow        = false;
        M_GameData.isChallengeMod   = false;

        GameObject pop_canvas = Instantiate(m_PopupCanvas, Vector2.zero, Quaternion.identity) as GameObject;
        pop_canvas.GetComponent<PopupManager>().InitLevel(btnLevel.rwIndex + 1);
    }

    /// <summary>
    /// These three forward button drags to the scroll handlers, with the same checks the scroll
    /// handlers make.
    /// </summary>
    void onBtnLevelDrag(GameObject sender, UnityEngine.EventSystems.PointerEventData eventData) {
        if (null == _scrollRect || isGoingNextLevel || _isJokerAni) {
            return;
        }
        onScrollDrag(sender, eventData);
    }

    void onBtnLevelDragStart(GameObject sender, UnityEngine.EventSystems.PointerEventData eventData) {
        if (null == _scrollRect || isGoingNextLevel || _isJokerAni) {
            return;
        }
        onScrollDragStart(sender, eventData);
    }

    void onBtnLevelDragEnd(GameObject sender, UnityEngine.EventSystems.PointerEventData eventData) {
        if (null == _scrollRect || isGoingNextLevel || _isJokerAni) {
            return;
        }
        onScrollDragEnd(sender, eventData);
    }

    /// <summary>
    /// Positions are scaled by _mapScrollSpeed before ScrollRect sees them, so the scroll distance
    /// scales too. The first drag event after each start is dropped.
    /// </summary>
    void onScrollDrag(GameObject sender, UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (null == _scrollRect || isGoingNextLevel || _isJokerAni || !_inDraging) {
            return;
        }

        eventData.position *= Vals.Inst._mapScrollSpeed;
        if (_skipFrame > 0) {
            --_skipFrame;
            return;
        }

        _scrollRect.OnDrag(eventData);
    }

    /// <summary>
    /// Count of drag events to drop after each drag start; reset to 1 by onScrollDragStart.
    /// </summary>
    private int _skipFrame = 1;
    /// <summary>
    /// Press and current positions are scaled alike, so ScrollRect measures later deltas in the
    /// same scaled space.
    /// </summary>
    void onScrollDragStart(GameObject sender, UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (null == _scrollRect || isGoingNextLevel || _isJokerAni) {
            return;
        }
        _skipFrame = 1;
        eventData.pressPosition *= Vals.Inst._mapScrollSpeed;
        eventData.position *= Vals.Inst._mapScrollSpeed;

        _scrollRect.OnBeginDrag(eventData);

        // Drag and drag-end events are ignored unless this was set by a successful start.
        _inDraging = true;
    }

    /// <summary>
    /// Also blocks level clicks in onBtnLevel until the drag ends.
    /// </summary>
    private bool _inDraging = false;

    void onScrollDragEnd(GameObject sender, UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (null == _scrollRect || isGoingNextLevel || _isJokerAni || !_inDraging) {
            return;
        }

        // End position is scaled like the others, so the release matches the last scaled drag.
        eventData.position *= Vals.Inst._mapScrollSpeed;
        _scrollRect.OnEndDrag(eventData);

        _inDraging = false;
    }

    /// <summary>
    /// Entry point for other UI: it runs the coin burst as a coroutine on this component.
    /// </summary>
    public void AddFlyGold(Vector2 startPos, GoldFlyType m_type, System.Action callBackFun = null)
    {
        StartCoroutine(coGiftGoldFly(startPos, m_type, callBackFun));
    }
}
