/*
 * Controls a Spine hero that destroys itself when "5moves" ends. UpdatePos publishes the world
 * position of its "Bone" child to LevelManager.
 */
using UnityEngine;

public class HeroManager : MonoBehaviour {

	private Transform m_transform;
	
	private SkeletonAnimation m_animation;

	private bool isReadyToPC = false;
	
	private bool isReadyToBless = false;
	
	private bool isEmpty = true;
	
	void Awake () {
	}
	
	// 开始
	void Start () {
	
		m_transform = transform;
		
		m_animation = GetComponent<SkeletonAnimation>();

		m_animation.state.End += new Spine.AnimationState.StartEndDelegate(state_End);
	}
	
	void state_End(Spine.AnimationState state, int trackIndex)
	{
		if (state.GetCurrent(trackIndex).ToString() == "5moves") {
			Destroy (gameObject);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// m_transform is assigned in Start, so this must run after Start.
	/// </summary>
	public void UpdatePos()
	{
		// 更新英雄位置
		LevelManager.Instance.m_HeroCollectPos = m_transform.FindChild("Bone").position;
	}
}
