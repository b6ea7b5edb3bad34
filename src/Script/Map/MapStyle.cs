/*
 * Per-map settings: cloud fade colour, cloud prefabs, horizontal offset range.
 */
using System;
using UnityEngine;

[Serializable]
public class MapStyle
{//每個地圖的設定

    public Color _cloudFadeColor;

    public GameObject[] _bgCloudPfbs;
    public GameObject[] _exCloudPfbs;
    public ValMinMax _exOffsetX;
}
