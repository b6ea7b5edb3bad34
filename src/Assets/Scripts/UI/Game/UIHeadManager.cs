/*
 * Declares the state of the in-game header UI as fields, with no logic of its own: the score and
 * its change timing, star sprites and objects, three collection goals with need and own counts,
 * the boss step display, skill-collection widgets and fixed theme colors. Serialized private
 * fields and public arrays are filled in the Unity Inspector. The [HideInInspector] public fields
 * stay reachable from code but are hidden from the Inspector.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using Spine.Unity;
using Spine;

public partial class UIHeadManager : MonoBehaviour
{
   //标题
   private Transform m_transform;
   //等级管理器对象
   private LevelManager m_levelManager;
   //计分文本
   [SerializeField]
   private Text m_ScoreText;
   //当前分数
   private int m_Scores = 0;
   /// <summary>
   /// Kept beside m_Scores so two score values can be held at once; both start at 0.
   /// </summary>
   private int newScores = 0;
   //改变分数动画时间
   private bool isChangeScore;
   private float changeScoreTime = 0.4f;
   private int changeCount;
   //总的最高分
   private int m_maxScore = 3000;
   //星星
   public Sprite[] m_Stars;
   //技能类型图标
   public Sprite[] m_SkillIcons;
   //三星对象
   public GameObject[] m_StarGos;
   //各个三星显示的位置
   [HideInInspector]
   public float[] m_StartPos = new float[3];
   //亮了几颗星星
   [HideInInspector]
   public int lightStar = 0;

   /// <summary>
   /// [HideInInspector] hides this public field in the Inspector only, so other code can still read
   /// and assign it.
   /// </summary>
   [HideInInspector]
   public Collections m_Collection1;
   [HideInInspector]
   public Collections m_Collection2;
   [HideInInspector]
   public Collections m_Collection3;

   /// <summary>
   /// The need and own counters come in three pairs, one per m_Collection field, and all six start
   /// at 0.
   /// </summary>
   private int needCount1 = 0;
   private int needCount2 = 0;
   private int needCount3 = 0;
   private int ownCount3 = 0;
   private int ownCount1 = 0;
   private int ownCount2 = 0;
   //激活的条件的list
   private ArrayList m_activeConditions = new ArrayList();

   //完成收集时的亮图片
   private Image m_fullImage1;
   private Image m_fullImage2;
   private Image m_fullImage3;
   private Text m_needCountText1;
   private Text m_needCountText2;
   private Text m_needCountText3;

   private Image m_BarGray;
   private float m_GrayFillAmount;
   private float m_NewFillAmount;
   private float m_fillChange;
   //老板关卡的组件
   private GameObject Img_Boss;
   private Text m_StepText;
   private GameObject StepLight;

   public GameObject m_Hero;

   private GameObject m_LoadingImage;

   [HideInInspector]
   public Vector2 m_StepPos;
   //连环得分
   private Text m_Text_Score;
   private GameObject m_ChallengeScore;
   //老板关卡Bloods
   [HideInInspector]
   public Transform m_BossBloodsTransform;
   //技能收集的位置
   [HideInInspector]
   public Vector2 m_SkillCollectPos;
   //大学主题技能UI
   private GameObject m_CollegeSkillPart_N;
   private GameObject m_CollegeSkillPart;
   private Text m_Text_SkillCollections_N;
   private Text m_Text_SkillCollections;
   private Image m_Image_SkillMan;
   private Image m_Image_SkillMan_N;
   private Image m_Image_SkillType_N;
   private Image m_Image_SkillCollections_N;
   private Image m_Image_SkillType;
   private Image m_Image_SkillCollections;
   private GameObject m_skillColletion;
   private int m_skillCount = 0;
   /// <summary>
   /// Starts at 12, while the three have-counters below start at 0.
   /// </summary>
   private int m_skillCollectionNeeds = 12;
   private int m_skillCollectionHave = 0;
   private int m_skillCollectionHave1 = 0;
   private int m_skillCollectionHave2 = 0;
   private bool isSkill1 = true;
   private M_CollegeSkill m_ActiveSkill;

   //大学技能独立人头IMAGE
   private Sprite m_Sprite_Skill;
   private Sprite m_Sprite_Skill_N;
   private string m_SkillHeadID;
   private string m_SkillHeadID_N;
   private GameObject m_VideoButton;
   private bool IsAdsPlayed = false;
   private Transform m_Bubble;
   private GameObject m_Bubble_Go;

   /// <summary>
   /// [SerializeField] lets Unity store and show this private field, so the Spine SkeletonAnimation
   /// is assigned in the Inspector rather than in code.
   /// </summary>
   [SerializeField]
   private SkeletonAnimation _jokerAni;

   [SerializeField]
   private HorizontalLayoutGroup m_collectionGroup;
   [SerializeField]
   private SkillManManager m_skillManager;

   private int addScore;
   private float addFillAmount;
   private Transform[] _conditionTrans;
   private RectTransform[] m_rects;

   /// <summary>
   /// Unity's Color takes channels from 0 to 1, so each 0–255 value is divided by 255f; for
   /// example, 255f / 255f gives 1 and 15f / 255f gives about 0.059. The three-argument constructor
   /// leaves alpha at 1.
   /// </summary>
   private Color m_Color_NeedCount_Hard = new Color(253f / 255f, 251f / 255f, 208f / 255f);
   private Color m_Color_Bg_tag_Hard = new Color(209f / 255f, 15f / 255f, 88f / 255f);
   private Color m_Color_Moves_Hard = new Color(136f / 255f, 98f / 255f, 8f / 255f);
   private Color m_Color_Moves_Boss = new Color(138f / 255f, 31f / 255f, 79f / 255f);
   private Color m_Color_Step_Hard = new Color(255f / 255f, 230f / 255f, 22f / 255f);
   private Color m_Color_Step_Boss = new Color(255f / 255f, 107f / 255f, 222f / 255f);
   private Color m_Color_Head_Hard = new Color(168f / 255f, 102f / 255f, 54f / 255f);
   private Color m_Color_Head_Boss = new Color(168f / 255f, 34f / 255f, 94f / 255f);

   /// <summary>
   /// There are six effect slots against three collect times. Both arrays are allocated here, so
   /// their entries start as null and 0 until assigned.
   /// </summary>
   private GameObject[] m_CollectEffects = new GameObject[6];
   private float[] m_CollectTimes = new float[3];
}
