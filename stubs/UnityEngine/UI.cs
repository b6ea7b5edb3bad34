// Stand-in for Unity's UI (UnityEngine.UI): components that hold their values; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
		public Material material = new Material();
		/// <summary>
		/// Empty in this stub; Unity's Image resizes its RectTransform to the sprite's size.
		/// </summary>
		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic { }

	// A Graphic the code asks for by its base class and does not find is added as a blank Image (the rule for missing content).
	static class GraphicConcrete
	{
#pragma warning disable CA2255
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Register() => Engine.SetConcrete(typeof(Graphic), typeof(Image));
#pragma warning restore CA2255
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		public float fillAmount = 1;
	}


	public class Text : MaskableGraphic
	{
		public string text = "";
		public Font font;
		public int fontSize = 14;
		public TextAnchor alignment;
	}

	public class Selectable : UIBehaviour
	{
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		/// <summary>
		/// Only isActiveAndEnabled gates the click here; Unity also checks the pointer button and
		/// whether the button is interactable.
		/// </summary>
		public void OnPointerClick(PointerEventData e) { if (isActiveAndEnabled) onClick.Invoke(); }
	}

	public class Slider : Selectable { public float value; }

	public class ScrollRect : UIBehaviour
	{
		Vector2 _dragFrom, _contentFrom;
		public virtual void OnBeginDrag(PointerEventData e) { _dragFrom = e.position; _contentFrom = content != null ? content.anchoredPosition : Vector2.zero; }
		public virtual void OnDrag(PointerEventData e)
		{
			if (content == null) return;
			Vector2 d = e.position - _dragFrom;
			content.anchoredPosition = _contentFrom + new Vector2(horizontal ? d.x : 0, vertical ? d.y : 0);
		}
		public virtual void OnEndDrag(PointerEventData e) { }
		public RectTransform content;
		public bool horizontal = true, vertical = true;
	}


	public class HorizontalLayoutGroup : UIBehaviour { public RectOffset padding = new RectOffset(); }
	/// <summary>
	/// Does nothing in this stub; Unity marks the layout to be rebuilt.
	/// </summary>
	public static class LayoutRebuilder { public static void MarkLayoutForRebuild(RectTransform rect) { } }
}

namespace UnityEngine
{
	[Serializable]
	public class RectOffset { public int left, right, top, bottom; }
}
