//The game's design settings, one component kept across scenes.
using UnityEngine;

public class Vals : MonoBehaviour
{
	public static Vals Inst
	{
		// Glb creates the object with AddComponent, so on that path the field initializers below
		// are the values in use.
		get { return Glb<Vals>.Inst; }
	}

	/// <summary>
	/// Static, so these counts are shared and not part of the component's settings.
	/// </summary>
	public static int _menuClickTimes;
	public static int _playTimes;

	public int _totalLevelCount = 60;
	public bool _clearSave = false;

	public int _giftStartLevel = 4;
	public int _giftGoldLevel = 6;
	public int _spOfferLevel = 8;
	/// <summary>
	/// Each pack's _level is how many stars it waits for before it opens.
	/// </summary>
	public AdsGiftPack[] _adsGiftPacks = new AdsGiftPack[]
	{
		new AdsGiftPack { _level = 10 },
		new AdsGiftPack { _level = 15 },
		new AdsGiftPack { _level = 20 }
	};

	public int _adVideoMax = 10;
	public float _adsVideoAwardDelay = 2f;
	public Rect _adIconRect = new Rect(0f, 0f, 150f, 150f);

	public float _changeSceneAniScale = 1.2f;
	public float _initStepOffect = 50f;
	public float _mapScrollSpeed = 1f;
	public float _mapCloudDis = 1200f;
	public float _mapCloudRandX = 100f;
	public float _mapCloudRandImgRate = 0.5f;
	public float _mapCloudPosCurve = 1f;
	public ValMinMax _mapCloudBackRange = new ValMinMax(400f, 1400f);
	public ValMinMax _mapImgScale = new ValMinMax(0.6f, 1f);
	public ValMinMax _mapImgScaleRange = new ValMinMax(0f, 2800f);
	public AnimationCurve _mapImgCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
	public AnimationCurve _mapCloudFadeCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
	public PrefabRef _lockClouds = new PrefabRef("Map/LockClouds");

	public float _maxEndLightlingTime = 3f;
	/// <summary>
	/// Seven entries in the order of M_ItemColor 0..6: white for Color_Null, then green, yellow,
	/// blue, red, violet, orange.
	/// </summary>
	public Color[] _floatScoreColors = new Color[]
	{
		new Color(1f, 1f, 1f),
		new Color(0.2f, 0.9f, 0.2f),
		new Color(1f, 0.9f, 0.1f),
		new Color(0.2f, 0.5f, 1f),
		new Color(1f, 0.2f, 0.2f),
		new Color(0.7f, 0.3f, 1f),
		new Color(1f, 0.5f, 0.1f)
	};
	/// <summary>
	/// Nine entries, one for each M_ItemColor from Color_Null to Color_SnowMan.
	/// </summary>
	public BatSprCfg[] _batSprCfgs = new BatSprCfg[]
	{
		new BatSprCfg(), new BatSprCfg(), new BatSprCfg(),
		new BatSprCfg(), new BatSprCfg(), new BatSprCfg(),
		new BatSprCfg(), new BatSprCfg(), new BatSprCfg()
	};
	public Sprite[] _bookSpr = new Sprite[3];
	public GameObject _fxIceCrash;

	public SndList _sndList = new SndList();

	public BatSprCfg getBatSprCfg(M_ItemColor color)
	{
		// There is no range check: a dragon, special or magic-bottle colour (9 and above) throws
		// IndexOutOfRangeException.
		return _batSprCfgs[(int)color];
	}
}
