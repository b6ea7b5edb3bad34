/*
 * Plays a one-shot Spine lightning animation on this object; when it fires its "launch" event,
 * explosion items are reset for the stored index and target position, and a sound plays. The
 * object destroys itself when the animation ends.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using DG.Tweening;

public class LightManager : MonoBehaviour {
	private SkeletonAnimation m_animation;
	private Vector2 m_LightingTargetPos;
	private int index;
	void Start () {
		m_animation = GetComponent<SkeletonAnimation>();
		m_animation.state.End += state_End;
		m_animation.state.Event += state_Event;
	}
	
	private void state_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		if (e.ToString() == "launch") {
			// A track whose animation is named "jiesuan_shandian" runs the reset as a coroutine
			// with the extra flag set.
			if (state.GetCurrent(trackIndex).ToString() == "jiesuan_shandian") {
                StartCoroutine (M_GamePlay.Instance.resetFiveMarchExplosionItems (index, m_LightingTargetPos,true));
			}
			else
				M_GamePlay.Instance.resetFiveMarchExplosionItems (index, m_LightingTargetPos);
			
            LevelSounds.Instance.PlayAudio (M_Functions.M_AudioName.Explosion_Five_ER);
		}
	}
	
	public void setAnimation(int n ,Vector2 m_targetPos){
		setAnimation (n, m_targetPos, false);
	}

	public void setAnimation(int n, Vector2 m_targetPos ,bool isHarvest){
		index = n;
		m_LightingTargetPos = m_targetPos;
		m_animation = GetComponent<SkeletonAnimation>();
		string animationName = M_Functions.AniamtionAction.lighting_5;
		if (isHarvest) {
			animationName = M_Functions.AniamtionAction.harvestLightning;		
		}
		// Non-looping on track 1, so End fires once and destroys the object.
		m_animation.state.SetAnimation(1,animationName ,false);
		m_animation.state.End += state_End;
		// Range 0.9–1.1 times 0.5 gives 0.45–0.55, roughly half speed.
		m_animation.timeScale = UnityEngine.Random.Range (0.9f,1.1f)*0.5f;
	}
	
	
	
	private void state_End(Spine.AnimationState state, int trackIndex)
	{
		Destroy(gameObject);
	}
}
