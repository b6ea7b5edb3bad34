/*
 * Runs the level-failed popup. On Start it records the failure, finds and wires the close and
 * try-again buttons by child path, slides the popup in and plays the fail sounds. Close blocks
 * further clicks and spawns a loading canvas that holds a reference back to this popup. Try again
 * reopens the start popup when at least one heart remains, or spawns the get-moves popup
 * otherwise. Destroying the popup advances a shared play counter that can trigger an interstitial
 * ad.
 */
using System.Collections;
using DG.Tweening;
using MNImagePlayer;
using UnityEngine;
using UnityEngine.UI;
using CommonCode;

public class PopupManager_Fail : MonoBehaviour
{
    [SerializeField]
    private GameObject Go_Heart;

    [SerializeField]
    private GameObject Go_Text;

    [SerializeField]
    private GameObject Go_Free;

    public GameObject m_GetMovesPopup;

    private GameObject Button_Close;

    private GameObject Button_TryAgain;

    private Transform Part_Level;

    private Transform m_transform;

    private Text Text_Level;

    private int m_level;

    private AsyncOperation async;

    private bool isEnd;

    private void Start()
    {
        // m_level must be read before initCanvas, which uses it for the level label and the star
        // reset.
        m_level = M_GameData.getMapLevel();
        M_GameData.SetWinLevel(0);
        Glb<Aux_UnityAndroid>.Inst.umengLevel("level_" + m_level, Aux_UnityAndroid.eUmengLevelState.Fail);
        initCanvas();
        UIMovement.GetInstance().UI_MoveIn_Popup(base.transform.FindChild("Scaler").gameObject);
        LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.LevelFail);
        LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Voice_Lose);
        string text = "mission failed";
        if (M_GameData.isChallengeMod)
        {
            text = "score is not enough";
        }
        M_GameData.UpdateHeart();
        // With unlimited lives or more than 4 hearts, the free badge replaces the text and the
        // heart icon is centred at x = 0.
        if (M_GameData.IsLifeUnlimited() || M_GameData.getHeart() > 4)
        {
            Go_Free.SetActive(true);
            Go_Text.SetActive(false);
            var pos = Go_Heart.transform.localPosition;
            pos.x = 0.0f;
            Go_Heart.transform.localPosition = pos;
        }
    }

    private void initCanvas()
    {
        // Every later lookup depends on the nested Scaler/Scaler path existing.
        m_transform = base.transform.FindChild("Scaler").FindChild("Scaler");
        Button_Close = m_transform.FindChild("Button_Close").gameObject;
        Part_Level = m_transform.FindChild("Background_Level");
        Button_TryAgain = Part_Level.FindChild("TryAgain").gameObject;
        addListener(Button_Close);
        addListener(Button_TryAgain);
        Text_Level = Part_Level.FindChild("LevelInfo").FindChild("Text_Level").GetComponent<Text>();
        InitLevelInfo();
        // The star count is reset to 0 only when the failed level is the last level reached.
        if (m_level == M_GameData.getLastLevel())
        {
            M_GameData.setLevelStar(m_level, 0);
        }
    }

    private void InitLevelInfo()
    {
        Text_Level.text = "Level " + m_level;
    }

    private void addListener(GameObject m_obj)
    {
        // Both buttons share one handler, which tells them apart by object reference.
        EventTriggerListener.Get(m_obj).onClick = OnButtonClick;
    }

    private void OnButtonClick(GameObject go)
    {
        // isEnd blocks repeat clicks once a closing action starts. It stays false when no heart is
        // left, so try again can be pressed again after the get-moves popup.
        if (isEnd)
            return;

        LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.UI_PushButton);
        if (go == Button_Close)
        {
            isEnd = true;
            loadLevel(false);
        }
        else if (go == Button_TryAgain)
        {
            // Hearts are refreshed first so that regenerated lives count in the check.
            M_GameData.UpdateHeart();
            if (M_GameData.getHeart() > 0)
            {
                isEnd = true;
                M_GamePlay.Instance.OpenPopupStart();
                UIMovement.GetInstance().UI_MoveOut_Popup(base.transform.FindChild("Scaler").gameObject);
            }
            else
            {
                Instantiate(m_GetMovesPopup, Vector2.zero, Quaternion.identity);
            }
        }
    }
    private void loadLevel(bool isReplay)
    {
        GameObject t_LoadingCanvas = (GameObject)Instantiate(M_GamePlay.Instance.LoadingCanvas, Vector2.zero, Quaternion.identity);
        t_LoadingCanvas.GetComponent<LoadingManager>().startLoading(M_LoadingSence.LoadingFromFail, isReplay, M_Functions.RandomLoading);
        t_LoadingCanvas.GetComponent<LoadingManager>().m_popupManager_Fail = this;
    }

    public void LoadLevelSence(bool isReplay)
    {
        StartCoroutine(loadSence(isReplay));
    }

    private IEnumerator loadSence(bool isReplay)
    {
        // isReplay false loads "MapSence" and true loads "LevelSence". The close button passes
        // false.
        string Name = "MapSence";
        if (isReplay)
        {
            Name = "LevelSence";
        }
        async = Application.LoadLevelAsync(Name);

        yield return async;
    }

    private void OnDestroy()
    {
        Vals._playTimes++;
        // Every third destroy resets the counter to 0, and the ad shows only if ads are enabled.
        if (Vals._playTimes == 3)
        {
            if (M_GameData.GetIsPlayAds())
            {
                Glb<Aux_UnityAndroid>.Inst.showAdInter("main");
            }
            Vals._playTimes = 0;
        }
    }
}
