/*
 * Drives a Spine animation on a board effect object and turns its animation events into gameplay
 * calls. Callers pick a setAnimation overload, which stores what later events need (the target
 * board position, skill kind, list index or BloodManager) and then plays the clip on track 1. The
 * "launch" event resets items once per spawn through M_GamePlay, guarded by isReset, which
 * PoolMaster clears through ResetPoolItem on each spawn. The "tihuan" event sends the stored skill
 * to LevelManager at the target position, and "KX" damages the stored BloodManager. When a clip
 * ends, two entry clips chain into looping clips on track 2; any other clip returns the object to
 * the pool or destroys it.
 */
using UnityEngine;

public class MultyExPlosionEffect : MonoBehaviour
{
    SkeletonAnimation m_animation;
    Vector2 m_LightingTargetPos;
    int index;//当为自由落体星星的时候，记录它在里列表中的索引值
    M_CollegeSkillIndex m_skillIndex;
    BloodManager m_Blood;

    /// <summary>
    /// 是否已经重置
    /// </summary>
    bool isReset = false;

    // Use this for initialization
    void Start()
    {
        m_animation = GetComponent<SkeletonAnimation>();

        // Removing before adding keeps state_End subscribed exactly once, even if a setAnimation
        // call already subscribed it before Start ran, so the end handler does not fire twice per
        // clip.
        m_animation.state.End -= state_End;
        m_animation.state.End += state_End;
        // Start runs once per component, so this handler is added once for the object's lifetime,
        // including across pool reuse.
        m_animation.state.Event += state_Event;
    }

