/*
 * Drives one level node on the map. setLevel reads the level's state and star count, may promote
 * _N states to _P, picks the stone's Spine entry and out animations, colours and sizes the level
 * number, and shows the stars. Every Spine end event goes to state_End, which chains entry
 * animations into loops, swaps the stone for a static image, and destroys the node once an out
 * animation finishes. closeLevel, OpenLevel and UnLockLevel are later calls that rely on fields
 * setLevel fills, notably StopName_Stone and m_LevelImg, so setLevel must run first.
 */
using System.Collections;
using UnityEngine;

public class LevelInMap : MonoBehaviour
{
    public GameObject m_Level;

    public GameObject Star1;
    public GameObject Star2;
    public GameObject Star3;

    public TextMesh m_Text_Level;
    public SkeletonDataAsset m_BossLevelAssetes;

    public SkeletonAnimation m_AStone;

    public SkeletonAnimation m_AStar1;
    public SkeletonAnimation m_AStar2;
    public SkeletonAnimation m_AStar3;

    private Transform m_BoneFollower;
    /// <summary>
    /// Out animation name, set by setLevel or UnLockLevel and played by close. When any out
    /// animation finishes, state_End destroys the node.
    /// </summary>
    private string StopName_Stone;

    private GameObject m_LevelImg;
    private float waitTime = 0.4f;
    private bool isHide = true;

    //level count
    private int m_levelCount = 1;

    /// <summary>
    /// The _N colours start clear, so the number is invisible on _N nodes unless Start copies the
    /// _P colours over them in test mode.
    /// </summary>
    private Color Color_Normal_P = new Color(1f, 0xea / 255f, 0f);
    private Color Color_Normal_N = Color.clear;

    private Color Color_Boss_P = new Color(1f, 0xea / 255f, 0f);
    private Color Color_Boss_N = Color.clear;

    void Start()
    {
        m_BoneFollower = transform.FindChild("BoneFollower");

        // Fixed sorting order for the number text. Stars use 120 while shining and 10 afterwards,
        // so a shining star is drawn over it.
        m_Text_Level.GetComponent<MeshRenderer>().sortingOrder = 50;

        // Each star plays at a slightly different speed, between 0.95 and 1.05, so neighbouring
        // stars do not animate in lockstep.
        m_AStar1.timeScale = Random.Range(0.95f, 1.05f);
        m_AStar2.timeScale = Random.Range(0.95f, 1.05f);
        m_AStar3.timeScale = Random.Range(0.95f, 1.05f);

        if (M_Functions.IsTestMod)
        {
            Color_Boss_N = Color_Boss_P;
            Color_Normal_N = Color_Normal_P;
        }
    }

