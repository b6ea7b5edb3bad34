/*
 * Shows the pre-level popup for a chosen map level. InitLevel builds the level text, lit stars and
 * buttons, then slides the panel in. After that, every click goes through OnButtonClick. Play
 * checks hearts and then spawns a loading canvas that holds a reference to this object, so the
 * loading screen can call LoadLevelSence and read getProgress. From the gift start level on, a
 * Spine gift box animates in; tapping it grants one or two random pre-level items by setting flags
 * in M_GameData.m_PreItemUse. Once closing begins, isEnd blocks input, and a coroutine fades the
 * gift along with the popup.
 */
using System.Collections;
using System.Collections.Generic;
using CommonCode;
using System;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;

public class PopupManager : MonoBehaviour
{
    private GameObject Button_Close, Button_Play;
    private Transform Part_Level;
    private Transform m_transform;
    private Text Text_Level;
    private int m_level;
    /// <summary>
    /// Set only by LoadLevelSence or loadSence; until then getProgress reports 0.
    /// </summary>
    private AsyncOperation async = null;
    /// <summary>
    /// Becomes true as soon as the popup starts closing, so later button or gift clicks are
    /// ignored.
    /// </summary>
    private bool isEnd = false;
    [SerializeField]
    private GameObject GetMore;
    [SerializeField]
    private GameObject _imgNoGift;
    [SerializeField]
    private SkeletonAnimation _aniGift;
    [SerializeField]
    private Image[] _preitems;
    [SerializeField]
    private Sprite[] _preItemSprs;
    /// <summary>
    /// True only between the end of the gift's intro animation and the tap that opens it, so the
    /// gift cannot be opened twice.
    /// </summary>
    private bool _isGiftReady;
    /// <summary>
    /// Holds the running fade coroutine; exitGift checks it so the fade is started at most once.
    /// </summary>
    private IEnumerator _coGiftColor;
    int collegeSkillIndex = M_Functions.RandomLoading;

    [SerializeField]
    private float _preItemLayoutDis = 360;//道具间距


    private void Awake()
    {
        // The item icons start hidden; openGift turns on only as many as it awards.
        for (int i = 0; i < _preitems.Length; i++)
        {
            _preitems[i].gameObject.SetActive(false);
        }
    }

    void Start()
    {
		Common_Expand.init(M_GameData.m_PreItemUse, false);
		Glb<Aux_UnityAndroid>.Inst.umengEvent_Count(M_Functions.Event_Count_PreStartLevel);
    }

    event Action xx;

    /// <summary>
    /// 加载出stage界面，点击地图后显示
    /// </summary>
    public void InitLevel(int n)
    {
        // m_level must be set before initCanvas, because the star count, gift checks and level
        // text all read it.
        m_level = n;
        initCanvas();
        UIMovement.GetInstance().UI_MoveIn_Popup(this.transform.FindChild("Scaler").gameObject);
    }

    /// <summary>
    /// 初始化canvas中的各个物体
    /// </summary>
    void initCanvas()
    {
        m_transform = transform.FindChild("Scaler").FindChild("Scaler");
        Button_Close = m_transform.FindChild("Button_Close").gameObject;
        Part_Level = m_transform.FindChild("Background_Level");
		Button_Play = Part_Level.FindChild("Play").gameObject;
        addListener(Button_Close);
        addListener(Button_Play);
        // On the first gift at the gift start level, both buttons stay hidden for 1.2 seconds so
        // the gift intro can play before the player can leave.
        if(M_GameData.rwIsFirstGift && m_level == Vals.Inst._giftStartLevel)
        {
            Button_Close.SetActive(false);
            Button_Play.SetActive(false);
            Common_Expand.delayCall(this, () =>
            {
                Button_Close.SetActive(true);
                Button_Play.SetActive(true);
            }, 1.2f);
        }
        Text_Level = Part_Level.FindChild("LevelInfo").FindChild("Text_Level").GetComponent<Text>();
        int tempStarNum=M_GameData.getLevelStar(m_level);
		Transform starLight=Part_Level.FindChild("Stars_lighting");
        // Stars are switched off from the top down: for example, 1 star disables Star3 and Star2
        // and leaves Star1 lit.
        if (tempStarNum < 3)
        {
			starLight.FindChild("Star3").GetComponent<Image>().enabled=false;
        }
        if (tempStarNum < 2)
        {
			starLight.FindChild("Star2").GetComponent<Image>().enabled=false;
        }
        if (tempStarNum < 1)
        {
			starLight.FindChild("Star1").GetComponent<Image>().enabled=false;
        }
        
        InitLevelInfo();
		// Clears all four pre-item flags, so items won from a gift in an earlier popup do not
		// carry over.
		M_GameData.m_PreItemUse=new bool[4];
    }

