/*
 * Runs the map-unlock panel. Start finds its widgets under the nested "Scaler" node, hooks the
 * click handlers and slides the panel in. It then adds one friend entry for each helper the unlock
 * needs, under FriendNeeds, and gives each entry its unlock info and a reference back to this
 * manager. Friend entries can call UnlockMap. Both the close button and a successful unlock go
 * through Close, after which further clicks are ignored.
 */
using UnityEngine;
using System.Collections;

public class UnlockMapManager : MonoBehaviour {

    GameObject Button_Close;
    GameObject Button_AskFriends;
    Transform m_transform;
    HeadInMap m_headInMap;
    Transform m_FriendNeeds;
    int GoldNeeds = 190;
    /// <summary>
    /// Set by Close so that clicks made while the panel is sliding out do nothing.
    /// </summary>
    bool isEnd;

    public GameObject Shop;
    public GameObject Friends_InUnlockMap;


    ArrayList m_Help_Friends = new ArrayList();


    /// <summary>
    /// Local positions of the friend entries, by helper slot: slot 0 at x 265, slot 1 at x -50,
    /// slot 2 at x -365, all at y -27.
    /// </summary>
    Vector2[] m_FriendsPoses = new Vector2[]{new Vector2(265f, -27f),
                                             new Vector2(-50f, -27f),
                                             new Vector3(-365f, -27f)};

    void Start()
    {
        m_transform = transform.FindChild("Scaler").FindChild("Scaler");

        Button_Close = m_transform.FindChild("Button_Close").gameObject;
        Button_AskFriends = m_transform.FindChild("Background_Level").FindChild("AskFriends").gameObject;

        addListener(Button_Close);
        addListener(Button_AskFriends);

        // Assigned only in the map scene; elsewhere it stays null.
        if (Application.loadedLevelName == "MapSence")
        {
            m_headInMap = HeadInMap.Instance;
        }

        // The ask-friends button shows only while the heart count is above zero.
        if (M_GameData.getHeart() > 0)
        {
            Button_AskFriends.SetActive(true);
        }
        else
        {
            Button_AskFriends.SetActive(false);

        }
        UIMovement.GetInstance().UI_MoveIn(m_transform.gameObject);

        m_FriendNeeds = m_transform.FindChild("Background_Level").FindChild("FriendNeeds");

        // The loop bound j caches the required helper count, so it is read once.
        for (int i = 0, j = M_GameData.GetMapUnlockHelperCount(); i < j; i++)
        {
            GameObject friend = Instantiate(Friends_InUnlockMap, Vector2.zero, Quaternion.identity) as GameObject;

            friend.transform.parent = m_FriendNeeds;
            friend.transform.localPosition = m_FriendsPoses[i];
            friend.transform.localScale = Vector2.one;
            // Flipped 180 degrees around Y and tilted 3.75 degrees around Z.
            friend.transform.localRotation = Quaternion.Euler(0f, 180f, 3.75f);
            friend.GetComponent<Friends_InUnlockMap>().initFriend(M_GameData.GetMapUnlockInfo(i));
            // This back-reference is how an entry reaches UnlockMap.
            friend.GetComponent<Friends_InUnlockMap>().m_unlockMapManager = this;
        }
    }

    void addListener(GameObject m_obj)
    {
        EventTriggerListener.Get(m_obj).onClick = OnButtonClick;
    }
    void OnButtonClick(GameObject go)
    {

        if (isEnd)
            return;

        Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._btnClick.loaded);
        if (go == Button_Close)
        {
            Close();

        }
        else if (go == Button_AskFriends)
        {
        }

    }
    
	public void UnlockMap()
    {
        // Unlocks and closes once the helpers reach the required count; for example, with 3
        // required and 2 helpers nothing happens and the panel stays open.
        if (M_GameData.GetHelper() >= M_GameData.GetMapUnlockHelperCount())
        {
            M_GameData.UnlockMap();
            Close();
        }
    }

    void Close()
    {
        // The flag is set before the slide-out starts, so the animation cannot be triggered twice.
        isEnd = true;
        UIMovement.GetInstance().UI_MoveOut(m_transform.gameObject);
    }
}
