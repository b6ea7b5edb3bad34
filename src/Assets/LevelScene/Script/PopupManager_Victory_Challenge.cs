/*
 * Shows the victory popup for a challenge level: Start reads the level, fills the texts, sets up
 * the Level_ChallengeManager and slides the popup in. Two Spine animations start paused; the star
 * coroutine unpauses the main one, lights one star per second with a sound, then unpauses the exit
 * animation, whose events drive the winner's dance and change. The OK button, guarded by isEnd,
 * loads the map through a LoadingManager that is handed this popup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using MNImagePlayer;

public class PopupManager_Victory_Challenge : MonoBehaviour
{

    private GameObject Star1;

    private GameObject Star2;

    private GameObject Star3;

    private GameObject Button_OK;

    private Transform Part_Level;

    private Transform m_transform;

    private Text Text_Level;

    private Text Text_ScoreCount;

    private int m_level;

    private AsyncOperation async;

    private SkeletonAnimation m_animation_Out;

    private SkeletonAnimation m_animation;

    /// <summary>
    /// Set on the first OK click and never cleared, so later clicks are ignored.
    /// </summary>
    private bool isEnd = false;

    void Start()
    {
        m_level = M_GameData.getMapLevel();
        initCanvas();

        GetComponent<Level_ChallengeManager>().initLevel(m_level);

        UIMovement.GetInstance().UI_MoveIn_Popup(transform.FindChild("Scaler").gameObject);
    }

    private void initCanvas()
    {
        m_transform = transform.FindChild("Scaler").FindChild("Scaler");
        Part_Level = m_transform.FindChild("Background_Level");
        Button_OK = Part_Level.FindChild("OK").gameObject;
        Star1 = Part_Level.FindChild("Stars_lighting").FindChild("Star1").gameObject;
        Star2 = Part_Level.FindChild("Stars_lighting").FindChild("Star2").gameObject;
        Star3 = Part_Level.FindChild("Stars_lighting").FindChild("Star3").gameObject;


        addListener(Button_OK);
        Text_Level = Part_Level.FindChild("Score").FindChild("Text_Level").GetComponent<Text>();
        Text_ScoreCount = Part_Level.FindChild("Score").FindChild("Text_ScoreCount").GetComponent<Text>();
        InitLevelInfo();


        //获胜的星级
        int m_starCount = LevelManager.Instance.m_UIHeadManager.lightStar;
        // Starting this before m_animation is assigned below works because the coroutine waits 0.4
        // s before touching it.
        lightingStar(m_starCount);

        m_animation = Part_Level.FindChild("Victory_Anim").GetComponent<SkeletonAnimation>();
        m_animation.state.End += state_End;
        m_animation.state.TimeScale = 0;//让动画暂停 等动画播放完

        m_animation_Out = Part_Level.FindChild("Victory_Anim_Out").GetComponent<SkeletonAnimation>();
        m_animation_Out.state.TimeScale = 0;//让动画暂停 等动画播放完
        m_animation_Out.state.End += state_End;

        // Only the exit animation's events are handled.
        m_animation_Out.state.Event += state_Event;
    }

    private void state_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        switch (e.ToString())
        {
            case "dou":
                GetComponent<Level_ChallengeManager>().WinnerDance();
                break;
            case "tiao":
                GetComponent<Level_ChallengeManager>().WinnerChange();
                break;
        }
    }

    private void state_End(Spine.AnimationState state, int trackIndex)
    {
        // Branches on the name of the animation that just ended on that track.
        string t_state = state.GetCurrent(trackIndex).ToString();
        switch (t_state)
        {
            case "SL_RC":
                // Once the entry animation ends, SL_XH loops on track 1.
                m_animation.state.SetAnimation(1, "SL_XH", true);
                break;
            case "SL_TZ":
                // The exit animation's object is destroyed when SL_TZ ends.
                Destroy(m_animation_Out.gameObject);
                break;
            default:
                break;
        }
    }

    private void lightingStar(int n)
    {
        StartCoroutine(lightingAStar(n));
    }

    private System.Collections.IEnumerator lightingAStar(int n)
    {
        yield return new WaitForSeconds(0.4f);
        m_animation.state.TimeScale = 1;//播放这个动画
        GameObject target = Star1;
        // Stars go to Star1, Star2 and Star3; counts above 3 keep using Star3.
        for (int i = 0; i < n; i++)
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

            m_star.transform.parent = target.transform;
            m_star.transform.localPosition = new Vector2(-18, 220);
            m_star.transform.localScale = Vector2.one * 1.5f;

            yield return new WaitForSeconds(0.4f);
            // Offsets LightStar by 1, 2 or 3 for the first, second or third star, played 0.4 s
            // after the star appears; each star takes 1 s in all.
            LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.LightStar + (i + 1));
            yield return new WaitForSeconds(0.6f);
        }

        // The exit animation starts only after every star is lit.
        m_animation_Out.state.TimeScale = 1;
    }

    private void InitLevelInfo()
    {
        Text_Level.text = "Level " + m_level;
        int score = LevelManager.Instance.m_scoreInLevel;
        string text_score = M_Functions.commafy(score);

        Text_ScoreCount.text = text_score;
    }

    private void addListener(GameObject m_obj)
    {
        // Assigns rather than adds, replacing any earlier onClick on the OK object.
        EventTriggerListener.Get(m_obj).onClick = OnButtonClick;
    }

    private void OnButtonClick(GameObject go)
    {
        if (isEnd)
            return;

        LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.UI_PushButton);
        // Only OK acts; other objects just play the click sound.
        if (go == Button_OK)
        {
            isEnd = true;
            loadLevel();
        }
    }

    private void loadLevel()
    {
        GameObject m_LoadingCanvas = (GameObject)Instantiate(M_GamePlay.Instance.LoadingCanvas, Vector2.zero, Quaternion.identity);
        m_LoadingCanvas.GetComponent<LoadingManager>().startLoading(M_LoadingSence.LoadingFromVictory_Challenge, M_Functions.RandomLoading);
        m_LoadingCanvas.GetComponent<LoadingManager>().m_popupManager_Victory_Challenge = this;
    }

    public void LoadLevelSence()
    {
        StartCoroutine(loadSence());
    }

    private IEnumerator loadSence()
    {
        async = Application.LoadLevelAsync("MapSence");

        yield return async;
    }
}
