/*
 * A single persistent component that passes in-app purchase requests from Unity to the Android
 * activity and turns product keys into in-game rewards. GetInstance lazily creates an "SDK" object
 * that survives scene loads, and Start fills productInfo and EventInfo in a fixed order so that an
 * integer index picks a product key. BuyProduct looks up that key and hands it to the activity's
 * Pay method. getMessage maps a product key string to the gold, tools or flags it grants, then
 * records an event. Every event goes through LogEvent, which flattens its fields into one string
 * for the activity.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using XUPorterJSON;

public class GameSDKManager:MonoBehaviour
{
	private GameObject m_Curtain = null;
	private bool isCurtain = false;
	private bool isShowWarning = false;
	private string warningInfo;
	private static GameSDKManager instance=null;
	/// <summary>
	/// Positions in this list are the indices BuyProduct accepts, so the Add order in initProducts
	/// fixes the mapping. Entries added by ShowProductList before Start runs would shift every
	/// index.
	/// </summary>
	public List<string> productInfo = new List<string>();
	/// <summary>
	/// Runs parallel to the first twelve productInfo entries (gold, special offer, packs, no-ads).
	/// Products at index 12 to 15 have no event entry.
	/// </summary>
	public List<string> EventInfo = new List<string>();

	private float m_CurtainTime = 3f;
	private static Dictionary<string,int> nf;
	private static Dictionary<string,int> ng;	

	
	/// <summary>
	/// Screen-derived layout values for DoWindow0, computed once in Start.
	/// </summary>
	private int startX;
	private int startY;
	private int width;
	private int height;
	
	public GameSDKManager ()
	{
	}
	/// <summary>
	/// Start runs later than AddComponent, not inside it. A BuyProduct call in the same frame as
	/// the first GetInstance therefore finds productInfo empty and returns early.
	/// </summary>
	public static GameSDKManager GetInstance()
	{
		if(instance==null)
		{
			GameObject obj = new GameObject("SDK");
            // Keeps the object, its lists and the curtain child alive across scene loads.
            DontDestroyOnLoad(obj);
			instance = obj.AddComponent<GameSDKManager>();
            
        }    
        return instance;
    }

	void IOSToU(string s)
	{
		Debug.Log("[MsgFrom ios]"+s);
	}

	/// <summary>
	/// Appends to the end of productInfo, after any entries initProducts has already placed.
	/// </summary>
	void ShowProductList(string s)
	{
		Debug.Log("[Add product from APPLE:]"+s);
		productInfo.Add(s);
	}
	/// <summary>
	/// Coin products leave isIAP false. Only the named character products set it.
	/// </summary>
	void ProvideContent(string s)
	{
		Debug.Log("[MsgFrom ios]proivideContent : "+s);
		bool isIAP = false;
		switch(s)
		{
		case "200Coins":
			break;
		case "880Coins":
			break;
		case "9600Coins":
			break;
		case "Trader":
			isIAP = true;
			break;
		case "Paladin":
			isIAP = true;
			break;
		case "Shaman":
			isIAP = true;
			break;
		case "Wizard":
			isIAP = true;
			break;
		case "WizardSales":
			// The sale variant is folded into the plain "Wizard" key before isIAP is checked.
			s = "Wizard";
			isIAP = true;
			break;
		default:
			break;
		}
		if(isIAP)
		{

			try
			{
			}
			catch(Exception e)
			{
				
			}
		}
	}

	void BuyFailed(string s)
	{
		
	}
	void Start()
	{
		// With a 1920x1080 screen this gives startX 320, startY 360, width 1280 (320*4) and height
		// 154 (integer 1080/7).
		startX = Screen.width/6;
		startY = Screen.height/3;
		width = Screen.width/6*4;
		height = Screen.height/7;
		if(m_Curtain == null)
		{
			m_Curtain = new GameObject("IAPCurtain");
			// Parenting to the persistent SDK object lets the curtain survive scene loads along
			// with it.
			m_Curtain.transform.parent = this.transform;	
			SpriteRenderer sp = m_Curtain.AddComponent<SpriteRenderer>();
			sp.sprite = Resources.Load<Sprite>("Curtain");
			// A high sorting order draws the curtain over sprites with lower orders.
			sp.sortingOrder = 1000;
			// Dark blue-grey at 70% alpha, so the scene stays faintly visible behind it.
			sp.color = new Color(19.0f/255,32.0f/255,47.0f/255,0.7f);
			m_Curtain.transform.localPosition = new Vector2(940f,0f);
			m_Curtain.transform.localScale = new Vector2(100f,35f);
		}
		
		// The curtain is hidden here whether it was just created or already existed.
		m_Curtain.SetActive(false);

		initProducts();
	}
	
	/// <summary>
	/// Button rect in window coordinates: for width 1280 and height 154 it is x 426, y 88
	/// (154/7=22, *4), w 426, h 60 (154/5=30, *2). Pressing it clears isShowWarning.
	/// </summary>
	void DoWindow0 (int windowID) {
		if (GUI.Button (new Rect (width/3,height/7*4,width/3,height/5*2), "ok")) {
			isShowWarning = false;
		}
	}
	
	void OnGUI()
	{
	}
	/// <summary>
	/// Adds 100 px of layout space, then a 200x100 button. Returns true only in the GUI pass where
	/// it is clicked.
	/// </summary>
	private bool Btn(string msg)
	{
		GUILayout.Space(100);
		
		return GUILayout.Button(msg, GUILayout.Width(200), GUILayout.Height(100));
	}
	/// <summary>
	/// The order of these Adds defines the purchase indices: 0-4 gold, 5 special offer, 6-10 packs,
	/// 11 no-ads, 12-14 heart items, 15 camp change.
	/// </summary>
	void initProducts()
	{
		
		productInfo.Add(M_Functions.Gold_100);
		productInfo.Add(M_Functions.Gold_550);
		productInfo.Add(M_Functions.Gold_1200);
		productInfo.Add(M_Functions.Gold_2650);
		productInfo.Add(M_Functions.Gold_6800);
		
		productInfo.Add(M_Functions.Pack_SpecialOffer);

		productInfo.Add(M_Functions.Pack_5);
		productInfo.Add(M_Functions.Pack_10);
		productInfo.Add(M_Functions.Pack_15);
		productInfo.Add(M_Functions.Pack_25);
		productInfo.Add(M_Functions.Pack_50);
		

		productInfo.Add(M_Functions.NoAds);


		productInfo.Add(M_Functions.IAB_HeartSpeed);
		productInfo.Add(M_Functions.IAB_HeartFree2Hour);
		productInfo.Add(M_Functions.IAB_HeartFree1Week);

		productInfo.Add(M_Functions.IAB_ChangeCamp);	
		
		
		
		EventInfo.Add(M_Functions.DCEventID_PushButton_Gold100);
		EventInfo.Add(M_Functions.DCEventID_PushButton_Gold550);
		EventInfo.Add(M_Functions.DCEventID_PushButton_Gold1200);
		EventInfo.Add(M_Functions.DCEventID_PushButton_Gold2650);
		EventInfo.Add(M_Functions.DCEventID_PushButton_Gold6800);
		
		EventInfo.Add(M_Functions.DCEventID_PushButton_SpecialOffer);

		EventInfo.Add(M_Functions.DCEventID_PushButton_Pack_5);
		EventInfo.Add(M_Functions.DCEventID_PushButton_Pack_10);
		EventInfo.Add(M_Functions.DCEventID_PushButton_Pack_15);
		EventInfo.Add(M_Functions.DCEventID_PushButton_Pack_25);
		EventInfo.Add(M_Functions.DCEventID_PushButton_Pack_50);
		
		EventInfo.Add(M_Functions.DCEventID_PushButton_NoAds);

	}
	void showWarning(string warningString)
	{
		isShowWarning = true;
		warningInfo = warningString;
	}
	/// <summary>
	/// Enum values must equal productInfo positions for this cast to pick the intended product.
	/// </summary>
	public void BuyProduct(M_PurchaseID m_ID)
	{
		BuyProduct((int)m_ID);
	}
	public void BuyProduct(int i)
	{
		// When the index is out of range, the raw number is printed instead, so the log itself
		// never indexes past the list.
		Debug.Log("尝试购买：" + (i >= productInfo.Count ? i.ToString() : productInfo[i]));
		
		// Only the upper bound is tested, so callers must pass a non-negative index.
		if(i >= productInfo.Count)
		{	
			return;
		}
		
		UnityToAndroid(productInfo[i]);
		
		if(i < EventInfo.Count)
		{
		}
	}
	public void restoreProducts()
	{
	}
	
	
	/// <summary>
	/// Each known key grants its rewards and then logs "Purchase_&lt;name&gt;" with AppVersion and
	/// ID. Unknown keys fall through to default and change nothing.
	/// </summary>
	void getMessage(string Message)	//获得Message后调用购买操作
	{
		Debug.Log("buy a product：" + Message);
		
		switch(Message)
		{
			case "c100":
				M_GameData.AddPlayerGold(100);
				
				string eventName = "Purchase_c100";
			    Dictionary<string,string> dic = new Dictionary<string, string>();
			    dic.Add("AppVersion",Application.version);
			    dic.Add("ID",M_GameData.GetFBID());
			    LogEvent(eventName,dic);
				break;
			case "c550":
				M_GameData.AddPlayerGold(550);
				
				string eventName1 = "Purchase_c550";
			    Dictionary<string,string> dic1 = new Dictionary<string, string>();
			    dic1.Add("AppVersion",Application.version);
			    dic1.Add("ID",M_GameData.GetFBID());
			    LogEvent(eventName1,dic1);
				break;
			case "c1200":
				M_GameData.AddPlayerGold(1200);
				
			    string eventName2 = "Purchase_c1200";
			    Dictionary<string,string> dic2 = new Dictionary<string, string>();
			    dic2.Add("AppVersion",Application.version);
			    dic2.Add("ID",M_GameData.GetFBID());
			    LogEvent(eventName2,dic2);
				break;
			case "c2650":
				M_GameData.AddPlayerGold(2650);
				
				string eventName3 = "Purchase_c2650";
			    Dictionary<string,string> dic3 = new Dictionary<string, string>();
			    dic3.Add("AppVersion",Application.version);
			    dic3.Add("ID",M_GameData.GetFBID());
			    LogEvent(eventName3,dic3);
				break;
			case "c6800":
				M_GameData.AddPlayerGold(6800);
				
				string eventName4 = "Purchase_c6800";
			    Dictionary<string,string> dic4 = new Dictionary<string, string>();
			    dic4.Add("AppVersion",Application.version);
			    dic4.Add("ID",M_GameData.GetFBID());
			    LogEvent(eventName4,dic4);
				break;
			case "pack001":
				// 599 gold, with 3600 passed as the unlimited-lives value. The offer is closed
				// before the map header refreshes, so the refresh sees it closed.
				M_GameData.AddPlayerGold(500+99);
				M_GameData.SetUnlimitedLivesTimeStamp(3600);
				M_GameData.CloseSpecialOffer();
				// The map header is refreshed only when the loaded scene is named "MapSence".
				if (Application.loadedLevelName == "MapSence") {
					HeadInMap.Instance.RefreshSpecialOffer();
					HeadInMap.Instance.checkTime();	
				}	
				string eventName5 = "Purchase_SpecialOffer";
			    Dictionary<string,string> dic5 = new Dictionary<string, string>();
			    dic5.Add("AppVersion",Application.version);
			    dic5.Add("ID",M_GameData.GetFBID());
			    LogEvent(eventName5,dic5);
				break;
			case "packa":
				M_GameData.AddPlayerGold(100);
				// The larger packs (b to e) add MagicCap on top of the same four tools with bigger
				// counts.
				M_GameData.AddTool(M_Tool_Type.Hammer,2);
				M_GameData.AddTool(M_Tool_Type.ExchangeItems,1);
				M_GameData.AddTool(M_Tool_Type.FlyBroom,1);
				M_GameData.AddTool(M_Tool_Type.ResetAllItems,1);
				string eventName6 = "Purchase_Packa";
			    Dictionary<string,string> dic6 = new Dictionary<string, string>();
			    dic6.Add("AppVersion",Application.version);
			    dic6.Add("ID",M_GameData.GetFBID());
			    LogEvent(eventName6,dic6);
				break;
			case "packb":
				M_GameData.AddPlayerGold(200);
				M_GameData.AddTool(M_Tool_Type.Hammer,2);
				M_GameData.AddTool(M_Tool_Type.ExchangeItems,2);
				M_GameData.AddTool(M_Tool_Type.FlyBroom,2);
				M_GameData.AddTool(M_Tool_Type.ResetAllItems,2);
				M_GameData.AddTool(M_Tool_Type.MagicCap ,1);
				string eventName7 = "Purchase_Packb";
			    Dictionary<string,string> dic7 = new Dictionary<string, string>();
			    dic7.Add("AppVersion",Application.version);
			    dic7.Add("ID",M_GameData.GetFBID());
			    LogEvent(eventName7,dic7);
				break;

			case "packc":
				M_GameData.AddPlayerGold(300);
				M_GameData.AddTool(M_Tool_Type.Hammer,3);
				M_GameData.AddTool(M_Tool_Type.ExchangeItems,3);
				M_GameData.AddTool(M_Tool_Type.FlyBroom,3);
				M_GameData.AddTool(M_Tool_Type.ResetAllItems,3);
				M_GameData.AddTool(M_Tool_Type.MagicCap ,2);
				string eventName8 = "Purchase_Packc";
			    Dictionary<string,string> dic8 = new Dictionary<string, string>();
			    dic8.Add("AppVersion",Application.version);
			    dic8.Add("ID",M_GameData.GetFBID());
			    LogEvent(eventName8,dic8);
				break;
			case "packd":
				M_GameData.AddPlayerGold(500);
				M_GameData.AddTool(M_Tool_Type.Hammer,5);
				M_GameData.AddTool(M_Tool_Type.ExchangeItems,5);
				M_GameData.AddTool(M_Tool_Type.FlyBroom,5);
				M_GameData.AddTool(M_Tool_Type.ResetAllItems,5);
				M_GameData.AddTool(M_Tool_Type.MagicCap ,3);
				string eventName9 = "Purchase_Packd";
			    Dictionary<string,string> dic9 = new Dictionary<string, string>();
			    dic9.Add("AppVersion",Application.version);
			    dic9.Add("ID",M_GameData.GetFBID());
			    LogEvent(eventName9,dic9);
				break;
			case "packe":
				M_GameData.AddPlayerGold(1000);
				M_GameData.AddTool(M_Tool_Type.Hammer,9);
				M_GameData.AddTool(M_Tool_Type.ExchangeItems,9);
				M_GameData.AddTool(M_Tool_Type.FlyBroom,9);
				M_GameData.AddTool(M_Tool_Type.ResetAllItems,9);
				M_GameData.AddTool(M_Tool_Type.MagicCap ,9);
				string eventName0 = "Purchase_Packe";
			    Dictionary<string,string> dic0 = new Dictionary<string, string>();
			    dic0.Add("AppVersion",Application.version);
			    dic0.Add("ID",M_GameData.GetFBID());
			    LogEvent(eventName0,dic0);
				break;
			case "noads":
				// Ads are switched off in saved data first, and the pending home interstitial is
				// then cancelled.
				M_GameData.SetIsPlayAds(false);
				Glb<Aux_UnityAndroid>.Inst.cancelAdInterHome();
				
				GameObject shopPrefab = GameObject.FindGameObjectWithTag("Shop(Clone)");
				// The shop's ads button is refreshed only when an object with that tag is found.
				if( shopPrefab != null)
				{
					shopPrefab.GetComponent<ShopManager>().refreshAdsBtn();
					
				}
				
				string eventName10 = "Purchase_NoAds";
			    Dictionary<string,string> dic10 = new Dictionary<string, string>();
			    dic10.Add("AppVersion",Application.version);
			    dic10.Add("ID",M_GameData.GetFBID());
			    LogEvent(eventName10,dic10);
				break;
			// This key grants nothing. It only marks user-info collection as done and logs no
			// event.
			case "PostGameNecessaryInfomationSucces":
				M_GameData.SetIsCollectUserFacebookInfoDone(true);
				break;
			default:
                break;
		}

	}

	/// <summary>
	/// Gets the current activity through UnityPlayer's static field and calls its Pay method with
	/// the key. A "Test_TryPurchase" event naming the product follows.
	/// </summary>
	void UnityToAndroid(string buykey)
	{
		Debug.Log("购买：" + buykey);
		//获取类
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		//获取Activity
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		// Without an activity the method returns before Pay, so no try-purchase event is logged
		// either.
		if(jo == null)
		{
			Debug.LogError("获得不到JAVA对象");
			return;
		}
		
		jo.Call("Pay", buykey);
		
	    string eventName = "Test_TryPurchase";
	    Dictionary<string,string> dic = new Dictionary<string, string>();
	    dic.Add("AppVersion",Application.version);
	    dic.Add("ID",M_GameData.GetFBID());
	    dic.Add("Product",buykey);
	    LogEvent(eventName,dic);
	}
	/// <summary>
	/// Flattens the fields as key|value| pairs: {AppVersion:"1.0", ID:"42"} becomes
	/// "AppVersion|1.0|ID|42|". An empty dictionary sends an empty string.
	/// </summary>
	public void LogEvent(string EventName, Dictionary<string,string> m_events )
	{
		string strEvents = string.Empty;
		foreach(KeyValuePair<string,string>kvp in m_events)
		{
			strEvents = strEvents + kvp.Key;
			strEvents = strEvents+"|"+kvp.Value+"|";
		}
		// Exceptions from the native call are swallowed, so a failed event send cannot interrupt
		// the reward code in getMessage that calls this.
		try
		{
			SendFlurryEvent(EventName,strEvents);
		}
		catch
		{
		}
		
		
	}
	/// <summary>
	/// Passes the name and the flattened string to the activity's FlurryEvent method. Called
	/// directly, it has no exception guard.
	/// </summary>
	public void SendFlurryEvent(string EventName, string m_Events)
	{
		//获取类
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		//获取Activity
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		if(jo == null)
		{
			Debug.LogError("获得不到JAVA对象");
			return;
		}
		
		jo.Call("FlurryEvent", EventName, m_Events);
	}

    /// <summary>
    /// Forwards the three strings to the activity's postGameNecessaryInfomation method. The
    /// "PostGameNecessaryInfomationSucces" key in getMessage is what sets the collection-done flag.
    /// </summary>
    public void PostGameNecessaryInfomation(string UserID,string Name,string Email)
    {
        Debug.Log("<<<<<<<< unity send PostGameNecessaryInfomation："+UserID +"/" + Name  +"/"+Email);
        
        //获取类
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        //获取Activity
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        
        if (jo == null)
        {
            Debug.LogError("获得不到JAVA对象");
            return;
        }
        
        jo.Call("postGameNecessaryInfomation", UserID,Name, Email);
        
    }
}
