/*
 * Fills in and drives the challenge popup for one map level. ChallengeLevel must be called first.
 * It looks up the popup's child objects by name and shows the current winner's name, score, head
 * image, college badge and days held. It also decides whether the challenge button is usable,
 * slides the panel in, and reads the level's map file for a college skill index. Clicks go through
 * OnButtonClick; the challenge button creates a loading canvas that holds this component, so
 * LoadLevelSence can later load the level scene asynchronously.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using CommonCode;

public class ChallengeManager : MonoBehaviour
{

	// Use this for initialization
	private Transform m_Scaler;
	private Transform m_transform;
	private int m_level;
	private Text Text_Name, Text_Score, Text_Level, Text_Discribe, Text_HoldDays;
	private GameObject Button_Challenge, Button_Close;
	private Image Img_Head,Img_WinnerCollege;
	private Color Color_Button = new Color(113f / 255f, 133f / 255f, 140f / 255f);
	private Color Color_Text = new Color(133f / 255f, 164f / 255f, 167f / 255f);
    public Sprite[] m_Colleges;
	/// <summary>
	/// Default skill index, used when the level's map file has no CS line; ChallengeLevel may
	/// overwrite it, and loadLevel passes it to LoadingManager.
	/// </summary>
	int collegeSkillIndex = M_Functions.RandomLoading;
	void Start()
	{
	}

	AsyncOperation async = null;
	
	public GameObject LoadingImg;
	private GameObject m_loadingImg;
	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// Must run before any click handling, since it assigns the button and image fields that
	/// OnButtonClick compares against and changeHeadImg writes to.
	/// </summary>
	public void ChallengeLevel(int n)
	{
		m_level = n;
		m_Scaler = transform.FindChild("Scaler");
		m_transform = m_Scaler.FindChild("Background_Level");
		M_Functions.WinnerInfo m_winnerInfo = M_GameData.getWinnerInfo(m_level);
		Transform m_WinernInfo = m_transform.FindChild("WinnerInfo");
		Text_Name = m_WinernInfo.FindChild("Text_Name").GetComponent<Text>();
		Text_Score = m_WinernInfo.FindChild("Line").FindChild("Text").GetComponent<Text>();
		Text_Level = m_transform.FindChild("Line").FindChild("Text_Level").GetComponent<Text>();
		Text_Discribe = m_transform.FindChild("Line").FindChild("Text_Discribe").GetComponent<Text>();
        Text_HoldDays = m_WinernInfo.FindChild("TimeTag").FindChild("Text_Day").GetComponent<Text>();

		Text_Name.text = m_winnerInfo.Name;
		Text_Score.text = M_Functions.commafy(m_winnerInfo.score);
		Text_Level.text = "Level " + m_level;
        Text_Discribe.text = M_Functions.Text_Challenge;
		Img_Head = m_WinernInfo.FindChild("Head").GetComponent<Image>();
		// The cached head sprite for this level is used only if one exists; otherwise Img_Head
		// keeps whatever sprite it already has.
		if (MapSource.Instance!=null&&MapSource.Instance.HeadImgs[m_level] != null)
		{
			Img_Head.sprite = MapSource.Instance.HeadImgs[m_level];
		}


		Button_Close = transform.FindChild("Scaler").FindChild("Button_Close").gameObject;
		addListener(Button_Close);

		Img_WinnerCollege = m_WinernInfo.FindChild("WinnerCollege").GetComponent<Image>();
		// The winner's College value indexes m_Colleges directly, so the array order must follow
		// that value's ordering.
		Img_WinnerCollege.sprite = m_Colleges[(int)m_winnerInfo.College];
		Img_WinnerCollege.SetNativeSize();
		
		int timeSpan = 0;
		// The stored time is a timestamp in seconds, as the division by 86400 shows; null, empty,
		// "None" and "0" all mean no record and leave the count at 0.
		if (m_winnerInfo.Time != null && m_winnerInfo.Time != string.Empty && m_winnerInfo.Time != "None" && m_winnerInfo.Time != "0")
		{
			int timeStamp = int.Parse(m_winnerInfo.Time);
			int timeNow = int.Parse(M_Functions.GetTimeStamp());
			// Integer division gives whole days held, truncated: a gap of 200000 seconds shows 2.
			timeSpan = (timeNow - timeStamp)/86400;
		}
        Text_HoldDays.text = timeSpan.ToString();
		Button_Challenge = m_transform.FindChild("Challenge").gameObject;
		// Fewer than 3 stars, or an inactive college, leaves the button greyed with its lock shown
		// and no click listener, so tapping it does nothing; the description is replaced with the
		// reason.
		if (M_GameData.getLevelStar(n) < 3)
		{
			Button_Challenge.GetComponent<Image>().color = Color_Button;
			Button_Challenge.transform.FindChild("Text").GetComponent<Text>().color = Color_Text;
			Text_Discribe.text = "You should get 3 stars in this level first";
		}
		else if (!M_GameData.GetIsCollegeActive())
		{
			Button_Challenge.GetComponent<Image>().color = Color_Button;
			Button_Challenge.transform.FindChild("Text").GetComponent<Text>().color = Color_Text;
			Text_Discribe.text = "The collegecraft will be reopened on the first day of next month";
		}
		else
		{
			Button_Challenge.transform.FindChild("Lock").gameObject.SetActive(false);
			addListener(Button_Challenge);
		}
		UIMovement.GetInstance().UIMoveIn(m_Scaler.gameObject, Vector2.up, 1);
	
		// Every line of Maps/<level> is checked. For a line starting with CS, the text before the
		// first slash becomes collegeSkillIndex, and a later CS line overwrites an earlier one.
		TextAsset textAsset = Resources.Load("Maps/" + m_level) as TextAsset;
		string m_levelData = textAsset.text;
		string[] AllLevel = m_levelData.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
		foreach (string data in AllLevel)
		{
			if (data.StartsWith("CS"))
			{
				string[] datas = data.Replace("CS", string.Empty).Trim().Split(new string[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries);
				if (datas.Length > 0)
				{
					collegeSkillIndex = int.Parse(datas[0].Trim());
				}
			}
		}

	}

	/// <summary>
	/// Caches the new head in MapSource so later popups for this level reuse it, updates the shown
	/// image, and removes the loading indicator if one exists.
	/// </summary>
	private void changeHeadImg(Sprite NewImg)
	{
		Debug.Log("获取到头像并更新！");
		if (MapSource.Instance != null)
		{
			MapSource.Instance.HeadImgs[m_level] = NewImg;
		}
		Img_Head.sprite = NewImg;
		if (m_loadingImg != null)
		{
			Destroy(m_loadingImg);
		}
	}
	void addListener(GameObject m_obj)
	{
		EventTriggerListener.Get(m_obj).onClick = OnButtonClick;
	}
	void OnButtonClick(GameObject go)
	{
		if (go == Button_Close)
		{
			UIMovement.GetInstance().UIMoveOut(m_Scaler.gameObject, Vector2.up, 0.8f, this.gameObject);
		}
		else if (go == Button_Challenge)
		{
			// Challenge mode and the chosen level are stored in shared state and PlayerPrefs
			// before loading begins, so both are already set when the level scene starts.
			M_GameData.isChallengeMod = true;
			PlayerPrefs.SetInt("MapLevel", m_level);
			loadLevel();
		}
	}
	/// <summary>
	/// The loading canvas gets the challenge loading type and the college skill index, and holds
	/// this component in m_challengeManager.
	/// </summary>
	void loadLevel()
	{
		GameObject m_LoadingCanvas = (GameObject)Instantiate(MapSource.Instance.m_LoadingCanvas, Vector2.zero, Quaternion.identity);
		m_LoadingCanvas.GetComponent<LoadingManager>().startLoading(M_LoadingSence.LoadingChallenge, collegeSkillIndex);
		m_LoadingCanvas.GetComponent<LoadingManager>().m_challengeManager = this;
	}
	/// <summary>
	/// Starts the asynchronous load of LevelSence; loadLevel hands this component to
	/// LoadingManager, which gives that code a reference through which to call it.
	/// </summary>
	public void LoadLevelSence()
	{
		StartCoroutine(loadSence());
	}
	IEnumerator loadSence()
	{
		async = Application.LoadLevelAsync("LevelSence");
		yield return async;
	}
}
