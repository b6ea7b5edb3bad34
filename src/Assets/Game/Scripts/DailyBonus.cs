/*
 * Runs the daily bonus screen: on Start it marks today's slot among seven days, draws a random
 * reward (three on day index 6), shows the stored box types, then opens a PopupBonus after a short
 * delay. The popup's ClaimPrize stores the rewards, advances the day index and calls back into
 * Close, which redraws the boxes and slides the panel out. The day index and the box types live in
 * M_GameData, so both classes read and write the same saved state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using CC;

public class DailyBonus : MonoBehaviour {

    /// <summary>
    /// Filled once in Start and handed to the popup as is; its length (1 or 3) decides how many
    /// rewards the popup shows.
    /// </summary>
    List<BonusData> BonusDatas = new List<BonusData>();
    
    [SerializeField]
    GameObject PopupBonus;        

    [SerializeField]
    GameObject m_Scaler;
    [SerializeField]
    GameObject m_Curtain;

    [SerializeField]
    Image[] BonusIcons;

    [SerializeField]
    Image[] Buttons;

    [SerializeField]
    Text[] Days;

    [SerializeField]
    Sprite[] BoxIcons;

    int m_CurrentDay = 0;

    int[] m_BoxTypes = new int[M_Functions.BonusBoxCount];

    Color Color_Day = new Color(109f / 255f, 220f / 255, 221f / 255);
    Color Color_Today = new Color(1, 138f / 255f, 0);

   
    /// <summary>
    /// Draw weights where entry i yields BonusType i+1; entries with weight 0 can never be drawn,
    /// so only the first four types come up here.
    /// </summary>
    float[] Rates = new float[] {
        1,
        1,
        1,
        1,
        
        0,
        0
    };

    float TotalRate = 0;


    void Start()
    {
        // This sum must be ready before any GetRandomData call, because the draw scales by it.
        TotalRate = 0;
        for (int i = 0, imax = Rates.Length; i < imax; i++)
        {
            TotalRate += Rates[i];
        }

        UIMovement.GetInstance().UI_MoveIn(m_Scaler);

        m_CurrentDay = M_GameData.GetDailyBonusID();

        for (int i = 0; i < 7; i++)
        {
            // Only today's button keeps its Image enabled; every other day's button is turned off.
            if (m_CurrentDay != i)
            {
                Buttons[i].enabled = false;
                Days[i].text = "Day " + (i + 1);
                Days[i].color = Color_Day;
            }
            else
            {
                Days[i].text = "Today";
                Days[i].color = Color_Today;
            }
        }
        BonusDatas.Add(GetRandomData());

        // Day index 6 is the seventh day, which gets two extra rewards; ClaimPrize stores them in
        // slots 7 and 8.
        if (m_CurrentDay == 6)
        {
            BonusDatas.Add(GetRandomData());
            BonusDatas.Add(GetRandomData());
        }



        RefreshBoxes();


        OpenPopupBonus();
    }



    void RefreshBoxes()
    {
        // Reloaded from M_GameData, because ClaimPrize saves new types before it calls Close.
        m_BoxTypes = M_GameData.GetBonusTypes();
        for (int i = 0; i < M_Functions.BonusBoxCount; i++)
        {                       
            BonusIcons[i].sprite = BoxIcons[m_BoxTypes[i]];
            if (m_BoxTypes[i] == 0)
            {
                // Only slots 0 to 6 have a button, so the extra slots skip the child toggle; type
                // 0 hides the child image.
                if(i < 7)
                    Buttons[i].transform.FindChild("Image (1)").gameObject.SetActive(false);
                
            }
            else 
            {
                if (i < 7)
                    Buttons[i].transform.FindChild("Image (1)").gameObject.SetActive(true);
            }
            BonusIcons[i].SetNativeSize();

        }
               
    }

    void OpenPopupBonus()
    {
        float timer = 0;
        // This tween only animates a local float, so it acts as a 1.2 s timer; a second 0.2 s
        // timer then opens the popup.
        DOTween.To(() => timer, x => timer = x, 1, 1.2f).OnComplete(
            () =>
            {
                BonusIcons[m_CurrentDay].transform.GetComponent<Aux_BtnAni>().enabled = true;
                if (m_CurrentDay == 6)
                {
                    BonusIcons[7].transform.GetComponent<Aux_BtnAni>().enabled = true;
                    BonusIcons[8].transform.GetComponent<Aux_BtnAni>().enabled = true;
                }

                timer = 0;
                DOTween.To(() => timer, x => timer = x, 1, 0.2f).OnComplete(
                    () =>
                    {
                        GameObject obj = (GameObject)Instantiate(PopupBonus, Vector2.zero, Quaternion.identity);
                        // Passes this instance so the popup can call Close once the prize is
                        // claimed.
                        obj.GetComponent<PopupBonus>().OpenBonus(BonusDatas, this);
                    });
            });
    }

    public void Close()
    {
        float timer = 0;
        RefreshBoxes();

        // ClaimPrize advances the ID modulo 7, so 0 here means the week has wrapped and the stored
        // types are cleared.
        if(M_GameData.GetDailyBonusID() == 0)
        {
            M_GameData.ResetBonusTypes();
        }
        
        DOTween.To(() => timer, x => timer = x, 1, 0.8f).OnComplete(
            () =>
            {
                UIMovement.GetInstance().UI_MoveOut(m_Scaler);
            });
    }

    BonusData GetRandomData()
    {
        BonusData data = new BonusData();
        float tmpRate = 0;
        // Cumulative pick: with weights 1,1,1,1 a draw of 2.3 passes 1 and 2 and first falls below
        // 3 at i = 2, giving type 3.
        float rate = Random.Range(0, TotalRate);
        for (int i = 0, imax = Rates.Length; i < imax; i++)
        {
            tmpRate += Rates[i];
            if(rate < tmpRate)
            {
                data.Type = (BonusType)(i + 1);
                if(data.Type == BonusType.Gold)
                {
                    // The int overload excludes the upper bound, so gold runs from 40 to 79; all
                    // other types keep the default Count of 1.
                    data.Count = Random.Range(40, 80);
                }
                break;
            }
        }

        return data;
    }
}

public class BonusData
{
    public BonusType Type;
    public int Count = 1;
}
