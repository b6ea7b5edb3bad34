using UnityEngine;

public class MultyExPlosionEffect_5 : MonoBehaviour
{
    //五连闪动画对象
    SkeletonAnimation m_animation;
    int n = 1;
    // Use this for initialization
    void Start()
    {
        m_animation = GetComponent<SkeletonAnimation>();
        m_animation.state.End += state_End;
    }
    /// <summary>
    /// 五连闪光棒爆炸结束
    /// </summary>
    /// <param name="state">State.</param>
    /// <param name="trackIndex">Track index.</param>
    void state_End(Spine.AnimationState state, int trackIndex)
    {
        if (state.GetCurrent(trackIndex).ToString() == M_Functions.AniamtionAction.baozha_5)
        {
            Destroy(transform.parent.gameObject);
        }

    }
    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 设定精灵动画
    /// </summary>
    /// <param name="m_action">Action种类.</param>
    /// <param name="loop">是否循环播放.</param>
    public void setAnimation(string m_action, bool loop)
    {
        m_animation = GetComponent<SkeletonAnimation>();
        m_animation.state.SetAnimation(n, m_action, loop);
        n++;
    }
    void OnMouseDown()
    {
        //触发子类父类的位置
        M_GamePlay.Instance.ClickItem(transform.parent.gameObject, transform.parent.localPosition);

    }
    void OnMouseUp()
    {
        M_GamePlay.Instance.ClickUp(transform.parent.gameObject);
    }
}
