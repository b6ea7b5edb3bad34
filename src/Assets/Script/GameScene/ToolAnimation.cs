using UnityEngine;
using System.Collections;
using Spine;
using DG.Tweening;

/// <summary>
/// Drives one Spine tool animation. It picks the launch clip for the tool type and fires the game
/// effect on Spine events. It chains clips when one ends. For the exchange hand, it carries an item
/// along a curved path to a target cell.
/// </summary>
public class ToolAnimation : MonoBehaviour
{
    private SkeletonAnimation m_animation;
    /// <summary>
    /// Set by InitToolAnimation or InitExhangeHand; when true, Start leaves the clip chosen by that
    /// caller instead of choosing one per tool type.
    /// </summary>
    private bool isInit = false;
    private Transform m_ItemBone;
    private Transform m_FollowItem;
    private M_GamePlay m_gamePlay;
    /// <summary>
    /// Becomes true when the Move_In clip ends. isAllowToExchange becomes true when StartExchange
    /// gives a target. The exchange coroutine is started by whichever of the two happens second.
    /// </summary>
    private bool isReadyToExchange = false;
    private bool isAllowToExchange = false;
    /// <summary>
    /// Once set, blocks further item pickups and makes later StopExchangeHand calls return at once.
    /// </summary>
    private bool isExchangeCancle = false;
    [HideInInspector]
    public Vector2 m_ExchangeOrigPos;
    [HideInInspector]
    public Vector2 m_ExchangeTargetPos;
    /// <summary>
    /// Delay handed to the exchange coroutine when the target arrives before the hand is ready;
    /// Update counts it down toward zero only while the hand is not ready.
    /// </summary>
    private float waitExchangeTime = 0;

    /// <summary>
    /// Track index for SetAnimation, incremented after each use so every new clip goes on a fresh
    /// track.
    /// </summary>
    private int index = 1;

    private void Awake()
    {
        // Kept at scale zero until delayShow restores it after the skipped frames.
        transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// With 1, the object becomes visible on the second Update call; the counter then drops to -1
    /// and delayShow does nothing more.
    /// </summary>
    private int _skipFrame = 1;


    void Start()
    {
        m_gamePlay = M_GamePlay.Instance;
        m_animation = GetComponent<SkeletonAnimation>();
        if (!isInit)
        {
            switch (m_gamePlay.m_tool_Type)
            {
                case M_Tool_Type.Hammer:
                    m_animation.AnimationName = M_Functions.Tool_Hammer_Launch;
                    break;
                case M_Tool_Type.FlyBroom:
                    m_animation.AnimationName = M_Functions.Tool_FlyBroom_Launch;
                    break;
                case M_Tool_Type.MagicCap:
                    // MagicCap and ResetAllItems set their clip through the state on a new track
                    // instead of AnimationName, and play their sound right away.
                    m_animation.state.SetAnimation(index++, M_Functions.Tool_MagicCap_Launch_In, false);
                   
                    Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._sndAlien.loaded);
                    break;
                case M_Tool_Type.ResetAllItems:
                    m_animation.state.SetAnimation(index++, M_Functions.Tool_Mirror_Launch_Top, false);
                   
                    Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._sndMagicRod.loaded);
                    break;
                case M_Tool_Type.ExchangeItems:
                    m_animation.AnimationName = M_Functions.Tool_Hand_Launch_In;
                    if (transform.position.x > 0)
                    {
                        transform.localRotation = Quaternion.Euler(0, 180, 0);
                    }
                    // Passes localPosition moved 50 units down as the world-space target of a
                    // half-second DOMove.
                    transform.DOMove(transform.localPosition + Vector3.down * 50, 0.5f);
                    break;
                default:
                    break;
            }
        }

