/*
 * Drives the in-level head HUD: the step counter, the score with its gray progress bar and tilting
 * bubble, three star markers, up to three collection targets, a two-slot college skill panel and a
 * video button. Start finds every widget by fixed child names under Scaler/Head and registers
 * itself on LevelManager, so the public setters (ResetCondition, setStars, setMaxScore, showScore
 * and others) depend on Start having run. showScore only sets targets, and Update then moves the
 * shown score and bar fill toward them each frame. Update also copies the positions of the visible
 * conditions into LevelManager every frame. addOwnCount ends the level once all three need counts
 * are met, and SetCollegeSkill keeps a separate collected count for each of two alternating
 * skills.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;

public partial class UIHeadManager : MonoBehaviour
{
   //初始化
   void Start()
   {
      // Every later lookup is relative to this Head transform, so a renamed node in the hierarchy
      // makes FindChild return null and breaks the rest of Start.
      m_transform = transform.FindChild("Scaler").FindChild("Head");
      m_levelManager = LevelManager.Instance;
      // Registers this instance on LevelManager so that level code can call back into the HUD.
      m_levelManager.m_UIHeadManager = this;

      // initUIHead reads m_transform and m_levelManager, so it must come after the two assignments
      // above.
      initUIHead();
      //获取条件子对象
      m_fullImage1 = m_transform.FindChild("ConditionFrame").FindChild("Condition1").FindChild("Full").GetComponent<Image>();
      m_fullImage2 = m_transform.FindChild("ConditionFrame").FindChild("Condition2").FindChild("Full").GetComponent<Image>();
      m_fullImage3 = m_transform.FindChild("ConditionFrame").FindChild("Condition3").FindChild("Full").GetComponent<Image>();
      m_needCountText1 = m_transform.FindChild("ConditionFrame").FindChild("Condition1").FindChild("NeedCount").GetComponent<Text>();
      m_needCountText2 = m_transform.FindChild("ConditionFrame").FindChild("Condition2").FindChild("NeedCount").GetComponent<Text>();
      m_needCountText3 = m_transform.FindChild("ConditionFrame").FindChild("Condition3").FindChild("NeedCount").GetComponent<Text>();

      //初始化背景灰色进度条
      m_BarGray = m_transform.FindChild("ProgressBar").FindChild("Bar_Gray").GetComponent<Image>();
      // Seeds the bar from m_GrayFillAmount so the bar starts at the same value Update will later
      // raise.
      m_BarGray.fillAmount = m_GrayFillAmount;
      m_Bubble = m_transform.FindChild("ProgressBar").FindChild("Bubble");
      // Update tests this cached GameObject's activeInHierarchy before it rotates or hides the
      // bubble.
      m_Bubble_Go = m_Bubble.gameObject;
      //初始化老板对象
      Img_Boss = m_transform.FindChild("Image_Boss").gameObject;
      m_BossBloodsTransform = Img_Boss.transform.FindChild("Bloods");

      // The coroutine reads the boss and college-skill mode flags only at the end of this frame,
      // not during Start.
      StartCoroutine(tryShowBoss());
      //初始化大学技能栏对象
      m_CollegeSkillPart = m_transform.FindChild("CollegeSkill").gameObject;
      m_Image_SkillMan = m_CollegeSkillPart.transform.FindChild("HeadImg").GetComponent<Image>();
      m_Text_SkillCollections = m_CollegeSkillPart.transform.FindChild("Collections").GetComponent<Text>();
      m_skillColletion = m_CollegeSkillPart.transform.FindChild("Image_Collection").gameObject;
      m_Image_SkillCollections = m_skillColletion.GetComponent<Image>();
      // Clicks on the skill panel are routed to OnButtonClick, which checks the clicked object
      // against m_CollegeSkillPart.
      addListener(m_CollegeSkillPart);
      m_Image_SkillType = m_CollegeSkillPart.transform.FindChild("SkillType").FindChild("SkillType_Image").GetComponent<Image>();

      // The _N panel shows the next skill; SetCollegeSkill fills it only when m_skillCount is
      // above one.
      m_CollegeSkillPart_N = m_transform.FindChild("CollegeSkill_N").gameObject;
      m_Image_SkillMan_N = m_CollegeSkillPart_N.transform.FindChild("HeadImg").GetComponent<Image>();
      m_Image_SkillCollections_N = m_CollegeSkillPart_N.transform.FindChild("Image_Collection").GetComponent<Image>();
      m_Image_SkillType_N = m_CollegeSkillPart_N.transform.FindChild("SkillType").FindChild("SkillType_Image").GetComponent<Image>();


      //初始化连环模式的积分
      m_ChallengeScore = m_transform.FindChild("ProgressBar").FindChild("Text_Score").gameObject;
      m_Text_Score = m_ChallengeScore.GetComponent<Text>();
      m_VideoButton = m_transform.FindChild("Video").gameObject;
      addListener(m_VideoButton);
      // The video button is registered for clicks first, then hidden.
      m_VideoButton.SetActive(false);

      // The Spine character stays hidden until changeStep reaches exactly five steps.
      _jokerAni.gameObject.SetActive(false);
   }

   private void TryShowAdsButton()
   {
   }
   public void CloseAdsButton()
   {
      IsAdsPlayed = true;
      TryShowAdsButton();
   }

   //替换某些程序化出来的属性
   public void initColor()
   {
      // Boss mode is checked first, so when both flags are set only the boss head color applies
      // and the need-count texts keep their default color.
      if (m_levelManager.isModBoss)
      {
         m_transform.GetComponent<Image>().color = m_Color_Head_Boss;
      }
      else if (m_levelManager.isMod_Hard)
      {
         m_transform.GetComponent<Image>().color = m_Color_Head_Hard;
         m_transform.FindChild("ConditionFrame").FindChild("Condition1").FindChild("NeedCount").GetComponent<Text>().color = m_Color_NeedCount_Hard;
         m_transform.FindChild("ConditionFrame").FindChild("Condition2").FindChild("NeedCount").GetComponent<Text>().color = m_Color_NeedCount_Hard;
         m_transform.FindChild("ConditionFrame").FindChild("Condition3").FindChild("NeedCount").GetComponent<Text>().color = m_Color_NeedCount_Hard;
      }
   }


   //尝试显示Boss
   private IEnumerator tryShowBoss()
   {
      yield return new WaitForEndOfFrame();
      if (m_levelManager.isModBoss)
      {
         Img_Boss.SetActive(true);
         if (!m_levelManager.isMod_CollegeSkill)
         {
            // Adds 100 to the local x position each time this runs; Start launches the coroutine
            // once.
            Img_Boss.transform.localPosition += Vector3.right * 100;
         }
      }
      else
      {
         Img_Boss.SetActive(false);
      }
   }

   //每帧刷新灰色进度条
   void Update()
   {
      //如果需要变动积分
      if (isChangeScore)
      {
         // The step is scaled to the whole gap, so the count-up lasts about changeScoreTime
         // whatever its size. For example, changeCount 200, deltaTime 0.02 and changeScoreTime 0.4
         // give 200*0.02/0.4 = 10 points per frame; Max(1, …) keeps very small gaps moving after
         // the int cast truncates.
         addScore = Mathf.Max(1, (int)(changeCount * Time.deltaTime / changeScoreTime));
         m_Scores += addScore;
         // The test is strictly greater, so landing exactly on the target leaves counting on for
         // one more frame, which overshoots and is then clamped.
         if (m_Scores > newScores)
         {
            isChangeScore = false;
            m_Scores = newScores;//如果达到目标值，停止增加积分
         }
         m_ScoreText.text = m_Scores.ToString(); //刷新积分显示
         //如果灰色图没填充满，填充灰色图
         if (m_GrayFillAmount < 1)
         {
            // Fill uses the same rate: m_fillChange is spread over changeScoreTime seconds and
            // clamped at m_NewFillAmount.
            addFillAmount = m_fillChange * Time.deltaTime / changeScoreTime;
            m_GrayFillAmount += addFillAmount;
            if (m_GrayFillAmount > m_NewFillAmount)
            {
               m_GrayFillAmount = m_NewFillAmount;
            }
            m_BarGray.fillAmount = m_GrayFillAmount;
            // The bubble rotates only while the fill is between 0.03 and 0.9.
            if (m_Bubble_Go.activeInHierarchy && m_GrayFillAmount < 0.9f && m_GrayFillAmount > 0.03f)
            {
               // This maps fill linearly onto an angle: 0.03 gives -35 degrees and 0.9 gives
               // 0.87*120/0.87-35 = 85 degrees. A middle value such as 0.465 gives
               // 0.435*120/0.87-35 = 25 degrees.
               float m_angle = (m_GrayFillAmount - 0.03f) * 120 / 0.87f - 35;
               m_Bubble.localRotation = Quaternion.Euler(0, 0, m_angle);
            }
         }
         else
         {
            // This branch is reached only while a score change is running, so the bubble hides on
            // the first count-up frame after the fill reaches 1.
            if (m_Bubble_Go.activeInHierarchy)
            {
               m_Bubble_Go.SetActive(false);
            }
         }
      }
      // Runs every frame, whether or not the score is changing.
      updateCollectionPos();
   }

   private void updateCollectionPos()
   {
      // Caches the three condition transforms on the first call, so m_collectionGroup must be set
      // before the first Update.
      if (_conditionTrans == null)
      {
         _conditionTrans = new Transform[3];
         _conditionTrans[0] = m_collectionGroup.transform.FindChild("Condition1");
         _conditionTrans[1] = m_collectionGroup.transform.FindChild("Condition2");
         _conditionTrans[2] = m_collectionGroup.transform.FindChild("Condition3");
      }

      // A hidden condition is skipped, so LevelManager keeps the last position it saw for that
      // slot.
      if (_conditionTrans[0].gameObject.activeSelf)
      {
         m_levelManager.m_CollectionPos1 = _conditionTrans[0].position;
      }
      if (_conditionTrans[1].gameObject.activeSelf)
      {
         m_levelManager.m_CollectionPos2 = _conditionTrans[1].position;
      }
      if (_conditionTrans[2].gameObject.activeSelf)
      {
         m_levelManager.m_CollectionPos3 = _conditionTrans[2].position;
      }
   }


   //显示UI方法
   //初始化UIHead，显示目标、当前分数
   private void initUIHead()
   {
      // m_ScoreText is not looked up here or in Start, so it must already be assigned when Start
      // calls this.
      m_ScoreText.text = m_Scores.ToString();
      m_StepText = m_transform.FindChild("Step_Text").GetComponent<Text>();
      m_StepText.text = m_levelManager.getSteps().ToString();
      m_StepPos = m_transform.FindChild("Step_Text").position;
      // Shares the step label's world position with LevelManager.
      m_levelManager.m_StepPos = m_StepPos;
   }

   //设置连环模式UI
   public void initChallengeMod(int Score)
   {
      // Shows the Text_Score label under the progress bar, which is a different text from
      // m_ScoreText.
      m_ChallengeScore.SetActive(true);
      m_Text_Score.text = Score.ToString();
   }

   public void setStars(float[] starPos)
   {
      // Each star angle is 85 + (-105) * (1 - starPos[i]). A starPos of 1 gives 85 degrees, 0
      // gives -20, and 0.5 gives 32.5. starPos needs at least three entries.
      float startEnd = -105;
      // Resetting lightStar makes tryLightStars start again from the first star.
      lightStar = 0;
      for (int i = 0; i < 3; i++)
      {
         m_StartPos[i] = 1 - starPos[i];
         //根据位置设置星星角度
         m_StarGos[i].transform.localRotation = Quaternion.Euler(0, 0, 85 + startEnd * m_StartPos[i]);
         // In challenge mode only the first star stays visible.
         if (M_GameData.isChallengeMod && i > 0)
         {
            m_StarGos[i].SetActive(false);
         }
      }
   }

   //设置该关卡总的分数
   public void setMaxScore(int count)
   {
      // showScore and tryLightStars divide by this value, so it must be set before scores arrive.
      m_maxScore = count;
   }

   //增加积分，改变积分刷新状态
   public void showScore(int count)
   {
      // Once the victory popup exists, score updates are ignored.
      if (PopupManager_Victory._inst != null) return;
      newScores = count;
      // Only a rise starts the count-up animation, but newScores is stored and stars are checked
      // either way.
      if (newScores > m_Scores)
      {
         isChangeScore = true;
         changeScoreTime = 0.4f;
         changeCount = newScores - m_Scores;
         if (m_GrayFillAmount < 1)
         {
            // The target fill is the score share of m_maxScore, capped at 1. For example, 250 of
            // 1000 gives 0.25.
            if (newScores > m_maxScore)
            {
               m_NewFillAmount = 1;
            }
            else
            {
               m_NewFillAmount = ((newScores * 1f) / (m_maxScore));
            }
            // Stores the remaining distance, which Update spreads over changeScoreTime.
            m_fillChange = m_NewFillAmount - m_GrayFillAmount;
         }
      }
      // Runs even when the score did not rise.
      tryLightStars(newScores);
   }

   //判断当前分数是否达到星星分数，点亮并放缩
   private void tryLightStars(int newScores)
   {
      // Star i lights when score / m_maxScore reaches 1 - m_StartPos[i], which equals starPos[i].
      // The recursion can light several stars in one call: with starPos {0.3, 0.6, 0.9} and a
      // fraction of 0.7, stars 0 and 1 light and star 2 does not. lightStar < 3 keeps the array
      // index in range.
      if (lightStar < 3 && (newScores * 1f) / (m_maxScore) >= 1 - m_StartPos[lightStar])
      {
         LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.LightStar + (lightStar + 1));
         StartCoroutine(lightingAStar(lightStar));
         lightStar++;
         // The saved star count for the current map level is only ever raised, never lowered.
         if (lightStar > M_GameData.getLevelStar(M_GameData.getMapLevel()))//发送达到的星星显示
         {
            M_GameData.setLevelStar(M_GameData.getMapLevel(), lightStar);
         }
         // lightStar is at least 1 after the increment, so in challenge mode the recursion never
         // runs and each call lights at most one star.
         if (M_GameData.isChallengeMod && lightStar > 0)
         {
            return;
         }
         tryLightStars(newScores);
      }
   }

   /**
   * 点亮星星
   */
   IEnumerator lightingAStar(int n)
   {
      // Spawns the shine with the star's rotation, then parents it to the star at a fixed local
      // offset.
      var m_starAnimation = ScoreManager.Instance.LightingAUIStar(Vector2.zero, m_StarGos[n].transform.localRotation);
      m_starAnimation.transform.parent = m_StarGos[n].transform;
      m_starAnimation.transform.localPosition = new Vector2(18, -258);
      m_starAnimation.GetComponent<EvaluateAnim>().setShiningStar();
      // The lit sprite m_Stars[1] replaces the star image 0.1 seconds after the shine starts.
      yield return new WaitForSeconds(0.1f);
      m_StarGos[n].GetComponent<Image>().sprite = m_Stars[1];
   }

   //增加改变步数
   public void changeStep(int step)
   {
      //修正步数为负的问题
      if (step < 0)
      {
         // Negative step counts are shown as 0.
         step = 0;
      }
      m_StepText.text = step.ToString();
      if (step <= 5 && !M_GamePlay.Instance.isHarvest)
      {
         TryShowAdsButton();
      }
      //进入5步时的动画
      if (step == 5 && !M_GamePlay.Instance.isHarvest && StepLight == null)
      {
         LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Hint5);//最后5步
         _jokerAni.gameObject.SetActive(true);
         // Plays the "5moves" clip once on track 0 and hides the character when that entry's
         // Complete event fires.
         _jokerAni.state.SetAnimation(0, "5moves", false).Complete += (Spine.AnimationState state, int trackIndex, int loopCount) =>
         {
            _jokerAni.gameObject.SetActive(false);
         };
      }
   }

   //重置条件显示
   public void ResetCondition(int index, Sprite m_collectItem, Vector2 m_scale, Quaternion m_rotation, int NeedsCount, int OwnsCount)
   {
      // Any index other than 1 or 2 writes to slot 3.
      if (index == 1)
      {
         needCount1 = NeedsCount;
         ownCount1 = OwnsCount;
         m_fullImage1.enabled = false;
      }
      else if (index == 2)
      {
         needCount2 = NeedsCount;
         ownCount2 = OwnsCount;
         m_fullImage2.enabled = false;
      }
      else
      {
         needCount3 = NeedsCount;
         ownCount3 = OwnsCount;
         m_fullImage3.enabled = false;
      }

      // m_activeConditions holds no duplicates; its count is read by SetCollectionsPos.
      if (!m_activeConditions.Contains(m_transform.FindChild("ConditionFrame").FindChild("Condition" + index)))
      {
         m_activeConditions.Add(m_transform.FindChild("ConditionFrame").FindChild("Condition" + index));
      }

      m_transform.FindChild("ConditionFrame").FindChild("Condition" + index).FindChild("NeedItem").GetComponent<Image>().sprite = m_collectItem;
      m_transform.FindChild("ConditionFrame").FindChild("Condition" + index).FindChild("NeedItem").GetComponent<Image>().SetNativeSize();
      m_transform.FindChild("ConditionFrame").FindChild("Condition" + index).FindChild("NeedItem").localScale = m_scale;
      m_transform.FindChild("ConditionFrame").FindChild("Condition" + index).FindChild("NeedItem").localRotation = m_rotation;
      // The label reads own/need, for example "3/20".
      m_transform.FindChild("ConditionFrame").FindChild("Condition" + index).FindChild("NeedCount").GetComponent<Text>().text = OwnsCount + "/" + NeedsCount;
   }

   //隐藏条件显示
   public void hideCondition(int n)
   {
      // Hides slot n and every slot after it: n = 2 hides slots 2 and 3 and keeps slot 1. Any
      // other n does nothing.
      Transform conditions = m_transform.FindChild("ConditionFrame");
      switch (n)
      {
         case 1:
            conditions.FindChild("Condition1").gameObject.SetActive(false);
            conditions.FindChild("Condition2").gameObject.SetActive(false);
            conditions.FindChild("Condition3").gameObject.SetActive(false);
            break;
         case 2:
            conditions.FindChild("Condition2").gameObject.SetActive(false);
            conditions.FindChild("Condition3").gameObject.SetActive(false);
            break;
         case 3:
            conditions.FindChild("Condition3").gameObject.SetActive(false);
            break;
      }
   }

   //增加收集条件的数量
   public void addOwnCount(int index, int n)
   {
      string strOwnCount;
      // Slot 1 and slot 3 are matched explicitly, and every other index updates slot 2.
      if (index == 1)
      {
         ownCount1 += n;
         strOwnCount = ownCount1 + "/" + needCount1;
         // Reaching the need swaps the count text for the full icon and flags the slot full on
         // LevelManager. Nothing here reverses this.
         if (ownCount1 >= needCount1)
         {
            m_fullImage1.enabled = true;
            m_needCountText1.enabled = false;
            m_levelManager.isCollection1Full = true;
         }
      }
      else if (index == 3)
      {
         ownCount3 += n;
         strOwnCount = ownCount3 + "/" + needCount3;
         if (ownCount3 >= needCount3)
         {
            m_fullImage3.enabled = true;
            m_needCountText3.enabled = false;
            m_levelManager.isCollection3Full = true;
         }
      }
      else
      {
         ownCount2 += n;
         strOwnCount = ownCount2 + "/" + needCount2;
         if (ownCount2 >= needCount2)
         {
            m_fullImage2.enabled = true;
            m_needCountText2.enabled = false;
            m_levelManager.isCollection2Full = true;
         }
      }
      m_transform.FindChild("ConditionFrame").FindChild("Condition" + index).FindChild("NeedCount").GetComponent<Text>().text = strOwnCount;
      Animation anim = m_transform.FindChild("ConditionFrame").FindChild("Condition" + index).FindChild("NeedItem").GetComponent<Animation>();
      // Stopping first and zeroing normalizedTime makes the Punch2 clip restart from its start on
      // every collection, even mid-play.
      anim.Stop();
      anim.Play("Punch2");
      anim["Punch2"].normalizedTime = 0;
      anim.wrapMode = WrapMode.Once;
      // All three slots are checked together; a slot whose need is 0 passes this test.
      if (ownCount1 >= needCount1 && ownCount2 >= needCount2 && ownCount3 >= needCount3)
      {
         m_levelManager.EndLevel("Level Complete!", true);
      }

      float m_time = Time.time;
      // Each condition has one timestamp (index-1) and two effect slots (index*2-2 and index*2-1);
      // index 2 uses time slot 1 and effect slots 2 and 3. A new effect spawns only if 0.5 seconds
      // have passed and one of the two slots is null. Slots are only ever filled here.
      if (m_time - m_CollectTimes[index - 1] > 0.5f)
      {
         if (m_CollectEffects[index * 2 - 2] == null)
         {
            m_CollectEffects[index * 2 - 2] = CreateEffect(index);
            m_CollectTimes[index - 1] = m_time;
         }
         else if (m_CollectEffects[index * 2 - 1] == null)
         {
            m_CollectEffects[index * 2 - 1] = CreateEffect(index);
            m_CollectTimes[index - 1] = m_time;
         }
      }
   }

   //获取条目信息
   public M_Functions.LevelTarget GetLevelTarget(int n)
   {
      // An n outside 1 to 3 returns the default-constructed target.
      M_Functions.LevelTarget m_TempTarget = new M_Functions.LevelTarget();
      switch (n)
      {
         case 1:
            m_TempTarget.NeedCount = needCount1;
            m_TempTarget.OwnCount = ownCount1;
            m_TempTarget.m_TargetSprite = m_transform.FindChild("ConditionFrame").FindChild("Condition" + n).FindChild("NeedItem").GetComponent<Image>().sprite;
            m_TempTarget.ImageRotation = m_transform.FindChild("ConditionFrame").FindChild("Condition" + n).FindChild("NeedItem").localRotation;
            break;
         case 2:
            m_TempTarget.NeedCount = needCount2;
            m_TempTarget.OwnCount = ownCount2;
            m_TempTarget.m_TargetSprite = m_transform.FindChild("ConditionFrame").FindChild("Condition" + n).FindChild("NeedItem").GetComponent<Image>().sprite;
            m_TempTarget.ImageRotation = m_transform.FindChild("ConditionFrame").FindChild("Condition" + n).FindChild("NeedItem").localRotation;
            break;
         case 3:
            m_TempTarget.NeedCount = needCount3;
            m_TempTarget.OwnCount = ownCount3;
            m_TempTarget.m_TargetSprite = m_transform.FindChild("ConditionFrame").FindChild("Condition" + n).FindChild("NeedItem").GetComponent<Image>().sprite;
            m_TempTarget.ImageRotation = m_transform.FindChild("ConditionFrame").FindChild("Condition" + n).FindChild("NeedItem").localRotation;
            break;
      }
      return m_TempTarget;
   }

   private GameObject CreateEffect(int index)
   {
      // Random.Range with ints gives -20 to 19, added equally to x, y and z, plus 30 upward, so
      // bursts scatter diagonally above the condition.
      GameObject m_effect = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, m_transform.FindChild("ConditionFrame").FindChild("Condition" + index).position + Vector3.one * Random.Range(-20, 20) + Vector3.up * 30, Quaternion.identity).gameObject;
      m_effect.GetComponent<MultyExPlosionEffect>().setAnimation("MB");
      // Sorting order 220 places the effect's mesh relative to other renderers.
      m_effect.GetComponent<MeshRenderer>().sortingOrder = 220;
      return m_effect;
   }

   //返回最缺的条件，少到多0-没有,1-1,2-2,3-3
   public int FindLeakCollection()
   {
      // Picks the eligible slot with the lowest own/need ratio. A slot is eligible when its need
      // is non-zero and its collection type is above 0 and below Collections.Total. Slot 1 is
      // taken whenever it is eligible, even when already complete; later slots replace it only
      // with a strictly lower ratio. For ratios 0.5, 0.2 and 0.4 the result is 2. Returns 0 when
      // no slot qualifies.
      int index = 0;
      float rate = 1;
      if (needCount1 != 0 && m_levelManager.m_Collection1 > 0 && m_levelManager.m_Collection1 < Collections.Total)
      {
         index = 1;
         rate = ownCount1 * 1f / needCount1;
      }
      if (needCount2 != 0 && m_levelManager.m_Collection2 > 0 && m_levelManager.m_Collection2 < Collections.Total && rate > ownCount2 * 1f / needCount2)
      {
         rate = ownCount2 * 1f / needCount2;
         index = 2;
      }
      if (needCount3 != 0 && m_levelManager.m_Collection3 > 0 && m_levelManager.m_Collection3 < Collections.Total && rate > ownCount3 * 1f / needCount3)
      {
         index = 3;
      }
      return index;
   }

   //当大部分条件已经完成时，进入简单模式
   public bool isReadyToEasyMode()
   {
      bool isReady = false;
      // All three rates must exceed 0.6; an unused slot (need 0) counts as rate 1.
      if (CollectRate(1) > 0.6f && CollectRate(2) > 0.6f && CollectRate(3) > 0.6f)
      {
         isReady = true;
      }
      return isReady;
   }

   /// <summary>
   /// A slot with need 0 reports 1, and an n outside 1 to 3 reports 0.
   /// </summary>
   public float CollectRate(int n)
   {
      float rate = 0;
      switch (n)
      {
         case 1:
            rate = needCount1 == 0 ? 1 : ownCount1 * 1f / needCount1;
            break;
         case 2:
            rate = needCount2 == 0 ? 1 : ownCount2 * 1f / needCount2;
            break;
         case 3:
            rate = needCount3 == 0 ? 1 : ownCount3 * 1f / needCount3;
            break;
      }
      return rate;
   }
   //大学主题UI方案
   public void SetCollegeSkillCount(int n)
   {
      // m_skillCount decides whether SetCollegeSkill fills any icons and whether clicks can switch
      // skills.
      m_skillCount = n;
   }
   //设置人物头像
   private void LoadSkillSprite(Sprite m_sprite)
   {
      m_Sprite_Skill = m_sprite;
      m_Image_SkillMan.sprite = m_Sprite_Skill;
      // The loading placeholder is destroyed once the main skill sprite is set.
      if (m_LoadingImage != null)
      {
         Destroy(m_LoadingImage);
      }
   }
   //设置人物头像
   private void LoadSkillSprite_N(Sprite m_sprite)
   {
      m_Sprite_Skill_N = m_sprite;
      m_Image_SkillMan_N.sprite = m_Sprite_Skill_N;
   }
   //设置当前技能
   public void SetCollegeSkill(M_CollegeSkill m_skill, M_CollegeSkill m_skill_N)
   {
      //*******************临时方案，加载3D模型
      m_skillManager.InitSkill(m_skill);
      // With no skills the method stops after the skill manager init, so no icons change.
      if (m_skillCount < 1)
         return;
      // The next-skill panel is only filled when there is more than one skill; otherwise m_skill_N
      // is not read.
      if (m_skillCount > 1)
      {
         //加载UI右侧下一个技能
         m_Image_SkillType_N.sprite = m_SkillIcons[(int)m_skill_N.Index];
         m_Image_SkillType_N.SetNativeSize();
         // An index of 0 means the collection has no sprite mapping, so the current sprite is
         // kept.
         int n = CheckCollegeCollectionIndex(m_skill_N.Collections);
         if (n != 0)
         {
            m_Image_SkillCollections_N.sprite = m_levelManager.m_Needs[n];
            m_Image_SkillCollections_N.SetNativeSize();
         }
      }

      //加载UI左边当前技能图标
      if (m_ActiveSkill == null)
      {
         // Setting this on the first call means the change check below does not fire for the
         // initial skill.
         m_ActiveSkill = m_skill;
      }
      M_CollegeSkillIndex m_index = m_skill.Index;
      // Ness turns on LevelManager's bless mode; nothing here turns it off.
      if (m_index == M_CollegeSkillIndex.Ness)
      {
         m_levelManager.isModBless = true;
      }
      m_Image_SkillType.sprite = m_SkillIcons[(int)m_skill.Index];
      m_Image_SkillType.SetNativeSize();
      int m_Collection = CheckCollegeCollectionIndex(m_skill.Collections);
      if (m_Collection != 0)
      {
         m_Image_SkillCollections.sprite = m_levelManager.m_Needs[m_Collection];
         m_Image_SkillCollections.SetNativeSize();
      }
      //判断技能是否换了
      m_skillCollectionNeeds = m_skill.NeedCount;
      // This is a reference comparison. On a change, isSkill1 flips and the counts rotate. When it
      // becomes true, the current count is saved into Have2 and Have1 is restored; when it becomes
      // false, the reverse happens. This gives each of two alternating skills its own progress.
      if (m_ActiveSkill != m_skill)
      {
         m_ActiveSkill = m_skill;
         isSkill1 = !isSkill1;
         if (isSkill1)
         {
            m_skillCollectionHave2 = m_skillCollectionHave;
            m_skillCollectionHave = m_skillCollectionHave1;
         }
         else
         {
            m_skillCollectionHave1 = m_skillCollectionHave;
            m_skillCollectionHave = m_skillCollectionHave2;
         }
      }
      RefreshCollections();
   }
   //判断技能进度条的图片
   private int CheckCollegeCollectionIndex(Collections m_C_Collection)
   {
      // Maps a collection type to an index into LevelManager.m_Needs; any type not listed gives 0,
      // which callers treat as no sprite.
      int index = 0;
      switch (m_C_Collection)
      {
         case Collections.Item_B:
            index = 2;
            break;
         case Collections.Item_G:
            index = 3;
            break;
         case Collections.Item_O:
            index = 4;
            break;
         case Collections.Item_R:
            index = 5;
            break;
         case Collections.Item_V:
            index = 6;
            break;
         case Collections.Item_Y:
            index = 7;
            break;
         case Collections.Specail_B:
            index = 8;
            break;
         case Collections.Specail_P:
            index = 9;
            break;
         case Collections.Book:
            index = 11;
            break;
         case Collections.Item_Bless:
            index = 12;
            break;
      }
      return index;
   }
   //刷新条目显示文字
   private void RefreshCollections()
   {
      m_Text_SkillCollections.text = m_skillCollectionHave + "/" + m_skillCollectionNeeds;
   }
   //获取棋盘收集
   public void AddCollegeCollection(int n)
   {
      //在这里加载调用3D人物的技能
      m_skillManager.AddCollegeCollection(n);
      // n may be negative, as LaunchSkill passes, and the same value is forwarded to the skill
      // manager.
      m_skillCollectionHave += n;
      RefreshCollections();
      // The scale is reset and any running tween is killed before PunchScale starts a new one, so
      // fast collections restart the animation cleanly.
      m_skillColletion.transform.localScale = Vector2.one * 0.55f;
      m_skillColletion.transform.DOKill();
      StartCoroutine(PunchScale(m_skillColletion));
   }
   //获取技能所需的全部收集
   public void SetCollegeCollectionFull()
   {
      // Adds the full need on top of whatever is already held.
      AddCollegeCollection(m_skillCollectionNeeds);
   }
   //发动技能
   public void LaunchSkill()
   {
      // The cost is paid through AddCollegeCollection with a negative amount, so the skill manager
      // also receives the deduction and the icon animates.
      if (m_skillCollectionHave >= m_skillCollectionNeeds)
      {
         AddCollegeCollection(-m_skillCollectionNeeds);
         RefreshCollections();
      }
   }
   //判断技能是否完成
   public bool isSkillReady()
   {
      // The skill is ready when held >= needed, so a need of 0 is always ready.
      if (m_skillCollectionNeeds > m_skillCollectionHave)
         return false;
      return true;
   }
   //技能按钮监听
   void addListener(GameObject m_obj)
   {
      // The handler is assigned, not added, so it replaces any earlier onClick on that object.
      EventTriggerListener.Get(m_obj).onClick = this.OnButtonClick;
   }
   //按钮点击
   private void OnButtonClick(GameObject go)
   {
      //切换大学技能按钮
      if (go == m_CollegeSkillPart)
      {
         // The click effect spawns on every click of the panel, even with a single skill.
         GameObject m_effect = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, go.transform.position, Quaternion.identity).gameObject;
         m_effect.GetComponent<MultyExPlosionEffect>().setAnimation("JN_DJ");
         m_effect.GetComponent<MeshRenderer>().sortingOrder = 500;
         if (m_skillCount > 1)
         {
            m_CollegeSkillPart.transform.localScale = Vector2.one;
            m_CollegeSkillPart.transform.DOKill();
            StartCoroutine(PunchScale(m_CollegeSkillPart));
            // Portraits change only if LevelManager accepts the exchange.
            if (m_levelManager.ExchangeCollegeSkill())
            {
               // If the main image shows the current sprite and a next sprite exists, the two are
               // swapped. Otherwise the main image's sprite moves to the next slot and the current
               // sprite returns to the main image.
               if (m_Image_SkillMan.sprite == m_Sprite_Skill && m_Sprite_Skill_N != null)
               {
                  m_Image_SkillMan_N.sprite = m_Sprite_Skill;
                  m_Image_SkillMan.sprite = m_Sprite_Skill_N;
               }
               else if (m_Sprite_Skill != null)
               {
                  m_Image_SkillMan_N.sprite = m_Image_SkillMan.sprite;
                  m_Image_SkillMan.sprite = m_Sprite_Skill;
               }
            }
         }
      }
      //广告按钮
      else if (go == m_VideoButton)
      {
         // Nothing happens unless a video ad is reported available.
         if (Glb<Aux_UnityAndroid>.Inst.hasAdVideo(true))
         {
            /**
            * 设置延时
            */
            var c_delayTime = Vals.Inst._adsVideoAwardDelay;
            // Returns without showing when Common_Expand.isTimeLock reports the "ads" key locked
            // for c_delayTime.
            if (Common_Expand.isTimeLock("ads", c_delayTime)) return;
            /**
            * 延时执行奖励
            */
            var c_hasAwarded = false;
            // The captured c_hasAwarded flag makes AdsAddStep run at most once, even if both
            // callbacks end up calling this.
            System.Action c_endFunc = delegate
            {
               if (c_hasAwarded) return;
               LevelManager.Instance.AdsAddStep();
               c_hasAwarded = true;
            };
            System.Action c_actionEndFunc = delegate
            {
               // Calls the award after c_delayTime instead of at once.
               this.delayCall(c_endFunc, c_delayTime);
            };
            // Both callbacks lead to c_endFunc, one directly and one after the delay, and the flag
            // keeps the reward single.
            Glb<Aux_UnityAndroid>.Inst.showAdVideo(c_actionEndFunc, c_endFunc, null);
            Glb<Aux_UnityAndroid>.Inst.umengEvent_Count(M_Functions.Event_Count_Ads_Inlevel);
         }
      }
   }

   private IEnumerator PunchScale(GameObject m_Go)
   {
      // Waits one frame so the caller's scale reset and DOKill take effect before the new tween
      // starts.
      yield return 0;
      // Tweens to a uniform scale of 0.8 over one second.
      m_Go.transform.DOScale(0.8f, 1);
   }

   public void SetCollectionsPos(bool isMod_CollegeSkill)
   {
      Vector2 CollectionPos1_One;
      Vector2 CollectionPos2_One;
      Vector2 CollectionPos3_One;

      Vector2 CollectionPos1_Two;
      Vector2 CollectionPos2_Two;

      if (isMod_CollegeSkill)
      {
         CollectionPos1_One = new Vector2(-260, 0);//-260
         CollectionPos2_One = new Vector2(20, 0);//20
         CollectionPos3_One = new Vector2(300, 0);//300

         CollectionPos1_Two = new Vector2(-150, 0);//-150
         CollectionPos2_Two = new Vector2(190, 0);//190
      }
      else
      {
         CollectionPos1_One = new Vector2(-190, 0);//-190
         CollectionPos2_One = new Vector2(160, 0);//160
         CollectionPos3_One = new Vector2(510, 0);//510

         CollectionPos1_Two = new Vector2(-90, 0);//-90
         CollectionPos2_Two = new Vector2(300, 0);//300
      }

      ArrayList CollectionPosArray = new ArrayList();
      CollectionPosArray.Add(CollectionPos1_One);
      CollectionPosArray.Add(CollectionPos2_One);
      CollectionPosArray.Add(CollectionPos3_One);
      CollectionPosArray.Add(CollectionPos1_Two);
      CollectionPosArray.Add(CollectionPos2_Two);
      int index = 0;
      switch (m_activeConditions.Count)
      {
         case 1:
            index = 1;
            break;
         case 2:
            index = 3;
            break;
         default:
            break;
      }

      // Writes all three condition world positions to LevelManager, whatever their active state.
      // Update later refreshes only the active ones.
      m_levelManager.m_CollectionPos1 = m_collectionGroup.transform.FindChild("Condition1").position;
      m_levelManager.m_CollectionPos2 = m_collectionGroup.transform.FindChild("Condition2").position;
      m_levelManager.m_CollectionPos3 = m_collectionGroup.transform.FindChild("Condition3").position;
   }

   public void ChangeCollectionPos(bool IsSpread)
   {
      // The string overload of StopCoroutine only stops coroutines started by name, which is why
      // the next line also starts it by name. A new call cancels a spread still in progress.
      StopCoroutine("_CollectionPosSpread");
      StartCoroutine("_CollectionPosSpread", IsSpread);
   }

   private IEnumerator _CollectionPosSpread(bool IsSpread)
   {
      if (!IsSpread)
      {
         // Collapsing waits 0.3 seconds before moving; spreading starts at once.
         yield return new WaitForSeconds(0.3f);
      }
      // If BoolToInt gives 1 for true and 0 for false, spreading aims for right padding 150 at
      // -500 per second and collapsing aims for 350 at +500 per second. The 200-unit difference
      // then takes about 0.4 seconds.
      int finalRight = 150 + M_Functions.BoolToInt(!IsSpread) * 200;
      float nowRight = m_collectionGroup.padding.right;
      float speed = -((M_Functions.BoolToInt(IsSpread) * 2) - 1) * 200 / 0.4f;
      // The loop direction follows IsSpread: it shrinks while above the target when spreading and
      // grows while below it when collapsing.
      while (IsSpread ? nowRight > finalRight : nowRight < finalRight)
      {
         nowRight += speed * Time.deltaTime;
         // Overshoot is clamped to the target so the loop ends exactly on finalRight.
         if (IsSpread ? nowRight < finalRight : nowRight > finalRight)
         {
            nowRight = finalRight;
         }
         m_collectionGroup.padding.right = (int)nowRight;
         if (m_rects == null)
         {
            // Child rects are captured once, on the first run, and reused on later runs.
            m_rects = m_collectionGroup.GetComponentsInChildren<RectTransform>();
         }
         for (int i = 0, max = m_rects.Length; i < max; i++)
         {
            // Marking every child for rebuild makes the layout group apply the new padding on this
            // frame.
            LayoutRebuilder.MarkLayoutForRebuild(m_rects[i]);
         }
         yield return null;
      }
   }

   public void StartLaunchSkill()
   {
      // Forwards the launch to the skill manager; this class keeps no state of its own for it.
      m_skillManager.StartLaunchSkill();
   }
}
