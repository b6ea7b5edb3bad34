/*
 * Shows a rope lock over a square. SetLock chooses either the entry animation or the static
 * looping look. When an entry ends, state_End hides the animated Item child and shows the Image
 * child. When an exit ends, it destroys the object. CleanLock stores the remaining count and
 * starts the exit once the count is zero or below. Update watches the parent SquareManager: while
 * the parent is Lock1 to Lock3, it keeps the image's depth tied to the parent's height; otherwise
 * it destroys the lock after 0.2 s.
 */
using UnityEngine;
using UnityEngine.UI;

public class LockManager : MonoBehaviour {

    private SkeletonAnimation m_animation;
    private GameObject m_Anim;
    private GameObject m_Image;
    private int Locks = 0;

    private RectTransform m_ItemRect;
    private Transform m_ImageTrans;
    /// <summary>
    /// This is a grace time in seconds, counted only while the parent is not locked. It is never
    /// reset, so time spent unlocked adds up.
    /// </summary>
    private float checkTime = 0.2f;

    void Start()
    {
        m_animation = transform.FindChild("Item").GetComponent<SkeletonAnimation>();
        // The handler is removed in OnDestroy.
        m_animation.state.End += state_End;
        // The parent needs both a RectTransform and a SquareManager, because Update reads both.
        m_ItemRect = transform.parent.GetComponent<RectTransform>();

        m_ImageTrans = transform.FindChild("Image");
    }

    /// <summary>
    /// Entry animations of all three sizes switch to their looping version and show the static
    /// image. Exit animations of all three sizes destroy the lock.
    /// </summary>
    private void state_End(Spine.AnimationState state, int trackIndex)
    {
        string animationName = state.GetCurrent(trackIndex).ToString();
        switch (animationName)
        {
            case "shengzi_ruchang":
                m_animation.state.SetAnimation(1, "shengzi_xunhuan", false);
                // m_Anim and m_Image are assigned only in SetLock, so SetLock must have run before
                // an animation ends here.
                m_Anim.SetActive(false);
                m_Image.SetActive(true);
                break;
            case "shengzi_ruchang_zhong":
                m_animation.state.SetAnimation(1, "shengzi_xunhuan_zhong", false);
                m_Anim.SetActive(false);
                m_Image.SetActive(true);
                break;
            case "shengzi_ruchang_xiao":
                m_animation.state.SetAnimation(1, "shengzi_xunhuan_xiao", false);
                m_Anim.SetActive(false);
                m_Image.SetActive(true);
                break;

            case "shengzi_tuichang":
                Destroy(gameObject);
                break;
            case "shengzi_tuichang_zhong":
                Destroy(gameObject);
                break;
            case "shengzi_tuichang_xiao":
                Destroy(gameObject);
                break;
            default:
                break;
        }
    }

    void Update()
    {
        // The parent's state is fetched through GetComponent every frame, so a state change is
        // noticed on the next frame.
        if (transform.parent.GetComponent<SquareManager>().SquareState != M_SquareState.Lock1 &&
        transform.parent.GetComponent<SquareManager>().SquareState != M_SquareState.Lock2 &&
        transform.parent.GetComponent<SquareManager>().SquareState != M_SquareState.Lock3)
        {
            checkTime -= Time.deltaTime;
            // At 60 fps, this destroys the lock about 12 frames after the parent leaves its lock
            // states.
            if (checkTime < 0)
            {
                Destroy(gameObject);
            }
        }
        else
        {
            if (m_ItemRect == null)
                m_ItemRect = transform.parent.GetComponent<RectTransform>();
            if (m_ImageTrans == null)
                m_ImageTrans = transform.FindChild("Image");
            // The depth follows the parent's anchored y position. For example, y = 320 gives z =
            // 320/160 - 5.5 = -3.5, and y = 0 gives -5.5.
            m_ImageTrans.localPosition = new Vector3(-1.9f, -7.5f, m_ItemRect.anchoredPosition.y / 160 - 5.5f);
        }
    }

    void OnDestroy()
    {
        m_animation.state.End -= state_End;
    }

    /// <summary>
    /// A positive n only records the count. Zero or less swaps back to the animated child and plays
    /// the exit on track 2, and state_End destroys the object when that exit ends.
    /// </summary>
    public void CleanLock(int n)
    {
        Locks = n;
        string m_sizeSuffix = string.Empty;
        if (Locks > 0)
        {
            return;
        }
        m_Anim.SetActive(true);
        m_Image.SetActive(false);
        m_animation.state.SetAnimation(2, "shengzi_tuichang" + m_sizeSuffix, false);
    }
    /// <summary>
    /// This looks up the children itself, so it does not rely on Start having run. isStart true
    /// plays the entry animation on track 0; false shows the looping state with the static image
    /// straight away.
    /// </summary>
    public void SetLock(M_SquareState state,bool isStart)
    {
        m_animation = transform.FindChild("Item").GetComponent<SkeletonAnimation>();
        m_Image = transform.FindChild("Image").gameObject;
        m_Anim = transform.FindChild("Item").gameObject;
        string m_sizeSuffix = string.Empty;
        if (isStart)
        {
            m_animation.state.SetAnimation(0, "shengzi_ruchang" + m_sizeSuffix, false);
            m_Anim.SetActive(true);
            m_Image.SetActive(false);
        }
        else
        {
            m_animation.state.SetAnimation(1, "shengzi_xunhuan" + m_sizeSuffix, true);
            m_Image.SetActive(true);
            m_Anim.SetActive(false);
        }
        
    }
}
