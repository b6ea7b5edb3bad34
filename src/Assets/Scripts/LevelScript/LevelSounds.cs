/*
 * Plays level sounds from the Sounds/Audios resource folder: one-shot clips go through the shared
 * sound manager, and looping clips each get a new child object stored with a tag so StopTagAudio
 * can destroy it. Both play paths do nothing while audio is switched off in M_GameData.
 */
using UnityEngine;
using System.Collections;

//关卡的声音播放
public class LevelSounds : MonoBehaviour {
	public static LevelSounds Instance = null;

	// Use this for initialization
	public LevelSounds()
	{
		m_audios = new ArrayList();
		m_tagAudios = new ArrayList();
		m_PlayedAudios = new ArrayList();
	}

	void Awake()
	{
		// The last awakened instance replaces any earlier one.
		Instance = this;
	}


    ArrayList m_audios;

	ArrayList	m_tagAudios;

	ArrayList	m_PlayedAudios;
	
	//---------------------
	//播放音效
	//--------------------
	/// <summary>
	/// 播放音效
	/// </summary>
	/// <param name="Name">名字</param>
	/// 
	public void PlayAudio(string Name)
	{
		if(M_GameData.getIsAudioOpen())
		{
			AudioClip m_clip = Resources.Load("Sounds/Audios/"+Name)  as AudioClip;
			
			Glb<CommonCode.SndMgr>.Inst.playSnd(m_clip, -1f, 0.6f);
		}
	}
	//挂独立标签的可重复声音
	//---------------------
	//播放音效
	//--------------------
	public void PlayAudio(string Name,string tag)
	{
		if(M_GameData.getIsAudioOpen())
		{
			ArrayList m_temp = new ArrayList();
			
			GameObject m_newGameObject = new GameObject();
			
			m_newGameObject.transform.parent = transform;
			
			AudioClip m_clip = Resources.Load("Sounds/Audios/"+Name)  as AudioClip;
			
			AudioSource source = m_newGameObject.AddComponent<AudioSource>();
			source.clip = m_clip;
			source.loop = true;
			source.Play();
			
			
			m_temp.Add(tag);
			
			//源文件
			m_temp.Add(m_newGameObject);
			
			// Each entry is [tag, child GameObject], and StopTagAudio reads them by those indices.
			m_tagAudios.Add(m_temp);
		}
	}
	
	/// <summary>
	/// 关闭指定标签的声音
	/// </summary>
	/// <param name="tag">Tag.</param>
	public void StopTagAudio(string tag)
	{
		for(int i=0;i<m_tagAudios.Count;i++)
		{
			
			if(tag==(string)((ArrayList)m_tagAudios[i])[0])
			{
				//关闭音效
				Destroy(((GameObject)((ArrayList)m_tagAudios[i])[1]));
				//清空数据
				m_tagAudios.RemoveAt(i);
				// Only the first matching tag stops, so a tag played twice needs two calls.
				break;
			}
		}
	}
}