        // Subscribed after the clip is chosen; state_End decides which clip plays next and when
        // the object is destroyed.
        m_animation.state.End += state_End;
        m_animation.state.Event += state_Event;
    }

    private void state_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // Event names come from the Spine data; names not matched here are ignored.
        switch (e.ToString())
        {
            case "yuanjian_baozha":
                // The tool's game effect fires at this event rather than when the clip ends.
                m_gamePlay.LaunchTool();
                Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._sndHammer.loaded);
                break;
            case "yuanjian_F":
                break;
            case "yuanjian_Z":
                // After a stop, StopExchangeHand has already attached the item to the bone, so
                // this step is skipped.
                if (isExchangeCancle)
                {
                    return;
                }
                // Parenting to the hand bone makes the item follow the animation; z -50 and layer
                // 101 draw it above board items on layer 100.
                m_FollowItem.parent = m_ItemBone;
                m_FollowItem.localPosition = new Vector3(0, 0, -50f);
                m_FollowItem.GetComponent<ItemManager>().SetItemLayer(101);
                m_FollowItem.transform.DOScale(1.3f, 0.2f);
                break;
            case "yuanjian_DL":
                m_FollowItem.parent = m_gamePlay.transform;
                // Divides the target by UnitScale, rounds, and offsets by 4 to get grid indices.
                // For example, with UnitScale 100, a target of (-400, 200) gives (-4, 2) + (4, 4)
                // = (0, 6), and the item is stored in ItemPool at that cell.
                Vector2 unitPos = new Vector2(Mathf.RoundToInt(m_ExchangeTargetPos.x * 1f / m_gamePlay.UnitScale), Mathf.RoundToInt(m_ExchangeTargetPos.y * 1f / m_gamePlay.UnitScale)) + Vector2.one * 4;
                m_gamePlay.ItemPool[(int)unitPos.x, (int)unitPos.y] = m_FollowItem.gameObject;
                m_FollowItem.localRotation = Quaternion.identity;
                m_FollowItem.localPosition = m_ExchangeTargetPos;
                m_FollowItem.GetComponent<ItemManager>().SetItemLayer(100);
                
                StartCoroutine(PunchItem());
                m_gamePlay.stopEchangeHand();
                break;
            case "yuanjian_R":
                m_FollowItem.transform.DOScale(1, 0.1f);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Waits 0.05 seconds, then calls Punch(0) on the carried item.
    /// </summary>
    private IEnumerator PunchItem()
    {
        yield return new WaitForSeconds(0.05f);
        m_FollowItem.GetComponent<ItemManager>().Punch(0);
    }

    public void InitToolAnimation(string m_AnimationName)
    {
        isInit = true;
        m_animation = GetComponent<SkeletonAnimation>();
        m_animation.AnimationName = m_AnimationName;
    }

    /// <summary>
    /// Origin and target both start at the item's world position, so the exchange coroutine sees
    /// zero distance and does nothing until StartExchange sets a target.
    /// </summary>
    public void InitExhangeHand(GameObject m_item)
    {
        isInit = true;
        m_ExchangeOrigPos = m_item.transform.position;
        m_ExchangeTargetPos = m_ExchangeOrigPos;
        m_ItemBone = transform.FindChild("ItemBone");
        m_FollowItem = m_item.transform;
        m_animation = GetComponent<SkeletonAnimation>();
        m_animation.AnimationName = M_Functions.Tool_Hand_Launch_In;
        if (transform.position.x > 0)//右边的手要左右反转
        {
            transform.localRotation = Quaternion.Euler(0, 180, 0);
        }
    }

    private void state_End(Spine.AnimationState state, int trackIndex)
    {
        // Checks the entry on the ending track. Finishing clips destroy the object, while
        // intermediate clips chain to the next stage.
        if (state.GetCurrent(trackIndex).ToString() == M_Functions.Tool_Hammer_Launch ||
        state.GetCurrent(trackIndex).ToString() == M_Functions.Tool_FlyBroom_Launch ||
        state.GetCurrent(trackIndex).ToString() == M_Functions.Tool_MagicCap_Launch_Out ||
        state.GetCurrent(trackIndex).ToString() == M_Functions.Tool_Mirror_Launch_Bottom ||
        state.GetCurrent(trackIndex).ToString() == M_Functions.Tool_Mirror_Launch_Middle ||
        state.GetCurrent(trackIndex).ToString() == M_Functions.Tool_Mirror_Launch_Top ||
        state.GetCurrent(trackIndex).ToString() == M_Functions.Tool_Hand_Move_Out)
        {
            Destroy(gameObject);
        }
        else if (state.GetCurrent(trackIndex).ToString() == M_Functions.Tool_MagicCap_Launch_In)
        {
            // The cap loops on a new track while the tool effect runs; StopMagicCap later plays
            // Launch_Out, whose end destroys the object.
            m_animation.state.SetAnimation(index++, M_Functions.Tool_MagicCap_Launch_Loop, true);
            m_gamePlay.LaunchTool();
        }
        else if (state.GetCurrent(trackIndex).ToString() == M_Functions.Tool_Hand_Launch_In)
        {
            // The hand runs Launch_In, Move_In, then Move_Loop until the exchange, and finally
            // Move_Out, whose end destroys it.
            m_animation.state.SetAnimation(index++, M_Functions.Tool_Hand_Move_In, false);
        }
        else if (state.GetCurrent(trackIndex).ToString() == M_Functions.Tool_Hand_Move_In)
        {
            if (isExchangeCancle)//如果有了停止信号，则返回
            {
                return;
            }
            isReadyToExchange = true;
            m_animation.state.SetAnimation(index++, M_Functions.Tool_Hand_Move_Loop, true);
            if (isAllowToExchange)
            {
                // Uses whatever is left of waitExchangeTime: up to 2 seconds for the first hand
                // minus the time already counted down, otherwise 0.
                StartCoroutine(_ExchangeItem(waitExchangeTime));
            }
        }
    }

    public void StopMagicCap()
    {
        m_animation.state.SetAnimation(index++, M_Functions.Tool_MagicCap_Launch_Out, false);
    }

    /// <summary>
    /// Plays Move_Out, keeps the item on the hand bone, and scales it to 1.4 over 0.7 seconds.
    /// </summary>
    public void StopExchangeHand()
    {
        if (isExchangeCancle)
        {
            return;
        }
        isExchangeCancle = true;
        m_animation.state.SetAnimation(index++, M_Functions.Tool_Hand_Move_Out, false);
        m_FollowItem.parent = m_ItemBone;
        m_FollowItem.localPosition = new Vector3(0, 0, -50f);
        m_FollowItem.GetComponent<ItemManager>().SetItemLayer(101);
        m_FollowItem.transform.DOScale(1.4f, 0.7f);


    }

    /// <summary>
    /// If the hand is already in place, the move starts after 2 seconds. Otherwise only the first
    /// hand gets a 2-second delay, which Update counts down until Move_In ends.
    /// </summary>
    public void StartExchange(Vector3 m_pos, bool isFirstHand)
    {
        m_ExchangeTargetPos = m_pos;
        isAllowToExchange = true;
        if (isReadyToExchange)
        {
            StartCoroutine(_ExchangeItem(2f));
        }
        else
        {
            if (isFirstHand)
            {
                waitExchangeTime = 2f;
            }
        }
    }

    IEnumerator _ExchangeItem(float waitTime)
    {

        float m_length = (m_ExchangeTargetPos - m_ExchangeOrigPos).magnitude;
        // The hand moves only when origin and target are more than 50 units apart; otherwise it
        // stays in its looping clip.
        if (m_length > 50)
        {
            yield return new WaitForSeconds(waitTime);
            Vector3[] m_MovePaths = new Vector3[3];
            m_MovePaths[0] = m_ExchangeOrigPos;
            m_MovePaths[2] = m_ExchangeTargetPos;
            // The middle point is a 70/30 blend of origin and target, plus 0.2 of their difference
            // turned 90 degrees, so the path bows sideways. For example, origin (0,0) and target
            // (1000,0) give (0,1000)*0.2 + (300,0) = (300,200).
            m_MovePaths[1] = new Vector2(m_ExchangeOrigPos.y - m_ExchangeTargetPos.y, m_ExchangeTargetPos.x - m_ExchangeOrigPos.x) * 0.2f + m_ExchangeOrigPos * 0.7f + m_ExchangeTargetPos * 0.3f;
            // Duration grows with distance: 1000 units take 1.5 * 1000 / 2000 = 0.75 seconds.
            float moveTime = 1.5f * m_length / 2000f;
            transform.DOPath(m_MovePaths, moveTime, PathType.CatmullRom).SetEase(Ease.OutSine);
            // Stops at 80% of the move time, so Move_Out starts while the hand is still
            // travelling.
            yield return new WaitForSeconds(moveTime * 0.8f);
            StopExchangeHand();
        }
    }

    private void Update()
    {
        delayShow();

        if (waitExchangeTime > 0)
        {
            if (!isReadyToExchange)
            {
                // Clamped at zero so a later check against isAllowToExchange never passes a
                // negative delay.
                waitExchangeTime -= Time.deltaTime;
                if (waitExchangeTime < 0)
                {
                    waitExchangeTime = 0;
                }
            }
        }
    }

    private void delayShow()
    {
        if (_skipFrame > 0)
        {
            _skipFrame--;
            return;
        }
        else if (_skipFrame == 0)
        {
            transform.localScale = Vector3.one;
            _skipFrame--;
        }
    }
}
