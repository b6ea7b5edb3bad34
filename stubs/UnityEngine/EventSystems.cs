// Stand-in for Unity's event system (UnityEngine.EventSystems): pointer events the player's taps send to an object.
using System;
using System.Linq;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }

	public class BaseEventData { }
	public class PointerEventData : BaseEventData
	{
		public Vector2 position, pressPosition;
	}

	// Its handlers do nothing until a subclass (the game's EventTriggerListener, GuiEvt) overrides them.
	public class EventTrigger : MonoBehaviour
	{
		public virtual void OnPointerClick(PointerEventData e) { }
		public virtual void OnPointerDown(PointerEventData e) { }
		public virtual void OnPointerUp(PointerEventData e) { }
		public virtual void OnPointerEnter(PointerEventData e) { }
		public virtual void OnPointerExit(PointerEventData e) { }
		public virtual void OnBeginDrag(PointerEventData e) { }
		public virtual void OnDrag(PointerEventData e) { }
		public virtual void OnDrop(PointerEventData e) { }
		public virtual void OnEndDrag(PointerEventData e) { }
		public virtual void OnScroll(PointerEventData e) { }
		public virtual void OnSelect(BaseEventData e) { }
		public virtual void OnUpdateSelected(BaseEventData e) { }
	}

	public class EventSystem : UIBehaviour
	{
		static bool Live(Component c) => !c._destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled);
		static void Send<T>(GameObject g, Action<T> a) where T : class
		{
			if (g == null || !g.activeInHierarchy) return;
			foreach (Component c in g._components.ToList())
				if (c is T h && Live(c)) { try { a(h); } catch (Exception ex) { Debug.LogException(ex); } }
		}

		/// <summary>The player's tap on an object: pointer enter, down, up, click and exit reach its handlers, as the event system sends them.</summary>
		public static void Tap(GameObject g)
		{
			PointerEventData d = new PointerEventData { position = Input.mousePosition, pressPosition = Input.mousePosition };
			Send<EventTrigger>(g, h => h.OnPointerEnter(d));
			Send<EventTrigger>(g, h => h.OnPointerDown(d));
			Send<EventTrigger>(g, h => h.OnPointerUp(d));
			Send<EventTrigger>(g, h => h.OnPointerClick(d));
			Send<UI.Button>(g, h => h.OnPointerClick(d));
			Send<EventTrigger>(g, h => h.OnPointerExit(d));
		}
	}
}
