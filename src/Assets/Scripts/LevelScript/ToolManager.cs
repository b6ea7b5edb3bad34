/*
 * Drives one tool button: its Spine animation shows a normal, empty, active, supply or guide loop,
 * chosen from the tool type and its stored count in M_GameData. InitButtonTool must run first. It
 * sets the type, hooks the end callback, finds the count label and slides the button in from the
 * right. A click during play opens the get-more panel when the count is zero; otherwise it toggles
 * the tool, setting M_GamePlay's selected tool and game state and returning sibling buttons to
 * rest. Supply animations end in ResetAnimation, and Update forces that reset on a timer for three
 * tool types.
 */
using UnityEngine;
using System.Collections;

using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Spine.Unity;

public class ToolManager : MonoBehaviour {
	private SkeletonAnimation m_animation;
	private Transform m_transform;

	/// <summary>
	/// Rest position captured in InitButtonTool; activation raises the button 120 above it, and
	/// ReBackTool returns it there.
	/// </summary>
	private Vector2 m_origPos;
	private float m_origScale = 1f;
	/// <summary>
	/// Sorting order read in Start; while active the button draws 5 above it.
	/// </summary>
	private int m_origLayer;

	GameObject Text_Count;
	GameObject Button_Tool;

	M_Tool_Type m_toolType;


	MeshRenderer m_renderer;

	public GameObject m_ItemPark;

	//延时动画
	float waitTime = 0.2f;

	/// <summary>
	/// Next Spine track for supply animations; it grows on every call, so each one gets a new
	/// track.
	/// </summary>
	int index = 1;

	/// <summary>
	/// Countdown in seconds before Update forces a reset of a running supply animation.
	/// </summary>
	float time = 1.7f;

	/// <summary>
	/// 当前道具是否激活
	/// </summary>
	bool isActive = false;

	M_GamePlay m_gamePlay;

	GameObject m_ToolImage;
	Text m_ToolText;

	/// <summary>
	/// True while the guide loop plays. It stops Update-driven resets and is cleared by
	/// ResetAnimation or by activation.
	/// </summary>
	bool isGuiding = false;
	// Use this for initialization
	void Start () {

		//初始化组件

		m_animation = GetComponent<SkeletonAnimation>();
		// Clicks on the "Button" child are routed to OnButtonClick.
		Button_Tool = transform.FindChild("Button").gameObject;
		addListener(Button_Tool);

		m_renderer = GetComponent<MeshRenderer>();
		m_origLayer = m_renderer.sortingOrder;

		m_gamePlay = M_GamePlay.Instance;

	}

