/*
 * Shows a gold pack on the map as a Spine figure with a MM:SS countdown. Each frame, Update tints
 * it from the last cloud it stood on and reads the remaining seconds from M_GameData. At zero it
 * plays "TC2", reports GoldPackOut(true), fades the label and deactivates itself. GoldPackGet
 * instead plays "TC" and reports GoldPackOut(false), and rState_End hides the pack when "TC" ends.
 * isTimeOut stops Update's countdown after either outcome, and the TimeLeft setter clears it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class GoldPack : MonoBehaviour {
    [SerializeField]
    private SkeletonAnimation _ani;
    [SerializeField]
    private TextMesh            m_Timer;
    private Transform           _trans;
    private MeshRenderer        _render;

    /// <summary>
    /// Shared by all instances: it stays negative until the first Awake sets it to the reciprocal
    /// of Vals.Inst._mapImgScaleRange.Dis.
    /// </summary>
    private static double       _calFactor = -1f;

    private Map_BgCloud         _lastStand;

    private int                 Minutes;
    private int                 Seconds;
    
    private int                 timeLeft = 3599;
    private string              timerStr = string.Empty;
    [HideInInspector]
    public bool                isTimeOut;

    #region 获取组件

    void Awake()
    {
        if (_ani == null)
            _ani = GetComponent<SkeletonAnimation>();
        _trans = transform;
        _render = GetComponent<MeshRenderer>();
        if (_calFactor < 0)
            _calFactor = 1F / Vals.Inst._mapImgScaleRange.Dis;
    }

    public Transform rTrans
    {
        get
        {
            return _trans;
        }
    }

    public Spine.AnimationState rState
    {
        get
        {
            return _ani.state;
        }
    }
    #endregion

    #region 设置属性

    public Map_BgCloud wLastStand
    {
        set
        {
            _lastStand = value;
        }
    }

    public int TimeLeft
    {
        set
        {
            // Re-arms the countdown. It also puts the label at the pack's sort order and shifts it
            // another 0.5 along -Z on every set, so repeated sets add up.
            isTimeOut = false;
            timeLeft = value;
            m_Timer.GetComponent<MeshRenderer>().sortingOrder = _render.sortingOrder;
            m_Timer.transform.localPosition += new Vector3(0, 0, -0.5f);
        }
    }
    #endregion
    
    /// <summary>
    /// Counts timeLeft down once per second, showing each value before decrementing. At zero it
    /// runs the expiry steps: 00:00, TC2, GoldPackOut(true), fade and deactivate.
    /// </summary>
    IEnumerator TimerStart()
    {
        while (timeLeft > 0)
        {
            timerStr = string.Empty;
            Minutes = timeLeft / 60;
            Seconds = timeLeft % 60;
            if (Minutes < 10)
            {
                timerStr = "0";
            }
            // Zero-pads both parts: 3599 gives 59 and 59, so "59:59"; 65 gives 1 and 5, so
            // "01:05".
            timerStr = (Minutes < 10 ? "0" : string.Empty) + Minutes.ToString() + ":" + (Seconds < 10 ? "0" : string.Empty) + Seconds.ToString();
            m_Timer.text = timerStr;
            yield return new WaitForSeconds(1);
            timeLeft--;
        }
        m_Timer.text = "00:00";
        rState.SetAnimation(0, "TC2", false);
        M_GameData.GoldPackOut(true);
        DOTween.To(() => m_Timer.color
            , x => m_Timer.color = x, new Color(0.99215686F, 0.5137255F, 0.2784314F, 0), 0.34F).OnComplete(delegate {
                this.gameObject.SetActive(false);
            });
    }

    void Update()
    {
        if (MapsManager._inst == null)
            return;
        if (_lastStand != null)
        {
            _render.material.SetColor("_cColor", _lastStand.rCurColor);
        }
        if (!isTimeOut)
        {
            if (m_Timer.color.a == 0)
                DOTween.To(() => m_Timer.color
                   , x => m_Timer.color = x, new Color(0.99215686F, 0.5137255F, 0.2784314F, 1), 0.5F);

            // M_GameData is the source here, so any local countdown value is overwritten every
            // frame.
            timeLeft = M_GameData.GetGoldPackLeftTime();
            timerStr = string.Empty;
            Minutes = timeLeft / 60;
            Seconds = timeLeft % 60;
            if (Minutes < 10)
            {
                timerStr = "0";
            }
            timerStr = (Minutes < 10 ? "0" : string.Empty) + Minutes.ToString() + ":" + (Seconds < 10 ? "0" : string.Empty) + Seconds.ToString();
            m_Timer.text = timerStr;
            if (timeLeft == 0)
            {
                isTimeOut = true;
                m_Timer.text = "00:00";
                rState.SetAnimation(0, "TC2", false);
                M_GameData.GoldPackOut(true);
                DOTween.To(() => m_Timer.color
                    , x => m_Timer.color = x, new Color(0.99215686F, 0.5137255F, 0.2784314F, 0), 0.34F).OnComplete(delegate
                    {
                        this.gameObject.SetActive(false);
                    });
            }
        }
    }

    public void GoldPackGet()
    {
        isTimeOut = true;
        rState.SetAnimation(0, "TC", false);
        // Each call adds another End subscription; rState_End filters by animation name.
        rState.End += rState_End;
        M_GameData.GoldPackOut(false);
        DOTween.To(() => m_Timer.color
           , x => m_Timer.color = x, new Color(0.99215686F, 0.5137255F, 0.2784314F, 0), 0.34F);
    }

    void rState_End(Spine.AnimationState state, int trackIndex)
    {
        // Only the end of "TC" hides the pack, so other animations ending leave it active.
        if (state.GetCurrent(trackIndex).ToString() == "TC")
            this.gameObject.SetActive(false);
    }

    public void ShowGoldPackAgain()
    {
        // Queues "RC" on track 0 to start right after whatever is playing, with no extra delay.
        rState.AddAnimation(0, "RC", false, 0);
    }
}
