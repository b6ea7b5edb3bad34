/*
 * Shows a popup with a close button and a "Fabulous" button that opens M_Functions.APPURL. Start
 * builds the UI, slides it in and logs a show event, and every click then goes through
 * OnButtonClick. Either button sets isEnd, slides the popup out and calls exitGift. exitGift tells
 * MapsManager the popup is closing and starts a coroutine that fades the "Light" mesh with the
 * popup's alpha.
 */
using System.Collections;
using System.Collections.Generic;
using CommonCode;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;

public class PopupManager_Fabulous : MonoBehaviour
{
    private GameObject Button_Close, Button_Fabulous;
    private Transform m_Background;
    private Transform m_transform;
    /// <summary>
    /// Set by the first button press so that any later clicks are ignored.
    /// </summary>
    private bool isEnd = false;
    /// <summary>
    /// Holds the fade coroutine so exitGift starts it at most once.
    /// </summary>
    private IEnumerator _coGiftColor;

    void Start()
    {
        initCanvas();
        UIMovement.GetInstance().UI_MoveIn_Popup(this.transform.FindChild("Scaler").gameObject);
        Glb<Aux_UnityAndroid>.Inst.umengEvent_Count(M_Functions.Event_Count_Fabulous_Show);
    }

    /// <summary>
    /// 初始化canvas中的各个物体
    /// </summary>
    void initCanvas()
    {
        m_transform = transform.FindChild("Scaler").FindChild("Scaler");
        Button_Close = m_transform.FindChild("Button_Close").gameObject;
        m_Background = m_transform.FindChild("Background");
        Button_Fabulous = m_Background.FindChild("Fabulous").gameObject;
        addListener(Button_Close);
        addListener(Button_Fabulous);
    }

    //添加监听和过滤
    void addListener(GameObject m_obj)
    {
        EventTriggerListener.Get(m_obj).onClick = OnButtonClick;
    }

    void OnButtonClick(GameObject go)
    {
        if (isEnd)
            return;
        Glb<SndMgr>.Inst.playSnd(Vals.Inst._sndList._btnClick.loaded);
        if (go == Button_Close)//如果是关闭按钮，则关闭
        {
            isEnd = true;
            UIMovement.GetInstance().UI_MoveOut_Popup(this.transform.FindChild("Scaler").gameObject);
            exitGift();
        }
        else if (go == Button_Fabulous)
        {
            // Sets isEnd before opening the link, so repeated taps cannot open it again.
            isEnd = true;
            Application.OpenURL(M_Functions.APPURL);
            Glb<Aux_UnityAndroid>.Inst.umengEvent_Count(M_Functions.Event_Count_Fabulous_Click);
            UIMovement.GetInstance().UI_MoveOut_Popup(this.transform.FindChild("Scaler").gameObject);
            exitGift();
        }
    }
    void exitGift()
    {
        // Notifies MapsManager before the coroutine guard, so this runs on every call. The isEnd
        // check in OnButtonClick limits that to one call per popup.
        MapsManager._inst.FabulousClose();
        if (_coGiftColor != null)
        {
            return;
        }

        StartCoroutine(_coGiftColor = coGiftColor());
    }
    IEnumerator coGiftColor()
    {
		// The "Light" child is a mesh renderer, not UI, so the CanvasGroup fade does not reach it
		// on its own.
		MeshRenderer giftRender = m_Background.FindChild("Light").GetComponent<MeshRenderer>();
        CanvasGroup m_canvasGroup = transform.FindChild("Scaler").GetComponent<CanvasGroup>();
        if (m_canvasGroup == null)
        {
            yield break;
        }
        Color color = Color.white;
        // Copies the CanvasGroup alpha into every channel of "_cColor" each frame, dimming and
        // fading the light with the popup until the coroutine's object is stopped or destroyed.
        while (true)
        {
            float val = m_canvasGroup.alpha;
            color.r = val;
            color.g = val;
            color.b = val;
            color.a = val;
			giftRender.material.SetColor("_cColor", color);
            yield return null;
        }
    }
}
