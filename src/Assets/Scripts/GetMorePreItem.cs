/*
 * Shows a purchase popup for one of four pre-level items and turns a button press into a gold
 * purchase. InitItemPark is expected to be called after the popup is created. It takes the item
 * type and fills in the picture, name, description and two prices: one for a pack of 3 and one for
 * a pack of 10. Start finds the close and buy buttons, routes all three to OnButtonClick, and
 * slides the panel in. A click either closes the panel, pays and grants the pack, or opens the
 * Shop prefab when gold is short. The isEnd flag stops any further clicks once the panel starts
 * leaving.
 */
using UnityEngine;
using UnityEngine.UI;
public class GetMorePreItem : MonoBehaviour {

    public GameObject Shop;

    private GameObject Button_Close;
    private GameObject Button_Buy;
    private GameObject Button_Buy_Sale;

    private Transform m_transform;

    private int m_PreItemIndex;

	public Sprite [] m_items;

    /// <summary>
    /// Prices for the 3-unit pack, indexed by item type 0–3.
    /// </summary>
    private int[] GoldNeeds = new int[] { 150,350,250,650};
   /// <summary>
   /// Prices for the 10-unit pack, in the same type order as GoldNeeds.
   /// </summary>
   private int[] GoldNeeds_Sale = new int[]{490,1090,790,1990};

	[HideInInspector]
    public PopupManager m_PopupManager;

    /// <summary>
    /// These defaults stay in effect if InitItemPark receives a type outside 0–3, because the
    /// default branch assigns nothing.
    /// </summary>
    private int m_GoldNeedSale = 590;
    private int m_GoldNeed = 190;

    private Text m_Text_Discribe;

    /// <summary>
    /// Becomes true when the panel starts moving out, whether from a close or a successful
    /// purchase. After that, OnButtonClick ignores every click.
    /// </summary>
    private bool isEnd=false;

	// Use this for initialization
	void Start () {

        // The inner of the two nested "Scaler" children is the object that UIMovement moves in and
        // out.
        m_transform = transform.FindChild("Scaler").FindChild("Scaler");

        Button_Close = m_transform.FindChild("Button_Close").gameObject;
        Button_Buy = m_transform.FindChild("Background_Level").FindChild("Buy").gameObject;
        Button_Buy_Sale = m_transform.FindChild("Background_Level").FindChild("Buy_Sale").gameObject;

        addListener(Button_Close);
        addListener(Button_Buy);
        addListener(Button_Buy_Sale);

        UIMovement.GetInstance().UI_MoveIn(m_transform.gameObject);
	}