    void state_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // Events are matched on the string form of the Spine event against the names below.
        switch (e.ToString())
        {
            case "launch":
                //处里五连闪光棒的初始释放时刻，此处用于异常的回收处理
                //为一个多连闪光棒
                if (isReset == false)
                {
                    // The flag is set before the reset call, so any later "launch" in the same
                    // spawn is ignored until ResetPoolItem clears it.
                    isReset = true;
                    // For the "jiesuan_shandian" clip, the reset runs as a coroutine with true as
                    // the third argument; any other clip calls the two-argument form directly.
                    if (state.GetCurrent(trackIndex).ToString() == "jiesuan_shandian")
                    {
                        StartCoroutine(M_GamePlay.Instance.resetFiveMarchExplosionItems(index, m_LightingTargetPos,true));
                    }
                    else
                    {
                        M_GamePlay.Instance.resetFiveMarchExplosionItems(index, m_LightingTargetPos);
                    }
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Explosion_Five_ER);
                }
                break;
            case "tihuan"://替换棋子的本体闪电开始
                //此处为闪电停留意的时候，置换棋子，并为相关棋子使用一个五连传送门
                switch (m_skillIndex)
                {
                    // m_skillIndex keeps the enum's zero value unless the three-argument
                    // setAnimation set it; skill kinds without a case here change nothing on the
                    // board.
                    case M_CollegeSkillIndex.Skill_2_CreateSquareMarch:
                        LevelManager.Instance.CollegeSkill_CreateSquareMarch(m_LightingTargetPos);
                        break;
                    case M_CollegeSkillIndex.Skill_3_CreateFourMarch_C:
                        LevelManager.Instance.CollegeSkill_Create4March(m_LightingTargetPos);
                        break;
                   
                    case M_CollegeSkillIndex.Skill_5_CleanIce:
                        LevelManager.Instance.CollegeSkill_CleanIce(m_LightingTargetPos);
                        break;
                    case M_CollegeSkillIndex.Skill_6_CleanBlock:
                        LevelManager.Instance.CollegeSkill_CleanBlock(m_LightingTargetPos);
                        break;
                    case M_CollegeSkillIndex.Skill_7_CleanBook:
                        LevelManager.Instance.CollegeSkill_CleanBook(m_LightingTargetPos);
                        break;
                    case M_CollegeSkillIndex.Skill_8_CleanSantaGift:
                        LevelManager.Instance.CollegeSkill_CleanSantaGift(m_LightingTargetPos);
                        break;

                    case M_CollegeSkillIndex.Skill_9_CleanLock:
                        LevelManager.Instance.CollegeSkill_CleanLock(m_LightingTargetPos);
                        break;

                    case M_CollegeSkillIndex.Skill_10_CleanScorchedPlace:
                        LevelManager.Instance.CollegeSkill_CleanScorchedPlace(m_LightingTargetPos);
                        break;
                    case M_CollegeSkillIndex.Skill_11_BreakDragonEgg:
                        LevelManager.Instance.CollegeSkill_HatchDragonEgg(m_LightingTargetPos);
                        break;
                    case M_CollegeSkillIndex.Skill_12_CreateCrossMarch:
                        LevelManager.Instance.CollegeSkill_CreateCrossMarch(m_LightingTargetPos);
                        break;
                    
                   
                }
                break;
			//头上原的灯泡闪闪闪
			case "JX":
				// "JX" is matched but has no effect.
				break;
			//头上的灯泡亮亮亮
            case "KX":
				//转化系列星星的时候，表现Boss大爆炸受击效果
				if(m_Blood!=null){
					// m_Blood is only assigned by the setAnimation(string, BloodManager) overload;
					// the null check skips damage for effects started through other overloads.
					m_Blood._DoDamage();
				}
				break;
        }
    }

    /// <summary>
    /// 造成多连闪光棒转换的棋盘星星播放动画
    /// </summary>
    /// <param name="m_action">M action.</param>
    public void setAnimation(string m_action,BloodManager m_blood)
    {
        m_Blood = m_blood;
        m_animation = GetComponent<SkeletonAnimation>();
        // Unlike the other overloads, this one leaves the End subscription alone and relies on the
        // one made in Start.
        m_animation.state.SetAnimation(1, m_action, false);
    }

    //因为有两个特效同时使用，需要隔开，只能多写一个函数
    public void setAnimation(string m_action)
    {
        m_animation = GetComponent<SkeletonAnimation>();
        m_animation.state.SetAnimation(1, m_action, false);

        m_animation.state.End -= state_End;
        m_animation.state.End += state_End;

        if (m_action == M_Functions.AniamtionAction.lighting_5)
        {
            // For lighting_5, the speed is a random 0.9 to 1.1 halved, so 0.45 to 0.55; a roll of
            // 1.0 gives 0.5, which is half speed.
            m_animation.timeScale = UnityEngine.Random.Range(0.9f, 1.1f) * 0.5f;
        }
    }

    /// <summary>
    /// 为五连闪光棒设定动画以及播放时的位置
    /// </summary>
    /// <param name="m_action">动作</param>
    /// <param name="m_targetPos">传送门到此时所在的位置</param>
    public void setAnimation(string m_action, Vector2 m_targetPos,M_CollegeSkillIndex m_skill)
    {
        m_skillIndex = m_skill;
        m_LightingTargetPos = m_targetPos;
        m_animation = GetComponent<SkeletonAnimation>();
        m_animation.state.SetAnimation(1, m_action, false);

        m_animation.state.End -= state_End;
        m_animation.state.End += state_End;

        // Same halved random speed as the two-argument overload, giving 0.45 to 0.55 for
        // lighting_5.
        if (m_action == M_Functions.AniamtionAction.lighting_5)
        {
            m_animation.timeScale = UnityEngine.Random.Range(0.9f, 1.1f) * 0.5f;
        }
    }

    //此函数为属性合成使用，因为属性和五连闪光动画是一样的，所以分别写两个，进行区分 4启动时间和闪烁时间，为了区分而设置
    public void setAnimation(int n, Vector2 m_targetPos)
    {
        // Defaults isHarvest to false, so the lighting_5 clip plays.
        setAnimation( n, m_targetPos, false);
    }
    public void setAnimation(int n, Vector2 m_targetPos,bool isHarvest)
    {
        index = n;
        m_LightingTargetPos = m_targetPos;
        m_animation = GetComponent<SkeletonAnimation>();
        string animName;
        if (isHarvest == true)
        {
            //进度条结算闪电
            animName = M_Functions.AniamtionAction.Boss_AddBlood;
            // In harvest mode, the reset coroutine starts here, as soon as the animation is set,
            // rather than when a "launch" event arrives.
            StartCoroutine(M_GamePlay.Instance.resetFiveMarchExplosionItems(index, m_LightingTargetPos, true));
        }
        else
        {
            animName = M_Functions.AniamtionAction.lighting_5;
        }
		m_animation.state.SetAnimation(1, animName, false);

        m_animation.state.End -= state_End;
        m_animation.state.End += state_End;

        // Both clips here get a speed of 0.9 to 1.1 with no halving, so lighting_5 set this way
        // plays about twice as fast as through the string overloads.
        m_animation.timeScale = UnityEngine.Random.Range(0.9f, 1.1f);
    }

    /// <summary>
    /// 五连闪动画出结束后，隐藏掉
    /// </summary>
    /// <param name="state">State.</param>
    /// <param name="trackIndex">Track index.</param>
    void state_End(Spine.AnimationState state, int trackIndex)
    {
        //替换闪电横向和络向闪电的时候，设定为特别的
        if (state.GetCurrent(trackIndex).ToString() == "L_ruchang")
        {
            // When the entry clip "L_ruchang" ends, its looping clip starts on track 2, so the
            // object stays alive instead of being recycled.
            m_animation.state.SetAnimation(2, "L_xunhuan", true);
        }
        else if (state.GetCurrent(trackIndex).ToString() == "lie_ruchang")
        {
            // Same chaining for the "lie_ruchang" entry clip into its "lie_xunhuan" loop.
            m_animation.state.SetAnimation(2, "lie_xunhuan", true);
        }
        else if (gameObject.name.StartsWith("MultyExplosionEffect"))
        {
            //回收预设
            PoolMaster.GetInstance().DespawnItem(transform);
        }
        else
        {

            // Objects whose name starts with "MultyExplosionEffect" go back to PoolMaster in the
            // branch above; any other object using this script is destroyed outright.
            Destroy( gameObject );

        }
    }


    void OnMouseDown()
    {
        // The press is reported for the parent object and its local position, so this effect acts
        // as the hit area of the piece it is parented to and needs a parent to exist.
        M_GamePlay.Instance.ClickItem(transform.parent.gameObject, transform.parent.localPosition);
    }

    void OnMouseUp()
    {
        M_GamePlay.Instance.ClickUp(transform.parent.gameObject);
    }

    /// <summary>
    /// 重置棋子对象
    /// </summary>
    public void ResetPoolItem()
    {
        // PoolMaster.SpawnItem calls this on every reuse, so the next "launch" event can reset
        // items again.
        isReset = false;
    }

}
