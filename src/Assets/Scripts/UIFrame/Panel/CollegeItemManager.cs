/*
 * Fills in one map entry of a list: InitCollegeItem finds the name, score, rank and head image
 * under the "Map_Paper" child, then shows the sprite, map name, score and rank for the given map
 * index. It also places the head image at a fixed offset chosen per map. Clicks only log the
 * stored map index.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollegeItemManager : MonoBehaviour {
	
	Text m_MapRate;
	Text m_MapRank;
	Text m_mapName;
	Image m_MapImage;

	Transform m_transform;
	int mapIndex;

	public Sprite[] m_sprites;
	void Start(){

	}
	public void InitCollegeItem(int MapIndex,int rank,int Score){
		mapIndex = MapIndex;
		m_transform = this.transform.FindChild("Map_Paper");
		m_mapName = m_transform.FindChild("Text_MapName").GetComponent<Text>();
		m_MapRate = m_transform.FindChild("Text_HoldLevel").GetComponent<Text>();
		m_MapRank = m_transform.FindChild("Head_table").FindChild("Text").GetComponent<Text>();
		m_MapImage = m_transform.FindChild("Head_table").FindChild("Head").GetComponent<Image>();

		// m_sprites is indexed directly by map index, so it needs an entry for every index passed
		// in.
		m_MapImage.sprite = m_sprites[mapIndex];
		m_MapImage.SetNativeSize();

		string s = string.Empty;
		switch ((M_FightMaps)MapIndex) {
		case M_FightMaps.LuxMagicSchool:
			s = M_Functions.LuxMagicSchool;
			m_MapImage.transform.localPosition = new Vector2(-06,45f);
			break;
		case M_FightMaps.SchoolCeremony:
			s = M_Functions.SchoolCeremony;
			m_MapImage.transform.localPosition = new Vector2(-18,22f);
			break;
		case M_FightMaps.ChristmasParty:
			s = M_Functions.ChristmasParty;
			m_MapImage.transform.localPosition = new Vector2(-13f,34f);
			break;
		case M_FightMaps.FinalMagicQuiz:
			s = M_Functions.FinalMagicQuiz;
			m_MapImage.transform.localPosition = new Vector2(-15f,22f);
			break;
		case M_FightMaps.ForbiddenForest:
			s = M_Functions.ForbiddenForest;
			m_MapImage.transform.localPosition = new Vector2(-15f,17f);
			break;
		case M_FightMaps.PrankToyShop:
			s = M_Functions.PrankToyShop;
			m_MapImage.transform.localPosition = new Vector2(-4f,10f);
			break;
		// An unknown index leaves the name empty and the image where it was.
		default:break;
		}
		m_mapName.text = s;
		
		// Map 0 shows scores out of 10 and every other map out of 20, so a score of 7 on map 0
		// reads "7/10".
		string t = "/20";
		if( mapIndex == 0 ){
			t = "/10";
		}

		m_MapRate.text = Score + t;
		m_MapRank.text = rank+string.Empty;
	}

	private void addListener(GameObject m_obj){
		EventTriggerListener.Get(m_obj).onClick = OnButtonClick;
	}
	private void OnButtonClick(GameObject go){
		// Only clicks on this item's own object count.
		if (go == this.gameObject) {
			
			Debug.Log ("<<<<<<<<<< 尝试跳转到map:" + mapIndex);
		}
	}
}
