/*
 * Handles the exit-level dialog. Whichever button is clicked first sets isEnd, and from then on
 * both buttons do nothing. Close replays the out tweens. Exit creates a loading canvas and gives
 * it this manager, so the loader can later call LoadLevelSence to load MapSence asynchronously.
 */
using UnityEngine;
using System.Collections;
using CC;

public class ExitLevelManager : MonoBehaviour {

	private AsyncOperation async; // withen you can get the process.

	void Start ()
	{
	
	}


    bool isEnd = false;
    [SerializeField] CommonCode.Tween[] _out;
    public void ui_btnClose() // close 按钮
    {
        if (isEnd) return;
        LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.UI_PushButton);

        isEnd = true;

        foreach (var item in _out)
        {
            item.replay();
        }
    }

    public void ui_btnExit() // exit 按钮
    {
        if (isEnd) return;
        LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.UI_PushButton);

        isEnd = true;

		loadLevel();
	}
	private void loadLevel()
	{ // have to use loading
		GameObject mloading=(GameObject)Instantiate (M_GamePlay.Instance.LoadingCanvas, Vector2.zero, Quaternion.identity);
		mloading.GetComponent<LoadingManager>().startLoading(M_LoadingSence.LoadingExitLevel,M_Functions.RandomLoading);
		// Set after startLoading, and the loader uses it to call LoadLevelSence.
		mloading.GetComponent<LoadingManager>().m_exitLevelManager = this;
	}
	public void LoadLevelSence()
	{
		StartCoroutine(loadSence());
	}
	private IEnumerator loadSence()
	{
		async = Application.LoadLevelAsync("MapSence");
		yield return async;
	}


    public void ui_destroy() // 销毁本脚本所附着的游戏物体
    {
        // Removes the whole dialog object, not just this script.
        Destroy(gameObject);
    }
}
