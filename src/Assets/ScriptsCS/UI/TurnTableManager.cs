/*
 * Runs the spinning reward wheel screen. Start finds the UI parts, shows the spin cost, and spawns
 * eight TableManager wedges, placing the rare slot's data at the rare position. A spin click
 * charges gold unless in test mode, asks M_GameData for a target position and tweens the wheel for
 * four seconds. At the same time it starts startCandleLight, which after that delay works out the
 * real reward and opens a PopupReward. RewardClaimed grants the reward, raises the next cost and
 * clears isRotating, which blocks clicks until then.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class TurnTableManager : MonoBehaviour {
	public Sprite[] m_RewardSprites;
	public Transform m_Shop;
	public Transform m_PopupReward;
	public Transform m_CandleLight;
	public Transform m_Table_Reward;

	GameObject m_Text_Explain;
	GameObject m_Text_Free;
	GameObject m_CloseButton;
	GameObject m_tables;
	GameObject m_SpinButton;

	int GoldNeed;
	Text Text_GoldNeed;

	Transform m_Candle1;
	Transform m_Candle2;

	Transform m_transform;

	// Use this for initialization
	void Start () {
		m_transform = transform.FindChild ("Scaler").FindChild("Scaler");

		UIMovement.GetInstance ().UI_MoveIn (m_transform.gameObject);

		m_SpinButton = m_transform.FindChild ("RewardTable").FindChild ("Button").gameObject;
		addListener (m_SpinButton);

		m_CloseButton = m_transform.FindChild ("Button_Close").gameObject;
		addListener (m_CloseButton);

		m_tables = m_transform.FindChild ("RewardTable").FindChild ("Tables").gameObject;

		m_Candle1 = m_transform.FindChild ("Candle1");
		m_Candle2 = m_transform.FindChild ("Candle2");

		Text_GoldNeed = m_transform.FindChild ("RewardTable").FindChild ("Button").FindChild ("Image_Gold").FindChild("Text_Gold").GetComponent<Text> ();

		m_Text_Free = m_transform.FindChild ("RewardTable").FindChild ("Button").FindChild ("Text_Free").gameObject;
		
		m_Text_Explain = m_transform.FindChild ("WoodBoard").FindChild ("Text_Explain").gameObject;

		// The explanation text is hidden once getLastLevel returns 32 or more.
		if (M_GameData.getLastLevel () >= 32) {
			m_Text_Explain.SetActive(false);
		}

		refreshCosts ();


		int m_rarePos = M_GameData.GetRareRewardPos ();
		
		// Data slot i is drawn at wheel position m_PosIndex. Slot 0 holds the rare reward and goes
		// to the rare position, and the slot at the rare position moves to 0. For example, with
		// rare position 3, slot 0 is drawn at 3 and slot 3 at 0. Sprite and type still come from
		// slot i.
		for (int i = 0; i < 8; i++) {
			int m_PosIndex = i;
			bool isRare = false;
			if (m_PosIndex == 0) {
				m_PosIndex = m_rarePos;
				isRare = true;
			} else if (m_PosIndex == m_rarePos) {
				m_PosIndex = 0;
			}
			int m_RewardIndex = M_GameData.GetTurnReward (i);
			Sprite m_RewardSprite;
			
			// Rare gold uses sprite 10 instead of the usual type-9 sprite, so m_RewardSprites
			// needs at least 11 entries.
			if (m_RewardIndex == 9 && isRare) {
				m_RewardSprite = m_RewardSprites[10];
			} else {
				m_RewardSprite = m_RewardSprites [m_RewardIndex];
			}
			
			Transform m_Table = Instantiate (m_Table_Reward, Vector2.zero, Quaternion.identity) as Transform;

			// Position and scale are reset after parenting so each wedge sits at the wheel centre
			// at unit scale; only its rotation tells the wedges apart.
			m_Table.parent = m_tables.transform;

			m_Table.localPosition = Vector2.zero;
			m_Table.localScale = Vector2.one;
			m_Table.GetComponent<TableManager> ().InitReward (m_PosIndex, m_RewardSprite, m_RewardIndex, isRare);
		}
	}

	void refreshCosts() {
		GoldNeed = M_GameData.GetTurnRewardCosts ();
		// A cost below 1 shows the free label and hides the gold icon with its amount.
		if (GoldNeed < 1) {
			m_Text_Free.SetActive(true);
			Text_GoldNeed.transform.parent.gameObject.SetActive(false);
		} else {
			Text_GoldNeed.transform.parent.gameObject.SetActive(true);
			Text_GoldNeed.text = "x" + GoldNeed;
			m_Text_Free.SetActive(false);
		}
	}
	void addListener (GameObject m_obj) {
		EventTriggerListener.Get (m_obj).onClick = OnButtonClick;
	}
	bool isRotating;
	void OnButtonClick(GameObject go) {
		if (isRotating)
			return;

		if (go == m_SpinButton) {
			// In test mode both the gold check and the charge are skipped.
			if (M_GameData.GetPlayerGold() >= GoldNeed || M_Functions.IsTestMod) {
				if (!M_Functions.IsTestMod) {
					M_GameData.AddPlayerGold(-GoldNeed);
				}
				isRotating = true;
				// m_rewardIndex is a wheel position, and each wedge is 45 degrees wide.
				// Random.Range excludes its int maximum, so the jitter runs from -15 to 15 and the
				// stop stays inside the wedge. -2160 is a whole number of turns, so the wedge at
				// m_rewardIndex comes to rest at the wheel's zero angle. For example, position 2
				// with jitter 5 gives a target of -2160 + 95.
				m_rewardIndex = M_GameData.GetARandomReward();
				m_RollAngle = m_rewardIndex * 45 + Random.Range(-15, 16);
				float RollTime = 4;
				m_tables.transform.DORotate (new Vector3 (0f, 0f, -2160 + m_RollAngle), RollTime);

				StartCoroutine(startCandleLight(RollTime));
			} else {
				// Without enough gold the shop opens instead, and no spin starts.
				Instantiate(m_Shop, Vector2.zero, Quaternion.identity);
			}
		} else if (go == m_CloseButton) {
			// isRotating is reused here so that no click acts while the screen moves out.
			isRotating = true;
			UIMovement.GetInstance().UI_MoveOut(m_transform.gameObject);
		}
	}
	int m_RollAngle;

	/// <summary>
	/// Shows a light on each candle for the spin time, then turns the landed position back into a
	/// data slot. That is the reverse of the swap made in Start. The count is 1, or 50 for type 9,
	/// and is tripled when rare. Id and count are kept in fields for RewardClaimed.
	/// </summary>
	IEnumerator startCandleLight(float time) {
		Transform m_Light1 = Instantiate(m_CandleLight, Vector2.zero, Quaternion.identity) as Transform;
		m_Light1.parent = m_Candle1;
		m_Light1.localPosition = new Vector2(-90f, 150f);
		m_Light1.localRotation = Quaternion.identity;
		
		Transform m_Light2 = Instantiate(m_CandleLight, Vector2.zero, Quaternion.identity) as Transform;
		m_Light2.parent = m_Candle2;
		m_Light2.localPosition = new Vector2(-90f, 150f);
		m_Light2.localRotation = Quaternion.identity;

		yield return new WaitForSeconds (time);
		Destroy (m_Light1.gameObject);
		Destroy (m_Light2.gameObject);

		bool isRare = false;
		int index = 0;
		// Landing on the rare position means slot 0 in rare form; landing on position 0 means the
		// slot that was moved there from the rare position.
		if (m_rewardIndex == M_GameData.GetRareRewardPos()) {
			index = M_GameData.GetTurnReward(0);
			isRare = true;
		} else if (m_rewardIndex == 0) {
			index = M_GameData.GetTurnReward(M_GameData.GetRareRewardPos());
		} else {
			index = M_GameData.GetTurnReward(m_rewardIndex);
		}

		m_RealRewardID = index;

		Transform m_Popup = Instantiate(m_PopupReward, Vector2.zero, Quaternion.identity) as Transform;

		int count = 1;

		if (index == 9) {
			count = 50;
		} 
		if (isRare) {
			count *= 3;
		}

		m_RealRewardCount = count;
		// The popup gets this manager, the reward sprite and the count, as in 50 × 3 = 150 for
		// rare gold.
		m_Popup.GetComponent<PopupReward>().InitRewardPopup(this, m_RewardSprites[index], count);
	}

	int m_RealRewardID;
	int m_RealRewardCount;

	int m_rewardIndex;
	/// <summary>
	/// Doubles the stored count when isDouble is set, for example rare gold 150 becomes 300. Ids 0
	/// to 3 add pre-items, 4 to 8 add tools, 9 adds gold, and any other id grants nothing. The next
	/// cost is raised and shown afterwards.
	/// </summary>
	public void RewardClaimed (bool isDouble) {
		isRotating = false;

		// The wheel returns to zero because the next DORotate aims at an absolute angle measured
		// from the unrotated wheel.
		m_tables.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 0));

		if (isDouble) {
			m_RealRewardCount *= 2;
		}

		switch (m_RealRewardID) {
		case 0:
			M_GameData.AddPreItem (M_Item_Type.Hint, m_RealRewardCount);
			break;
		case 1:
			M_GameData.AddPreItem (M_Item_Type.Foward, m_RealRewardCount);
			break;
		case 2:
			M_GameData.AddPreItem (M_Item_Type.Back, m_RealRewardCount);
			break;
		case 3:
			M_GameData.AddPreItem (M_Item_Type.PlusDown, m_RealRewardCount);
			break;
		case 4:
			M_GameData.AddTool (M_Tool_Type.Hammer, m_RealRewardCount);
			break;
		case 5:
			M_GameData.AddTool (M_Tool_Type.ExchangeItems, m_RealRewardCount);
			break;
		case 6:
			M_GameData.AddTool (M_Tool_Type.FlyBroom, m_RealRewardCount);
			break;
		case 7:
			M_GameData.AddTool (M_Tool_Type.ResetAllItems, m_RealRewardCount);
			break;
		case 8:
			M_GameData.AddTool (M_Tool_Type.MagicCap, m_RealRewardCount);
			break;
		case 9:
			M_GameData.AddPlayerGold(m_RealRewardCount);
			break;
		default:
			break;
		}
		M_GameData.AddTurnRewardCosts ();
		refreshCosts ();

		HeadInMap.Instance.RefreshTurnRewardButtonAnimation ();
	}
}