    /// <summary>
    /// 初始化关卡信息
    /// </summary>
    void InitLevelInfo()
    {
		Text_Level.text = "Level "+m_level;
		// Below the gift start level the gift stays hidden and the no-gift image stays visible.
		// From that level on, the no-gift image is hidden and the gift appears after 0.4 seconds
		// through showGift.
		if(m_level < Vals.Inst._giftStartLevel){
			_aniGift.gameObject.SetActive(false);
		}
        else {
            _imgNoGift.SetActive(false);
			_aniGift.gameObject.SetActive(false);
            Common_Expand.delayCall(this, showGift, 0.4f);
        }
    }
    
    //添加监听和过滤
    void addListener(GameObject m_obj)
    {
        EventTriggerListener.Get(m_obj).onClick = OnButtonClick;
    }

    /// <summary>
    /// 进行某个关卡
    /// 进行某个关卡之前显示
    /// </summary>
    void OnButtonClick(GameObject go)
    {
        // Guards against a second click while the popup is already moving out.
        if (isEnd)
            return;
        Glb<SndMgr>.Inst.playSnd(Vals.Inst._sndList._btnClick.loaded);
        if (go == Button_Close)//如果是关闭按钮，则关闭
        {
            isEnd = true;
            UIMovement.GetInstance().UI_MoveOut_Popup(this.transform.FindChild("Scaler").gameObject);
            exitGift();
        }
        else if (go == Button_Play)//玩家点击ready开始游戏
        {

            // Refreshes the heart count before reading it, so the check below sees the current
            // value.
            M_GameData.UpdateHeart();
            if (M_GameData.getHeart() > 0)
            {
                // Saves the chosen level in PlayerPrefs under "MapLevel" before loading starts.
                PlayerPrefs.SetInt("MapLevel", m_level);
                Glb<Aux_UnityAndroid>.Inst.umengLevel("level_" + m_level, Aux_UnityAndroid.eUmengLevelState.Start);
                loadLevel();//加载关卡
                isEnd = true;
                UIMovement.GetInstance().UI_MoveOut_Popup(this.transform.FindChild("Scaler").gameObject);
                exitGift();
            }
            else//体力不足，购买体力
            {
                // With no hearts, the purchase popup is spawned and this popup stays open with
                // isEnd unchanged, so the player can still press Play or Close.
                GameObject.Instantiate(GetMore, new Vector2(0, 0), Quaternion.identity);
            }

        }

    }
    
    
    
    //进入Level场景
    void loadLevel()
    {
        GameObject loading_Library = null;
        // The loading canvas prefab comes from M_GamePlay when the current scene is "LevelSence",
        // and from MapSource otherwise.
        if (Application.loadedLevelName == "LevelSence")
        {
            loading_Library = GameObject.Instantiate(M_GamePlay.Instance.LoadingCanvas, new Vector2(0, 0), Quaternion.identity) as GameObject;//载入库界面
        }
        else
        {
            loading_Library = GameObject.Instantiate(MapSource.Instance.m_LoadingCanvas, new Vector2(0, 0), Quaternion.identity) as GameObject;//载入库界面
        }
        loading_Library.GetComponent<LoadingManager>().startLoading(M_LoadingSence.LoadingFromMap, collegeSkillIndex);
        // Gives the loading screen a reference back to this popup so it can start the scene load
        // and poll its progress.
        loading_Library.GetComponent<LoadingManager>().m_popupManager = this;
    }

    //以可控的速度进入level场景
    public void LoadLevelSence()
    {
        async = Application.LoadLevelAsync("LevelSence");
    }

    IEnumerator loadSence()
    {
        async = Application.LoadLevelAsync("LevelSence");
        yield return async;
    }

    //获取异步载入进度，以显示loading状态
    public int getProgress()
    {

        // Scales the load's 0-1 progress to a whole percentage and truncates it; for example, 0.9
        // gives 90. Before loading begins the result is 0.
        int result = 0;
        if (async != null)
            result =(int) (async.progress * 100);
        return result;
    }

