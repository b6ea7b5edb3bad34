/*
 * Fades a background and a curtain Graphic while the scroll position is inside [from, to). Over
 * the first half of rChangeDis both fade in and move to the top of their siblings, in the middle
 * both are opaque, and over the last half only the curtain fades out. rBorder exposes where that
 * fade-out begins.
 */
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;
using System;

[Serializable]
public class MapStyle_Fade
{
    Graphic _bg;
    Graphic _curtain;
    float _from;
    float _to;
    float _fadeInEnd;
    float _fadeOutStart;

    Color _bgColor = new Color(1f, 1f, 1f, 1f);
    Color _curtainColor = new Color(1f, 1f, 1f, 1f);

    public MapStyle_Fade(Graphic bg, Graphic curtain, float from, float to)
    {
        _bg = bg;
        _curtain = curtain;
        _from = from;
        _to = to;
        _fadeInEnd = _from + MapsManager.rChangeDis * 0.5f;
        _fadeOutStart = _to - MapsManager.rChangeDis * 0.5f;
    }
    public float rBorder { get { return _fadeOutStart; } }
    public bool isActive(float scrollY)
    {
        if (scrollY < _from || scrollY >= _to)
        {
            return false;
        }
        return true;
    }
    public Graphic rBg { get { return _bg; } }
    public Graphic rCurtain { get { return _curtain; } }
    public void update(float scrollY)
    {

        if (!isActive(scrollY))
        {
            return;
        }

        //update color
        float alpha = 0;

        // Example: from 0, to 1000 and rChangeDis 200 give fadeInEnd 100 and fadeOutStart 900.
        // scrollY 50 sets both alphas to 0.5, while scrollY 950 keeps the background at 1 and the
        // curtain at 0.5.
        if (scrollY < _fadeInEnd)
        {
            alpha = (scrollY - _from) / (MapsManager.rChangeDis * 0.5f);

            _bg.transform.SetAsLastSibling();
            _curtain.transform.SetAsLastSibling();

            _bgColor.a = alpha;
            _curtainColor.a = alpha;

            _bg.color = _bgColor;
            _curtain.color = _curtainColor;
        }
        else if (scrollY > _fadeOutStart)
        {
            _bgColor.a = 1;
            _curtainColor.a = 1 - (scrollY - _fadeOutStart) / (MapsManager.rChangeDis * 0.5f);


            _bg.color = _bgColor;

            _curtain.color = _curtainColor;
        }
        else
        {
            _bgColor.a = 1;
            _curtainColor.a = 1;

            _bg.color = _bgColor;
            _curtain.color = _curtainColor;
        }
    }
}
