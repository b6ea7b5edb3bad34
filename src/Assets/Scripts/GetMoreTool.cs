/*
 * Shows a purchase popup for one in-level tool, chosen by M_Tool_Type, with a single button that
 * buys 3 units. InitItemPark selects the sprite, display name, description and price, and keeps
 * the ToolManager it is given. Start wires the close and buy buttons to OnButtonClick, grabs
 * HeadInMap only in the map scene, and slides the panel in. On a successful purchase the gold is
 * deducted, the tool count is raised, the spend is reported through
 * Aux_UnityAndroid.umengGoldCost, and the ToolManager is told to refill. Then the map head's
 * checkTime runs, and the panel leaves. Unlike the pre-item popup, the gold check here has no
 * test-mode bypass; test mode only skips the deduction.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetMoreTool : MonoBehaviour
{
    public GameObject Shop;

    private GameObject Button_Close;
    private GameObject Button_Buy;

    private Transform m_transform;

    /// <summary>
    /// Assigned only when the loaded scene is "MapSence"; in any other scene it stays null.
    /// </summary>
    private HeadInMap m_headInMap;


    private M_Tool_Type m_toolType;




    public Sprite[] m_items;

    [HideInInspector]
    public ToolManager m_toolManager;


    private Text m_Text_Discribe;


    /// <summary>
    /// Prices are matched to tools by the switch in InitItemPark: Hammer, FlyBroom, MagicCap,
    /// ExchangeItems, ResetAllItems.
    /// </summary>
    private int[] GoldNeeds = new int[] { 190, 390, 690, 290, 490 };

    /// <summary>
    /// In the same tool order as GoldNeeds.
    /// </summary>
    private int[] GoldNeeds_Sale = new int[] { 590, 1190, 2090, 890, 1490 };

    /// <summary>
    /// Set once the panel starts moving out. From then on, OnButtonClick ignores input.
    /// </summary>
    private bool isEnd = false;


    private int m_GoldNeedSale=590;
    private int m_GoldNeed = 190;
    // Use this for initialization
    void Start()
    {

        m_transform = transform.FindChild("Scaler").FindChild("Scaler");

        Button_Close = m_transform.FindChild("Button_Close").gameObject;
        Button_Buy = m_transform.FindChild("Background_Level").FindChild("Buy").gameObject;


        addListener(Button_Close);
        addListener(Button_Buy);

        if (Application.loadedLevelName == "MapSence") {
            m_headInMap = HeadInMap.Instance;
        }

        UIMovement.GetInstance().UI_MoveIn(m_transform.gameObject);
    }

    /// <summary>
    /// m_items must hold at least five sprites in the order the switch uses. The text shown differs
    /// from the enum names; for example, Hammer is shown as "Lollipop " with a trailing space.
    /// </summary>
    public void InitItemPark(M_Tool_Type m_Type, ToolManager m_toolMan)
    {
        m_toolManager = m_toolMan;

        // Looks up the panel root again so this does not rely on Start having run first.
        m_transform = transform.FindChild("Scaler").FindChild("Scaler");

        Transform bg = m_transform.FindChild("Background_Level");

        Image image_tool = bg.FindChild("Item").FindChild("Image").GetComponent<Image>();
        Text text_tool = bg.FindChild("Item").FindChild("Text").GetComponent<Text>();

        m_Text_Discribe = bg.FindChild("Line").FindChild("Text").GetComponent<Text>();

        Transform btn = bg.FindChild("Buy");
        Image btn_image = btn.FindChild("Text").FindChild("Image").GetComponent<Image>();

        m_toolType = m_Type;

        string m_toolName = string.Empty;

        switch (m_Type)
        {
            case M_Tool_Type.Hammer:
                image_tool.sprite = m_items[0];
                btn_image.sprite = m_items[0];

                m_GoldNeed = GoldNeeds[0];
                m_GoldNeedSale = GoldNeeds_Sale[0];

                m_toolName = "Lollipop ";

                m_Text_Discribe.text = "Hit a candy to collect";
                break;
            case M_Tool_Type.FlyBroom:
                image_tool.sprite = m_items[1];
                btn_image.sprite = m_items[1];

                m_GoldNeed = GoldNeeds[1];
                m_GoldNeedSale = GoldNeeds_Sale[1];

                m_toolName = "Firework ";

                m_Text_Discribe.text = "Collect a whole column of candies";

                break;
            case M_Tool_Type.MagicCap:
                image_tool.sprite = m_items[2];
                btn_image.sprite = m_items[2];

                m_GoldNeed = GoldNeeds[2];
                m_GoldNeedSale = GoldNeeds_Sale[2];

                m_toolName = "Flying Saucer ";

                m_Text_Discribe.text = "Suck all candies of the same color";

                break;
            case M_Tool_Type.ExchangeItems:
                image_tool.sprite = m_items[3];
                btn_image.sprite = m_items[3];

                m_GoldNeed = GoldNeeds[3];
                m_GoldNeedSale = GoldNeeds_Sale[3];

                m_toolName = "Grip Glove";

                m_Text_Discribe.text = "Grip to exchange two candies";

                break;
            case M_Tool_Type.ResetAllItems:
                image_tool.sprite = m_items[4];
                btn_image.sprite = m_items[4];

                m_GoldNeed = GoldNeeds[4];
                m_GoldNeedSale = GoldNeeds_Sale[4];

                m_toolName = "Fairy Wand ";

                m_Text_Discribe.text = "Shuffle all normal candies";

                break;

            // Any other tool type leaves the prefab's picture and text unchanged and the prices at
            // their field defaults of 190 and 590.
            default:
                break;
        }

        image_tool.SetNativeSize();
        btn_image.SetNativeSize();

        // Only the 3-unit price is written to a label, because this popup has a single buy button.
        btn.FindChild("GoldBar").FindChild("Text_Count").GetComponent<Text>().text=m_GoldNeed.ToString();

        image_tool.SetNativeSize();
        text_tool.text = m_toolName;

    }

    void addListener(GameObject m_obj)
    {
        EventTriggerListener.Get(m_obj).onClick = OnButtonClick;
    }

    /// <summary>
    /// Plays the button sound through LevelSounds. Unlike GetMorePreItem, it does not use SndMgr.
    /// </summary>
    void OnButtonClick(GameObject go)
    {
        if(isEnd)
        {
            return;
        }

        LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.UI_PushButton); 

        if (go == Button_Close)
        {
            isEnd = true;
            UIMovement.GetInstance().UI_MoveOut(m_transform.gameObject);
        }
        else if (go == Button_Buy)
        {
            // The balance must cover the price even in test mode. For example, with 500 gold a
            // Hammer at 190 succeeds and leaves 310.
            if (M_GameData.GetPlayerGold() >= m_GoldNeed)
            {
                if(!M_Functions.IsTestMod)
                {
                    M_GameData.AddPlayerGold(-m_GoldNeed);
                }

                // Every purchase here grants 3 units.
                M_GameData.AddTool(m_toolType, 3);

                // Reports the spend under a per-tool event name, with quantity 1 and the price
                // actually charged.
                switch(m_toolType) {
                    case M_Tool_Type.Hammer:
                        Glb<Aux_UnityAndroid>.Inst.umengGoldCost("Tool_Hammer",1,m_GoldNeed);
                        break;
                    case M_Tool_Type.FlyBroom:
                        Glb<Aux_UnityAndroid>.Inst.umengGoldCost("Tool_FlyBroom",1,m_GoldNeed);
                        break;
                    case M_Tool_Type.ExchangeItems:
                        Glb<Aux_UnityAndroid>.Inst.umengGoldCost("Tool_ExchangeItems",1,m_GoldNeed);
                        break;
                    case M_Tool_Type.ResetAllItems:
                        Glb<Aux_UnityAndroid>.Inst.umengGoldCost("Tool_ResetAllItems",1,m_GoldNeed);
                        break;
                    case M_Tool_Type.MagicCap:
                        Glb<Aux_UnityAndroid>.Inst.umengGoldCost("Tool_MagicCap",1,m_GoldNeed);
                        break;
                }

                // Uses the ToolManager handed to InitItemPark, so that method must have run before
                // a purchase.
                m_toolManager.ReFillTool();

                // Outside the map scene m_headInMap is null, so this call throws. The empty catch
                // swallows that, along with any exception from checkTime itself.
                try
                {
                    m_headInMap.checkTime();
                }
                catch
                {
                    
                }

                isEnd = true;
                UIMovement.GetInstance().UI_MoveOut(m_transform.gameObject);
             }
             else
             {
                // Without enough gold, the shop opens on top of the popup. isEnd stays false, so
                // the popup remains usable.
                Instantiate(Shop, Vector2.zero, Quaternion.identity);
             }
        }

    }

}
