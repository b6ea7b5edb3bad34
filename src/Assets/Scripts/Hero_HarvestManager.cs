/*
 * Runs the harvest-hero sequence. Start hooks both Spine skeletons' event and end callbacks to the
 * same two handlers and plays the victory voice. Each frame, the Curtain sprite darkens over two
 * seconds. The "yuanjian" event marks the harvest and puts the game back into the playing state.
 * HarvestEnd starts "tuichang", and when that clip ends the victory popup opens and this object
 * destroys itself.
 */
using UnityEngine;

public class Hero_HarvestManager : MonoBehaviour {

	[SerializeField]
	private SkeletonAnimation m_animation;

	private SpriteRenderer m_Curtain;

	[SerializeField]
	private SkeletonAnimation _lightAni;
	
	// 背景渐变变暗时间
	private float m_fadeTime = 2f;

	// 最大暗度
	private float color_a = 0.6f;

	void Start () {
		m_Curtain = transform.FindChild("Curtain").GetComponent<SpriteRenderer>();

		// Both skeletons share state_Event and state_End, so the handlers tell cases apart by
		// animation or event name, not by which skeleton fired.
		m_animation.state.Event += new Spine.AnimationState.EventDelegate(state_Event);
		m_animation.state.End += new Spine.AnimationState.StartEndDelegate(state_End);


		_lightAni.state.Event += new Spine.AnimationState.EventDelegate(state_Event);
		_lightAni.state.End += new Spine.AnimationState.StartEndDelegate(state_End);

		LevelSounds.Instance.PlayAudio (M_Functions.M_AudioName.Voice_VictoryTag);

	}

	// 动画播放完毕事件
	private void state_End(Spine.AnimationState state, int trackIndex)
	{
		// When the entry clip "ruchang" ends, the light skeleton loops "xunhuan" on track 1.
		if (state.GetCurrent(trackIndex).ToString() == "ruchang") {

			_lightAni.state.SetAnimation (1, "xunhuan", true);

		} else if (state.GetCurrent(trackIndex).ToString() == "tuichang") {
			M_GamePlay.Instance.StartPopupVictory();
			Destroy (gameObject);
		}
	}

	// 动画播放事件
	private void state_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		if(e.ToString() == "yuanjian")  // 播放到收获帧时
		{
			M_GamePlay.Instance.isHarvest = true;

			LevelManager.Instance.ResetRate ();
			
			// 游戏变成玩游状态
			M_GamePlay.Instance.m_gameState = M_GameState.playing;
			
			LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.HarvestBoom);
		}
	}

	public void HarvestEnd () {
		// Called from outside to begin the exit. The end of "tuichang" on the light skeleton
		// triggers StartPopupVictory and Destroy in state_End.
		_lightAni.state.SetAnimation (2, "tuichang", false);
	}

	void Update () {
		if(m_fadeTime > 0f)  // 如果黑色逐渐渐变背景
		{
			m_fadeTime -= Time.deltaTime;
			// Clamping at zero makes the last step land exactly on full darkness, and it stops
			// further updates because the outer test then fails.
			if(m_fadeTime < 0f)
			{
				m_fadeTime = 0f;
			}
			Color color = m_Curtain.color;
			// Alpha ramps from 0 up to color_a. With 1 second left, alpha = 0.6 * (1 - 1/2) = 0.3,
			// and at 0 seconds left it is 0.6. The divisor 2 matches the starting m_fadeTime.
			color.a = color_a * (1f - m_fadeTime/2f); 
			m_Curtain.color = color;
		}
	}
}
