/*
 * Shows one helper slot on the map unlock screen in one of three states: helped and bought (head
 * shown), helped but not bought (helper name shown), or not yet helped (gold price shown). A
 * locked slot takes two clicks to buy. The first click shows a confirm button. The second click
 * spends the gold, saves the slot as bought, redraws it and asks the UnlockMapManager to unlock
 * the map. If gold runs short at either click, the shop canvas opens instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class Friends_InUnlockMap : MonoBehaviour
{

    Transform m_transform;//transform component.

    public Image m_Image_Head;
    public Image m_Image_Player;
    public Image m_Image_Full;

    GameObject m_GoldBar;
    GameObject m_Helper_Name;
    GameObject m_Button_Confirm;

    Text m_Text_GoldCount;
    Text m_Text_Name;

    /// <summary>
    /// Default price; initFriend replaces it for locked slots.
    /// </summary>
    int GoldNeed = 300;

    bool isConfirming;

    bool isUnlocked;

    public GameObject m_ShopCanvas;

    /// <summary>
    /// Must be assigned by the creator before a purchase, as the confirm path calls UnlockMap on
    /// it.
    /// </summary>
    [HideInInspector] public UnlockMapManager m_unlockMapManager;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void initFriend(M_MapUnlockHelperInfo m_HelperInfo)
    {
        m_transform = transform;//record it.
        // Child lookups by name, so the prefab must hold these exact children or the later calls
        // fail.
        m_Image_Full = m_transform.FindChild("Image_Full").GetComponent<Image>();
        m_Button_Confirm = m_transform.FindChild("Button_Confirm").gameObject; m_Button_Confirm.SetActive(false);
        m_Helper_Name = m_transform.FindChild("Helper_Name").gameObject;
        m_Text_Name = m_Helper_Name.transform.FindChild("Text_Name").GetComponent<Text>();
        m_GoldBar = m_transform.FindChild("GoldBar").gameObject;
        m_Text_GoldCount = m_GoldBar.transform.FindChild("Text").GetComponent<Text>();


        if (m_HelperInfo.isGetHelp)
        {
            // Set here and again when the purchase re-enters this method, so further clicks return
            // at once.
            isUnlocked = true;
            m_Image_Full.enabled = true;

            if (m_HelperInfo.isBought)
            {
                m_Helper_Name.SetActive(false);
                m_GoldBar.SetActive(false);
                m_Image_Head.enabled = true;
            }
            else
            {
                m_Helper_Name.SetActive(true);
                m_Text_Name.text = m_HelperInfo.HelperName;
                m_GoldBar.SetActive(false);
                m_Image_Head.enabled = false;
            }
        }
        else
        {
            m_Helper_Name.SetActive(false);
            m_Image_Full.enabled = false;
            m_Image_Head.enabled = false;
            m_GoldBar.SetActive(true);

            // Price grows by 10 per locked-map step and is clamped to 20..100: GetLockMap 5 gives
            // 40, 1 gives 0 and is raised to 20, 15 gives 140 and is cut to 100.
            GoldNeed = M_GameData.GetLockMap() * 10 - 10;
            if (GoldNeed > 100) GoldNeed = 100;
            else if (GoldNeed < 20) GoldNeed = 20;

            m_Text_GoldCount.text = GoldNeed.ToString();

            // Only locked slots get a click handler.
            addListener(gameObject);
        }
    }


    void ChangeImage(Sprite m_PlayerHead)
    {
        m_Image_Player.sprite = m_PlayerHead;
    }
    /// <summary>
    /// Adds the listener.
    /// when clicked to sth.
    /// </summary>
    void addListener(GameObject m_obj)
    {
        EventTriggerListener.Get(m_obj).onClick = OnButtonClick;
    }

    void OnButtonClick(GameObject go)
    {
        if (isUnlocked) return;
        // The clicked object is ignored; the handler always acts on its own GameObject.
        go = gameObject;

        if (go)
        {
            if (isConfirming)
            {
                // Gold is checked again on the second click, since it may have changed after the
                // first.
                if (M_GameData.GetPlayerGold() >= GoldNeed)
                {
                    Debug.Log("增加一个解锁位哦！");
                    M_GameData.AddPlayerGold(-GoldNeed);
                    M_MapUnlockHelperInfo m_HelperInfo = new M_MapUnlockHelperInfo();
                    m_HelperInfo.isBought = true;
                    m_HelperInfo.isGetHelp = true;
                    M_GameData.SetMapUnlockInfo(m_HelperInfo);
                    // Redraws the slot as bought, which also sets isUnlocked.
                    initFriend(m_HelperInfo);
                    m_unlockMapManager.UnlockMap();
                }
                else
                {
                    Instantiate(m_ShopCanvas, Vector2.zero, Quaternion.identity);
                }
            }
            else
            {
                if (M_GameData.GetPlayerGold() >= GoldNeed)
                {
                    m_Button_Confirm.SetActive(true);
                    m_GoldBar.SetActive(false);
                    isConfirming = true;
                }
                else
                {
                    Instantiate(m_ShopCanvas, Vector2.zero, Quaternion.identity);
                }
            }
        }
    }
}
