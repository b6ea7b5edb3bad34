/*
 * Drives a Spine-animated boss whose skin comes from the current map, and sequences its actions
 * through animation-end callbacks. Outside calls start one-shot actions on separate tracks.
 * state_End then chains each finished action back to the idle loop "boss_xunhuan", a random sway,
 * destruction, or a death loop. The boss registers itself with LevelManager in Start and
 * unregisters when its exit animation ends.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class BossManager : MonoBehaviour {

	private SkeletonAnimation m_fogAnimation;

	private SkeletonAnimation m_animation;

	private LevelManager m_levelManager;

	// 大波Boss数组
	public SkeletonDataAsset[] m_Bosses;
	
	// 是否骨骼替换中
	private bool isSkinChange;

	// 是否移动中
	private bool isMoveMod;

	// BOSS的白色雾气
	public GameObject m_BossFog;

	// 是否正在被攻击中
	private bool isHurting;

	void Start () {
		int nBosskind = M_Functions.GetMapIndexFromLevel(M_GameData.getMapLevel ());
		m_animation = GetComponent<SkeletonAnimation>();

		// Map indices 5 and 6 swap skins, so index 5 shows "ZJ_6" and index 6 shows "ZJ_5".
		if( nBosskind == 5 )
			nBosskind = 6;
		else if( nBosskind == 6 )
			nBosskind = 5;
		
		// 骨骼替换(最后一关的Boss)
		if( nBosskind == 8 )
		{
			// Map 8 starts with skin ZJ_1. The "BOSS" event in state_Event later switches it to
			// ZJ_8, and isSkinChange makes LaunchSkill spawn fog.
			isSkinChange = true;
			nBosskind = 1;
		}

		m_animation.skeleton.SetSkin("ZJ_" + nBosskind);
		// Spine needs slots reset after SetSkin so the new skin's attachments actually show.
		m_animation.skeleton.SetSlotsToSetupPose();

		// 播放特效的事件和完成的事件
		m_animation.state.Event += new Spine.AnimationState.EventDelegate(state_Event);
		m_animation.state.End += new Spine.AnimationState.StartEndDelegate(state_End);

		m_levelManager = LevelManager.Instance;
		// LevelManager reaches this boss through this field until state_End clears it after
		// "boss_tuichang".
		m_levelManager.m_bossManager = this;
	}

	// 动画播放结束
	private void state_End(Spine.AnimationState state, int trackIndex)
	{
		// 动画播放完成
		string current_action = state.GetCurrent(trackIndex).ToString();

		// Animations are matched by the string form of the finished track entry.
		if (current_action == "boss_tuichang") {  // 退出动画播放完成的处理
			// After the exit animation, the boss stays alive in a looping death pose on track 5
			// but is no longer registered.
			m_levelManager.m_bossManager = null;

			// 死亡的循环动作
			m_animation.state.SetAnimation(5, "boss_siwang_xunhuan", true);
		}
		else if(current_action == "boss_ruchang")  // 入场动画播放完成的处理
		{
			m_animation.state.SetAnimation(1, "boss_xunhuan", true);
		}
		else if(current_action == "boss_beigongji")  // 被攻击动画播放完成的处理
		{
			// Clearing the flag lets BlockHurt play the defense animation again.
			isHurting = false;

			m_animation.state.SetAnimation(1, "boss_xunhuan", true);
		}
		else if(current_action == "boss_jineng" || current_action == "boss_fangyu")  // 技能和防御动画播放完成的处理
		{
			// 技能和防御动作播放完毕后有可能继续播放另外两个动作
			// 随机的数100中，20%概率播放boss_suiji，20%概率播放boss_suiji2，剩下的则播放boss_xunhuan
			int random = M_Functions.RandomInt(100);
			// Below 20 plays boss_suiji, 20 to 39 plays boss_suiji2, and anything else returns to
			// idle; for example, 35 plays boss_suiji2.
			if(random < 20)
			{
				// 随机动作1（受力左右摇晃）
				m_animation.state.SetAnimation(6, "boss_suiji", false);
			}
			else if( random < 40)
			{
				// 随机动作2(左右摇晃)
				m_animation.state.SetAnimation(7, "boss_suiji2", false);
			}
			else
			{
				m_animation.state.SetAnimation(1, "boss_xunhuan", true);
			}
		}
		else if(current_action == "boss_suiji" || current_action == "boss_suiji2")  // 随机动作动画播放完成的处理
		{
			m_animation.state.SetAnimation(1, "boss_xunhuan", true);
		}
		else if(current_action == "boss_siwang")  // 死亡动画播放完成的处理
		{
			Destroy (gameObject);        // 当Boss死亡动画播放完成时销毁Boss物体
		}
		else if(current_action == "wu") // 迷雾动画播放完成的处理
		{
			// The fog's End event is routed here, so "wu" arrives through this method; the null
			// check covers bosses that never spawned fog.
			if(m_fogAnimation != null)
			{
				Destroy (m_fogAnimation.gameObject);   // 销毁迷雾物体
			}
		}
	}
	
	// 在Spine动画中播放特效帧
	private void state_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		// The "shifa" and "zhenpin" events are recognised but have no effect.
		if(e.ToString() == "shifa")  // 施法帧
		{
		}
		else if(e.ToString() == "zhenpin")  // 振屏帧
		{
		}
		else if(e.ToString() == "BOSS")
		{
			// Spine播放到BOSS帧时换皮肤
			m_animation.skeleton.SetSkin("ZJ_8");
			m_animation.skeleton.SetSlotsToSetupPose();
		}
	}
	
	// 被攻击
	public void BeHurt()
	{
		// Until boss_beigongji ends, this flag makes BlockHurt return early.
		isHurting = true;
		
		// 播放被攻击动作
		m_animation.state.SetAnimation(2, "boss_beigongji", false); 
	}
	
	// 防御
	public void BlockHurt()
	{
		if(isHurting)   // 如果现在是被攻击动作时，则不播放防御动作避免动作冲突
		{
			return;
		}
		
		// 播放防御动作
		m_animation.state.SetAnimation(8, "boss_fangyu", false);
	}
	
	// 发动技能
	public void LaunchSkill()
	{
		if(isSkinChange)  // 如果是最后一关的Boss 则迷雾萦绕
		{
			// Each skill on the final boss spawns new fog and overwrites m_fogAnimation. The fog's
			// End and Event callbacks go to this class's handlers.
			GameObject bossFog = (GameObject)Instantiate(m_BossFog, transform.position, Quaternion.identity);
			
			m_fogAnimation = bossFog.GetComponent<SkeletonAnimation>();
			
			// 播放迷雾的特效
			m_fogAnimation.state.End += new Spine.AnimationState.StartEndDelegate(state_End);
			m_fogAnimation.state.Event += new Spine.AnimationState.EventDelegate(state_Event);
		}
		
		// 播放发动技能的动作
		m_animation.state.SetAnimation(3, "boss_jineng", false); 
	}
	
	// 死亡
	public void BeKilled(bool isLastBossInMap)
	{
		// The coroutine runs alongside whichever animation starts below.
		StartCoroutine(BossDead());
		// True plays boss_siwang, which ends by destroying the boss; false plays boss_tuichang,
		// which unregisters it.
		if (isLastBossInMap) {
			m_animation.state.SetAnimation(4, "boss_siwang", false); 
		} else {
			m_animation.state.SetAnimation(4, "boss_tuichang", false); 
		}
	}

	/// <summary>
	/// Marks the level's boss dead 0.6 s after BeKilled, independent of animation length.
	/// </summary>
	private IEnumerator BossDead()
	{
		// 等待0.6秒后宣布Boss已经死亡(为了Boss的死亡动作展示效果首先暂停0.6秒)
		yield return new WaitForSeconds(0.6f);
		
		// Boss已经死亡表示关卡结束
		m_levelManager.IsBossDead = true;
	}
	
	// 移动Boss的位置
	public void MovePosition(Vector2 m_Pos)
	{
		isMoveMod = true;
		// DOTween moves the boss to the target in world space over 0.8 s.
		transform.DOMove (m_Pos, 0.8f);
	}
}
