/*
 * Fades a GameObject's alpha with DOTween through its CanvasGroup, adding one when the object has
 * none; both helpers are static, so no instance of this component is needed.
 */
using UnityEngine;
using DG.Tweening;

public class MyDotweenAdd : MonoBehaviour {

    public static void FadeTo(GameObject target,float EndValue,float duration,Ease easeType = Ease.Linear)
    {
        CanvasGroup CurrentCanvasGroup;
        // A CanvasGroup is required for DOFade, so an existing one is reused and a new one is
        // added only when missing.
        if(target.GetComponent<CanvasGroup>() == null)
        {
             CurrentCanvasGroup = target.AddComponent<CanvasGroup>();
        }else
        {
             CurrentCanvasGroup = target.GetComponent<CanvasGroup>();
        }
        CurrentCanvasGroup.DOFade(EndValue, duration).SetEase(easeType);
   }

    public static void FadeFrom(GameObject target, float StartValue, float duration, Ease easeType = Ease.Linear)
    {
        CanvasGroup CurrentCanvasGroup;
        if (target.GetComponent<CanvasGroup>() == null)
        {
            CurrentCanvasGroup = target.AddComponent<CanvasGroup>();
        }
        else
        {
            CurrentCanvasGroup = target.GetComponent<CanvasGroup>();
        }
        // From() reverses direction: alpha jumps to StartValue and tweens back to the group's
        // current alpha, so current 1 and StartValue 0 gives a fade-in.
        CurrentCanvasGroup.DOFade(StartValue, duration).SetEase(easeType).From();
    }

}
