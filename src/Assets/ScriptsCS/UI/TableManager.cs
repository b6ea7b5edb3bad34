/*
 * Sets up one wedge of the reward wheel. InitReward finds the wedge's image, reward icon, count
 * text and rare tag, and colours the wedge gold when rare or by alternating position otherwise. It
 * then shows the reward sprite at native size, writes the count label, and turns the wedge 45
 * degrees per position.
 */
using UnityEngine;
using UnityEngine.UI;

public class TableManager : MonoBehaviour {

	Image Image_Reward;
	Image Image_Table;
	Text Text_Reward;
	Transform m_transform;
	GameObject m_RareTag;

	Color Color_RareText = new Color (255 / 255f, 196 / 255f, 15 / 255f);
	Color Color_1 = new Color (190 / 255f, 152 / 255f, 104 / 255f);
	Color Color_2 = new Color(193 / 255f, 166 / 255f, 111 / 255f);
	Color Color_3 = new Color(255 / 255f, 134 / 255f, 4 / 255f);


	public void InitReward (int PosIndex, Sprite m_RewardSprite, int TypeIndex, bool isRare) {
		m_transform = transform;
		Image_Table = m_transform.GetComponent<Image>();
		Image_Reward = m_transform.FindChild("Image_Reward").GetComponent<Image>();
		Text_Reward = m_transform.FindChild("Text_Reward").GetComponent<Text>();
		m_RareTag = m_transform.FindChild("RareTag").gameObject;
		m_RareTag.SetActive(false);
		if (isRare) {
			Image_Table.color = Color_3;
			Text_Reward.color = Color_RareText;
			m_RareTag.SetActive(true);
		} else if (PosIndex % 2 == 0) {
			Image_Table.color = Color_1;
		} else {
			Image_Table.color = Color_2;
		}

		Image_Reward.sprite = m_RewardSprite;
		Image_Reward.SetNativeSize ();
		// Type 9 pays 50 (150 when rare), and any other type pays 1 (3 when rare), the same counts
		// the wheel grants when a spin lands.
		if (TypeIndex == 9) {
			Text_Reward.text = isRare ? "x150" : "x50";
		} else {
			Text_Reward.text = isRare ? "x3" : "x1";
		}
		// Negative angles step clockwise, for example PosIndex 3 gives -135 degrees, so positions
		// 0 to 7 cover the full 360.
		m_transform.localRotation = Quaternion.Euler (0,0, -45 * PosIndex);
	}
}
