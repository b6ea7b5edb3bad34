/*
 * A one-shot Spine effect that destroys its GameObject as soon as any animation track ends.
 */
using UnityEngine;

public class DragonEggEffect : MonoBehaviour {

	// 动画
	private SkeletonAnimation m_Aniamtion;

	// Use this for initialization
	void Start () {
	
		m_Aniamtion = transform.GetComponent<SkeletonAnimation>();

		m_Aniamtion.state.End += new Spine.AnimationState.StartEndDelegate(state_End);
	}

	void state_End(Spine.AnimationState state, int trackIndex)
	{
		Destroy (this.gameObject);
	}
}
