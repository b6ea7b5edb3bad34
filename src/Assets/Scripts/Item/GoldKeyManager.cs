/*
 * Runs a key item that sits under frozen floor squares until the bear carrying it is freed and
 * flown to a collection slot. setKeyPosition must run first: it stores the key's grid position,
 * chooses big or small animations and builds the list of cells the key covers. CheckFree is then
 * polled. Once any cell thaws, the key is made visible in LevelManager. Once no cell is frozen,
 * CollectKey picks a slot and plays the bear's entry animation. When that animation ends,
 * state_End calls flyKey, which tweens the object to the slot, adds to the collection count and
 * destroys it. From collection until OnDestroy, the object is listed in M_GamePlay.flyItems.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class GoldKeyManager : MonoBehaviour {
    private Collections m_Collections = Collections.Key_B;
    private SquareManager[,] m_floorPool;
    private Transform m_transform;
    private M_GamePlay m_gamePlay;
    private bool isCollected = false;
    private bool isSmall = false;
    /// <summary>
    /// The value 160 is only a default; Awake replaces it with M_GamePlay.UnitScale.
    /// </summary>
    private float UnitScale = 160;
    /// <summary>
    /// This is the slot position chosen in CollectKey and used as the end point of the flight path
    /// in flyKey.
    /// </summary>
    private Vector2 m_TargetPos;
    private Vector2 m_Pos;
    private LevelManager m_levelManager;
    private GameObject m_GameObject;
    private SkeletonAnimation m_BearAnimation;

    /// <summary>
    /// Holds boxed Vector2 cell centres added by setKeyPosition; CheckFree casts each one back and
    /// rounds it to grid indices.
    /// </summary>
    private ArrayList m_checkPositions = new ArrayList();

    // Use this for initialization
    void Awake()
    {
        m_gamePlay = M_GamePlay.Instance;
        m_floorPool = m_gamePlay.FloorPool;
        UnitScale = m_gamePlay.UnitScale;
        m_transform = transform;

        m_levelManager = LevelManager.Instance;
        m_GameObject = gameObject;
        // The prefab needs a child named "Bear" with a SkeletonAnimation; every animation in this
        // class is played on its state.
        m_BearAnimation = m_transform.FindChild("Bear").GetComponent<SkeletonAnimation>();
    }

    /// <summary>
    /// When the entry animation of either size ends, this starts the looping flight animation on a
    /// new track and launches flyKey, so the flight begins only after the entry has finished.
    /// </summary>
    private void state_End(Spine.AnimationState state, int trackIndex)
    {
        string animationName = state.GetCurrent(trackIndex).ToString();
        switch (animationName)
        {
            case "D_RC":
                state.SetAnimation(index++, Anim_Head + "FEI", true);
                flyKey();
                break;
            case "X_RC":
                state.SetAnimation(index++, Anim_Head + "FEI", true);
                flyKey();
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// This prefix is "D_" for the big key, or "X_" when setKeyPosition marks the key small. It is
    /// joined with "XH", "RC" or "FEI" to name the placement, collection and flight animations.
    /// </summary>
    private string Anim_Head = "D_";
    /// <summary>
    /// This slot number (1 to 3) is chosen in CollectKey and passed to LevelManager.AddCollection
    /// when the flight completes.
    /// </summary>
    private int collectionIndex = 1;
    private int index = 1;
    /// <summary>
    /// Call this once, before CheckFree. A second call would append another set of cells and
    /// subscribe state_End a second time.
    /// </summary>
    public void setKeyPosition(bool m_isSmall ,Vector2 m_pos)
    {
        m_Pos = m_pos;
        isSmall = m_isSmall;
        if (isSmall)
        {
            Anim_Head = "X_";
        }
        m_BearAnimation.state.SetAnimation(index++, Anim_Head + "XH", true);
        m_BearAnimation.state.End += state_End;

        // This reads the quaternion's z component, not an angle. It is 0 with no rotation and 1
        // for 180° about z, and both count as upright. A 90° turn gives about 0.707 and takes the
        // else branch, which swaps the axes of the offsets.
        var z = transform.localRotation.z;
        // Offsets of ±0.5 put the cells on half-unit positions. Example: a big upright key at
        // (3,4) adds x 2.5 and 3.5 for each y of 3, 4 and 5, which is six cells.
        if (z == 0 || z == 1)
        {
            if (isSmall)
            {
                m_checkPositions.Add(m_pos + new Vector2(0, 0.5f));
                m_checkPositions.Add(m_pos + new Vector2(0, -0.5f));
            }
            else
            {
                for (int i = -1; i < 2; i++)
                {
                    m_checkPositions.Add(m_pos + new Vector2(0.5f, i));
                    m_checkPositions.Add(m_pos + new Vector2(-0.5f, i));
                }
            }
            
        }
        else
        {
            if (isSmall)
            {
                m_checkPositions.Add(m_pos + new Vector2(0.5f, 0));
                m_checkPositions.Add(m_pos + new Vector2(-0.5f, 0));
            }
            else
            {
                for (int i = -1; i < 2; i++)
                {
                    m_checkPositions.Add(m_pos + new Vector2(i, 0.5f));
                    m_checkPositions.Add(m_pos + new Vector2(i, -0.5f));
                }
            }
        }
    }

    /// <summary>
    /// This returns true only on the call that collects the key. After that, isCollected makes
    /// every later call return false. If the list is empty, neither flag is set, so the key is
    /// collected at once.
    /// </summary>
    public bool CheckFree()
    {
        if (isCollected) return false;
        bool isFree = false;
        bool isLocked = false;
        for (int i = 0; i < m_checkPositions.Count; i++)
        {
            Vector2 pos = (Vector2)m_checkPositions[i];
            // Mathf.RoundToInt rounds halves to even, so x 2.5 reads column 2 and x 3.5 reads
            // column 4. Indices outside FloorPool throw.
            if (!m_floorPool[Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y)].isFrozen)
            {
                isFree = true;
            }
            else
            {
                isLocked = true;
            }
        }

        if (isFree)
        {
            // The Contains checks move the position between the two lists at most once, however
            // often this is polled.
            if (m_levelManager.m_KeyPoses.Contains(m_Pos) && !m_levelManager.m_KeyVisablePoses.Contains(m_Pos))
            {
                m_levelManager.m_KeyPoses.Remove(m_Pos);
                m_levelManager.m_KeyVisablePoses.Add(m_Pos);
            }            
        }

        // A single frozen cell blocks collection, even when the key has already been made visible
        // above.
        if (isLocked) return false;

        // The flag is set before CollectKey so that polls made during the animation cannot collect
        // the key twice.
        isCollected = true;
        CollectKey();
        LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.BearAppear);
        LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.VoiceBearFind);
        return true;
    }

    private void CollectKey()
    {
        // The Contains guard keeps the object in flyItems only once. OnDestroy removes it again.
        if(!M_GamePlay.Instance.flyItems.Contains(m_GameObject))
            M_GamePlay.Instance.flyItems.Add(m_GameObject);

        collectionIndex = 1;
        m_TargetPos = LevelManager.Instance.m_CollectionPos1;
        // The default is slot 1. Slot 2 is used if collection 2 is a key of either size, otherwise
        // slot 3 if collection 3 is. Slot 2 wins when both hold keys.
        if (LevelManager.Instance.m_Collection2 == Collections.Key_B || LevelManager.Instance.m_Collection2 == Collections.Key_S)
        {
            collectionIndex = 2;
            m_TargetPos = LevelManager.Instance.m_CollectionPos2;
        }
        else if (LevelManager.Instance.m_Collection3 == Collections.Key_B || LevelManager.Instance.m_Collection3 == Collections.Key_S)
        {
            collectionIndex = 3;
            m_TargetPos = LevelManager.Instance.m_CollectionPos3;
        }

        m_BearAnimation.GetComponent<MeshRenderer>().sortingOrder = 250;
        // One random factor scales both tweens together; for example, 1.1 gives a 0.55 s move and
        // a 0.77 s rotation.
        float timeScal = Random.Range(0.8f,1.2f);

        m_BearAnimation.state.SetAnimation(index++, Anim_Head + "RC", false);
        m_BearAnimation.state.TimeScale = Random.Range(0.85f, 1.15f);
        // Random.Range with int arguments returns whole numbers from -100 to 99, used here as a
        // world position. The rotation below likewise uses -10 to 9 degrees.
        m_transform.DOMove(new Vector2(Random.Range(-100, 100), Random.Range(-100, 100)), 0.5f * timeScal).SetEase(Ease.OutCubic);
        m_transform.DORotate(new Vector3(0, 0, Random.Range(-10, 10)), 0.7f * timeScal, RotateMode.Fast).SetEase(Ease.OutSine);
    }

    /// <summary>
    /// Builds a three-point linear path: the start, a point 80% of the way to the slot, and the
    /// slot. For example, a start of (0,0) and a target of (100,50) give a middle point of (80,40).
    /// Movement, scaling down to 0.4 and rotation back to zero all share the same 1 s duration.
    /// </summary>
    private void flyKey()
    {
        float flyTime = 1f;
        Vector3[] paths = new Vector3[3];
        paths[0] = m_transform.position;
        paths[2] = m_TargetPos;
        paths[1] = paths[0] * 0.2f + paths[2] * 0.8f;
        

        // Only on completion is the collection count raised, so destroying the object earlier
        // means nothing is credited.
        m_transform.DOPath(paths, flyTime, PathType.Linear, PathMode.Full3D, 10).SetEase(m_Curve_Move).OnComplete(() => {
            LevelManager.Instance.AddCollection(collectionIndex,1);
            LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CollectItem);
            Destroy(m_GameObject);
        });
        m_transform.DOScale(0.4f, flyTime).SetEase(m_Curve_Scale);
        m_transform.DORotate(Vector3.zero, flyTime).SetEase(Ease.InBack);
    }

    /// <summary>
    /// Both curves are set in the inspector; flyKey uses them to ease the scale and the movement.
    /// </summary>
    [SerializeField] private AnimationCurve m_Curve_Scale;
    [SerializeField] private AnimationCurve m_Curve_Move;

    void OnDestroy()
    {
        // Every destroyed key sets the game-over wait to 0.5 s, whether or not it was collected.
        M_GamePlay.Instance.gameoverWaitTime = 0.5f;
        if (M_GamePlay.Instance.flyItems.Contains(m_GameObject))
            M_GamePlay.Instance.flyItems.Remove(m_GameObject);
    }

    public GameObject m_KeyFind;
}
