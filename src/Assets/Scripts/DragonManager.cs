/*
 * Plays a Spine dragon's idle loop and collect burst. When "baoza_2" ends, it switches to a flying
 * loop drawn above lower sorting orders and plays a fly sound. EggBreak only spawns a separate
 * effect.
 */
using UnityEngine;

public class DragonManager : MonoBehaviour {

	// 动画
	private SkeletonAnimation m_Aniamtion;
	// Transform
	private Transform m_transform;

	/// <summary>
	/// Each SetAnimation call takes the next track, so a new animation is added on a fresh track
	/// instead of replacing the current one.
	/// </summary>
	private int AnimIndex = 0;

	// 龙蛋破裂的物体
	public GameObject DragonEggBreakEffect;

	// Use this for initialization
	void Start () {
		m_transform = transform;
		m_Aniamtion = m_transform.GetComponent<SkeletonAnimation>();

		m_Aniamtion.state.End += new Spine.AnimationState.StartEndDelegate(state_End);
	}

	void state_End(Spine.AnimationState state, int trackIndex)
	{
		if (state.GetCurrent(trackIndex).ToString() == "baoza_2") {

			state.SetAnimation(AnimIndex++, "LD_fei", true);
			m_transform.GetComponent<MeshRenderer>().sortingOrder = 150;

			LevelSounds.Instance.PlayAudio (M_Functions.M_AudioName.Voice_Bird_Fly);
		}
	}

	public void ShowDragon()
	{
		m_Aniamtion.state.SetAnimation(AnimIndex++, "LD_XH", true);
	}

	public void DragonCollect()
	{
		m_Aniamtion.state.SetAnimation(AnimIndex++, "baoza_2", false);
	}

	// 龙蛋破裂
	public void EggBreak(Vector3 m_pos)
	{
		Instantiate (DragonEggBreakEffect, m_pos, Quaternion.identity);
	}
}
