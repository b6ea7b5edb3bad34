/*
 * Runs the in-game menu: a rotating button cluster with music, sound and quit buttons, plus the
 * row of tool slots in the level scene. Start wires click listeners, and when the scene is
 * LevelSence it registers with LevelManager and builds the tool slots. It then applies the hidden
 * state and the saved music and sound settings. Each click plays a sound and goes through
 * OnButtonClick, which toggles settings and reapplies them with CheckButtonState. toolUseGuide
 * picks one owned, unlocked tool and makes its slot show a guide, relying on the slot fields that
 * CheckTools assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MeunManager : MonoBehaviour {

	Transform m_buttons ;
	bool isStart = true;
	/// <summary>
	/// The menu starts hidden, so Start rotates the button cluster to 180 degrees.
	/// </summary>
	bool isHide = true;


	Transform m_transform;
	private GameObject Tool1,Tool2,Tool3,Tool4,Tool5,MusicButton,AudioButton,QuitButton;
	[SerializeField]
	private GameObject mainMenu;
	private Image MusicOn,MusicOff,AudioOn,AudioOff,Quit;
	int[] m_toolList = new int[5];
	private bool isInLevel = false;
	public GameObject ExitLevelCanvas;
    [SerializeField]
    private GameObject _btnAdMore;
    
	// Use this for initialization
	void Start () {
		m_transform = transform;
		m_buttons = m_transform.FindChild("Buttons");
		MusicButton = m_buttons.FindChild("Music").gameObject;
		AudioButton = m_buttons.FindChild("Audio").gameObject;
		QuitButton = m_buttons.FindChild("Quit").gameObject;
		addListener(mainMenu);
		addListener(MusicButton);
		addListener(AudioButton);
		addListener(QuitButton);
		MusicOn = MusicButton.GetComponent<Image>();
		MusicOff = MusicButton.transform.FindChild("Image").GetComponent<Image>();
		AudioOn = AudioButton.GetComponent<Image>();
		AudioOff = AudioButton.transform.FindChild("Image").GetComponent<Image>();
		// Only the level scene has LevelManager and the tool row; isInLevel records this for
		// CheckButtonsHide.
		if(Application.loadedLevelName=="LevelSence")
		{
			isInLevel = true;
			LevelManager.Instance.m_MeunManager = this;
			CheckTools();
		}
		CheckButtonsHide();
		CheckButtonState();
        if (M_Functions.IsTestMod)
        {
            m_transform.FindChild("FPS").gameObject.SetActive(true);
        }

        // The more-ads button is shown only when the Android helper reports such content.
        if (_btnAdMore != null)
        {
            if (Glb<Aux_UnityAndroid>.Inst.hasAdMore())
            {
                _btnAdMore.SetActive(true);
            }
            else
            {
                _btnAdMore.SetActive(false);
            }
        }

    }
	/// <summary>
	/// Unlocked tools fill the rightmost slots in the fixed order Hammer, ExchangeItems, FlyBroom,
	/// ResetAllItems, MagicCap, and the unused left slots are disabled. With 3 unlocked, Tool3 to
	/// Tool5 get Hammer, ExchangeItems and FlyBroom, and Tool1 and Tool2 are disabled. Test mode
	/// forces all 5; a count outside 0 to 5 leaves every slot untouched.
	/// </summary>
	void CheckTools()
	{
		Transform m_Tools = m_transform.FindChild("Tools");
		Tool1 = m_Tools.FindChild("Tool1").gameObject;
		Tool2 = m_Tools.FindChild("Tool2").gameObject;
		Tool3 = m_Tools.FindChild("Tool3").gameObject;
		Tool4 = m_Tools.FindChild("Tool4").gameObject;
		Tool5 = m_Tools.FindChild("Tool5").gameObject;
		// The guide position is 40 units above the rightmost slot, which holds a tool whenever at
		// least one is unlocked.
		LevelManager.Instance.m_toolGuidePos = Tool5.transform.position + Vector3.up * 40;
		int toollockNum = M_GameData.getToolUnlockNum();
		if (M_Functions.IsTestMod)
		{
			toollockNum = 5;
		}
		switch (toollockNum)
		{
			case 5:
				Tool1.GetComponent<ToolManager>().InitButtonTool(M_Tool_Type.Hammer);
				Tool2.GetComponent<ToolManager>().InitButtonTool(M_Tool_Type.ExchangeItems);
				Tool3.GetComponent<ToolManager>().InitButtonTool(M_Tool_Type.FlyBroom);
				Tool4.GetComponent<ToolManager>().InitButtonTool(M_Tool_Type.ResetAllItems);
				Tool5.GetComponent<ToolManager>().InitButtonTool(M_Tool_Type.MagicCap);
				break;
			case 4:
				Tool2.GetComponent<ToolManager>().InitButtonTool(M_Tool_Type.Hammer);
				Tool3.GetComponent<ToolManager>().InitButtonTool(M_Tool_Type.ExchangeItems);
				Tool4.GetComponent<ToolManager>().InitButtonTool(M_Tool_Type.FlyBroom);
				Tool5.GetComponent<ToolManager>().InitButtonTool(M_Tool_Type.ResetAllItems);
				Tool1.SetActive(false);
				break;
			case 3:
				Tool3.GetComponent<ToolManager>().InitButtonTool(M_Tool_Type.Hammer);
				Tool4.GetComponent<ToolManager>().InitButtonTool(M_Tool_Type.ExchangeItems);
				Tool5.GetComponent<ToolManager>().InitButtonTool(M_Tool_Type.FlyBroom);
				Tool1.SetActive(false);
				Tool2.SetActive(false);
				break;
			case 2:
				Tool4.GetComponent<ToolManager>().InitButtonTool(M_Tool_Type.Hammer);
				Tool5.GetComponent<ToolManager>().InitButtonTool(M_Tool_Type.ExchangeItems);
				Tool1.SetActive(false);
				Tool2.SetActive(false);
				Tool3.SetActive(false);
				break;
			case 1:
				Tool5.GetComponent<ToolManager>().InitButtonTool(M_Tool_Type.Hammer);
				Tool1.SetActive(false);
				Tool2.SetActive(false);
				Tool3.SetActive(false);
				Tool4.SetActive(false);
				break;
			case 0:
				Tool1.SetActive(false);
				Tool2.SetActive(false);
				Tool3.SetActive(false);
				Tool4.SetActive(false);
				Tool5.SetActive(false);
				break;
			default:
				break;
		}
	}
	// Update is called once per frame
	void Update () {
	
	}
	/// <summary>
	/// Hidden means rotated 180 degrees over 0.8 seconds and shown means back to 0; in a level, the
	/// collection display is moved to match.
	/// </summary>
	void CheckButtonsHide()
	{
		if(isHide)
		{
			m_buttons.DORotate(new Vector3(0,0,180),0.8f);
		}
		else
		{
			m_buttons.DORotate(Vector3.zero,0.8f);
		}
		if(isInLevel)
		{
			LevelManager.Instance.m_UIHeadManager.ChangeCollectionPos(isHide);
		}
	}
	/// <summary>
	/// On and off states are shown by making one of two images white and the other clear, not by
	/// swapping sprites.
	/// </summary>
	void CheckButtonState()
	{
		if(M_GameData.getIsMusicOpen())
		{
			MusicOff.color = Color.clear;
			MusicOn.color = Color.white;
			if(Application.loadedLevelName =="MapSence")
			{
                Glb<CommonCode.SndMgr>.Inst.changeBgm("map", true, true, false);
			}
			else
			{
				// During harvest the music is left unchanged; otherwise the parity of
				// MusicLoopTime picks between the game and bonus tracks.
				if(!M_GamePlay.Instance.isHarvest)
					if (M_Functions.MusicLoopTime % 2 == 0)
                    {
                        Glb<CommonCode.SndMgr>.Inst.changeBgm("game", true, true, false);
                    }
					else
                    {
                        Glb<CommonCode.SndMgr>.Inst.changeBgm("bonus", true, true, false);
                    }
			}
		}
		else
		{
			MusicOff.color = Color.white;
			MusicOn.color = Color.clear;
			if(Application.loadedLevelName =="MapSence")
            {
                Glb<CommonCode.SndMgr>.Inst.stopBgm(true);
            }
			else
            {
                Glb<CommonCode.SndMgr>.Inst.stopBgm(true);
            }
		}

		// Sound effects are muted by setting the sound volume to 0, not by stopping playback.
		if(M_GameData.getIsAudioOpen())
		{
			AudioOff.color = Color.clear;
			AudioOn.color = Color.white;
            Glb<CommonCode.SndMgr>.Inst.SndVol   = 1;
		}
		else
		{
			AudioOff.color = Color.white;
			AudioOn.color = Color.clear;
            Glb<CommonCode.SndMgr>.Inst.SndVol = 0;
		}
	}
	void addListener(GameObject m_obj)
	{
		EventTriggerListener.Get(m_obj).onClick = OnButtonClick;
	}
	void OnButtonClick(GameObject go)
	{
        Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._btnClick.loaded, -1, 1);
		if(go == mainMenu)
		{
			isHide = !isHide;
			CheckButtonsHide();
			// Outside the map scene each opening of the menu counts. On every second opening an
			// interstitial is shown if ads are enabled, and the counter resets either way.
			if(Application.loadedLevelName != "MapSence"&& !isHide)
			{
				Vals._menuClickTimes++;
				if(Vals._menuClickTimes==2)
				{
                    if (M_GameData.GetIsPlayAds())
                    {
                        Glb<Aux_UnityAndroid>.Inst.showAdInter("main");
                    }

                        Vals._menuClickTimes = 0;

				}
			}
		}
		else if(go == AudioButton)
		{
			// The setting is flipped in saved data first, then CheckButtonState reapplies images
			// and audio from that saved value.
			M_GameData.setIsAudioOpen(!M_GameData.getIsAudioOpen());
			CheckButtonState();
		}
		else if(go == MusicButton)
		{
			M_GameData.setIsMusicOpen(!M_GameData.getIsMusicOpen());
			CheckButtonState();
		}
		else if(go == QuitButton)
		{
			// On the map, quitting hides the banner ad, the icon ad and the map's ad frame, then
			// loads scene index 0; inside a level it instantiates ExitLevelCanvas instead.
			if(Application.loadedLevelName == "MapSence")
			{
                Glb<Aux_UnityAndroid>.Inst.showAdBanner(false,true);
                Glb<Aux_UnityAndroid>.Inst.showAdIcon(false);
                if (HeadInMap.Instance != null)
                {
                    HeadInMap.Instance._adIconFrame.SetActive(false);
                }
				Application.LoadLevel(0);

			}
			else{
				Instantiate(ExitLevelCanvas,Vector2.zero,Quaternion.identity);
			}
		}
	}
    public void ui_btnAdMore()
    {
        Glb<Aux_UnityAndroid>.Inst.showAdMore();
    }
    public void ui_btnTestWin()
    {
        LevelManager.Instance.EndLevel("Win", true);
    }
	/// <summary>
	/// Returns without a guide if no tool is unlocked or no unlocked tool has a count above 0.
	/// </summary>
	public void toolUseGuide()
	{
		int IHaveToolsCount = 0;
		int iToolUnlockNum = M_GameData.getToolUnlockNum();
		if (iToolUnlockNum < 1)
		{
			return;
		}

		// Index i follows unlock order, so ishaveToolCount[0] is Hammer, continuing up to
		// iToolUnlockNum.
		int[] ishaveToolCount = new int[5];
		for (int i = 0; i < iToolUnlockNum;i++)
		{
			switch(i)
			{
				case 0:
					ishaveToolCount[i] = M_GameData.getToolCount(M_Tool_Type.Hammer);
					break;
				case 1:
					ishaveToolCount[i] = M_GameData.getToolCount(M_Tool_Type.ExchangeItems);
					break;
				case 2:
					ishaveToolCount[i] = M_GameData.getToolCount(M_Tool_Type.FlyBroom);
					break;
				case 3:
					ishaveToolCount[i] = M_GameData.getToolCount(M_Tool_Type.ResetAllItems);
					break;
				case 4:
					ishaveToolCount[i] = M_GameData.getToolCount(M_Tool_Type.MagicCap);
					break;
				default:
					break;
			}
			IHaveToolsCount += ishaveToolCount[i];
		}
		if (IHaveToolsCount < 1)
		{
			return;
		}
		// A random value reduced modulo the unlock count picks a tool; if that tool has none, the
		// loop settles on the highest index that does.
		int m_index = M_Functions.RandomInt(120);
		if (ishaveToolCount[m_index % iToolUnlockNum] > 0)
		{
			m_index = m_index % iToolUnlockNum;
		}
		else
		{
			for (int i = 0; i < iToolUnlockNum; i++)
			{
				if (ishaveToolCount[i] > 0)
				{
					m_index = i;
				}
			}
		}
		GameObject guideTool = null;
		// Unlock index is shifted into a slot position the same way CheckTools places tools: with
		// 3 unlocked, index 0 (Hammer) gives 5 - 3 + 0 = 2, which is Tool3.
		switch (5 - iToolUnlockNum + m_index)
		{
			case 0:
				guideTool = Tool1;
				break;
			case 1:
				guideTool = Tool2;
				break;
			case 2:
				guideTool = Tool3;
				break;
			case 3:
				guideTool = Tool4;
				break;
			case 4:
				guideTool = Tool5;
				break;
			default:
				break;
		}
		if (guideTool != null)
		{
			guideTool.GetComponent<ToolManager>().GuideThisTool();
		}
	}
}
