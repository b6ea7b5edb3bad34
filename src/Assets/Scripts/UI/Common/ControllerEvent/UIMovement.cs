/*
 * Plays enter and exit transitions for UI objects, either by DOTween position, scale and fade
 * tweens or by attaching an Animation component and playing one of eight clips kept in a shared
 * array. A lazily created singleton, hidden from the hierarchy and kept across scene loads, hosts
 * every coroutine, and its Start preloads the clips. Each clip-based routine uses its array slot
 * when filled and otherwise loads the clip from Resources itself. Most routines expect a sibling
 * named "Curtain" under the object's parent, fade it together with the object, and on exit destroy
 * the parent or grandparent after the fade.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using CommonCode;

public class UIMovement : MonoBehaviour {
    /// <summary>
    /// Backing field for GetInstance; null until the first call creates the host object.
    /// </summary>
    private static UIMovement instance = null;
    /// <summary>
    /// Fixed slot order shared with _GetAnimations: 0 MoveIn, 1 MoveOut, 2 ShopItems, 3 Popup in, 4
    /// Popup out, 5 Paper in, 6 Challenge in, 7 Challenge out. Each routine reads only its own slot
    /// and treats null as not yet loaded.
    /// </summary>
    private AnimationClip[] m_animationChips = new AnimationClip[8];
    /// <summary>
    /// The host GameObject is flagged HideAndDontSave and DontDestroyOnLoad, so one instance serves
    /// every scene; adding the component schedules Start, which begins the clip preload.
    /// </summary>
    public static UIMovement GetInstance()
    {
        if (instance == null)
        {
            GameObject m_gameObject = new GameObject("UIMovement");
            m_gameObject.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(m_gameObject);
            instance = m_gameObject.AddComponent<UIMovement>();
        }
        return instance;
    }
    /// <summary>
    /// Resources.Load is synchronous; yielding the loaded clip, which is not a yield instruction,
    /// only waits one frame, so the eight loads are spread over successive frames and slots fill
    /// one by one.
    /// </summary>
    private IEnumerator _GetAnimations()
    {
        float time = Time.time;
        m_animationChips[0] = (AnimationClip)Resources.Load("Animations/UI_MoveIn");
        yield return m_animationChips[0];
        m_animationChips[1] = (AnimationClip)Resources.Load("Animations/UI_MoveOut");
        yield return m_animationChips[1];
        m_animationChips[2] = (AnimationClip)Resources.Load("Animations/UI_MoveIn_ShopItems");
        yield return m_animationChips[2];
        m_animationChips[3] = (AnimationClip)Resources.Load("Animations/UI_MoveIn_Popup");
        yield return m_animationChips[3];
        m_animationChips[4] = (AnimationClip)Resources.Load("Animations/UI_MoveOut_Popup");
        yield return m_animationChips[4];
        m_animationChips[5] = (AnimationClip)Resources.Load("Animations/UI_MoveIn_Paper");
        yield return m_animationChips[5];
        m_animationChips[6] = (AnimationClip)Resources.Load("Animations/UI_MoveIn_Challenge");
        yield return m_animationChips[6];
        m_animationChips[7] = (AnimationClip)Resources.Load("Animations/UI_MoveOut_Challenge");
        yield return m_animationChips[7];
    }

	// Use this for initialization
	void Start () {
        // Start runs after the frame in which GetInstance added the component, so transitions
        // requested right away see empty slots and take their own fallback load.
        StartCoroutine(_GetAnimations());
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    public void UIMoveIn(GameObject go, Vector2 FromDirection, float time)
    {
        // Hidden at once so the object is not drawn at its resting place during the frame before
        // the coroutine moves it to the offset start point.
        go.SetActive(false);
        StartCoroutine(_UIMoveIn(go, FromDirection, time));
    }
    private IEnumerator _UIMoveIn(GameObject go, Vector2 Dir, float time)
    {
        yield return new WaitForEndOfFrame();
        go.SetActive(true);
        Vector2 m_Pos = (go.transform.localPosition);
        float X = 0f, Y = 0f;
        // Direction is scaled by 1800 horizontally and 3200 vertically. Example: Dir (-1, 0)
        // starts the object at world (-1800, 0); the tween then always ends at the world origin,
        // whatever the object's earlier position.
        X = Dir.x * 1800;
        Y = Dir.y * 3200;
        go.transform.position = new Vector2(X, Y);
        yield return 0;
        // Applied again after one more frame so the tween starts from the offset point.
        go.transform.position = new Vector2(X, Y);
        // OutBack overshoots the origin slightly before settling.
        go.transform.DOMove(Vector2.zero, time, false).SetEase(Ease.OutBack);
    }
    public void UIMoveOut(GameObject go, Vector2 ToDirection, float time)
    {
        UIMoveOut(go, ToDirection, time, null, null);
    }
    public void UIMoveOut(GameObject go, Vector2 ToDirection, float time, GameObject Go_Destroy)
    {
        // Go_Destroy must have a direct child named "Curtain"; that child becomes the fade object
        // that destroyGo removes early.
        UIMoveOut(go, ToDirection, time, Go_Destroy, Go_Destroy.transform.Find("Curtain").gameObject);
    }
    public void UIMoveOut(GameObject go, Vector2 ToDirection, float time, GameObject Go_Destroy,GameObject Go_Fade)
    {
        Vector2 m_Pos = (go.transform.localPosition);
        float X = 0f, Y = 0f;
        X = ToDirection.x * 1800;
        Y = ToDirection.y * 3200;

        // Target is the local position plus the scaled offset, fed to a world-space move. Example:
        // local (0, 0) and ToDirection (0, 1) send the object to (0, 3200) over time seconds.
        go.transform.DOMove(m_Pos + new Vector2(X, Y), time, false).SetEase(Ease.InOutBack);
        if (Go_Destroy != null)
        {
            StartCoroutine(destroyGo(Go_Destroy, time,Go_Fade));
        }
    }
    /// <summary>
    /// Splits the wait 60/40 so the fade object goes first and the main object goes when the move
    /// ends. Example: waitTime 1 removes go_fade at 0.6 s and go at 1.0 s.
    /// </summary>
    IEnumerator destroyGo(GameObject go,float waitTime,GameObject go_fade)
    {
        yield return new WaitForSeconds(waitTime*0.6f);
        if (go_fade != null)
        {
            Destroy(go_fade);
        }
        yield return new WaitForSeconds(waitTime*0.4f);
        Destroy(go);
    }

    /************************************************
     *传入UI物体，为物体添加出场动画进行进场处理
     * go为UI物体
     ***********************************************/
    public void UI_MoveIn( GameObject go)
    {
        // The parent, including the Curtain sibling, stays inactive until _MoveIn has a clip, so
        // the panel does not flash at full size before the clip starts.
        go.transform.parent.gameObject.SetActive(false);
        StartCoroutine(_MoveIn(go));
    }
    private IEnumerator _MoveIn(GameObject go)
    {
        yield return 0;
        // Plays the popup-show sound a frame after the call.
        Glb<SndMgr>.Inst.playSnd(Vals.Inst._sndList._uiPopupShow.loaded, -1f, 1f);
        // The Curtain fades in from alpha 0 over 0.5 s while the object animates.
        MyDotweenAdd.FadeFrom(go.transform.parent.FindChild("Curtain").gameObject, 0f, 0.5f, Ease.Linear);
        
        // A fresh Animation component is added on every call; UI_MoveOut later fetches it with
        // GetComponent, so an object must have passed through this routine before it can move out.
        Animation m_Animation = go.AddComponent<Animation>();
        AnimationClip m_clip;
        if (m_animationChips[0] != null)
        {
            m_clip = m_animationChips[0];
        }
        else
        {
            m_clip = (AnimationClip)Resources.Load("Animations/UI_MoveIn");
            yield return m_clip;
        }
        // Reactivated only once the clip is in hand, then the clip is registered under its own
        // name and played.
        go.transform.parent.gameObject.SetActive(true);
        m_Animation.AddClip(m_clip, "UI_MoveIn");
        m_Animation.Play("UI_MoveIn");
    }
    /************************************************
     *传入UI物体，调用物体上附带的消失动画动画进行撤场处理
     * go为UI物体
     ***********************************************/
    public void UI_MoveOut(GameObject go)
    {
        StartCoroutine(_MoveOut(go));
    }
    private IEnumerator _MoveOut(GameObject go)
    {
        // Waits one frame before starting the exit.
        yield return 0;
        Glb<SndMgr>.Inst.playSnd(Vals.Inst._sndList._uiPopupEnd.loaded, -1f, 1f);
        // Curtain and object both fade to 0 over 0.9 s, matching the 0.9 s delay given to
        // DestroyUIGo, so the grandparent is removed when the fade ends.
        MyDotweenAdd.FadeTo(go.transform.parent.FindChild("Curtain").gameObject, 0f,0.9f,Ease.Linear);
        MyDotweenAdd.FadeTo(go, 0f, 0.9f, Ease.Linear);
        StartCoroutine(DestroyUIGo(go,0.9f));
        // Expects the Animation component that _MoveIn added.
        Animation m_Animation = go.GetComponent<Animation>();
        AnimationClip m_clip;
        if (m_animationChips[1] != null)
        {
            m_clip = m_animationChips[1];
        }
        else
        {
            m_clip = (AnimationClip)Resources.Load("Animations/UI_MoveOut");
            yield return m_clip;
        }        
        m_Animation.AddClip(m_clip, "UI_MoveOut");
        m_Animation.Play("UI_MoveOut");
    }
    /// <summary>
    /// Destroys the grandparent of go, the container above the object and its Curtain; any
    /// exception, such as one from an object already gone, is swallowed.
    /// </summary>
    private IEnumerator DestroyUIGo(GameObject go,float time)
    {
        yield return new WaitForSeconds(time);
        try
        {
            Destroy(go.transform.parent.parent.gameObject);
        }
        catch { }
    }
    //************************************************
    //传入储存UI物体的数组，并播放物体列表移动动画进行整体进场处理
    //m_items为物体数组
    //运行时，物体会依次被激活后间隔随机时间进行进场效果，以达到错落有致的感觉
    //***********************************************
    public void MoveItems(GameObject[] m_items)
    {
        StartCoroutine(_MoveItems(m_items));
    }
    /// <summary>
    /// Works on exactly the first five items and animates each item's parent, so m_items needs at
    /// least five entries with parents. All five parents are hidden first, then shown in order
    /// after 0.4 s.
    /// </summary>
    private IEnumerator _MoveItems(GameObject[] m_items)
    {
        GameObject[] m_Buys = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            m_Buys[i] = m_items[i].transform.parent.gameObject;
            m_Buys[i].SetActive(false);
        }
        yield return new WaitForSeconds(0.4f);
        for (int i = 0; i < 5; i++)
        {            
            m_Buys[i].SetActive(true);
            // Stops any tween still running on the parent transform before the new entrance.
            m_Buys[i].transform.DOKill();
            yield return 0;
            // Fades the parent to full alpha over 0.5 s while the clip plays.
            MyDotweenAdd.FadeTo(m_Buys[i], 1f, 0.5f, Ease.Linear);
            Animation m_Animation = m_Buys[i].AddComponent<Animation>();
            AnimationClip m_clip;
            if (m_animationChips[2] != null)
            {
                m_clip = m_animationChips[2];
            }
            else
            {
                m_clip = (AnimationClip)Resources.Load("Animations/UI_MoveIn_ShopItems");
                yield return m_clip;
            }            
            m_Animation.AddClip(m_clip, "UI_MoveIn_ShopItems");
            m_Animation.Play("UI_MoveIn_ShopItems");
            // A random pause of 0 to 0.15 s between items staggers the entrances.
            yield return new WaitForSeconds(Random.Range(0f,0.15f));
        }
    }
    /************************************************
     *传入UI物体，调用物体上附带的出场动画动画进行进场处理
     * go为UI物体
     ***********************************************/
    public void UI_MoveIn_Challenge(GameObject go)
    {
        StartCoroutine(_MoveIn_Challenge(go));
    }

    /// <summary>
    /// Unlike _MoveIn, the fade starts at once and nothing is deactivated; the clip starts after
    /// one frame.
    /// </summary>
    private IEnumerator _MoveIn_Challenge(GameObject go)
    {
        MyDotweenAdd.FadeFrom(go, 0f, 0.5f, Ease.Linear);
        Animation m_Animation = go.AddComponent<Animation>();
        AnimationClip m_clip;
        if (m_animationChips[6] != null)
        {
            m_clip = m_animationChips[6];
        }
        else
        {
            m_clip = (AnimationClip)Resources.Load("Animations/UI_MoveIn_Challenge");
            yield return m_clip;
        }
        yield return 0;
        m_Animation.AddClip(m_clip, "UI_MoveIn_Challenge");
        m_Animation.Play("UI_MoveIn_Challenge");
    }
    /************************************************
     *传入UI物体，调用物体上附带的消失动画动画进行撤场处理
     * go为UI物体
     ***********************************************/
    public void UI_MoveOut_Challenge(GameObject go)
    {
        StartCoroutine(_MoveOut_Challenge(go));
    }
    /// <summary>
    /// Fades and plays the exit clip but destroys nothing; the object remains afterwards.
    /// </summary>
    private IEnumerator _MoveOut_Challenge(GameObject go)
    {
        yield return 0;
        MyDotweenAdd.FadeTo(go, 0f, 0.9f, Ease.Linear);
        Animation m_Animation = go.GetComponent<Animation>();
        AnimationClip m_clip;
        if (m_animationChips[7] != null)
        {
            m_clip = m_animationChips[7];
        }
        else
        {
            m_clip = (AnimationClip)Resources.Load("Animations/UI_MoveOut_Challenge");
            yield return m_clip;
        }
        m_Animation.AddClip(m_clip, "UI_MoveOut_Challenge");
        m_Animation.Play("UI_MoveOut_Challenge");
    }
    /************************************************
     *传入UI物体，调用物体上附带的出场动画动画进行进场处理
     * go为UI物体
     ***********************************************/
    public void UI_MoveIn_Popup(GameObject go)
    {
        StartCoroutine(_MoveIn_Popup(go));
    }

    /// <summary>
    /// Sound and fade-in from alpha 0 over 0.8 s with OutSine start immediately; the clip starts a
    /// frame later.
    /// </summary>
    private IEnumerator _MoveIn_Popup(GameObject go)
    {
        Glb<SndMgr>.Inst.playSnd(Vals.Inst._sndList._uiPopupShow.loaded, -1f, 1f);
        MyDotweenAdd.FadeFrom(go, 0f, 0.8f, Ease.OutSine);
        Animation m_Animation = go.AddComponent<Animation>();
        AnimationClip m_clip;
        if (m_animationChips[3] != null)
        {
            m_clip = m_animationChips[3];
        }
        else
        {
            m_clip = (AnimationClip)Resources.Load("Animations/UI_MoveIn_Popup");
            yield return m_clip;
        }
        yield return 0;
        m_Animation.AddClip(m_clip, "UI_MoveIn_Popup");
        m_Animation.Play("UI_MoveIn_Popup");
    }
    /************************************************
     *传入UI物体，调用物体上附带的消失动画动画进行撤场处理
     * go为UI物体
     ***********************************************/
    public void UI_MoveOut_Popup(GameObject go)
    {
        StartCoroutine(_MoveOut_Popup(go));
    }

    private IEnumerator _MoveOut_Popup(GameObject go)
    {
        yield return 0;
        Glb<SndMgr>.Inst.playSnd(Vals.Inst._sndList._uiPopupEnd.loaded, -1f, 1f);
        MyDotweenAdd.FadeTo(go, 0f, 0.9f, Ease.Linear);
        // Unlike UI_MoveOut, this removes the parent rather than the grandparent.
        StartCoroutine(DestroyUIGoSelf(go, 0.9f));
        Animation m_Animation = go.GetComponent<Animation>();
        AnimationClip m_clip;
        if (m_animationChips[4] != null)
        {
            m_clip = m_animationChips[4];
        }
        else
        {
            m_clip = (AnimationClip)Resources.Load("Animations/UI_MoveOut_Popup");
            yield return m_clip;
        }
        m_Animation.AddClip(m_clip, "UI_MoveOut_Popup");
        m_Animation.Play("UI_MoveOut_Popup");
    }

    private IEnumerator DestroyUIGoSelf(GameObject go, float time)
    {
        yield return new WaitForSeconds(time);
        // Unity's equality test is true for a destroyed object, so nothing happens if go was
        // removed during the wait.
        if (go != null)
        {
            Destroy(go.transform.parent.gameObject);
        }
    }
    /************************************************
     *传入UI物体，调用物体上附带的出场动画动画进行进场处理
     * go为UI物体
     ***********************************************/
    public void UI_MoveIn_Paper(GameObject go)
    {
        StartCoroutine(_MoveIn_Paper(go));
    }

    private IEnumerator _MoveIn_Paper(GameObject go)
    {
        // Hidden for one frame before the fades start, then reactivated once the clip is
        // available.
        go.transform.parent.gameObject.SetActive(false);
        yield return 0;
        MyDotweenAdd.FadeFrom(go, 0f, 0.6f, Ease.Linear);
        try
        {
            // The Curtain sibling is optional here; any failure to find or fade it is ignored.
            MyDotweenAdd.FadeFrom(go.transform.parent.FindChild("Curtain").gameObject, 0f, 0.6f, Ease.Linear);
        }
        catch { }
        Animation m_Animation = go.AddComponent<Animation>();
        AnimationClip m_clip;
        if (m_animationChips[5] != null)
        {
            m_clip = m_animationChips[5];
        }
        else
        {
            m_clip = (AnimationClip)Resources.Load("Animations/UI_MoveIn_Paper");
            yield return m_clip;
        }
        go.transform.parent.gameObject.SetActive(true);
        m_Animation.AddClip(m_clip, "UI_MoveIn_Paper");
        m_Animation.Play("UI_MoveIn_Paper");
    }
    /************************************************
     *传入UI物体，淡出并缩小物体进行撤场处理
     * go为UI物体
     ***********************************************/
    public void UI_MoveOut_Paper(GameObject go)
    {
        // The Curtain is optional; lookup or fade failures are ignored.
        try
        {
            MyDotweenAdd.FadeTo(go.transform.parent.FindChild("Curtain").gameObject, 0f, 0.5f, Ease.Linear);
        }
        catch { }
        // Fades the object out over 0.4 s while shrinking it to 90 % of its current scale over 0.5
        // s; a scale of 1 ends at 0.9. The grandparent is destroyed at 0.5 s.
        MyDotweenAdd.FadeTo(go, 0f, 0.4f, Ease.Linear);
        go.transform.DOScale(go.transform.localScale*0.9f, 0.5f);
        StartCoroutine(DestroyUIGo(go, 0.5f));
    }
}
