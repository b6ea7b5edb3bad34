/*
 * Plays a Spine pack animation: when the entry animation pack_RC ends it loops pack_XH, and
 * ClosePack plays pack_TC after 0.4 seconds, whose end destroys the parent object.
 */
using UnityEngine;
using System.Collections;
using Spine;

public class PackInMap : MonoBehaviour {
	M_VungleAds m_PackId;
	SkeletonAnimation m_Animation;
	// Use this for initialization
	void Start () {

		m_Animation = transform.GetComponent<SkeletonAnimation>();
		m_Animation.state.End += state_End;
	}
	/// <summary>
	/// The finished track entry is matched by its string form to choose the next step; any other
	/// animation ending is ignored.
	/// </summary>
	void state_End (Spine.AnimationState state, int trackIndex)
	{
		switch (state.GetCurrent(trackIndex).ToString()) {
		case "pack_RC":
			m_Animation.state.SetAnimation(1,"pack_XH",true);
			break;
		case "pack_TC":
			Destroy(transform.parent.gameObject);
			break;
		default:
			break;
		}
	}

	public void ClosePack()
	{

		StartCoroutine(Close());
	}
	IEnumerator Close()
	{
		yield return new WaitForSeconds(0.4f);
		m_Animation.state.SetAnimation(2,"pack_TC",false);
	}
	// Update is called once per frame
	void Update () {
	
	}
	public void SetPack(M_VungleAds m_packId)
	{
		m_PackId = m_packId;
	}
}