    private void Update()
    {
        // Only magic cap, fly broom and hammer supply animations are timed here; hand and mirror
        // rely on the end callback.
        if (m_animation.AnimationName == M_Functions.Tool_MagicCap_Supply || m_animation.AnimationName == M_Functions.Tool_FlyBroom_Supply|| m_animation.AnimationName == M_Functions.Tool_Hammer_Supply)
        {
            // The count starts at 1.7 and drops by the frame time. Once it goes below zero, the
            // button resets and the count restarts.
            if (time < 0f)
            {
                //补充动画循环一次需要 1.8 s
                ResetAnimation(true);
                time = 1.7f;
            }
            else
            {
                time -= Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// 初始化道具加载动画
    /// </summary>
    public void InitButtonTool(M_Tool_Type m_type)
    {
		m_toolType = m_type;

		m_animation = GetComponent<SkeletonAnimation>();

		//关联一个动画结束时的回调函数
		m_animation.state.End += state_End;

		//设置初始数据
		m_transform = transform;
		// Captured before the 1500 offset below, so the slide-in tween ends at the layout
		// position.
		m_origPos = m_transform.localPosition;
		
		//获取数量文字
		Text_Count = m_transform.FindChild("suiliang_diban").FindChild("Text_Count").gameObject;

		// With m_origScale at 1 this restores the normal scale.
		m_transform.localScale = Vector2.one * m_origScale;
		m_transform.localPosition = m_origPos;

		//设置初始动画
		ResetAnimation(false);


		//移动到指定位置
		m_transform.localPosition = m_origPos + Vector2.right * 1500f;
		StartCoroutine(moveIn());

	}
	void state_End(Spine.AnimationState state, int trackIndex)
	{


		// The finished entry's text is matched against the supply animation names.
		string TrackName = state.GetCurrent(trackIndex).ToString();
		if(
			//魔法帽 补充
			TrackName== M_Functions.Tool_MagicCap_Supply
			//飞帚 补充
			||TrackName== M_Functions.Tool_FlyBroom_Supply
			//魔法锤子 补充
			||TrackName== M_Functions.Tool_Hammer_Supply
			//魔法手 补充
			||TrackName== M_Functions.Tool_Hand_Supply
			//魔法镜 补充
			||TrackName== M_Functions.Tool_Mirror_Supply
			)
		{

			ResetAnimation();
		}
	}



	/// <summary>
	/// Adds a 0.2 s delay for each threshold that the rest x exceeds, so buttons further right
	/// start later. For example, x = -300 passes three thresholds and waits 0.6 s, x = 0 waits 0.8
	/// s, and x = -900 starts at once.
	/// </summary>
	IEnumerator moveIn()
	{
		float posX = m_origPos.x;
		if(posX>-250f)
		{
			yield return new WaitForSeconds(waitTime);
		}
		if(posX>-450f)
		{
			yield return new WaitForSeconds(waitTime);
		}
		if(posX>-650f)
		{
			yield return new WaitForSeconds(waitTime);
		}
		if(posX>-850f)
		{
			yield return new WaitForSeconds(waitTime);
		}


		transform.DOLocalMove(m_origPos, 0.8f).SetEase(Ease.OutBack);
	}

	void addListener(GameObject m_obj)
	{
		EventTriggerListener.Get(m_obj).onClick2 = OnButtonClick;
	}

	void OnButtonClick(GameObject go,PointerEventData eventData)
	{
		// Clicks count only while playing or while a tool is in use.
		if(m_gamePlay.m_gameState!=M_GameState.playing&&
           m_gamePlay.m_gameState!=M_GameState.useTools)
		{
			return;
		}

		// During a level guide, the click counts only at the guided spot, using the mouse position
		// converted to world space.
		if(LevelManager.Instance.isGuiding)
		{
			if(!LevelManager.Instance.CheckGuidePos(Camera.main.ScreenToWorldPoint(Input.mousePosition)))
				return;
		}
		if(go == Button_Tool)
        {
			

			//首先播放按键音
			LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.UI_PushButton);

			//当前该道具为空时 显示获取跳出框
			if(M_GameData.getToolCount(m_toolType)<=0)
			{
				
				// With no stock left, this button is handed to the get-more panel together with
				// its type.
				GameObject m_ItemParkTemp=GameObject.Instantiate(m_ItemPark, Vector2.zero,Quaternion.identity) as GameObject;

				//更新显示
				m_ItemParkTemp.GetComponent<GetMoreTool>().InitItemPark(m_toolType,this);
			}
			//道具数量大于0
			else
			{
				//当前道具未激活
				if(!isActive)
				{
					
					isActive = true;


					string AnimationName=string.Empty;



					// Each tool type maps to its active loop; an unknown type leaves the name
					// empty and skips the state change.
					switch(m_toolType)
					{
					    case M_Tool_Type.Hammer:
						AnimationName = M_Functions.Tool_Hammer_Loop_Active;
						break;

					    case M_Tool_Type.FlyBroom:
						AnimationName = M_Functions.Tool_FlyBroom_Loop_Active;
						break;

					    case M_Tool_Type.MagicCap:
						AnimationName = M_Functions.Tool_MagicCap_Loop_Active;
						break;

					    case M_Tool_Type.ExchangeItems:
						AnimationName = M_Functions.Tool_Hand_Loop_Active;
						break;

					    case M_Tool_Type.ResetAllItems:
						AnimationName = M_Functions.Tool_Mirror_Loop_Active;
						break;

					    default:
						break;
					}


					if(AnimationName!=string.Empty)
					{
						//设置该道具为选中状态
						m_gamePlay.m_tool_Type = m_toolType;
						//设置游戏模式 为 道具使用状态
						m_gamePlay.m_gameState = M_GameState.useTools;

						m_animation.AnimationName = AnimationName;
						m_animation.loop = true;
						isGuiding =false;

						//置于上方
						m_renderer.sortingOrder = m_origLayer+5;
						//移动
						transform.DOLocalMoveY(m_origPos.y+120f,0.3f).SetEase(Ease.OutBack);
						//缩放
						transform.DOScale(m_origScale*1.2f,0.3f).SetEase(Ease.OutBack);
					}
				}
				//当前道具已激活
				else
				{
					isActive = false;

					//如果本次使用为 换手道具关闭 需要特殊操作
					if(m_toolType == M_Tool_Type.ExchangeItems)
					{
						//停止换手
						m_gamePlay.stopEchangeHand();
					}

					M_GamePlay.Instance.m_gameState = M_GameState.playing;

					ReBackTool();
					// Returning here skips the sibling reset, because turning a tool off leaves
					// the others as they are.
					return;
				}
			}

            //当前道具按下时,其它道具自动变回悬停时状态
            ToolManager[] alltools = m_transform.parent.GetComponentsInChildren<ToolManager>();

			for(int i = 0; i < alltools.Length; i++)
			{
				//除了当前道具
				if(alltools[i] != this)
				{
					alltools[i].ReBackTool();
				}
			}
		}
	}


	//恢复其他道具状态
	public void ReBackTool()
	{
		// m_renderer is set in Start, so this covers calls made before then.
		if(m_renderer != null)
		{
			m_renderer.sortingOrder = m_origLayer;
		}
		
		ResetAnimation();


		isActive = false;
		
		transform.DOLocalMoveY(m_origPos.y,0.3f).SetEase(Ease.OutBack);
		transform.DOScale(m_origScale,0.3f).SetEase(Ease.OutBack);


	}

	/// <summary>
	/// 重新补充道具
	/// </summary>
	public void ReFillTool()
	{
		string AnimName=string.Empty;


		switch(m_toolType)
		{
		case M_Tool_Type.Hammer:
			AnimName = M_Functions.Tool_Hammer_Supply;
			break;
			
		case M_Tool_Type.FlyBroom:
			AnimName = M_Functions.Tool_FlyBroom_Supply;
			break;
			
		case M_Tool_Type.MagicCap:
			AnimName = M_Functions.Tool_MagicCap_Supply;
			break;
			
		case M_Tool_Type.ExchangeItems:
			AnimName = M_Functions.Tool_Hand_Supply;
			break;
			
		case M_Tool_Type.ResetAllItems:
			AnimName = M_Functions.Tool_Mirror_Supply;
			break;
			
		default:
			break;
		}
		if(AnimName!=string.Empty)
		{

			// Putting each supply animation on a fresh track plays it over the base loop.
			m_animation.state.SetAnimation(index++, AnimName, false);
		}
	}

	IEnumerator playAnimation(string AnimName,bool isLoop)
	{
		yield return 0;

		m_animation.state.SetAnimation(index++, AnimName, isLoop);
	}

	//重设动画 跟数量有关
	private void ResetAnimation(bool isUpdate=false)
	{
        // Timed resets from Update are skipped while guiding; direct calls still reset.
        if (isUpdate && isGuiding)
            return;
        // A count of zero or less counts as empty and hides the number label.
        bool isEmpty = M_GameData.getToolCount(m_toolType)<=0?true:false;

		//空时
		if(isEmpty)
		{
			Text_Count.SetActive(false);
		}
		//非空
		else
		{
			Text_Count.SetActive(true);
			Text_Count.GetComponent<Text>().text = M_GameData.getToolCount(m_toolType).ToString();
		}
		
		string AnimName=string.Empty;
		
		
		switch(m_toolType)
		{
		case M_Tool_Type.Hammer:
			if(isEmpty)
			{
				AnimName = M_Functions.Tool_Hammer_Loop_Empty;
			}
			else
			{
				AnimName = M_Functions.Tool_Hammer_Loop_Normal;
			}
			break;
			
		case M_Tool_Type.FlyBroom:

			if(isEmpty)
			{
				AnimName = M_Functions.Tool_FlyBroom_Loop_Empty;
			}
			else
			{
				AnimName = M_Functions.Tool_FlyBroom_Loop_Normal;
			}
			break;
			
		case M_Tool_Type.MagicCap:

			if(isEmpty)
			{
				AnimName = M_Functions.Tool_MagicCap_Loop_Empty;
			}
			else
			{
				AnimName = M_Functions.Tool_MagicCap_Loop_Normal;
			}
			break;
			
		case M_Tool_Type.ExchangeItems:

			if(isEmpty)
			{
				AnimName = M_Functions.Tool_Hand_Loop_Empty;
			}
			else
			{
				AnimName = M_Functions.Tool_Hand_Loop_Normal;
			}
			break;
			
		case M_Tool_Type.ResetAllItems:

			if(isEmpty)
			{
				AnimName = M_Functions.Tool_Mirror_Loop_Empty;
			}
			else
			{
				AnimName = M_Functions.Tool_Mirror_Loop_Normal;
			}
			break;
			
		default:
			break;
		}
		if(AnimName!=string.Empty)
		{
			m_animation.AnimationName = AnimName;
			m_animation.loop = true;
			
			// Any successful reset ends guide mode.
			isGuiding =false;
		}
	}

	/// <summary>
	/// 引导这个东西
	/// </summary>
	public void GuideThisTool()
	{
		string AnimName=string.Empty;
		
		
		switch(m_toolType)
		{
		case M_Tool_Type.Hammer:
			AnimName = M_Functions.Tool_Hammer_Loop_Guide;
			break;
			
		case M_Tool_Type.FlyBroom:
			AnimName = M_Functions.Tool_FlyBroom_Loop_Guide;
			break;
			
		case M_Tool_Type.MagicCap:
			AnimName = M_Functions.Tool_MagicCap_Loop_Guide;
			break;
			
		case M_Tool_Type.ExchangeItems:
			AnimName = M_Functions.Tool_Hand_Loop_Guide;
			break;
			
		case M_Tool_Type.ResetAllItems:
			AnimName = M_Functions.Tool_Mirror_Loop_Guide;
			break;
			
		default:
			break;
		}
		if(AnimName!=string.Empty)
		{
			m_animation.AnimationName = AnimName;
			m_animation.loop = true;


            isGuiding = true;

			// After 10 s the normal loop returns, unless a reset or activation has already cleared
			// isGuiding.
			Common_Expand.delayCall(this,()=>{

                //10秒后再恢复
                if(isGuiding)
                ResetAnimation();

			},10f);
		}
	}
}
