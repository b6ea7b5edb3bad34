/*
 * Shows the college-skill collection meter and its Spine character; InitSkill must run first.
 * InitSkill stores the skill, picks the skin and sprites, hooks the handlers and, after 3.2
 * seconds, plays the entry clip "RC" followed by the "XH" loop. AddCollegeCollection adds energy,
 * refills the bar and turns a playing loop into a flash clip. state_Complete then picks the next
 * clip from isCollegeSkillLaunching and whether the fill is above _ChangeFillAmount. The "QQ"
 * event launches the skill through LevelManager.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;

public class SkillManManager : MonoBehaviour {

	[SerializeField]
	private UnityEngine.UI.Text Text_CollectCount;

	[SerializeField]
	private UnityEngine.UI.Image Image_CollectBar;

	[SerializeField]
	private UnityEngine.UI.Image Image_CollectOrig;

	[SerializeField]
	private UnityEngine.UI.Image Image_CollectFinal;

	[SerializeField]
	private UnityEngine.UI.Image Image_CollectFill;

	// 已有能量球数量
	private int m_CollectCountHave = 0;

	// 需要能量球数量
	private int m_CollectCountNeed = 12;

	// 原填充比
	private float m_CurrentFills = 0f;

	// 目标填充比
	private float m_FinalFills = 0f;

	private LevelManager m_levelManager;

	// SkillMan动画
	[SerializeField]
	private SkeletonAnimation m_Anim_SkillMan;

	// 锚点
	[SerializeField]
	private Transform m_scaler;

	private M_CollegeSkill m_skill = new M_CollegeSkill();

	[SerializeField]
	private Sprite[] m_iconList = new Sprite[6];

	[SerializeField]
	private Sprite[] m_barList = new Sprite[3];

	/// <summary>
	/// The fill shown when the count reaches the need; the bar's fill is clamped to this value.
	/// </summary>
	private float _MaxFillAmount = 0.14f;

	/// <summary>
	/// Above this fill, the character goes to the throwing clip "TZ" instead of back to "XH".
	/// </summary>
	private float _ChangeFillAmount = 0.083f;

	/// <summary>
	/// Incremented before each SetAnimation so every new clip gets a fresh track. AddAnimation
	/// queues on the current track.
	/// </summary>
	private int Anim_Index = 0;
	
	// 是否填充中
	private bool isFilling = false;

	// 初始化Skill_CollectArea的显示
	public void InitSkill(M_CollegeSkill skill)
	{
		m_levelManager = LevelManager.Instance;
		m_skill = skill;

		m_CollectCountNeed = m_skill.NeedCount;
		m_levelManager.m_CollegeCollectionPos = m_Anim_SkillMan.transform.position;

		switch(m_skill.Index)
		{
		case M_CollegeSkillIndex.Skill_0_BlessItem:
			m_Anim_SkillMan.initialSkinName = "lv";
			Image_CollectOrig.sprite = m_iconList[0];
			Image_CollectFinal.sprite = m_iconList[1];
			Image_CollectBar.sprite = m_barList[0];
			break;
		case M_CollegeSkillIndex.Skill_3_CreateFourMarch_C:
			m_Anim_SkillMan.initialSkinName = "huang";
			Image_CollectOrig.sprite = m_iconList[2];
			Image_CollectFinal.sprite = m_iconList[3];
			Image_CollectBar.sprite = m_barList[1];
			break;
		case M_CollegeSkillIndex.Skill_12_CreateCrossMarch:
			m_Anim_SkillMan.initialSkinName = "hong";
			Image_CollectOrig.sprite = m_iconList[4];
			Image_CollectFinal.sprite = m_iconList[5];
			Image_CollectBar.sprite = m_barList[2];
			break;
		default:
			Debug.LogError("无效学院技能，请检查配置！");
			break;
		}
		m_Anim_SkillMan.Reset ();
		Image_CollectOrig.SetNativeSize ();
		Image_CollectFinal.SetNativeSize ();

		RefreshCollections ();

		m_Anim_SkillMan.state.Event += new Spine.AnimationState.EventDelegate(state_Event);

		m_Anim_SkillMan.state.Complete += new Spine.AnimationState.CompleteDelegate(state_Complete);

		// Time scale 0 holds the character still until the delayed entry clip starts.
		m_Anim_SkillMan.state.TimeScale = 0f;
		this.delayCall(() => {
			m_Anim_SkillMan.state.SetAnimation(Anim_Index += 1, "RC", false);
			m_Anim_SkillMan.state.AddAnimation(Anim_Index, "XH", true, 0f);
			m_Anim_SkillMan.state.TimeScale = 1f;
			LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Voice_Skill_Show);
		}, 3.2f);

		// Width / height is capped at 0.62, and the scale is 0.5625 / ratio. At 1080x1920 the
		// ratio is 0.5625, giving scale 1. A wider screen at the cap gives about 0.907.
		float ratio = 1f * Screen.width / Screen.height;
		if( ratio > 0.62f)
		{
			ratio = 0.62f;
		}
		m_scaler.localScale = Vector2.one / ratio * 1080f / 1920f;
	}

	// 播放完成
	private void state_Complete(Spine.AnimationState state, int trackIndex, int loopCount )
	{
		switch (state.GetCurrent(trackIndex).ToString ()) {
		case "TZ": // 投掷图片播放完成
			if (m_levelManager.isCollegeSkillLaunching) {
				m_Anim_SkillMan.state.SetAnimation (Anim_Index += 1, "CF", false);
				// Adding Random.Range(1, 4) picks one of the three enum values after
				// Voice_Skill_Launch, because the integer upper bound is excluded.
				LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Voice_Skill_Launch + Random.Range(1, 4));
			} else {
				m_Anim_SkillMan.state.SetAnimation (Anim_Index += 1, "TZ_XH", true);
			}
			break;
		case "CF": // 准备攻击
			if(m_levelManager.isCollegeSkillLaunching){
				m_Anim_SkillMan.state.SetAnimation (Anim_Index += 1, "CF", false);
			} else if (m_FinalFills > _ChangeFillAmount) {
				isFilling = true;
				m_Anim_SkillMan.state.SetAnimation (Anim_Index += 1, "TZ", false);
			} else {
				isFilling = false;
				m_Anim_SkillMan.state.AddAnimation (Anim_Index, "XH", true, 0f);
			}
			break;
		case "XH_SJ": // 原地闪烁动作结束
			if (m_levelManager.isCollegeSkillLaunching || m_FinalFills > _ChangeFillAmount) {
				isFilling = true;
				m_Anim_SkillMan.state.SetAnimation (Anim_Index += 1, "TZ", false);
			} else {
				m_Anim_SkillMan.state.AddAnimation (Anim_Index, "XH", true, 0f);
			}
			break;
		case "TZ_SJ":
			if(m_levelManager.isCollegeSkillLaunching){
				m_Anim_SkillMan.state.SetAnimation (Anim_Index += 1, "CF", false);
				LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Voice_Skill_Launch + Random.Range(1, 4));
			} else {
				m_Anim_SkillMan.state.AddAnimation (Anim_Index, "TZ_XH", true, 0f);
			}
			break;
		default:
			break;
		}
	}

	// 动画播放事件
	private void state_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		switch (e.ToString ()) {
		case "QQ": // 如果是施法帧，去过去图片并进入Logic逻辑
			m_levelManager.m_UIHeadManager.LaunchSkill();
			m_levelManager.DoLaunchCollegeSkill();
			break;
		default:
			break;
		}
	}

	// 刷新Text和Image内容
	private void RefreshCollections() {
		Text_CollectCount.text = m_CollectCountHave + "/" + m_CollectCountNeed;
		// With need 12, collecting 6 gives 0.14 * 6 / 12 = 0.07, which is below 0.083. Collecting
		// 8 gives about 0.093, which crosses the threshold. Counts above the need clamp at 0.14.
		m_FinalFills = _MaxFillAmount * m_CollectCountHave / m_CollectCountNeed;

		if (m_FinalFills > _MaxFillAmount) {
			m_FinalFills = _MaxFillAmount;
		}

		Image_CollectFill.DOFillAmount (m_FinalFills, 0.75f);

		if (!m_levelManager.isCollegeSkillLaunching && !isFilling && m_FinalFills > _ChangeFillAmount) {
			isFilling = true;
		}
	}

	// 获取能量球
	public void AddCollegeCollection(int n) {
		m_CollectCountHave += n;

		// A count that falls or stays below the need cancels a pending launch.
		if (m_levelManager.isCollegeSkillLaunching && m_CollectCountHave < m_CollectCountNeed) {
			m_levelManager.isCollegeSkillLaunching = false;
		}

		// Only a looping clip is interrupted by a flash clip. One-shot clips finish, and
		// state_Complete decides what follows.
		if (m_Anim_SkillMan.state.GetCurrent (Anim_Index).Loop) {
			switch (m_Anim_SkillMan.state.GetCurrent (Anim_Index).ToString ()) {
			case "XH":
				m_Anim_SkillMan.state.SetAnimation (Anim_Index += 1, "XH_SJ", false);
				break;
			case "TZ_XH":
				m_Anim_SkillMan.state.SetAnimation (Anim_Index += 1, "TZ_SJ", false);
				break;
			default:
				break;
			}

		}
		RefreshCollections ();

		Image_CollectOrig.transform.localScale = Vector2.one;
		// Scale is reset and running tweens are killed first, so repeated gains do not stack their
		// punches. Only positive gains punch.
		Image_CollectOrig.transform.DOKill ();
		if (n > 0) {
			Image_CollectOrig.transform.DOPunchScale (Vector3.one * 0.7f, 0.4f, 1);
		}
	}

	// 进入Logic逻辑
	public void StartLaunchSkill()
	{
		// Acts only while a loop is playing. From "XH" the character throws first; from any other
		// loop it goes straight to "CF" with a launch voice.
		if (m_Anim_SkillMan.state.GetCurrent (Anim_Index).Loop) {
			isFilling = true;
			if (m_Anim_SkillMan.state.GetCurrent (Anim_Index).ToString () == "XH") {
				m_Anim_SkillMan.state.SetAnimation (Anim_Index += 1, "TZ", false);
			} else {
				m_Anim_SkillMan.state.SetAnimation (Anim_Index += 1, "CF", false);
				LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Voice_Skill_Launch + Random.Range(1, 4));
			}
		}
	}
}
