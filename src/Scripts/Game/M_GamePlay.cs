/*
 * Runs one level of a 9x9 match board. Start and initFloor build the floor, the stones and the
 * starting item layout. Update then drives a state machine held in m_gameState: waitToCheck →
 * checkAndChange → waitToCreateNew → waitToPlay → playing, with side states for five-match
 * lightning, tools, color bombs and the end-of-level harvest. A swipe becomes a tentative swap
 * that MarchManager validates. The explosion routines remove items and create special ones, and
 * CreateNewItems drops and spawns items to refill gaps. ItemPool and FloorPool are indexed
 * [column,row], and a cell's local position is (index - 4) * UnitScale, so index 4 is the board
 * centre. explosionCount is shared by every explosion coroutine, and refilling waits until it
 * falls back to zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;
using Spine.Unity;

public class M_GamePlay : MonoBehaviour
{
	/// <summary>
	/// Singleton handle assigned in Awake, so it points at the most recently awakened board.
	/// </summary>
	public static M_GamePlay Instance = null;
	/// <summary>
	/// Two floor tile prefabs; initFloor alternates them by the parity of column + row to make a
	/// checkerboard.
	/// </summary>
	public GameObject[] m_Floors;
	/// <summary>
	/// Special-item prefabs picked by index: 0 is attached as a four-match overlay, 1 is the five
	/// item, 2 the square item and 3 the cross item (see CreateFiveItem, CreateSquareItem and
	/// CreateCrossItem).
	/// </summary>
	public GameObject[] m_MultyItems;
	/// <summary>
	/// Index 0 is the collectable special item, 1 the dragon and 2 the 2x2 color bomb, as used by
	/// initItems, initFloor and CreateNewItems.
	/// </summary>
	public GameObject[] m_SpecialItems;
	/// <summary>
	/// Board obstacles by index: 0 and 2 are stones, 3 the gift block, 4 the bomb box and 5 the
	/// magic bottle.
	/// </summary>
	public GameObject[] m_Blocks ;
	public GameObject m_lightning;
	public GameObject m_LightningHarvest;
	public GameObject m_Tool;
	public GameObject m_PopupCanvas_Victory;
	public GameObject m_PopupCanvas_Victory_Challenge;
	public GameObject m_PopupCanvas_Fail;
	public GameObject m_PopupCanvas_Start;
	public GameObject LoadingCanvas;
	public GameObject BuyMoves;
	public GameObject m_Flag;
	[SerializeField] GameObject m_harvestFx;
	/// <summary>
	/// Flags read by Update and the explosion routines to gate per-turn level mechanics and
	/// harvest. Several are public, so their state is not owned by this class alone.
	/// </summary>
	[HideInInspector] public M_Tool_Type m_tool_Type;
	[HideInInspector] public bool isPendingSpace;
	[HideInInspector] public bool isCheckTags;
	[HideInInspector] public bool isExchangeMarch;
	[HideInInspector] public bool isSwapItem;
	[HideInInspector] public bool isHarvest;
	[HideInInspector] public bool isPrepareHarvest;
	[HideInInspector] public bool isReadyToHarvest;
	[HideInInspector] public bool isSquareMarchCheck;
	[HideInInspector] public bool isChangeBless;
	[HideInInspector] public bool isScoreched;
	[HideInInspector] public bool isGrassGrow;
	[HideInInspector] public bool isBombing;
	[HideInInspector] public bool isReadyToEvaluateCombos;


	/// <summary>
	/// Countdown that starts once no steps remain and nothing is flying. Crossing 0.1 forces one
	/// more refill pass, and going below 0 ends the level.
	/// </summary>
	[HideInInspector] public float gameoverWaitTime = 0.5f;
	/// <summary>
	/// Board units per cell. An index i maps to local coordinate (i - 4) * 160, so index 0 is -640
	/// and index 8 is 640.
	/// </summary>
	[HideInInspector] public float UnitScale = 160f;
	/// <summary>
	/// Drag distance a press must exceed before GetInput treats it as a swap. Start rescales it for
	/// short screens.
	/// </summary>
	[HideInInspector] public float SlideUnit = 80f;
	/// <summary>
	/// Shared countdown reused by waitToCheck, waitToCreateNew and waitToPlay. Each state writes
	/// its own starting value before switching.
	/// </summary>
	[HideInInspector] public float waitTime = 0.05f;
	#region SPEED
	/// <summary>
	/// Ring of 10 fall speeds. Update accelerates only the current slot, and ResetGameState and
	/// CreateNewItems move to the next slot and reseed it, so a new refill begins slower than the
	/// last one ended.
	/// </summary>
	int DropSpeedIndex;
	float LastSpeedChangeTime;
	float[] DropSpeeds = new float[10];
	float minDropSpeed = 300f;
	float maxDropSpeed = 2400f;
	/// <summary>
	/// Speed added per frame at 60 fps: Update multiplies by deltaTime * 60, so climbing from 300
	/// to 2400 takes about 52 frames.
	/// </summary>
	float acceleration = 40f;
	float dropTimeStandard = 0.12f;
	/// <summary>
	/// Wait between spawn waves in CreateNewItems. That method overwrites it from the current drop
	/// speed on every wave.
	/// </summary>
	float dropTimeUnit = 0.12f;
	#endregion
	/// <summary>
	/// Number of five-match lightning targets still unprocessed. doFiveMarchExpolosin sets it to
	/// the target count, each processed target lowers it by one, and Update waits for zero before
	/// exploding.
	/// </summary>
	int fiveMarchCount = 100;
	/// <summary>
	/// Items currently flying. Game-over and turn-start checks wait until this list is empty, and
	/// CheckTags never destroys its members.
	/// </summary>
	[HideInInspector] public System.Collections.ArrayList flyItems = new System.Collections.ArrayList();//存储在飞的元件。
	[HideInInspector] public MultyExPlosionEffect_5 m_multyExplosionEffect_5 = null;
	/// <summary>
	/// Floor squares per cell, [column,row]. Their CanMove and SquareState decide whether items may
	/// occupy, swap or fall through a cell.
	/// </summary>
	[HideInInspector] public SquareManager[,] FloorPool = new SquareManager[9,9];
	/// <summary>
	/// Live item per cell, [column,row]. A null entry means empty, and most methods null a cell as
	/// soon as its item is removed so the refill sees the gap.
	/// </summary>
	[HideInInspector] public GameObject[,] ItemPool = new GameObject[9,9];
	/// <summary>
	/// Starting layout as 1-based item indices, filled by initFloor and SetItemIndex and consumed
	/// by initItems. 0 means no random item for that cell.
	/// </summary>
	[HideInInspector] public int[,]ItemIndex = new int[9,9];
	/// <summary>
	/// Lowest playable cell of each column with a flag (InitFlag). A special collectable that lands
	/// or is swapped onto one of these cells is collected instead of staying on the board.
	/// </summary>
	[HideInInspector] public System.Collections.ArrayList m_DropPoses = new System.Collections.ArrayList();
	Transform m_transform;

	#region  TEMP_Originals
	/// <summary>
	/// Reused buffer of push terms. Each explosion clears it, adds terms with AddMoveTerms and
	/// hands it to MoveEffectManager.Explosion.
	/// </summary>
	System.Collections.ArrayList m_moveTerms = new System.Collections.ArrayList ();
	#endregion
	/// <summary>
	/// Smallest remaining bomb-box countdown seen in waitToPlay. At 1, the turn start waits for
	/// flying items to land before ticking the boxes.
	/// </summary>
	int MinBombStep = 5;	
	/// <summary>
	/// Color bombs still waiting for their colors to be cleared. CheckBombColorClean moves finished
	/// ones into m_BombStartList, and checkMatch fires them one at a time.
	/// </summary>
	List<ColorBombItem> m_ColorBombs = new List<ColorBombItem>();
	List<ColorBombItem> m_BombStartList = new List<ColorBombItem>();

	bool isCreazyCrashMod;

	bool isClick = false;
	bool isSlide = false;
	bool isReadyToHint = false;
	bool isReadyToStart = false;
	Vector2 currentPositionByPexil = Vector2.zero;//做标记，记录当前鼠标/手指点击的位置。---备用
	/// <summary>
	/// Cell under the press in centred coordinates (-4..4), not 0..8. SwapItemByIndex adds 4 before
	/// indexing the pools.
	/// </summary>
	[HideInInspector] public Vector2 currentPositionByIndex = Vector2.zero;//做标记，记录开始滑动前，点击的道具
	Vector2 targetPositionByPexil = Vector2.zero;
	[HideInInspector] public Vector2 targetPositionByIndex = Vector2.zero;
	[HideInInspector] public GameObject currentItem;
	GameObject targetItem;
	GameObject m_toolTarget;
	Vector2 m_toolTargetPos = new Vector2();
	[HideInInspector] public System.Collections.ArrayList m_toolDestryItem = new System.Collections.ArrayList ();
	System.Collections.ArrayList m_ExchangeItems = new System.Collections.ArrayList ();
	System.Collections.ArrayList m_ExchangePoses= new System.Collections.ArrayList ();
	/// <summary>
	/// The two swapped cells in 0..8 coordinates. Set before the match test and cleared again when
	/// the swap fails.
	/// </summary>
	[HideInInspector] public System.Collections.ArrayList m_SortExchange= new System.Collections.ArrayList (64);

	System.Collections.ArrayList m_preLoadPoses = new System.Collections.ArrayList();
	[HideInInspector]public bool isFirstCheck = true;
	[HideInInspector] public bool isFirstSwap = true;
	[HideInInspector] public bool isGrow = true;
	[HideInInspector] public bool isChangeBombPower = true;
	Vector3 touchSpeed = Vector3.zero;
	Vector2 moveDirection = Vector2.zero;//因为是沿着XY轴方向拖拽，所以原则上只有上下左右四个方向，但是找不到对应的scale，所以只能用四级变量表示拖拽方向。
	Vector2 lastPosition = Vector2.zero;//用于记录每一帧手指的位置。
	/// <summary>
	/// Every cell taking part in the current match. magicBottleClean and ColorBombStart add to it
	/// so those cells are not queued twice.
	/// </summary>
	[HideInInspector] public System.Collections.ArrayList m_wholeMarch = new System.Collections.ArrayList ();
	[HideInInspector] public System.Collections.ArrayList m_ItemPoint_FiveMarch = new System.Collections.ArrayList ();
	[HideInInspector] public System.Collections.ArrayList m_ItemPoint_CrossMarch = new System.Collections.ArrayList ();
	[HideInInspector] public System.Collections.ArrayList m_ItemPoint_FourMarchRow = new System.Collections.ArrayList ();
	[HideInInspector] public System.Collections.ArrayList m_ItemPoint_FourMarchColumn = new System.Collections.ArrayList ();
	[HideInInspector] public System.Collections.ArrayList m_ItemPoint_SquareMarch = new System.Collections.ArrayList ();
	/// <summary>
	/// Cells where a special item will be created. Removal code leaves these cells occupied, and
	/// creation code removes each entry once it is used.
	/// </summary>
	[HideInInspector] public System.Collections.ArrayList m_ItemPoint_All = new System.Collections.ArrayList ();

	bool isExhangeSuccess = false;
	bool isMarchSucces = false;
	bool isUseStep = false;

	/// <summary>
	/// Match groups from MarchManager, nested as group → pair list → pair → cell positions;
	/// doOrderExplosions walks these in order.
	/// </summary>
	[HideInInspector] 	public System.Collections.ArrayList m_AllOrderExplosionPairs = new System.Collections.ArrayList ();
	[HideInInspector] public System.Collections.ArrayList m_MultyExplosionList = new System.Collections.ArrayList ();
	[HideInInspector] public System.Collections.ArrayList m_MultyExplosionMarch = new System.Collections.ArrayList ();
	[HideInInspector] public int HarvestOrigCount = 0;
	System.Collections.ArrayList m_AllExplosionPairList= new System.Collections.ArrayList ();
	System.Collections.ArrayList m_AllExplosionPointInPairs= new System.Collections.ArrayList ();
	bool isFirstHarvest = true;
	bool isResetAllItems = false;
	System.Collections.ArrayList m_CheckPoses1050 = new System.Collections.ArrayList();

	[HideInInspector]public int soundCombo = 0;
	[HideInInspector]public int explosionCount = 0;
	
	[HideInInspector] public M_GameState m_gameState;
	bool isDoExplosion = false;
	MarchManager m_marchManager;
	MoveEffectManager m_moveEffectManager;
	LevelManager m_leveManager;
	bool isInFiveMarchExplosion = false;
	bool isFiveMarchMultyExplosion = false;
	[HideInInspector] public int FiveMarch2FourMarch;
	[HideInInspector] public M_ItemColor m_FiveMarchColor;
	[HideInInspector] public Vector2 m_BossCenter = new Vector2();
	[HideInInspector] public bool isCheckedPlaying;
	/// <summary>
	/// Items that doMultyExplosion has already detonated, so a bomb reached twice in one chain
	/// fires once.
	/// </summary>
	ArrayList m_ExploedItems = new ArrayList(32);
	[HideInInspector] public System.Collections.ArrayList m_FiveMarchMultyExploList = new System.Collections.ArrayList();

	/// <summary>
	/// Idle seconds before the first hint. After a hint is shown the wait becomes five times this
	/// value.
	/// </summary>
	float HintTime = 3f;
	float waitHintTime = 3f;
	float HintIntervalTime;
	bool isNewMoveCheck = false;
	int i,j;
	[HideInInspector] public bool isDoMagicBottleChean = false;
	bool isNewTurnMagic = true;
	[HideInInspector] public bool isToolMarch = false;
	[HideInInspector]public ToolAnimation m_FirtFingerAnim = null;
	ToolAnimation m_Tool_Anim;
	[HideInInspector]public M_ItemType m_typeCur;
	[HideInInspector]public M_ItemType m_typeTar;
	bool IsBossBeenHurt = false;
	bool isDeadBombing = false;
	System.Collections.ArrayList m_CleanItems = new System.Collections.ArrayList();
	/// <summary>
	/// Registers the singleton before any Start runs, so other components can use Instance during
	/// their own Start.
	/// </summary>
	void Awake ()
	{
		Instance = this;
		Vals._menuClickTimes = 0;
	}
	
	void Start ()
	{
        Glb<Aux_UnityAndroid>.Inst.hideAdNative();
		isScoreched = true;
		// Creates the loading canvas and immediately ends its loading display.
		GameObject scene = Instantiate (LoadingCanvas, Vector2.zero, Quaternion.identity)as GameObject;
		scene.GetComponent<LoadingManager> ().endLoading ();
		m_marchManager = MarchManager.Instance;
		m_moveEffectManager = MoveEffectManager.Instance;
		m_leveManager = LevelManager.Instance;
		m_gameState = M_GameState.start;
		m_transform = transform;
		// Widens the background by aspect ratio: 1.7777778 * width / height + 0.025. A 1080x1920
		// screen gives 1.0 + 0.025 = 1.025, and a 1080x2160 screen gives about 0.914.
		GameObject.Find ("GamePlayCanvas").transform.FindChild ("BackGround").localScale *= 1.7777778f / Screen.height * Screen.width + 0.025f;
		// Shrinks the drag threshold on screens shorter than 1920 px, with a floor of 50. A height
		// of 1280 gives 80 * 0.667 ≈ 53, 960 gives 40 which becomes 50, and 1920 or more keeps 80.
		SlideUnit = ((Screen.height / 1920f < 1) ? ((SlideUnit * Screen.height / 1920f > 50) ? SlideUnit * Screen.height / 1920f : 50) : SlideUnit);
		// Builds the floor over the next frames. initFloor sets isReadyToStart, and Update then
		// calls initItems while still in the start state.
		StartCoroutine (initFloor ());
		// Switches to the harder refill mode, in which CreateNewItems spawns the first two items
		// of each wave from one prefab, once this level has been lost the configured number of
		// times.
		if (M_GameData.GetLevelLoseTime () >= M_Functions.CreazyCrashLoseTime) {
			isCreazyCrashMod = true;
		}
        Glb<Aux_UnityAndroid>.Inst.umengEvent_Count(M_Functions.Event_Count_StartALevel);
    }

	void Update ()
	{
		// Accelerates the fall speed every frame until it reaches maxDropSpeed. DropSpeedIndex is
		// always wrapped below the ring length, so this check always passes.
		if (DropSpeedIndex < DropSpeeds.Length) {
			DropSpeeds [DropSpeedIndex] += acceleration * Time.deltaTime * 60f;
			if (DropSpeeds [DropSpeedIndex] > maxDropSpeed) {
				DropSpeeds [DropSpeedIndex] = maxDropSpeed;
			}
		}
		if (m_gameState == M_GameState.start) {
			if (isReadyToStart) {
				initItems ();
				isReadyToStart = false;
			}
		} else if (m_gameState == M_GameState.waitToCheck) {
			// Waits out waitTime (0.13 s after a good swap, 0 after a refill) before running the
			// match check.
			if (waitTime <= 0) {
				waitTime = 0;
				m_gameState = M_GameState.checkAndChange;
			} else {			
				waitTime -= Time.deltaTime;
			}
		} else if (m_gameState == M_GameState.checkAndChange) {
			// Skips match checking while an explosion is running or a space is pending, so the
			// board is never re-evaluated mid-removal.
			if (!isDoExplosion) {
				if (!isPendingSpace) {
					checkMatch ();	
				}
			}
		} else if (m_gameState == M_GameState.waitToCreateNew) {
			// Waits until every explosion coroutine has finished. While any are still running,
			// waitTime is held at 0.02, so the refill starts about 0.02 s after the last one ends.
			if (explosionCount <= 0) {
				waitTime -= Time.deltaTime;
				if (waitTime < 0) {
					// A five-match chain processes one cell per pass through this state. Setting
					// the counter to 1 is balanced by the decrement at the end of
					// doFiveMarchMultyExplosionList.
					if (isInFiveMarchExplosion) {
						explosionCount = 1;
						StartCoroutine (doFiveMarchMultyExplosionList ());
					} else {
						isToolMarch = false;
						isReadyToHint = false;
						m_gameState = M_GameState.justWait;
						StartCoroutine (CreateNewItems ());	
					}
				}
			} else {
				waitTime = 0.02f;
			}
		} else if (m_gameState == M_GameState.waitToPlay) {
			if (waitTime < 0) {
				// The first pass after the board fills only starts the tutorial, delayed 1.2 s,
				// and waits 1.4 s. Every later pass runs the once-per-turn level mechanics below.
				if (isFirstCheck) {//在第一次检测中，允许特殊机制的出现
					isFirstCheck = false;
					int level = M_GameData.getMapLevel ();
					if (m_leveManager.isMod_Guide && !M_GameData.isGuideOpened (level)) {
						Common_Expand.delayCall (this, ()=> {
							m_leveManager.StartGuide ();						
						}, 1.2f);//延迟
						waitTime = 1.4f;
					}
				} else {
					// Out of moves with items still flying: stay in this state until they land.
					if (m_leveManager.getSteps () == 0 && flyItems.Count > 0) {
						return;
					}
					if (m_leveManager.TryDoPC ()) {
						m_gameState = M_GameState.justWait;
						return;
					}
					// Ticks every bomb box once per turn. A box whose power was 1 or less is taken
					// out of ItemPool. MinBombStep keeps the lowest power-1 seen; powers 3 and 1
					// give 2 and then 0.
					if (m_leveManager.isMod_BombBox && !isChangeBombPower) {
						if (MinBombStep == 1 && flyItems.Count > 0) {
							return;
						}
						isChangeBombPower = true;
						for (int i = 0; i < 9; i++) {
							for (int j = 0; j < 9; j++) {
								if (ItemPool [i, j] != null && ItemPool [i, j].GetComponent<ItemManager> ().ItemType == M_ItemType.BombBox) {
									int step = ItemPool [i, j].GetComponent<ItemManager> ().m_Power;
									ItemPool [i, j].GetComponent<ItemManager> ().ChangeBombPower ();
									if (step <= 1) {
										ItemPool [i, j] = null;
									}
									if (step - 1 < MinBombStep) {
										MinBombStep = step - 1;
									}
								}
							}
						}
					}
					// Once per turn, each normal item on a scorched square has a 30% chance to
					// become scorched.
					if (m_leveManager.isMod_Scorched && isScoreched) {
						isScoreched = false;
						for (int i = 0; i < 9; i++) {
							for (int j = 0; j < 9; j++) {
								if ( FloorPool [i, j].SquareState == M_SquareState.ScorchedPlace) {
									if (ItemPool [i, j] != null && ItemPool [i, j].GetComponent<ItemManager> ().ItemType == M_ItemType.Normal) {
										if (M_Functions.RandomInt (100) < 30) {
											ItemPool [i, j].GetComponent<ItemManager> ().BeScoreched ();
										}
									}
								}
							}
						}
					}
					// Once per turn, lowers the power of every item above power 1 by one, except
					// bomb boxes.
					if (m_leveManager.isModBless || m_leveManager.isMod_MagicGrass) {
						if (!isChangeBless) {
							isChangeBless = true;
							for (int i = 0; i < 9; i++) {
								for (int j = 0; j < 9; j++) {
									if (ItemPool [i, j] != null && ItemPool [i, j].GetComponent<ItemManager> ().m_Power > 1 && (ItemPool [i, j].GetComponent<ItemManager> ().ItemType != M_ItemType.BombBox)) {
										ItemPool [i, j].GetComponent<ItemManager> ().tryChangePower (-1);
									}
								}
							}
						}
						// Magic grass adds power only to normal items whose color is one of the
						// level's three collection colors.
						if (m_leveManager.isMod_MagicGrass && isGrassGrow) {
							isGrassGrow = false;
							for (int i = 0; i < 9; i++) {
								for (int j = 0; j < 9; j++) {
									if ( FloorPool [i, j].SquareState == M_SquareState.MagicGrass) {
										
										if (ItemPool [i, j] != null && ItemPool [i, j].GetComponent<ItemManager> ().ItemType == M_ItemType.Normal) {
											if ( (Collections)ItemPool [i, j].GetComponent<ItemManager> ().m_Color == m_leveManager.m_Collection1 || (Collections)ItemPool [i, j].GetComponent<ItemManager> ().m_Color == m_leveManager.m_Collection2 || (Collections)ItemPool [i, j].GetComponent<ItemManager> ().m_Color == m_leveManager.m_Collection3) {
												m_moveEffectManager.MagicGrassAddPower (ItemPool [i, j]);
											}
										}
									}
								}
							}
						}
					}
					// Grow mode: a normal item on a grow square that is not a collection color has
					// a 25% chance to be swapped for item index 2. The state returns to
					// checkAndChange because the new item may complete a match.
					if (M_GameData.isModGrow && !isGrow) {
						isGrow = true;
						for (int i = 0; i < 9; i++) {
							for (int j = 0; j < 9; j++) {
								if (FloorPool [i, j].isModGrow) {
									if (ItemPool [i, j] != null && ItemPool [i, j].GetComponent<ItemManager> ().ItemType == M_ItemType.Normal) {
										int color = (int)ItemPool [i, j].GetComponent<ItemManager> ().m_Color;
										if ((color != (int)m_leveManager.m_Collection1 && color != (int)m_leveManager.m_Collection2 && color != (int)m_leveManager.m_Collection3)
										                        &&	M_Functions.RandomInt (100) < 25) {
											GameObject m_item = (GameObject)Instantiate (m_leveManager.CertainItem (2), ItemPool [i, j].transform.localPosition, Quaternion.identity);
											m_item.transform.parent = m_transform;
											Destroy (ItemPool [i, j]);
											ItemPool [i, j] = m_item;
										}
									}
								}
							}
						}
						m_gameState = M_GameState.checkAndChange;
					} else {
						m_gameState = M_GameState.playing;
					}
				}
			} else {
				waitTime -= Time.deltaTime;
			}
		} else if (m_gameState == M_GameState.waitToFiveMarchExplosion) {
			// Explodes only after every lightning target has been processed and fiveMarchCount has
			// reached zero.
			if (fiveMarchCount <= 0) {
				if (isToolMarch && m_Tool_Anim != null) {
					m_Tool_Anim.StopMagicCap ();
				}
				StartCoroutine (doFiveMarchMultyExplosionList ());
				m_gameState = M_GameState.waitToCreateNew;
				waitTime = 0;
			}
		} else if (m_gameState == M_GameState.playing) {
			// The playing branch runs its checks in a fixed order: a bomb in progress blocks
			// everything, then harvest, skills, move exhaustion, game over, combos, input and
			// hints.
			if (isBombing) {
				return;
			}
			if (isPrepareHarvest) {
				m_gameState = M_GameState.justWait;
				m_leveManager.StartPrepareHarvest ();
				isPrepareHarvest = false;
				return;
			}
			if (isHarvest) {
				m_gameState = M_GameState.harvest;
				isReadyToHarvest = true;
				m_leveManager.SetHarvestRate ();
			} else {
				if (m_leveManager.TryLaunchCollegeSkill ()) {
					m_gameState = M_GameState.justWait;
					return;
				}
				// The game-over timer only runs with no steps left and nothing flying. When it
				// crosses 0.1 s (true on exactly one frame), the board gets one extra refill pass;
				// after that, going below 0 ends the level.
				if (m_leveManager.getSteps () < 1 && flyItems.Count < 1) {
					if (gameoverWaitTime < 0) {
						m_leveManager.EndLevel ("Game Over!", false);//游戏结束了！喵喵喵~
					} else {
						gameoverWaitTime -= Time.deltaTime;
						if (gameoverWaitTime < 0.1f && gameoverWaitTime + Time.deltaTime >= 0.1f) {
							m_gameState = M_GameState.waitToCreateNew;
						}		
					}
				}
				if (m_leveManager.isGameOver) {
					// Until the revive limit is reached, the player is offered extra moves. After
					// that the music stops and the fail popup opens.
					if (m_leveManager.ReviveTime < M_Functions.MaxReviveTime) {//如果复活次数未达上限，那么可以购买步数复活。
						m_gameState = M_GameState.justWait;
						Instantiate (BuyMoves, Vector2.zero, Quaternion.identity);
						return;
					} else {//否则就游戏结束
						m_gameState = M_GameState.gameOver;
						Glb<CommonCode.SndMgr>.Inst.stopBgm(true);
						Instantiate (m_PopupCanvas_Fail, Vector2.zero, Quaternion.identity);
						return;
					}					
				}
				if (isReadyToEvaluateCombos) {
					ScoreManager.Instance.evaluateCombos ();
					isReadyToEvaluateCombos = false;
				}
				// Input is read only after ClickItem has registered a press on an item. A
				// leftover-object sweep runs once per turn first.
				if (isClick) {
					if (isCheckTags) {
						isCheckTags = false;
						CheckTags ();
					}
					GetInput ();//监听输入
				}
				// Hint cycle: after waitHintTime (3 s) a hint is shown and the wait becomes 15 s.
				// When that runs out, the animation is stopped on the frame HintIntervalTime is
				// still exactly 3, and 3 s later a new hint starts.
				if (isReadyToHint) {                                                      
					waitHintTime -= Time.deltaTime;
					if (waitHintTime < 0) {
						if (HintIntervalTime <= 0) {
							hintNextMove ();
							waitHintTime = HintTime * 5f;
						} else {
							if (HintIntervalTime == 3) {//确保播放一次
								stopHintAnimation ();
							}
							HintIntervalTime -= Time.deltaTime;
						}
					}
				} else {
					// With no hint pending, checks whether any move exists. checkNextMove arms the
					// hint, or reshuffles when none is found.
					checkNextMove ();
				}
				// Schedules one delayed empty-cell check per turn. The flag stays set until
				// ResetGameState clears it.
				if (!isCheckedPlaying) {
					CheckeEmpty ();
				}			             
			}
		} else if (m_gameState == M_GameState.harvest) {
			// Harvest goes straight back to matching with no wait and lets bless mechanics tick
			// again.
			if (isReadyToHarvest) {
				m_gameState = M_GameState.waitToCheck;
				waitTime = 0;
				isChangeBless = false;
			}
		}
	}
	/// <summary>
	/// Sets the harvest flag after a delay, so the harvest state continues only after that wait.
	/// </summary>
	IEnumerator waitToHarvest(float time){
		yield return new WaitForSeconds(time);
		isReadyToHarvest = true;
	}
	/// <summary>
	/// Places the starting items. Each preload entry is int[] {kind, value, column, row}, and every
	/// other cell with a nonzero ItemIndex gets a plain item. A random 0–0.5 s entrance delay keeps
	/// identical sounds from stacking, and the largest delay sets when play may begin.
	/// </summary>
	void initItems ()
	{	
		float maxWaitTime = 0;
		Glb<CommonCode.SndMgr>.Inst.playSnd (Vals.Inst._sndList._candyShow.loaded, -1f, 1f);
		System.Collections.ArrayList preLoad = m_leveManager.m_PreLoadItems;
		for (int i = 0; i < preLoad.Count; i ++) {
			int[] datas = (int[])preLoad [i];
			float waitTime = UnityEngine.Random.Range (0f, 0.5f);//为了播放音效时不播放多次相同的音效，采用此方法错开相同按钮的播放时间：
			if (maxWaitTime < waitTime) {
				maxWaitTime = waitTime;
			}
			switch (datas[0]) {
			case 0:
                    // Kind 0 maps value v to CertainItem(v - 1), so a value below 1 would index
                    // below zero and the entry is skipped.
                    if (datas[1] >= 1)//防止数值被修改导致的索引越界问题。
                    {
                        CreateANewItemInStart(m_leveManager.CertainItem(datas[1] - 1), datas[2], datas[3], waitTime);
                    }
                    break;
			case 1:
				CreateANewItemInStart (m_MultyItems [1], datas [2], datas [3], waitTime);
				break;
			case 2:
				// Kind 2 is a cross item whose color is taken directly from the entry value.
				GameObject tempItem = CreateANewItemInStart (m_MultyItems [3], datas [2], datas [3], waitTime);
				tempItem.GetComponent<ItemManager> ().m_Color = (M_ItemColor)(datas[1]);
				tempItem.GetComponent<ItemManager> ().setSprite ();
				break;
			// Kind 4 becomes a column four-match item using sprite slot 1, and kind 3 below a row
			// item using slot 0. A null slot keeps the default sprite.
			case 4:
				GameObject temp4 = CreateANewItemInStart (m_leveManager.CertainItem (datas[1] - 1), datas [2], datas [3], waitTime);
				ItemManager im4 = temp4.GetComponent<ItemManager> ();
				im4.ItemType = M_ItemType.FourMarch_Column;
				if (im4.m_newSprChange [1] != null) {
					im4.m_spriteRenderer.sprite = im4.m_newSprChange [1];				
				}

				break;		
			case 3:
				GameObject temp3 = CreateANewItemInStart (m_leveManager.CertainItem (datas[1] - 1), datas [2], datas [3], waitTime);
				ItemManager im3 = temp3.GetComponent<ItemManager> ();
				im3.ItemType = M_ItemType.FourMarch_Row;
				if (im3.m_newSprChange [0] != null) {
					im3.m_spriteRenderer.sprite = im3.m_newSprChange [0];				
				}
				break;			
			// Kind 5 is a square item recolored to the entry value.
			case 5:
				GameObject temp5 = CreateANewItemInStart (m_MultyItems [2], datas [2], datas [3], waitTime);
				temp5.GetComponent<ItemManager> ().m_Color = (M_ItemColor)(datas[1]);		
				temp5.GetComponent<ItemManager> ().setSquareMarch ();
				break;
			// Kind 6 is a collectable. Its color slot follows which collection the value equals:
			// collection 1 gives Pos1, collection 3 gives Pos3, and anything else gives Pos2.
			case 6:
				GameObject temp6 = CreateANewItemInStart (m_SpecialItems [0], datas [2], datas [3], waitTime);
				temp6.GetComponent<ItemManager> ().setSpecialAnim ((M_SpecialAnim)(datas [1]));
                    if (datas[1] == (int)m_leveManager.m_Collection1)
                    {
                        temp6.GetComponent<ItemManager>().m_Color = M_ItemColor.Color_specail_Pos1;
                    }
                    else if (datas[1] == (int)m_leveManager.m_Collection3)
                    {
                        temp6.GetComponent<ItemManager>().m_Color = M_ItemColor.Color_specail_Pos3;
                    }
                    else
                    {
                        temp6.GetComponent<ItemManager>().m_Color = M_ItemColor.Color_specail_Pos2;
                    }                   
                    break;
			case 7:
				// Kind 7 is a stone whose square state is value - 1000. It is placed directly,
				// with no entrance animation or delay.
				GameObject temp7 = Instantiate (m_Blocks [0], Vector3.zero, Quaternion.identity)as GameObject;
				temp7.transform.parent = m_transform;
				temp7.transform.localPosition = new Vector2 ((datas [2] - 4) * UnitScale, (datas [3] - 4) * UnitScale);
				ItemPool [datas [2], datas [3]] = temp7;
					temp7.GetComponent<ItemManager> ().ItemType = M_ItemType.Stone;
					FloorPool [datas [2], datas [3]].setState ((M_SquareState)(datas [1] - 1000));
					temp7.GetComponent<StoneManager> ().SetStone ((M_SquareState)(datas [1] - 1000), false);//初始化石头图层等。
					break;
			case 13://Dragon：	
				// Kind 13 places a dragon and switches dragon mode on for the level.
				GameObject temp13 = CreateANewItemInStart (m_SpecialItems [1], datas [2], datas [3], waitTime);
				temp13.GetComponent<ItemManager> ().m_Color = (M_ItemColor)(datas[1]);		
				if (!m_leveManager.isMod_Dragon) {
					m_leveManager.isMod_Dragon = true;
				}
				break;
			// Kind 34 is a 2x2 color bomb anchored at (x,y) covering up to (x+1,y+1). The three
			// extra cells join m_preLoadPoses so the fill loop below leaves them empty; the anchor
			// was added by initFloor.
			case 34:
				FloorPool [datas[2] + 1, datas[3]].setState (M_SquareState.ColorBomb);
				FloorPool [datas[2] + 1, datas[3] + 1].setState (M_SquareState.ColorBomb);
				FloorPool [datas[2], datas[3] + 1].setState (M_SquareState.ColorBomb);
				m_preLoadPoses.Add (new Vector2 (datas [2] + 1, datas [3]));
				m_preLoadPoses.Add (new Vector2 (datas [2], datas [3] + 1));
				m_preLoadPoses.Add (new Vector2 (datas [2] + 1, datas [3] + 1));
				GameObject temp34 = Instantiate (m_SpecialItems [2], Vector3.zero, Quaternion.identity)as GameObject;
				temp34.transform.parent = m_transform;
				// Centred between its four cells by the +0.5 offsets. z = row - 9 follows the same
				// row-based layering as other items.
				temp34.transform.localPosition = new Vector3 ((datas [2] - 4 + 0.5f) * UnitScale, (datas [3] - 4 + 0.5f) * UnitScale, datas [3] - 9);//相对位置。
				ColorBombItem bombItem = new ColorBombItem ();
				bombItem.Bomb_Go = temp34;
				bombItem.Bomb_Pos = new Vector2 (datas [2], datas [3]);
				// The eight cells edge-adjacent to the 2x2 block. Clearing a required color on one
				// of them counts toward detonation in CheckBombColorClean.
				bombItem.Destroy_PosList.Add(new Vector2(datas[2] - 1, datas[3]));
				bombItem.Destroy_PosList.Add(new Vector2(datas[2] - 1, datas[3] + 1));
				bombItem.Destroy_PosList.Add(new Vector2(datas[2] , datas[3] - 1));
				bombItem.Destroy_PosList.Add(new Vector2(datas[2] , datas[3] + 2));
				bombItem.Destroy_PosList.Add(new Vector2(datas[2] + 1, datas[3] - 1));
				bombItem.Destroy_PosList.Add(new Vector2(datas[2] + 1, datas[3] + 2));
				bombItem.Destroy_PosList.Add(new Vector2(datas[2] + 2, datas[3] ));
				bombItem.Destroy_PosList.Add(new Vector2(datas[2] + 2, datas[3] + 1));
				bombItem.ColorLefts = m_leveManager.checkBombColors();
				temp34.GetComponent<ColorBombManager> ().InitBomb (bombItem);
				m_ColorBombs.Add (bombItem);
				break;
			}
		}
		for (int i = 0; i < 9; i ++) {
			for (int j = 0; j < 9; j ++) {
				// Fills every remaining cell from ItemIndex, skipping cells a preload entry
				// already owns.
				if (ItemIndex [i, j] != 0 && !m_preLoadPoses.Contains (new Vector2 (i, j))) {
					float waitTime = UnityEngine.Random.Range (0f, 0.5f);//为了播放音效时不播放多次相同的音效，采用此方法错开相同按钮的播放时间：
					if (maxWaitTime < waitTime) {
						maxWaitTime = waitTime;
					}
					CreateANewItemInStart (m_leveManager.CertainItem (ItemIndex [i, j] - 1), i, j, waitTime);
				}
			}
		}
		bool isUsePreItem = false;
		for (int i = 0; i < 4; i++) {
			if (M_GameData.m_PreItemUse[i]) {
				isUsePreItem = true;
				break;
			}
		}	
		// With boosters chosen, _PreItemsIn switches to waitToPlay after they are placed.
		// Otherwise play starts 0.5 s after the latest entrance delay.
		if (isUsePreItem) {
			PreItemsIn ();
		} else {
			m_gameState = M_GameState.waitToPlay;
			waitTime = 0.5f + maxWaitTime;
		}
		// Flags and the grow cell are set up in coroutines so they read ItemPool after this
		// frame's placements.
		if (m_leveManager.isMod_MagicBottle || m_leveManager.isMod_SpecailCollect) {
			StartCoroutine(InitFlag());
		}
		if(M_GameData.isModGrow){
			StartCoroutine(InitGrowPos());
		}
	}
	void PreItemsIn() {
		StartCoroutine(_PreItemsIn());
	}
	/// <summary>
	/// Waits 1.7 s for the entrance animations, then replaces one random normal item per chosen
	/// booster slot: 0 becomes a square item, 1 a column four-match item, 2 a cross and 3 a five
	/// item. Each replacement keeps the original's color.
	/// </summary>
	IEnumerator _PreItemsIn(){
		yield return new WaitForSeconds(1.7f);
		for (int i = 0; i < 4; i++) {
			if (M_GameData.m_PreItemUse[i]) {
				// The inner loop runs exactly once, so each booster slot places at most one item.
				for (int j = 0; j < 1; j++) {  
					if (j > 0 && j + i >= 3) {
						Debug.Log("j=" + j + "   i=" + i);
						break;
					}
					m_marchManager.refreshNormalItemList();					
					Vector2 m_pos = m_marchManager.FindANormalItem(true);
					// No normal item is available: the placement is skipped, but UsePreItem below
					// still consumes the slot.
					if (m_pos == M_Functions.Pos_Unavailable) {
						Debug.Log("没有合适位置预置元件！");
						continue;
					}
					GameObject m_OrigItem = ItemPool[(int)m_pos.x, (int)m_pos.y];
					M_ItemColor m_color = m_OrigItem.GetComponent<ItemManager>().m_Color;				
					GameObject m_PreItemEffect = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, m_OrigItem.transform.position, Quaternion.identity).gameObject;
					m_PreItemEffect.GetComponent<MultyExPlosionEffect> ().setAnimation ("YZ_RC");//YZ_RC
					switch (i) {
	                    case 0:
	                        GameObject m_item5 = CreateANewItemInStart(m_MultyItems[2], (int)m_pos.x, (int)m_pos.y, 0, true);
	                        m_item5.GetComponent<ItemManager>().m_Color = m_color;
	                        m_item5.GetComponent<ItemManager>().setSquareMarch();
	                        break;
	                    case 1:
	                        GameObject m_item4 = CreateANewItemInStart(m_leveManager.CertainItem((int)m_color - 1), (int)m_pos.x, (int)m_pos.y, 0, true);
	                        ItemManager ItemScript = m_item4.GetComponent<ItemManager>();
	                        ItemScript.ItemType = M_ItemType.FourMarch_Column;
	                        if (ItemScript.m_newSprChange[1] != null) {
	                            ItemScript.m_spriteRenderer.sprite = ItemScript.m_newSprChange[1];
	                        }
	                        break;
	                    case 2:
	                        GameObject m_item3 = CreateANewItemInStart(m_MultyItems[3], (int)m_pos.x, (int)m_pos.y, 0, true);
	                        m_item3.GetComponent<ItemManager>().m_Color = m_color;
	                        m_item3.GetComponent<ItemManager>().setSprite();
	                        break;
	                    case 3:
	                        CreateANewItemInStart(m_MultyItems[1], (int)m_pos.x, (int)m_pos.y, 0, true);
	                        break;					
					}
					// The old item is removed only after a short randomized pause (about
					// 0.055–0.145 s), once the new item has already taken its ItemPool cell.
					yield return new WaitForSeconds(0.1f * UnityEngine.Random.Range(0.55f, 1.45f));
					m_moveEffectManager.removeItem(m_OrigItem, m_pos);
				}
				// Booster ids are 1-based, so slot i is reported as i + 1.
				M_GameData.UsePreItem(i + 1);				
			}
		}
		yield return new WaitForSeconds(0.2f);
		m_gameState = M_GameState.waitToPlay;
		waitTime = 0;
	}
	public GameObject CreateANewItemInStart(GameObject m_item,int i,int j,float time)
	{
		return CreateANewItemInStart(m_item, i, j, time, false);
	}
	/// <summary>
	/// Creates an item at cell (i,j) inactive and passes the delay to MoveEffectManager.entrance.
	/// The item is written to ItemPool at once, so match logic treats the cell as filled before it
	/// appears.
	/// </summary>
	GameObject CreateANewItemInStart(GameObject m_item,int i,int j,float time, bool isPreItem)
	{
		GameObject newItemInStart = (GameObject)Instantiate(m_item,Vector3.zero,Quaternion.identity);
		newItemInStart.transform.parent = m_transform;
		newItemInStart.transform.localPosition = new Vector2((i-4)*UnitScale,(j-4)*UnitScale);
		newItemInStart.SetActive(false);//初始化未开始状态
        m_moveEffectManager.entrance(newItemInStart, new Vector2(i, j), time, isPreItem);
        ItemPool[i, j] = newItemInStart;
		return newItemInStart;
	}
	/// <summary>
	/// For every column, marks the lowest cell whose map code is nonzero. A flag is placed 0.65 of
	/// a cell below it, and the cell is recorded in m_DropPoses as that column's collection point.
	/// </summary>
	IEnumerator InitFlag()
	{
		m_DropPoses.Clear ();
		// Waits one frame so the board built this frame is in place first.
		yield return 0;
		for (int i = 0; i < 9; i ++) {
			for (int j = 0; j < 9; j ++) {
				if (m_leveManager.map [j * 9 + i] != 0) {
					Vector3 m_InitLocatePos = new Vector3 (i - 4, j - 4.65f) * UnitScale;
					GameObject m_newFlag = (GameObject)Instantiate (m_Flag, new Vector2 (i - 4, j - 4.65f) * UnitScale, Quaternion.identity);
					m_newFlag.transform.parent = m_transform;
					m_newFlag.transform.localPosition = m_InitLocatePos;
					m_DropPoses.Add (new Vector2 (i, j));
					break;
				}
			}
		}
	}
	/// <summary>
	/// Records the press on an item and marks input as active so Update starts reading drags.
	/// Presses are ignored while a tool is being aimed.
	/// </summary>
	public void ClickItem (GameObject itemClicked, Vector2 itemPosition)
	{
        if (m_gameState == M_GameState.useTools) {
			return;
		}
		lastPosition = itemPosition;
		int distance = MapManager.Instance.checkDistanceByPixel (currentPositionByPexil, itemPosition);
		
		if (isClick == true) {	
			ChooseItem (itemClicked, itemPosition);			
		} else {
			isClick = true;
			ChooseItem (itemClicked, itemPosition);
		}
		stopHintAnimation ();
	}
	/// <summary>
	/// Aiming logic for tools. The released item is filtered by tool rules, its cell is found, and
	/// a tool animation is placed. ResetAllItems and the second exchange pick launch immediately;
	/// the other tools wait in waitToolLaunch.
	/// </summary>
	public void ClickUp(GameObject m_item) {
        if (m_gameState == M_GameState.useTools) {//监听使用道具时的输入
            if (m_leveManager.isGuiding && !m_leveManager.CheckGuidePos(m_item.transform.localPosition))
            {//限制在指引时只能在指引位置使用。
                return;
            }

            // Item types are compared as integers. The exchange tool only accepts type 0, and the
            // magic cap rejects types above 5.
            int type = (int)m_item.GetComponent<ItemManager>().ItemType;
            if (type == (int)M_ItemType.Specail && m_tool_Type != M_Tool_Type.FlyBroom) {
                return;
            }			
			if (type > 0 && m_tool_Type == M_Tool_Type.ExchangeItems) {
				return;//只能交换普通元件
			}
			if (m_tool_Type == M_Tool_Type.MagicCap && type > 5) {
				return;
			}
			if (m_tool_Type == M_Tool_Type.ExchangeItems && m_ExchangeItems.Contains(m_item)) {
				return;
			}
			m_toolTarget = m_item;
			Vector2 temp = m_toolTarget.transform.localPosition;
			// Converts local position to a 0..8 cell: (-160, 320) / 160 gives (-1, 2), plus 4
			// gives (3, 6).
			m_toolTargetPos = new Vector2 (Mathf.RoundToInt (temp.x / UnitScale), Mathf.RoundToInt (temp.y / UnitScale)) + Vector2.one * 4;
			Vector2 m_targetPos =m_item.transform.localPosition;
			switch (m_tool_Type) {//确定道具动画的位置
                    case M_Tool_Type.FlyBroom:
                        // The broom animation is aimed at the lowest occupied cell of the column,
                        // found by scanning from row 0 upward. The target is moved down by (target
                        // row - that row + 1) cells.
                        for (int i = 0; i <= m_leveManager.ColumnTopLine[(int)m_toolTargetPos.x]; i++) {
                            if (ItemPool[(int)m_toolTargetPos.x, i] != null) {
                                m_targetPos += Vector2.down * (m_toolTargetPos.y - i + 1) * UnitScale;//使用者所在位置上面第一个元件，这是飞天扫帚的目标元件，因为扫帚的动画有延迟，需要靠近屏幕中心点。
                                break;
                            }
                        }
                        break;
                    case M_Tool_Type.MagicCap:
                        m_targetPos += Vector2.down * 60;
                        break;
                    case M_Tool_Type.ResetAllItems:
                        m_targetPos = Vector2.zero;
                        GameObject lunch1 = (GameObject)Instantiate(m_Tool, m_targetPos, Quaternion.identity);
                        lunch1.GetComponent<ToolAnimation>().InitToolAnimation(M_Functions.Tool_Mirror_Launch_Bottom);
                        lunch1.GetComponent<MeshRenderer>().sortingOrder = 99;
                        GameObject lunch2 = (GameObject)Instantiate(m_Tool, m_targetPos, Quaternion.identity);
                        lunch2.GetComponent<ToolAnimation>().InitToolAnimation(M_Functions.Tool_Mirror_Launch_Middle);
                        Vector3 pos = lunch2.transform.localPosition;
                        pos.z = -15f;
                        lunch2.transform.localPosition = pos;
                        lunch2.GetComponent<MeshRenderer>().sortingOrder = 100;
                        LaunchTool();
                        break;
                    case M_Tool_Type.ExchangeItems:
                        // A null first-hand animation means this press starts a new pair, so any
                        // earlier selection is discarded.
                        if (m_FirtFingerAnim == null) {
                            m_ExchangePoses.Clear();
                            m_ExchangeItems.Clear();
                        }
                        GameObject exchangeHand = (GameObject)Instantiate(m_Tool, m_targetPos, Quaternion.identity);
                        m_ExchangeItems.Add(m_item);
                        m_ExchangePoses.Add(m_item.transform.position);
                        ToolAnimation ExchangeHands = exchangeHand.GetComponent<ToolAnimation>();
                        ExchangeHands.InitExhangeHand(m_item);
                        // The first pick only shows a hand. The second pick stores its own hand
                        // and launches the exchange between the two recorded positions.
                        if (m_ExchangeItems.Count == 1) {
                            m_FirtFingerAnim = ExchangeHands;
                        } else {
                            m_Tool_Anim = ExchangeHands;
							m_gameState = M_GameState.waitToolLaunch;
							LaunchTool();
                        }

                        break;
                    default:
                        break;
                }
			if (m_tool_Type != M_Tool_Type.ExchangeItems) {
				GameObject m_Clicked = (GameObject)Instantiate (m_Tool, m_targetPos, Quaternion.identity);
				m_Tool_Anim = m_Clicked.GetComponent<ToolAnimation> ();
				m_gameState = M_GameState.waitToolLaunch;	
			}
		}
	}
	/// <summary>
	/// Turns the aimed tool into an effect. Hammer, broom and cap fill m_toolDestryItem with cells
	/// to clear, reset reshuffles the board, and exchange starts both hand animations toward each
	/// other's position. Tool usage is recorded and every tool button is restored in all cases.
	/// </summary>
	public void LaunchTool() {
		m_toolDestryItem.Clear ();
		switch (m_tool_Type) {
			case M_Tool_Type.Hammer:
				m_toolDestryItem.Add (m_toolTargetPos);
				break;
			case M_Tool_Type.FlyBroom:
				// The broom clears every item from row 0 up to the column's top line, except
				// specials and dragons.
				for (int i = 0; i <= m_leveManager.ColumnTopLine [(int)m_toolTargetPos.x]; i++) {
					if (ItemPool [(int)m_toolTargetPos.x, i] != null) {
						M_ItemType itemType = ItemPool [(int)m_toolTargetPos.x, i].GetComponent<ItemManager> ().ItemType;
						if (ItemPool [(int)m_toolTargetPos.x, i] != null &&
                            itemType != M_ItemType.Specail &&
                            itemType != M_ItemType.Dragon) {
							m_toolDestryItem.Add (new Vector2 (m_toolTargetPos.x, i));
						}
					}
				}            
				break;
			case M_Tool_Type.MagicCap:
				M_ItemColor m_Color = m_toolTarget.GetComponent<ItemManager> ().m_Color;
				// The magic cap clears every item on the board whose color equals the target's.
				for (int i = 0; i < 9; i++) {
					for (int j = 0; j < 9; j++) {
						if (ItemPool [i, j] != null && ItemPool [i, j].GetComponent<ItemManager> ().m_Color == m_Color) {
							m_toolDestryItem.Add (new Vector2 (i, j));
						}
					}
				}
				break;
			case M_Tool_Type.ResetAllItems:
				StartCoroutine (m_moveEffectManager.ResetAllItemsPosition ());
				break;
			case M_Tool_Type.ExchangeItems:
				m_FirtFingerAnim.StartExchange((Vector3)m_ExchangePoses[1], true);
				m_Tool_Anim.StartExchange((Vector3)m_ExchangePoses[0], false);
				break;
			default:
				break;
		}
		// Only tools that produced cells run the match pass and the destroy/refill path.
		if (m_toolDestryItem.Count > 0) {
			m_marchManager.checkMatch ();
			destroyAndCreatNewItems ();
		}
		M_GameData.UseTool (m_tool_Type);
		GameObject[] btns = GameObject.FindGameObjectsWithTag ("ToolButton");
		for (int i = 0; i < btns.Length; i++) {
			btns [i].GetComponent<ToolManager> ().ReBackTool ();
		}
	}
	/// <summary>
	/// Ends an exchange: hides the first hand, forgets the pair and re-checks the board one frame
	/// later, after the items have swapped.
	/// </summary>
	public void stopEchangeHand() {
		if (m_FirtFingerAnim != null) {
			m_FirtFingerAnim.StopExchangeHand();
		}
		m_ExchangePoses.Clear();
		m_ExchangeItems.Clear();
		StartCoroutine(_CheckAndCreate());		
	}
	IEnumerator _CheckAndCreate(){
		yield return 0;
		m_marchManager.checkMatch ();
		destroyAndCreatNewItems ();
	}
	/// <summary>
	/// Stores the pressed item and its centred cell. A press at (170, -150) rounds to (1, -1).
	/// </summary>
	void ChooseItem (GameObject itemClicked, Vector2 itemPosition)
	{
		currentItem = itemClicked;
		currentPositionByPexil = itemPosition;
		int x = Mathf.RoundToInt (currentPositionByPexil.x / UnitScale);
		int y = Mathf.RoundToInt (currentPositionByPexil.y / UnitScale);
		currentPositionByIndex = new Vector2 (x, y);
	}
	IEnumerator PunchItem(GameObject m_item,System.Collections.ArrayList m_terms,float waitTime) {
		if (waitTime > 0) {
            yield return new WaitForSeconds(waitTime);
        }
        m_moveEffectManager.PunchEffect(m_item);
	}
	IEnumerator ExplosionEffect(System.Collections.ArrayList m_terms,float waitTime) {	//粉体爆炸
        if (waitTime > 0) {
            yield return new WaitForSeconds(waitTime);
        }
        m_moveEffectManager.Explosion(m_terms);
    }
	/// <summary>
	/// Overload chain for push terms: the default range is 3 and isScale is false.
	/// </summary>
	void AddMoveTerms(Vector2 m_pos,float m_power,float m_time) {
		AddMoveTerms (m_pos, m_power, m_time, 3);
	}
	void AddMoveTerms(Vector2 m_pos,float m_power,float m_time,int range) {
		AddMoveTerms(m_pos,m_power,m_time,range,false);
	}
	void AddMoveTerms(Vector2 m_pos,float m_power,float m_time,int range,bool isScale) {
		// Push terms centred off the board, at a rounded index outside 0..8, are dropped.
		if (Mathf.RoundToInt (m_pos.x) < 0 || Mathf.RoundToInt (m_pos.y) < 0 || Mathf.RoundToInt (m_pos.y) > 8 || Mathf.RoundToInt (m_pos.x) > 8) {
			return;
		}
		M_Functions.MoveTerm m_moveTerm = new M_Functions.MoveTerm ();
		m_moveTerm.CenterPos = m_pos;
		m_moveTerm.Power = m_power;
		m_moveTerm.time = m_time;
		m_moveTerm.range = range;
		m_moveTerm.isScale = isScale;
		m_moveTerms.Add (m_moveTerm);
	}
	void SwapItemByPixel (Vector2 pos1, Vector2 pos2)
	{
        SwapItemByIndex(pos1 / UnitScale, pos2 / UnitScale, false);
    }
	/// <summary>
	/// Performs a player swap in centred coordinates. The pools are swapped tentatively and
	/// checkMatch(false) decides. On a match the swap animates and the turn flags reset; otherwise
	/// ItemPool is restored and a failed-swap animation plays. Nothing happens without a remaining
	/// step.
	/// </summary>
	void SwapItemByIndex(Vector2 pos01, Vector2 pos02,bool isRestore)
	{
		if (m_leveManager.getSteps () < 1) {
			return;
		}
        // The first swap of the level commits a life unless lives are unlimited.
        if (isFirstSwap) {
			isFirstSwap = false;
			if (!M_GameData.IsLifeUnlimited()) {
				M_GameData.setHeartUse (true);
			}
		}
        isSwapItem = true;//True:不让播开始全屏新颖动画跟结束动画。
		stopHintAnimation();//Stop hand animation
		ScoreManager.Instance.resetCombos();
		soundCombo = 0;
		isReadyToEvaluateCombos = true;
		m_SortExchange.Clear();
		Vector2 pos1 = pos01 + Vector2.one * 4;
		Vector2 pos2 = pos02 + Vector2.one * 4;
		m_SortExchange.Add(pos1);
		m_SortExchange.Add(pos2);
		// Clearing isClick ends input for this press, so one drag yields at most one swap attempt.
		isClick = false;
		isSlide = false;
		GameObject item1 = ItemPool [Mathf.RoundToInt(pos1.x),Mathf.RoundToInt(pos1.y)];//转为整型后挪动位置
		GameObject item2 = ItemPool [Mathf.RoundToInt(pos2.x),Mathf.RoundToInt(pos2.y)];//转为整型挪动位置
        // An empty cell or an immovable floor on either side cancels the swap. GetInput still sets
        // isUseStep after this returns.
        if (item1 == null || item2 == null || !FloorPool[Mathf.RoundToInt(pos1.x), Mathf.RoundToInt(pos1.y)].CanMove || !FloorPool[Mathf.RoundToInt(pos2.x), Mathf.RoundToInt(pos2.y)].CanMove) {
            isUseStep = false;
            return;
        }
        Vector2 ChangetPosition1 = (pos1 - Vector2.one * 4) * UnitScale;
		Vector2 ChangetPosition2 = (pos2 - Vector2.one * 4) * UnitScale;
		m_typeCur = item1.GetComponent<ItemManager>().ItemType;
		m_typeTar = item2.GetComponent<ItemManager>().ItemType;
		// The pools are swapped before the match test because MarchManager reads ItemPool. The
		// ChangetPosition/UnitScale + 4 expressions round back to the same cells as pos1 and pos2.
		ItemPool[Mathf.RoundToInt(ChangetPosition1.x / UnitScale) + 4, Mathf.RoundToInt(ChangetPosition1.y / UnitScale) + 4] = item2;//先交换二进制数组里的数值
		ItemPool[Mathf.RoundToInt(ChangetPosition2.x / UnitScale) + 4, Mathf.RoundToInt(ChangetPosition2.y / UnitScale) + 4] = item1;

		if (m_marchManager.checkMatch (false)) 
		{//交换后新位置存在匹配才进行交换
			Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._candySwitch.loaded, -1f, 1f);
			ResetGameState();			
			StartCoroutine(MoveToExchange(item2, ChangetPosition1, 0.2f));			
			StartCoroutine(MoveToExchange2(item1, ChangetPosition2, 0.2f));			
			if (m_leveManager.isMod_MagicBottle || m_leveManager.isMod_SpecailCollect) {
				// A collectable swapped onto a collection cell is collected right away.
				CheckSpecial(item1, pos2);
				CheckSpecial(item2, pos1);
			}		
			m_gameState = M_GameState.waitToCheck;
			isChangeBless = false;
			// Clearing these flags lets the once-per-turn mechanics in waitToPlay run again after
			// this move settles.
			isChangeBombPower = false;//检测变成MOD元件的爆炸后的厨师状态
			isGrow = false;//检测变成草药的元件的爆炸后的初始状态
			waitTime = 0.13f;
		} else {
			isExhangeSuccess = false;
			LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.ExchangeFail);
			ItemPool[Mathf.RoundToInt(ChangetPosition1.x/ UnitScale) + 4,Mathf.RoundToInt(ChangetPosition1.y/UnitScale) + 4] = item1;//交换后新位置没有匹配，回复交换后的数据状态。
			ItemPool[Mathf.RoundToInt(ChangetPosition2.x/ UnitScale) + 4,Mathf.RoundToInt(ChangetPosition2.y/UnitScale) + 4] = item2;
			// The fail effect is placed 60% of the way toward the first cell: midway between the
			// two items, nudged toward the one pressed.
			Vector2 effectPosition = ChangetPosition1 * 0.6f + ChangetPosition2 * 0.4f;
			GameObject swapFail = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, effectPosition, Quaternion.identity).gameObject;
			swapFail.GetComponent<Renderer>().sortingOrder = 50;
			swapFail.GetComponent<MultyExPlosionEffect> ().setAnimation ("huadong_huabudong");
			m_SortExchange.Clear();
			StartCoroutine (m_moveEffectManager.swapFailed (item1, item2));
		}
	}
	/// <summary>
	/// Per-move reset before a valid swap animates: it clears per-turn markers here and in
	/// LevelManager, and starts a new drop-speed slot at minDropSpeed for Update to accelerate.
	/// </summary>
	void ResetGameState() {
		isExhangeSuccess = true;
		isCheckedPlaying = false;
		isCheckTags = true;
		   
		m_marchManager.UseredTarget.Clear();
		isScoreched = true;
		isGrassGrow = true;
		m_moveEffectManager.m_CleanedLocks.Clear();
		DropSpeedIndex++;
		if (DropSpeedIndex >= DropSpeeds.Length) {
			DropSpeedIndex = 0;
		}
		DropSpeeds [DropSpeedIndex] = minDropSpeed;
		LastSpeedChangeTime = Time.time;
		m_leveManager.NoMoreTarget = false;
		m_leveManager.isBossSkillLaunch = false;
		m_leveManager.isNewTurn = true;
		m_leveManager.isBatTryHurtBoss = false;
		m_leveManager.isHurtBoss = false;
		if (m_leveManager.isGuiding && m_leveManager.isSwapToStopGuide) {
			m_leveManager.GuideOver ();
		}
		isNewTurnMagic = true;
	}
	/// <summary>
	/// Collects the item when it sits on a flagged drop cell, is of Specail type and has color slot
	/// special, Pos1 or Pos2; its ItemPool cell is then cleared.
	/// </summary>
	void CheckSpecial(GameObject m_item, Vector2 m_pos) {
		if (checkSpecailDrop(m_pos)) {
			if (m_item.GetComponent<ItemManager> ().m_Color == M_ItemColor.Color_specail || m_item.GetComponent<ItemManager> ().m_Color == M_ItemColor.Color_specail_Pos1 || m_item.GetComponent<ItemManager> ().m_Color == M_ItemColor.Color_specail_Pos2) {
				if (m_item.GetComponent<ItemManager> ().ItemType == M_ItemType.Specail) {
					m_moveEffectManager.SpecialCollect (m_item, 0.1f);//删除机关元件
					ItemPool [(int)m_pos.x, (int)m_pos.y] = null;
				}
			}
		}
	}
	/// <summary>
	/// Tweens an item to a local position and claims the target cell in ItemPool immediately,
	/// before the tween finishes.
	/// </summary>
	IEnumerator MoveTo (GameObject m_item, Vector2 m_movePosition, float time)
	{
		m_item.transform.DOMove (m_movePosition, time).SetEase (Ease.InSine);
		ItemPool[Mathf.RoundToInt(m_movePosition.x / UnitScale) + 4, Mathf.RoundToInt(m_movePosition.y / UnitScale) + 4] = m_item;
		yield return new WaitForSeconds(time);
	}
	/// <summary>
	/// Slides one swap partner. After the move it returns to the stay state and, one frame later,
	/// is re-layered for its new row.
	/// </summary>
	IEnumerator MoveToExchange(GameObject m_item,Vector2 m_movePosition,float time){
		m_item.GetComponent<ItemManager>().AnimState = M_ItemAnimState.exchange;
		Vector3 movePos = m_movePosition;
		movePos.z = m_item.transform.position.z;
		m_item.transform.DOMove(movePos, time).SetEase(Ease.OutSine);
		yield return new WaitForSeconds(time);
		if (m_item != null) {
			m_item.GetComponent<ItemManager>().AnimState = M_ItemAnimState.stay;
			yield return null;
			M_Functions.SetItemLayer(m_item, Mathf.RoundToInt(m_movePosition.y / UnitScale + 4));
		}
	}
	/// <summary>
	/// Slides the other partner at z = -100 so it draws in front during the swap. It scales to 1.5
	/// over the first 30% of the time and back to 1 over the rest, ending at z = row - 9.
	/// isSwapItem is cleared when it finishes.
	/// </summary>
	IEnumerator MoveToExchange2(GameObject m_item,Vector2 m_movePosition,float time){
		Transform m_ItemTransform = m_item.transform;
		m_item.GetComponent<ItemManager>().AnimState = M_ItemAnimState.exchange;
		Vector3 m_pos = m_ItemTransform.localPosition;
		m_pos.z = -100;		
		m_ItemTransform.localPosition = m_pos;
		float posY = m_movePosition.y + 100;
		if (m_pos.y - m_movePosition.y > 20) {//两者的Y轴差别大于20，这种情况只能是在Y轴上反方向。
			posY -= 120;//去另一方向
		} else if (m_movePosition.y - m_pos.y > 20) {
			posY -= 120;	
		}
		int deep = Mathf.RoundToInt (m_movePosition.y / UnitScale + 4);
		m_ItemTransform.DOMove (new Vector3(m_movePosition.x,m_movePosition.y, -9+ deep), time).SetEase(Ease.OutQuint);
		m_ItemTransform.DOScale(1.5f, 0.3f * time).SetEase(Ease.OutSine );

		yield return new WaitForSeconds (time * 0.3f);
		m_ItemTransform.DOScale (1f, 0.7f * time).SetEase(Ease.InSine );
		yield return new WaitForSeconds (time * 0.7f);
		isSwapItem = false;
		if (m_item != null) 
		{
			m_item.GetComponent<ItemManager>().AnimState = M_ItemAnimState.stay;
			yield return null;
			M_Functions.SetItemLayer(m_item, deep);			
		}
	}
	/// <summary>
	/// Builds the floor one frame after Start, then turns map codes into blockers and special
	/// items. It records preload cells, generates a random layout and re-rolls it until
	/// MarchManager.IfHasMarch accepts it, and finally signals Update to place items 0.4 s later.
	/// </summary>
	IEnumerator initFloor ()
	{
		yield return new WaitForEndOfFrame ();
		for (int i = 0; i < 9; i ++) {
			for (int j = 0; j < 9; j ++) {
				GameObject tempFloor;				
				// Alternates the two floor prefabs by the parity of column + row.
				if ((i + j) % 2 == 1) {
					tempFloor = m_Floors [0];
				} else {
					tempFloor = m_Floors [1];
				}
				GameObject newFloor = (GameObject)Instantiate (tempFloor, Vector3.zero, Quaternion.identity);
				newFloor.transform.localScale = newFloor.transform.localScale;
				//设置位置关系
				newFloor.transform.SetParent (m_transform);
				newFloor.GetComponent<RectTransform> ().localPosition = new Vector2 ((j - 4) * UnitScale, (i - 4) * UnitScale);
				FloorPool [j, i] = newFloor.GetComponent<SquareManager> ();
				FloorPool [j, i].setPositionZ (i);
				// The map is stored row-major: row i, column j is map[i * 9 + j], while the pools
				// are indexed [column,row].
				int setNumber = m_leveManager.map [i * 9 + j];
				FloorPool [j, i].setState ((M_SquareState)(setNumber)); 
				// Codes 2–4 and 22–24 create stones; codes below 20 use block 0 and the others
				// block 2. The stone fills ItemPool so no item spawns there.
				if ((setNumber > 1 && setNumber < 5) || (setNumber > 21 && setNumber < 25)) {//石头(石头数量的增减数量直接修改上面的数值判断即可)
					Vector3 m_initLocalPos = new Vector3 ((j - 4) * UnitScale, (i - 4) * UnitScale);
					GameObject MultyColorStone = (GameObject)Instantiate (m_Blocks [setNumber < 20 ? 0 : 2], Vector3.zero, Quaternion.identity);
					MultyColorStone.transform.parent = m_transform;
					MultyColorStone.transform.localPosition = m_initLocalPos;
					MultyColorStone.GetComponent<StoneManager> ().SetStone ((M_SquareState)setNumber, true);//初始化石头图层等。
					M_Functions.SetItemLayer (MultyColorStone, i);
					ItemPool [j, i] = MultyColorStone;
				} else if (setNumber == 11) {
					// Code 11 records a boss centre one cell up and right of this square.
					m_BossCenter = new Vector2 (j + 1, i + 1);
				} else if (setNumber == 26) {
                    if (!m_leveManager.isMod_SantaGift) {
                        m_leveManager.isMod_SantaGift = true;
                    }
					Vector3 m_initLocalPos = new Vector3 ((j - 4) * UnitScale, (i - 4) * UnitScale);
					GameObject SantaExpress = (GameObject)Instantiate (m_Blocks [3], Vector3.zero, Quaternion.identity);
					SantaExpress.transform.parent = m_transform;
					SantaExpress.transform.localPosition = m_initLocalPos;
					SantaExpress.GetComponent<StoneManager> ().SetStone (M_SquareState.SantaGift, false);//初始化礼物图层等
					M_Functions.SetItemLayer (SantaExpress, i);
					ItemPool [j, i] = SantaExpress;
    
                } else if (setNumber == 27) {
					FloorPool [j, i].setState (M_SquareState.Normal);
					if (!m_leveManager.isMod_BombBox) {
						m_leveManager.isMod_BombBox = true;
					}
					Vector3 m_initLocalPos = new Vector3 ((j - 4) * UnitScale, (i - 4) * UnitScale);
					GameObject BombBox = (GameObject)Instantiate (m_Blocks [4], Vector3.zero, Quaternion.identity);
					BombBox.transform.parent = m_transform;
					BombBox.transform.localPosition = m_initLocalPos;
					BombBox.GetComponent<ItemManager> ().SetBombBox (m_leveManager.BombStepInLevel, false);
					BombBox.GetComponent<StoneManager> ().SetStone (M_SquareState.BombBox, false);//初始化石头图层等。
					M_Functions.SetItemLayer (BombBox, i);
					ItemPool [j, i] = BombBox;
					m_leveManager.BombsInLevel++;
				} else if (setNumber == 28) {
					FloorPool [j, i].setState (M_SquareState.Normal);
					Vector3 m_initLocalPos = new Vector3 ((j - 4) * UnitScale, (i - 4) * UnitScale);
					GameObject MagicBottle = (GameObject)Instantiate (m_Blocks [5], Vector3.zero, Quaternion.identity);
					MagicBottle.transform.parent = m_transform;
					MagicBottle.transform.localPosition = m_initLocalPos;
					MagicBottle.GetComponent<ItemManager> ().SetMagicBottle ();
					M_Functions.SetItemLayer (MagicBottle, i);
					ItemPool [j, i] = MagicBottle;
					m_leveManager.m_MagicBottleInGame++;
					m_leveManager.m_TotleMagicBottle--;
				} else if (setNumber == 29) {
					if (!m_leveManager.isMod_MagicGrass) {
						m_leveManager.isMod_MagicGrass = true;
					}
				} else if (setNumber == 15) {
					FloorPool [j, i].setState (M_SquareState.Normal);
					bool isCollect0 = true;
					if (M_Functions.RandomInt (2) > 0 || m_leveManager.SpecialNeed1 <= 0) {
						if ((M_ItemColor)m_leveManager.m_Collection2 != M_ItemColor.Color_Null && m_leveManager.SpecialNeed2 > 0) {
							isCollect0 = false;
						}
					}
					Vector3 m_initLocalPos = new Vector3 ((j - 4) * UnitScale, (i - 4) * UnitScale);
					GameObject specialItem = (GameObject)Instantiate (m_SpecialItems [0], Vector3.zero, Quaternion.identity);
					specialItem.transform.parent = m_transform;
					specialItem.transform.localPosition = m_initLocalPos;
					specialItem.GetComponent<ItemManager> ().setSpecialAnim (M_SpecialAnim.Pumpking);
					if (isCollect0) {
						m_leveManager.SpecialNeed1--;
						specialItem.GetComponent<ItemManager> ().m_Color = M_ItemColor.Color_specail_Pos1;
					} else {
						m_leveManager.SpecialNeed2--;
						specialItem.GetComponent<ItemManager> ().m_Color = M_ItemColor.Color_specail_Pos2;
					}
					m_leveManager.m_specailItemInGame++;
					M_Functions.SetItemLayer (specialItem, i);
					ItemPool [j, i] = specialItem;
				}
                if (!m_leveManager.isMod_Scorched && setNumber == 51) {
					m_leveManager.isMod_Scorched = true;
                }
			}
		}
		if (m_leveManager.isMod_SpecailCollect) {
			m_leveManager.PreLoadSpecialItem ();
		}
		m_preLoadPoses.Clear ();
		System.Collections.ArrayList m_preLoadItems = m_leveManager.m_PreLoadItems;
		System.Collections.ArrayList m_FiveMarchPoses = new System.Collections.ArrayList();
		System.Collections.ArrayList m_CurrentMultyItems = new System.Collections.ArrayList();
		// Preload cells are excluded from random filling, their values go into ItemIndex, and
		// special-item cells are listed separately for the IfHasMarch validation.
		for (int i = 0; i < m_preLoadItems.Count; i++) {
			int[] datas = (int[])m_preLoadItems [i];
			m_preLoadPoses.Add (new Vector2 (datas [2], datas [3]));
			ItemIndex [datas [2], datas [3]] = datas [1];
			switch ((M_ItemType)datas[0]) {
			case M_ItemType.CrossMarch:	//Cross:
				m_CurrentMultyItems.Add(new Vector2(datas[2], datas[3]));
				break;
			case M_ItemType.FourMarch_Column:	//FourMarch_Column
				m_CurrentMultyItems.Add(new Vector2(datas[2], datas[3]));
				break;
			case M_ItemType.FourMarch_Row:	//FourMarch_row:
				m_CurrentMultyItems.Add(new Vector2(datas[2], datas[3]));
				break;
			case (M_ItemType)1://fiveMarch:
				m_CurrentMultyItems.Add(new Vector2(datas[2], datas[3]));
				m_FiveMarchPoses.Add(new Vector2(datas[2], datas[3]));
				break;
			}
		}
		// Fills the random cells, then re-rolls the whole layout until MarchManager.IfHasMarch
		// accepts it together with the preloaded special items.
		SetItemIndex ();
		while (!m_marchManager.IfHasMarch (ItemIndex, m_CurrentMultyItems, m_FiveMarchPoses)) {
			SetItemIndex ();
		}
		m_leveManager.floorPool = FloorPool;
		m_leveManager.createEdgeAndShadow ();//此处防止动态修改地图时出现Bug
		yield return new WaitForSeconds (0.4f);
		isReadyToStart = true;
	}
	/// <summary>
	/// Assigns a random 1-based item index to every fillable empty cell, scanning row by row from
	/// the bottom and left to right. Codes 0 and 14, codes of 100 and above, occupied cells and
	/// preload cells are skipped. If a cell cannot avoid a ready-made three, the whole fill
	/// restarts through recursion.
	/// </summary>
	void SetItemIndex ()
	{
		for (int i = 0; i < 9; i ++) {
			for (int j = 0; j < 9; j ++) {
				int posType = m_leveManager.map [i * 9 + j];
				if (posType != 0 && posType != 14 && posType < 100 && ItemPool [j, i] == null && !m_preLoadPoses.Contains (new Vector2 (j, i))) {
					ItemIndex [j, i] = m_leveManager.RandomItemIndex () + 1;
					System.Collections.Generic.Dictionary<int, int> UsedIndex = new System.Collections.Generic.Dictionary<int, int> ();
					if (!checkItemIndex (j, i, UsedIndex)) {
						Debug.Log ("重新随机！");
						SetItemIndex ();
						return;
					}
				}
			}
		}
	}
	/// <summary>
	/// Rejects ready-made threes at cell (i,j). Because of the fill order only the two cells to the
	/// left and the two below are already set, so only those are examined. Other indices are tried
	/// through LevelManager.ChangeItemIndex, with 100 meaning none remain; then neighbour values
	/// are swapped as a last resort. Returns false when nothing breaks the three.
	/// </summary>
	bool checkItemIndex (int i, int j, System.Collections.Generic.Dictionary<int, int> UsedIndex)
	{
		if (CheckIsItemMarch (i, j)) {
			UsedIndex.Add (UsedIndex.Count, ItemIndex [i, j]);
			int index = m_leveManager.ChangeItemIndex (UsedIndex);
			// All indices are used up: each used value is retried here, and any equal neighbour is
			// changed to another used value until neither cell forms a three.
			if (index == 100) {
				System.Collections.Generic.Dictionary<int, int> tempDict = new System.Collections.Generic.Dictionary<int, int> ();
				for (int t = 0, count = UsedIndex.Count; t < count; t++) {
					ItemIndex [i, j] = UsedIndex [t];
					if (i > 0 && ItemIndex [i - 1, j] == ItemIndex [i, j]) {
						tempDict = new System.Collections.Generic.Dictionary<int, int> ();
						for (int p = 0; p < count; p++) {
							if (p == t) {
								continue;
							}
							ItemIndex [i - 1, j] = UsedIndex [p];
							if (!CheckIsItemMarch (i - 1, j) && !CheckIsItemMarch (i, j)) {
								return true;
							}
						}
						ItemIndex [i - 1, j] = UsedIndex [t];
					}
					if (j > 0 && ItemIndex [i, j - 1] == ItemIndex [i, j]) {
						tempDict = new System.Collections.Generic.Dictionary<int, int> ();
						for (int p = 0; p < count; p++) {
							if (p == t) {
								continue;
							}
							ItemIndex [i, j - 1] = UsedIndex [p];
							if (!CheckIsItemMarch (i, j - 1) && !CheckIsItemMarch (i, j)) {
								return true;
							}
						}
						ItemIndex [i, j - 1] = UsedIndex [t];
					}
					if (i > 1 && ItemIndex [i - 2, j] == ItemIndex [i, j]) {
						tempDict = new System.Collections.Generic.Dictionary<int, int> ();
						for (int p = 0; p < count; p++) {
							if (p == t) {
								continue;
							}
							ItemIndex [i - 2, j] = UsedIndex [p];
							if (!CheckIsItemMarch (i - 2, j) && !CheckIsItemMarch (i, j)) {
								return true;
							}
						}
						ItemIndex [i - 2, j] = UsedIndex [t];
					}
					if (j > 1 && ItemIndex [i, j - 2] == ItemIndex [i, j]) {
						tempDict = new System.Collections.Generic.Dictionary<int, int> ();
						for (int p = 0; p < count; p++) {
							if (p == t) {
								continue;
							}
							ItemIndex [i, j - 2] = UsedIndex [p];
							if (!CheckIsItemMarch (i, j - 2) && !CheckIsItemMarch (i, j)) {
								return true;
							}
						}
						ItemIndex [i, j - 2] = UsedIndex [t];
					}
				}
				return false;
			} else {
				// Takes the alternative index and re-checks it, adding to UsedIndex each time, so
				// the recursion ends once ChangeItemIndex returns 100.
				ItemIndex [i, j] = index;
				return checkItemIndex (i, j, UsedIndex);
			}
		} else {
			return true;
		}
	}
	/// <summary>
	/// True when ItemIndex[i,j] has three equal values in a row inside the five-cell window around
	/// it, horizontally or vertically. Index 42 is treated as 8, and neighbours holding 42 are
	/// rewritten to 8 in ItemIndex.
	/// </summary>
	bool CheckIsItemMarch (int i, int j)
	{
		//行
		bool isItemMarch = false;
		int nums = 0;
		int itemType = ItemIndex [i, j];
		if (itemType == 42) {
			itemType = 8;
		}
		for (int m = -2; m < 3; m++) {
			if (i + m >= 0 && i + m < 9) {//超出8就停止检查
				if (ItemIndex [i + m, j] == 42) {
					ItemIndex [i + m, j] = 8;
				}
                // Counts consecutive equal cells, and off-board or different cells reset the run.
                // With cells i-2 and i-1 equal to the centre, the count reaches 3 at offset 0.
                if (ItemIndex[i + m, j] == itemType) {
                    nums++;
                    if (nums > 2) {
                        isItemMarch = true;
                        break;
                    }
                } else {
                    nums = 0;
                }
            } else {
                nums = 0;
            }
		}
		nums = 0;
		for (int n = -2; n < 3; n++) {	
			if (j + n >= 0 && j + n < 9) {//超出8就停止				
				if (ItemIndex [i, j + n] == 42) {
					ItemIndex [i, j + n] = 8;
				}
                if (ItemIndex[i, j + n] == itemType) {
                    nums++;
                    if (nums > 2) {
                        isItemMarch = true;
                        break;
                    }
                } else {
                    nums = 0;
                }
            } else {
                nums = 0;
            }
		}
		return isItemMarch;
	}
	/// <summary>
	/// Converts a held drag into a swap. The dominant axis wins once its distance from the press
	/// exceeds SlideUnit: with SlideUnit 80, dx = -100 and dy = 30 give direction (-1, 0). Drags
	/// beyond the board edge or toward an off-board neighbour are ignored.
	/// </summary>
	void GetInput ()
	{//根据屏幕分辨率判断拖拽方向
		touchSpeed = new Vector3(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));

		if (touchSpeed.magnitude > 0)
		{
			isSlide = true;
		}

		if (Input.GetMouseButton(0))//抬起为0
		{

			Vector2 temp = Camera.main.ScreenToWorldPoint(Input.mousePosition);//鼠标按下或者拖拽的世界坐标
			lastPosition = temp;
			if (isClick)
			{
				if (checkEdgeByPixel(temp))//限制不能拖出屏幕
				{
					return;
				}
                if (Mathf.Abs(temp.x - currentPositionByPexil.x) > SlideUnit && Mathf.Abs(temp.x - currentPositionByPexil.x) > Mathf.Abs(temp.y - currentPositionByPexil.y))
                {
                    int distance = (int)(temp.x - currentPositionByPexil.x);//进入这个if里，distance肯定不为0.
                    Vector2 direction = new Vector2((distance / Mathf.Abs(distance)), 0);
                    if (checkEdgeByIndex(currentPositionByIndex + direction)) {
                        return;
                    }
                    targetPositionByIndex = currentPositionByIndex + direction;
                    targetPositionByPexil = targetPositionByIndex * UnitScale;
                    targetItem = ItemPool[Mathf.RoundToInt(targetPositionByIndex.x + 4), Mathf.RoundToInt(targetPositionByIndex.y + 4)];
                    SwapItemByIndex(currentPositionByIndex, targetPositionByIndex, false);
                    isUseStep = true;
                }
                else if (Mathf.Abs(temp.y - currentPositionByPexil.y) > SlideUnit)
                {
                    int distance = (int)(temp.y - currentPositionByPexil.y);
                    Vector2 direction = new Vector2(0, (distance / Mathf.Abs(distance)));
                    if (checkEdgeByIndex(currentPositionByIndex + direction)) {
                        return;
                    }
                    targetPositionByIndex = currentPositionByIndex + direction;
                    targetPositionByPexil = targetPositionByIndex * UnitScale;
                    targetItem = ItemPool[Mathf.RoundToInt(targetPositionByIndex.x + 4), Mathf.RoundToInt(targetPositionByIndex.y + 4)];
                    SwapItemByIndex(currentPositionByIndex, targetPositionByIndex, false);
                    isUseStep = true;
                }
            }
		}
	}

	bool checkEdgeByPixel (Vector2 position)
	{
        return checkEdgeByIndex(position / UnitScale);
    }
	/// <summary>
	/// Treats anything more than 4.6 cells from the centre as off the board. The outermost cells
	/// are at ±4, so there is a 0.6-cell margin.
	/// </summary>
	bool checkEdgeByIndex (Vector2 position)
	{
        if (Mathf.Abs(position.x) > 4.6f || Mathf.Abs(position.y) > 4.6f) {
            return true;
        }
        return false;
    }
	/// <summary>
	/// Runs one check pass. If a match exists, it starts the explosions (or the first harvest step)
	/// and spends a move if a swap caused it. If none exists, it advances harvest, fires the next
	/// queued color bomb, or returns the board to waitToPlay.
	/// </summary>
	void checkMatch ()
	{
		{
			if (m_marchManager.checkMatch ())
			{//初步生成Order队列/多重爆炸队列/生成合成道具+生成点
				// The first harvest match starts converting leftover steps instead of exploding.
				// isFirstHarvest keeps it from restarting.
				if (isHarvest && isFirstHarvest && m_leveManager.getSteps () > 0) {
					m_gameState = M_GameState.justWait;
					StartCoroutine (HarvestStepChange (HarvestOrigCount));
					isFirstHarvest = false;
				} else {
					isMarchSucces = true;
					m_gameState = M_GameState.justWait;
					destroyAndCreatNewItems ();
					// Only matches caused directly by a swap cost a move. Cascades leave isUseStep
					// false.
					if (isUseStep) {
						m_leveManager.moveOnce ();
						isNewMoveCheck = true;
						isUseStep = false;
					}
				}
			} else {
				if (isHarvest) {
					if (m_leveManager.getSteps () > 0) {
						m_gameState = M_GameState.justWait;
						StartCoroutine (HarvestStepChange (HarvestOrigCount));
					} else {
						m_gameState = M_GameState.levelComplete;
						m_leveManager.HarvestEnd ();
					}
				} else {
					// Queued color bombs fire one per check pass, and each is removed from both
					// lists when it starts.
					if (m_BombStartList.Count > 0 && m_gameState != M_GameState.waitToColorBomb) {
						m_BombStartList [0].Bomb_Go.GetComponent<ColorBombManager> ().BombStart ();
						m_gameState = M_GameState.waitToColorBomb;
						if (m_ColorBombs.Contains (m_BombStartList [0])) {
							m_ColorBombs.Remove (m_BombStartList [0]);
						}
						m_BombStartList.RemoveAt (0);
					} else {
						if (isMarchSucces) {
							m_gameState = M_GameState.waitToPlay;
							// waitTime -1 makes waitToPlay continue on its next frame without a
							// delay.
							waitTime = -1;
							isMarchSucces = false;
						} else {
							if (!isNewMoveCheck) {
								m_gameState = M_GameState.waitToPlay;
								waitTime = -1;
							}//从初始化状态过来的，需要置State为playing。不然没有棋子被消除且isClick为true时无法置state为playing。且如果waittime不是为-1，则这个if语句的条件不会执行
							isResetAllItems = false;//重置过的地图情况下重置成功，这个标记置为true，不然会让玩家检测道具是否在这个瞬间消除引起误判。
							m_gameState = M_GameState.waitToPlay;
							isSquareMarchCheck = false;
						}
					}
					// Any check that finds no match restarts the idle-hint timer.
					waitHintTime = HintTime;
				}
			}
		}
	}
	void destroyAndCreatNewItems ()
	{
		destroyAndCreatNewItems (false);
	}
	/// <summary>
	/// Picks the explosion route for the current matches. Swap matches are re-examined for
	/// five-matches or bombs, tool matches reuse the tool's cells as a lightning list, and anything
	/// else explodes group by group. explosionCount restarts at zero and each route takes one count
	/// that it releases itself.
	/// </summary>
	void destroyAndCreatNewItems (bool isHarvest)
	{
		bool isHaveFiveMarch = false;
		explosionCount = 0;//因为只有Waitcreat的时候调用，这个时候理应为0，但是由于Bug这个是为了统计记数
		bool isFromExchange = false;
		if (isExchangeMarch) {
			isExchangeMarch = false;//这个作用只为了在查到爆炸按FIVEMARCH，即只有交换棋子才会产生这种情况
			isFromExchange = true;
			#region For fiveMarchExplosion
			m_marchManager.checkExchangeExplosion (targetItem, currentItem);//对《交换元件》的情况在此进行重新检测，主要检测5连成并产生爆炸,没有5连则判断多重爆炸。
			if (m_FiveMarchMultyExploList.Count > 0)//乱序爆炸在多重爆炸后处理
			{
				explosionCount++;
				StartCoroutine (doFiveMarchExpolosin ());
				isHaveFiveMarch = true;
				FiveMarch2FourMarch = 0;
			} else {
				explosionCount ++;
				doMultyExplosion ();
			}
			#endregion
		} else if (isToolMarch) {
			m_FiveMarchMultyExploList = m_toolDestryItem;
			explosionCount ++;
			StartCoroutine (doFiveMarchExpolosin ());
			isHaveFiveMarch = true;		
		} else {
			explosionCount++;
			StartCoroutine (doOrderExplosions ());		//!!!顺序爆炸新方法--更改为一次检查完成后一起爆炸
		}
		// The lightning routes set their own waiting state in doFiveMarchExpolosin; other routes
		// go to waitToCreateNew, which waits for explosionCount.
		if (!isHaveFiveMarch) {
			m_gameState = M_GameState.waitToCreateNew;//亦为调整Swap时出现的卡顿休闲。
		}
	}
	/// <summary>
	/// Sends lightning from a source cell to every cell in m_FiveMarchMultyExploList, and each
	/// strike later converts or clears its target. For tools the source is the cell above the
	/// target and the index comes from the target's type. Otherwise the first multi-explosion entry
	/// gives the index, and a FiveMarch item in the match becomes the centre and scores.
	/// </summary>
	IEnumerator doFiveMarchExpolosin ()
    {
        Vector2 m_FirstPos = M_Functions.Pos_Unavailable;
		Vector2 LocalPos;
		// 1000 is kept unless the tool target is a cross (1001), a four-match item (1002) or a
		// square item (1003).
		int index = 1000;
		if (isToolMarch) {
			LocalPos = m_toolTargetPos + Vector2.up;
            m_FiveMarchColor = m_toolTarget.GetComponent<ItemManager>().m_Color;
            switch (m_toolTarget.GetComponent<ItemManager>().ItemType)
            {
                case M_ItemType.CrossMarch:
                    index = 1001;
                    break;
                case M_ItemType.FourMarch_Column:
                    index = 1002;
                    break;
                case M_ItemType.FourMarch_Row:
                    index = 1002;
                    break;
                case M_ItemType.SquareMarch:
                    index = 1003;
                    break;
                default:
                    break;
            }
        } else {
            System.Collections.ArrayList temp = (System.Collections.ArrayList)m_wholeMarch.Clone();
            bool isHaveCenter = false;
            LocalPos = (Vector2)((System.Collections.ArrayList)m_MultyExplosionList[0])[0];
            m_FiveMarchColor = M_ItemColor.Color_Null;
			index = (int)((System.Collections.ArrayList)m_MultyExplosionList[0])[1];
			for (int i = 0; i < temp.Count; i++) {
				Vector2 m_pos = (Vector2)temp [i];
				GameObject m_item = ItemPool [Mathf.RoundToInt (m_pos.x), Mathf.RoundToInt (m_pos.y)];
				if (m_item != null) {
                    if (!isHaveCenter && m_item.GetComponent<ItemManager>().ItemType == M_ItemType.FiveMarch) {
                        isHaveCenter = true;
                        LocalPos = m_pos;
                        m_multyExplosionEffect_5 = m_item.transform.FindChild("Item").GetComponent<MultyExPlosionEffect_5>();//这个变量记录5消爆炸的中心点
                        m_multyExplosionEffect_5.setAnimation(M_Functions.AniamtionAction.baozha_xunhuan_5, true);
                        ItemPool[Mathf.RoundToInt(m_pos.x), Mathf.RoundToInt(m_pos.y)] = null;
                        // Index 1050 scores 600 at the centre and any other index scores 1500. The
                        // position is converted to local coordinates with (pos - 4) * UnitScale.
                        if (index == 1050) {
                            m_leveManager.addScore(600, m_pos * UnitScale - Vector2.one * 4 * UnitScale, 0.2f, Common_Expand.getScoreColor(m_item));
                        } else {
                            m_leveManager.addScore(1500, m_pos * UnitScale - Vector2.one * 4 * UnitScale, 0.2f, Common_Expand.getScoreColor(m_item));//聚合后给分
                        }
					} else {
						// Non-centre items in the match give the target color for created items.
						// The last one found becomes m_FirstPos and is struck first.
						m_FiveMarchColor = m_item.GetComponent<ItemManager> ().m_Color;//在任何情况下一组的5消道具颜色一致。
						m_FirstPos = m_pos;
					}
				}
			}
		}
		int lastY = 100;
		// Sets how many strikes must report back before Update lets the explosion happen.
		fiveMarchCount = m_FiveMarchMultyExploList.Count;
		m_gameState = M_GameState.waitToFiveMarchExplosion;
		m_CheckPoses1050.Clear();
		float DealtTime = 0.2f;
		// Strikes on a new row wait about DealtTime. Lists longer than 8 shorten it to 0.1 + 1/n,
		// so 20 targets give 0.15 s.
		if (m_FiveMarchMultyExploList.Count > 8) {//跳数多的时候缩短间隔
			DealtTime = 0.1f + 1f / m_FiveMarchMultyExploList.Count;
		}
		if (m_FirstPos != M_Functions.Pos_Unavailable) {
            Vector2 m_posIndex = m_FirstPos;
            int thisY = Mathf.RoundToInt (m_posIndex.y);
            if (lastY == 100) {
                lastY = thisY;
            }
            if (thisY != lastY) {
                yield return new WaitForSeconds(DealtTime * UnityEngine.Random.Range(0.8f, 1.2f));
                lastY = thisY;
            }
            Vector2 targetPos = FloorPool[Mathf.RoundToInt(m_posIndex.x), thisY].transform.localPosition;
            Vector2 localPosition = (LocalPos - Vector2.one * 4) * UnitScale;
            Vector2 temp = targetPos - localPosition;
            float lengthY = temp.magnitude / 450;
            StartCoroutine(createLighting(localPosition, temp, m_posIndex, index));
            if (index == 1050)
            {
                System.Collections.ArrayList m_Pairs = new System.Collections.ArrayList();
				m_Pairs.Add(m_posIndex);
				m_Pairs.Add(M_ItemType.Normal);
                m_CheckPoses1050.Add(m_Pairs);
            }
        }
        // m_FirstPos is skipped here because it was already struck.
        for (int i = 0; i < m_FiveMarchMultyExploList.Count; i++) {
            Vector2 m_posIndex = (Vector2)m_FiveMarchMultyExploList[i];
            if (m_posIndex == m_FirstPos)
            {
                continue;
            }
            int thisY = Mathf.RoundToInt(m_posIndex.y);
            if (lastY == 100)
            {
                lastY = thisY;
            }
            if (thisY != lastY)
            {
                yield return new WaitForSeconds(DealtTime * UnityEngine.Random.Range(0.8f, 1.2f));
                lastY = thisY;
            }
            Vector2 targetPos = FloorPool[Mathf.RoundToInt(m_posIndex.x), thisY].transform.localPosition;
            Vector2 localPosition = (LocalPos - Vector2.one * 4) * UnitScale;
            Vector2 temp = targetPos - localPosition;
            float lengthY = temp.magnitude / 450;
            StartCoroutine(createLighting(localPosition, temp, m_posIndex, index));
            if (index == 1050)
            {
                System.Collections.ArrayList m_Pairs = new System.Collections.ArrayList();
                m_Pairs.Add(m_posIndex);
                m_Pairs.Add(M_ItemType.Normal);
                m_CheckPoses1050.Add(m_Pairs);
            }
        }
    }
    IEnumerator createLighting(Vector2 localPosition,Vector2 temp,Vector2 m_posIndex,int index) {//生成闪电组件
        yield return createHarvestLightning (localPosition, temp, m_posIndex, index, false);
    }

    /// <summary>
    /// Spawns one lightning bolt from localPosition along temp, stretched by length / 450 and
    /// rotated by -atan2 in degrees minus 90, with a Y flip. A vector (0, 450) gives scale 1 and a
    /// z rotation of -180. Only the very first bolt skips the random 0–0.6 s delay.
    /// </summary>
    IEnumerator createHarvestLightning(Vector2 localPosition,Vector2 temp, Vector2 m_posIndex, int index, bool isHarvest) {//生成闪电组件
        float lengthY = temp.magnitude / 450;
        if (m_leveManager.isFirstLightning) {
            m_leveManager.isFirstLightning = false;//开头的闪电只特效不音效
        } else {
            yield return new WaitForSeconds(UnityEngine.Random.Range(0f,0.6f));
        }
        GameObject m_Light = m_LightningHarvest;
        GameObject lighting = Instantiate(m_Light, localPosition, Quaternion.Euler(0f, 180f, -Mathf.Atan2(temp.y, temp.x) / 3.1415926f * 180 - 90)) as GameObject;//通过角度生成角度控制。
        lighting.transform.localScale = new Vector2(1, lengthY);
        lighting.GetComponent<MultyExPlosionEffect>().setAnimation(index, m_posIndex, isHarvest);
    }
    /// <summary>
    /// Like createHarvestLightning, but the effect spawns at the item's world position, and after
    /// the first one the random delay is only 0–0.2 s.
    /// </summary>
    IEnumerator createHarvestFx(Vector2 localPosition, GameObject item, Vector2 m_posIndex, int index, bool isHarvest, int x = -1, int y = -1) {//生成闪电组件
        Vector2 temp = item.transform.position;
        if (m_leveManager.isFirstLightning) {
            m_leveManager.isFirstLightning = false;//开头的闪电只特效不音效
        } else {
            yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.2f));
        }

        GameObject fxObj = Instantiate(m_harvestFx, temp, Quaternion.identity) as GameObject;
        fxObj.transform.localScale = Vector3.one;
        fxObj.GetComponent<MultyExPlosionEffect>().setAnimation(index, m_posIndex, isHarvest);
    }
    /// <summary>
    /// Entry point for a finished strike. When the target cell is empty the count just drops by
    /// one. Otherwise it is raised again because the coroutine overload lowers it, so each strike
    /// lowers fiveMarchCount exactly once.
    /// </summary>
    public void resetFiveMarchExplosionItems(int index, Vector2 m_pos) {
        fiveMarchCount--;
        int x = Mathf.RoundToInt(m_pos.x);
        int y = Mathf.RoundToInt(m_pos.y);
        GameObject m_item = ItemPool[x, y];
        if (m_item == null) {
            return;
        }
        fiveMarchCount++;
        StartCoroutine(resetFiveMarchExplosionItems(index, m_pos, false));
    }
	/// <summary>
	/// Turns a struck normal item into a special item according to the strike index. 1001/1010
	/// gives a cross (in harvest it keeps the item's own color and replays its entrance), 1002/1020
	/// a four-match item, and 1003/1030 a square item. Every struck item gets a looping lightning
	/// child and starts dancing.
	/// </summary>
	public IEnumerator resetFiveMarchExplosionItems(int index,Vector2 m_pos, bool isHarvest) {
		fiveMarchCount--;
		int x = Mathf.RoundToInt (m_pos.x);
		int y = Mathf.RoundToInt (m_pos.y);
		GameObject m_item = ItemPool [x, y];
		if (m_item != null) {
			GameObject m_lightEffect = (GameObject)Instantiate (m_lightning, (m_pos - Vector2.one * 4) * UnitScale, Quaternion.identity);
			m_lightEffect.name = "FiveEffect";
			m_lightEffect.transform.parent = m_item.transform;
			m_lightEffect.GetComponent<SkeletonAnimation> ().state.SetAnimation (1, M_Functions.AniamtionAction.putong_xunhuan_5, true);
			m_item.GetComponent<ItemManager> ().StartFiveMarchDance ();
            
			if (m_item.GetComponent<ItemManager> ().ItemType == M_ItemType.Normal) {
                if (index == 1001 || index == 1010) {
                    M_ItemColor tempColor = m_FiveMarchColor;
                    if (isHarvest) {
                        tempColor = m_item.GetComponent<ItemManager>().m_Color;
                    }
                    Destroy(ItemPool[x, y]);
					ItemPool [x, y] = CreateCrossItem (new Vector2 (x, y), tempColor);
					ItemPool[x, y].transform.localScale = Vector2.one * 1;//1500的缩放值
					if (isHarvest) {
						m_moveEffectManager.entrance(ItemPool[x, y], m_pos, 0);
						yield return new WaitForSeconds(0.35f);
						if (ItemPool[x, y] != null) {
							ItemPool[x, y].GetComponent<ItemManager>().StartFiveMarchDance();
						}
					}
				} else if(index == 1002 || index == 1020){	//lie,Order=2
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.MultyItemCreate_Four);
                    GameObject m_MultyItem;
                    M_ItemType mType = M_ItemType.FourMarch_Column;
					// Successive four-match conversions go column first, then row, then random:
					// counter 0 gives a column, 1 gives a row, and 2 or more picks with
					// RandomInt(2). The counter is reset to 0 when a swap starts a five-match.
					int randomType = FiveMarch2FourMarch;//多个四分道具改为一竖一横
					if (randomType > 1) {
						 randomType = M_Functions.RandomInt (2);
					}
                    if (randomType == 0) {
                        m_MultyItem = (GameObject) Instantiate(m_MultyItems[0], Vector2.zero, Quaternion.identity);
                    } else {
                        mType = M_ItemType.FourMarch_Row;
                        m_MultyItem = (GameObject) Instantiate(m_MultyItems[0], Vector2.zero, Quaternion.Euler(0f, 0f, 90f));
                    }
					FiveMarch2FourMarch ++;
                    m_MultyItem.transform.parent = ItemPool[x, y].transform;
                    m_MultyItem.transform.localPosition = new Vector3(0, 0, -0.5f);
                    ItemManager m_itemIM = ItemPool[x, y].GetComponent<ItemManager>();
                    m_itemIM.ItemType = mType;
                    m_MultyItem.GetComponent<SkeletonAnimation>().transform.localScale = Vector3.zero;
                    Common_Expand.destroy(m_MultyItem.GetComponent<SkeletonAnimation>().gameObject);//因为一个middle的组件已经实现了四分爆炸的特效，为避免特效乱掉，销毁这个额外的特效（注：为保持横竖特效不同，这个更改不能在预设上更改）
                    if (mType == M_ItemType.FourMarch_Row) {
                        if (m_itemIM.m_newSprChange[0] != null) {
                            m_itemIM.m_spriteRenderer.sprite = m_itemIM.m_newSprChange[0];
                        }
                    } else {
                        if (m_itemIM.m_newSprChange[1] != null) {
                            m_itemIM.m_spriteRenderer.sprite = m_itemIM.m_newSprChange[1];
                        }
                    }
                } else if(index == 1003 || index == 1030){
                    M_ItemColor tempColor = m_item.GetComponent<ItemManager>().m_Color;
					Destroy(m_item);
					ItemPool[x, y] = CreateSquareItem(new Vector2(x, y), tempColor);
					ItemPool[x, y].transform.localScale = Vector2.one * 1;
				}
			}
		}
		yield return 0;
	}
	/// <summary>
	/// Explodes match groups in order. Each pair is exploded, and (position, type) entries are
	/// collected per group so blocks and boss squares nearby are cleaned. Each group of n cells
	/// scores n(n-1)*10 at its average position: 3 cells give 60 and 5 give 200. Harvest staggers
	/// pairs by 0.05–0.1 s and gives no score.
	/// </summary>
	IEnumerator doOrderExplosions ()//多重爆炸直接用order来做
	{
		Color scoreColor = Vals.Inst._floatScoreColors [(int)M_ItemColor.Color_Null];
		for (int i = 0; i < m_AllOrderExplosionPairs.Count; i++) {
			int ItemCount = 0;
			Vector2 m_ScorePos = Vector2.zero;
			// One count per group, released after the group. The final decrement below releases
			// the count taken by destroyAndCreatNewItems.
			explosionCount++;
			System.Collections.ArrayList m_group = ((System.Collections.ArrayList)m_AllOrderExplosionPairs [i]);
			for (int j = 0; j < m_group.Count; j++) {//group = 队
				System.Collections.ArrayList m_pairs = (System.Collections.ArrayList)m_group [j];
				System.Collections.ArrayList m_CheckPairs = new System.Collections.ArrayList();
				for (int k = 0; k < m_pairs.Count; k++) {
					System.Collections.ArrayList m_pair = (System.Collections.ArrayList)m_pairs [k];
					ItemCount+= m_pair.Count;
					for (int g = 0; g < m_pair.Count; g++) {
						Vector2 tempPos = (Vector2)m_pair [g];
						m_ScorePos += tempPos;
						System.Collections.ArrayList m_checkPair = new System.Collections.ArrayList();
						// Cells outside 0..8 are not looked up, though they still count toward
						// ItemCount and the score position.
						if (Mathf.RoundToInt (tempPos.x) < 0 || Mathf.RoundToInt (tempPos.x) > 8 || Mathf.RoundToInt (tempPos.y) < 0 || Mathf.RoundToInt (tempPos.y) > 8) {
							continue;
						}
						if (ItemPool [Mathf.RoundToInt (tempPos.x), Mathf.RoundToInt (tempPos.y)] != null) {							
							m_checkPair.Add(tempPos);
							m_checkPair.Add(ItemPool [Mathf.RoundToInt (tempPos.x), Mathf.RoundToInt (tempPos.y)].GetComponent<ItemManager>().ItemType);
							scoreColor = Common_Expand.getScoreColor(ItemPool [Mathf.RoundToInt (tempPos.x), Mathf.RoundToInt (tempPos.y)]);//移除积分颜色
							if (!m_CheckPairs.Contains(m_checkPair)) {
								m_CheckPairs.Add(m_checkPair);
							}
						} else if (FloorPool[Mathf.RoundToInt (tempPos.x), Mathf.RoundToInt (tempPos.y)].SquareState == M_SquareState.BossBlock) {
							m_checkPair.Add(tempPos);
							m_checkPair.Add(M_ItemType.Boss);
							if (!m_CheckPairs.Contains(m_checkPair)) {
								m_CheckPairs.Add(m_checkPair);
							}
						}
					}
					
					// Balanced by the decrement at the end of doPairExplosionInOrderGroup.
					explosionCount++;
					doPairExplosionInOrderGroup (m_pair);
					if (isHarvest) {
						yield return new WaitForSeconds(UnityEngine.Random.Range(0.05f,0.1f));
					}
				}
				m_moveEffectManager.checkCleanBlock (m_CheckPairs, false);
			}
			if (ItemCount > 2) {
				int baseScore = ItemCount * (ItemCount - 1) * 10;
				m_ScorePos = (m_ScorePos / ItemCount - Vector2.one * 4) * UnitScale;
				if (!isHarvest) {
					m_leveManager.addScore (baseScore, m_ScorePos, 0.2f, scoreColor);			
				}
			}
			yield return null;
			explosionCount--;
		}
		explosionCount--;
		yield return null;
	}
	/// <summary>
	/// Removes one matched pair. If the pair contains a planned creation cell, every other item
	/// converges into it and a special or collected item is made there. Otherwise each item is
	/// removed in place. Bombs inside the pair detonate, locks can absorb a hit, and the cleared
	/// cells and color are reported to the color bombs.
	/// </summary>
	void doPairExplosionInOrderGroup (System.Collections.ArrayList m_pair)
	{
		if (soundCombo < 9) {
			soundCombo++;
		}
		bool isExplosion = false;

		Vector2 centerPosByIndex = Vector2.zero;
		List<Vector2> cleanPoses = new List<Vector2>();
		M_ItemColor itemColor = M_ItemColor.Color_Null;
		// Scans creation points from the end of the list; each one found in the pair triggers its
		// own convergence block.
		for (int i = m_ItemPoint_All.Count - 1, max = m_ItemPoint_All.Count; i >= 0; i--) {//从尾部出发，因为5消箱子尽量设置出现在其他爆炸尾部。保证同时出现的情况下5消能够除掉箱子
			Vector2 m_pairPos = (Vector2)m_ItemPoint_All [i];
			if (m_pair.Contains (m_pairPos)) {
				GameObject m_item = ItemPool [Mathf.RoundToInt (m_pairPos.x), Mathf.RoundToInt (m_pairPos.y)];
				isExplosion = true;
				int dropValue = 0;
				bool dropDragon = false;
				for (int tempCount = 0; tempCount < m_pair.Count; tempCount++) {
					Vector2 tempPos = (Vector2)m_pair [tempCount];
					if (Mathf.RoundToInt (tempPos.x) < 0 || Mathf.RoundToInt (tempPos.x) > 8 || Mathf.RoundToInt (tempPos.y) < 0 || Mathf.RoundToInt (tempPos.y) > 8) {
						continue;
					}
					GameObject tempItem = ItemPool [Mathf.RoundToInt (tempPos.x), Mathf.RoundToInt (tempPos.y)];
					if (tempItem == null) {
						continue;
					}
					if (FloorPool[Mathf.RoundToInt (tempPos.x), Mathf.RoundToInt (tempPos.y)].CanMove) {
						cleanPoses.Add(tempPos);
					}
					if (itemColor == M_ItemColor.Color_Null) {
						itemColor = tempItem.GetComponent<ItemManager>().m_Color;
					}
					if (m_leveManager.isMod_Dragon) {
						if (tempItem.GetComponent<ItemManager>().ItemType == M_ItemType.Dragon) {
							dropDragon = true;
						}
					}
					// Power above 1 adds to the collected drop value, so powers 2 and 3 contribute
					// 1 + 2 = 3.
					dropValue += tempItem.GetComponent<ItemManager>().m_Power - 1;
					System.Collections.ArrayList m_MultyExplosionPairs = m_marchManager.checkMultyExplosion (tempItem, tempPos);	//判断BOMB//检测多重爆炸是否包含中间点的形成条件,它会修改OrderInPair，所以在这个if外查询。
					if (m_MultyExplosionPairs.Count > 0) {//形成多重爆炸--消除该点，但是不产生分
						explosionCount++;
						doMultyExplosion (m_MultyExplosionPairs);
						if (tempPos == m_pairPos) {
							explosionCount++;
						}
					} else if (tempPos != m_pairPos && tempItem != null) {//不是第一个，切不为空
						if (!m_moveEffectManager.tryCleanLock(tempPos)) {
							m_moveEffectManager.convergeTo (tempItem, m_pairPos, tempPos, false, false);//移除（不含分）
							ItemPool [Mathf.RoundToInt (tempPos.x), Mathf.RoundToInt (tempPos.y)] = null;
						} else {
							tempItem.GetComponent<ItemManager>().StopFiveMarchDance();
						}
					} else if (tempPos == m_pairPos) {//第一个
						explosionCount++;
						bool isFive = false;
						if (m_ItemPoint_FiveMarch.Contains(tempPos)) {
							isFive = true;
						}
						m_moveEffectManager.tryCleanLock (tempPos);
						if (!dropDragon || m_item.GetComponent<ItemManager>().m_Color != M_ItemColor.Color_Dragon3) {
							m_moveEffectManager.convergeTo (tempItem, m_pairPos, tempPos, true, isFive);//最后一个：五消机制检测标记，为true加分
						} else {
							explosionCount--;
						}
					}
				}
				// The scorched case must read m_item before checkSquare, because checkSquare can
				// empty that cell.
				if (m_leveManager.isMod_Scorched && m_item != null && m_item.GetComponent<ItemManager>().m_Color == M_ItemColor.Color_B) {//这个条件必须写在checkSquare前面，因为checkSquare会修改m_item==null
					m_moveEffectManager.checkSquare (m_pairPos, true);
				} else {
					m_moveEffectManager.checkSquare (m_pairPos);
				}
				explosionCount++;	
				//MULTY_Level
				if (dropDragon) {
					if (m_item.GetComponent<ItemManager>().m_Color == M_ItemColor.Color_Dragon3) {
						m_moveEffectManager.DragonCollect(m_item, 1.5f);
						ItemPool [Mathf.RoundToInt (m_pairPos.x), Mathf.RoundToInt (m_pairPos.y)] = null;
					}
					m_item.GetComponent<ItemManager>().DragonLevelUp();
					StartCoroutine(waitDragonLevelUp(m_pairPos));
				} else {
					// Non-dragon pairs collect an item of the creation cell's color, then upgrade
					// it with CreateMultyItems and report to the color bombs.
					m_moveEffectManager.CreateAndCollectItem (m_leveManager.CertainItem ((int)m_item.GetComponent<ItemManager> ().m_Color - 1), m_pairPos, m_pair.Count, 0.4f,dropValue);
					StartCoroutine (CreateMultyItems (m_pairPos, m_item));
					CheckBombColorClean(cleanPoses, itemColor);
				}
			}
		}
		if (!isExplosion) {
			// No creation point: items are gathered first and then removed, so every cell is
			// emptied before any removal animation starts.
			System.Collections.ArrayList tempAllExplosion = new System.Collections.ArrayList (32);//由于不宜调取静态的点击消除点直接遍历剩下的点的话，需要移除多重
			for (int i = 0; i < m_pair.Count; i++) {
				Vector2 tempPos = (Vector2)m_pair [i];
				GameObject tempItem = ItemPool [Mathf.RoundToInt (tempPos.x), Mathf.RoundToInt (tempPos.y)];
				centerPosByIndex += tempPos;
				if (m_marchManager.checkMultyExplosion (tempItem, tempPos).Count > 0) {
					if (FloorPool[Mathf.RoundToInt (tempPos.x), Mathf.RoundToInt (tempPos.y)].CanMove) {
						cleanPoses.Add(tempPos);
					}
					explosionCount++;
					doMultyExplosion ();
				} else if (!m_ItemPoint_All.Contains (tempPos) && tempItem != null) {
					System.Collections.ArrayList Pairs = new System.Collections.ArrayList (2);
					Pairs.Add (tempItem);
					Pairs.Add (tempPos);
					tempAllExplosion.Add (Pairs);
					ItemPool [Mathf.RoundToInt (tempPos.x), Mathf.RoundToInt (tempPos.y)] = null;
					ScoreManager.Instance.addCombos ();	
				}
			}
			int factor = 1;//用于调播放音效左右声道
			centerPosByIndex = centerPosByIndex / m_pair.Count;//这个中心点即飘分的座标点。
			// The average column picks the stereo side: for columns 6, 7 and 8 the average is 7 >
			// 4.5, so the factor is -1.
			if (centerPosByIndex.x > 4.5f) {
				factor = -1;
			}
			for (int i = 0; i < tempAllExplosion.Count; i++) {
				System.Collections.ArrayList tempData = tempAllExplosion [i] as System.Collections.ArrayList;
				if (FloorPool[Mathf.RoundToInt (((Vector2)tempData [1]).x), Mathf.RoundToInt (((Vector2)tempData [1]).y)].CanMove) {
					cleanPoses.Add((Vector2)tempData [1]);
				}
				if (itemColor == M_ItemColor.Color_Null) {
					itemColor = ((GameObject)tempData [0]).GetComponent<ItemManager>().m_Color;
				}
				m_moveEffectManager.removeItem ((GameObject)tempData [0], (Vector2)tempData [1], factor);
			}
			CheckBombColorClean(cleanPoses, itemColor);
		}
		// Releases the count taken by the caller for this pair.
		explosionCount--;
	}
	/// <summary>
	/// Holds one explosion count for 0.5 s so refilling waits for the dragon level-up animation.
	/// </summary>
	IEnumerator waitDragonLevelUp(Vector2 m_pos) {
		yield return new WaitForSeconds(0.5f);
		explosionCount--;
	}
	/// <summary>
	/// Creates a five item at a cell and claims the cell. Removing the cell from m_ItemPoint_All
	/// keeps it from being generated again.
	/// </summary>
	public GameObject CreateFiveItem (Vector2 m_pos)
	{//5连机制已经在多重游戏机制中进行合并操作。
        LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.MultyItemCreate_Five);
        GameObject m_MultyItem = (GameObject)Instantiate (m_MultyItems [1], Vector2.zero, Quaternion.identity);
		m_MultyItem.transform.parent = m_transform;
		m_MultyItem.transform.localPosition = (m_pos - Vector2.one * 4) * UnitScale;
		ItemPool [Mathf.RoundToInt (m_pos.x), Mathf.RoundToInt (m_pos.y)] = m_MultyItem;
		m_ItemPoint_All.Remove (m_pos);
		return m_MultyItem;//其他的一些元件会放弃元素再创建
	}
	public GameObject CreateSquareItem (Vector2 m_pos,M_ItemColor m_color)
	{
        LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.MultyItemCreate_Square);
        GameObject m_MultyItem = (GameObject)Instantiate (m_MultyItems [2], FloorPool [Mathf.RoundToInt (m_pos.x), Mathf.RoundToInt (m_pos.y)].transform.localPosition, Quaternion.identity);
		ItemPool [Mathf.RoundToInt (m_pos.x), Mathf.RoundToInt (m_pos.y)] = m_MultyItem;
		m_ItemPoint_All.Remove (m_pos);
		ItemManager m_ItemManager = m_MultyItem.GetComponent<ItemManager> ();
		m_ItemManager.m_Color = m_color;
		m_ItemManager.setSquareMarch ();
		return m_MultyItem;//其他的一些元件会放弃元素再创建
	}
	/// <summary>
	/// Creates a cross item of the given color and claims the cell. Outside harvest it also gets a
	/// looping overlay animation drawn at sorting order 99.
	/// </summary>
	public GameObject CreateCrossItem (Vector2 m_pos, M_ItemColor m_color)
	{
        LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.MultyItemCreate_Cross);
        GameObject m_MultyItem = (GameObject)Instantiate (m_MultyItems [3], FloorPool [Mathf.RoundToInt (m_pos.x), Mathf.RoundToInt (m_pos.y)].transform.localPosition, Quaternion.identity);
		ItemPool [Mathf.RoundToInt (m_pos.x), Mathf.RoundToInt (m_pos.y)] = m_MultyItem;
		ItemManager m_ItemManager = m_MultyItem.GetComponent<ItemManager> ();
		m_ItemManager.m_Color = m_color;//进行颜色更改颜色
		m_ItemManager.setSprite ();//进行贴图更改颜色
        if (!isHarvest) {
            GameObject m_MultyExplosion = (GameObject)Instantiate(m_MultyItems[0], Vector2.zero, Quaternion.identity);
            m_MultyExplosion.transform.parent = m_MultyItem.transform;
            m_MultyExplosion.transform.localPosition = new Vector3(0, 10, 0);
            m_MultyExplosion.transform.localRotation = m_MultyExplosion.transform.parent.localRotation;
            m_MultyExplosion.GetComponent<SkeletonAnimation>().state.SetAnimation(1, "L_xunhuan", true);
            m_MultyExplosion.GetComponent<Renderer>().sortingOrder = 99;
        }
		return m_MultyItem;//其他的一些元件会放弃元素再创建
	}

	/// <summary>
	/// Upgrades the item at a creation point into the special type whose list holds that cell. A
	/// non-normal item there is first swapped for a plain item of its color, and a square item
	/// launches its effect before being replaced. The explosion count is released 0.05 s later.
	/// </summary>
	public IEnumerator CreateMultyItems (Vector2 m_pos, GameObject m_item)//这个方法调用完后，原来的爆炸数减1，因为这个操作只和产生道具有关，所以将改变爆炸数放在此。
	{
		if (m_item.GetComponent<ItemManager> ().ItemType != M_ItemType.Normal) {//如果爆炸点元件被限制，则用新元件代替这个位置的元件。
			int i = (int)m_item.GetComponent<ItemManager> ().m_Color;
			Vector2 m_ItemLocalPos = m_item.transform.localPosition;
			GameObject m_tempItem = (GameObject)Instantiate (m_leveManager.CertainItem (i - 1), m_ItemLocalPos, Quaternion.identity);//获得普通道具
			m_tempItem.transform.parent = m_transform;
			if (m_item.GetComponent<ItemManager>().ItemType == M_ItemType.SquareMarch) {
				m_moveEffectManager.StartASquareMarch (m_item, m_pos);
			} else {
				Destroy (m_item);
			}
			m_item = m_tempItem;
			ItemPool [(int)m_pos.x, (int)m_pos.y] = m_item;
			bool isFive = false;
			if (m_ItemPoint_FiveMarch.Contains(m_pos)) {
				isFive = true;
			}
			m_moveEffectManager.convergeTo (m_item, m_pos, m_pos, true, isFive);//因为原始元件被移除，直接以新元件生成道具同时对新元件给分
		}
		// Each creation list consumes its cell from m_ItemPoint_All. The row list produces a
		// FourMarch_Column item with sprite slot 1, and the column list a FourMarch_Row item with
		// slot 0.
		if (m_ItemPoint_CrossMarch.Contains (m_pos)) {
			m_item.GetComponent<ItemManager> ().ItemType = M_ItemType.CrossMarch;
			m_ItemPoint_All.Remove (m_pos);//已经生成的组件不再会被轮询生成
		} else if (m_ItemPoint_FourMarchRow.Contains (m_pos)) {
            LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.MultyItemCreate_Four);
            ItemManager TempIM = m_item.GetComponent<ItemManager>();
			TempIM.ItemType = M_ItemType.FourMarch_Column;
			m_ItemPoint_All.Remove (m_pos);
			if (TempIM.m_newSprChange[1] != null) {
				TempIM.m_spriteRenderer.sprite = TempIM.m_newSprChange[1];				
			}
		} else if (m_ItemPoint_FourMarchColumn.Contains (m_pos)) {
            LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.MultyItemCreate_Four);
            ItemManager TempIM = m_item.GetComponent<ItemManager>();
			TempIM.ItemType = M_ItemType.FourMarch_Row;
			m_ItemPoint_All.Remove (m_pos);
			if (TempIM.m_newSprChange[0] != null) {
				TempIM.m_spriteRenderer.sprite = TempIM.m_newSprChange[0];				
			}
		} else if (m_ItemPoint_SquareMarch.Contains (m_pos)) {
			m_item.GetComponent<ItemManager> ().ItemType = M_ItemType.SquareMarch;
			m_ItemPoint_All.Remove (m_pos);
		}
		yield return new WaitForSeconds (0.05f);
		explosionCount--;
	}

	private void doMultyExplosion ()//为了满足5消情况的爆炸
	{
		doMultyExplosion (m_MultyExplosionList, m_MultyExplosionMarch);
	}
	public void doMultyExplosion(System.Collections.ArrayList MultyExplosionPair) {
		doMultyExplosion (MultyExplosionPair[0] as System.Collections.ArrayList, MultyExplosionPair[1] as System.Collections.ArrayList);
	}
	/// <summary>
	/// Detonates each bomb entry {position, order, affected cells...}. Empty cells and items that
	/// have already exploded are skipped. The order picks the effect, the push terms, the score
	/// (600 or 1500) and the sound, then doMultyExplosionInList clears the affected cells.
	/// </summary>
	private void doMultyExplosion (System.Collections.ArrayList MultyExplosionList, System.Collections.ArrayList MultyExplosionMarch) {
		bool isUseMagic = false;//对此次爆炸使用一次魔术
        bool hasMulty = false;
        System.Collections.ArrayList cleanPoses = new System.Collections.ArrayList(32);
        for (int j = 0; j < MultyExplosionList.Count; j++) {
			System.Collections.ArrayList thePair = (System.Collections.ArrayList)MultyExplosionList [j];
			Vector2 m_pos0 = (Vector2)thePair [0];
			GameObject m_item0 = ItemPool [Mathf.RoundToInt (m_pos0.x), Mathf.RoundToInt (m_pos0.y)];
			if (m_ExploedItems.Contains (m_item0) || m_item0 == null) {
				continue;//代替外部LINQ操作
			} else {
				// Bombs on Lock1 squares are not recorded as exploded, so they can be detonated
				// again.
				if (FloorPool [Mathf.RoundToInt (m_pos0.x), Mathf.RoundToInt (m_pos0.y)].SquareState != M_SquareState.Lock1) {//防止紫锁旁的炸弹被重复检查
					m_ExploedItems.Add (m_item0);
				}
			}
            cleanPoses.Add(m_item0);
            int order = (int)thePair [1];
            int centerX = Mathf.RoundToInt (m_pos0.x) - 4;
			int centerY = Mathf.RoundToInt (m_pos0.y) - 4;
			Vector2 localPos = new Vector2 (centerX, centerY) * UnitScale;
            float DealTime = 0.2f;
            switch (order) {
                case 0://5
                    hasMulty = true;
                    GameObject fiveItem = (GameObject)Instantiate(m_lightning, new Vector3(centerX, centerY, -0.01f) * UnitScale, Quaternion.identity);
                    fiveItem.GetComponent<MultyExPlosionEffect>().setAnimation(M_Functions.AniamtionAction.baozha_5);
                    DealTime = 0.2f;
                    m_leveManager.addScore(600, localPos, 0.2f, Common_Expand.getScoreColor(m_item0));
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Explosion_Five);
                    break;
                case 1://L
                    GameObject lightning1 = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, new Vector3(centerX, centerY, -0.01f) * UnitScale, Quaternion.identity).gameObject;
                    lightning1.GetComponent<MultyExPlosionEffect>().setAnimation(M_Functions.AniamtionAction.baozha_L);
                    DealTime = 0.2f;
                    m_moveTerms.Clear();
                    AddMoveTerms(new Vector2(centerX + 4, centerY + 4), 1.2f, 1.5f, 3);//CHU
                    m_moveEffectManager.Explosion(m_moveTerms);
                    m_leveManager.addScore(600, localPos, 0.2f, Common_Expand.getScoreColor(m_item0));
                    if (!Common_Expand.isTimeLock("Explosion_Cross", 0.25f)) {
                        LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Explosion_Cross);
                    }
                    break;
                case 2://lie
                    GameObject lightning2row = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, new Vector3(centerX, centerY, -0.01f) * UnitScale, Quaternion.identity).gameObject;
                    lightning2row.GetComponent<MultyExPlosionEffect>().setAnimation(M_Functions.AniamtionAction.baozha_lie);
                    DealTime = 0.2f;
                    m_moveTerms.Clear();
                    // A centre push of range 2 plus half-strength pushes on the cells directly
                    // above and below.
                    AddMoveTerms(new Vector2(centerX + 4, centerY + 4), 1f, 1.5f, 2);//CHU
                    AddMoveTerms(new Vector2(centerX + 4, centerY + 3), 0.5f, 1.5f);
                    AddMoveTerms(new Vector2(centerX + 4, centerY + 5), 0.5f, 1.5f);//up
                    m_moveEffectManager.Explosion(m_moveTerms);
                    m_leveManager.addScore(600, localPos, 0.2f, Common_Expand.getScoreColor(m_item0));
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Explosion_Four);
                    break;
                case 3://li
                    GameObject lightning3li = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, new Vector3(centerX, centerY, -0.01f) * UnitScale, Quaternion.Euler(0f, 0f, 90f)).gameObject;
                    lightning3li.GetComponent<MultyExPlosionEffect>().setAnimation(M_Functions.AniamtionAction.baozha_lie);
                    DealTime = 0.2f;
                    m_moveTerms.Clear();
                    AddMoveTerms(new Vector2(centerX + 4, centerY + 4), 1f, 1.5f, 2);//CHU
                    AddMoveTerms(new Vector2(centerX + 3, centerY + 4), 0.5f, 1.5f);
                    AddMoveTerms(new Vector2(centerX + 5, centerY + 4), 0.5f, 1.5f);
                    m_moveEffectManager.Explosion(m_moveTerms);
                    m_leveManager.addScore(600, localPos, 0.2f, Common_Expand.getScoreColor(m_item0));
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Explosion_Four);
                    break;
                case 4://cross
                    DealTime = 0.2f;
                    m_moveTerms.Clear();
                    AddMoveTerms(new Vector2(centerX + 4, centerY + 4), 1.2f, 1.5f, 3);//CHU
                    m_moveEffectManager.Explosion(m_moveTerms);
                    m_leveManager.addScore(600, localPos, 0.2f, Common_Expand.getScoreColor(m_item0));
                    break;
                case 1000://xunhuan
                    GameObject fiveItemx = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, new Vector3(centerX, centerY, -0.01f) * UnitScale, Quaternion.identity).gameObject;
                    fiveItemx.GetComponent<MultyExPlosionEffect>().setAnimation(M_Functions.AniamtionAction.baozha_5);
                    DealTime = 0.2f;
                    m_leveManager.addScore(1500, localPos, 0.2f, Common_Expand.getScoreColor(m_item0));
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Explosion_Five);
                    break;
                case 1011:
                    GameObject lightning2x = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, new Vector3(centerX, centerY, -0.01f) * UnitScale, Quaternion.identity).gameObject;
                    lightning2x.transform.localScale *= 2;
                    lightning2x.GetComponent<MultyExPlosionEffect>().setAnimation(M_Functions.AniamtionAction.baozha_L);
                    DealTime = 0.2f;
                    m_moveTerms.Clear();
                    AddMoveTerms(new Vector2(centerX + 4, centerY + 4), 2f, 1.5f, 5, true);//The same way with cross
                    m_moveEffectManager.Explosion(m_moveTerms);
                    m_leveManager.addScore(1500, localPos, 0.2f, Common_Expand.getScoreColor(m_item0));
                    LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Explosion_Cross);
                    break;
                case 1012:
                    // Three parallel effects per axis, each drawn only when its line stays within
                    // the board's -4..4 range.
                    for (int k = -1; k < 2; k++)
                    {
                        if (k + centerX >= -4 && k + centerX <= 4)
                        {
                            GameObject lightning2x_row = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, new Vector3(k + centerX, centerY, -0.01f) * UnitScale, Quaternion.identity).gameObject;
                            lightning2x_row.GetComponent<MultyExPlosionEffect>().setAnimation(M_Functions.AniamtionAction.baozha_lie);
                        }
                    }
                    for (int k = -1; k < 2; k++)
                    {
                        if (k + centerY >= -4 && k + centerY <= 4)
                        {
                            GameObject lightning2x_li = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, new Vector3(centerX, centerY + k, -0.01f) * UnitScale, Quaternion.Euler(0f, 0f, 90f)).gameObject;
                            lightning2x_li.GetComponent<MultyExPlosionEffect>().setAnimation(M_Functions.AniamtionAction.baozha_lie);
						}
					}
					DealTime = 0.2f;
					m_moveTerms.Clear();
					AddMoveTerms (new Vector2 (centerX + 4, centerY + 4), 1.5f, 1.5f, 4, true);
					m_moveEffectManager.Explosion (m_moveTerms);
					m_leveManager.addScore (1500, localPos, 0.2f, Common_Expand.getScoreColor (m_item0));
					LevelSounds.Instance.PlayAudio (M_Functions.M_AudioName.Explosion_Cross);
					break;
				case 1013:
					GameObject lightning2x_L = PoolMaster.GetInstance ().SpawnItem (PoolType.MultyExplosionEffect, new Vector3 (centerX, centerY, -0.01f) * UnitScale, Quaternion.identity).gameObject;
					lightning2x_L.transform.localScale *= 2;
					lightning2x_L.GetComponent<MultyExPlosionEffect> ().setAnimation (M_Functions.AniamtionAction.baozha_L);

					DealTime = 0.2f;
					m_moveTerms.Clear ();
					AddMoveTerms (new Vector2 (centerX + 4, centerY + 4), 2f, 1.5f, 5, true);//The same way with cross
					m_moveEffectManager.Explosion (m_moveTerms);
					m_leveManager.addScore (1500, localPos, 0.2f, Common_Expand.getScoreColor (m_item0));
					LevelSounds.Instance.PlayAudio (M_Functions.M_AudioName.Explosion_Cross);
					break;
				case 1022://T
					GameObject lightning3_row = PoolMaster.GetInstance ().SpawnItem (PoolType.MultyExplosionEffect, new Vector3 (centerX, centerY, -0.01f) * UnitScale, Quaternion.identity).gameObject;
					lightning3_row.GetComponent<MultyExPlosionEffect> ().setAnimation (M_Functions.AniamtionAction.baozha_lie);

					GameObject lightning3_li = PoolMaster.GetInstance ().SpawnItem (PoolType.MultyExplosionEffect, new Vector3 (centerX, centerY, -0.01f) * UnitScale, Quaternion.Euler (0f, 0f, 90f)).gameObject;
					lightning3_li.GetComponent<MultyExPlosionEffect> ().setAnimation (M_Functions.AniamtionAction.baozha_lie);
			
					DealTime = 0.2f;
					m_moveTerms.Clear ();
					AddMoveTerms (new Vector2 (centerX + 4, centerY + 4), 1.2f, 1.5f, 3, true);
					AddMoveTerms (new Vector2 (centerX + 3, centerY + 4), 0.6f, 1.5f, 4);
					AddMoveTerms (new Vector2 (centerX + 5, centerY + 4), 0.6f, 1.5f, 4);//横
					AddMoveTerms (new Vector2 (centerX + 4, centerY + 3), 0.6f, 1.5f, 4);
					AddMoveTerms (new Vector2 (centerX + 4, centerY + 5), 0.6f, 1.5f, 4);//竖
					m_moveEffectManager.Explosion (m_moveTerms);
					m_leveManager.addScore (1500, localPos, 0.2f, Common_Expand.getScoreColor (m_item0));
					LevelSounds.Instance.PlayAudio (M_Functions.M_AudioName.Explosion_Four);
					break;
				case 1023:
					for (int k = -1; k < 2; k++) {
						if (k + centerX >= -4 && k + centerX <= 4) {
							GameObject lightning2x_row = PoolMaster.GetInstance ().SpawnItem (PoolType.MultyExplosionEffect, new Vector3 (k + centerX, centerY, -0.01f) * UnitScale, Quaternion.identity).gameObject;
							lightning2x_row.GetComponent<MultyExPlosionEffect> ().setAnimation (M_Functions.AniamtionAction.baozha_lie);
						}
					}
					for (int k = -1; k < 2; k++) {
						if (k + centerY >= -4 && k + centerY <= 4) {
							GameObject lightning2x_li = PoolMaster.GetInstance ().SpawnItem (PoolType.MultyExplosionEffect, new Vector3 (centerX, centerY + k, -0.01f) * UnitScale, Quaternion.Euler (0f, 0f, 90f)).gameObject;
							lightning2x_li.GetComponent<MultyExPlosionEffect> ().setAnimation (M_Functions.AniamtionAction.baozha_lie);
						}
					}
					DealTime = 0.2f;
					m_moveTerms.Clear ();
					AddMoveTerms (new Vector2 (centerX + 4, centerY + 4), 1.2f, 1.5f, 5, true);
					m_moveEffectManager.Explosion (m_moveTerms);
					m_leveManager.addScore (1500, localPos, 0.2f, Common_Expand.getScoreColor (m_item0));
					LevelSounds.Instance.PlayAudio (M_Functions.M_AudioName.Explosion_Four);
					break;
				case 1033:
					GameObject lightning2x_Cross = PoolMaster.GetInstance ().SpawnItem (PoolType.MultyExplosionEffect, new Vector3 (centerX, centerY, -0.01f) * UnitScale, Quaternion.identity).gameObject;
					lightning2x_Cross.transform.localScale *= 2;
					lightning2x_Cross.GetComponent<MultyExPlosionEffect> ().setAnimation (M_Functions.AniamtionAction.baozha_L);

					DealTime = 0.2f;
					m_moveTerms.Clear ();
					AddMoveTerms (new Vector2 (centerX + 4, centerY + 4), 2f, 1.5f, 5, true);//The same way with cross
					m_moveEffectManager.Explosion (m_moveTerms);
					m_leveManager.addScore (1500, localPos, 0.2f, Common_Expand.getScoreColor (m_item0));
					break;
				case 1050://SC GC
					GameObject SCfiveItem = (GameObject)Instantiate (m_lightning, new Vector3 (centerX, centerY, -0.01f) * UnitScale, Quaternion.identity);
					SCfiveItem.GetComponent<MultyExPlosionEffect>().setAnimation(M_Functions.AniamtionAction.baozha_5);
					DealTime = 0.2f;
					m_leveManager.addScore(600, localPos, 0.2f, Common_Expand.getScoreColor(m_item0));
					LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Explosion_Five);
                    break;
                default:
                    break;
            }
            // During harvest the delay is multiplied by a random 1–4, spreading the detonations
            // out.
            if (isHarvest) {//收获的时候爆炸时间加长
                DealTime *= UnityEngine.Random.Range(1f,4f);
            }
			// Drops the position and order so only the affected cells remain.
			System.Collections.ArrayList m_paris = thePair.Clone() as System.Collections.ArrayList;
			m_paris.RemoveAt(0);m_paris.RemoveAt(0);
			System.Collections.ArrayList tempPairsInList = new System.Collections.ArrayList();
			tempPairsInList.Add(thePair);
			explosionCount++;
			doMultyExplosionInList (DealTime, m_item0, m_pos0, m_paris, tempPairsInList, hasMulty);
		}
		explosionCount--;
	}
	/// <summary>
	/// Clears a bomb's affected cells. The centre is emptied unless it is a creation point.
	/// Affected cells that are bombs themselves chain into doMultyExplosion, plain cells are
	/// emptied and queued for removal, and creation points are queued but kept in ItemPool. Boss
	/// squares are listed for block cleaning.
	/// </summary>
	private void doMultyExplosionInList (float METime, GameObject m_item0, Vector2 m_pos0, System.Collections.ArrayList MultyExplosionMarch, System.Collections.ArrayList MultyExplosionList, bool isFiveMarchMultyExplosion)
	{
		Vector2 tempPos = m_pos0;
		Vector2 posTemp = new Vector2 (Mathf.RoundToInt (tempPos.x), Mathf.RoundToInt (tempPos.y));
		System.Collections.ArrayList m_removePairs = new System.Collections.ArrayList ();
		Vector2 centerPos = Vector2.zero;
		int posCount = 0;
		if (!m_ItemPoint_All.Contains (posTemp) && m_item0 != null) {//不会是5消的特效四消块产生的多重爆炸的中心点或者聚合点（和爆炸效果颜色一致的元件中的一个）
			if (m_item0.GetComponent<ItemManager>().ItemType == M_ItemType.FiveMarch) {//5消爆炸中心点的特殊情况
				m_item0.transform.FindChild ("Item").GetComponent<MultyExPlosionEffect_5> ().setAnimation (M_Functions.AniamtionAction.baozha_xunhuan_5, true);
			}
			System.Collections.ArrayList m_removePair = new System.Collections.ArrayList ();
			m_removePair.Add (m_item0);
			m_removePair.Add (posTemp);
			m_removePairs.Add (m_removePair);
			centerPos += posTemp;
			posCount++;
			ItemPool [Mathf.RoundToInt (posTemp.x), Mathf.RoundToInt (posTemp.y)] = null;//被跳消和多重爆炸的道具是不能在这里移出的
			ScoreManager.Instance.addCombos ();
		}
		System.Collections.ArrayList temp = MultyExplosionMarch.Clone () as System.Collections.ArrayList;
		m_marchManager.tryGatherMarch (m_wholeMarch, MultyExplosionMarch, null);
		// The shared bomb lists are cleared here, so each pending list is consumed exactly once.
		m_MultyExplosionMarch.Clear ();
		m_MultyExplosionList.Clear ();
		System.Collections.ArrayList m_checkPairs = new System.Collections.ArrayList();
		for (int j = 0; j < temp.Count; j++) {
			Vector2 tempPosTemp = (Vector2)temp [j];
			GameObject m_item = ItemPool [Mathf.RoundToInt (tempPosTemp.x), Mathf.RoundToInt (tempPosTemp.y)];
			if (m_item != null) {
				System.Collections.ArrayList m_checkPair = new System.Collections.ArrayList();
				m_checkPair.Add(tempPosTemp);
				m_checkPair.Add(m_item.GetComponent<ItemManager>().ItemType);
				if (!m_checkPairs.Contains(m_checkPair)) {
					m_checkPairs.Add(m_checkPair);
				}
				if(isFiveMarchMultyExplosion) {//边爆炸变切换动画
					GameObject lighting = (GameObject)Instantiate (m_lightning, Vector2.zero, Quaternion.identity);
					lighting.transform.parent = m_item.transform;
					lighting.transform.localPosition = Vector2.zero;
					lighting.GetComponent<Spine.Unity.SkeletonAnimation> ().state.SetAnimation (1, M_Functions.AniamtionAction.putong_xunhuan_5, true);
					m_item.GetComponent<ItemManager>().StartFiveMarchDance();
				}
			} else if (FloorPool [Mathf.RoundToInt (tempPosTemp.x), Mathf.RoundToInt (tempPosTemp.y)].SquareState == M_SquareState.BossBlock) {
				System.Collections.ArrayList m_checkPair = new System.Collections.ArrayList();
				m_checkPair.Add(tempPosTemp);
				m_checkPair.Add(M_ItemType.Boss);
				if (!m_checkPairs.Contains(m_checkPair)) {
					m_checkPairs.Add(m_checkPair);
				}
			}
			// The centre was handled above, so only other cells can chain. A cell holding the
			// centre item is just queued.
			if (m_item != m_item0) {//判断是否为本次爆炸的中心点，因为中心点只爆一次，防止重复爆炸
				if (m_item != null) {
					System.Collections.ArrayList m_new5pairs = m_marchManager.checkMultyExplosion (m_item, new Vector2 (Mathf.RoundToInt (tempPosTemp.x), Mathf.RoundToInt (tempPosTemp.y)));	//判断BOMB
					if (m_new5pairs.Count > 0) {
						explosionCount++;
						doMultyExplosion (m_new5pairs);						
					} else if (!m_ItemPoint_All.Contains (tempPosTemp) && m_item != null) {//不是多重新生成的道具且非null
						System.Collections.ArrayList m_removePair = new System.Collections.ArrayList ();
						m_removePair.Add (m_item);
						m_removePair.Add (tempPosTemp);
						m_removePairs.Add (m_removePair);
						centerPos += tempPosTemp;
						posCount++;
						ItemPool [Mathf.RoundToInt (tempPosTemp.x), Mathf.RoundToInt (tempPosTemp.y)] = null;
						ScoreManager.Instance.addCombos();
					}
				}
			} else if (!m_ItemPoint_All.Contains (tempPosTemp) && m_item != null) {//出现时刚好在聚合线上,最后一个元件//如果是多重爆炸的道具不加入移除清单
				System.Collections.ArrayList m_removePair = new System.Collections.ArrayList ();
				m_removePair.Add (m_item);
				m_removePair.Add (tempPosTemp);
				m_removePairs.Add (m_removePair);
				centerPos += tempPosTemp;
				posCount++;
				ItemPool [Mathf.RoundToInt (tempPosTemp.x), Mathf.RoundToInt (tempPosTemp.y)] = null;
				ScoreManager.Instance.addCombos ();
			} else if (m_ItemPoint_All.Contains (tempPosTemp) && m_item != null) {
				System.Collections.ArrayList m_removePair = new System.Collections.ArrayList ();
				m_removePair.Add (m_item);
				m_removePair.Add (tempPosTemp);
				m_removePairs.Add (m_removePair);
			}
		}
		// Lightning-triggered explosions wait 0.9 s, through a DOTween dummy tween, so the dance
		// plays before removal.
		if (isFiveMarchMultyExplosion) {
			//主要作用是为了在5连爆消机制的时候，十字爆的颜色为应该消除的颜色
			float timer = 0;
			DOTween.To (() => timer, (x) => timer = x, 1, 0.9f).OnComplete (() => {
				doMultyExplosionInList_Part2(posCount, centerPos, m_removePairs, m_checkPairs, isFiveMarchMultyExplosion);
			});
		} else {
			doMultyExplosionInList_Part2(posCount, centerPos, m_removePairs, m_checkPairs, isFiveMarchMultyExplosion);
		}
	}
	/// <summary>
	/// Performs the removals. The centre is averaged only when more than one cell counted, and a
	/// column above 4.5 plays on the other stereo side. Five items only play their burst animation.
	/// Block cleaning follows, and the count taken in doMultyExplosion is released.
	/// </summary>
	private void doMultyExplosionInList_Part2(int posCount, Vector2 centerPos, System.Collections.ArrayList m_removePairs, System.Collections.ArrayList m_checkPairs, bool isFiveMarchMultyExplosion) {
		if (posCount > 1) {
			centerPos /= posCount;
		}
		int factor = 1;//用于调播放音效左右声道
		if (centerPos.x > 4.5f) {
			factor = -1;
		}
		for (int k = 0; k < m_removePairs.Count; k++) {
			System.Collections.ArrayList m_removePair = (System.Collections.ArrayList)m_removePairs [k];
			GameObject m_item = (GameObject)m_removePair [0];
			if (isFiveMarchMultyExplosion && m_item.GetComponent<ItemManager> ().ItemType == M_ItemType.FiveMarch) {
                m_item.transform.FindChild("Item").GetComponent<MultyExPlosionEffect_5>().setAnimation(M_Functions.AniamtionAction.baozha_5, false);
            } else {
                Vector2 m_pos = (Vector2)m_removePair[1];
                m_moveEffectManager.removeItem((GameObject)m_removePair[0], m_pos, factor, false, true);
            }
		}
		m_moveEffectManager.checkCleanBlock (m_checkPairs, false);
		explosionCount--;
	}
	/// <summary>
	/// Processes the head of the lightning list, one cell per call. A plain item is removed unless
	/// a lock absorbs the hit, a bomb detonates, and an empty cell recurses straight away so the
	/// chain cannot stall. Update calls this again from waitToCreateNew while
	/// isInFiveMarchExplosion stays true.
	/// </summary>
	IEnumerator doFiveMarchMultyExplosionList ()
	{
		if (m_multyExplosionEffect_5 != null) {
			m_multyExplosionEffect_5.setAnimation (M_Functions.AniamtionAction.baozha_5, false);
			m_multyExplosionEffect_5 = null;
		}
		isInFiveMarchExplosion = true;
		if (m_FiveMarchMultyExploList.Count > 0) {
			bool isMustGo = false;
			Vector2 m_posIndex = (Vector2)m_FiveMarchMultyExploList [0];
            GameObject m_item = ItemPool [Mathf.RoundToInt (m_posIndex.x), Mathf.RoundToInt (m_posIndex.y)];
			if (m_item != null) {
				System.Collections.ArrayList tempPairs = m_marchManager.checkMultyExplosion (m_item, new Vector2 (Mathf.RoundToInt (m_posIndex.x), Mathf.RoundToInt (m_posIndex.y)));
				if (tempPairs.Count == 0) {//如果是聚合则直接爆炸，但是爆炸的可能只是以颜色为标志聚合的道具，多重爆炸的优先级在下面
					if (!m_moveEffectManager.tryCleanLock(m_posIndex)) {
						System.Collections.ArrayList tempChecks = new System.Collections.ArrayList();
						System.Collections.ArrayList tempCheck = new System.Collections.ArrayList();
						tempCheck.Add(m_posIndex);
						tempCheck.Add(m_item.GetComponent<ItemManager>().ItemType);
						tempChecks.Add(tempCheck);
						m_moveEffectManager.checkCleanBlock(tempChecks, false);
						m_moveEffectManager.removeItem (m_item, m_posIndex);
						ItemPool [Mathf.RoundToInt (m_posIndex.x), Mathf.RoundToInt (m_posIndex.y)] = null;
					}
					ScoreManager.Instance.addCombos ();
				} else {//如果是多重爆炸，多重爆炸则需要检查所有道具分布后给出的结果。
					explosionCount++;
					doMultyExplosion (tempPairs);
				}
			} else {
				isMustGo = true;//因为不是直接爆炸，所以这一步是多重的那一步+2的过场，如果为null则会略过@“else”的后续，导致动画停滞。
			}
			m_FiveMarchMultyExploList.RemoveAt (0);
			if (isMustGo) {
				explosionCount++;
				StartCoroutine (doFiveMarchMultyExplosionList ());
			}
		} else {
			isInFiveMarchExplosion = false;
		}
		// Releases the count the caller took before starting this step.
		explosionCount--;
		yield return 0;
	}
	/// <summary>
	/// Fall speed of the current slot, read by drop animations and the spawn-wave timing.
	/// </summary>
	public float getDropSpeed() {
		return DropSpeeds [DropSpeedIndex];		
	}
	/// <summary>
	/// Refills the board. A new speed slot is seeded, and items fall or slide until nothing moves.
	/// New items then spawn at each column's top line in timed waves until every top cell is
	/// filled, and the board goes back to waitToCheck.
	/// </summary>
	IEnumerator CreateNewItems ()
	{
        float lastSpeed = DropSpeeds[DropSpeedIndex];
        DropSpeedIndex++;//重置掉落速度
        if (DropSpeedIndex >= DropSpeeds.Length) {
            DropSpeedIndex = 0;        
        }      
        // The new slot keeps more of the old speed when the last swap was recent: rate = 1 - 0.75
        // * min(elapsed / 0.75, 1). With 0.375 s elapsed the rate is 0.625, so 2000 becomes 1250;
        // after 0.75 s or more it becomes 500, and nothing goes below minDropSpeed.
        float PassTime = Time.time - LastSpeedChangeTime;

        PassTime /= 0.75f;

        PassTime = PassTime > 1 ? 1 : PassTime;
        PassTime = PassTime < 0 ? 0 : PassTime;
        float ChangeRate = 1 - 0.75f * PassTime;

        DropSpeeds[DropSpeedIndex] = lastSpeed * ChangeRate > minDropSpeed ? lastSpeed * ChangeRate : minDropSpeed;
		
		// Creation points are handed back to MarchManager and then cleared, so falling items never
		// create special items.
		m_marchManager.tryRemoveCreatePoint (m_wholeMarch, m_ItemPoint_All);//变色机制的点击能够转换未来会消除的点
		m_ItemPoint_All.Clear ();//最后置空，所有的点全部生成道具，生成完毕之后的下落机制不再生成道具
        int maxDeep = 0;
		for (int i = 0; i < 9; i ++) {
			int count = 0;
			for (int j = 0; j < 9; j ++) {
				if (ItemPool [i, j] == null && FloorPool [i, j].CanMove) {
					count ++;
				}
			}
			if (count > maxDeep) {
				maxDeep = count;
			}
		}
        // Based on the deepest column gap: 0.12 * (1 + (4 - maxDeep) / 9). A gap of 7 gives 0.08
        // s. The spawn loop overwrites this value again.
        dropTimeUnit = dropTimeStandard * (1f + 1f * (4 - maxDeep) / 9f);
        float delayTime = 0;
		float maxMoveMent = 0;
		bool HasMoreDrop = true;
		int DropCount = 1;
		// Moves existing items first, scanning from row 1 upward. Each move frees the cell above,
		// so passes repeat until a full pass finds no path.
		do {
			HasMoreDrop = false;
			for (int i = 1; i < 9; i ++) {
				for (int j = 0; j < 9; j ++) {
					if (ItemPool [j, i] != null && FloorPool [j, i].CanMove) {
						Vector3[] movePath = GetMovePath2 (j, i, false);
						if (movePath.Length > 0) {
							HasMoreDrop = true;
							DropItemDown2 (ItemPool [j, i], movePath);
							ItemPool [j, i] = null;
						}
					}
				}
			}
			if (HasMoreDrop) {
				DropCount ++;
			}
		} while (
			HasMoreDrop);
		delayTime = maxMoveMent * 0.2f;
		float StepTime = 0.6f;
		int NewItemIndex = 0;
		GameObject creazyItem = null;
		bool hasNullPos = true;
		do {

            // Wave interval t is the positive root of 40t² + 0.05·v·t = 8 (acceleration 40). At v
            // = 300 this gives about 0.30 s, and at v = 2400 about 0.065 s.
            dropTimeUnit = Mathf.Sqrt((0.25f * Mathf.Pow(0.05f / acceleration * getDropSpeed(),2)) + 8 / acceleration) - 0.025f / acceleration * getDropSpeed(); 
            hasNullPos = false;
			for (int i = 0; i < 9; i ++) {
				// A column spawns only when its top-line cell is empty and movable. The new item
				// starts one cell above and falls along its computed path.
				if (ItemPool [i, m_leveManager.ColumnTopLine [i]] == null && FloorPool [i, m_leveManager.ColumnTopLine [i]].CanMove) {
					hasNullPos = true;
					bool isMakeSpecial = false;
					bool isPut = false;
					bool isBombBox = false;
					// Spawn choice, after the first check only: a collectable (30% when none is on
					// the board, 10% when fewer than two) while any need remains. Otherwise a
					// magic bottle ((max - in game) * 5%), then a bomb box ((max - in level) * 3 +
					// 5%), then a harvest item chosen to avoid matches, the repeated item in the
					// harder mode, or a random item.
					if (m_leveManager.isMod_SpecailCollect && !isFirstCheck) {
						if (m_leveManager.m_specailItemInGame < 1 && M_Functions.RandomInt (100) < 30) {
							if (m_leveManager.SpecialNeed1 > 0 || m_leveManager.SpecialNeed2 > 0) {
								isMakeSpecial = true;
							}
						} else if (m_leveManager.m_specailItemInGame < 2 && M_Functions.RandomInt (100) < 10) {
							if (m_leveManager.SpecialNeed1 > 0 || m_leveManager.SpecialNeed2 > 0) {
								isMakeSpecial = true;
							}
						}
					} else if (m_leveManager.isMod_MagicBottle && !isFirstCheck && m_leveManager.m_MagicBottleInGame < m_leveManager.maxMagicBottles && m_leveManager.m_TotleMagicBottle > 0
					                               	&& M_Functions.RandomInt (100) < (m_leveManager.maxMagicBottles - m_leveManager.m_MagicBottleInGame) * 5) {
						isPut = true;
					} else if (m_leveManager.isMod_BombBox && !isFirstCheck && m_leveManager.BombsInLevel < m_leveManager.MaxBombs
						&& M_Functions.RandomInt (100) < (m_leveManager.MaxBombs - m_leveManager.BombsInLevel) * 3 + 5) {

						isBombBox = true;
					}
					GameObject m_item;
					if (isMakeSpecial) {//生成机关元件
						bool isCollect0 = true;
						bool isCollect3 = false;
						int collectType = M_Functions.RandomInt (3);
						int specialAnimInt = (int)m_leveManager.m_Collection1;

                        // && binds tighter than ||: collection 3 is tried when the roll is 2 or
                        // when both need 1 and need 2 are exhausted.
                        if (collectType > 1 || m_leveManager.SpecialNeed1 <= 0 && m_leveManager.SpecialNeed2 <= 0) {
                            if ((M_ItemColor)m_leveManager.m_Collection3 != M_ItemColor.Color_Null && m_leveManager.SpecialNeed3 > 0) {
                                specialAnimInt = (int)m_leveManager.m_Collection3;
                                isCollect0 = false;
                                isCollect3 = true;
                            }
                        }
						// Collection 2 is tried when collection 3 was not picked and either the
						// roll is at least 1 or need 1 is exhausted. Failing both, collection 1 is
						// used.
						if (!isCollect3 && (collectType > 0 || m_leveManager.SpecialNeed1 <= 0)) {
                            if ((M_ItemColor)m_leveManager.m_Collection2 != M_ItemColor.Color_Null && m_leveManager.SpecialNeed2 > 0) {
                                specialAnimInt = (int)m_leveManager.m_Collection2;
                                isCollect0 = false;
                            }
                        }
						m_item = Instantiate (m_SpecialItems [0], Vector3.zero, Quaternion.identity) as GameObject;
						m_item.GetComponent<ItemManager> ().setSpecialAnim ((M_SpecialAnim)specialAnimInt);
						if (isCollect0) {
							m_leveManager.SpecialNeed1--;
							m_item.GetComponent<ItemManager>().m_Color = M_ItemColor.Color_specail_Pos1;
						} else if (isCollect3) {
							m_leveManager.SpecialNeed3--;
							m_item.GetComponent<ItemManager>().m_Color = M_ItemColor.Color_specail_Pos3;
						} else {
							m_leveManager.SpecialNeed2--;
							m_item.GetComponent<ItemManager>().m_Color = M_ItemColor.Color_specail_Pos2;
						}
						m_leveManager.m_specailItemInGame++;
					} else if(isPut) {
						m_item = Instantiate (m_Blocks [5], Vector3.zero, Quaternion.identity) as GameObject;
						m_item.GetComponent<ItemManager> ().SetMagicBottle ();
						m_leveManager.m_MagicBottleInGame++;
						m_leveManager.m_TotleMagicBottle--;
					} else if (isBombBox) {
						m_item = Instantiate (m_Blocks [4], Vector3.zero, Quaternion.identity) as GameObject;
						m_item.GetComponent<ItemManager> ().SetBombBox (m_leveManager.BombStepInLevel, true);
						m_leveManager.BombsInLevel++;
					}
					else if (isHarvest)
					{
						m_item = Instantiate(checkDropItem(i,m_leveManager.ColumnTopLine[i],m_leveManager.RandomItemIndex()), Vector3.zero, Quaternion.identity) as GameObject;
					}
					//CreazyCrash
					else if (isCreazyCrashMod && NewItemIndex < 2 && !M_Functions.IsTestMod) {//这个只是在特殊的关卡为了加大难度，测试模式关卡也不进行这种设计
						if (creazyItem == null) {
							creazyItem = m_leveManager.RandomItem ();
						}
						Debug.Log ("疯狂生成元件：" + creazyItem + NewItemIndex);
						m_item = Instantiate (creazyItem, Vector3.zero, Quaternion.identity)as GameObject;
					} else {
						m_item = Instantiate (m_leveManager.RandomItem (), Vector3.zero, Quaternion.identity) as GameObject;
					}
					NewItemIndex ++;
					m_item.transform.parent = m_transform;
					m_item.transform.localPosition = new Vector2 ((i - 4) * UnitScale, (m_leveManager.ColumnTopLine [i] - 4 + 1) * UnitScale);
					MyDotweenAdd.FadeFrom (m_item, 0, dropTimeUnit * 0.3f, DG.Tweening.Ease.InSine);
					Vector3[] movePath = GetMovePath2 (i, m_leveManager.ColumnTopLine [i] + 1, false);
					DropItemDown2 (m_item, movePath);
				}
			}
			if (hasNullPos) {
				// Waits one wave interval only while gaps remain, then loops to spawn the next
				// row.
				yield return new WaitForSeconds (dropTimeUnit);        //改为判断停止，不然会出现道具下落完成时还没到改变状态的时刻，导致卡住的问题
			}
		} while (
			hasNullPos);
		
		m_gameState = M_GameState.waitToCheck;
		waitTime = 0;
		yield return new WaitForSeconds (waitTime);
	}
	/// <summary>
	/// Picks a harvest spawn item. It starts from newItemIndex and asks ChangeItemIndex for untried
	/// alternatives (100 means none left) while the candidate would form a three. If every index
	/// matches, the last candidate is returned anyway.
	/// </summary>
	GameObject checkDropItem(int x,int y, int newItemIndex)
    {
		GameObject newItem = m_leveManager.CertainItem(newItemIndex);
		System.Collections.Generic.Dictionary<int, int> UsedIndex = new System.Collections.Generic.Dictionary<int, int>();
		UsedIndex.Add(UsedIndex.Count, newItemIndex);
		int m_index = m_leveManager.ChangeItemIndex(UsedIndex);
		while (m_index != 100) {
			if (CheckIsDropItemMarch(x, y, newItem)) {
				newItem = m_leveManager.CertainItem(m_index);
				UsedIndex.Add(UsedIndex.Count, m_index);
				m_index = m_leveManager.ChangeItemIndex(UsedIndex);
			} else {
				return newItem;
			}
		}
		return newItem;
    }
    /// <summary>
    /// True if the new item would make three of its color at (x,y). The new cell counts as one at
    /// offset 0, and neighbours of the same color extend the run while other cells reset it. The
    /// vertical window covers rows y-2 to y+1.
    /// </summary>
    bool CheckIsDropItemMarch(int x,int y,GameObject newItem) {
        int nums = 0;
        for (int i = -2; i < 3; i++) {
            if (i == 0) { nums++; if (nums > 2) { return true; } }
            else if (x + i >= 0 && x + i < 9 && ItemPool[x + i, y] != null && ItemPool[x + i, y].GetComponent<ItemManager>().m_Color == newItem.GetComponent<ItemManager>().m_Color)
            {
                nums++;
                if (nums > 2) { return true; }
            }
            else { nums = 0; }
        }
        nums = 0;
        for (int i = -2; i < 2; i++) {
            if (i == 0) { nums++; if (nums > 2) { return true; } }
            else if (y + i >= 0 && y + i < 9 && ItemPool [x, y + i] != null && ItemPool[x,y+i].GetComponent<ItemManager>().m_Color == newItem.GetComponent<ItemManager>().m_Color)
            {
                nums++;
                if (nums > 2) { return true; }
            }
            else { nums = 0; }
        }
        return false;
    }
	/// <summary>
	/// Starts an item on its drop path and claims the path's last point as its cell: local (-480,
	/// -640) maps to (1, 0). A collectable ending on a flagged drop cell is not written to ItemPool
	/// because it will be collected on arrival.
	/// </summary>
	void DropItemDown2 (GameObject m_item, Vector3[] m_movePath)
	{
		if (m_movePath.Length > 0) {
			Vector3 pathTemp = m_movePath [m_movePath.Length - 1];
			bool isCollectSpecial = false;
			M_ItemColor m_color = m_item.GetComponent<ItemManager> ().m_Color;
			if (checkSpecailDrop (new Vector2 (Mathf.RoundToInt (pathTemp.x * 1f / UnitScale + 4), Mathf.RoundToInt (pathTemp.y * 1f / UnitScale + 4)))) {//只为顺序下落的特殊物赋予需要检测的权限
				if (m_color == M_ItemColor.Color_specail || m_color == M_ItemColor.Color_specail_Pos1 || m_color == M_ItemColor.Color_specail_Pos2) {
					if (m_item.GetComponent<ItemManager> ().ItemType == M_ItemType.Specail) {
						isCollectSpecial = true;
					}
				}
			}
			if (!isCollectSpecial) {
				ItemPool [Mathf.RoundToInt (pathTemp.x * 1f / UnitScale + 4), Mathf.RoundToInt (pathTemp.y * 1f / UnitScale + 4)] = m_item;//存储实际位置更改
			}
			M_Functions.SetItemLayer (m_item, Mathf.RoundToInt (pathTemp.y / UnitScale + 4));
			m_item.GetComponent<ItemManager> ().droping (m_movePath, isCollectSpecial);
		}
	}
    /// <summary>
    /// True when the cell is one of the flagged collection cells from InitFlag.
    /// </summary>
    public bool checkSpecailDrop(Vector2 m_pos) {
		for (int i = 0; i < m_DropPoses.Count; i++) {
			if (m_DropPoses.Contains(m_pos)) {
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Drop animation that takes the destination from path[0] and claims that cell immediately. It
	/// nudges the item sideways, swells it to 1.5 and drops it. Duration is time * 1.6 * (0.5 - 0.5
	/// * step / 9) * 3. The explosion count is released at the start, and the item is checked after
	/// each wait in case it was destroyed.
	/// </summary>
	public IEnumerator MultyItemDrop2 (GameObject m_item, Vector2 m_pos, Vector3[] m_movePath, float time)
	{
		Vector2 finalPos = m_movePath [0];
		ItemPool [Mathf.RoundToInt (finalPos.x / UnitScale + 4), Mathf.RoundToInt (finalPos.y / UnitScale + 4)] = m_item;
		explosionCount--;
		if (m_item != null) {
			Vector3 m_LocalPosition = m_item.transform.localPosition;
			m_LocalPosition.z = -9 + Mathf.RoundToInt (finalPos.y / UnitScale + 4);
			m_item.transform.localPosition = m_LocalPosition;
			m_pos -= Vector2.one * 4;
			int moveStep = Mathf.RoundToInt (finalPos.y / UnitScale + 4 - m_pos.y);
			m_pos.y += moveStep;
			time *= 1.6f;
			float moveTime = time * (0.5f - 0.5f * moveStep / 9) * 3;
			
			m_item.transform.DOMove (new Vector3 (m_item.transform.localPosition.x - 25, m_item.transform.localPosition.y, m_transform.localPosition.z), moveTime * 0.05f).SetEase (Ease.OutSine);
			m_item.transform.DOScale (1.5f, moveTime * 0.55f).SetEase (Ease.OutSine);
			yield return new WaitForSeconds (moveTime * 0.05f);
			if (m_item == null) {
				yield break;
			}
			m_item.GetComponent<ItemManager> ().DropingStart (3);
			m_item.transform.DOMove (new Vector3 (finalPos.x, finalPos.y, m_item.transform.localPosition.z), moveTime).SetEase (Ease.InSine);
			yield return new WaitForSeconds (moveTime * 0.5f);
			if (m_item == null) {
				yield break;
			}
			m_item.transform.DOScale (1, moveTime * 0.5f).SetEase (Ease.InSine);
			yield return new WaitForSeconds (moveTime * 0.5f);
			if (m_item != null) {
				m_item.GetComponent<ItemManager> ().NewItemDrop ();
			}
			yield return new WaitForSeconds (0.12f);

		} else {
			explosionCount--;
		}
	}

	/// <summary>
	/// Older drop animation: path[0] is the row offset of the destination. The item hops up 80
	/// while scaling to 2, falls to its row, and then releases the explosion count.
	/// </summary>
	public IEnumerator MultyItemDrop (GameObject m_item, Vector2 m_pos, System.Collections.ArrayList m_movePath, float time)
	{
		Transform m_ItemTransform = m_item.transform;
		Vector2 finalPos = m_pos;
		finalPos.y += (int)m_movePath [0];
		ItemPool [Mathf.RoundToInt (finalPos.x), Mathf.RoundToInt (finalPos.y)] = m_item;
		if (m_item != null) {
			Vector3 m_LocalPosition = m_ItemTransform.localPosition;
			m_LocalPosition.z = -9 + Mathf.RoundToInt (finalPos.y);
			m_ItemTransform.localPosition = m_LocalPosition;
			m_pos -= Vector2.one * 4;
			int moveStep = (int)m_movePath [0];
			m_pos.y += moveStep;
			float moveTime = time * (0.5f - 0.5f * moveStep / 9);
			m_ItemTransform.DOMoveY (m_item.transform.localPosition.y + 80, time * 0.6f).SetEase (Ease.OutSine);
			m_ItemTransform.DOScale (2, time * 0.6f).SetEase (Ease.OutSine);
			yield return new WaitForSeconds (time * 0.6f);
			m_ItemTransform.DOMoveY (Mathf.RoundToInt (m_pos.y) * UnitScale, moveTime * 2).SetEase (Ease.InExpo);
			m_ItemTransform.DOScale (1, moveTime * 2).SetEase (Ease.InExpo);
			yield return new WaitForSeconds (moveTime * 2);
			explosionCount--;
			m_ItemTransform.DOPunchPosition (m_ItemTransform.position + Vector3.up * 200, time * 2, 10,1);
			yield return new WaitForSeconds (time * 2);
		} else {
			explosionCount--;
		}
	}
	/// <summary>
	/// Computes a fall path as integers: a run of n empty cells below is recorded as -n, followed
	/// by -1 or +1 when the item slides diagonally left or right. When isSolo is true, sliding is
	/// disabled and the path stops at the first obstacle.
	/// </summary>
	public System.Collections.ArrayList GetMovePath (int x, int y, bool isSolo)
	{
		System.Collections.ArrayList movePath = new System.Collections.ArrayList ();		
		int upNum = 0;
		for (int j = y - 1; j >= 0; j--) {
			if (ItemPool [x, j] == null && FloorPool [x, j].CanMove) {
				upNum--;
				if (j == 0) {
					movePath.Add (upNum);
				}
			} else {				
				if (isSolo == false) {
					if (x > 0 && ItemPool [x - 1, j] == null && FloorPool [x - 1, j].CanMove && checkCanSlip (x - 1, j, true)) {	
						x = x - 1;
						movePath.Add (upNum); 
						movePath.Add (-1);
						upNum = 0;
					} else if (x < 8 && ItemPool [x + 1, j] == null && FloorPool [x + 1, j].CanMove && checkCanSlip (x + 1, j, false)) {
						x = x + 1;
						movePath.Add (upNum); 
						movePath.Add (1);
						upNum = 0;
					} else {					
						if (upNum < 0) {
							movePath.Add (upNum);
						}
						break;
					}
				} else {
					if (upNum < 0) {//此情况是从顶上专来，需要出现材料修正下落速度
						movePath.Add (upNum);
					}					
					break;
				}
			}
		}    
		
		return movePath;
	}
	
	/// <summary>
	/// Computes a fall path as waypoints in local coordinates, adding a point where the direction
	/// changes (0 straight, 1 left, 2 right) and at the end. Example: from (3,5), with (3,4) and
	/// (3,3) empty, (3,2) blocked but (2,2) open for a slide, and nothing below (2,2): the path is
	/// (3,3), (2,2), i.e. (-160,-160), (-320,-320). An empty array means the item cannot move.
	/// </summary>
	public Vector3[] GetMovePath2 (int x, int y, bool isSolo)
	{
		System.Collections.ArrayList movePath = new System.Collections.ArrayList ();		
		int oldDirect = 0;
		int upNum = 0;
		for (int j = y - 1; j >= 0; j--) {
			if (ItemPool [x, j] == null && FloorPool [x, j].CanMove) {
				if (oldDirect == 0 || upNum == 0) {
					upNum--;
				} else {
					if (upNum < 0) {
						// Direction changed after a run: the cell above the current row is the
						// corner point, and the run restarts at -1.
						movePath.Add (new Vector3 (x, j + 1, 0));
						upNum = -1;
					}
				}
				oldDirect = 0;
				// Reaching row 0 ends the path at the current cell.
				if (j == 0) {
					movePath.Add (new Vector3 (x, j, 0));
				}
			} else {				
				if (isSolo == false) {
					if (x > 0 && ItemPool [x - 1, j] == null && FloorPool [x - 1, j].CanMove && checkCanSlip (x - 1, j, true)) {
						if (oldDirect == 1 || upNum == 0) {
							upNum--;
						} else {
							if (upNum < 0) {
								movePath.Add (new Vector3 (x, j + 1, 0));
								upNum = -1;
							}
						}
						oldDirect = 1;	
						x = x - 1;							
						if (j == 0) {
							movePath.Add (new Vector3 (x, j, 0));
						}
					} else if (x < 8 && ItemPool [x + 1, j] == null && FloorPool [x + 1, j].CanMove && checkCanSlip (x + 1, j, false)) {
						if (oldDirect == 2 || upNum == 0) {
							upNum--;
						} else {
							if (upNum < 0) {
								movePath.Add (new Vector3 (x, j + 1, 0));
								upNum = -1;
							}
						}
						oldDirect = 2;
						x = x + 1;
						if (j == 0) {
							movePath.Add (new Vector3 (x, j, 0));
						}
					} else {
						// Blocked with no slide possible: the last empty cell reached (j + 1) is
						// the end point.
						if (upNum < 0) {
							movePath.Add (new Vector3 (x, j + 1, 0));
						}
						break;
					}
				} else {
					if (upNum < 0) {//此情况是从顶上专来，需要出现材料修正下落速度
						movePath.Add (new Vector3 (x, j + 1, 0));
					}					
					break;
				}
			}
		}
		Vector3[] m_movePath = new Vector3[movePath.Count];
		for (int i = 0; i < movePath.Count; i++) {
			m_movePath [i] = (((Vector3)movePath [i]) - new Vector3 (1, 1, 0) * 4) * UnitScale;
		}
	
		return m_movePath;
	}
	/// <summary>
	/// Allows a diagonal slide into (x,y) only if a blocked floor lies above it in that column
	/// before any movable item does. A movable item above will fall straight in, and reaching the
	/// top line also returns false.
	/// </summary>
	bool checkCanSlip (int x, int y, bool isFromRight)
	{//判断是否可以被挤开
		int factor = 1;
		if (!isFromRight) {
			factor = -1;
		}
		for (int i = 1; (y + i <= m_leveManager.ColumnTopLine[x]); i ++) { 
			if (FloorPool [x, y + i].isBlocked) {
				return true;
			} else if (ItemPool [x, y + i] != null && FloorPool [x, y + i].CanMove) {
				return false;
			}
			continue;
		}
		return false;
	}
	/// <summary>
	/// Refills one column from below: items above a matched gap move down with MoveTo, and new
	/// items fade in from five cells above the centre. Fall time is scaled by (10 - row) / 10, and
	/// each new item waits six column delays before the next.
	/// </summary>
	IEnumerator createNewColumnItems (int i, float columnDelay)
	{//columunDelay 生成一竖列道具的时间，不同道具速度不一样，且最高速不能超过200
		float temp = UnityEngine.Random.Range (0.9f, 1.1f);
		float delayTime = temp * columnDelay;		
		float moveTime = temp * 0.4f;
		float m_CheckTime = 0;
		int newItemCount = 0;
		System.Collections.ArrayList m_newItems = new System.Collections.ArrayList ();

		
		for (int j = 0; j < 9; j ++) {
			if (newItemCount > 0 || ItemPool [i, j] == null) {
				if (FloorPool [i, j].CanMove) {
					while (j + newItemCount < 9 && m_wholeMarch.Contains (new Vector2 (i, j + newItemCount))) {
						newItemCount ++;
						
					}
					if (j + newItemCount < 9 && ItemPool [i, j + newItemCount] != null && FloorPool [i, j + newItemCount].CanMove) {
						
						StartCoroutine (MoveTo (ItemPool [i, j + newItemCount], new Vector2 ((i - 4) * UnitScale, (j - 4) * UnitScale), moveTime * 0.4f));
					} else {
						
						GameObject m_newItem = (GameObject)Instantiate (m_leveManager.RandomItem (), Vector3.zero, Quaternion.identity);
						m_newItem.transform.parent = m_transform;
						//变透明度，先变透明，到马上生成的时间点。
						float dropDistance = (10 - j) / 10f;//统一下落时间。4--9的时间相同
						m_newItem.transform.localPosition = new Vector2 ((i  - 4) * UnitScale, 5 * UnitScale);
						MyDotweenAdd.FadeFrom (m_newItem, 0, moveTime * dropDistance * 0.6f, DG.Tweening.Ease.InSine);
						
						StartCoroutine (MoveTo (m_newItem, new Vector2 ((i - 4) * UnitScale, (j - 4) * UnitScale), moveTime * dropDistance));
						
						
						yield return new WaitForSeconds (delayTime * 6);
					}
				}
			}
		}
	}
	/// <summary>
	/// Snaps every item back to its cell's position with no rotation and unit scale.
	/// </summary>
	void resetPosition()
	{
		for (int i = 0; i < 9; i++) {
			for (int j = 0; j < 9; j++) {
				GameObject m_item = ItemPool[i, j];
				if (m_item != null) {
					Transform temp = m_item.transform;
					temp.localPosition = new Vector2((i - 4) * UnitScale, (j - 4) * UnitScale);
					temp.localRotation = Quaternion.identity;
					temp.localScale = Vector3.one;
				}
			}
		}
	}
	/// <summary>
	/// Shows the next available move. Fewer than two hint items means no move exists, so the board
	/// is reshuffled instead and the state waits in waitToReset.
	/// </summary>
	void hintNextMove ()//service for checkNextMove
	{
		System.Collections.ArrayList nextPairs = m_marchManager.findNextMove ();
		if (nextPairs.Count < 2) {
			isReadyToHint = false ;
			m_gameState = M_GameState.waitToReset;
			LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.ResetMap);
			StartCoroutine (m_moveEffectManager.ResetAllItemsPosition ());
			isResetAllItems = true;
		} else  { 
			HintIntervalTime = 3;
			for (int i = 0; i < nextPairs.Count; i++) {
				GameObject m_item = ((GameObject)nextPairs [i]);
				m_item.GetComponent<ItemManager> ().hint ();
			}
		}
	}
	void stopHintAnimation ()
	{
		for (int i = 0; i < 9; i ++) {
			for (int j = 0; j < 9; j ++) {
				GameObject m_item = ItemPool [i, j];
				if (m_item != null) {
					ItemPool [i, j].GetComponent<ItemManager> ().stopAnimaiton ();
				}
			} 
		}
	}
	/// <summary>
	/// Arms the idle hint when a move exists. Otherwise it plays the reset sound and reshuffles all
	/// items.
	/// </summary>
	void checkNextMove ()//service for updating
	{
		if (m_marchManager.findNextMove().Count > 1) {
			isReadyToHint = true;
			waitHintTime = HintTime;
		} else{
			isReadyToHint = false;
			m_gameState = M_GameState.waitToReset;
			LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.ResetMap);
			StartCoroutine (m_moveEffectManager.ResetAllItemsPosition ());
			isResetAllItems = true;
		} 
	}
	/// <summary>
	/// Detonates any bombs left on the board, scanning from the top row down with a random 0–0.3 s
	/// pause between detonations.
	/// </summary>
	IEnumerator CleanMultyItems ()
	{
		for (int j= 8; j >= 0; j--) {//注意双层大循环顺序不能变
			for (int i= 0; i < 9; i ++) {
				if (m_marchManager.checkMultyExplosion (ItemPool [i, j], new Vector2 (i, j)).Count > 0) {
					explosionCount++;
					doMultyExplosion ();
					yield return new WaitForSeconds (UnityEngine.Random.Range (0f, 0.3f));
				}
			}
		}
	}
	/// <summary>
	/// Spends leftover steps at the end of the level. Each step strikes a random remaining normal
	/// movable cell from the step counter with index 1001 and waits fxInv = max time / steps,
	/// capped at 0.3 s; for example 4 s over 20 steps gives 0.2 s. The loop runs from origCount up
	/// to 80 iterations or until steps run out.
	/// </summary>
	IEnumerator HarvestStepChange (int origCount)
	{
		System.Collections.ArrayList m_targets = new System.Collections.ArrayList ();
		for (int i = 0; i < 9; i ++) {
			for (int j = 0; j < 9; j ++) {
				if (ItemPool [i, j] != null && ItemPool [i, j].GetComponent<ItemManager> ().ItemType == M_ItemType.Normal && FloorPool[i, j].CanMove) {
					m_targets.Add (new Vector2 (i, j));
				}
			}
		}
		int totalSteps = m_leveManager.getSteps ();
		float fxInv = (Vals.Inst._maxEndLightlingTime / totalSteps);
        if (fxInv > 0.3f) {
            fxInv = 0.3f;
        }
        int maxItems = 80;
		int stepLeft = totalSteps;
        for (int i = origCount; i < maxItems; i++) {
			if (m_leveManager.getSteps() > 0) {
				// With no targets left, each remaining step is still spent, one per frame.
				if (m_targets.Count < 1) {
					yield return 0;	//已无可爆炸目标。
				} else {
					stepLeft--;
					int x = M_Functions.RandomInt (m_targets.Count);
					Vector2 m_pos = (Vector2)m_targets [x];
					m_targets.RemoveAt (x);
					Vector2 localPosition = m_leveManager.m_UIHeadManager.m_StepPos;
					Vector2 temp = (m_pos - Vector2.one * 4) * UnitScale - localPosition;
					GameObject item = ItemPool[(int)m_pos.x, (int)m_pos.y];
					StartCoroutine(createHarvestFx(localPosition, item, m_pos, 1001, true, (int)m_pos.x, (int)m_pos.y));
					yield return new WaitForSeconds (fxInv);
				}
				m_leveManager.moveOnce ();
			} else {//如果没步数，停止循环
				break;
			}
		}
		HarvestOrigCount = 0;
		yield return new WaitForSeconds (UnityEngine.Random.Range (0.1f, 0.3f));
		m_gameState = M_GameState.waitToCheck;
		// Returns to matching 0.2 s later so the converted items can be exploded.
		waitTime = 0.2f;//较下落速度稍慢，以保证全部道具下落完全以后清算
	}
	/// <summary>
	/// Removes every position in the 5x5 square around m_pos from the list. Positions that are not
	/// in the list are ignored.
	/// </summary>
	System.Collections.ArrayList tryRemoveAround (System.Collections.ArrayList m_targets, Vector2 m_pos)
	{//给目标集做合集，为保证在爆炸范围（5*5周边）不再出现相同点
		for (int i = -2; i < 3; i++) {
			for (int j = -2; j < 3; j++) {
				try{
					m_targets.Remove (new Vector2 (m_pos.x + i, m_pos.y + j));
				} catch {
				}
			}
		}
		return m_targets;
	}
	/// <summary>
	/// Saves the level score before opening the victory popup, choosing the challenge variant when
	/// challenge mode is on.
	/// </summary>
	public void StartPopupVictory ()
	{
		M_GameData.SetLevelScore (M_GameData.getMapLevel (), m_leveManager.m_scoreInLevel);
		Instantiate (M_GameData.isChallengeMod ? m_PopupCanvas_Victory_Challenge : m_PopupCanvas_Victory, Vector2.zero, Quaternion.identity);
	}
	private void callBack (string result)
    {
		GameObject challenge = GameObject.FindGameObjectWithTag ("ChallengeLevel");//用于切回来时刷新挑战关卡信息
		if (challenge != null) {
			challenge.GetComponent<Level_ChallengeManager> ().InitChallengeInfo ();
		}
	}
	/// <summary>
	/// Destroys stray objects tagged Items that are not in ItemPool, are not collectables and are
	/// not flying. Each ItemPool object is matched once and then dropped from the comparison list.
	/// </summary>
	void CheckTags ()
	{
		GameObject[] gos = GameObject.FindGameObjectsWithTag ("Items");
		System.Collections.ArrayList items = new System.Collections.ArrayList ();
		for (int i = 0; i < 9; i++) {
			for (int j = 0; j < 9; j++) {
				if (ItemPool [i, j] != null) {
					items.Add (ItemPool [i, j]);
				}
			}
		}
		for (int i = 0; i < gos.Length; i++) {
			if (items.Contains (gos [i])) {
				items.Remove (gos [i]);
			} else if (gos [i].GetComponent<ItemManager> ().ItemType != M_ItemType.Specail && !flyItems.Contains (gos [i])) {
				Destroy (gos [i]);
			}
		}
	}
	IEnumerator InitGrowPos() {
		yield return new WaitForEndOfFrame();
		initGrowPos();
	}
	/// <summary>
	/// Marks one grow square: a random cell when it holds a normal item, otherwise the first normal
	/// item found scanning with wrap-around. From column 7, offset 3 wraps to column 1.
	/// </summary>
	void initGrowPos() {
		int x = M_Functions.RandomInt (9);
		int y = M_Functions.RandomInt (9);
		if (ItemPool [x, y] != null && ItemPool [x, y].GetComponent<ItemManager> ().ItemType == M_ItemType.Normal) {
			FloorPool [x, y].setModGrow ();
		} else {
			for (int i = 0; i < 9; i++) {
				for (int j = 0; j < 9; j++) {
					if (ItemPool [(x + i) % 9, (y + j) % 9] != null && ItemPool [(x + i) % 9, (y + j) % 9].GetComponent<ItemManager> ().ItemType == M_ItemType.Normal) {
						FloorPool [(x + i) % 9, (y + j) % 9].setModGrow ();
						return;
					}
				}
			}
		}
	}
    /// <summary>
    /// Refills the board 0.4 s later if play is still in the playing state and any movable cell is
    /// empty. If the state has changed by then, the flag is cleared so the check runs again next
    /// time.
    /// </summary>
    void CheckeEmpty() {
        isCheckedPlaying = true;
        float timer = 0;
        DOTween.To(() => timer, (x) => timer = x, 1, 0.4f).OnComplete(() => {
            if (m_gameState == M_GameState.playing) {
                for (int i = 0; i < 9; i++) {
                    for (int j = 0; j < 9; j++) {
                        if (FloorPool[i, j].CanMove && ItemPool[i, j] == null) {
                            m_gameState = M_GameState.waitToCreateNew;
                            waitTime = 0;
                        }
                    }
                }
            } else {
                isCheckedPlaying = false;
            }
        });
    }
    /// <summary>
    /// Queues every item not already matched or queued for a bottle clean. Each cell is added to
    /// m_wholeMarch, and m_CleanItems stores (position, item). Item types below 6 get the lightning
    /// loop and dance; the rest are queued without them.
    /// </summary>
    public void magicBottleClean() {
		m_leveManager.m_MagicBottleInGame--;
        explosionCount++;
		for (int j= 0; j < 9; j ++) {
			for (int i= 0; i < 9; i ++) {
				if (ItemPool[i, j] != null && !m_MultyExplosionMarch.Contains(new Vector2(i, j)) && !m_wholeMarch.Contains(new Vector2(i, j)) && !m_CleanItems.Contains(ItemPool[i, j])) {
					System.Collections.ArrayList m_posPair = new System.Collections.ArrayList();
					m_wholeMarch.Add(new Vector2(i, j));
					m_posPair.Add(new Vector2(i, j));
					m_posPair.Add(ItemPool[i, j]);
					m_CleanItems.Add(m_posPair);
					if ((int)ItemPool [i, j].GetComponent<ItemManager> ().ItemType < 6) {
						GameObject lighting = (GameObject)Instantiate (m_lightning, Vector2.zero, Quaternion.identity);
						lighting.transform.parent = ItemPool [i, j].transform;
						lighting.transform.localPosition = Vector2.zero;
						lighting.GetComponent<Spine.Unity.SkeletonAnimation> ().state.SetAnimation (1, M_Functions.AniamtionAction.putong_xunhuan_5, true);
						ItemPool [i, j].GetComponent<ItemManager> ().StartFiveMarchDance ();
					}
				}
			}
		}
	}
	/// <summary>
	/// Starts the queued bottle clean, ignoring calls while one is running. Each entry is removed
	/// after its own random delay. WaitClean is started once per entry and once more after the
	/// loop; each instance 0.6 s later lowers explosionCount, moves to waitToCreateNew and clears
	/// the queue.
	/// </summary>
	public void doMagicBottleClean() {
        System.Collections.ArrayList temp = (System.Collections.ArrayList)m_CleanItems.Clone();
		if (isDoMagicBottleChean) {
			return;
		}
		isDoMagicBottleChean = true;
		// The first clean in a turn skips the stray-object sweep, and later ones in the same turn
		// run it first.
		if (isNewTurnMagic) {
			isNewTurnMagic = false;
		} else {
			CheckTags ();
		}
		System.Collections.ArrayList m_checkPairs = new System.Collections.ArrayList();
        System.Collections.ArrayList m_CleanItemPair;
		for (int i = 0, max = temp.Count; i < max; i++) {
			m_CleanItemPair = (System.Collections.ArrayList)temp [i];
			StartCoroutine (_DoAClean (m_CleanItemPair));
            StartCoroutine(WaitClean());
            Vector2 m_pos = (Vector2)m_CleanItemPair[0];
			System.Collections.ArrayList m_checkPair = new System.Collections.ArrayList();
			if (ItemPool[Mathf.RoundToInt(m_pos.x), Mathf.RoundToInt(m_pos.y)] != null) {
				m_checkPair.Add(m_pos);
				m_checkPair.Add(ItemPool[Mathf.RoundToInt(m_pos.x), Mathf.RoundToInt(m_pos.y)].GetComponent<ItemManager>().ItemType);
				if (!m_checkPairs.Contains(m_checkPair)) {
					m_checkPairs.Add(m_checkPair);
				}
			}
		}
        StartCoroutine(WaitClean());
        m_moveEffectManager.checkCleanBlock(m_checkPairs, false);
	}
    IEnumerator WaitClean() {
        yield return new WaitForSeconds(0.6f);
        explosionCount--;
        m_gameState = M_GameState.waitToCreateNew;
        waitTime = 0;
        isDoMagicBottleChean = false;
        m_CleanItems.Clear();
    }
    /// <summary>
    /// Removes one queued item after 0–0.5 s if it still exists and is below type 6. A lock may
    /// absorb the hit, and the cell is emptied only if the item is still normal after removeItem.
    /// </summary>
    IEnumerator _DoAClean(System.Collections.ArrayList m_itemPair) {
        GameObject m_item = (GameObject)m_itemPair[1];
        Vector2 m_pos = (Vector2)m_itemPair[0];
        yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.5f));
        if (m_item != null) {
            M_ItemType m_itemType = m_item.GetComponent<ItemManager>().ItemType;
            if ((int)m_itemType < 6) {
                ScoreManager.Instance.addCombos();
                int factor = 1;//用于调播放音效左右声道
                if (m_pos.x > 4.5f) {
                    factor = -1;
                }
                m_item.GetComponent<ItemManager>().StopFiveMarchDance();
                if (m_item != null && !m_moveEffectManager.tryCleanLock(m_pos)) {
                    m_moveEffectManager.removeItem(m_item, m_pos, factor);
                    if (m_item.GetComponent<ItemManager>().ItemType == M_ItemType.Normal) {
                        ItemPool[Mathf.RoundToInt(m_pos.x), Mathf.RoundToInt(m_pos.y)] = null;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Converts a local position to a centred cell, plays a double-size burst that pushes items
    /// with range 5, and launches five square items from that cell.
    /// </summary>
    public void MagicBottleCreateBats(Vector2 m_pos) {
        int centerX = Mathf.RoundToInt(m_pos.x / UnitScale);
        int centerY = Mathf.RoundToInt(m_pos.y / UnitScale);
        GameObject m_effect = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, new Vector3(centerX, centerY, -0.01f) * UnitScale, Quaternion.identity).gameObject;
        m_effect.transform.localScale *= 2;
        m_effect.GetComponent<MultyExPlosionEffect>().setAnimation(M_Functions.AniamtionAction.baozha_L);
        m_moveTerms.Clear();
        Vector2 m_new = new Vector2(centerX + 4, centerY + 4);
        AddMoveTerms(m_new, 2f, 1.5f, 5, true);
        m_moveEffectManager.Explosion(m_moveTerms);
        for (int i = 0; i < 5; i ++) {
            CreateAMagicBottleBat(m_new);
        }
    }
    /// <summary>
    /// Creates a square item of a random level color at the cell and sends it toward a target
    /// chosen by MarchManager. A target of (10000, 10000) means none was found, and the item is not
    /// launched.
    /// </summary>
    void CreateAMagicBottleBat(Vector2 m_pos) {
        LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.MultyItemCreate_Square);
        GameObject m_MultyItem = (GameObject)Instantiate(m_MultyItems[2], FloorPool[Mathf.RoundToInt(m_pos.x), Mathf.RoundToInt(m_pos.y)].transform.localPosition, Quaternion.identity);
        ItemManager m_ItemManager = m_MultyItem.GetComponent<ItemManager>();
        m_ItemManager.m_Color = (M_ItemColor)(m_leveManager.RandomItemIndex() + 1);
        m_ItemManager.setSquareMarch();
        Vector2 m_target = m_marchManager.FindSquareMarchTarget(0);
        if (m_target != (Vector2.one) * 10000) {
            explosionCount++;
            StartCoroutine(MoveEffectManager.Instance.squareMarchEffect(m_MultyItem, m_target, 0));
        }
    }
    /// <summary>
    /// Counts a cleared color toward each color bomb. For each bomb, the first remaining slot of
    /// that color is crossed off if any cleared cell is on the bomb's ring, and one slot at most
    /// per bomb per call. A bomb with no colors left joins the start queue once and shows its final
    /// color clear.
    /// </summary>
    public void CheckBombColorClean(List<Vector2> poses,M_ItemColor color) {
        for (int i = 0, countI = m_ColorBombs.Count; i < countI; i++){
            for (int j = 0, countJ = m_ColorBombs[i].ColorLefts.Length; j < countJ; j++)
            {				
                if (m_ColorBombs[i].ColorLefts[j] == color)
                {
					bool hasEnd = false;
                    for (int k = 0, countK = poses.Count; k < countK; k++)
                    {
                        if (m_ColorBombs[i].Destroy_PosList.Contains(poses[k]) )
                        {
							m_ColorBombs [i].ColorLefts [j] = M_ItemColor.Color_Null;
                            m_ColorBombs[i].ColorCount--;
							hasEnd = true;
                            if (m_ColorBombs[i].ColorCount < 1)
                            {
                                if (!m_BombStartList.Contains(m_ColorBombs[i])) {
                                    m_BombStartList.Add(m_ColorBombs[i]);
                                }
                                m_ColorBombs[i].Bomb_Go.GetComponent<ColorBombManager>().CleanColor(j,true);
                            }
                            else
                            {
								m_ColorBombs[i].Bomb_Go.GetComponent<ColorBombManager>().CleanColor(j,false);
                            }
                            
                            break;
                        }
                            
                    }
					if (hasEnd) {
						break;
					}
                }
            }
        }
    }
    /// <summary>
    /// Detonates a color bomb at its anchor. The 2x2 floor returns to normal, and every unqueued
    /// item is queued with its distance from the bomb centre (anchor + 0.5). Items go in ripples
    /// delayed by distance * 0.08 with ±10% jitter, so 3 cells gives about 0.24 s, and the board
    /// refills 0.6 s after the last ripple.
    /// </summary>
    public void ColorBombStart(Vector2 Pos) {
        int i = Mathf.RoundToInt(Pos.x);
        int j = Mathf.RoundToInt(Pos.y);
        FloorPool[i, j].setState(M_SquareState.Normal);
		FloorPool[i + 1, j].setState(M_SquareState.Normal);
		FloorPool[i, j + 1].setState(M_SquareState.Normal);
		FloorPool[i + 1, j + 1].setState(M_SquareState.Normal);
        int distanceI = 1;
        for (int m = 0; m < 9; m++) {
            for (int n = 0; n < 9; n++) {
                if (ItemPool[n, m] != null && !m_MultyExplosionMarch.Contains(new Vector2(n, m)) && !m_wholeMarch.Contains(new Vector2(n, m)) && !m_CleanItems.Contains(ItemPool[n, m])) {
                    System.Collections.ArrayList m_posPair = new System.Collections.ArrayList();
                    m_wholeMarch.Add(new Vector2(n, m));
                    m_posPair.Add(new Vector2(n, m));
                    m_posPair.Add(ItemPool[n, m]);
					distanceI = Mathf.Min(M_Functions.CheckDistanceByIndex(new Vector2(i, j), new Vector2(n, m)), 
						M_Functions.CheckDistanceByIndex(new Vector2(i + 1, j + 1), new Vector2(n, m)));
					m_posPair.Add ((new Vector2(i + 0.5f, j + 0.5f) - new Vector2(n, m)).magnitude);
                    m_CleanItems.Add(m_posPair);
                }
            }
        }
        ArrayList m_tempItems = m_CleanItems;
        float delayTime = 0;
        float tempDelay = 0;
        System.Collections.ArrayList m_checkPairs = new System.Collections.ArrayList();
        m_moveEffectManager.m_checkedPos.Clear();
        for (int k = 0, max = m_tempItems.Count; k < max; k++) {
            System.Collections.ArrayList m_pair = (System.Collections.ArrayList)m_tempItems[k];
			tempDelay = (float)((System.Collections.ArrayList)m_tempItems[k])[2] * 0.08f * UnityEngine.Random.Range(0.9f,1.1f);
            if (delayTime < tempDelay ) {
                delayTime = tempDelay;
            }
            Common_Expand.delayCall(this, () =>{
                DoAColorBombClean(m_pair);
                Vector2 m_pos = (Vector2)m_pair[0];
                System.Collections.ArrayList m_checkPair = new System.Collections.ArrayList();
                GameObject m_item = (GameObject)m_pair[1];
                if (m_item != null) {
                    float time = 0.4f * UnityEngine.Random.Range(0.75f,1.4f);
					// Punches each item 80 units away from the bomb plus 40 up, then checks nearby
					// blocks and shrinks the item back once the swell finishes.
					Vector2 dir = ((m_pos - Pos).normalized * 80 + Vector2.up * 40);
					m_item.transform.DOPunchPosition(dir, time, 1).SetEase(Ease.OutQuart);
                    m_item.transform.DOScale(1.6f, time).SetEase(Ease.OutSine).OnComplete(() => {
                        m_checkPair.Add(m_pos);
                        m_checkPair.Add(m_item.GetComponent<ItemManager>().ItemType);
                        if (!m_checkPairs.Contains(m_checkPair)) {
                            m_checkPairs.Add(m_checkPair);
                        }
						m_moveEffectManager.checkCleanBlock(m_checkPairs,true);
						m_checkPairs.Clear();
						if (m_item != null) {
							m_item.transform.DOScale(1, time * 0.8f).SetEase(Ease.InSine);
						}
                    });
                }
            }, tempDelay);
        }
        Common_Expand.delayCall(this, ColorBombOver, delayTime + 0.6f);
    }
    /// <summary>
    /// Ends a color bomb: go to refill, allow cleans again and empty the queue.
    /// </summary>
    void ColorBombOver() {
        m_gameState = M_GameState.waitToCreateNew;
        waitTime = 0;
        isDoMagicBottleChean = false;
        m_CleanItems.Clear();
    }
    /// <summary>
    /// Immediate form of _DoAClean used by color bombs: items below type 6 are removed unless a
    /// lock absorbs the hit, and the cell is emptied only if the item is still normal.
    /// </summary>
    void DoAColorBombClean(System.Collections.ArrayList m_itemPair) {
        GameObject m_item = (GameObject)m_itemPair[1];
        Vector2 m_pos = (Vector2)m_itemPair[0];
        if (m_item != null) {
            M_ItemType m_itemType = m_item.GetComponent<ItemManager>().ItemType;
            if ((int)m_itemType < 6) {
                ScoreManager.Instance.addCombos();
                int factor = 1;//用于调播放音效左右声道
                if (m_pos.x > 4.5f) {
                    factor = -1;
                }
                if (m_item != null && !m_moveEffectManager.tryCleanLock(m_pos)) {
                    m_moveEffectManager.removeItem(m_item, m_pos, factor);
                    if (m_item.GetComponent<ItemManager>().ItemType == M_ItemType.Normal) {
                        ItemPool[Mathf.RoundToInt(m_pos.x), Mathf.RoundToInt(m_pos.y)] = null;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Opens the level start popup for the current map level.
    /// </summary>
    public void OpenPopupStart() {
        GameObject m_Start = Instantiate(m_PopupCanvas_Start, Vector2.zero, Quaternion.identity)as GameObject;
        m_Start.GetComponent<PopupManager>().InitLevel(M_GameData.getMapLevel());
    }
    /// <summary>
    /// Test-and-set: the first call returns false and sets the flag, and later calls return true
    /// until GameOverBombOut clears it.
    /// </summary>
    public bool IfIsDeadBombing() {
        if (isDeadBombing) {
            return true;
        } else {
            isDeadBombing = true;
            return false;
        }
    }
    public void GameOverBombOut() {
        isDeadBombing = false;
    }
}
