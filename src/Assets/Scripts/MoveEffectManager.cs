/*
 * Runs the board-side effects of a 9x9 match game: piece removal, flights of collected pieces to
 * goal slots, square-march fliers that strike a target cell, explosion waves, shuffles, and the
 * clearing of ice, cookies, locks, blocks and books. It writes straight into M_GamePlay's ItemPool
 * and FloorPool, so occupancy changes made here are what the game loop sees. A grid index (i,j)
 * maps to local position ((i-4),(j-4))*UnitScale, which puts cell (4,4) at the origin. Work runs
 * in coroutines and DOTween callbacks, and several of them adjust m_gamePlay.explosionCount and
 * set the state to waitToCreateNew when they settle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine;

/// <summary>
/// Exposes itself through the static Instance set in Awake. Start then caches the other managers,
/// so those singletons must exist before this component's Start runs.
/// </summary>
public class MoveEffectManager : MonoBehaviour {
	
	MapManager m_mapManger;
	M_GamePlay m_gamePlay;
	LevelManager m_levelManager;
	/// <summary>
	/// Pixel size of one grid cell, replaced in Start by M_GamePlay's value. Some formulas below
	/// (fly heights, row lookups, SetItemLayer) use the literal 160 instead, so they assume the
	/// same cell size.
	/// </summary>
	float UnitScale = 160;
	/// <summary>
	/// Scratch lists that Update rebuilds to pass a single [position, type] pair to checkCleanBlock
	/// for a revived stone.
	/// </summary>
	ArrayList m_posArry = new ArrayList();
	ArrayList m_pair = new ArrayList();
	/// <summary>
	/// Set by Awake; if more than one instance wakes, the last one wins.
	/// </summary>
	public static MoveEffectManager Instance = null;
	/// <summary>
	/// After Start these are the same array objects as M_GamePlay's pools, so writes here change
	/// the shared board. DoExplosion re-reads ItemPool from M_GamePlay before using it.
	/// </summary>
	GameObject[,] ItemPool;
	SquareManager[,] FloorPool;
	public GameObject m_ItemDeadEffect;
	public GameObject m_IceBreak;
	public GameObject m_CookieBreak;
	public GameObject m_flyCookie;
	public GameObject m_flyDonut;
	/// <summary>
	/// Prefab that Bless, Grow and MagicGrassAddPower instantiate to add a power corner to a piece
	/// whose power is still 1.
	/// </summary>
	public GameObject m_Corner;

	/// <summary>
	/// Copies of obstacle pieces (stones, books, gifts) struck by a square march. Update moves each
	/// copy back into its cell if that cell has become empty, then discards it.
	/// </summary>
	ArrayList m_ReLiveStones = new ArrayList();
	GameObject m_stone;
	Vector3 m_pos;
	/// <summary>
	/// Piece currently showing the click animation from PunchEffect, kept so the next punch can end
	/// it.
	/// </summary>
	GameObject m_ClickedItem;
	[HideInInspector]
	public ArrayList m_checkedPos = new ArrayList();
	[HideInInspector]
	public ArrayList m_CleanedLocks = new ArrayList(32);

	[SerializeField]
	AnimationCurve[] m_CocllectCurves;
	/// <summary>
	/// Runs before any Start, so other components can reach Instance from their own Start.
	/// </summary>
	void Awake(){
		Instance = this;
	}

	// Use this for initialization
	void Start () {
		// Caches the singletons and the pool arrays. M_GamePlay, MapManager and LevelManager must
		// have set their instances before this runs.
		UnitScale = M_GamePlay.Instance.UnitScale;
		m_mapManger = MapManager.Instance;
		m_gamePlay = M_GamePlay.Instance;
		m_levelManager = LevelManager.Instance;
		ItemPool = m_gamePlay.ItemPool;
		FloorPool = m_gamePlay.FloorPool;
	}

	// Update is called once per frame
	void Update () {
		// Converts each revived copy's local position back to a grid index with pos/UnitScale + 4;
		// with UnitScale 160, (-160, 320) gives (3, 6). If that cell is empty, the copy is placed
		// there and checkCleanBlock runs on the single [cell, type] pair, so tryCleanBlock can
		// clear the obstacle through the copy. The copy is destroyed in both branches, and Unity's
		// Destroy takes effect only at the end of the frame.
		if (m_ReLiveStones.Count > 0){
			// Walks backwards because entries are removed inside the loop.
			for(int i = m_ReLiveStones.Count - 1;i >= 0;i --){
				m_stone = (GameObject)m_ReLiveStones[i];
				m_pos = m_stone.transform.localPosition / UnitScale + Vector3.one * 4;
				if (ItemPool[Mathf.RoundToInt(m_pos.x),Mathf.RoundToInt(m_pos.y)] == null){
					ItemPool[Mathf.RoundToInt(m_pos.x),Mathf.RoundToInt(m_pos.y)] = m_stone;
					m_posArry = new ArrayList();
					m_pair = new ArrayList();
					m_pair.Add(new Vector2(m_pos.x,m_pos.y));
					// Stored as the int code that checkCleanBlock reads; codes above 5 keep that
					// call from spreading to neighbours.
					m_pair.Add((int)m_stone.GetComponent<ItemManager>().ItemType);
					m_posArry.Add(m_pair);
					checkCleanBlock(m_posArry);
					m_ReLiveStones.Remove(m_stone);
					Destroy(m_stone);
				}else {
					m_ReLiveStones.Remove(m_stone);
					Destroy(m_stone);
				}
			}
		}
	}

	/// <summary>
	/// An empty list does nothing. Otherwise the first term supplies the wave's center and range.
	/// </summary>
	public void Explosion(ArrayList m_terms){
		if (m_terms.Count < 1){
			return;
		}
		StartCoroutine(DoExplosion(m_terms));
	}

	/// <summary>
	/// True for any index outside 0..8 on either axis. Fractional values such as 8.5 count as
	/// inside, and callers that cast to int truncate them.
	/// </summary>
	bool checkOutEdge(Vector2 position){
		if (position.x >= 9 || position.y >= 9 || position.x <= -1 || position.y <= -1){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Scans all 81 cells and keeps those whose distance from the main term's center
	/// (MapManager.checkLongDistanceByIndex) is within its range. Each live piece there (AnimState
	/// below dead) is put into the wave state. A piece that is not on any term's center also gets
	/// explosionWave with the remaining range, so range 3 at distance 1 gives 2. Pieces on a center
	/// only change state. All the work happens in one frame, before the single yield.
	/// </summary>
	IEnumerator DoExplosion(ArrayList m_terms){
		M_Functions.MoveTerm MainTerm = (M_Functions.MoveTerm)m_terms[0];
		Vector2 m_centerPos = MainTerm.CenterPos;
		int m_range = MainTerm.range;
		bool isScale = MainTerm.isScale;
		// Re-read so the wave uses M_GamePlay's current array even if that array has been replaced
		// since Start.
		ItemPool = M_GamePlay.Instance.ItemPool;
		for (int i = 0;i < 9;i ++){
			for(int j = 0;j < 9;j ++){
				int n = m_mapManger.checkLongDistanceByIndex(m_centerPos,new Vector2(i,j));
				if(n > m_range){
					continue;
				}
				GameObject m_item = ItemPool[i,j];
				if (m_item != null && m_item.GetComponent<ItemManager>().AnimState < M_ItemAnimState.dead){
					m_item.GetComponent<ItemManager>().AnimState = M_ItemAnimState.wave;
					float m_scale = M_GamePlay.Instance.UnitScale;
					Vector2 posIndex = new Vector2(i,j);
					ArrayList m_Has = new ArrayList();
					for(int k = 0;k < m_terms.Count;k ++){
						m_Has.Add((m_terms[k] as M_Functions.MoveTerm).CenterPos);
					}
					if (!m_Has.Contains(posIndex)){
						int m_Range = m_range - n;
						m_item.GetComponent<ItemManager>().explosionWave(m_Range);
					}
				}
			}
		}
		yield return 0;
	}

	/// <summary>
	/// Punch variant of the wave. For each in-range live piece that is not on a term's center, it
	/// snaps the piece back to its slot and sums the push from every term. Each term adds weight
	/// PowerMargin(offset)*Power to the total power and offset*weight*Power to the direction, and
	/// the longest term time becomes the punch duration. Example: one term at (4,4) with Power 1
	/// and a piece at (6,4) give offset (2,0), weight 0.25 and direction (0.5,0), so
	/// DOPunchPosition pushes the piece 60 units along x.
	/// </summary>
	IEnumerator DoExplosion0(ArrayList m_terms){
		M_Functions.MoveTerm MainTerm = (M_Functions.MoveTerm)m_terms[0];
		Vector2 m_centerPos = MainTerm.CenterPos;
		int m_range = MainTerm.range;
		bool isScale = MainTerm.isScale;
		ItemPool = M_GamePlay.Instance.ItemPool;
		for (int i = 0;i < 9;i ++){
			for(int j = 0;j < 9;j ++){
				if(m_mapManger.checkDistanceByIndex(m_centerPos,new Vector2(i,j)) > m_range){
					continue;
				}
				GameObject m_item =ItemPool[i,j];
				if (m_item != null && m_item.GetComponent<ItemManager>().AnimState < M_ItemAnimState.dead){
					m_item.GetComponent<ItemManager>().AnimState = M_ItemAnimState.wave;
					float m_scale = M_GamePlay.Instance.UnitScale;
					Vector2 posIndex = new Vector2(i,j);
					Vector2 m_direction = Vector2.zero;
					float m_power = 0;
					float m_time = 0;
					ArrayList m_Has = new ArrayList();
					for(int k = 0;k < m_terms.Count;k ++){
						m_Has.Add((m_terms[k] as M_Functions.MoveTerm).CenterPos);
					}
					for (int k = 0;k < m_terms.Count;k ++){
						M_Functions.MoveTerm m_term = (m_terms[k] as M_Functions.MoveTerm);
						// Center cells are excluded here, so the offset passed to PowerMargin is
						// never the zero vector.
						if (!m_Has.Contains(posIndex)){
							m_item.transform.localRotation = Quaternion.identity;
							m_item.transform.localPosition = new Vector2(i - 4,j - 4) * m_scale;
							m_item.transform.localScale = Vector3.one;
							float Dis = PowerMargin(posIndex - m_term.CenterPos);
							m_power += Dis * m_term.Power;
							m_direction += (posIndex - m_term.CenterPos) * Dis * m_term.Power;
							if (m_term.time > m_time){
								m_time = m_term.time;
							}
						}
					}
					if (!m_Has.Contains(posIndex)){
						// Kills running tweens first so the punch starts from the snapped slot
						// position.
						m_item.transform.DOKill();
						m_item.transform.DOPunchPosition(m_direction * 120,m_time,10,1);
						if (isScale){
							m_item.transform.DOPunchScale(Vector3.one * m_power * 1,m_time,10,1);
						}
					}
				}
			}
		}
		yield return 0;
	}

	/// <summary>
	/// Inverse-square falloff, 1/|v|^2: (3,4) has length 5 and gives 0.04. A zero vector gives
	/// infinity.
	/// </summary>
	public float PowerMargin(Vector2 DirecetionPos){
		float m_magnitude = DirecetionPos.magnitude;
		return Mathf.Pow(m_magnitude,-2);
	}

	/// <summary>
	/// Offset from the center toward the target, in grid units.
	/// </summary>
	public Vector2 PowerDirection(Vector2 centerPos,Vector2 targetPos){
		return targetPos - centerPos;
	}

//---------脚本放置区----------
	public void PunchEffect(GameObject m_item){
		Debug.Log("Punch Item:" + m_item.name);
		if (m_item.GetComponent<ItemManager>().AnimState < M_ItemAnimState.isMatched){
			m_item.GetComponent<ItemManager>().AnimState = M_ItemAnimState.click;
			m_item.GetComponent<ItemManager>().ClickedStart();
			if (m_ClickedItem != null){
				m_ClickedItem.GetComponent<ItemManager>().ClickedEnd();
				m_ClickedItem.GetComponent<ItemManager>().AnimState = M_ItemAnimState.stay;
			}
			m_ClickedItem = m_item;
		}
	}

	/// <summary>
	/// Picks the collect direction from the column: columns 0..4 use 1 and columns 5..8 use -1.
	/// </summary>
	public void removeItem(GameObject m_item,Vector2 m_pos){
		int towards = 1;
		if (m_pos.x > 4){
			towards = -1;
		}
		removeItem(m_item,m_pos,towards);
	}

	public void removeItem(GameObject m_item,Vector2 m_pos,int towards){
		removeItem(m_item,m_pos,towards,false);
	}

	public void removeItem(GameObject m_item,Vector2 m_pos,int towards,bool isFiveMarch){
		 removeItem(m_item,m_pos,towards,isFiveMarch,false);
	}

	/// <summary>
	/// Returns on a null piece. Otherwise the piece is marked dead and the floor under it takes one
	/// hit; blue pieces in scorched mode use the scorched variant of checkSquare. If the cell held
	/// a lock, the lock absorbs the hit and the piece survives. Otherwise square-march pieces
	/// launch a flight, and other pieces go through a delayed callback that flies them to a
	/// collection or plays their death animation.
	/// </summary>
	public void removeItem(GameObject m_item,Vector2 m_pos,int towards,bool isFiveMarch,bool isMultyExplosion){
		if(m_item == null){
			return;
		}
		m_item.GetComponent<ItemManager>().AnimState = M_ItemAnimState.dead;
		if (m_levelManager.isMod_Scorched && m_item.GetComponent<ItemManager>().m_Color == M_ItemColor.Color_B){
			checkSquare(m_pos,true);
		}else {
			checkSquare(m_pos);
		}
		// A cleaned lock keeps the piece: it is written back into its cell and returned to stay,
		// its five-march dance is stopped, and any "MultyItems(Clone)" child is destroyed.
		if (tryCleanLock(m_pos)){
			ItemPool[(int)m_pos.x,(int)m_pos.y] = m_item;
			m_item.GetComponent<ItemManager>().AnimState = M_ItemAnimState.stay;
			m_item.GetComponent<ItemManager>().StopFiveMarchDance();
			Transform FIve = m_item.transform.FindChild("MultyItems(Clone)");
			if (FIve != null){
				Destroy(FIve.gameObject);
			}
		}else {
			if (m_item.GetComponent<ItemManager>().ItemType == M_ItemType.SquareMarch ){
				StartASquareMarch(m_item,m_pos);
			}else {
				m_item.GetComponent<ItemManager>().waitFlying(true);
				float temp = Random.Range(0.9f,1.1f);
				float time = 0.3f * temp * temp;
				Transform m_transform = m_item.transform;
				Vector3 tempPos = m_transform.localPosition;
				// Moves the piece 20 units toward negative z and resets its scale before its
				// delayed removal.
				tempPos.z -= 20;
				m_transform.localPosition = tempPos;
				Vector3 tempScale = Vector3.one;
				m_transform.localScale = tempScale;
				float time0 = 0;
				// Tweens a throwaway float only to get a completion callback after a random
				// 0..0.15 s, which staggers removals made in the same frame. The callback checks
				// the piece again because it may have been destroyed during the wait.
				DOTween.To(()=>time0,x=>time0 = x,1,Random.Range(0,0.15f))
					.OnComplete(()=>{
						if (m_item != null){
							// The combo sound level follows soundCombo, and 1 is used when
							// soundCombo is 0 or negative.
							LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Combo + (m_gamePlay.soundCombo > 0?m_gamePlay.soundCombo:1));
							M_ItemColor color = m_item.GetComponent<ItemManager>().m_Color;
							// Pieces of the bless collection color add their power to the bless
							// counter unless harvest is active. This happens in addition to the
							// branch below.
							if ((int)color == (int)m_levelManager.m_CollegeCollection && !m_gamePlay.isHarvest){
								CollectBlessItem(m_item.GetComponent<ItemManager>().m_Power);
							}
							// A piece flies to a collection slot only when towards is nonzero,
							// collect mode is on, and its color matches one of the three slots
							// that is not yet full. Every other piece goes to the death animation
							// in the else branch.
							if (towards != 0 && m_levelManager.isMod_Collect && 
							    (((int)color == (int)m_levelManager.m_Collection1 && !m_levelManager.isCollection1Full) ||
							    ((int)color == (int)m_levelManager.m_Collection2 && !m_levelManager.isCollection2Full) ||
							    ((int)color == (int)m_levelManager.m_Collection3 && !m_levelManager.isCollection3Full))){
								int index = m_levelManager.checkCollectionColor(color);
								if (index > 0){
									StartCoroutine(CollectItem(m_item,m_pos,0,towards,index));
								}
								
							}else {
								// Death branch. The piece is faded with MyDotweenAdd.FadeTo, and
								// the effect gets a Y rotation of 180 times
								// M_Functions.RandomInt(2). The animation name is chosen by color,
								// with the "2" variant used when RandomInt(2) returns 0.
								MyDotweenAdd.FadeTo(m_item,0,0.01f,Ease.Linear);
								Quaternion rot = Quaternion.Euler(0,180 * M_Functions.RandomInt(2),0);
							
								GameObject m_DeaDEffect = null;
								M_ItemColor m_color = m_item.GetComponent<ItemManager>().m_Color;
								string m_animationName = string.Empty;
								string NameIndex = string.Empty; 
								if (M_Functions.RandomInt(2) == 0){
									NameIndex = "2";
								}
								switch (m_color){
								case M_ItemColor.Color_B:
									m_animationName = "siwang_lan" + NameIndex;
									break;
								case M_ItemColor.Color_G:
									m_animationName = "siwang_lv" + NameIndex;
									break;
								case M_ItemColor.Color_O:
									m_animationName = "siwang_cheng" + NameIndex;
									break;
								case M_ItemColor.Color_R:
									m_animationName = "siwang_hong" + NameIndex;
									break;
								case M_ItemColor.Color_V:
									m_animationName = "siwang_zi" + NameIndex;
									break;
								case M_ItemColor.Color_Y:
									m_animationName = "siwang_huang" + NameIndex;
									break;
								// The bless color reuses the yellow animation name.
								case M_ItemColor.Color_Bless:
									m_animationName = "siwang_huang" + NameIndex;
									break;
								case M_ItemColor.Color_specail_Scoreched:
									m_animationName = "siwang_bing1" ;
									break;
								// Colors not listed leave the name empty, so no pooled effect is
								// spawned for them.
								default:
									break;
								}
								// The scorched color spawns from the IceBreak pool with a fixed
								// animation; the other named colors use the ItemDeadEffect pool.
								if (m_color == M_ItemColor.Color_specail_Scoreched){
									m_DeaDEffect = PoolMaster.GetInstance().SpawnItem(PoolType.IceBreak,
									                                              (m_pos - Vector2.one * 4) * UnitScale,
									                                              rot).gameObject;
								}else if (m_animationName != string.Empty){
									m_DeaDEffect = PoolMaster.GetInstance().SpawnItem(PoolType.ItemDeadEffect,
									                                              (m_pos - Vector2.one * 4) * UnitScale,
									                                              rot).gameObject;
								}
								if (m_animationName != string.Empty && m_DeaDEffect != null){
									m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(1,m_animationName,false);
								}
								// The piece shrinks to zero over 0.15 s and is destroyed when the
								// shrink completes.
								if (m_item != null){
									m_item.transform.DOScale(0,0.15f)
										.OnComplete(()=>{
										if (m_item != null){
											Destroy(m_item);
										}
									});
								}
								// The pooled effect is returned after 0.67 s.
								float time1 = 0;
								DOTween.To(()=>time1,x=>time1 = x,1,0.67f)
									.OnComplete(()=>{
										if (m_DeaDEffect != null){
											PoolMaster.GetInstance().DespawnItem(m_DeaDEffect.transform);
										}
									});
							}
							
						}
					});
				
			}
		}
	}

	/// <summary>
	/// FindSquareMarchTarget returns (10000,10000) when there is no target, and the flier is then
	/// destroyed at once. Otherwise explosionCount is raised before the flight starts and
	/// squareMarchEffect lowers it again once its path is running. The origin cell is freed after
	/// any lock on it is cleaned.
	/// </summary>
	public void StartASquareMarch(GameObject m_item,Vector2 m_pos){
		Vector2 m_targetPos = MarchManager.Instance.FindSquareMarchTarget(0);
		if (m_targetPos == Vector2.one * 10000){
			Destroy(m_item);
			return;
		}
		m_gamePlay.explosionCount ++;
		StartCoroutine(squareMarchEffect(m_item,m_targetPos,0));
		tryCleanLock(m_pos);
		ItemPool[Mathf.RoundToInt(m_pos.x),Mathf.RoundToInt(m_pos.y)] = null;
	}

	/// <summary>
	/// Flies a square-march piece to m_targetPos and applies its hit. n picks the variant: 0
	/// strikes the target directly, while 1, 2 and 3 turn the target into a CrossMarch,
	/// FourMarch_Column or FourMarch_Row piece and set it off. Variants 1..3 also raise the flier's
	/// sorting order to 101 and, when m_batSprChange is set, swap its sprite from the bat config.
	/// Callers must have raised explosionCount once for this flight.
	/// </summary>
	public IEnumerator squareMarchEffect(GameObject m_item ,Vector2 m_targetPos,int n){
		m_item.GetComponent<ItemManager>().waitFlying(true);
		// The tag combines the current time and a random number, so StopTagAudio at the end stops
		// only this flight's sound.
		string tag = System.DateTime.Now.ToString() + (Random.Range(0f,1f));
		LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.BatFly,tag);
		ItemManager m_itemManager = m_item.GetComponent<ItemManager>();
		// Four-point Catmull-Rom path. The points are the start; a control point offset by 0.2..1
		// times two cells on each axis, in the direction of the target; a point 20% of the total
		// displacement beyond that; and the target slot. Example with UnitScale 160: factors 0.5
		// and 0.25 toward the upper right put the first control point at (+160, +80) from the
		// start.
		Vector3[] paths = new Vector3[4];
		paths[0] = m_item.transform.localPosition;
		paths[3] = (m_targetPos - Vector2.one * 4) * UnitScale;
		Vector3 m_posDev = paths[3] - paths[0];
		float TempX = 2 * UnitScale;
		float TempY = TempX * Random.Range(0.2f,1f);
		TempX = TempX * Random.Range(0.2f,1f);
		if (m_posDev.x < 0){
			TempX *= -1;
		}
		if (m_posDev.y < 0){
			TempY *= -1;
		}
		paths[1] = paths[0] + new Vector3(TempX,TempY,0);
		paths[2] = paths[1] + m_posDev * 0.2f;
		float time = 2f;
		switch (n){
		case 1:
			m_itemManager.m_spriteRenderer.sortingOrder = 101;
			if (m_itemManager.m_batSprChange){
				BatSprCfg cfg = Vals.Inst.getBatSprCfg(m_itemManager.m_Color);
				m_itemManager.m_spriteRenderer.sprite = cfg._sprList[2];
			}
			break;
		case 2:
			m_itemManager.m_spriteRenderer.sortingOrder = 101;
			if (m_itemManager.m_batSprChange){
				BatSprCfg cfg =  Vals.Inst.getBatSprCfg(m_itemManager.m_Color);
				m_itemManager.m_spriteRenderer.sprite = cfg._sprList[1];
			}
			break;
		case 3:
			m_itemManager.m_spriteRenderer.sortingOrder = 101;
			if (m_itemManager.m_batSprChange){
				BatSprCfg cfg = Vals.Inst.getBatSprCfg(m_itemManager.m_Color);
				m_itemManager.m_spriteRenderer.sprite = cfg._sprList[0];
			}
			break;
		default:
			break;
		}
		m_item.transform.DOPath(paths,time,PathType.CatmullRom,PathMode.Full3D,10).SetEase(Ease.InSine);
		// Lowered right after the path starts, which balances the caller's increment; the flight
		// itself still takes two seconds.
		m_gamePlay.explosionCount --;
		int rotateCount = paths.Length - 1;
		Vector3[] paths_R = new Vector3[rotateCount];
		if (m_item != null){
			// Turns the flier along each of the three path segments in turn, spending time/3 on
			// each, so the loop spans the whole flight. The angle is Atan2 in degrees minus 90, so
			// a segment pointing straight up, (0,1), gives 0 rotation.
			for(int i = 0;i < rotateCount;i ++){
				Vector3 m_temp = paths[i + 1] - paths[i];
				paths_R[i] = new Vector3(0,0,Mathf.Atan2(m_temp.y,m_temp.x)/Mathf.PI * 180 - 90);
				m_item.transform.DORotate(new Vector3(0,0,paths_R[i].z),time / rotateCount);
				yield return new WaitForSeconds(time / rotateCount);
			}
			yield return 0;
			// Boss hit. Each strike on the boss center takes one point from BossBloodRest: above
			// zero the boss is hurt, at exactly zero it is killed and the level ends, and below
			// zero nothing more happens to the boss. Variants 1..3 then drop a random piece of the
			// matching special type on the boss center, set it off, and mark isHurt so the hurt
			// sound is not played. Variant 0 leaves isHurt false and plays it.
			if (m_levelManager.isModBoss && m_targetPos == m_gamePlay.m_BossCenter){
				bool isHurt = false;
				if (--m_levelManager.BossBloodRest > 0){
					m_levelManager.m_bossManager.BeHurt();
				}else if (m_levelManager.BossBloodRest == 0){
					m_levelManager.m_bossManager.BeKilled(false);
					m_levelManager.EndLevel("Level Complete!", true);
				}
				switch (n){
				case 1:
					GameObject m_newItem0 = (GameObject)Instantiate(m_levelManager.RandomItem(),
					                                                (m_targetPos - Vector2.one * 4) * UnitScale,Quaternion.identity);
					ItemPool[Mathf.RoundToInt(m_targetPos.x),Mathf.RoundToInt(m_targetPos.y)] = m_newItem0;
					GameObject m_PlugIn0 = (GameObject)Instantiate(m_gamePlay.m_MultyItems[0],Vector2.zero,Quaternion.identity);
					m_PlugIn0.transform.parent =  m_newItem0.transform;
					m_PlugIn0.transform.localPosition = new Vector3(0,0,-0.5f);
					m_PlugIn0.GetComponent<SkeletonAnimation>().state.SetAnimation(0,"L_ruchang",false);
					m_newItem0.GetComponent<ItemManager>().ItemType = M_ItemType.CrossMarch;
					ArrayList m_Area0 = MarchManager.Instance.checkMultyExplosion(m_newItem0,new Vector2(Mathf.RoundToInt(m_targetPos.x),Mathf.RoundToInt(m_targetPos.y)));
					m_gamePlay.explosionCount ++;
					m_gamePlay.doMultyExplosion(m_Area0);
					isHurt = true;
					break;
				case 2:
					GameObject m_newItem1 = (GameObject)Instantiate(m_levelManager.RandomItem(),
					                                                (m_targetPos - Vector2.one * 4) * UnitScale,Quaternion.identity);
					ItemPool[Mathf.RoundToInt(m_targetPos.x),Mathf.RoundToInt(m_targetPos.y)] = m_newItem1;
					GameObject m_PlugIn1 = (GameObject)Instantiate(m_gamePlay.m_MultyItems[0],Vector2.zero,Quaternion.identity);
					m_PlugIn1.transform.parent =  m_newItem1.transform;
					m_PlugIn1.transform.localPosition = new Vector3(0,0,-0.5f);
					m_PlugIn1.GetComponent<SkeletonAnimation>().state.SetAnimation(0,"lie_ruchang",false);
					m_newItem1.GetComponent<ItemManager>().ItemType = M_ItemType.FourMarch_Column;
					ArrayList m_Area1 = MarchManager.Instance.checkMultyExplosion(m_newItem1,new Vector2(Mathf.RoundToInt(m_targetPos.x),Mathf.RoundToInt(m_targetPos.y)));
					m_gamePlay.explosionCount ++;
					m_gamePlay.doMultyExplosion(m_Area1);
					isHurt = true;
					break;
				case 3:
					// Variant 3 spawns its piece rotated 90 degrees.
					GameObject m_newItem2 = (GameObject)Instantiate(m_levelManager.RandomItem(),
					                                                (m_targetPos - Vector2.one * 4) * UnitScale,Quaternion.Euler(0,0,90));
					ItemPool[Mathf.RoundToInt(m_targetPos.x),Mathf.RoundToInt(m_targetPos.y)] = m_newItem2;
					GameObject m_PlugIn2 = (GameObject)Instantiate(m_gamePlay.m_MultyItems[0],Vector2.zero,Quaternion.identity);
					m_PlugIn2.transform.parent =  m_newItem2.transform;
					m_PlugIn2.transform.localPosition = new Vector3(0,0,-0.5f);
					m_PlugIn2.GetComponent<SkeletonAnimation>().state.SetAnimation(0,"lie_ruchang",false);
					m_newItem2.GetComponent<ItemManager>().ItemType = M_ItemType.FourMarch_Row;
					ArrayList m_Area2 = MarchManager.Instance.checkMultyExplosion(m_newItem2,new Vector2(Mathf.RoundToInt(m_targetPos.x),Mathf.RoundToInt(m_targetPos.y)));
					m_gamePlay.explosionCount ++;
					m_gamePlay.doMultyExplosion(m_Area2);
					isHurt = true;
					break;
				default:
					break;
				}
				if (m_item != null){
					// The flier shrinks to 0.2 and fades over time*0.05, which is 0.1 s for a 2 s
					// flight, then spawns collect pieces of its color and is destroyed. The pooled
					// effect is returned after a further 0.66 - 0.1 - 0.05 = 0.51 s.
					GameObject m_DeadEffect = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect,m_item.transform.localPosition,Quaternion.Euler(0,0,90)).gameObject;
					m_DeadEffect.GetComponent<MeshRenderer>().sortingOrder = 200;
					m_DeadEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(1,"BF",false);
					if (!isHurt){
						LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Boss_Hurt);
					}
					
					m_item.transform.DOScale(0.2f,time * 0.05f);
					MyDotweenAdd.FadeTo(m_item,0.2f,time * 0.05f,Ease.Linear);
					yield return new WaitForSeconds(time * 0.05f);
					if (m_item != null){
						// The extra power passed on is the flier's power minus one.
						// CreateAndCollectItem adds it only when positive, so a power-1 flier
						// yields a plain piece.
						int Power = m_item.GetComponent<ItemManager>().m_Power - 1;
						// CertainItem is indexed with the color value minus 1.
						CreateAndCollectItem(m_levelManager.CertainItem((int)m_item.GetComponent<ItemManager>().m_Color - 1),
						                     m_targetPos,1,0f,Power);
						Destroy(m_item);
					}
					yield return new WaitForSeconds(0.66f - time * 0.05f - 0.05f);
					
					if (m_DeadEffect != null){
						
						PoolMaster.GetInstance().DespawnItem(m_DeadEffect.transform);
					}
					
				}
			}else if(ItemPool[Mathf.RoundToInt(m_targetPos.x),Mathf.RoundToInt(m_targetPos.y)] != null && ItemPool[Mathf.RoundToInt(m_targetPos.x),Mathf.RoundToInt(m_targetPos.y)].GetComponent<ItemManager>().ItemType != M_ItemType.Specail){
				GameObject targetItem =  ItemPool[Mathf.RoundToInt(m_targetPos.x),Mathf.RoundToInt(m_targetPos.y)];
				bool isstone = false;
				GameObject m_stoneCopy = null;
				if ((targetItem.GetComponent<ItemManager>().ItemType == M_ItemType.Stone && FloorPool[Mathf.RoundToInt(m_targetPos.x),Mathf.RoundToInt(m_targetPos.y)].SquareState != M_SquareState.Block1) || (targetItem.GetComponent<ItemManager>().ItemType == M_ItemType.SantaGift) || (targetItem.GetComponent<ItemManager>().ItemType == M_ItemType.Book && FloorPool[Mathf.RoundToInt(m_targetPos.x),Mathf.RoundToInt(m_targetPos.y)].SquareState != M_SquareState.Book1)){
					isstone = true;
					m_stoneCopy = (GameObject)Instantiate(targetItem,targetItem.transform.localPosition,targetItem.transform.localRotation);
					m_ReLiveStones.Add(m_stoneCopy);
				}
				bool isItemLock = false;
				// A Lock1 floor decides below whether variants 1..3 convert the locked piece
				// itself or an inactive copy of it.
				if (FloorPool[Mathf.RoundToInt(m_targetPos.x),Mathf.RoundToInt(m_targetPos.y)].SquareState ==  M_SquareState.Lock1){
					isItemLock = true;
				}
				switch (n){
				// Variant 0. A Normal piece is removed and its cell emptied, unless a lock absorbs
				// the hit. Stones, books and gifts drop their revive copy and go through
				// checkCleanBlock with codes 7, 9 and 10, and a BombBox with 11; all exceed 5, so
				// only the target cell is cleaned. Dragons and locked pieces only lose a lock. Any
				// other piece is set off with its own explosion area if that area is not empty.
				case 0:
					if (targetItem.GetComponent<ItemManager>().ItemType == M_ItemType.Normal){
						if (!tryCleanLock(m_targetPos)){
							removeItem(targetItem,m_targetPos);
							ItemPool[Mathf.RoundToInt(m_targetPos.x),Mathf.RoundToInt(m_targetPos.y)] = null;
						}
					}else if (targetItem.GetComponent<ItemManager>().ItemType == M_ItemType.Stone){
						if (isstone && m_stoneCopy != null && m_ReLiveStones.Contains(m_stoneCopy)){
							m_ReLiveStones.Remove(m_stoneCopy);
							Destroy(m_stoneCopy);
						}
						ArrayList m_terms = new ArrayList();
						ArrayList a_m_terms = new ArrayList();
						a_m_terms.Add(m_targetPos);
						a_m_terms.Add(7);
						m_terms.Add(a_m_terms);
						checkCleanBlock(m_terms);
					}else if (targetItem.GetComponent<ItemManager>().ItemType == M_ItemType.BombBox){
						ArrayList m_terms = new ArrayList();
						ArrayList a_m_terms = new ArrayList();
						a_m_terms.Add(m_targetPos);
						a_m_terms.Add(11);
						m_terms.Add(a_m_terms);
						checkCleanBlock(m_terms);
					}else if (targetItem.GetComponent<ItemManager>().ItemType == M_ItemType.Book){
						if (isstone && m_stoneCopy != null && m_ReLiveStones.Contains(m_stoneCopy)){
							m_ReLiveStones.Remove(m_stoneCopy);
							Destroy(m_stoneCopy);
						}
						ArrayList m_terms = new ArrayList();
						ArrayList a_m_terms = new ArrayList();
						a_m_terms.Add(m_targetPos);
						a_m_terms.Add(9);
						m_terms.Add(a_m_terms);
						checkCleanBlock(m_terms);
					}else if (targetItem.GetComponent<ItemManager>().ItemType == M_ItemType.SantaGift){
						if (isstone && m_stoneCopy != null && m_ReLiveStones.Contains(m_stoneCopy)){
							m_ReLiveStones.Remove(m_stoneCopy);
							Destroy(m_stoneCopy);
						}
						ArrayList m_terms = new ArrayList();
						ArrayList a_m_terms = new ArrayList();
						a_m_terms.Add(m_targetPos);
						a_m_terms.Add(10);
						m_terms.Add(a_m_terms);
						checkCleanBlock(m_terms);
					}else if (targetItem.GetComponent<ItemManager>().ItemType == M_ItemType.Dragon){
						tryCleanLock(m_targetPos);
					}else if (isItemLock){
						tryCleanLock(m_targetPos);
					}else {
						ArrayList m_Area = MarchManager.Instance.checkMultyExplosion(targetItem,new Vector2(Mathf.RoundToInt(m_targetPos.x),Mathf.RoundToInt(m_targetPos.y)));
						if (m_Area.Count > 0){
							m_gamePlay.explosionCount ++;
							m_gamePlay.doMultyExplosion(m_Area);
						}
					}
					break;
				case 1:
						// Variants 1..3 convert a locked target through an inactive copy, so the
						// piece under the lock keeps its type. A Block1 floor is reset to Normal
						// before the explosion area is computed.
						GameObject m_newItem0 = null;
						if (isItemLock){
							GameObject m_itemCopy = (GameObject)Instantiate(targetItem,
							                                                (m_targetPos - Vector2.one * 4) * UnitScale,Quaternion.identity);
							m_newItem0 = m_itemCopy;
							m_itemCopy.SetActive(false);
						}else {
							m_newItem0 = targetItem;
						}
					
					m_newItem0.GetComponent<ItemManager>().ItemType = M_ItemType.CrossMarch;
					if (FloorPool[Mathf.RoundToInt(m_targetPos.x),Mathf.RoundToInt(m_targetPos.y)].SquareState ==  M_SquareState.Block1){
						FloorPool[Mathf.RoundToInt(m_targetPos.x),Mathf.RoundToInt(m_targetPos.y)].setState(M_SquareState.Normal);
					}
					ArrayList m_Area0 = MarchManager.Instance.checkMultyExplosion(m_newItem0,new Vector2(Mathf.RoundToInt(m_targetPos.x),Mathf.RoundToInt(m_targetPos.y)),new ArrayList(),false,true);
					m_gamePlay.explosionCount ++;
					m_gamePlay.doMultyExplosion(m_Area0);
					break;
				case 2:
					GameObject m_newItem1 = null;
					if (isItemLock){
						GameObject m_itemCopy = (GameObject)Instantiate(targetItem,
						                                                (m_targetPos - Vector2.one * 4) * UnitScale,Quaternion.identity);
						m_newItem1 = m_itemCopy;
						m_itemCopy.SetActive(false);
					}else {
						m_newItem1 = targetItem;
					}
					m_newItem1.GetComponent<ItemManager>().ItemType = M_ItemType.FourMarch_Column;
					if (FloorPool[Mathf.RoundToInt(m_targetPos.x),Mathf.RoundToInt(m_targetPos.y)].SquareState ==  M_SquareState.Block1){
						FloorPool[Mathf.RoundToInt(m_targetPos.x),Mathf.RoundToInt(m_targetPos.y)].setState(M_SquareState.Normal);
					}
					ArrayList m_Area1 = MarchManager.Instance.checkMultyExplosion(m_newItem1,new Vector2(Mathf.RoundToInt(m_targetPos.x),Mathf.RoundToInt(m_targetPos.y)),new ArrayList(),false,true);
					m_gamePlay.explosionCount ++;
					m_gamePlay.doMultyExplosion(m_Area1);
					break;
				case 3:
					GameObject m_newItem2 = null;
					if (isItemLock){
						GameObject m_itemCopy = (GameObject)Instantiate(targetItem,
						                                                (m_targetPos - Vector2.one * 4) * UnitScale,Quaternion.identity);
						m_newItem2 = m_itemCopy;
						m_itemCopy.SetActive(false);
					}else {
							m_newItem2 = targetItem;
					}
					m_newItem2.GetComponent<ItemManager>().ItemType = M_ItemType.FourMarch_Row;
					if (FloorPool[Mathf.RoundToInt(m_targetPos.x),Mathf.RoundToInt(m_targetPos.y)].SquareState ==  M_SquareState.Block1){
						FloorPool[Mathf.RoundToInt(m_targetPos.x),Mathf.RoundToInt(m_targetPos.y)].setState(M_SquareState.Normal);
					}
					ArrayList m_Area2 = MarchManager.Instance.checkMultyExplosion(m_newItem2,new Vector2(Mathf.RoundToInt(m_targetPos.x),Mathf.RoundToInt(m_targetPos.y)),new ArrayList(),false,true);
					m_gamePlay.explosionCount ++;
					m_gamePlay.doMultyExplosion(m_Area2);
					break;
				default:
					break;
				}
				// Same shrink, collect and destroy of the flier as in the boss branch, without the
				// later wait.
				if (m_item != null){
					GameObject m_DeadEffect = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect,m_item.transform.localPosition,Quaternion.Euler(0,0,90)).gameObject;
					m_DeadEffect.GetComponent<MeshRenderer>().sortingOrder = 200;
					m_DeadEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(1,"BF",false);
					m_item.transform.DOScale(0.2f,time * 0.05f);
					MyDotweenAdd.FadeTo(m_item,0.2f,time * 0.05f,Ease.Linear);
					yield return new WaitForSeconds(time * 0.05f);
					if (m_item != null){
						int Power = m_item.GetComponent<ItemManager>().m_Power - 1;
						CreateAndCollectItem(m_levelManager.CertainItem((int)m_item.GetComponent<ItemManager>().m_Color - 1),
						                     m_targetPos,1,0f,Power);
						Destroy(m_item);
					}
				}
			}else {
				// The cell is empty or holds a Specail piece, so the flier looks for a new target
				// and flies on with the same variant, raising explosionCount for the new flight.
				// With no target it is destroyed.
				Vector2 m_aimPos = MarchManager.Instance.FindSquareMarchTarget(0);
				if (m_aimPos == Vector2.one * 10000){
					Destroy(m_item);
				}else {
					m_gamePlay.explosionCount ++;
					StartCoroutine(squareMarchEffect(m_item,m_aimPos,n));
				}
			}
			// Runs after every branch. When the state is playing or waitToPlay, a check state with
			// no pending match, or justWait with no whole-board march queued, the square-march
			// check flag is set and the state moves to waitToCreateNew.
			LevelSounds.Instance.StopTagAudio(tag);
			M_GameState state = m_gamePlay.m_gameState;
			if (state == M_GameState.playing || state == M_GameState.waitToPlay || 
			    (state == M_GameState.waitToCheck && !MarchManager.Instance.checkMatch(false)) || (state == M_GameState.checkAndChange && !MarchManager.Instance.checkMatch(false)) ||
			    (state == M_GameState.justWait && m_gamePlay.m_wholeMarch.Count < 1)){
				m_gamePlay.isSquareMarchCheck = true;
				m_gamePlay.isCheckedPlaying = false;
				m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
			}
		}
	}

	void initDeadEffect(){
		StartCoroutine(_initDeadEffect());
	}

	/// <summary>
	/// Spawns one pooled death effect at (0, 2000), far outside the board's ±4-cell area. It sets
	/// each color's death animation once, both plain and "2" variants, on tracks 1 through 14, one
	/// per frame, then returns the effect to the pool.
	/// </summary>
	IEnumerator _initDeadEffect(){
		GameObject m_DeaDEffect = PoolMaster.GetInstance().SpawnItem(PoolType.ItemDeadEffect,Vector2.up * 2000,
		                                                              Quaternion.identity).gameObject;
		string m_animationName = string.Empty;
		string NameIndex = string.Empty;
		int index = 1;
		m_animationName = "siwang_lan" + NameIndex;
		m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index ++,m_animationName,false);
		yield return 0;
		m_animationName = "siwang_lv" + NameIndex;
		m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index ++,m_animationName,false);
		yield return 0;
		m_animationName = "siwang_cheng" + NameIndex;
		m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index ++,m_animationName,false);
		yield return 0;
		m_animationName = "siwang_hong" + NameIndex;
		m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index ++,m_animationName,false);
		yield return 0;
		m_animationName = "siwang_zi" + NameIndex;
		m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index ++,m_animationName,false);
		yield return 0;
		m_animationName = "siwang_huang" + NameIndex;
		m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index ++,m_animationName,false);
		yield return 0;
		m_animationName = "siwang_huang" + NameIndex;
		m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index ++,m_animationName,false);
		yield return 0;
		NameIndex = "2";
		m_animationName = "siwang_lan" + NameIndex;
		m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index ++,m_animationName,false);
		yield return 0;
		m_animationName = "siwang_lv" + NameIndex;
		m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index ++,m_animationName,false);
		yield return 0;
		m_animationName = "siwang_cheng" + NameIndex;
		m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index ++,m_animationName,false);
		yield return 0;
		m_animationName = "siwang_hong" + NameIndex;
		m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index ++,m_animationName,false);
		yield return 0;
		m_animationName = "siwang_zi" + NameIndex;
		m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index ++,m_animationName,false);
		yield return 0;
		m_animationName = "siwang_huang" + NameIndex;
		m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index ++,m_animationName,false);
		yield return 0;
		m_animationName = "siwang_huang" + NameIndex;
		m_DeaDEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(index ++,m_animationName,false);
		yield return 0;
		PoolMaster.GetInstance().DespawnItem(m_DeaDEffect.transform);
	}

	/// <summary>
	/// Starts a collect flight when the piece's color belongs to a slot in collect mode, whether or
	/// not that slot is full. It also credits bless power for the bless color outside harvest. It
	/// does not clear the piece's cell.
	/// </summary>
	public void tryCollectItem(GameObject m_item,Vector2 m_pos,float waitTime,int towards){
		float temp = Random.Range(0.9f,1.1f);
		float time = 0.3f * temp * temp;
		M_ItemColor m_color = m_item.GetComponent<ItemManager>().m_Color;
		if(m_levelManager.isMod_Collect){
			int index2 = m_levelManager.checkCollectionColor(m_color);
			if (index2 > 0){
				StartCoroutine(CollectItem(m_item,m_pos,waitTime,towards,index2));
			}
		}
		if ((int)m_item.GetComponent<ItemManager>().m_Color == (int)m_levelManager.m_CollegeCollection && !m_gamePlay.isHarvest){
			CollectBlessItem(m_item.GetComponent<ItemManager>().m_Power);
		}
	}

	/// <summary>
	/// Instantiates Count fresh pieces from the prefab at the cell and flies each to the slot of
	/// its color, with the wait jittered by 0.9..1.3. Only the first copy gets MorePower added, and
	/// only when MorePower is positive. For the bless color it instantiates Count more copies only
	/// to read their power, credit it and destroy them. A color matching both runs both loops, and
	/// Count 0 does nothing.
	/// </summary>
	public void CreateAndCollectItem(GameObject m_itemPref,Vector2 m_pos,int Count,float waitTime,int MorePower){
		M_ItemColor color = m_itemPref.GetComponent<ItemManager>().m_Color;
		int index2 = m_levelManager.checkCollectionColor(color);
		if (index2 > 0){
			int Towards = 1;
			if (m_pos.x > 4){
				Towards = -1;
			}
			for (int i = 0;i < Count;i ++){
				GameObject m_item = (GameObject)Instantiate(m_itemPref,(m_pos - Vector2.one * 4) * UnitScale,Quaternion.identity);
				if (i == 0 && MorePower > 0){
					m_item.GetComponent<ItemManager>().m_Power += MorePower;
				}
				StartCoroutine(CollectItem(m_item,m_pos,waitTime * Random.Range(0.9f,1.3f),Towards,index2));
				
			}
		}
		if ((int)color == (int)m_levelManager.m_CollegeCollection){
			for(int i = 0;i < Count;i ++){
				GameObject m_item = (GameObject)Instantiate(m_itemPref,(m_pos - Vector2.one * 4) * UnitScale,Quaternion.identity);
				if (i == 0 && MorePower > 0){
					m_item.GetComponent<ItemManager>().m_Power += MorePower;
				}
				CollectBlessItem(m_item.GetComponent<ItemManager>().m_Power);
				Destroy(m_item);
			}
		}
	}

	

	/// <summary>
	/// Flies a piece to collection slot index (1..3) and credits it there. Flight time is 0.6 +
	/// 0.4*(1 - row/9), times 1.2, so row 0 gives 1.2 s and row 9 gives 0.72 s. Sorting is raised
	/// by 150..249 so the piece draws above the board, and its power corner is raised further.
	/// </summary>
	IEnumerator CollectItem(GameObject m_item,Vector2 m_pos,float waitTime,int toward,int index){
		m_item.GetComponent<ItemManager>().waitFlying(true);
		LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Combo + 1);
		if (waitTime > 0){
			yield return new WaitForSeconds(waitTime);
		}
		float flyTime = 0.6f + 0.4f * (1 - m_pos.y / 9);
		flyTime *= 1.2f;
		SpriteRenderer m_SpriteRender = m_item.transform.GetComponentInChildren<SpriteRenderer>();
		m_SpriteRender.sortingOrder += Random.Range(150,250);
		if (m_item.GetComponent<ItemManager>().m_Power > 1){
			Transform m_corner = m_item.transform.FindChild("Item").FindChild("Corner(Clone)");//Poor design
			if (m_corner != null){
				m_corner.GetComponent<SpriteRenderer>().sortingOrder = 400;
				m_corner.FindChild("CornerText").GetComponent<MeshRenderer>().sortingOrder = 401;
			}
		}
		float m_timer = 0;
		// Starts after a random 0..0.1 s. The middle path point sits one cell below the start, at
		// x = (x0*h + x2)/(1 + h) with h = (y2 - y0)/160 + 1. For a start at (0,0) and a slot at
		// (700,800), h is 6 and the middle x is 100, so higher slots keep the bend near the start.
		DOTween.To(()=>m_timer,x=>m_timer = x,1,Random.Range(0,0.1f))
			.OnComplete(()=>{
				Vector3[] paths = new Vector3[3];
				paths[0] = m_item.transform.localPosition;
				if (index == 1){
					paths[2] = (Vector3)m_levelManager.m_CollectionPos1;
				}else if (index == 2){
					paths[2] = (Vector3)m_levelManager.m_CollectionPos2;
				}else if (index == 3){
					paths[2] = (Vector3)m_levelManager.m_CollectionPos3;
				}
				int Towards = M_Functions.RandomInt(2) * 2 - 1;
				float heightRate = (paths[2].y - paths[0].y)/160 + 1;
				paths[1] = (Vector3)new Vector2((paths[0].x * heightRate + paths[2].x)/(1 + heightRate),paths[0].y - 160);
				// The easing curve is chosen by row: 8 minus the rounded row, clamped to 0..8.
				int height = 8 - Mathf.RoundToInt(m_pos.y);
				height = Mathf.Max(height,0);
				height = Mathf.Min(height,8);
				m_item.transform.DOPath(paths,flyTime,PathType.CatmullRom,PathMode.Full3D,10).SetEase(m_CocllectCurves[height]);
				// Pieces whose name starts with "Book" also spawn a pooled effect at the start
				// with the "BBT" animation.
				if (m_item.name.StartsWith("Book")){
					GameObject m_DeadEffect = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect,m_item.transform.localPosition,Quaternion.Euler(0,0,90)).gameObject;
					m_DeadEffect.GetComponent<MultyExPlosionEffect>().setAnimation("BBT");
				}
				m_item.transform.DOPunchRotation(new Vector3(0,0,(M_Functions.RandomInt(56) + 10) * Towards),flyTime,1,1);
				m_item.transform.DOPunchScale(Vector3.one * 0.3f,flyTime * 1.5f,1,1);
				m_timer = 0;
				// A chain of timers lasting 0.4 + 0.3 + 0.25 + 0.05 of the flight time, which is
				// exactly the whole flight. At the end the slot is credited with the piece's
				// power, the piece leaves M_GamePlay.flyItems if it is listed, and the piece is
				// destroyed. The null checks cover a piece destroyed in the meantime.
				DOTween.To(()=>m_timer,x=>m_timer = x,1,(flyTime)*0.4f)
					.OnComplete(()=>{
						m_timer = 0;
						DOTween.To(()=>m_timer,x=>m_timer = x,1,(flyTime) * 0.3f)
							.OnComplete(()=>{
							m_timer = 0;
							DOTween.To(()=>m_timer,x=>m_timer = x,1,(flyTime) * 0.25f)
								.OnComplete(()=>{
								if (m_item != null){
										m_timer = 0;
										DOTween.To(()=>m_timer,x=>m_timer = x,1,(flyTime) * 0.05f)
											.OnComplete(()=>{
											if (m_item != null){
												m_levelManager.AddCollection(index,m_item.GetComponent<ItemManager>().m_Power);
												LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CollectItem);
												if (M_GamePlay.Instance.flyItems.Contains(m_item)){
													M_GamePlay.Instance.flyItems.Remove(m_item);
												}
												Destroy(m_item);
											}
										});
								}
							});
						});
				});
			});
	}

	void CollectBlessItem(int Power){
		m_levelManager.CollectBless(Power);
	}

	/// <summary>
	/// Picks n distinct cells with FindSquareMarchTarget(0, true). A repeated cell retries the same
	/// iteration, and the sentinel (10000,10000) ends the search early with fewer cells. Each
	/// chosen cell is blessed after a random 0..0.2 s stagger, then the coroutine waits 0.5 s.
	/// isChangeBless is set here and not cleared.
	/// </summary>
	public IEnumerator BlessItem(int n){
		m_gamePlay.isChangeBless = true;
		ArrayList m_BlessPoss = new ArrayList();
		for (int i = 0; i < n;i ++){
			Vector2 m_BlessPos = MarchManager.Instance.FindSquareMarchTarget(0,true);
			if (m_BlessPos == Vector2.one * 10000){
				break;
			}
			if (!m_BlessPoss.Contains(m_BlessPos)){
				m_BlessPoss.Add(m_BlessPos);
			}else {
				i --;
			}
		}
		for (int i =0;i < m_BlessPoss.Count;i ++){
			yield return new WaitForSeconds(Random.Range(0,0.2f));
			StartCoroutine(_Bless((Vector2)m_BlessPoss[i]));
		}
		yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// Coroutine form of Bless, with an extra 0.5 s wait at the end.
	/// </summary>
	IEnumerator _Bless(Vector2 m_pos){
		GameObject m_item = ItemPool[Mathf.RoundToInt(m_pos.x),Mathf.RoundToInt(m_pos.y)];
		GameObject m_effect = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect,m_item.transform.localPosition,Quaternion.identity).gameObject;
		m_effect.GetComponent<MultyExPlosionEffect>().setAnimation(M_Functions.AniamtionAction.bless);
		int AddPower = Random.Range(2,5);
		if (m_item.GetComponent<ItemManager>().m_Power == 1){
			GameObject m_pop = (GameObject)Instantiate(m_Corner,Vector2.zero,Quaternion.identity);
			m_pop.GetComponent<CornerManager>().setCorner(m_item,AddPower);
		}else {
			m_item.GetComponent<ItemManager>().tryChangePower(AddPower);
		}
		entrance(m_item,m_pos,0);
		yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// Raises the power of the piece in the cell by a random 2..4; Random.Range with int bounds
	/// excludes 5. A power-1 piece gets a new corner object carrying the added power, and any other
	/// piece changes power in place. The entrance animation then replays on the piece.
	/// </summary>
	public void Bless(Vector2 m_pos){
		GameObject m_item = ItemPool[Mathf.RoundToInt(m_pos.x),Mathf.RoundToInt(m_pos.y)];
		GameObject m_effect = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect,m_item.transform.localPosition,Quaternion.identity).gameObject;
		m_effect.GetComponent<MultyExPlosionEffect>().setAnimation(M_Functions.AniamtionAction.bless);
		int AddPower = Random.Range(2,5);
		if (m_item.GetComponent<ItemManager>().m_Power == 1){
			GameObject m_pop = (GameObject)Instantiate(m_Corner,Vector2.zero,Quaternion.identity);
			m_pop.GetComponent<CornerManager>().setCorner(m_item,AddPower);
		}else {
			m_item.GetComponent<ItemManager>().tryChangePower(AddPower);
		}
		entrance(m_item,m_pos,0);
	}

	/// <summary>
	/// Same as Bless but adds exactly 1 power.
	/// </summary>
	public void Grow(Vector2 m_pos){
		GameObject m_item = ItemPool[Mathf.RoundToInt(m_pos.x),Mathf.RoundToInt(m_pos.y)];
		GameObject m_effect = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect,m_item.transform.localPosition,Quaternion.identity).gameObject;
		m_effect.GetComponent<MultyExPlosionEffect>().setAnimation(M_Functions.AniamtionAction.bless);
		int AddPower = 1;
		if (m_item.GetComponent<ItemManager>().m_Power == 1){
			GameObject m_pop = (GameObject)Instantiate(m_Corner,Vector2.zero,Quaternion.identity);
			m_pop.GetComponent<CornerManager>().setCorner(m_item,AddPower);
		}else {
			m_item.GetComponent<ItemManager>().tryChangePower(AddPower);
		}
		entrance(m_item,m_pos,0);
	}

	/// <summary>
	/// Adds 1 power the same way, without the effect or the entrance animation.
	/// </summary>
	public void MagicGrassAddPower(GameObject m_item){
		int m_Power = m_item.GetComponent<ItemManager>().m_Power;
		if (m_Power == 1){
			GameObject m_pop = (GameObject)Instantiate(m_Corner,Vector2.zero,Quaternion.identity);
			m_pop.GetComponent<CornerManager>().setCorner(m_item,1);
		}else {
			m_item.GetComponent<ItemManager>().tryChangePower(1);
		}
	}

	/// <summary>
	/// Hits the floor without the scorched variant.
	/// </summary>
	public void checkSquare(Vector2 m_pos){
		checkSquare(m_pos,false);
	}

	/// <summary>
	/// Removes one layer of floor obstacle per call. Ice steps down from Frozen4 to Frozen3,
	/// Frozen2, Frozen1 and Normal, each step with a pooled break effect. Clearing Frozen1 also
	/// calls tryCollectGoldKeys.
	/// </summary>
	public void checkSquare(Vector2 m_pos,bool isScorched){
		SquareManager m_squareManager = FloorPool[Mathf.RoundToInt(m_pos.x),Mathf.RoundToInt(m_pos.y)];
		Quaternion rot = Quaternion.Euler(0,180 * M_Functions.RandomInt(2),0);
		GameObject m_IceBreakEffect = null;
		switch (m_squareManager.SquareState){
		case M_SquareState.Frozen2:
			m_IceBreakEffect = PoolMaster.GetInstance().SpawnItem(PoolType.IceBreak,(m_pos - Vector2.one * 4) * UnitScale,rot).gameObject;
			m_IceBreakEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(1,"siwang_bing2",false);
			m_IceBreakEffect.GetComponent<SkeletonAnimation>().state.TimeScale = 1.5f;
			m_squareManager.setState(M_SquareState.Frozen1);
			LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanIce);
			break;
		case M_SquareState.Frozen1:
			m_IceBreakEffect = PoolMaster.GetInstance().SpawnItem(PoolType.IceBreak,(m_pos - Vector2.one * 4) * UnitScale,rot).gameObject;
			m_IceBreakEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(1,"siwang_bing1",false);
			m_IceBreakEffect.GetComponent<SkeletonAnimation>().state.TimeScale = 1.5f;
			m_squareManager.setState(M_SquareState.Normal);
			m_levelManager.tryCollectGoldKeys();
			LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanIce);
			break;
		case M_SquareState.Frozen3:
			m_IceBreakEffect = PoolMaster.GetInstance().SpawnItem(PoolType.IceBreak,(m_pos - Vector2.one * 4) * UnitScale,rot).gameObject;
			m_IceBreakEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(1,"siwang_bing2",false);
			m_IceBreakEffect.GetComponent<SkeletonAnimation>().state.TimeScale = 1.5f;
			m_squareManager.setState(M_SquareState.Frozen2);
			LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanIce);
			break;
		case M_SquareState.Frozen4:
			m_IceBreakEffect = PoolMaster.GetInstance().SpawnItem(PoolType.IceBreak,(m_pos - Vector2.one * 4) * UnitScale,rot).gameObject;
			m_IceBreakEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(1,"siwang_bing2",false);
			m_IceBreakEffect.GetComponent<SkeletonAnimation>().state.TimeScale = 1.5f;
			m_squareManager.setState(M_SquareState.Frozen3);
			LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanIce);
			break;
		default:
			break;	
		}
		// Checked after the ice switch, so a square cleared to Normal above is not hit again.
		// Cookie2 becomes Cookie1 with a break effect and a gold-key check. Cookie1 becomes Normal
		// and sends a flying cookie to its collection without a break effect. A scorched place
		// clears only when isScorched is true.
		if (m_squareManager.SquareState == M_SquareState.Cookie1){
			m_squareManager.setState(M_SquareState.Normal);
			LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanCookie);
			CookieCollect(m_pos);
		}else if (m_squareManager.SquareState == M_SquareState.Cookie2){
			m_IceBreakEffect = PoolMaster.GetInstance().SpawnItem(PoolType.CookieBreak,
			                                              (m_pos - Vector2.one * 4) * UnitScale,rot).gameObject;
			m_IceBreakEffect.GetComponent<SkeletonAnimation>().state.TimeScale = 1.5f;
			m_squareManager.setState(M_SquareState.Cookie1);
			m_levelManager.tryCollectGoldKeys();
			LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanCookie);
		}else if (isScorched == true && m_squareManager.SquareState == M_SquareState.ScorchedPlace){
			m_IceBreakEffect = PoolMaster.GetInstance().SpawnItem(PoolType.IceBreak,(m_pos - Vector2.one * 4) * UnitScale,rot).gameObject;
			m_IceBreakEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(1,"siwang_bing1",false);
			m_IceBreakEffect.GetComponent<SkeletonAnimation>().state.TimeScale = 1.5f;
			m_squareManager.setState(M_SquareState.Normal);
			LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanIce);
		}
		// Any effect spawned above is returned to the pool after 0.6 s.
		if (m_IceBreakEffect != null){
			float timer = 0;
			DOTween.To(()=>timer,x=>timer = x,1,0.6f)
				.OnComplete(()=>{
				PoolMaster.GetInstance().DespawnItem(m_IceBreakEffect.transform);
			});
		}
	}

	/// <summary>
	/// Takes a list of [Vector2 cell, int code] pairs. Each cell is cleaned, and so are its four
	/// neighbours unless its code exceeds 5 or its lock was just cleaned; m_checkedPos keeps every
	/// position to one cleaning per pass. Example: the pair ((3,3), 2) touches (3,3), (2,3), (4,3),
	/// (3,4) and (3,2). Contains on these ArrayLists uses Vector2.Equals, which compares components
	/// exactly, so cells must be whole-number vectors.
	/// </summary>
	public void checkCleanBlock(ArrayList m_CheckPoses,bool isColorBomb = false){
		// In grow mode the grow check runs before any cleaning.
		if (M_GameData.isModGrow ){
			checkGrow(m_CheckPoses);
		}
		// A color-bomb pass keeps the previous pass's positions, so the same cell is not cleaned
		// twice across its calls.
		if (!isColorBomb){
			m_checkedPos = new ArrayList();
		}
		for (int i = 0;i < m_CheckPoses.Count;i ++){
			ArrayList pair = ((ArrayList)m_CheckPoses[i]);
			Vector2 pos =(Vector2) pair[0];
			int m_temp = (int)((ArrayList)m_CheckPoses[i])[1];
			int i0 = Mathf.RoundToInt(pos.x);
			int j0 = Mathf.RoundToInt(pos.y);
			tryCleanBlock(pos,m_checkedPos);
			// Codes above 5 clean only the cell itself. A cleaned-lock record for the cell is
			// still consumed, except in boss mode, where it is kept.
			if (m_temp > 5){
				if(m_CleanedLocks.Contains(pos)){
					if (!m_levelManager.isModBoss){
						m_CleanedLocks.Remove(pos);
					}
				}
				continue;
			}
			if (m_CleanedLocks.Contains(pos)){
				if (!m_levelManager.isModBoss){
					m_CleanedLocks.Remove(pos);
				}
				continue;
			}
			Vector2 m_pre = new Vector2(i0 - 1,j0);
			Vector2 m_nex = new Vector2(i0 + 1,j0);
			Vector2 m_up = new Vector2(i0,j0 + 1);
			Vector2 m_down = new Vector2(i0,j0 - 1);
			tryCleanBlock(m_pre,m_checkedPos);
			tryCleanBlock(m_nex,m_checkedPos);
			tryCleanBlock(m_up,m_checkedPos);
			tryCleanBlock(m_down,m_checkedPos);
		}
	}

	/// <summary>
	/// If any cell in the list has a grow floor, every cell in the list is set to grow.
	/// </summary>
	void checkGrow(ArrayList m_CheckPoses){
		bool is_ModIncreaseSquare = false;
		for (int i = 0;i < m_CheckPoses.Count;i ++){
			ArrayList pair = ((ArrayList)m_CheckPoses[i]);
			Vector2 pos =(Vector2) pair[0];
			int i0 = Mathf.RoundToInt(pos.x);
			int j0 = Mathf.RoundToInt(pos.y);
			if (FloorPool[i0,j0].isModGrow == true){
				is_ModIncreaseSquare = true;
				break;
			}
		}
		if (is_ModIncreaseSquare){
			for (int i = 0;i < m_CheckPoses.Count;i ++){
				ArrayList pair = ((ArrayList)m_CheckPoses[i]);
				Vector2 pos =(Vector2) pair[0];
				int i0 = Mathf.RoundToInt(pos.x);
				int j0 = Mathf.RoundToInt(pos.y);
				FloorPool[i0,j0].setModGrow();
			}
		}
	}

	/// <summary>
	/// Returns true only when the cell held a Lock1, Lock2 or Lock3 floor. The lock is cleaned on
	/// the square, its position is recorded in m_CleanedLocks, the "Lock(Clone)" child plays
	/// CleanLock with 0, 1 or 2 for the level, and the piece's five-march dance is stopped.
	/// Off-board positions return false. Coordinates are truncated with an int cast.
	/// </summary>
	public bool tryCleanLock(Vector2 m_pos){
		bool IsCleanedLocks = false;
		if (checkOutEdge(m_pos)){
			return false;
		}else {
			int i0 = (int)m_pos.x;
			int j0 = (int)m_pos.y;
			SquareManager m_squareManager = FloorPool[i0,j0];
			switch (m_squareManager.SquareState){
			case M_SquareState.Lock1:
				LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanRope);
				IsCleanedLocks = true;
				m_squareManager.cleanLock();
				m_CleanedLocks.Add(m_pos);
				FloorPool[i0,j0].transform.FindChild("Lock(Clone)").GetComponent<LockManager>().CleanLock(0);
				break;
			case M_SquareState.Lock2:
				LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanRope);
				IsCleanedLocks = true;
				m_squareManager.cleanLock();
				m_CleanedLocks.Add(m_pos);
				FloorPool[i0,j0].transform.FindChild("Lock(Clone)").GetComponent<LockManager>().CleanLock(1);
				break;
			case M_SquareState.Lock3:
				LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanRope);
				IsCleanedLocks = true;
				m_squareManager.cleanLock();
				m_CleanedLocks.Add(m_pos);
				FloorPool[i0,j0].transform.FindChild("Lock(Clone)").GetComponent<LockManager>().CleanLock(2);
				break;
			default:
				break;
			}
			if (IsCleanedLocks){
				// Exceptions are swallowed here, so an empty cell does not abort the lock
				// clearing.
				try{
					ItemPool[i0,j0].GetComponent<ItemManager>().StopFiveMarchDance();
				}catch{}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Applies one hit to an obstacle at the cell; off-board and already-checked positions are only
	/// recorded. Stone blocks lose one level per hit: Block3 and Block2 are replaced by a fresh
	/// block piece one level lower, and Block1 is cleared, calls DonutCollect and empties the cell.
	/// Books lose a level only when the cell holds a piece, and Book1 empties the cell and flies
	/// the book to its collection if its color has a slot. Afterwards, whatever the floor, a
	/// BombBox piece is cleared and a scorched-color piece removed.
	/// </summary>
	void tryCleanBlock(Vector2 m_pos,ArrayList m_checkedPos){
		if (checkOutEdge(m_pos)){
			m_checkedPos.Add(m_pos);
			return;
		}
		if (m_checkedPos.Contains(m_pos)){
			m_checkedPos.Add(m_pos);
			return;
		}
		int i0 = (int)m_pos.x;
		int j0 = (int)m_pos.y;
		SquareManager m_squareManager = FloorPool[i0,j0];
		switch (m_squareManager.SquareState){
		case M_SquareState.Block1:
			m_squareManager.cleanBlock();
			DonutCollect(m_pos);
			// The empty catch keeps a cell whose piece lacks a StoneManager from aborting the
			// pass. An exception thrown before the assignment leaves the cell occupied.
			try{
				ItemPool[i0,j0].GetComponent<StoneManager>().ClearBlock(0);
				ItemPool[i0,j0] = null;
			}catch{}
			LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanStone);
			break;
		case M_SquareState.Block2:
			m_squareManager.cleanBlock();
			try{
				ItemPool[i0,j0].GetComponent<StoneManager>().ClearBlock(1);
			}catch {}
			// The piece from m_Blocks[0] is set up through SetStone one level lower and takes over
			// the cell.
			GameObject m_block1 = (GameObject)Instantiate(m_gamePlay.m_Blocks[0],
			                       								   new Vector2(i0-4,j0-4)*UnitScale,
			                     								   Quaternion.identity);
			m_block1.GetComponent<StoneManager>().SetStone(M_SquareState.Block1,false);
			ItemPool[(int)m_pos.x,(int)m_pos.y] = m_block1;
			LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanStone);
			break;
		case M_SquareState.Block3:
			m_squareManager.cleanBlock();
			try{
				ItemPool[i0,j0].GetComponent<StoneManager>().ClearBlock(2);
			}catch {}
			GameObject m_block2 = (GameObject)Instantiate(m_gamePlay.m_Blocks[0],
			                       								   new Vector2(i0-4,j0-4)*UnitScale,
			                     								   Quaternion.identity);
			m_block2.GetComponent<StoneManager>().SetStone(M_SquareState.Block2,false);
			ItemPool[(int)m_pos.x,(int)m_pos.y] = m_block2;
			LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanStone);
			break;
		case M_SquareState.Book3:
			if (ItemPool[i0,j0] == null){
				break;
			}
			m_squareManager.cleanBlock();
			try{
				ItemPool[i0,j0].GetComponent<StoneManager>().ClearBlock(2);
			}catch {}
			LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanStone);
			break;
		case M_SquareState.Book2:
			if (ItemPool[i0,j0] == null){
				break;
			}
			m_squareManager.cleanBlock();
			try{
				ItemPool[i0,j0].GetComponent<StoneManager>().ClearBlock(1);
			}catch {}
			LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanStone);
			break;
		case M_SquareState.Book1:
			if (ItemPool[i0,j0] == null){
				break;
			}
			m_squareManager.cleanBlock();
			GameObject m_BookItem = ItemPool[i0,j0].gameObject;
			try{
				m_BookItem.GetComponent<StoneManager>().ClearBlock(0);
				ItemPool[i0,j0] = null;
			}catch {}
			LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanStone);
			M_ItemColor color = m_BookItem.GetComponent<ItemManager>().m_Color;
			int index = m_levelManager.checkCollectionColor(color);
			if (index > 0){
				StartCoroutine(CollectItem(m_BookItem,m_pos,0,1,index));
			}
			break;
		case M_SquareState.SantaGift:
			try{
				ItemPool[i0,j0].GetComponent<StoneManager>().ClearBlock(0);
			}catch {}
			LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanStone);
			break;
		default:
			break;
		}
		if (ItemPool[i0,j0] != null && ItemPool[i0,j0].GetComponent<ItemManager>().ItemType == M_ItemType.BombBox){
			ItemPool[i0,j0].GetComponent<ItemManager>().BombClearance();
			ItemPool[i0,j0] = null;
			LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CleanStone);
		}
		if (ItemPool[i0,j0] != null && ItemPool[i0,j0].GetComponent<ItemManager>().m_Color == M_ItemColor.Color_specail_Scoreched){
			removeItem(ItemPool[i0,j0],new Vector2(i0,j0));
			ItemPool[i0,j0] = null;
		}
		m_checkedPos.Add(m_pos);
	}
	
	/// <summary>
	/// Waits destroyTime*visableRatio, fades the "Item" child over 90% of the remaining time, then
	/// destroys the piece once that remainder has passed. Example: 0.12 s with ratio 0.3 waits
	/// 0.036 s, fades for about 0.076 s and destroys at 0.12 s.
	/// </summary>
	IEnumerator destroyItem(GameObject m_item,float destroyTime,float visableRatio){
		yield return new WaitForSeconds(destroyTime * visableRatio);
		try{
			MyDotweenAdd.FadeTo(m_item.transform.FindChild("Item").gameObject,0,destroyTime * (1 - visableRatio) * 0.9f,Ease.InQuart);
		}catch{}
		
		yield return new WaitForSeconds(destroyTime * (1 - visableRatio));
		if (m_item != null){
			Destroy(m_item);
		}
	}
	
	/// <summary>
	/// Breaks the floor at m_checkPos, using the scorched variant for blue pieces in scorched mode.
	/// A null piece lowers explosionCount and returns, so the caller's increment stays balanced;
	/// otherwise the piece glides into m_pos.
	/// </summary>
	public void convergeTo(GameObject m_item, Vector2 m_pos,Vector2 m_checkPos,bool IsNewItem,bool isFiveItem){
		if (m_levelManager.isMod_Scorched && m_item != null && m_item.GetComponent<ItemManager>().m_Color == M_ItemColor.Color_B){
			checkSquare(m_checkPos,true);
		}else {
			checkSquare(m_checkPos);
		}
		if (m_item == null){
			m_gamePlay.explosionCount --;
			return;
		}
		StartCoroutine(Converge(m_item,m_pos,IsNewItem,isFiveItem));
	}

	/// <summary>
	/// Glides a piece into the slot at m_pos in three tweens: a hop up and slightly away from the
	/// target, a move to 70 units above the slot, and a drop into the slot back to scale 1. A new
	/// piece may then be swapped for its special form and then drop or bounce. A piece that is not
	/// new fades and is destroyed. In both cases the state can move to waitToCreateNew, and after
	/// 0.5 s the piece's sort layer is set from its row.
	/// </summary>
	IEnumerator Converge(GameObject m_item,Vector2 m_pos,bool IsNewItem,bool isFiveItem){
		Transform m_ItemTransform = m_item.transform;
		Vector2 m_position = new Vector2(Mathf.RoundToInt(m_pos.x) - 4,Mathf.RoundToInt(m_pos.y) - 4) * UnitScale;
		float temp = Random.Range(0.9f,1.1f);
		float time = 0.3f;
		int Y0 = 70;
		// Example with temp 1: a piece at (0,0) heading for (160,0) first moves to (-32, 70) over
		// 0.15 s while scaling to 1.3.
		float y0 = Y0 - (m_position.y - m_item.transform.localPosition.y) * 0.1f * temp;
		float x0 = - (m_position.x - m_item.transform.localPosition.x) * 0.2f * temp;
		m_ItemTransform.DOMove(new Vector3(m_item.transform.localPosition.x + x0,m_item.transform.localPosition.y + y0,m_item.transform.position.z),time * 0.5f,false).SetEase(Ease.OutSine);
		m_ItemTransform.DOScale(1.3f,time * 0.3f).SetEase(Ease.InOutExpo);
		yield return new WaitForSeconds(time * 0.5f);
		if (m_item != null){
			m_ItemTransform.DOMove(new Vector3(m_position.x,m_position.y + Y0,m_ItemTransform.position.z),time * 0.33f,false).SetEase(Ease.InSine);
			yield return new WaitForSeconds(time * 0.33f);
			if (m_item != null){
				m_ItemTransform.DOMove(new Vector3(m_position.x,m_position.y,m_ItemTransform.position.z),time * 0.4f,false).SetEase(Ease.InSine);
				m_ItemTransform.DOScale(1,time * 0.4f).SetEase(Ease.InSine);
				if (IsNewItem){
					yield return new WaitForSeconds(time * 0.4f);
					if (m_item == null){
						yield break;
					}
					// Five-item pieces are replaced by CreateFiveItem unless they are one of the
					// three dragon colors. Square and cross march pieces are replaced by their own
					// creators, keeping the color. The tweens above ran on the old piece, so the
					// replacement's scale is set to 1 here.
					if(isFiveItem){
						if(m_item.GetComponent<ItemManager>().m_Color != M_ItemColor.Color_Dragon1 &&
						   m_item.GetComponent<ItemManager>().m_Color != M_ItemColor.Color_Dragon2 && 
						   m_item.GetComponent<ItemManager>().m_Color != M_ItemColor.Color_Dragon3){
							Destroy(m_item);
							m_item = m_gamePlay.CreateFiveItem(m_pos);
							m_item.transform.localScale = (Vector2.one * 1);
						}
					}else if(m_item.GetComponent<ItemManager>().ItemType == M_ItemType.SquareMarch){
						M_ItemColor m_Color = m_item.GetComponent<ItemManager>().m_Color;
						Destroy(m_item);
						m_item = m_gamePlay.CreateSquareItem(m_pos,m_Color);
						m_item.transform.localScale = (Vector2.one * 1);
					}else if(m_item.GetComponent<ItemManager>().ItemType == M_ItemType.CrossMarch){
						M_ItemColor m_Color = m_item.GetComponent<ItemManager>().m_Color;
						Destroy(m_item);
						m_item = m_gamePlay.CreateCrossItem(m_pos,m_Color);
						m_item.transform.localScale = (Vector2.one * 1);
					}
					m_ItemTransform = m_item.transform;
					m_gamePlay.explosionCount --;
					// If the cell below exists, is empty and its floor allows movement, the piece
					// in this cell drops along GetMovePath2 and this cell is emptied, with
					// explosionCount raised for the drop. Otherwise the piece bounces 10 units
					// above the first lift at scale 1.5, lands and punches.
					if (m_pos.y - 1 >= 0 && ItemPool[Mathf.RoundToInt(m_pos.x),Mathf.RoundToInt(m_pos.y - 1)] == null && FloorPool[Mathf.RoundToInt(m_pos.x),Mathf.RoundToInt(m_pos.y - 1)].CanMove){
						int i = Mathf.RoundToInt(m_pos.x);
						int j = Mathf.RoundToInt(m_pos.y);
						Vector3[] PosPath = m_gamePlay.GetMovePath2(i,j,false);
						m_gamePlay.explosionCount ++;
						StartCoroutine(m_gamePlay.MultyItemDrop2(ItemPool[i,j],new Vector2(i,j),PosPath,0.2f));
						ItemPool[i,j] = null;
					}else{
						m_gamePlay.explosionCount --;
						m_ItemTransform.DOMove(new Vector3(m_position.x,m_position.y + Y0 + 10,m_ItemTransform.position.z),time * 0.5f,false).SetEase(Ease.OutSine);
						m_ItemTransform.DOScale(1.5f,time * 0.5f).SetEase(Ease.OutSine);
						yield return new WaitForSeconds(time * 0.5f);
						if (m_item != null){
							m_ItemTransform.DOMove(new Vector3(m_position.x,m_position.y,m_ItemTransform.position.z),time * 0.6f,false).SetEase(Ease.InSine);
							m_ItemTransform.DOScale(1,time * 0.6f).SetEase(Ease.InSine);
							yield return new WaitForSeconds(time * 0.6f);
							if (m_item != null){
								m_item.GetComponent<ItemManager>().Punch(0);
								yield return new WaitForSeconds(time * 0.6f);
							}
						}
					}
				}else {
					// Pieces that only merge into the slot fade and are destroyed over 0.12 s,
					// staying fully visible for the first 30%.
					StartCoroutine(destroyItem(m_item,(time * 0.4f),0.3f));
				}
				M_GameState state = m_gamePlay.m_gameState;
				if (state == M_GameState.playing || state == M_GameState.waitToPlay ||
				    (state == M_GameState.waitToCheck && !MarchManager.Instance.checkMatch(false)) || (state == M_GameState.checkAndChange && !MarchManager.Instance.checkMatch(false)) ||
				    (state == M_GameState.justWait && m_gamePlay.m_wholeMarch.Count < 1)){
					m_gamePlay.isCheckedPlaying = false;
					m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
				}
			}
		}
		yield return new WaitForSeconds(0.5f);
		if (m_item != null){
			// The layer index comes from the row, y/160 + 4 rounded, so y = -320 gives row 2.
			M_Functions.SetItemLayer(m_item,Mathf.RoundToInt(m_item.transform.localPosition.y/160 + 4));
		}
	}

	/// <summary>
	/// One piece's move in the shuffle. After a random 0..0.3 s it rises to half its old offset
	/// from the center, scaled by 0.6..1.4, at z -50 and scale 1.5, spins, and then drops into
	/// finalPosition at z = row - 9. Example with UnitScale 160 and factor 1: old cell (8,4) rises
	/// to (320, 0). The piece is written into ItemPool at the new cell halfway through the hold,
	/// before it arrives.
	/// </summary>
	IEnumerator moveForResetItem(GameObject m_item,int x,int y,float temp,float moveUpTime,float holdTime,float moveDownTime,Vector2 finalPosition){
		Transform m_ItemTransform = m_item.transform;
		float temp2 = Random.Range(0.6f,1.4f);
		yield return new WaitForSeconds(Random.Range(0,0.3f));
		m_ItemTransform.DOMove(new Vector3((x - 4) * UnitScale / 2 * temp2,(y - 4) * UnitScale / 2 * temp2,-50),moveUpTime * temp,false).SetEase(Ease.InQuad);
		m_ItemTransform.DOScale(1.5f,moveUpTime * temp).SetEase(Ease.InOutBack);
		yield return new WaitForSeconds(moveUpTime * 0.8f * temp);
		m_ItemTransform.DOPunchRotation(new Vector3(0,0,180 * Random.Range(-1f,1f)),holdTime * 1.50f * temp,10,1);
		yield return new WaitForSeconds(holdTime * 0.5f * temp);
		ItemPool[Mathf.RoundToInt(finalPosition.x),Mathf.RoundToInt(finalPosition.y)] = m_item;
		m_ItemTransform.DOMove(new Vector3((finalPosition.x - 4)* UnitScale,(finalPosition.y - 4)* UnitScale,finalPosition.y - 9),moveUpTime * temp,false).SetEase(Ease.InOutQuint);
		m_ItemTransform.DOScale(1,moveUpTime * temp).SetEase(Ease.InOutQuint);
		yield return new WaitForSeconds(moveDownTime * temp);
		m_ItemTransform.DOPunchRotation(new Vector3(10 * (M_Functions.RandomInt(2) - 1) * Random.Range(1.6f,2.4f),10 * (M_Functions.RandomInt(2) - 1) * Random.Range(1.6f,2.4f),m_ItemTransform.eulerAngles.z),holdTime * temp / 2,10,1);

	}

	/// <summary>
	/// Shuffles the board. Every Normal piece on a movable floor is lifted out and its cell
	/// emptied. Pieces and free cells are then each drawn at random without replacement, so the
	/// same set of cells is refilled by a random arrangement of the same pieces. Both lists shrink
	/// together, so the indices stay valid.
	/// </summary>
	public IEnumerator ResetAllItemsPosition(){
		yield return new WaitForSeconds(0.05f);
		ArrayList m_unUsedPos = new ArrayList();
		ArrayList m_unResetItemPairs = new ArrayList();
		int unRestItems = 0;
		for (int i = 0;i < 9;i ++){
			for(int j = 0;j < 9;j ++){
				if (ItemPool[i,j] != null && ItemPool[i,j].GetComponent<ItemManager>().ItemType == M_ItemType.Normal && FloorPool[i,j].CanMove){
					m_unUsedPos.Add(new Vector2(i,j));
					unRestItems ++;
					ArrayList m_pair = new ArrayList();
					m_pair.Add(ItemPool[i,j]);
					ItemPool[i,j] = null;
					m_pair.Add(i);
					m_pair.Add(j);
					m_unResetItemPairs.Add(m_pair);
				}
			}
		}
		float moveUpTime = 0.5f;
		float holdTime = 0.4f;
		float moveDownTime = 0.8f;
		yield return new WaitForSeconds(holdTime);
		while (unRestItems > 0){
			float temp = Random.Range(0.9f,1.1f);
			int FinalPositionIndex = M_Functions.RandomInt(unRestItems);
			int ResetItemPairIndex = M_Functions.RandomInt(unRestItems);
			Vector2 finalPosition = (Vector2)m_unUsedPos[FinalPositionIndex];
			m_unUsedPos.RemoveAt(FinalPositionIndex);
			ArrayList m_ResetItem = (ArrayList)m_unResetItemPairs[ResetItemPairIndex];
			m_unResetItemPairs.RemoveAt(ResetItemPairIndex);
			StartCoroutine(moveForResetItem((GameObject)m_ResetItem[0],(int)m_ResetItem[1],(int)m_ResetItem[2],temp,moveUpTime,
			                                holdTime,moveDownTime,finalPosition));
			unRestItems --;
		}
		// (0.5 + 0.4*1.5 + 0.8)*1.1 = 2.09 s covers the longest single move before refilling
		// resumes with waitTime reset.
		float wholeTime = (moveUpTime + holdTime * 1.5f + moveDownTime) * 1.1f;
		yield return new WaitForSeconds(wholeTime);
		m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
		m_gamePlay.waitTime = 0;
	}

	/// <summary>
	/// Plays the bounce-back of an invalid swap, after setting justWait and clearing
	/// m_SortExchange. item1 moves 60% of the way to item2 in x and 75% in y plus a lift, pulled 10
	/// units toward negative z, while item2 moves 25% toward item1; both return after 0.1 s.
	/// Example: with item1 at (0,0) and item2 at (160,0) on one row, item1 goes to (96, 40) and
	/// item2 to (40, 0).
	/// </summary>
	public IEnumerator swapFailed(GameObject item1,GameObject item2){
		m_gamePlay.m_gameState = M_GameState.justWait;
		m_gamePlay.m_SortExchange.Clear();
		Vector3 Pos1 = item1.transform.localPosition;
		Vector3 Pos2 = item2.transform.localPosition;
		int temp = 40;
		float m_scale = 1.25f;
		// The lift depends on how the two pieces sit vertically. If item1 is more than 50 above
		// item2 it gets 30 and scale 1.3, if more than 50 below it gets 0 and 1.3, and otherwise
		// it gets 40 and 1.25.
		if (Pos1.y - Pos2.y > 50){
			temp = 30;
			m_scale = 1.3f;
		}else if(Pos2.y - Pos1.y > 50){
			temp = 0;
			m_scale = 1.3f;
		}
		float time = 0.10f;
		item1.transform.DOMove(new Vector3((Pos1.x * 2 + Pos2.x * 3)/5, (Pos1.y + Pos2.y * 3)/4 + temp , Pos1.z - 10 ),time,false).SetEase(Ease.OutSine);
		item1.transform.DOScale(m_scale,time).SetEase(Ease.OutSine);
		item2.transform.DOMove(new Vector3((Pos1.x * 3 + Pos2.x)/4, (Pos1.y * 3 + Pos2.y)/4 ,item2.transform.position.z),time,false).SetEase(Ease.OutSine);
		yield return new WaitForSeconds(time);
		item1.transform.DOMove(new Vector3(Pos1.x, Pos1.y, Pos1.z),time,false).SetEase(Ease.InSine);
		item1.transform.DOScale(1,time).SetEase(Ease.InSine);
		item2.transform.DOMove(new Vector3(Pos2.x, Pos2.y ,item2.transform.position.z),time,false).SetEase(Ease.InSine);
		yield return new WaitForSeconds(time);
		m_gamePlay.isSwapItem = false;
		m_gamePlay.m_gameState = M_GameState.waitToPlay;
	}
	
	public void entrance(GameObject m_item,Vector2 m_pos,float time){
		StartCoroutine(ItemEntrance(m_item,m_pos,time,false));
	}

	public void entrance(GameObject m_item,Vector2 m_pos,float time,bool isPreItem){
		StartCoroutine(ItemEntrance(m_item,m_pos,time,isPreItem));
	}

	/// <summary>
	/// Reactivates the piece after an optional delay and lifts it over 0.15 s to 80 units above its
	/// slot (96 for a pre-item at scale 1.2), at z -50 and scale 1.5. It then drops the piece into
	/// the slot at z = row - 9 over 0.18 s. If the floor holds a lock, a new object from
	/// m_Blocks[1] is given that lock state through SetLock and parented to the square. A piece
	/// destroyed during the delay or the lift ends the coroutine quietly.
	/// </summary>
	IEnumerator ItemEntrance(GameObject m_item,Vector2 m_pos,float time0,bool isPreItem){
		if (time0 > 0){
			yield return new WaitForSeconds(time0);
		}
		if (m_item == null){
			yield break;
		}
		m_item.SetActive(true);
		float time = 0.3f;
		float m_Scale = 1;
		if (isPreItem){
			m_Scale = 1.2f;
		}
		Vector2 m_position = new Vector2(Mathf.RoundToInt(m_pos.x) - 4,Mathf.RoundToInt(m_pos.y) - 4) * UnitScale;
		MyDotweenAdd.FadeTo(m_item,0,time*0.5f,Ease.OutSine);
		m_item.transform.DOMove(new Vector3(m_position.x,m_position.y + 80 * m_Scale,-50),time * 0.5f,false).SetEase(Ease.OutSine);
		m_item.transform.DOScale(1.5f,time * 0.5f).SetEase(Ease.OutSine);
		yield return new WaitForSeconds(time * 0.5f);
		if (m_item != null){
			m_item.transform.DOMove(new Vector3(m_position.x,m_position.y,-9 + m_pos.y),time * 0.6f,false).SetEase(Ease.InSine);
			m_item.transform.DOScale(1,time * 0.6f).SetEase(Ease.InSine);
			yield return new WaitForSeconds(time * 0.6f);
			bool isLock = false;
			switch (FloorPool[(int)m_pos.x,(int)m_pos.y].SquareState){
			case M_SquareState.Lock1:
				isLock = true;
				break;
			case M_SquareState.Lock2:
				isLock = true;
				break;
			case M_SquareState.Lock3:
				isLock = true;
				break;
			default:
				break;
			}
			if (isLock){
				GameObject lockItem = (GameObject)Instantiate(m_gamePlay.m_Blocks[1],new Vector2((int)m_pos.x - 4,(int)m_pos.y - 4) * UnitScale,Quaternion.identity);
				lockItem.GetComponent<LockManager>().SetLock(FloorPool[(int)m_pos.x,(int)m_pos.y].SquareState,true);
				lockItem.transform.parent = FloorPool[(int)m_pos.x,(int)m_pos.y].transform;
			}
			if (m_item != null){
				m_item.GetComponent<ItemManager>().Punch(0);
			}
			yield return new WaitForSeconds(time * 0.6f);
		}
	}

	public void DragonCollect(GameObject m_item,float time){
		StartCoroutine(m_DragonCollect(m_item,time));
	}

	/// <summary>
	/// Flies a dragon piece to the dragon slot: slot 1 unless collection 2 or 3 is the dragon,
	/// aiming 1.1 cells below the slot. Pieces right of world x 0 swing left first, using
	/// m_CollectionPos1's height for their control points, and the others follow a computed arc.
	/// Over the one-second flight the piece scales up at 0.25 s, moves to sorting 300 at 0.4 s and
	/// scales back from 0.7 s. At 1.0 s it credits 1 to the slot and is destroyed.
	/// </summary>
	IEnumerator m_DragonCollect(GameObject m_item,float time){
		m_item.GetComponent<ItemManager>().waitFlying(true);
		m_item.transform.FindChild("Item").FindChild("Dragon").GetComponent<MeshRenderer>().sortingOrder = 200;
		LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.SpecialItemDrop_Start);
		int index = 1;
		yield return new WaitForSeconds(time);
		Vector3[] m_coclectPaths = new Vector3[4];
		m_coclectPaths[0] = m_item.transform.localPosition;
		Vector2 m_finalPos = m_levelManager.m_CollectionPos1;
		if (LevelManager.Instance.m_Collection2 == Collections.Item_Dragon){
			index = 2;
			m_finalPos = LevelManager.Instance.m_CollectionPos2;
		}else if(LevelManager.Instance.m_Collection3 == Collections.Item_Dragon){
			index = 3;
			m_finalPos = LevelManager.Instance.m_CollectionPos3;
		}
		m_finalPos.y -= (m_gamePlay.UnitScale) * 1.1f;
		m_coclectPaths[3] = (Vector3)m_finalPos;
		int towards = 1;
		if (m_item.transform.position.x > 0){
			towards = -1;
		}
		if (towards == -1){
			float m_XRan = (Random.Range(-100,100)) * 0.6f;
			float m_YRan = (Random.Range(-100,100)) * 0.4f;
			m_coclectPaths[1] =(Vector3)new Vector2(m_coclectPaths[0].x + 200 * towards + m_XRan,(m_coclectPaths[0].y * 6 + m_levelManager.m_CollectionPos1.y)/7);
			m_coclectPaths[2] = (Vector3)new Vector2(m_coclectPaths[1].x + 160*towards + m_XRan,(m_coclectPaths[0].y + m_levelManager.m_CollectionPos1.y)/2);
		}else {
			// Arc for pieces at or left of world x 0. The offset is divided by 2 + sqrt(3) and its
			// angle reduced by 55 degrees. Example: offset (373,373) gives (100,100) at 45
			// degrees; that is under 55, so the vertical lift |sin(-10)|*141.4*sqrt(2), about
			// 34.7, is negated and 50 added, giving 15.3. The horizontal part is about 197, and
			// the second point is that vector times 0.4..0.5 from the start.
			Vector2 m_Deviation0 = new Vector2((m_coclectPaths[3].x - m_coclectPaths[0].x)/(2 + Mathf.Sqrt(3)),(m_coclectPaths[3].y - m_coclectPaths[0].y)/(2 + Mathf.Sqrt(3)));
			float m_Deg = Mathf.Atan(m_Deviation0.y/m_Deviation0.x) / Mathf.PI * 180;
			float m_Distance = m_Deviation0.magnitude;
			bool isLess = false;
			if (Mathf.Abs(m_Deg) < 55){
				isLess = true;
			}
			float m_Deg0 = m_Deg - 55;
			float m_Deviation_Y = Mathf.Abs(Mathf.Sin(m_Deg0/180 * Mathf.PI)) * m_Distance * Mathf.Sqrt(2);
			m_Deviation_Y = isLess?-m_Deviation_Y:m_Deviation_Y;
			m_Deviation_Y = m_Deviation_Y + 50;
			float m_Deviation_X = Mathf.Abs(Mathf.Cos(m_Deg0/180 * Mathf.PI)) * m_Distance * Mathf.Sqrt(2);
			m_coclectPaths[1] = m_coclectPaths[0] + new Vector3(m_Deviation_X,m_Deviation_Y) * Random.Range(0.4f,0.5f);
			m_coclectPaths[2] = m_coclectPaths[1] + (Vector3)m_Deviation0 * Random.Range(0.9f,1.1f);

		}
		float flyTime = 1f;
		m_item.transform.DOPath(m_coclectPaths,flyTime,PathType.CatmullRom,PathMode.Full3D,10).SetEase(Ease.InQuad);
		yield return new WaitForSeconds(flyTime * 0.25f);
		m_item.transform.DOScale(1.2f,flyTime * 0.35f).SetEase(Ease.InCirc);
		yield return new WaitForSeconds(flyTime*0.15f);
		m_item.transform.FindChild("Item").FindChild("Dragon").GetComponent<MeshRenderer>().sortingOrder = 300;
		yield return new WaitForSeconds(flyTime * 0.30f);
		m_item.transform.DOScale(1,flyTime * 0.3f);
		yield return new WaitForSeconds(flyTime * 0.3f);
		m_levelManager.AddCollection(index,1);
		LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.SpecialItemDrop_End);
		Destroy(m_item);
	}

	/// <summary>
	/// Sends a pooled donut from the cell to the slot whose collection is Donut; with no such slot
	/// nothing happens. With one step or fewer left, the donut is registered in flyItems. Its fly
	/// time uses the row recovered from its y (y/160 + 4) in CollectItem's formula, and its sorting
	/// moves to 250..349 after 0.1 s. After the full flight the slot is credited 1 and the donut is
	/// returned to the pool. 0.02 s later it leaves flyItems and sets gameoverWaitTime to a quarter
	/// of the flight time.
	/// </summary>
	public void DonutCollect(Vector2 pos){
		int index = 0;
		Vector2 m_finalPos = m_levelManager.m_CollectionPos1;
		if (m_levelManager.m_Collection1 == Collections.Donut){
			index = 1;
		}else if (m_levelManager.m_Collection2 == Collections.Donut){
			index = 2;
			m_finalPos = m_levelManager.m_CollectionPos2;
		}else if (m_levelManager.m_Collection3 == Collections.Donut){
			index = 3;
			m_finalPos = m_levelManager.m_CollectionPos3;
		}
		if (index > 0){
			GameObject FlyDonut = PoolMaster.GetInstance().SpawnItem(PoolType.FlyDonut,
			                                                         (pos - Vector2.one * 4) * UnitScale,Quaternion.identity).gameObject;
			if (m_levelManager.getSteps() <= 1 && !M_GamePlay.Instance.flyItems.Contains(FlyDonut)){
				M_GamePlay.Instance.flyItems.Add(FlyDonut);
			}
			float timer = 0;
			DOTween.To(()=>timer,x=>timer = x,1,Random.Range(0,0.1f))
				.OnComplete(()=>{
				float flyTime = 0.6f + 0.4f * (1 - (FlyDonut.transform.localPosition.y/160 + 4) / 9);
				flyTime *= 1.2f;
				Vector3[] paths = new Vector3[3];
				paths[0] = FlyDonut.transform.localPosition;
				paths[2] = (Vector3)m_finalPos;
				int Towards = M_Functions.RandomInt(2) * 2 - 1;
				float heightRate = (paths[2].y - paths[0].y)/160 + 1;
				paths[1] = (Vector3)new Vector2((paths[0].x * heightRate + paths[2].x)/(1 + heightRate),paths[0].y - 160);
				int height = 8 - Mathf.RoundToInt(pos.y);
				height = Mathf.Max(height,0);
				height = Mathf.Min(height,8);
				FlyDonut.transform.DOPath(paths,flyTime,PathType.CatmullRom,PathMode.Full3D,10).SetEase(m_CocllectCurves[height]);
				FlyDonut.transform.DOPunchRotation(new Vector3(0,0,(M_Functions.RandomInt(56) + 10) * Towards),flyTime,1,1);
				timer = 0;
				DOTween.To(()=>timer,x=>timer = x,1,0.1f)
					.OnComplete(()=>{
						FlyDonut.GetComponent<SpriteRenderer>().sortingOrder = Random.Range(250,350);
					});

				timer = 0;
				DOTween.To(()=>timer,x=>timer = x,1,(flyTime)*0.4f)
					.OnComplete(()=>{
						timer = 0;
						DOTween.To(()=>timer,x=>timer = x,1,(flyTime) * 0.3f)
							.OnComplete(()=>{
							timer = 0;
							DOTween.To(()=>timer,x=>timer = x,1,(flyTime) * 0.25f)
								.OnComplete(()=>{
								if (FlyDonut != null){
										timer = 0;
										DOTween.To(()=>timer,x=>timer = x,1,(flyTime) * 0.05f)
											.OnComplete(()=>{
											if (FlyDonut != null){
												m_levelManager.AddCollection(index,1);
												LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CollectItem);
												PoolMaster.GetInstance().DespawnItem(FlyDonut.transform);
												timer = 0;
												DOTween.To(()=>timer,x=>timer = x,1,0.02f)
													.OnComplete(()=>{
													if (M_GamePlay.Instance.flyItems.Contains(FlyDonut)){
														M_GamePlay.Instance.gameoverWaitTime = flyTime * 0.25f;
														M_GamePlay.Instance.flyItems.Remove(FlyDonut);
													}
												});
											}
										});
								}
							});
						});
				});
			});
			
		}
	}

	/// <summary>
	/// Cookie counterpart of DonutCollect. It is credited by a single timer of the full flight
	/// time, removed from flyItems at that same moment, and does not touch gameoverWaitTime.
	/// </summary>
	public void CookieCollect(Vector2 pos){
		int index = 0;
		Vector2 m_finalPos = m_levelManager.m_CollectionPos1;
		if (m_levelManager.m_Collection1 == Collections.Cookie){
			index = 1;
		}else if (m_levelManager.m_Collection2 == Collections.Cookie){
			index = 2;
			m_finalPos = m_levelManager.m_CollectionPos2;
		}else if (m_levelManager.m_Collection3 == Collections.Cookie){
			index = 3;
			m_finalPos = m_levelManager.m_CollectionPos3;
		}
		if (index > 0){
			GameObject FlyCookie = PoolMaster.GetInstance().SpawnItem(PoolType.FlyCookie,
			                                                          (pos - Vector2.one * 4) * UnitScale,Quaternion.identity).gameObject;
			if (m_levelManager.getSteps() <= 1 && !M_GamePlay.Instance.flyItems.Contains(FlyCookie)){
				M_GamePlay.Instance.flyItems.Add(FlyCookie);
			}
			float timer = 0;
			DOTween.To(()=>timer,x=>timer = x,1,Random.Range(0,0.1f))
				.OnComplete(()=>{
					float flyTime = 0.6f + 0.4f * (1 - (FlyCookie.transform.localPosition.y/160 + 4) / 9);
					flyTime *= 1.2f;
					Vector3[] paths = new Vector3[3];
					paths[0] = FlyCookie.transform.localPosition;
					if (index == 1){
						paths[2] = (Vector3)m_levelManager.m_CollectionPos1;
					}else if (index == 2){
						paths[2] = (Vector3)m_levelManager.m_CollectionPos2;
					}else if (index == 3){
						paths[2] = (Vector3)m_levelManager.m_CollectionPos3;
					}
					int Towards = M_Functions.RandomInt(2) * 2 - 1;
					float heightRate = (paths[2].y - paths[0].y)/160 + 1;
					paths[1] = (Vector3)new Vector2((paths[0].x * heightRate + paths[2].x)/(1 + heightRate),paths[0].y - 160);
					int height = 8 - Mathf.RoundToInt(pos.y);
					height = Mathf.Max(height,0);
					height = Mathf.Min(height,8);
					FlyCookie.transform.DOPath(paths,flyTime,PathType.CatmullRom,PathMode.Full3D,10).SetEase(m_CocllectCurves[height]);
					FlyCookie.transform.DOPunchRotation(new Vector3(0,0,(M_Functions.RandomInt(56) + 10) * Towards),flyTime,1,1);
					timer = 0;
					DOTween.To(()=>timer,x=>timer = x,1,0.1f)
						.OnComplete(()=>{
						FlyCookie.GetComponent<SpriteRenderer>().sortingOrder = Random.Range(250,350);
					});
					timer = 0;
					DOTween.To(()=>timer,x=>timer = x,1,(flyTime))
						.OnComplete(()=>{
						if (FlyCookie != null){
							m_levelManager.AddCollection(index,1);
							LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CollectItem);
							PoolMaster.GetInstance().DespawnItem(FlyCookie.transform);
							if (M_GamePlay.Instance.flyItems.Contains(FlyCookie)){
								M_GamePlay.Instance.flyItems.Remove(FlyCookie);
							}
						}
					});
				});

		}
	}

	public void SpecialCollect(GameObject m_item,float time){
		StartCoroutine(m_SpecialCollect(m_item,time));
	}

	/// <summary>
	/// Pieces with a color value up to 100 count down m_specailItemInGame and are credited to a
	/// slot with their power. Larger values count down m_MagicBottleInGame instead. The target is
	/// slot 2 for the Pos2 color, slot 1 for the Pos1 color, and otherwise the hero position after
	/// UpdateCollectPos. Fly time uses the row formula without the 1.2 factor, and the piece is
	/// destroyed at the end.
	/// </summary>
	IEnumerator m_SpecialCollect(GameObject m_item,float time){
		Transform m_ItemTransform = m_item.transform;
		m_item.GetComponent<ItemManager>().waitFlying(true);
		LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.SpecialItemDrop_Start);
		Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._Voice_CollectJungle.loaded,-1f,1f);
		bool isPC = false;
		if ((int)m_item.GetComponent<ItemManager>().m_Color <= 100){
			m_levelManager.m_specailItemInGame --;
		}else {
			m_levelManager.m_MagicBottleInGame --;
			isPC = true;
		}
		int index = 1;
		yield return new WaitForSeconds(time);
		Vector3[] m_coclectPaths = new Vector3[3];
		m_coclectPaths[0] = m_item.transform.localPosition;
		Vector2 m_finalPos = m_levelManager.m_CollectionPos1;
		if (m_item.GetComponent<ItemManager>().m_Color == M_ItemColor.Color_specail_Pos2){
			m_finalPos = m_levelManager.m_CollectionPos2;
			index = 2;
		}else if (m_item.GetComponent<ItemManager>().m_Color == M_ItemColor.Color_specail_Pos1){
			m_finalPos = m_levelManager.m_CollectionPos1;
		}else {
			m_levelManager.UpdateCollectPos();
			m_finalPos = m_levelManager.m_HeroCollectPos;
		}
		m_coclectPaths[2] = (Vector3)m_finalPos;
		float heightRate = (m_coclectPaths[2].y - m_coclectPaths[0].y)/160 + 1;
		m_coclectPaths[1] = (Vector3)new Vector2((m_coclectPaths[0].x * heightRate + m_coclectPaths[2].x)/(1 + heightRate),m_coclectPaths[0].y - 160);
		float flyTime = 0.6f + 0.4f * (1 - (m_coclectPaths[0].y/160 + 4) / 9);
		m_ItemTransform.FindChild("Item").GetComponent<MeshRenderer>().sortingOrder = 250 + M_Functions.RandomInt(20);
		int towards = M_Functions.RandomInt(2) * 2 - 1;
		m_ItemTransform.DOPunchRotation(new Vector3(0,0,(M_Functions.RandomInt(56) + 10)*towards),flyTime,1,1);
		int height = 8 - Mathf.RoundToInt(m_coclectPaths[0].y/160 + 4);
		height = Mathf.Max(height,0);
		height = Mathf.Min(height,8);
		m_ItemTransform.DOPath(m_coclectPaths,flyTime,PathType.CatmullRom,PathMode.Full3D,10).SetEase(m_CocllectCurves[height]);
		GameObject deadEffect = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect,m_ItemTransform.transform.localPosition,Quaternion.Euler(0,0,90)).gameObject;
		deadEffect.GetComponent<MultyExPlosionEffect>().setAnimation("BG");
		yield return new WaitForSeconds(flyTime * 0.5f);
		m_ItemTransform.FindChild("Item").GetComponent<MeshRenderer>().sortingOrder = 250 + M_Functions.RandomInt(20);
		yield return new WaitForSeconds(flyTime * 0.5f);
		if (!isPC){
			m_levelManager.AddCollection (index,m_item.GetComponent<ItemManager>().m_Power);
			LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.SpecialItemDrop_End);
		}else {
			LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.CollectPCItem);
			// The piece color is the value minus 100, so 103 gives 3. Five target cells are found,
			// each search excluding the cells already chosen. They are queued with the color in
			// m_PCLists and run at once only while the game is in playing.
			M_ItemColor color = (M_ItemColor)(m_item.GetComponent<ItemManager>().m_Color - 100);
			ArrayList m_HasPoss = new ArrayList();
			int m_CollectCount = 5;
			for(int i = 0;i < m_CollectCount;i ++){
				Vector2 m_SpecialTargetPos = MarchManager.Instance.FindColorTarget(color,m_HasPoss,true);
				m_HasPoss.Add(m_SpecialTargetPos);
			}
			ArrayList m_Pair = new ArrayList();
			m_Pair.Add(m_HasPoss);
			m_Pair.Add((int)color);
			m_levelManager.m_PCLists.Add(m_Pair);
			if (m_gamePlay.m_gameState == M_GameState.playing){
				m_levelManager.TryDoPC();
			}
		}
		Destroy(m_item);
	}

	/// <summary>
	/// Spawns from local position zero, the board center.
	/// </summary>
	public void tryPC(ArrayList m_Poses,int color){
		tryPC(m_Poses,color,Vector2.zero);
	}

	public void tryPC(ArrayList m_Poses,int color,Vector2 PCPositon){
		StartCoroutine(PositiveCreate(m_Poses,color,PCPositon));
	}


	/// <summary>
	/// Launches one new piece of the given color (m_Items[color - 1]) per target cell, from
	/// PCPositon at 1.5x scale. Each flies a three-point path whose middle lies 70% of the way to
	/// the cell and 400 units higher, taking 0.2*(distance/500) + 0.1 s; 500 units take 0.3 s. time
	/// keeps the last position's value. After 95% of it, each target cell's piece is removed, and
	/// the new piece is placed into the cell at z = row - 9 with sorting 100 and played in with
	/// ItemEntrance.
	/// </summary>
	IEnumerator PositiveCreate(ArrayList m_Poses,int color,Vector2 PCPositon){
		ArrayList m_Items = new ArrayList();
		float time = 0.5f;
		for (int i = 0;i < m_Poses.Count;i ++){
			Vector2 m_Pos = (Vector2)m_Poses[i];
			m_levelManager.UpdateCollectPos();
			GameObject m_Item = (GameObject)Instantiate(m_levelManager.m_Items[color - 1],
			                                            (Vector3)PCPositon,
			                                            Quaternion.identity);
			m_Item.transform.localScale *= 1.5f;
			m_Item.transform.parent = m_gamePlay.transform;
			m_Item.transform.FindChild("Item").GetComponent<SpriteRenderer>().sortingOrder = 200;
			m_Items.Add(m_Item);
			Vector3[] m_Positions = new Vector3[3];
			m_Positions[0] = (m_Item.transform).localPosition;
			m_Positions[2] = (Vector3)((m_Pos - Vector2.one * 4) * UnitScale);
			m_Positions[1] = m_Positions[0] * 0.3f + m_Positions[2] * 0.7f + new Vector3(0,4 * 100,0);
			time = 0.2f * ((m_Positions[2] - m_Positions[0]).magnitude/500) + 0.1f;
			m_Item.transform.DOPath(m_Positions,time,PathType.CatmullRom,PathMode.Full3D,10).SetEase(Ease.InSine);
			StartCoroutine(ScalePCItem(m_Item,time));
		}
		yield return new WaitForSeconds(time * 0.95f);
		for (int i = 0;i < m_Poses.Count;i ++){
			Vector2 m_Pos = (Vector2)m_Poses[i];
			removeItem(ItemPool[(int)m_Pos.x,(int)m_Pos.y],m_Pos);
			GameObject m_item = (GameObject)m_Items[i];
			Vector3 temp = m_item.transform.localPosition;
			m_item.transform.FindChild("Item").GetComponent<SpriteRenderer>().sortingOrder = 100;
			temp.z = -9 + m_Pos.y;
			m_item.transform.localPosition = temp;
			ItemPool[(int)m_Pos.x,(int)m_Pos.y] = m_item;
			StartCoroutine(ItemEntrance(m_item,m_Pos,0,false));
		}
	}

	/// <summary>
	/// Rotates from a random 90..179 degrees of either sign back to the current angle over the
	/// flight. Meanwhile it scales to 2 over the first 40% and back to 1 from 60%.
	/// </summary>
	IEnumerator ScalePCItem(GameObject m_item,float time){
		Transform m_ItemTransform = m_item.transform;
		m_ItemTransform.DORotate(new Vector3(0,0,Random.Range(90,180) * (Random.Range(0,2) * 2 - 1)),time).From();
		m_ItemTransform.DOScale(2,time * 0.40f);
		yield return new WaitForSeconds(time * 0.6f);
		m_ItemTransform.DOScale(1,time * 0.40f);
	}
}
