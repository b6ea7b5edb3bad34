/*
 * Nudges a vertically scrolled list back into the 0 to 1120 local Y range whenever it is not being
 * touched. Each frame it steps the position 100 units toward the nearest bound and clamps at that
 * bound.
 */
using UnityEngine;

public class FriendsPosition : MonoBehaviour {
	
	Transform m_transform;

	Vector3 m_pos;

	float maxPos = 1120f;
	float minPos = 0f;

	float lastPos;

    bool isInTouch = false;

    float nowPosY;

	// Use this for initialization
	void Start () {
		m_transform = transform;
		// Starting just below the current Y makes the first frame's difference 0.1, so the bounds
		// check runs immediately.
		lastPos = m_transform.localPosition.y - 0.1f;
	}
	
	// Update is called once per frame
	void Update () {

        if (isInTouch) return;

	    nowPosY = m_transform.localPosition.y;

		// Only slow movement or downward movement passes, so the list is not pulled back while it
		// is still flinging upward.
		if(nowPosY - lastPos < 10f)
		{
		    if(nowPosY < minPos || nowPosY > maxPos)
		    {
		        if(nowPosY < minPos)
			    {
				    m_pos = m_transform.localPosition;
				    // Example: -250 goes to -150, then -50, then is clamped to 0 on the third
				    // frame.
				    m_pos.y += 100f;
				    if(m_pos.y > minPos) m_pos.y = minPos;
				    m_transform.localPosition = m_pos;
			    }
			    else if(nowPosY > maxPos)
			    {
				    m_pos = m_transform.localPosition;
				    m_pos.y -= 100f;
				    if(m_pos.y < maxPos) m_pos.y = maxPos;
				    m_transform.localPosition = m_pos;
			    }
		    }
		}
		lastPos = nowPosY;
	}

    public void setTouch(bool TorF)
    {
        isInTouch = TorF;
    }
}
