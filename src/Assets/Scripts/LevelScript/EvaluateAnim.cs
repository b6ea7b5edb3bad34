/*
 * Plays one-shot Spine animations on track 1 of the attached SkeletonAnimation and reacts when a
 * track's animation ends. The victory intro chains into a looping animation on track 2. The in-map
 * star animation hides the mesh and shows the "StarImg" child. The victory loop is left running,
 * and any other finished animation destroys the object.
 */
using UnityEngine;

using Spine.Unity;

public class EvaluateAnim : MonoBehaviour {
	SkeletonAnimation m_aniamtion;

	// Use this for initialization
	void Start () {

		m_aniamtion = GetComponent<SkeletonAnimation>();

		// Removing before adding keeps exactly one subscription, even though startAnimaiton
		// subscribes again.
		m_aniamtion.state.End -= state_End;
		m_aniamtion.state.End += state_End;

	}

	public void setEvaluate(int n)
	{
		string tempName = "_dang";

		// For example, n = 3 gives the animation name "3_dang".
		tempName = n.ToString()+tempName;

		startAnimaiton(tempName);

	}
	public void setShiningStar()
	{
		startAnimaiton("UI_xingxing");

	}
	public void setVictoryStar()
	{
		startAnimaiton("shengli_tanchuang_ruchang");
	}
	private void startAnimaiton(string Name)
	{
		// Fetches the component again so the setters work even when called before Start has
		// assigned the field.
		m_aniamtion = GetComponent<SkeletonAnimation>();
		m_aniamtion.state.SetAnimation(1, Name, false);
		m_aniamtion.state.End -= state_End;
		m_aniamtion.state.End += state_End;
	}
	void state_End(Spine.AnimationState state, int trackIndex)
	{
		// The current track entry's text is compared with animation names to choose the reaction.
		string TrackName = state.GetCurrent(trackIndex).ToString();
		if(TrackName=="shengli_tanchuang_ruchang")
		{
			GetComponent<SkeletonAnimation>().state.SetAnimation(2, "shengli_tanchuang_xunhuan",true );
			//调整速度
			GetComponent<SkeletonAnimation>().state.TimeScale = Random.Range(0.95f,1.05f);
		}
		else if(TrackName==M_Functions.Star_Shining_in_map)
		{
			GetComponent<MeshRenderer>().enabled = false;

			transform.FindChild("StarImg").gameObject.SetActive(true);
		}
		else if(TrackName=="shengli_tanchuang_xunhuan")
		{

		}

		else
		{
			Destroy(this.gameObject);
		}
	}
}
