/*
 * Keeps an object at a fixed offset from a target transform every frame, with the offset captured
 * when the target is set.
 */
using UnityEngine;


public class FollowTarget : MonoBehaviour
{
    //物件本身的位置信息
    private Transform m_transform;

    //跟随的对象
    private Transform target;

    //设定跟随的附属坐标
    Vector3 offsetPos = Vector3.zero;

    void Awake()
    {
        m_transform = transform;
    }

    void Update()
    {
        if (target != null)
        {
            m_transform.position = target.position + offsetPos;
        }
    }

    public void SetTarget(Transform target)
    {
        // The offset is the current gap shifted by -0.2 on z; an object at (1,2,0) with a target
        // at (0,0,0) gives (1,2,-0.2).
        this.target = target;

        //目标附近的位置 为子类在父类目标的位置
        offsetPos = m_transform.position - target.position + new Vector3(0f, 0, -0.2f);
    }
}