	/// <summary>
	/// Reads m_items, GoldNeeds and GoldNeeds_Sale at index m_Type, so m_items needs at least four
	/// sprites. For example, m_Type 2 sets the prices to 250 and 790.
	/// </summary>
	public void InitItemPark(int m_Type,PopupManager m_PopUpMan)
	{
        m_PopupManager = m_PopUpMan;
        // Looks up the panel root again here, so this method works even when it runs before Start.
        m_transform = transform.FindChild("Scaler").FindChild("Scaler");

        Transform bg = m_transform.FindChild("Background_Level");

        Image image_item = bg.FindChild("Item").FindChild("Image").GetComponent<Image>();
        Text text_item = bg.FindChild("Item").FindChild("Text").GetComponent<Text>();

        m_Text_Discribe = bg.FindChild("Line").FindChild("Text").GetComponent<Text>();

        Transform btn1 = bg.FindChild("Buy");
        Image btn_image1 = btn1.FindChild("Text").FindChild("Image").GetComponent<Image>();

        Transform btn2 = bg.FindChild("Buy_Sale");
        Image btn_image2 = btn2.FindChild("Text").FindChild("Image").GetComponent<Image>();


		// Stored for the purchase step, which passes the value plus one to AddPreItem. Type 0 is
		// therefore recorded as item 1.
		m_PreItemIndex = m_Type;

        string m_itemName=string.Empty;

		switch (m_Type) {
		    case 0:
			    image_item.sprite =m_items[0];
                btn_image1.sprite = m_items[0];
                btn_image2.sprite = m_items[0];

                m_GoldNeed = GoldNeeds[0];
                m_GoldNeedSale = GoldNeeds_Sale[0];

                m_itemName = "Bats";

                m_Text_Discribe.text = "Start any level with 3 bats already on the board";
			    break;
		    case 1:
			    image_item.sprite =m_items[1];
                btn_image1.sprite = m_items[1];
                btn_image2.sprite = m_items[1];

                m_GoldNeed = GoldNeeds[1];
                m_GoldNeedSale = GoldNeeds_Sale[1];

                m_itemName = "Striped Elements";

                m_Text_Discribe.text = "Start any level with 2 striped elements already on the board";
			    break;
		    case 2:
			    image_item.sprite =m_items[2];
                btn_image1.sprite = m_items[2];
                btn_image2.sprite = m_items[2];

                m_GoldNeed = GoldNeeds[2];
                m_GoldNeedSale = GoldNeeds_Sale[2];

                m_itemName = "Fullfill Skill";

                m_Text_Discribe.text = "The college skill will be triggered once when level start";
			    break;
            case 3:
                image_item.sprite = m_items[3];
                btn_image1.sprite = m_items[3];
                btn_image2.sprite = m_items[3];

                m_GoldNeed = GoldNeeds[3];
                m_GoldNeedSale = GoldNeeds_Sale[3];

                m_itemName = "Lucky Star";

                m_Text_Discribe.text = "Start any level with 1 lucky star already on the board";
                break;
            // For other types, the sprites, name and description keep their prefab values and the
            // prices keep their field defaults.
            default:
			    break;
		}

        image_item.SetNativeSize();
        btn_image1.SetNativeSize();
        btn_image2.SetNativeSize();

        // The labels show whatever prices the switch chose, or the defaults.
        btn1.FindChild("GoldBar").FindChild("Text_Count").GetComponent<Text>().text=m_GoldNeed.ToString();
        btn2.FindChild("GoldBar").FindChild("Text_Count").GetComponent<Text>().text = m_GoldNeedSale.ToString();

        image_item.SetNativeSize();
        text_item.text = m_itemName;

	}

    void addListener(GameObject m_obj)
    {
        // Assigns onClick rather than adding to it, so a second registration on the same object
        // replaces the first.
        EventTriggerListener.Get(m_obj).onClick = OnButtonClick;
    }

    void OnButtonClick(GameObject go)
    {
        // Stops a second close or purchase while the move-out animation is running.
        if(isEnd)
        {
            return;
        }

        Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._btnClick.loaded, -1, 1);

        if (go == Button_Close)
        {
            isEnd = true;
            UIMovement.GetInstance().UI_MoveOut(m_transform.gameObject);
        }
        else if (go == Button_Buy)
        {
            // In test mode the purchase goes through whatever the balance. For example, with 300
            // gold, type 1 (which costs 350) fails this check outside test mode.
            if (M_GameData.GetPlayerGold() >= m_GoldNeed||M_Functions.IsTestMod)
            {
                // Test mode also skips the deduction, so the balance stays unchanged.
                if(!M_Functions.IsTestMod)
                {
                    M_GameData.AddPlayerGold(-m_GoldNeed);
                }
                // The normal button grants 3 units of the item.
                M_GameData.AddPreItem(m_PreItemIndex + 1, 3);

                isEnd = true;
                UIMovement.GetInstance().UI_MoveOut(m_transform.gameObject);
            }
            else
            {
                // With too little gold, the shop opens on top of the popup. isEnd stays false, so
                // the player can come back and buy.
                Instantiate(Shop, Vector2.zero, Quaternion.identity);
            }
        }

        else if (go == Button_Buy_Sale)
        {
            if (M_GameData.GetPlayerGold() >= m_GoldNeedSale || M_Functions.IsTestMod)
            {
                if(!M_Functions.IsTestMod)
                {
                    M_GameData.AddPlayerGold(-m_GoldNeedSale);
                }
                // The sale button grants 10 units for the higher price.
                M_GameData.AddPreItem(m_PreItemIndex + 1, 10);

                isEnd = true;

                UIMovement.GetInstance().UI_MoveOut(m_transform.gameObject);
            }
            else
            {
                Instantiate(Shop, Vector2.zero, Quaternion.identity);
            }
        }

    }

}
