/*
 * Adds a component that turns UI pointer and selection events into simple delegates receiving the
 * GameObject. Each override calls its delegate only when one is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventTriggerListener : EventTrigger
{
	public delegate void VoidDelegate (GameObject go);
	public delegate void VoidDelegate2 (GameObject go, PointerEventData eventData);

	public VoidDelegate onClick;
	public VoidDelegate onDown;
	public VoidDelegate onEnter;
	public VoidDelegate onExit;
	public VoidDelegate onUp;
	public VoidDelegate onSelect;
	public VoidDelegate onUpdateSelect;
	public VoidDelegate2 onClick2;

	/// <summary>
	/// Reuses an existing listener, so repeated Get calls on one object share the same delegates;
	/// assigning with = replaces the earlier handler.
	/// </summary>
	static public EventTriggerListener Get (GameObject go)
	{
		EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
		if (listener == null) listener = go.AddComponent<EventTriggerListener>();
		return listener;
	}

	public override void OnPointerClick (PointerEventData eventData)
	{
		// onClick takes priority: onClick2 runs only when onClick is null, so setting both calls
		// onClick alone.
		if (onClick != null)
			onClick (gameObject);
		else if (onClick2 != null)
			onClick2 (gameObject, eventData);
	}

	public override void OnPointerDown (PointerEventData eventData)
	{
		if (onDown != null)
			onDown (gameObject);
	}

	public override void OnPointerEnter (PointerEventData eventData)
	{
		if (onEnter != null)
			onEnter (gameObject);
	}

	public override void OnPointerExit (PointerEventData eventData)
	{
		if (onExit != null)
			onExit (gameObject);
	}

	public override void OnPointerUp (PointerEventData eventData)
	{
		if (onUp != null)
			onUp (gameObject);
	}

	public override void OnSelect (BaseEventData eventData)
	{
		if (onSelect != null)
			onSelect (gameObject);
	}

	public override void OnUpdateSelected (BaseEventData eventData)
	{
		if (onUpdateSelect != null)
			onUpdateSelect (gameObject);
	}
}