    #region GUI
    /// <summary> 拆分掉panelGift的操作 </summary>
    void showGift()
    {
		_aniGift.gameObject.SetActive(true);
        // Runs when the intro animation ends: it loops "XH" on track 1 and only then marks the
        // gift as ready to tap.
        Spine.AnimationState.StartEndDelegate showGiftReady = (a, i) =>
        {
            _aniGift.state.SetAnimation(1, "XH", true);
            _isGiftReady = true;
        };
        // The first gift plays the "RC2" intro frozen at time scale 0 for 0.2 seconds before it
        // runs; later gifts play "RC" straight away.
        if (M_GameData.rwIsFirstGift)
        {
            _aniGift.state.SetAnimation(0, "RC2", false).End += showGiftReady;
            _aniGift.state.TimeScale = 0;
            Common_Expand.delayCall(this, () => {_aniGift.state.TimeScale = 1; }, 0.2f);
        }
        else
        {
            _aniGift.state.SetAnimation(0, "RC", false).End += showGiftReady;
        }
    }
    void openGift()
    {
        // Cleared first so further taps are ignored while the open animation plays.
        _isGiftReady = false;
        Glb<SndMgr>.Inst.playSnd(Vals.Inst._sndList._GetItemReward.loaded);
        Action endFunc = () =>
        {
            _aniGift.gameObject.SetActive(false);
            List<int> itemChoices = new List<int>() { 1, 2, 3 }; // 1,2,3 表示三种道具索引 
            List<int> pickedItems = new List<int>(4);
            // The integer Random.Range excludes its upper bound, so one or two items are awarded.
            // Each pick is removed from the choices, so an item cannot repeat.
            int itemCount = UnityEngine.Random.Range(1, 3);
            for (int i = 0; i < itemCount; i++)
            {
                int r = Common_Expand.randGet(itemChoices);
                itemChoices.Remove(r);
                M_GameData.m_PreItemUse[r] = true;
                pickedItems.Add(r);
            }
            Vector3 pl = Vector3.zero;
            // Centres the icons: one item gives x = 0. Two items give -360 + 180 = -180 for the
            // first; the loop then adds 360 × 1 for the second, placing it at 180.
            if (itemCount % 2 == 1)
            {
                pl.x = -_preItemLayoutDis * (itemCount / 2);
            }
            else
            {
                pl.x = -_preItemLayoutDis * (itemCount / 2) + _preItemLayoutDis * 0.5f;
            }
            for (int i = 0; i < itemCount; i++)
            {
                var item = _preitems[i];
                item.gameObject.SetActive(true);
                // Sprites are indexed by item number (1 to 3), not by slot.
                item.sprite = _preItemSprs[pickedItems[i]];
                item.SetNativeSize();
                pl.x += _preItemLayoutDis * i;
                item.transform.localPosition = pl;
            }
        };
        // The first gift clears rwIsFirstGift, plays "TC2" and shows the items after a fixed 0.382
        // seconds. Later gifts play "TC" and show the items when that animation ends.
        if (M_GameData.rwIsFirstGift)
        {
            M_GameData.rwIsFirstGift = false;
            _aniGift.state.SetAnimation(2, "TC2", false);
			Common_Expand.delayCall(this, endFunc, 0.382f);
        }
        else
        {
            _aniGift.state.SetAnimation(2, "TC", false).End += (a, i) => { endFunc(); };
        }
    }
    void exitGift()
    {
        if (_coGiftColor != null)
        {
            return;
        }

        StartCoroutine(_coGiftColor = coGiftColor());
    }
    IEnumerator coGiftColor()
    {
		MeshRenderer giftRender = _aniGift.GetComponent<MeshRenderer>();
        // If the popup root has no CanvasGroup there is nothing to follow, so the fade ends at
        // once.
        CanvasGroup m_canvasGroup = transform.FindChild("Scaler").GetComponent<CanvasGroup>();
        if(m_canvasGroup==null)
        {
            yield break;
        }
        Color color = Color.white;
        // Each frame, copies the popup's CanvasGroup alpha into all four channels of the gift
        // material's "_cColor". The mesh-rendered gift then darkens and fades along with the UI as
        // the popup moves out. The loop only ends when the coroutine's object is stopped or
        // destroyed.
        while (true)
        {
            float val = m_canvasGroup.alpha;
            color.r = val;
            color.g = val;
            color.b = val;
            color.a = val;
			giftRender.material.SetColor("_cColor", color);
            yield return null;
        }
    }
    public void ui_btnGift()
    {
        if (isEnd)
        {
            return;
        }
        if(!_isGiftReady)
        {
            return;
        }
        // Returns early while Common_Expand.isTimeLock reports the "ads" lock, given a value of 1,
        // as active.
        if (Common_Expand.isTimeLock("ads", 1))
        {
            return;
        }

        Glb<Aux_UnityAndroid>.Inst.umengEvent_Count(M_Functions.Event_Count_ClickLevelPack);
        // In the Windows editor the gift opens directly with no ad. Elsewhere it opens 0.382
        // seconds after the interstitial ad's callback runs.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            openGift();
            return;
        }
        Action f = () =>
        {
			Common_Expand.delayCall(this, openGift, 0.382f);
        };
        Glb<Aux_UnityAndroid>.Inst.showAdInter(Aux_UnityAndroid.PAGE_MAIN, f);
    }
    #endregion
}
