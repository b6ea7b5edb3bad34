/*
 * Stores per-level scores in PlayerPrefs under "Score" plus the level number, counts combos, and
 * spawns evaluation and star prefabs from m_evaluates. Awake publishes the static Instance. Start
 * loads 200 saved scores into an array. SetScore and GetScore go straight to PlayerPrefs, so
 * SetScore does not update that array.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour {
	// Use this for initialization
	void Start () {

        scores = new int[LevelCount];
        InitScores();

    }

	string scoreHead = "Score";
	int LevelCount = 200;
	public GameObject[] m_evaluates;

	int[] scores;
	int Combos;


	/// <summary>
	/// 初始化所有智力分数
	/// </summary>
	void InitScores()
	{
        for (int i = 0; i < LevelCount; ++i)
        {
            // For example, level 7 reads the key "Score7", and an unsaved level reads 0.
            scores[i] = PlayerPrefs.GetInt((scoreHead + i).ToString(), 0);


        }
    }

    /// <summary>
    /// 设置智力，仅仅在游戏界面内调用，其它场景不走进这段代码
    /// </summary>
    /// <param name="Level"></param>
    /// <param name="Score"></param>
    public void SetScore(int Level, int Score)
	{

        PlayerPrefs.SetInt((scoreHead + Level).ToString(), Score);
    }

    /// <summary>
    /// 获取智力
    /// </summary>
    /// <param name="Level"></param>
    /// <returns></returns>
    public int GetScore(int Level)
    {
        return PlayerPrefs.GetInt((scoreHead + Level).ToString(), 0);
    }


	public void resetCombos()
	{
		Combos = 0;
	}
	public void addCombos()
	{
		Combos++;
	}
	/// <summary>
	/// 当前连击数评价
	/// </summary>
	public void evaluateCombos()
	{
		//当前等级
		int grade = 0;
		// Fewer than 15 combos gives no evaluation, 15 to 19 gives grade 1, and 20 or more gives
		// grade 2.
		if(Combos<15)
		{
			return;
		}


		else if (Combos<20)
		{
			grade = 1 ;
		}
		else
		{
			grade = 2;
		}


		// Grade 1 uses m_evaluates[0] and grade 2 uses m_evaluates[1]. The star methods use
		// indices 3 and 4, so the array needs at least five entries.
		GameObject m_temp = Instantiate(m_evaluates[grade-1],new Vector2(0,300),Quaternion.identity) as GameObject;

		//播放音效
		LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Voice_Judge+grade);
	}

	/// <summary>
	/// 获得一枚星星 可以获得多个
	/// </summary>
	public GameObject LightingAUIStar(Vector2 m_pos,Quaternion m_rot)
	{
		//生成一颗星星
		return Instantiate(m_evaluates[3],m_pos,m_rot) as GameObject;
	}
	/// <summary>
	/// 获胜时跳出一枚星星
	/// </summary>
	public GameObject LightingAVictoryStar(Vector2 m_pos,Quaternion m_rot)
	{
		//生成一颗星星
		return Instantiate(m_evaluates[4],m_pos,m_rot) as GameObject;
	}


	public static ScoreManager Instance = null;
	void Awake()
	{
		// Whichever ScoreManager wakes last becomes the shared Instance.
		Instance = this;
	}
}
