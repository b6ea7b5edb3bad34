/*
 * Runs one tutorial step on a canvas. Four dark panels surround a clear rectangle over the board
 * cells to highlight, and a clickable area sits over the gap. A hero figure shows the guide text,
 * and an optional Spine finger animation demonstrates a tap or a slide. InitGuideCanvas turns the
 * M_GuideInfo cell coordinates into canvas units through UnitScale and chooses how the step ends
 * from EndMod. The step can end by a tap on the dark area, a tap on the highlight, a press and
 * release on the board checked in Update, or a swap that LevelManager watches for. The click and
 * touch routes in this class call LevelManager.GuideOver at most once, guarded by isThisGuideOver.
 * EndGuide records that the guide is finished, then fades out and destroys the canvas.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class GuideCanvasManager : MonoBehaviour {

    private Transform m_transform;

    private Transform m_activePart;
    private Transform m_negertivePart;
    private Transform m_guideText;
    private Transform m_Hero;
    /// <summary>
    /// The finger root. It is hidden when FingerMod is 0; otherwise its "Finger" child plays the
    /// hand animations.
    /// </summary>
    public GameObject m_Finger;

    [SerializeField]
    private MeshRenderer _heroRender;

    private SkeletonAnimation m_fingerAnimation;

    private M_GamePlay m_gamePlay;
    private LevelManager m_levelManager;

    /// <summary>
    /// Size of one board cell in canvas units, copied from M_GamePlay. Every cell-based position
    /// and size is multiplied by it.
    /// </summary>
    private float UnitScale;

    private Text m_TextGuide;

    /// <summary>
    /// True only when EndMod 1 meets one of the listed levels. In that case the highlight button is
    /// disabled, and Update checks touches against the board instead.
    /// </summary>
    private bool isUIEndMod = false;
    private bool isMoveOut = false;
    private bool isMoveIn = false;

    RectTransform RT_Right;
    RectTransform RT_Left;
    RectTransform RT_Up;
    RectTransform RT_Down;
    RectTransform RT_Active;
    RectTransform RT_Button;

    Color RT_Right_C;
    Color RT_Left_C;
    Color RT_Up_C;
    Color RT_Down_C;
    Color RT_Active_C;

    M_GuideInfo m_guideInfo;

    /// <summary>
    /// Set by whichever end route fires first, so LevelManager.GuideOver is not called a second
    /// time.
    /// </summary>
    bool isThisGuideOver=false;

    M_CollegeSkillIndex index;

    [SerializeField]
    private SkeletonAnimation _HeroAnim;

    /// <summary>
    /// Hero placements selected by M_GuideInfo.HeroPos. Indexes past the end are clamped to the
    /// last entry.
    /// </summary>
    [SerializeField]
    private Vector2[] HeroPoses=new Vector2[]{
        new Vector2(-540,-800),
        new Vector2(600,-600),
        new Vector2(-500,600),
        new Vector2(550,650)
    };

    /// <summary>
    /// Goes up with each SetAnimation call, so each finger animation starts on a new track index
    /// instead of replacing the previous one.
    /// </summary>
    private int animIndex = 1;

    void Awake()
    {
        // The hero stays hidden until coHeroColor has set its tint to clear, so it cannot flash at
        // full colour first.
        _heroRender.gameObject.SetActive(false);

        // The screen aspect ratio (width over height), capped at 0.62. For example, 1080x1920
        // gives 0.5625, and 1536x2048 gives 0.75, which is capped to 0.62.
        HeightRate=1f*Screen.width/Screen.height;

        if(HeightRate>0.62f)
        {
            HeightRate=0.62f;
        }
    }



	// Use this for initialization
    public void InitGuideCanvas(M_GuideInfo m_guideInfo,M_CollegeSkillIndex index)
    {
        this.index = index;
        this.m_guideInfo = m_guideInfo;

        int m_HeroPos = m_guideInfo.HeroPos;
        Vector2 m_GuidePos = m_guideInfo.WindowPos;
        Vector2 m_GuideScale = m_guideInfo.WindowScale;
        string m_Text = m_guideInfo.GuideText;

        m_transform = transform;
        m_gamePlay = M_GamePlay.Instance;

        UnitScale = m_gamePlay.UnitScale;
        m_levelManager = LevelManager.Instance;

        m_activePart = m_transform.FindChild("Canvas_Active").FindChild("Scaler_NO");
        m_negertivePart = m_activePart.FindChild("Image_Active");


        RT_Active = m_negertivePart.GetComponent<RectTransform>();
        RT_Button = m_activePart.FindChild("Image_Button").GetComponent<RectTransform>();
        RT_Right = m_negertivePart.FindChild("Image_Right").GetComponent<RectTransform>();
        RT_Left = m_negertivePart.FindChild("Image_Left").GetComponent<RectTransform>();
        RT_Up = m_negertivePart.FindChild("Image_Up").GetComponent<RectTransform>();
        RT_Down = m_negertivePart.FindChild("Image_Down").GetComponent<RectTransform>();


        RT_Active_C = RT_Active.GetComponent<Image>().color;
        RT_Down_C = RT_Down.GetComponent<Image>().color;
        RT_Left_C = RT_Left.GetComponent<Image>().color;
        RT_Right_C = RT_Right.GetComponent<Image>().color;
        RT_Up_C = RT_Up.GetComponent<Image>().color;


		// Guide coordinates are board cells, shifted so that cell 4 sits at the canvas origin. For
		// example, cell (6,2) with UnitScale 100 becomes (200,-200).
		Vector2 positionActive = (m_GuidePos - Vector2.one * 4) * UnitScale;

        // A position with y below -1 and x above 7 points at the tool bar, so the stored
        // tool-button position from LevelManager is used instead.
        if (m_GuidePos.y < -1 && m_GuidePos.x>7)
        {
            positionActive = LevelManager.Instance.m_toolGuidePos;
        }

        RT_Active.localPosition = positionActive;

		Vector2 scaleActive = m_GuideScale * UnitScale;
		RT_Active.sizeDelta = scaleActive;

        // Half-extents of the area the dark panels must cover around the hole.
        float MaxHeight = 1500f;
        float MaxWidth = 1200f;

        // The side panels run from the hole's edge out to ±1200. With the hole at x 200 and width
        // 100, the right panel is 950 wide and the left panel is 1350.
        RT_Right.sizeDelta = new Vector2(MaxWidth - positionActive.x-scaleActive.x/2, scaleActive.y);
        RT_Left.sizeDelta = new Vector2(MaxWidth + positionActive.x-scaleActive.x/2, scaleActive.y);
        RT_Up.sizeDelta = new Vector2(MaxWidth * 2f, MaxHeight - positionActive.y-scaleActive.y/2);
        // The Up and Down panels are children of the moved hole, so the x offset of
        // -positionActive.x re-centres their 2400-wide strips on the canvas.
        RT_Up.localPosition = new Vector2(-positionActive.x, scaleActive.y / 2f);

        RT_Down.sizeDelta = new Vector2(MaxWidth * 2f, MaxHeight + positionActive.y-scaleActive.y/2);
        RT_Down.localPosition = new Vector2(-positionActive.x, -scaleActive.y / 2f);


        RT_Button.localPosition = positionActive;
        // The clickable area is half a cell smaller than the hole on each axis.
        RT_Button.sizeDelta = scaleActive - Vector2.one * UnitScale / 2;


        if (m_HeroPos >= HeroPoses.Length)
        {
            m_HeroPos = HeroPoses.Length - 1;
        }

        m_Hero = m_activePart.FindChild("HeroUI");
        m_Hero.localPosition = HeroPoses[m_HeroPos];

        m_guideText = m_Hero.FindChild("GuideText");
        m_TextGuide = m_guideText.FindChild("Text").GetComponent<Text>();

        m_TextGuide.text = m_Text;


        StartCoroutine(coHeroColor());


        if (m_guideInfo.FingerMod == 0)
        {
            m_Finger.SetActive(false);
        }
        else
        {
            // The finger animations run in a loop driven by state_End, so the End handler must be
            // subscribed before the first animation finishes.
            m_fingerAnimation = m_Finger.transform.FindChild("Finger").GetComponent<SkeletonAnimation>();
            m_fingerAnimation.state.End += state_End;

			Vector2 m_fingerPos = (m_guideInfo.FingerStartPos-Vector2.one*4)*UnitScale;
            // Positions below the board lie in the menu canvas: x is scaled by the MeunCanvas
            // scale, and y is divided by HeightRate and multiplied by 1536/2800.
            if (m_guideInfo.FingerStartPos.y < -1)
            {
                m_fingerPos=new Vector2(m_fingerPos.x*GameObject.Find("MeunCanvas").transform.localScale.x, m_fingerPos.y/HeightRate*1536f/2800f);
            }

            m_Finger.transform.localPosition = m_fingerPos;
        }



        MyDotweenAdd.FadeFrom(this.gameObject,0,0.5f,Ease.Linear);

        // Starts non-clickable; only the EndMod branches that end on an overlay tap turn it on.
        m_negertivePart.GetComponent<Image>().raycastTarget = false;

        // EndMod 0 and unknown values end the step on a tap on the dark overlay. EndMod 1 ends it
        // on a tap on the highlight. EndMod 2 leaves the ending to LevelManager after a swap.
        switch(m_guideInfo.EndMod)
        {
            case 0:
                addListener(m_negertivePart.gameObject);
                m_negertivePart.GetComponent<Image>().raycastTarget=true;

                RT_Button.GetComponent<Image>().raycastTarget = false;
                break;
            case 1:
                RT_Button.GetComponent<Image>().raycastTarget = true;

                addListener(RT_Button.gameObject);

                int level = M_GameData.getMapLevel();
                // On these map levels the button is made unclickable again, and the
                // press-and-release check in Update ends the step instead.
                if(level == 8 || level == 14 || level == 20 || level == 27 || level == 29)
                {
                    RT_Button.GetComponent<Image>().raycastTarget = false;
                    isUIEndMod = true;
                }
                break;
            case 2:
                m_levelManager.isSwapToStopGuide = true;

                break;
            default:
                addListener(m_negertivePart.gameObject);
                m_negertivePart.GetComponent<Image>().raycastTarget=true;

                RT_Button.GetComponent<Image>().raycastTarget = false;
                break;
        }
    }



    /// <summary>
    /// Waits one frame, sets the hero tint to clear, waits another frame, then shows the hero with
    /// a skin chosen by the college skill. After that, every frame it copies the CanvasGroup alpha
    /// into all four channels of _cColor, so the hero fades with the canvas. The loop only stops
    /// when the object is destroyed.
    /// </summary>
    private IEnumerator coHeroColor()
    {
        yield return null;
        CanvasGroup canvasGrp = GetComponent<CanvasGroup>();
        _heroRender.material.SetColor("_cColor", Color.clear);
        yield return null;
        _heroRender.gameObject.SetActive(true);

        string skinName="hong";

        switch(index)
        {
            case M_CollegeSkillIndex.Skill_0_BlessItem:
                skinName="lv";
                break;
            case M_CollegeSkillIndex.Skill_3_CreateFourMarch_C:
                skinName="huang";
                break;
            case M_CollegeSkillIndex.Skill_12_CreateCrossMarch:
                skinName="hong";
                break;
            default:
            break;
        }

        _HeroAnim.skeleton.SetSkin(skinName);
        _HeroAnim.skeleton.SetSlotsToSetupPose();


        Color color=Color.white;
        while (true)
        {
            float val = canvasGrp.alpha;
            color.r = val;
            color.g = val;
            color.b = val;
            color.a = val;
            _heroRender.material.SetColor("_cColor", color);
            yield return null;
        }
    }


    /// <summary>
    /// Drives the finger loop from Spine End events. When "SZ_HD_RC" ends, FingerMod 2 starts the
    /// slide and any other mode plays "SZ_HD_TC". When "SZ_HD_TC" ends, the finger returns to its
    /// start position and "SZ_HD_RC" plays again.
    /// </summary>
    void state_End(Spine.AnimationState state, int trackIndex)
    {
        string str = state.GetCurrent(trackIndex).ToString();

        if (str == "SZ_HD_RC")
        {

            if (m_guideInfo.FingerMod == 2)
            {
                StartCoroutine(FingerMove());
            }
            else
            {
                m_fingerAnimation.state.SetAnimation(animIndex++, "SZ_HD_TC", false);
            }
            
        }
        else if (str == "SZ_HD_TC")
        {
			Vector2 m_fingerPos = (m_guideInfo.FingerStartPos-Vector2.one*4)*UnitScale;

             if (m_guideInfo.FingerStartPos.y < -1)
            {
                m_fingerPos=new Vector2(m_fingerPos.x*GameObject.Find("MeunCanvas").transform.localScale.x, m_fingerPos.y/HeightRate*1536f/2800f);
            }

            m_Finger.transform.localPosition = m_fingerPos;

            m_fingerAnimation.state.SetAnimation(animIndex++, "SZ_HD_RC", false);
        }
    }

    private IEnumerator FingerMove()
    {
		// Takes 0.4 seconds per cell of distance. For example, going from (2,3) to (5,7) is 5
		// cells, so the slide lasts 2 seconds.
		float time = (m_guideInfo.FingerStopPos - m_guideInfo.FingerStartPos).magnitude*0.4f;

        m_fingerAnimation.state.SetAnimation(animIndex++, "SZ_HD_XH", true);


		Vector2 m_fingerPos = (m_guideInfo.FingerStopPos-Vector2.one*4)*UnitScale;

         if (m_guideInfo.FingerStopPos.y < -1)
        {
            m_fingerPos=new Vector2(m_fingerPos.x*GameObject.Find("MeunCanvas").transform.localScale.x, m_fingerPos.y/HeightRate*1536f/2800f);
        }

        m_Finger.transform.DOLocalMove(m_fingerPos, time);

        // Waits for the tween to finish. The "SZ_HD_TC" that follows then triggers the reset to
        // the start position in state_End.
        yield return new WaitForSeconds(time);

        m_fingerAnimation.state.SetAnimation(animIndex++, "SZ_HD_TC", false);
    }












    /// <summary>
    /// Marks the guide as done for the current map level. The wait in waitToDestroy matches the
    /// 0.8-second fade, so the object is removed once it is invisible.
    /// </summary>
    public void EndGuide()
    {
        int m_level = M_GameData.getMapLevel();

        M_GameData.guideEnd(m_level);

        MyDotweenAdd.FadeTo(gameObject, 0, 0.8f, Ease.Linear);
        StartCoroutine(waitToDestroy());
    }

    IEnumerator waitToDestroy()
    {
        yield return new WaitForSeconds(0.8f);

        Destroy(this.gameObject);
    }





    void addListener(GameObject m_obj)
    {
        EventTriggerListener.Get(m_obj).onClick = OnButtonClick;
    }

    /// <summary>
    /// In EndMod 0 any registered object ends the step. In EndMod 1 only the highlight button does.
    /// Other modes ignore clicks.
    /// </summary>
    void OnButtonClick(GameObject go)
    {
        if(isThisGuideOver)
        {
            return;
        }

        if (m_guideInfo.EndMod == 0)
        {
            isThisGuideOver = true;
            m_levelManager.GuideOver();
        }
        else if (m_guideInfo.EndMod == 1)
        {
            if (go == RT_Button.gameObject)
            {
                isThisGuideOver = true;
                m_levelManager.GuideOver();
            }
        }
    }



    private Vector2 m_PosStart;
    private Vector2 m_PosEnd;

    private bool isClickReady;
    private float HeightRate=1f;
    /// <summary>
    /// Polls input only while the board-touch ending is active and the step has not yet ended.
    /// </summary>
    void Update()
    {
        if (isUIEndMod && !isThisGuideOver)
        {
            MobileInput();
        }
    }

    /// <summary>
    /// Both the press and the release must land on the guided spot according to
    /// LevelManager.CheckGuidePos. Pressing inside and releasing outside does not end the step.
    /// </summary>
    private void MobileInput()
    {
        if (Input.GetMouseButtonDown(0))
        {
            m_PosStart = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            isClickReady = m_levelManager.CheckGuidePos(m_PosStart);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            m_PosEnd = Camera.main.ScreenToWorldPoint(Input.mousePosition);


            if (isClickReady && m_levelManager.CheckGuidePos(m_PosEnd))
            {
                isThisGuideOver = true;
                m_levelManager.GuideOver();
            }
        }
    }
}
