/*
 * Shows a short hint with an arrow and text. It fades in, and after 2 seconds Update starts
 * GuideOver, which fades it out and destroys it. Start calls initGuide with a left arrow and no
 * text, so the text from the prefab stays.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class UseGuideManager : MonoBehaviour {

	Transform m_arrow;
	Transform m_transform;
	GameObject m_text;

	Vector2 arrowPosLeft=new Vector2(-116,-124);
	Vector2 arrowPosRight=new Vector2(96,-127);

	Quaternion arrowRotLeft=Quaternion.Euler(0,0,18);
	Quaternion arrowRotRight=Quaternion.Euler(0,180,20);
	/// <summary>
	/// Countdown in seconds; GuideOver fires once when it drops to zero or below.
	/// </summary>
	float waitTime = 2;
	// Use this for initialization
	void Start () {
		initGuide(true,null);
	}

    void Update()
    {
        if (waitTime > 0)
        {
            waitTime -= Time.deltaTime;
            if (waitTime <= 0)
            {
                GuideOver();
            }
        }
    }

    public void initGuide(bool isArrowLeft,string Text)
    {
		m_transform=transform;
        m_text = m_transform.FindChild("Text").gameObject;
        m_arrow = m_transform.FindChild("Arrow");


        // When isArrowLeft is false, the arrow keeps its prefab position and rotation.
        if (isArrowLeft)
        {
            m_arrow.localPosition = arrowPosLeft;
            m_arrow.localRotation = arrowRotLeft;
        }

        // A high sorting order keeps the text mesh drawn above other renderers.
        m_text.GetComponent<MeshRenderer>().sortingOrder = 501;

        if (Text != null)
        {
            m_text.GetComponent<TextMesh>().text = Text;
        }

        MyDotweenAdd.FadeFrom(gameObject,0,1,Ease.Linear);
    }



    public void GuideOver()
    {
        StartCoroutine(_GuideOver());
    }


    /// <summary>
    /// Starts a one-second fade but destroys the object after 0.6 seconds.
    /// </summary>
    IEnumerator _GuideOver()
    {
        MyDotweenAdd.FadeTo(this.gameObject, 0, 1, Ease.Linear);

        yield return new WaitForSeconds(0.6f);

        Destroy(this.gameObject);
    }
}
