/*
 * Moves a Spine-animated marker across the map and tints it through the "_cColor" property of its
 * material. coJumpToPos moves and scales the marker with linear tweens over the duration minus
 * 0.233 s. Meanwhile it steps the colour toward the target each frame, then waits about 0.233 s
 * and snaps to the target position. Once a last stand is set and MapsManager._inst exists, Update
 * copies that cloud's current colour every frame.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;




public class Map_GiftJoker : MonoBehaviour
{
    [SerializeField]
    private SkeletonAnimation _ani;

    private Transform _trans;
    private MeshRenderer _render;


    /// <summary>
    /// Static and shared by all instances; -1 means not yet computed, so only the first Awake sets
    /// it to the reciprocal of the scale range.
    /// </summary>
    private static double _calFactor = -1;
    private Map_BgCloud _lastStand;

    void Awake()
    {
        if ( _ani == null ) _ani = GetComponent<SkeletonAnimation>();

        _trans = transform;
        _render = GetComponent<MeshRenderer>();

        if ( _calFactor < 0 ) _calFactor = 1f / Vals.Inst._mapImgScaleRange.Dis;
    }


    public Transform rTrans { get { return _trans; } }
    public Spine.AnimationState rState { get { return _ani.state; } }



    public IEnumerator coJumpToPos(Vector3 targetPos, float duration, float scaleVal, Color fadeColor)
    {
        float jumpTime = duration - 0.233f;

        transform.DOMove(targetPos, jumpTime).SetEase(Ease.Linear);
        // Makes the target relative to the minimum map image scale, e.g. 0.8 with a minimum of 0.5
        // gives 1.6.
        scaleVal = scaleVal / Vals.Inst._mapImgScale._min;
        Vector3 scale = new Vector3 (scaleVal, scaleVal, 1);
        transform.DOScale(scale, jumpTime).SetEase(Ease.Linear);


        Color curColor = _render.material.GetColor("_cColor");
        // Colour change per second; each frame adds this times deltaTime.
        Color colorDis = (fadeColor - curColor) / jumpTime;
        while (jumpTime > 0)
        {
            curColor += colorDis * Time.deltaTime;
            wColor = curColor;

            jumpTime -= Time.deltaTime;
            yield return null;
        }

        // Sets the exact target, since the summed frame steps rarely land on it.
        wColor = fadeColor;


        yield return new WaitForSeconds(0.2333f);
        _trans.position = targetPos;
    }


    public Map_BgCloud wLastStand { set { _lastStand = value; } }
    public Color wColor { set { _render.material.SetColor("_cColor", value); } }

    void Update()
    {
        if ( MapsManager._inst == null) return;
        if ( _lastStand != null ) wColor = _lastStand.rCurColor;
    }
}