    public void setLevel(M_LevelState LevelState, int LevelCount, int StarCount, bool isNew)
    {
        // LevelImg stays hidden until state_End reveals it after a Normal entry or unlock
        // animation. closeLevel and state_End both use this field, so it must be set here first.
        m_LevelImg = transform.FindChild("LevelImg").gameObject;
        m_LevelImg.SetActive(false);


        m_levelCount = LevelCount;


        // Outside test mode, only levels below getLastLevel are promoted from _N to _P. The
        // promotion is saved to M_GameData only for those levels, so test mode changes just the
        // display. Example: with last level 12, level 5 stored as NORMAL_N becomes NORMAL_P and is
        // saved, while level 12 stays NORMAL_N.
        if (M_Functions.IsTestMod || m_levelCount < M_GameData.getLastLevel())
        {
            switch (LevelState)
            {
                case M_LevelState.BOSS_N:
                    LevelState = M_LevelState.BOSS_P;

                    if (m_levelCount < M_GameData.getLastLevel())
                    {
                        M_GameData.setLevelState(LevelCount, LevelState);
                    }
                    break;

                case M_LevelState.NORMAL_N:
                    LevelState = M_LevelState.NORMAL_P;
                    if (m_levelCount < M_GameData.getLastLevel())
                    {
                        M_GameData.setLevelState(LevelCount, LevelState);
                    }
                    break;

                default:
                    break;
            }
        }


        

        // In stays null for NORMAL_N, so that state plays no entry animation.
        string In = null;
        bool isBoss = false;

        switch (LevelState)
        {
            case M_LevelState.BOSS_P:
                In = M_Functions.Level_BOSS_P_in;
                StopName_Stone = M_Functions.Level_BOSS_P_out;

                m_Text_Level.color = Color_Boss_P;

                isBoss = true;
                break;

            case M_LevelState.BOSS_N:
                In = M_Functions.Level_BOSS_N_in;
                StopName_Stone = M_Functions.Level_BOSS_N_out;

                m_Text_Level.color = Color_Boss_N;

                isBoss = true;
                break;

            case M_LevelState.NORMAL_P:
                In = M_Functions.Level_Normal_P_in;
                StopName_Stone = M_Functions.Level_Normal_P_out;

                m_Text_Level.color = Color_Normal_P;

                break;

            case M_LevelState.NORMAL_N:
                In = null;
                StopName_Stone = M_Functions.Level_Normal_N_out;
                // NORMAL_N skips the subscription further down, so it subscribes here. This lets
                // its later out or unlock animation still reach state_End.
                m_AStone.state.End += new Spine.AnimationState.StartEndDelegate(state_End);

                m_Text_Level.color = Color_Normal_N;

                // The last level's NORMAL_N node starts hidden, and UnLockLevel reactivates it.
                if (m_levelCount == M_GameData.getLastLevel())
                {
                    gameObject.SetActive(false);
                }

                break;

            default:
                break;
        }





        if (isBoss)
        {
            // Boss states swap in the boss skeleton data. Reset rebuilds the skeleton before any
            // animation is set on it.
            m_AStone.skeletonDataAsset = m_BossLevelAssetes;
            m_AStone.Reset();
        }

        if (In != null)
        {
            m_AStone.state.SetAnimation(1, In, false);

            
            m_AStone.state.End += new Spine.AnimationState.StartEndDelegate(state_End);
        }
        

        m_Text_Level.text = LevelCount.ToString();
        // The text shrinks and shifts with digit count: 150 uses scale 0.42 at (5,30), 42 uses
        // 0.54 at (5,20), and 7 uses 0.68 at (0,12).
        if (LevelCount > 99)
        {
            m_Text_Level.transform.localPosition = new Vector2(5, 30);
            m_Text_Level.transform.localScale = new Vector2(0.42f, 0.42f);
        }
        else if (LevelCount > 9)
        {
            m_Text_Level.transform.localPosition = new Vector2(5, 20);
            m_Text_Level.transform.localScale = new Vector2(0.54f, 0.54f);
        }
        else
        {
            m_Text_Level.transform.localPosition = new Vector2(0, 12);
            m_Text_Level.transform.localScale = new Vector2(0.68f, 0.68f);
        }

        MyDotweenAdd.FadeFrom(m_Text_Level.gameObject, 0f, 0.2f, DG.Tweening.Ease.Linear);

        // Stars are hidden when the stored state is an _N state. They are also hidden when a new
        // level was just opened, this node is the one before the last level, and (LevelCount + 10)
        // % 20 is not zero; OpenLevel can reveal them later. Example: level 11 gives 21 % 20 = 1,
        // so hidden; level 10 gives 0, so shown.
        if (M_GameData.getLevelState(LevelCount) == M_LevelState.BOSS_N ||
            M_GameData.getLevelState(LevelCount) == M_LevelState.NORMAL_N ||
            (M_GameData.getIsOpenNewLevel() && m_levelCount == M_GameData.getLastLevel() - 1 && (LevelCount + 10) % 20 != 0))
        {
            Star1.SetActive(false);
            Star2.SetActive(false);
            Star3.SetActive(false);
        }
        else
        {
            // Static star images start hidden, and tryShiningStar shows them only for stars that
            // are not new.
            Star1.transform.FindChild("StarImg").gameObject.SetActive(false);
            Star2.transform.FindChild("StarImg").gameObject.SetActive(false);
            Star3.transform.FindChild("StarImg").gameObject.SetActive(false);



            // StarCount 2 shows Star1 and Star2 and hides Star3. A count of 0 or less hides all
            // three.
            if (StarCount > 0)
            {
                tryShiningStar(Star1, m_AStar1, isNew);
            }
            else
            {
                Star1.SetActive(false);
            }

            if (StarCount > 1)
            {
                tryShiningStar(Star2, m_AStar2, isNew);
            }
            else
            {
                Star2.SetActive(false);
            }

            if (StarCount > 2)
            {
                tryShiningStar(Star3, m_AStar3, isNew);
            }
            else
            {
                Star3.SetActive(false);
            }
        }

    }


    /// <summary>
    /// Activates a star. A new star plays its shining animation on track 1, which state_End follows
    /// with a loop on track 2. An old star hides its Spine renderer and shows the static StarImg
    /// instead.
    /// </summary>
    void tryShiningStar(GameObject StarOBJ, SkeletonAnimation Star, bool isNew)
    {
        StarOBJ.SetActive(true);


        if (isNew)
        {
            // Raised to 120 while shining; changeStarLayer drops it to 10 after 1.6 seconds.
            StarOBJ.GetComponent<MeshRenderer>().sortingOrder = 120;

            Star.state.SetAnimation(1, M_Functions.Star_Shining_in_map, false);
            Star.state.End += new Spine.AnimationState.StartEndDelegate(state_End);

            StartCoroutine(changeStarLayer(StarOBJ));
        }
        else
        {
            Star.GetComponent<MeshRenderer>().enabled = false;
            Star.transform.FindChild("StarImg").gameObject.SetActive(true);
        }
    }



    IEnumerator changeStarLayer(GameObject Star)
    {
        yield return new WaitForSeconds(1.6f);

        Star.GetComponent<MeshRenderer>().sortingOrder = 10;
    }

    public void closeLevel()
    {
        StartCoroutine(close());
    }

