//The game's sound effects, under Resources/Sounds/Audios.
[System.Serializable]
public class SndList
{
	/// <summary>
	/// Each entry holds only a path under Resources; its clip is loaded on the first read of loaded
	/// and then kept, so clips never played are never loaded.
	/// </summary>
	public AudioRef _GetItemReward = new AudioRef("Sounds/Audios/GetItemReward");
	public AudioRef _Voice_CollectJungle = new AudioRef("Sounds/Audios/Voice_CollectJungle");
	public AudioRef _Voice_Haha = new AudioRef("Sounds/Audios/Voice_Haha");
	public AudioRef _Voice_OpenGift = new AudioRef("Sounds/Audios/Voice_OpenGift");
	/// <summary>
	/// This field plays the UI_PushButton clip, not a file named after the field.
	/// </summary>
	public AudioRef _btnClick = new AudioRef("Sounds/Audios/UI_PushButton");
	public AudioRef _candyShow = new AudioRef("Sounds/Audios/candyShow");
	public AudioRef _candySwitch = new AudioRef("Sounds/Audios/candySwitch");
	public AudioRef _levelEnd = new AudioRef("Sounds/Audios/levelEnd");
	public AudioRef _sndAlien = new AudioRef("Sounds/Audios/sndAlien");
	public AudioRef _sndFlyGold = new AudioRef("Sounds/Audios/sndFlyGold");
	public AudioRef _sndHammer = new AudioRef("Sounds/Audios/sndHammer");
	public AudioRef _sndMagicRod = new AudioRef("Sounds/Audios/sndMagicRod");
	public AudioRef _sndStarGet = new AudioRef("Sounds/Audios/sndStarGet");
	public AudioRef _sndThrowGold = new AudioRef("Sounds/Audios/sndThrowGold");
	public AudioRef _uiLevelEnd = new AudioRef("Sounds/Audios/uiLevelEnd");
	public AudioRef _uiPopupEnd = new AudioRef("Sounds/Audios/uiPopupEnd");
	public AudioRef _uiPopupShow = new AudioRef("Sounds/Audios/uiPopupShow");
}
