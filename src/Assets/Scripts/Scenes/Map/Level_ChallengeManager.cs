/*
 * Fills a level's challenge panel on the map. initLevel caches the panel's child objects and
 * registers click listeners, then calls InitChallengeInfo and InitRankInfo. InitChallengeInfo
 * reads the level's winner from M_GameData and paints the winner plate in locked, empty or college
 * colours. InitRankInfo chooses a window of friend scores around the player's rank and spawns one
 * FriendInRank prefab per entry. WinnerChange and WinnerDance replay the winner plate with the
 * player's own name and score, using a DOTween bounce and a looping animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG;
using DG.Tweening;

public class Level_ChallengeManager : MonoBehaviour {

	public Transform m_transform;

	public GameObject Challenge_Popup;//挑战Popup
	
	public GameObject LoadingImg;//载入图标

	public GameObject FriendInRank;//Friend在排行榜中Prefeb

	private GameObject Friends;//好友竞技面板（排行榜中的整个界面）

	private GameObject Text_FriendsRank; //好友竞技面板的报错提示（当没有好友及第一次点击时的文字）

	private GameObject Text_Discribe;//良性格局竞技文字描述

	private GameObject Winner_Head;

	private GameObject Lock_Table;

	private GameObject NoWinner;

	private GameObject FB_icon;

	private GameObject ConnectFBButton;

	private GameObject Winner;

	private Transform m_friendsTrans;

	private bool isFBLogin;

	private Text WinnerName;

	private Text WinnerScore;

	private Text Text_FBButton;

	private Image Img_WinnerBg;

	private Image Img_WinnerTabel;

	private Image Img_Crown;

	/// <summary>
	/// Holds loading-indicator objects; changeHeadImg destroys the first one once a head image
	/// arrives.
	/// </summary>
	private ArrayList m_loadingImgs=new ArrayList();//Loading节点

	/// <summary>
	/// Winner data for m_level; its score of 0 means the level has no winner yet.
	/// </summary>
	private M_Functions.WinnerInfo m_winnerInfos;

	private int m_level;

	/// <summary>
	/// Each channel is a 0-255 value divided by 255f because Color takes floats from 0 to 1; alpha
	/// is left at its default of 1.
	/// </summary>
	private Color m_Color_Tools_P=new Color(215/255f,80/255f,156/255f); //Text_FriendsRank来自Friends材质的颜色

	private Color m_Color_Tools_N=new Color(118/255f,118/255f,118/255f);//Text_FriendsRank来自Friends材质的默认颜色

	private Color m_Color_Text_Winner_B=new Color(31/255f,103/255f,160/255f);//冠军信息的Text 颜色 哲学院

	private Color m_Color_Text_Winner_Y=new Color(149/255f,98/255f,44/255f);//冠军信息的Text 颜色 理学院

	private Color m_Color_Text_Winner_R=new Color(141/255f,36/255f,71/255f);//冠军信息的Text 颜色 经济学院

	private Color m_Color_Head_Bg_Lock=new Color(20/255f,83/255f,61/255f);//冠军头像背景 未解锁的颜色 

	private Color m_Color_Head_Bg_Empty=new Color(126/255f,11/255f,233/255f);//冠军头像背景 未有成绩的颜色 

	private Color m_Color_Head_Bg_Winner_B=new Color(2/255f,139/255f,255/255f);//冠军头像背景 有冠军哲学院的颜色

	private Color m_Color_Head_Bg_Winner_Y=new Color(255/255f,138/255f,0/255f);//冠军头像背景 有冠军理学院的颜色

	private Color m_Color_Head_Bg_Winner_R=new Color(218/255f,23/255f,78/255f);//冠军头像背景 有冠军经济学院的颜色

	private Color m_Color_HeadTable_Lock=new Color(33/255f,226/255f,96/255f);//冠军头像铭牌 未解锁的颜色 

	private Color m_Color_HeadTable_Empty=new Color(166/255f,103/255f,230/255f);//冠军头像铭牌 未有成绩的颜色 

	private Color m_Color_HeadTable_Winner_B=new Color(19/255f,248/255f,251/255f);//冠军头像铭牌 有冠军哲学院的颜色 

	private Color m_Color_HeadTable_Winner_R=new Color(254/255f,77/255f,206/255f);//冠军头像铭牌 有冠军经济学院的颜色 

	private Color m_Color_HeadTable_Winner_Y=new Color(238/255f,231/255f,29/255f);//冠军头像铭牌 有冠军理学院的颜色

	private void Start()
	{
	}

	/// <summary>
	/// 初始化竞技面板
	/// </summary>
	/// <param name="n">N.</param>
	public void initLevel(int n)
	{
		// m_level is stored first because InitChallengeInfo reads it rather than taking a
		// parameter.
		m_level=n;
		Winner=m_transform.FindChild ("WinnerInfo").gameObject;
		Img_WinnerTabel=Winner.GetComponent<Image>();
		Winner_Head=Winner.transform.FindChild("Winner_Head").gameObject;
		WinnerName=Winner_Head.transform.FindChild("Text_Name").GetComponent<Text>();
		WinnerScore=Winner_Head.transform.FindChild("Text_Score").GetComponent<Text>();	
		Lock_Table=Winner.transform.FindChild("Lock_table").gameObject;
		NoWinner=Winner.transform.FindChild("NoWinner").gameObject;
		Img_Crown=Winner.transform.FindChild("crown").GetComponent<Image>();
		Img_WinnerBg=Winner.transform.FindChild("Head_Bg").GetComponent<Image>();
		Friends=m_transform.FindChild("Background").FindChild("Friends").gameObject;
		Text_Discribe=m_transform.FindChild("Background").FindChild("Text_Discribe").gameObject;
		ConnectFBButton=m_transform.FindChild("ConnectFB").gameObject;
		FB_icon=ConnectFBButton.transform.FindChild("Image").gameObject;
		Text_FBButton=ConnectFBButton.transform.FindChild("Text").GetComponent<Text>();
		Text_FriendsRank=Friends.transform.FindChild ("Text_FriendsRank").gameObject;
		m_friendsTrans=Friends.transform.FindChild("Panel").FindChild("Rank").FindChild("Friends");
		addListener (Winner);
		addListener (ConnectFBButton);
		InitChallengeInfo ();
		InitRankInfo (n);
	}

	void InitRankInfo(int level)
	{
		// With no friends and no score on this level, the panel keeps its default text and nothing
		// is spawned.
		if (M_GameData.GetFriendCount () == 0 && M_GameData.GetLevelScore (level) == 0) {
			return;
		}
		ArrayList Score=M_GameData.GetFriendScoreInOrder(level);
		int mRank=M_GameData.GetPlayerRankInLevel(level);
		int count=Score.Count;
		ArrayList mscore=new ArrayList();
		//mscore为要显示的Rank，前5位后n，或显示全部；
		if(count<6)//1号位到count
		{
			mscore=Score;
		}
		else
		{
			if(mRank<=8)
			{
				for(int index=0,end=mRank+3;index<end && index<count;index++)
				{
					mscore.Add(Score[index]);
				}
			}
			if(mRank>8)
			{
				for(int x=0;x<5;x++)
				{//前五名；
					mscore.Add (Score[x]);
				}
				for(int j=(mRank-2)>5?(mRank-2):5,end=mRank+3;j<end && j<count;j++)
				{//当名次大于5的时候，9号④位开始显示
					mscore.Add(Score[j]);
				}
			}

		}
		int count2=mscore.Count;
		// A single entry is treated as having no friends to compare with, so the hint text stays
		// and nothing is spawned.
		if (count2 > 1) {
			Text_FriendsRank.SetActive (false);
		} else {//还没有好友
			return;
		}
		if(count2>=4)
		{
			// The content widens to fit its entries; for example, 7 entries give 100 + 300 × 7 =
			// 2200. Below 4 entries the prefab's own width is kept.
			m_friendsTrans.GetComponent<RectTransform>().sizeDelta=new Vector2(100+300*count2,310);
		}

		ArrayList mfriend = new ArrayList ();
		for (int i=0,end=count2; i<end; i++) {
			M_Functions.FriendLevelScore m = (M_Functions.FriendLevelScore)mscore [i];
			string id=m.FBID;
			// Copies the head image and name from an earlier entry with the same FBID, if one is
			// found in mfriend.
			for(int j=0,end2=mfriend.Count;j<end2;j++)
			{
				M_Functions.FriendLevelScore mF=(M_Functions.FriendLevelScore)mfriend[j];
				if(id==mF.FBID)
				{
					m.m_HeadImg=mF.m_HeadImg;
					m.Name=mF.Name;
					break;
				}
			}
			GameObject InRank=GameObject.Instantiate (FriendInRank,new Vector2 (0,0),Quaternion.identity) as GameObject;

			InRank.transform.parent = m_friendsTrans;
			// Entries sit 300 units apart starting at x = 200, matching the width set above.
			InRank.transform.localPosition=new Vector2(200+i*300,-26);
			InRank.transform.localScale=Vector2.one;

			InRank.GetComponent<RankFriendManager>().InitFriend(m);
		}
	}

	/// <summary>
	/// 拿冠军数据 刷新冠军面板
	/// </summary>
	public void InitChallengeInfo()
	{
		m_winnerInfos= M_GameData.getWinnerInfo (m_level);
		// If the college is not open, the plate shows lock colours and hides both the head and the
		// no-winner marker, leaving Lock_Table visible.
		if(!M_GameData.GetIsCollegeOpen())
		{//协议未签 显示未解锁头像等
			Img_WinnerTabel.color=m_Color_HeadTable_Lock;
			Img_Crown.color=m_Color_HeadTable_Lock;
			Img_WinnerBg.color=m_Color_Head_Bg_Lock;
			Winner_Head.SetActive (false);
			NoWinner.SetActive(false);
		}
		else{
			Lock_Table.SetActive(false);

			// A score of 0 means there is no winner: the head is hidden, NoWinner stays visible
			// and the empty colours are applied.
			if(m_winnerInfos.score==0)//=0 表示无冠军定义域
			{
				Winner_Head.SetActive(false);
				Img_WinnerTabel.color=m_Color_HeadTable_Empty;
				Img_Crown.color=m_Color_HeadTable_Empty;
			}
			else 
			{//有冠军显示冠军信息
				NoWinner.SetActive(false);
				switch (m_winnerInfos.College)
				{
				case M_CollegeName.Duggly:
					Img_WinnerTabel.color=m_Color_HeadTable_Winner_Y;
					Img_Crown.color=m_Color_HeadTable_Winner_Y;//设置冠军皇冠颜色
					Img_WinnerBg.color=m_Color_Head_Bg_Winner_Y;//设置冠军头像背景颜色
					WinnerName.color=m_Color_Text_Winner_Y;//设置冠军名字颜色
					WinnerScore.color=m_Color_Text_Winner_Y;
					break;
				case M_CollegeName.Hepathet:
					Img_WinnerTabel.color=m_Color_HeadTable_Winner_R;
					Img_Crown.color=m_Color_HeadTable_Winner_R;
					Img_WinnerBg.color=m_Color_Head_Bg_Winner_R;
					WinnerName.color=m_Color_Text_Winner_R;
					WinnerScore.color=m_Color_Text_Winner_R;
					break;
				case M_CollegeName.Kilysicy:
					Img_WinnerTabel.color=m_Color_HeadTable_Winner_B;
					Img_Crown.color=m_Color_HeadTable_Winner_B;
					Img_WinnerBg.color=m_Color_Head_Bg_Winner_B;
					WinnerName.color=m_Color_Text_Winner_B;
					WinnerScore.color=m_Color_Text_Winner_B;
					break;
				}
				WinnerName.text=m_winnerInfos.Name;//名字
				WinnerScore.text=M_Functions.commafy(m_winnerInfos.score);//分数
				// Uses the level's cached head sprite from MapSource when one has been loaded;
				// otherwise the prefab's default head image stays.
				if(MapSource.Instance!=null && MapSource.Instance.HeadImgs[m_level]!=null)
				{//让头像显示FBimg
					Winner_Head.GetComponent<Image>().sprite=MapSource.Instance.HeadImgs[m_level];
				} 
				
			}
		}
	}

	private void changeHeadImg(Sprite NewImg)
	{
		if (MapSource.Instance != null) {
			// Caches the sprite in MapSource under this level so that InitChallengeInfo can reuse
			// it for the panel later.
			MapSource.Instance.HeadImgs[m_level] = NewImg;
		}
		Winner_Head.GetComponent<Image> ().sprite = NewImg;
		if(m_loadingImgs.Count>0)
		{

			Destroy((GameObject)m_loadingImgs[0]);
		}

	}

	private void Update()
	{
	}

	/// <summary>
	/// 监听 UI【无连接FB，无冠军UI  切换为 有连接FB，有冠军UI】
	/// </summary>
	public void WinnerChange()
	{
		// Starts the bounce and shows the player's own name and current level score. Index 0 of
		// HeadImgs is used for the player's own head image.
		StartCoroutine (ItemEntrance ());
		Animation Winner_Ani5=Winner.transform.GetComponent<Animation>();
		Winner_Ani5.wrapMode=WrapMode.Once;
		WinnerName.text=M_GameData.GetUserName();//自己名字
		WinnerScore.text= LevelManager.Instance.m_scoreInLevel.ToString();//自己分数
		if(MapSource.Instance!=null && MapSource.Instance.HeadImgs[0]!=null)
		{//让自己头像显示FBimg
			Winner_Head.GetComponent<Image>().sprite=MapSource.Instance.HeadImgs[0];
		}
	}

	/// <summary>
	/// 播放五个表情跳动动画
	/// </summary>
	public void WinnerDance()
	{
		Animation Winner_Ani5=Winner.transform.GetComponent<Animation>();
		Winner_Ani5.Play("FiveMarchDance");//五个表情跳动动画
		Winner_Ani5.wrapMode=WrapMode.Loop;
		// Plays the looping dance at five times its normal speed.
		Winner_Ani5["FiveMarchDance"].normalizedSpeed=5f;
	}

	private void OnButtonClick(GameObject go)
	{
		// The challenge popup opens only when the college is open, so the locked plate does
		// nothing on tap.
		if(go==Winner && M_GameData.GetIsCollegeOpen())
		{//如果是冠军面板
			GameObject challengePopup=GameObject.Instantiate(Challenge_Popup,new Vector2(0,0),Quaternion.identity) as GameObject;//挑战面板
			challengePopup.GetComponent<ChallengeManager>().ChallengeLevel(m_level);
		}
		else if(go==ConnectFBButton)//如果是连接FB按钮
		{
		}
	}

	private void addListener(GameObject m_obj)
	{
		EventTriggerListener.Get(m_obj).onClick=OnButtonClick;
	}

	private IEnumerator ItemEntrance()
	{
		GameObject m_item=Winner;
		float time=0.3f;
		Transform m_ItemTrans=Winner.transform;
		Vector3 m_position=m_ItemTrans.position;
		
		// Takes 0.3 seconds in all for the bounce: rise 80 units toward the camera and scale to
		// 1.5 in 0.15 seconds, return in 0.18 seconds, then punch 40 units upward for 0.3 seconds.
		// Each wait matches its tween's duration so the stages run one after another.
		m_ItemTrans.DOMove (m_position+new Vector3(0,80,-50),time*0.5f,false).SetEase (Ease.OutSine);
		m_ItemTrans.DOScale (1.5f,time*0.5f).SetEase (Ease.OutSine);
		yield return new WaitForSeconds (time*0.5f);
		
		m_ItemTrans.DOMove (m_position,time*0.6f,false).SetEase (Ease.InSine);
		m_ItemTrans.DOScale(1f,time*0.6f).SetEase(Ease.InSine);
		yield return new WaitForSeconds(time*0.6f);
		
		m_ItemTrans.DOPunchPosition(new Vector3(0,40,0),time,10,1f);
		yield return new WaitForSeconds(time*1f);
		
	}
}
