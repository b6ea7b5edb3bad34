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
		public RectTransform rectTransform => (RectTransform)transform;
		public Canvas canvas => GetComponentInParent<Canvas>();
		public virtual void SetNativeSize() { }
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => color = new Color(color.r, color.g, color.b, alpha);
		public void SetAllDirty() { }
	}

	public abstract class MaskableGraphic : Graphic { public bool maskable = true; }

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
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
		public Sprite sprite;
		public Sprite overrideSprite;
		public Type type;
		public FillMethod fillMethod;
		public float fillAmount = 1;
		public bool fillClockwise = true, preserveAspect;
		public int fillOrigin;
	}

	public class RawImage : MaskableGraphic { public Texture texture; }

	public class Text : MaskableGraphic
	{
		public string text = "";
		public Font font;
		public int fontSize = 14;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool supportRichText = true, resizeTextForBestFit;
		public float lineSpacing = 1;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public Graphic targetGraphic;
		public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public void OnPointerClick(PointerEventData e) { if (interactable && isActiveAndEnabled) onClick.Invoke(); }
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool _isOn;
		public bool isOn { get => _isOn; set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); } }
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue = 0, maxValue = 1;
		public bool wholeNumbers;
		float _value;
		public float value { get => _value; set { float v = Mathf.Clamp(value, minValue, maxValue); if (v == _value) return; _value = v; onValueChanged.Invoke(v); } }
		public float normalizedValue { get => maxValue > minValue ? (_value - minValue) / (maxValue - minValue) : 0; set => this.value = minValue + value * (maxValue - minValue); }
	}

	public class Scrollbar : Selectable { public float value, size; }

	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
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
		public RectTransform content, viewport;
		public bool horizontal = true, vertical = true, inertia = true;
		public Vector2 velocity;
		public Vector2 normalizedPosition;
		public float horizontalNormalizedPosition { get => normalizedPosition.x; set => normalizedPosition.x = value; }
		public float verticalNormalizedPosition { get => normalizedPosition.y; set => normalizedPosition.y = value; }
		public void StopMovement() => velocity = Vector2.zero;
	}

	public class Mask : UIBehaviour { public bool showMaskGraphic = true; }
	public class RectMask2D : UIBehaviour { }
	public class Outline : UIBehaviour { public Color effectColor; }
	public class Shadow : UIBehaviour { public Color effectColor; }

	public abstract class LayoutGroup : UIBehaviour { public RectOffset padding = new RectOffset(); public TextAnchor childAlignment; }
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { public float spacing; public bool childForceExpandWidth = true, childForceExpandHeight = true; }
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class GridLayoutGroup : LayoutGroup { public Vector2 cellSize, spacing; }
	public class ContentSizeFitter : UIBehaviour { }
	public class LayoutElement : UIBehaviour { public float minWidth, minHeight, preferredWidth, preferredHeight; }
	public class CanvasScaler : UIBehaviour { public Vector2 referenceResolution; public float matchWidthOrHeight; }
	public class GraphicRaycaster : UIBehaviour { }
	public static class LayoutRebuilder { public static void MarkLayoutForRebuild(RectTransform rect) { } public static void ForceRebuildLayoutImmediate(RectTransform rect) { } }
}

namespace UnityEngine
{
	[Serializable]
	public class RectOffset { public int left, right, top, bottom; }
}
