/*
 * Drives a square-march item's Spine skeleton. setAnimation sets a clip that stays frozen at time
 * scale 0, and StartFly unfreezes it and raises its sort order. When a "qilai" clip ends, the
 * matching looping "feixing" clip starts on track 2. Mouse presses and releases go to the gameplay
 * controller with the parent object.
 */
using UnityEngine;
using System;

public class Item_SquareMarchManager : MonoBehaviour {

	private SkeletonAnimation m_animation;

	// Use this for initialization
	void Start () {
		m_animation = GetComponent<SkeletonAnimation>();

		m_animation.state.TimeScale = 0f;
		m_animation.state.End += new Spine.AnimationState.StartEndDelegate(state_End);
	}

	private void state_End(Spine.AnimationState state, int trackIndex)
	{
		String animName = state.GetCurrent (trackIndex).ToString ();
		// For example, "a_qilai_b" splits into a, qilai and b, and the next clip becomes
		// "a_feixing_b".
		String[] nameParts = animName.Split(new string[]{ "_" }, StringSplitOptions.RemoveEmptyEntries);

		if (nameParts [1] == "qilai") {
			m_animation.state.SetAnimation (2, nameParts[0] + "_feixing_" + nameParts[2], true);
		}
	}

	// Update is called once per frame
	void Update () {
	}
	public void StartFly()
	{
		m_animation.state.TimeScale = 1f;
		GetComponent<MeshRenderer> ().sortingOrder = 200;
	}

	public void setAnimation(String m_action)
	{
		m_animation = GetComponent<SkeletonAnimation>();
		m_animation.state.SetAnimation (1, m_action, false);
		m_animation.state.TimeScale = 0f;
	}

	#region MouseAction

	private void OnMouseDown()
	{
		M_GamePlay.Instance.ClickItem(transform.parent.gameObject, transform.parent.localPosition);
	}
	
	private void OnMouseUp()
	{
		M_GamePlay.Instance.ClickUp(transform.parent.gameObject);
	}

	#endregion
}
