/*
 * Controls a 2x2 pending item and cloud pieces. setItemPosition records the four cells the item
 * covers. CheckFree, once none of them is frozen, marks the item collected and starts its exit.
 * Spine events from the animations drive LevelManager's pending steps and toggle
 * M_GamePlay.isPendingSpace. That flag is set on one event and cleared half a second after
 * another, or when an exit animation ends. Objects whose name starts with PendItem_Cloud carry a
 * face child whose rotation cancels the body's and whose playback speed matches it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class PendItemManager : MonoBehaviour {
    private Collections m_Collections = Collections.Key_B;
    private SquareManager[,] m_floorPool;
    private Transform m_transform;
    private M_GamePlay m_gamePlay;
    private bool isCollected = false;
    private bool isSmall = false;
    private float UnitScale = 160;
    private SkeletonAnimation m_animation;
    [SerializeField]
    private SkeletonAnimation m_faceAnimation;
    [SerializeField]
    private Transform m_face;

    private ArrayList m_checkPositions = new ArrayList();

    // Use this for initialization
    void Start ()
    {
        m_gamePlay = M_GamePlay.Instance;
        m_floorPool = m_gamePlay.FloorPool;
        UnitScale = m_gamePlay.UnitScale;
        m_transform = transform;
        m_animation = GetComponent<SkeletonAnimation>();
        // The handlers are hooked in Start, so events from animations started earlier through
        // setCloud still arrive here once Start has run.
        m_animation.state.End += state_End;
        m_animation.state.Event += state_Event;

        if (gameObject.name.StartsWith("PendItem_Cloud"))
        {
            Vector3 eulerAngles = m_transform.localRotation.eulerAngles;
            // For a rotation about z alone, such as 90°, the face gets -90° and so appears
            // unrotated on screen.
            m_face.transform.localRotation = Quaternion.Euler(-eulerAngles);

            // A single random speed is given to both the body and the face so that the two
            // animations stay in step.
            float m_speed = Random.Range(0.9f, 1.1f);
            m_animation.state.TimeScale = m_speed;
            m_faceAnimation.state.TimeScale = m_speed;
        }
    }

    /// <summary>
    /// "yun" starts the pending sequence. "diban_ruchang" raises isPendingSpace before PendingSpace
    /// runs. "DL_yuanjian" drops the item and clears the flag 0.5 s later.
    /// </summary>
    private void state_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        switch (e.ToString())
        {
            case "yun":
                LevelManager.Instance.StartPending();
                break;

            case "diban_ruchang":
                m_gamePlay.isPendingSpace = true;
                LevelManager.Instance.PendingSpace();
                break;
            case "DL_yuanjian":
                LevelManager.Instance.PendDropItem();
                Common_Expand.delayCall(this, () => {
                    m_gamePlay.isPendingSpace = false;
                },0.5f);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the flag is still cleared after it in both
    /// cases.
    /// </summary>
    private void state_End(Spine.AnimationState state, int trackIndex)
    {
        string animationName = state.GetCurrent(trackIndex).ToString();
        switch (animationName)
        {
            case "taiyang_tuichang":
                Destroy(gameObject);
                m_gamePlay.isPendingSpace = false;
                break;
            case "yun_tuichang":
                Destroy(gameObject);
                m_gamePlay.isPendingSpace = false;
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// This timer starts once EndAnimaiton(true) sets the sun exit animation. It destroys the
    /// object after 2.25 s, independently of state_End.
    /// </summary>
    private float time = 2.25f;
    void Update()
    {
        if (m_animation.AnimationName == "taiyang_tuichang")
        {
            if (time < 0)
            {
                Destroy(gameObject);
            }
            else
            {
                time -= Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Example: (2,3) adds (2,3), (3,3), (2,4) and (3,4). These whole-number positions make the
    /// rounding in CheckFree exact.
    /// </summary>
    public void setItemPosition(Vector2 m_pos)
    {
        m_checkPositions.Add(m_pos);
        m_checkPositions.Add(m_pos + Vector2.right);
        m_checkPositions.Add(m_pos + Vector2.up);
        m_checkPositions.Add(m_pos + Vector2.right + Vector2.up);
    }
    public void setCloud()
    {
        GetComponent<SkeletonAnimation>().state.SetAnimation(0, "yun_xunhuan", true);
        // A sorting order of 400 places clouds below the collected item, which CheckFree raises to
        // 410.
        GetComponent<MeshRenderer>().sortingOrder = 400;
        GetComponent<SkeletonAnimation>().state.TimeScale = Random.Range(0.95f, 1f);
    }

    /// <summary>
    /// true plays the sun exit once, without looping, and moves the object to the world origin over
    /// 0.45 s. false runs the cloud exit coroutine.
    /// </summary>
    public void EndAnimaiton(bool isItem)
    {
        if(isItem)
        {
            m_animation.AnimationName = "taiyang_tuichang";
            m_animation.loop = false;
            transform.DOMove(Vector2.zero, 0.45f).SetEase(Ease.InSine);
        }
        else
        {
            StartCoroutine(endCloud());
        }
    }

    /// <summary>
    /// The random 0 to 0.15 s delay staggers the clouds' exits. The sound plays 0.35 s after the
    /// exit starts.
    /// </summary>
    IEnumerator endCloud()
    {
        yield return new WaitForSeconds(Random.Range(0f, 0.15f));
        m_animation.state.SetAnimation(1, "yun_tuichang", false);
        float speed = Random.Range(0.85f, 1.15f);
        m_animation.state.TimeScale = speed;
        if (gameObject.name.StartsWith("PendItem_Cloud"))
        {
            m_faceAnimation.state.SetAnimation(1, "yun_tuichang", false);
            m_faceAnimation.state.TimeScale = speed;
        }

        yield return new WaitForSeconds(0.35f);
        LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.FoundSun);
    }

    /// <summary>
    /// Returns false at the first frozen cell, or on every call once the item is collected, because
    /// the overload checks isCollected. An empty list collects the item at once.
    /// </summary>
    public bool CheckFree()
    {
        for (int i = 0; i < m_checkPositions.Count; i++)
        {
            if (!CheckFree((Vector2)m_checkPositions[i]))
            {
                return false;
            }
        }
        isCollected = true;
        EndAnimaiton(true);

        LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.SpecialItemDrop_Start);
        GetComponent<MeshRenderer>().sortingOrder = 410;
        return true;
    }
    private bool CheckFree(Vector2 m_checkPosition)
    {
        // Grid indices come from rounding, and a cell outside FloorPool throws.
        if (isCollected || m_floorPool[Mathf.RoundToInt(m_checkPosition.x), Mathf.RoundToInt(m_checkPosition.y)].isFrozen)
        {
            return false;
        }
        return true;
    }
}