    /// <summary>
    /// Plays the out animation chosen earlier after a random 0 to 0.5 second delay, so nodes close
    /// at staggered times. state_End destroys the node when the animation ends.
    /// </summary>
    IEnumerator close()
    {
        yield return new WaitForSeconds(Random.Range(0f, 0.5f));

        m_AStone.state.SetAnimation(3, StopName_Stone, false);


        MyDotweenAdd.FadeTo(m_Text_Level.gameObject, 0f, 0.15f, DG.Tweening.Ease.Linear);


        // After a Normal_P entry, state_End hid the stone renderer and showed LevelImg. This swaps
        // them back so the out animation is visible.
        if (StopName_Stone == M_Functions.Level_Normal_P_out)
        {
            m_AStone.GetComponent<MeshRenderer>().enabled = true;
            m_LevelImg.SetActive(false);
        }
    }

    /// <summary>
    /// Shared End handler for the stone and new stars, matching the finished entry by its name.
    /// Entry animations chain into looping ones on track 2, Normal entries swap the stone for
    /// LevelImg, and any out animation destroys the whole node.
    /// </summary>
    void state_End(Spine.AnimationState state, int trackIndex)
    {
        if (state.GetCurrent(trackIndex).ToString() == M_Functions.Star_Shining_in_map) //Star
        {
            state.SetAnimation(2, M_Functions.Star_Shining_loop_map, true);
        }
        else if (state.GetCurrent(trackIndex).ToString() == M_Functions.Level_Normal_P_in ||
                    state.GetCurrent(trackIndex).ToString() == M_Functions.Level_Normal_unlock) //Normal
        {
            m_AStone.GetComponent<MeshRenderer>().enabled = false;
            m_LevelImg.SetActive(true);
        }
        else if (state.GetCurrent(trackIndex).ToString() == M_Functions.Level_BOSS_P_in ||
                    state.GetCurrent(trackIndex).ToString() == M_Functions.Level_BOSS_unlock)
        {
            state.SetAnimation(2, M_Functions.Level_BOSS_P_loop, true);
        }
        else if (state.GetCurrent(trackIndex).ToString() == M_Functions.Level_BOSS_N_in)
        {
            state.SetAnimation(2, M_Functions.Level_BOSS_N_loop, true);
        }
        else if (state.GetCurrent(trackIndex).ToString() == M_Functions.Level_Normal_N_out ||
                    state.GetCurrent(trackIndex).ToString() == M_Functions.Level_Normal_P_out ||
                    state.GetCurrent(trackIndex).ToString() == M_Functions.Level_BOSS_P_out ||
                    state.GetCurrent(trackIndex).ToString() == M_Functions.Level_BOSS_N_out)
        {


            Destroy(gameObject);
        }
    }


    /// <summary>
    /// When the next level is already BOSS_P or NORMAL_P, this only yields once. Otherwise it
    /// reveals this level's stars as new, one at a time, 0.2 to 0.4 seconds apart, using the star
    /// count saved in M_GameData.
    /// </summary>
    public IEnumerator OpenLevel()
    {
        if (M_GameData.getLevelState(m_levelCount + 1) == M_LevelState.BOSS_P ||
            M_GameData.getLevelState(m_levelCount + 1) == M_LevelState.NORMAL_P)
        {
            yield return 0;
        }
        else
        {
            int StarCount = M_GameData.getLevelStar(m_levelCount);

            if (StarCount > 0)
            {
                Star1.SetActive(true);
                tryShiningStar(Star1, m_AStar1, true);
                yield return new WaitForSeconds(Random.Range(0.2f, 0.4f));
            }

            if (StarCount > 1)
            {
                Star2.SetActive(true);
                tryShiningStar(Star2, m_AStar2, true);
                yield return new WaitForSeconds(Random.Range(0.2f, 0.4f));
            }

            if (StarCount > 2)
            {
                Star3.SetActive(true);
                tryShiningStar(Star3, m_AStar3, true);
                yield return new WaitForSeconds(Random.Range(0.2f, 0.4f));
            }
        }
    }


    /// <summary>
    /// Saves the _P state, sets the matching out animation for a later closeLevel, and plays the
    /// unlock animation on track 4, whose end state_End handles. Levels in any other state are left
    /// unchanged.
    /// </summary>
    public void UnLockLevel()
    {
        switch (M_GameData.getLevelState(m_levelCount))
        {
            case M_LevelState.BOSS_N:

                M_GameData.setLevelState(m_levelCount, M_LevelState.BOSS_P);
                StopName_Stone = M_Functions.Level_BOSS_P_out;


                m_AStone.state.SetAnimation(4, M_Functions.Level_BOSS_unlock, false);



                m_Text_Level.color = Color_Boss_P;
                break;


            case M_LevelState.NORMAL_N:
                // setLevel may have hidden this node if it is the last level.
                gameObject.SetActive(true);
                M_GameData.setLevelState(m_levelCount, M_LevelState.NORMAL_P);
                StopName_Stone = M_Functions.Level_Normal_P_out;

                m_AStone.state.SetAnimation(4, M_Functions.Level_Normal_unlock, false);

                m_Text_Level.color = Color_Normal_P;

                break;
            default:
                break;
        }
    }

}
