//Plays sound effects and the background music (Resources/Sounds/Musics/<name>), fading the music in and out.
using UnityEngine;

namespace CommonCode
{
	public class SndMgr : MonoBehaviour
	{
		const string BgmPath = "Sounds/Musics/";
		const float FadeTime = 0.5f;

		AudioSource _bgm;
		AudioSource _snd;
		string _bgmName;
		float _bgmVol;

		void Awake()
		{
			_bgm = gameObject.AddComponent<AudioSource>();
			_snd = gameObject.AddComponent<AudioSource>();
			// Only effects follow the saved audio setting; music volume is set by changeBgm and
			// stopBgm.
			SndVol = M_GameData.getIsAudioOpen() ? 1 : 0;
		}

		void Update()
		{
			if (_bgm.volume == _bgmVol) return;
			// The step is deltaTime / FadeTime, so a full fade from 1 to 0 takes half a second;
			// reaching 0 stops the music.
			_bgm.volume = Mathf.MoveTowards(_bgm.volume, _bgmVol, Time.deltaTime / FadeTime);
			if (_bgm.volume == 0f) _bgm.Stop();
		}

		public float SndVol
		{
			get { return _snd.volume; }
			set { _snd.volume = value; }
		}

		public void playSnd(AudioClip clip, float vol = -1f, float scale = 1f)
		{
			// A negative vol means full volume, e.g. playSnd(clip, -1, 0.5f) plays at 0.5.
			_snd.PlayOneShot(clip, (vol < 0f ? 1f : vol) * scale);
		}

		public void changeBgm(string name, bool loop = true, bool fade = true, bool restart = true)
		{
			// With restart false, asking for the track already playing leaves it running.
			if (!restart && name == _bgmName) return;
			_bgmName = name;
			_bgm.Stop();
			_bgm.clip = Resources.Load<AudioClip>(BgmPath + name);
			_bgm.loop = loop;
			_bgmVol = 1f;
			_bgm.volume = fade ? 0f : _bgmVol;
			_bgm.Play();
		}

		public void stopBgm(bool fade = true)
		{
			_bgmName = null;
			_bgmVol = 0f;
			// When fading, Update lowers the volume and stops the source once it reaches 0.
			if (fade) return;
			_bgm.volume = 0f;
			_bgm.Stop();
		}
	}
}
