/*
 * Collects AudioSources from the Musics and Audios children at Start; PlayMapMusic_Bg plays the
 * first music source, so Start must run first.
 */
using UnityEngine;

//背景音乐与音效播放控制
public class SoundsManager : MonoBehaviour {
	AudioSource[] m_musics;
	AudioSource[] m_audios;

	string SenceName;

	// Use this for initialization
	void Start () {

		m_musics = transform.FindChild("Musics").GetComponents<AudioSource>();
		m_audios = transform.FindChild("Audios").GetComponents<AudioSource>();
		
		
		Debug.Log(m_musics.Length+""+m_audios.Length);
	}


	/// <summary>
	/// 播放地图背景音乐
	/// </summary>
	public void PlayMapMusic_Bg()
	{
		m_musics[0].Play();
	}
}
