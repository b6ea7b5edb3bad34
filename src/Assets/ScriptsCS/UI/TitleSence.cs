/*
 * Runs the title screen. Awake sets the frame rate and logging outside the Windows editor, then
 * prepares game data. Start hides the play button until the cover Spine animation reaches the end
 * of an entry named "RC". At that point it loops "XH", shows the button, and shows or cancels an
 * ad. Clicking play creates LoadingCanvas and gives the LoadingManager a reference to this
 * manager. The public LoadLevelSence then loads "MapSence" asynchronously.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Spine;

public class TilteManager : MonoBehaviour {

	/// <summary>
	/// Static, so it keeps its value across reloads of this scene, and exInit runs only on the
	/// first Start in a process.
	/// </summary>
	private static bool _isOpenGame = true;
	private GameObject m_PlayButton;
	private Transform m_transform;
	private AsyncOperation async;

	public GameObject LoadingCanvas;
	bool isFBLogined;
	Text fbButtonText;

	// Use this for initialization
	void Awake () {
		Aux_UnityAndroid m_aux = Glb<Aux_UnityAndroid>.Inst;


		if (Application.platform != RuntimePlatform.WindowsEditor) {
			Application.targetFrameRate = M_Functions.targetFrameRate;
			Debug.logger.logEnabled = false;
		}

		PoolMaster.GetInstance ();
		M_GameData.SetWinLevel (0);
		M_GameData.CheckFirstPlay ();
	}

	void Start () {
		M_GameData.CheckUnlockTools ();

		m_transform = transform.FindChild ("Scaler");

		m_PlayButton = m_transform.FindChild ("PlayButton").gameObject;

		addListener (m_PlayButton);

		m_PlayButton.SetActive (false);

		GameSDKManager.GetInstance ();
		MetaUnity.GetInstance ().invokeMeta (2097153, string.Empty);

		MetaUnity.GetInstance ().invokeMeta (5, string.Empty);
		MetaUnity.GetInstance ().invokeMeta (3145729, string.Empty);
		MetaUnity.GetInstance ().invokeMeta (4194306, string.Empty);
		MetaUnity.GetInstance ().invokeMeta (5242881, string.Empty);

		// Subscribes before the animation can finish, so the end of "RC" is not missed.
		m_coverAnim.state.End += state_End;

		// Integer division maps the last level to a map index; last level 30 gives (38)/20+1 = 2.
		// The lock map is only ever raised here, never lowered.
		if ((M_GameData.getLastLevel() + 8) / 20 + 1 > M_GameData.GetLockMap()) {
			M_GameData.SetLockMap(((M_GameData.getLastLevel() + 8) / 20 + 1));
		}

		if (_isOpenGame) {
			_isOpenGame = false;
			exInit();
		}


		if (M_GameData.getIsMusicOpen ()) {
			Glb<CommonCode.SndMgr>.Inst.changeBgm("map", true, true, false);
		}
	}
	void state_End(Spine.AnimationState state, int trackIndex) {
		if (state.GetCurrent (trackIndex).ToString () == "RC") {
			state.SetAnimation(2, "XH", true);
			m_PlayButton.SetActive (true);
			if (M_GameData.GetIsPlayAds()) {
				Glb<Aux_UnityAndroid>.Inst.showAdSelf();
			} else {
				Glb<Aux_UnityAndroid>.Inst.cancelAdInterHome();
			}
		}
	}
	void exInit() {
		if (M_GameData.getLastLevel() <= 1) {
			Glb<Aux_UnityAndroid>.Inst.umengPlayerLevel(1);
		}
	}

	[SerializeField]
	private SkeletonAnimation m_coverAnim;

	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown (KeyCode.Escape)) {
			Glb<Aux_UnityAndroid>.Inst.appExit();
		}
	}

	void addListener (GameObject m_obj) {
		EventTriggerListener.Get (m_obj).onClick = OnButtonClick;
	}
	bool isEnd;
	/// <summary>
	/// isEnd makes the play button load the level only once, even if it is clicked repeatedly.
	/// </summary>
	void OnButtonClick(GameObject go) {
		if (isEnd)
			return;

        Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._btnClick.loaded);
		if (go == m_PlayButton) {
            loadLevel();
            isEnd = true;
            Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._Voice_Haha.loaded);
		}
	}

	void loadLevel() {
		GameObject loadingObj = (GameObject)Instantiate(LoadingCanvas, Vector2.zero, Quaternion.identity);
		loadingObj.GetComponent<LoadingManager>().startLoading(M_LoadingSence.LoadingTitle, M_Functions.RandomLoading);
		
		// Stores this manager on the LoadingManager so the loader can reach LoadLevelSence.
		loadingObj.GetComponent<LoadingManager>().m_titleManager = this;
	}

	public void LoadLevelSence()
	{
		StartCoroutine(loadSence());
	}
	
	IEnumerator loadSence() {
		async = Application.LoadLevelAsync("MapSence");
		yield return async;
	}
}
