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
			Press(g);
			Release();
		}

		// the pointer held down: the object pressed, its event data, whether a drag has begun
		static GameObject pressed;
		static PointerEventData held;
		static bool dragging;

		/// <summary>The player's press on an object: pointer enter and down reach its handlers.</summary>
		public static void Press(GameObject g)
		{
			pressed = g;
			dragging = false;
			held = new PointerEventData { position = Input.mousePosition, pressPosition = Input.mousePosition };
			Send<EventTrigger>(g, h => h.OnPointerEnter(held));
			Send<EventTrigger>(g, h => h.OnPointerDown(held));
		}

		/// <summary>A frame's move of the held pointer: the first begins a drag, each drags, at the pointer's position; false if nothing pressed takes drags.</summary>
		public static bool Drag()
		{
			if (pressed == null || !pressed.GetComponents<EventTrigger>().Any(Live)) return false;
			held.position = Input.mousePosition;
			if (!dragging) Send<EventTrigger>(pressed, h => h.OnBeginDrag(held));
			dragging = true;
			held.position = Input.mousePosition;   // again: a handler may have changed it (MapsManager scales it)
			Send<EventTrigger>(pressed, h => h.OnDrag(held));
			return true;
		}

		/// <summary>The pointer let go: pointer up and click reach the pressed object's handlers, then the end of a drag, then pointer exit.</summary>
		public static void Release()
		{
			GameObject g = pressed;
			pressed = null;
			if (g == null) return;
			held.position = Input.mousePosition;
			Send<EventTrigger>(g, h => h.OnPointerUp(held));
			Send<EventTrigger>(g, h => h.OnPointerClick(held));
			Send<UI.Button>(g, h => h.OnPointerClick(held));
			if (dragging) Send<EventTrigger>(g, h => h.OnEndDrag(held));
			Send<EventTrigger>(g, h => h.OnPointerExit(held));
		}
	}
}
