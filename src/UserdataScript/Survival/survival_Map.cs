/*
 * Places and fades background clouds on a vertically scrolling map. After Awake caches colors and
 * shared factors, SetStartPos must record the resting position and mesh renderers, and
 * initMapStyle must supply the fade color, before CheckActive is called. On each call, CheckActive
 * reads the map scroll, hides the cloud outside a fixed band, and otherwise moves it along a
 * curved path. It also scales the cloud and blends its colors toward the style's fade color
 * according to its distance from the view. initRandImg can decorate random anchor points with
 * sprites drawn from RandSpr entries.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Security.Cryptography;
using System.Collections.Generic;

/// <summary>
/// One decoration choice: a sprite, plus random ranges for rotation and size multiplier and a
/// maximum ± position jitter per axis.
/// </summary>
[Serializable]
public class RandSpr
{
    public Sprite _spr;
    public ValMinMax _rot = new ValMinMax(0, 0);
    public ValMinMax _size = new ValMinMax(1, 1);
    public Vector2 _offset;
}

/// <summary>
/// A single cloud whose layout is derived from its start position relative to the current map
/// scroll.
/// </summary>
public class Map_BgCloud : MonoBehaviour
{
    [SerializeField]
    private Transform[] _attachPt;

    [SerializeField]
    private float _cloudHeight;

    [SerializeField]
    private Transform[] _randImgPt;

    [SerializeField]
    private RandSpr[] _randSpr;


    /// <summary>
    /// Static and set once through the -1 sentinel, so every cloud shares the factors computed from
    /// Vals in the first Awake.
    /// </summary>
    private static double _calFactor = -1;
    private static double _posCalFactor = -1;
    private static double _posXCalFactor = -1;
    private static double _posXEndFactor = -1;


    private Transform _trans;

    private Vector3 _startPos;
    private MapStyle _mapStyle;

    private GameObject _gameObject;
    private MeshRenderer[] _renderList;


	/// <summary>
	/// Optional extra multiplier; values of 0 or below leave the computed scale untouched.
	/// </summary>
	[SerializeField]
	private float _baseScale = -1;
    private Vector3 _rScale = new Vector3(1,1,1);
    private Vector3 _rPos;


    Graphic[] _guiComps;
    Color[] _guiCompOriColors;
    /// <summary>
    /// The last applied fade; -1 ensures the first fadeColorByDis call always repaints.
    /// </summary>
    float _fadeFactor = -1;


    void Awake()
    {
        _gameObject = gameObject;
        _trans = transform;

        // These factors are reciprocals, so that CheckActive can multiply instead of divide.
        if ( _calFactor < 0 ) _calFactor = 1f / Vals.Inst._mapImgScaleRange.Dis;
        if ( _posCalFactor < 0 ) _posCalFactor = 1d / 2800d;
        if ( _posXCalFactor < 0 ) _posXCalFactor = 1f / Vals.Inst._mapCloudBackRange.Dis;
        if ( _posXEndFactor < 0 ) _posXEndFactor = 1f / Vals.Inst._mapCloudBackRange._min;

        _guiComps = GetComponentsInChildren<Graphic>();
        _guiCompOriColors = new Color[_guiComps.Length];
        for ( int i = 0; i < _guiCompOriColors.Length; i++ )
        {
            _guiCompOriColors[i] = _guiComps[i].color;
        }
    }


    ///////////////////////////////////////////////////////////////
    public void SetStartPos()
    {
        // CheckActive measures everything from this position, so the call must come after the
        // cloud is placed on the map.
        _startPos = _trans.localPosition;
        _renderList = GetComponentsInChildren<MeshRenderer>();
    }


    ///////////////////////////////////////////////////////////////
    public Vector3 rJumpPos { get { return _trans.position; } }


    public Transform getAttachPt(int index)
    {
        if (index < 0 || index > _attachPt.Length-1) return null;
        return _attachPt[index];
    }

    public int getAttachPtCount()
    {
        return _attachPt.Length;
    }


    public float getHeightHalf()
    {
        return _cloudHeight * 0.5f;
    }



    /// <summary>
    /// Each pass adds a decoration with probability _mapCloudRandImgRate, and randImgPt is expected
    /// to hold RectTransforms.
    /// </summary>
    public void initRandImg()
    {
        if (_randImgPt.Length == 0) return;
        if (_randSpr.Length == 0) return;

        var randPtList = new List<Transform>( _randImgPt );

        for ( int i=0; i<_randImgPt.Length; ++i )
        {
            float rand = UnityEngine.Random.Range(0f, 1f);
            if ( rand >= Vals.Inst._mapCloudRandImgRate ) continue;

            // The chosen point is removed, so no point gets two images; since the loop runs once
            // per point, the list never empties before the last pick.
            Transform imgPt = randPtList.randGet();
            randPtList.Remove(imgPt);

            bool lessThanZero = (imgPt.localPosition.x < 0);
            RandSpr randSpr = _randSpr.randGet();
            UnityEngine.UI.Image img = imgPt.gameObject.AddComponent<UnityEngine.UI.Image>();
            img.sprite = randSpr._spr;
            img.SetNativeSize();
            img.raycastTarget = false;

            RectTransform imgRect = imgPt as RectTransform;
            // The size is doubled from the native sprite size, then scaled by the random size
            // factor.
            Vector2 size = imgRect.sizeDelta * 2;

            imgRect.localPosition += new Vector3(UnityEngine.Random.Range(-randSpr._offset.x, randSpr._offset.x), UnityEngine.Random.Range(-randSpr._offset.y, randSpr._offset.y));
            float angle = randSpr._rot.RandVal;
            // Points on the left (negative x) are mirrored, with the angle negated and the x scale
            // flipped, so decorations are symmetric around the center.
            if (lessThanZero) angle = -angle;
            imgRect.localEulerAngles += new Vector3(0, 0, angle);
            imgRect.sizeDelta = size * randSpr._size.RandVal;

            if ( lessThanZero )
            {
                Vector3 scale = imgPt.localScale;
                scale.x = -scale.x;
                imgPt.localScale = scale;
            }
        }
    }

    public void initMapStyle(MapStyle style, int sortOrder)
    {
        _mapStyle = style;
        // A negative sortOrder stores only the style and leaves the canvas settings unchanged.
        if ( sortOrder < 0 ) return;

        Canvas canvas = GetComponent<Canvas>();
        canvas.worldCamera = Camera.main;
        canvas.overrideSorting = true;
        canvas.sortingOrder = sortOrder;
    }




    public void CheckActive()
    {
        double scrollY = MapsManager._inst.getScrollY();
        // Outside the band where startY minus scrollY is between -200 and 1800, the cloud is
        // deactivated and skipped.
        double fixedScrollY = scrollY + 2800;

        double disToCenter = _startPos.y - fixedScrollY;
        if (disToCenter > -1000 || disToCenter < -3000)
        {
            if (_gameObject.activeInHierarchy) gameObject.SetActive(false);
            return;
        }

		if (!_gameObject.activeInHierarchy) gameObject.SetActive(true);

        disToCenter = -disToCenter;
        double posYFactor = disToCenter * _posCalFactor;
        // The distance, 1000 to 3000, is normalized by 2800 and bent by the curve exponent; with
        // an exponent of 1 and startY 800 above the scroll, the base is about 0.714 and y becomes
        // scrollY + 672.
        double posYBase = Mathf.Pow((float)posYFactor, Vals.Inst._mapCloudPosCurve);

        _rPos.y = (float)fixedScrollY - 128 - (float)(2800 * posYBase);

        double cloudY_to_CameraY = _rPos.y - scrollY;

        // Far above the back range, x is just the start x scaled by the same base, so clouds drift
        // toward center as they descend.
        if (cloudY_to_CameraY > Vals.Inst._mapCloudBackRange._max) 
        { 
            _rPos.x = (float)(_startPos.x * posYBase); 
        }

        else if (cloudY_to_CameraY > Vals.Inst._mapCloudBackRange._min) 
        {
            double fixedX = _startPos.x * posYBase;
            // val is 1 at the range's _min and falls as the distance rises; x = fixedX * (1 -
            // val^1.2), which reaches 0 at _min.
            double val = 1 - (cloudY_to_CameraY - Vals.Inst._mapCloudBackRange._min) * _posXCalFactor;

            double backDelta = Mathf.Pow((float)val, 1.2f);
            _rPos.x = (float)(fixedX - fixedX * backDelta);
        }

        else 
        {
            double fixedX = _startPos.x * posYBase;
            fixedX *= 0.2;
            double val = cloudY_to_CameraY * _posXEndFactor;
            double pos_x_deltaX = Mathf.Pow((float)val, 2);
            // x = fixedX * (val^2 - 1), which is 0 at _min and -0.2 * fixedX at distance 0, so the
            // cloud crosses slightly to the opposite side near the view.
            _rPos.x = (float)(-fixedX + fixedX*pos_x_deltaX);
        }

        // Depth follows height, so lower clouds sort in front.
        _rPos.z = _rPos.y * 0.001f;


        _trans.localPosition = _rPos;







        scrollY += Vals.Inst._mapImgScaleRange._min;
        double factorY = ( _startPos.y - scrollY ) * _calFactor;
        // The scale/fade factor is the start height above scrollY + _mapImgScaleRange._min, scaled
        // by _calFactor and clamped to 0..1.
        factorY = Mathf.Clamp( (float)factorY, 0, 1 );


        ValMinMax randRange = Vals.Inst._mapImgScale;
        var scaleBaseVal = Vals.Inst._mapImgCurve.Evaluate((float)factorY);
        // Maps the curve output into the _mapImgScale range; the same factorY also drives the
        // fade.
        float val_scaleY = randRange._min + randRange.Dis * scaleBaseVal;
        _rScale.x = val_scaleY;
        _rScale.y = val_scaleY;


        var fadeBaseVal = Vals.Inst._mapCloudFadeCurve.Evaluate((float)factorY);
        fadeColorByDis(fadeBaseVal);


		if ( _baseScale > 0 )
		{
			_rScale.x *= _baseScale;
			_rScale.y *= _baseScale;
		}

        _trans.localScale = _rScale;
    }








    /// <summary>
    /// Blends toward _mapStyle's fade color by disFactor, 0 meaning original colors and 1 meaning
    /// fully the fade color.
    /// </summary>
    private void fadeColorByDis(float disFactor)
    {
        // Gathers the graphics if Awake has not filled the cache.
        if ( _guiComps == null )
        {
            _guiComps = GetComponentsInChildren<Graphic>();
            _guiCompOriColors = new Color[_guiComps.Length];
            for ( int i = 0; i < _guiCompOriColors.Length; i++ )
            {
                _guiCompOriColors[i] = _guiComps[i].color;
            }
        }

        disFactor = Mathf.Clamp(disFactor, 0f, 1f);
        // Returns early when there are no Graphics or the factor is unchanged; in either case the
        // mesh renderers are not updated either.
        if ( _guiComps.Length == 0 || _fadeFactor == disFactor) return;
        _fadeFactor = disFactor;


        for (int i=0; i<_guiComps.Length; ++i)
        {
            var comp = _guiComps[i];
            // Graphics tagged NoFade keep their color.
            if (comp.tag.Equals("NoFade")) continue;

            // Always blends from the color cached at start, so repeated fades do not compound.
            Color newColor = _guiCompOriColors[i] * (1 - disFactor) + _mapStyle._cloudFadeColor * disFactor;
            comp.color = newColor;
        }



        if (_renderList != null && _renderList.Length > 0)
        {
            for (int i=0; i<_renderList.Length; ++i)
            {
                var render = _renderList[i];
                Color newColor = Color.white * (1 - disFactor) + _mapStyle._cloudFadeColor * disFactor;

                // Reading .material gives each renderer its own material instance before the
                // shader color is set.
                render.material.SetColor("_cColor", newColor);
            }
        }
    }

    /// <summary>
    /// Color of the first cached Graphic, reflecting the current fade.
    /// </summary>
    public Color rCurColor { get { return _guiComps[0].color; } }




    /// <summary>
    /// Same effect as the GameObject extension, applied to this cloud's direct children.
    /// </summary>
    public void setChildrenActive(bool b)
    {
        int childCount = _trans.childCount;
        for ( int i=0; i<childCount; ++i )
        {
            var child = _trans.GetChild(i);
            if ( child.gameObject.activeSelf == b ) continue;

            child.gameObject.SetActive(b);
        }
	}
}
