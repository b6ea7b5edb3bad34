/*
 * Pops up the claimed daily rewards. OpenBonus takes the list and the DailyBonus that created it,
 * then places and reveals each reward after a random delay. ClaimPrize grants every reward, saves
 * its type into the box slot for that day, advances the day index modulo 7 and calls
 * DailyBonus.Close to finish.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using CC;

public class PopupBonus : MonoBehaviour {

    DailyBonus m_Manager;

    [SerializeField]
    GameObject m_Scaler;

    [SerializeField]
    GameObject m_light;

    [SerializeField]
    GameObject[] Go_Bonus;
    [SerializeField]
    Text[] Bonus_Numbers;
    [SerializeField]
    Image[] Bonus_Icons;
    [SerializeField]
    Sprite[] Sprite_Icons;

    
    int currentDay;
    List<BonusData> m_bonus = new List<BonusData>();
    int count = 1;

    /// <summary>
    /// Layout for a three-reward day; indices match the reward list order.
    /// </summary>
    Vector2[] Poses = new Vector2[] { new Vector2(22f, 197f), new Vector2(-312f, -171f), new Vector2(221f, -171f) };

    
    public void OpenBonus(List<BonusData> bonus, DailyBonus manager)
    {
        // Read before ClaimPrize advances it, so the rewards are saved into the slots of the day
        // being claimed.
        currentDay = M_GameData.GetDailyBonusID();
        UIMovement.GetInstance().UI_MoveIn(m_Scaler);
        m_Manager = manager;
        m_bonus = bonus;

        count = m_bonus.Count;
        for(int i = 0; i < count; i++)
        {            
            ShowBonus(i);
        }        
    }

    void ShowBonus(int index)
    {
        Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._GetItemReward.loaded);                

        float timer = 0;
        // A single reward is centred; several use the fixed Poses, so at most three entries can be
        // placed.
        if(count > 1)
        {
            Go_Bonus[index].GetComponent<RectTransform>().anchoredPosition = Poses[index];
        }
        else
        {
            Go_Bonus[index].GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }
        
        // Delay of 0.6 s plus up to 0.15 s per reward, so the rewards on a three-reward day appear
        // in a random order.
        DOTween.To(() => timer, x => timer = x, 1, 0.6f + Random.Range(0, 0.15f * count)).OnComplete(
            () =>
            {
                Go_Bonus[index].SetActive(true);

                Bonus_Numbers[index].DOFade(0, 1).SetEase(Ease.InCirc).From();

                Bonus_Numbers[index].text = "x" + m_bonus[index].Count.ToString();
                // Sprite_Icons is indexed from BonusType 1, hence the minus one.
                Bonus_Icons[index].sprite = Sprite_Icons[(int)m_bonus[index].Type - 1];
                Bonus_Icons[index].SetNativeSize();

                // The light is switched on by whichever reward appears first; later rewards skip
                // it.
                if(!m_light.activeInHierarchy)
                {
                    timer = 0;
                    DOTween.To(() => timer, x => timer = x, 1, 0.3f).OnComplete(
                        () =>
                        {
                            m_light.SetActive(true);
                            m_light.transform.position = Vector2.zero;
                        });
                }
            });
    }

    public void ClaimPrize()
    {
        // Returns early while Common_Expand.isTimeLock reports this key as locked for 0.9 s.
        if (Common_Expand.isTimeLock("PopupBonus", 0.9f)) { return; }

        UIMovement.GetInstance().UI_MoveOut(m_Scaler);

        for (int i = 0; i < count; i++)
        {
            if (m_bonus[i].Type == BonusType.Gold)
            {
                M_GameData.AddPlayerGold(m_bonus[i].Count);

                Glb<Aux_UnityAndroid>.Inst.umengBonus_Gold(Aux_UnityAndroid.BonusID_Gold_Daily, m_bonus[i].Count);
            }

            else
            {
                // Non-gold rewards map to tools by their numeric BonusType value minus 2, with one
                // tool each.
                M_GameData.AddTool((M_Tool_Type)(((int)m_bonus[i].Type) - 2), 1);
            }

            // On day index 6 the three rewards fill slots 6, 7 and 8.
            M_GameData.SetBonusTypes(currentDay + i, m_bonus[i].Type);
        }
        // Wraps from day index 6 back to 0; DailyBonus.Close clears the box types on that wrap.
        M_GameData.SetDailyBonusID((M_GameData.GetDailyBonusID() + 1) % 7);
        m_Manager.Close();
    }
}
