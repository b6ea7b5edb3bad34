/*
 * Fills one leaderboard row from a friend score entry. InitFriend must run first, since it finds
 * the child texts and images by name. The row matching the player's own FBID gets highlight
 * colours and the saved user name. Other rows show the friend's name only when it is neither empty
 * nor the default name, and they otherwise keep the prefab's text. A null head image leaves the
 * existing avatar.
 */
using UnityEngine;
using UnityEngine.UI;


public class RankFriendManager : MonoBehaviour
{
    Transform m_transform;//transform component.
    Text Text_Rank;
    Text Text_Score;
    Text Text_Name;
    Image Image_Head;
    Image Image_RankTable;
    Image Image_Bg;

    string m_ID;

    Color Color_RankTable = new Color(217f / 255f, 108f / 255f, 2f / 255f);
    Color Color_NameAndScore = new Color(251f / 255f, 1, 149f / 255f);
    Color Color_Bg = new Color(183f / 255f, 168f / 255f, 41f / 255f);

    void Start()
    {
    }


    public void InitFriend(M_Functions.FriendLevelScore m_friend)
    {
        m_transform = transform;

        Text_Rank = m_transform.FindChild("Rank_table").FindChild("Rank").GetComponent<Text>();
        Text_Name = m_transform.FindChild("Name").GetComponent<Text>();
        Text_Score = m_transform.FindChild("Scores").GetComponent<Text>();

        Image_RankTable = m_transform.FindChild("Rank_table").GetComponent<Image>();
        Image_Bg = m_transform.GetComponent<Image>();
        Image_Head = m_transform.FindChild("Avatar").GetComponent<Image>();

        m_ID = m_friend.FBID;
        Text_Score.text = m_friend.Score.ToString();
        // A rank of 3 is shown as "3.".
        Text_Rank.text = m_friend.rank + ".";

        if (m_ID == M_GameData.GetFBID())
        {
            Image_Bg.color = Color_Bg;
            Image_RankTable.color = Color_RankTable;
            Text_Name.color = Color_NameAndScore;
            Text_Score.color = Color_NameAndScore;
            Text_Name.text = M_GameData.GetUserName();
        }
        else
        {
            if (m_friend.Name != string.Empty && m_friend.Name != M_Functions.DefaultUserName)
            {
                Text_Name.text = m_friend.Name;
            }
        }

        if (m_friend.m_HeadImg != null)
        {
            Image_Head.sprite = m_friend.m_HeadImg;
        }
    }

    void ShowName(string Name)
    {
        Text_Name.text = Name;
        if (Name != string.Empty)
        {
        }
    }
    void ShowHead(Sprite m_HeadImg)
    {
        // Sets the sprite even when it is null; unlike InitFriend, a null here clears the avatar.
        Image_Head.sprite = m_HeadImg;
        if (m_HeadImg != null)
        {
        }
    }
}
