// Stand-in for Unity's event system (UnityEngine.EventSystems): pointer events the player's taps send to an object.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { public virtual bool IsActive() => isActiveAndEnabled; }

	public class BaseEventData { public GameObject selectedObject; public void Use() { } }
	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }
		public Vector2 position, pressPosition, delta;
		public GameObject pointerPress, pointerEnter, pointerDrag, rawPointerPress;
		public InputButton button;
		public int clickCount = 1, pointerId;
		public PointerEventData(EventSystem system) { }
	}

	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData e); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData e); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData e); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData e); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData e); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData e); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData e); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData e); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData e); }
	public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData e); }

	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

	public class EventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IUpdateSelectedHandler
	{
		[Serializable] public class TriggerEvent : Events.UnityEvent<BaseEventData> { }
		[Serializable] public class Entry { public EventTriggerType eventID; public TriggerEvent callback = new TriggerEvent(); }
		public List<Entry> triggers = new List<Entry>();
		void Fire(EventTriggerType t, BaseEventData e) { foreach (Entry x in triggers.ToArray()) if (x.eventID == t) x.callback.Invoke(e); }
		public virtual void OnPointerClick(PointerEventData e) => Fire(EventTriggerType.PointerClick, e);
		public virtual void OnPointerDown(PointerEventData e) => Fire(EventTriggerType.PointerDown, e);
		public virtual void OnPointerUp(PointerEventData e) => Fire(EventTriggerType.PointerUp, e);
		public virtual void OnPointerEnter(PointerEventData e) => Fire(EventTriggerType.PointerEnter, e);
		public virtual void OnPointerExit(PointerEventData e) => Fire(EventTriggerType.PointerExit, e);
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
		public static EventSystem current => FindObjectOfType<EventSystem>();
		public GameObject currentSelectedGameObject;
		public bool IsPointerOverGameObject() => false;
		public bool IsPointerOverGameObject(int id) => false;

		static bool Live(Component c) => !c._destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled);
		static void Send<T>(GameObject g, Action<T> a) where T : class
		{
			if (g == null || !g.activeInHierarchy) return;
			foreach (Component c in g._components.ToList())
				if (c is T h && Live(c)) { try { a(h); } catch (Exception ex) { Debug.LogException(ex); } }
		}
		static PointerEventData Data(GameObject g) => new PointerEventData(null) { position = Input.mousePosition, pointerPress = g, pointerEnter = g, rawPointerPress = g };

		/// <summary>The player's tap on an object: pointer down, up and click reach its handlers, as the event system sends them.</summary>
		public static void Tap(GameObject g)
		{
			PointerEventData d = Data(g);
			Send<IPointerEnterHandler>(g, h => h.OnPointerEnter(d));
			Send<IPointerDownHandler>(g, h => h.OnPointerDown(d));
			Send<IPointerUpHandler>(g, h => h.OnPointerUp(d));
			Send<IPointerClickHandler>(g, h => h.OnPointerClick(d));
			Send<IPointerExitHandler>(g, h => h.OnPointerExit(d));
		}
		/// <summary>Pointer down alone (the start of a press) reaches the object's handlers.</summary>
		public static void Down(GameObject g) { PointerEventData d = Data(g); Send<IPointerDownHandler>(g, h => h.OnPointerDown(d)); }
		/// <summary>Pointer up alone (the end of a press) reaches the object's handlers.</summary>
		public static void Up(GameObject g) { PointerEventData d = Data(g); Send<IPointerUpHandler>(g, h => h.OnPointerUp(d)); }
	}
}
