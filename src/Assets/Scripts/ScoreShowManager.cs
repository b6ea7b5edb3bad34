/*
 * Pops up a floating score number and returns it to the pool when its animation is done. Start
 * animates the root when it is a "ScoreShow(Clone)" copy, and its "Score" child otherwise.
 * setScore recolors the fade tweens and writes the number, but does nothing on such a copy.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ScoreShowManager : MonoBehaviour {

    private GameObject m_go;
    private GameObject m_goP;
    private Transform m_transform;
    [SerializeField]
    private CommonCode.TweenColor_uGui _tween;
    [SerializeField]
    private CommonCode.TweenColor_uGui _tweenOut;
    void Start () {
        m_goP = this.gameObject; 
        if(this.gameObject.name == "ScoreShow(Clone)")
        {
            m_go = this.gameObject;
        }
        else
        {
            m_go = transform.FindChild("Score").gameObject;
        }
        m_transform = transform;
        ShowScore();
    }

    /// <summary>
    /// Each endpoint of both color tweens goes through Common_Expand.parseWithoutA with baseColor
    /// before the tween replays.
    /// </summary>
    public void setScore(int Count, Color baseColor = default(Color)) {
        if (this.gameObject.name == "ScoreShow(Clone)")
        {
            return;
        }
        Color fromTo = _tween.rwFrom;
        Color toTo = _tween.rwTo;
        Common_Expand.parseWithoutA(baseColor, ref fromTo);
        Common_Expand.parseWithoutA(baseColor, ref toTo);
        _tween.rwFrom = fromTo;
        _tween.rwTo = toTo;
        _tween.replay();

        fromTo = _tweenOut.rwFrom;
        toTo = _tweenOut.rwTo;
        Common_Expand.parseWithoutA(baseColor, ref fromTo);
        Common_Expand.parseWithoutA(baseColor, ref toTo);
        _tweenOut.rwFrom = fromTo;
        _tweenOut.rwTo = toTo;
        _tweenOut.replay();

        transform.FindChild("Score").GetComponent<Text>().text = Count.ToString();
    }

	public void ShowScore () {
		float Timer = 0;// 函数用执行计时器
        // Covers a call made before Start has picked the object.
        if (m_go == null)
        {
            m_go = transform.FindChild("Score").gameObject;
            transform.FindChild("Score").localPosition = Vector2.zero;
            m_transform = transform;
        }
        m_go.transform.localPosition = Vector2.zero;
        m_go.transform.localScale = Vector2.one * 1.6F;
        // From() makes the scale grow from 0.2 up to the 1.6 just set, over 0.2 s, while the
        // number rises to Y 20.
        m_go.transform.DOScale( 0.2F, 0.2F).SetEase(Ease.OutSine).From();//UGUI
        m_go.transform.DOLocalMoveY( 20F, 0.2F).SetEase(Ease.OutSine);//UGUI
        Timer = 0;// 函数用执行计时器
        // Timer is tweened only as a delay. After 0.22 s the number punches, and 0.35 s later it
        // starts a 0.5 s rise to Y 320. It is despawned 0.35 s after that, before the rise ends.
        DOTween.To(() => Timer, x => Timer = x, 1F, 0.22F).OnComplete(delegate {
            m_go.transform.DOPunchScale( new Vector3(1.3f, 0.8f, 1f), 0.3F, 10, 1).SetEase(Ease.OutSine);//UGUI
            Timer = 0;// 函数用执行计时器
            DOTween.To(() => Timer, x => Timer = x, 1F, 0.35F).OnComplete(delegate {
                m_go.transform.DOLocalMoveY( 320F, 0.5F).SetEase(Ease.OutSine);//UGUI// 操作物体垂直方向上的运动
                Timer = 0;// 函数用执行计时器
                DOTween.To(() => Timer, x => Timer = x, 1F, 0.35F).OnComplete(delegate {
					PoolMaster.GetInstance ().DespawnItem (m_transform);
					//执行对象池回收
                });// 数值渐变
            });// 数值渐变
        });// 数值渐变
    }
}
