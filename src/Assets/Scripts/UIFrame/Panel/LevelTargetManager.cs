/*
 * Shows the level goals and fades in a hero animation. Awake hides the hero renderer, and Start
 * fills the goals text and starts coHeroColor. That coroutine waits one frame, applies a skin
 * chosen from the index given to SetHeroSkin, then copies the CanvasGroup's alpha into the
 * material's _cColor every frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LevelTargetManager : MonoBehaviour
{
	 #region Inspector

    [SerializeField]
	private Text m_TextGoals;
    
	[SerializeField]
	private CanvasGroup _chaseAlpha;
	[SerializeField]
	private MeshRenderer _heroRender;
	[SerializeField]
	private SkeletonAnimation _HeroAnim;

	private M_CollegeSkillIndex index;

    #endregion

    #region Unity Methods

    private void Awake()
    {
        _heroRender.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start () {
		m_TextGoals.text = LevelManager.Instance.m_levelGoals;

		StartCoroutine (coHeroColor (_chaseAlpha));
	}
	
	#endregion
	
	#region Public Methods

	/// <summary>
	/// Because of the one-frame wait, a SetHeroSkin call made in the same frame as Start still
	/// decides the skin; an index outside the switch keeps "hong".
	/// </summary>
	IEnumerator coHeroColor(CanvasGroup graph){
		yield return null;
	
		_heroRender.gameObject.SetActive(true);

		string skinName = "hong";
		switch (index) {
		case M_CollegeSkillIndex.Skill_0_BlessItem:
					skinName = "lv";
					break;
		case M_CollegeSkillIndex.Skill_3_CreateFourMarch_C:
					skinName = "huang";
					break;
		case M_CollegeSkillIndex.Skill_12_CreateCrossMarch:
					skinName = "hong";
					break;
		default:
					break;
		}

		_HeroAnim.skeleton.SetSkin (skinName);
		_HeroAnim.skeleton.SetSlotsToSetupPose ();

		_heroRender.material.SetColor ("_cColor", Color.clear);

		Color color = Color.white;
		// Runs until the coroutine is stopped or the object destroyed, e.g. an alpha of 0.5 gives
		// a half-grey, half-transparent _cColor.
		while (true) {
			float val = graph.alpha;
			color.r = val;
			color.g = val;
			color.b = val;
			color.a = val;

			_heroRender.material.SetColor ("_cColor", color);
			yield return null;
		}
	}

    public void ui_destroy()
    {
        Destroy(gameObject);
    }

	public void SetHeroSkin(M_CollegeSkillIndex index){
		this.index = index;
	}
    #endregion
}
