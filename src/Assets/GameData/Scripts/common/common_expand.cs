/*
 * Extension helpers and shared static registries used across the game. Most members are stateless
 * conversions, such as rotating vectors, reading typed values from XML nodes, dictionaries or
 * object arrays with a fallback, and picking random elements. Four static dictionaries hold
 * process-wide state keyed by caller-chosen strings, GameObjects or enum types: time locks,
 * per-object user data, cached enum orderings and stopwatch start times. The entries persist until
 * overwritten, or until gc() drops destroyed objects. onGui attaches a GuiEvt component, which
 * turns Unity EventSystem callbacks into C# events that receive the owning GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using System;
using System.Collections.Generic;
using Spine;


public static class Common_Expand
{
	/// <summary>
	/// Rotates counterclockwise by a in degrees, using doubles for the trig; for example, (1,0)
	/// rotated by 90 gives roughly (0,1), with float rounding leaving a tiny x.
	/// </summary>
	public static Vector2 rotate(this Vector2 v, float a) 
	{
		a *= Mathf.Deg2Rad;

		double cos = Math.Cos(a);
		double sin = Math.Sin(a);
		double resultX = v.x * cos - v.y * sin;
		double resultY = v.x * sin + v.y * cos;

		return new Vector2((float)resultX, (float)resultY);
	}

	/// <summary>
	/// Same rotation as rotate, applied in the XY plane; z is carried through unchanged.
	/// </summary>
	public static Vector3 rotateZ(this Vector3 v, float a) 
	{
		a *= Mathf.Deg2Rad;

		double cos = Math.Cos(a);
		double sin = Math.Sin(a);
		double resultX = v.x * cos - v.y * sin;
		double resultY = v.x * sin + v.y * cos;

		return new Vector3((float)resultX, (float)resultY, v.z);
	}


	/// <summary>
	/// node extend
	/// </summary>
	public static float getVal(this XMLNode node, string key, float defVal)
	{
		// Any missing or non-numeric value makes TryParse fail, so defVal is returned instead of
		// an exception being thrown.
		string val = node.GetValue(key);
		float outVal;
		if (!float.TryParse(val, out outVal))
			return defVal;

		return outVal;
	}

	public static int getVal(this XMLNode node, string key, int defVal)
	{
		string val = node.GetValue(key);
		int outVal;
		if (!int.TryParse(val, out outVal))
			return defVal;

		return outVal;
	}

	public static string getVal(this XMLNode node, string key)
	{
		return node.GetValue(key);
	}


	/// <summary>
	/// AnimationState extend
	/// </summary>
	public static float getDuration(this Spine.AnimationState state, string aniName)
	{
		// Looks up the animation in the skeleton data shared by the state, so it works even if
		// that animation has never been played.
		Spine.Animation Ani = state.Data.SkeletonData.FindAnimation(aniName);
		if (Ani == null)
		{
			throw new System.ArgumentException("Animation not found: " + aniName);
		}
		return Ani.Duration;
	}

	/// <summary>
	/// array extend
	/// </summary>
	public static T randGet<T>(this T[] list)
	{
		// An empty array yields default(T), which is null for reference types; callers must check
		// for that.
		if (list.Length == 0) return default(T);

		// The integer overload of Random.Range excludes the max, so the index runs from 0 to
		// Length-1.
		int index = UnityEngine.Random.Range(0, list.Length);
		return list[index];
	}

	public static T randGet<T>(this List<T> list)
	{
		if (list.Count == 0) return default(T);

		int index = UnityEngine.Random.Range(0, list.Count);
		return list[index];
	}

	/// <summary>
	/// IDictionary
	/// </summary>
	public static T getVal<T>(this IDictionary<string, T> dict, string key, T defVal) 
	{
		// Unlike the indexer, a missing key returns defVal instead of throwing
		// KeyNotFoundException.
		T val;
		if (dict.TryGetValue(key, out val))
			return val;

		return defVal;
	}

	/// <summary>
	/// object[] extend
	/// </summary>
	public static T getVal<T>(this object[] list, int index, T defVal)
	{
		// An out-of-range index on either side falls back to defVal.
		if (index < 0 || index > list.Length - 1) return defVal;

		object ret = list[index];
		try	{
			// Null (Empty) and non-convertible objects (Object) are cast directly, while
			// primitives and strings are converted to defVal's runtime type; for example, a stored
			// double 3.7 with an int defVal converts to 4.
			switch (Convert.GetTypeCode(ret))
			{
				case TypeCode.Empty:
				case TypeCode.Object:
					return (T)ret;

				default:
					return (T)Convert.ChangeType(ret, defVal.GetType());
			}
		} catch	{
			// Any cast or conversion failure, such as a non-numeric string going to int, is
			// swallowed and returns defVal.
			return defVal;
		}
	}

	/// <summary>
	/// Linear scan that compares by val.Equals, so overridden Equals methods are used rather than
	/// reference identity.
	/// </summary>
	public static bool contains<T>(this T[] list, T val) 
	{ 
		for ( int i=0; i<list.Length; ++i) 
		{ 
			if (val.Equals(list[i])) return true; 
		}

		return false; 
	}

	/// <summary>
	/// lock time
	/// </summary>
    static Dictionary<string, float> _timeLockList = new Dictionary<string, float>(32);
    /// <summary>
    /// Returns true while key is still inside its lock window. With duration 1, a call at t=10
    /// returns false and records 10, a call at 10.5 returns true and leaves the record alone, and a
    /// call at 11.2 returns false and records 11.2.
    /// </summary>
    public static bool isTimeLock(this string key, float duration = 1f)
    {
		float preTime;
        // An unseen key is treated as last used an hour before startup, so its first call is never
        // locked.
        if ( !_timeLockList.TryGetValue(key, out preTime) )
            preTime = -3600;

        var curTime = Time.realtimeSinceStartup;
        var durTime = curTime - preTime;

        bool lockFlag = (durTime < duration);
        // The timestamp is refreshed only when unlocked, so calls made while locked do not extend
        // the window.
        if ( !lockFlag ) _timeLockList[key] = Time.realtimeSinceStartup;

        return lockFlag;
    }

	/// <summary>
	/// console log
	/// </summary>
	public static void logConsole(this object obj, Color color = default(Color), bool cls = false)
	{
		// Forwards to DebugConsole; the default color is default(Color), meaning all channels
		// zero.
		DebugConsole.log(obj, color, cls);
	}


	/// <summary>
	/// delayCall
	/// </summary>
	public static void delayCall(this MonoBehaviour obj, Action func, float delayTime)
	{
		if (func == null) return;

		int timer = 0;
		// Tweens a throwaway int from 0 to 1 over delayTime, only so that DOTween's OnComplete can
		// act as a timer for func.
		DOTween.To(()=>timer, x=>timer=x, 1, delayTime).OnComplete( ()=>{ func(); } );
	}

	private static IEnumerator coDelayCall(Action func, float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		func();
	}

	/// <summary>
	/// Frame-based delay; the coroutine runs on obj, so it stops if obj is disabled or destroyed.
	/// </summary>
	public static void delayCall(this MonoBehaviour obj, Action func, int frameNum)
	{
		if (func == null) return;

		obj.StartCoroutine( coDelayCallFrame(func, frameNum) );
	}

	private static IEnumerator coDelayCallFrame(Action func, int frameNum)
	{
		// A frameNum of zero or less is raised to 1, so func never runs in the same frame it was
		// scheduled.
		if (frameNum < 1) frameNum = 1;
		for ( int i=0; i<frameNum; ++i ) yield return null;

		func();
	}




	/// <summary>
	/// gameObject extend
	/// </summary>
	public static void gc()
	{
        // Iterates a copy, because removing from _userDataDict while enumerating it would throw.
        var tmpDict = new Dictionary< GameObject, object >( _userDataDict );
        foreach ( var kv in tmpDict )
        {
            GameObject obj = kv.Key;
            // Unity's == treats destroyed GameObjects as null, so this drops entries whose objects
            // no longer exist.
            if ( obj == null ) _userDataDict.Remove( obj );
        }
	}

    /// <summary>
    /// Shared store behind get/setUserdata; entries persist until gc() runs after their objects are
    /// destroyed.
    /// </summary>
    static Dictionary< GameObject, object > _userDataDict = new Dictionary< GameObject, object >(128);

    /// <summary>
    /// Uses the same fallback conversion rules as the object[] getVal: a direct cast for
    /// Empty/Object type codes, Convert.ChangeType to defVal's type otherwise, and defVal on any
    /// failure.
    /// </summary>
    public static T getUserdata<T>(this GameObject obj, T defVal)
    {
        object ret;
        if ( !_userDataDict.TryGetValue(obj, out ret) ) return defVal;

		try	{
			switch (Convert.GetTypeCode(ret))
			{
				case TypeCode.Empty:
				case TypeCode.Object:
					return (T)ret;

				default:
					return (T)Convert.ChangeType(ret, defVal.GetType());
			}
		} catch	{
			return defVal;
		}
    }

    public static object getUserdata(this GameObject obj, object defVal)
    {
        object ret;
        if ( !_userDataDict.TryGetValue(obj, out ret) ) return defVal;

		return ret;
    }

    /// <summary>
    /// Overwrites any earlier value for obj; one slot per object.
    /// </summary>
    public static void setUserdata(this GameObject obj, object val)
    {
		_userDataDict[obj] = val;
    }


	/// <summary>
	/// graphic extend
	/// </summary>
	public static void setAlpha(this UnityEngine.UI.Graphic graphic, float a)
	{
		Color c = graphic.color;
		c.a = a;
		graphic.color = c;
	}

	/// <summary>
	/// list extend
	/// </summary>
	public static void init<T>(this T[] list, T val)
	{
		for ( int i=0; i<list.Length; ++i )
			list[i] = val;
	}

	/// <summary>
	/// gameobject extend
	/// </summary>
	public static void destroy(this GameObject obj)
	{
		GameObject.Destroy(obj);
	}

	public static void setLabel(this GameObject obj, string key, string val)
	{
		// Only a child named key is searched; a missing child or a missing Text component makes
		// the call do nothing.
		Transform trans = obj.transform.FindChild(key);
		if (trans == null) return;

		Text c = trans.GetComponent<Text>();
		if (c == null) return;

		c.text = val;
	}

	/// <summary>
	/// targetColor is updated in place through ref, keeping its alpha.
	/// </summary>
	public static void parseWithoutA(this Color newColor, ref Color targetColor)
	{
        // A near-black newColor (all of r, g, b below 0.005) is ignored, so black acts as "no
        // color" and leaves the target unchanged.
        if ( newColor.r < 0.005f && newColor.g < 0.005f && newColor.b < 0.005f ) return;

		targetColor.r = newColor.r;
		targetColor.g = newColor.g;
		targetColor.b = newColor.b;
	}

    /// <summary>
    /// Picks a floating-score color from the item's color enum, falling back to entry 0 when there
    /// is no ItemManager.
    /// </summary>
    public static Color getScoreColor(this GameObject itemObj)
    {
        ItemManager item = itemObj.GetComponent<ItemManager>();
        if ( item == null ) return Vals.Inst._floatScoreColors[0];

        M_ItemColor itemColor = item.m_Color;
        int colorIndex = (int)itemColor;

        // Bless items share slot 4, any enum value above 6 maps to 0, and an index past the
        // configured array also falls back to entry 0.
        if ( itemColor == M_ItemColor.Color_Bless ) colorIndex = 4;
        if ( colorIndex > 6 ) colorIndex = 0;
        if ( colorIndex > Vals.Inst._floatScoreColors.Length - 1 ) return Vals.Inst._floatScoreColors[0];

        return Vals.Inst._floatScoreColors[colorIndex];
    }



	/// <summary>
	/// enum extend
	/// </summary>
    static Dictionary< Type, Dictionary<int, int> > _enumInfoBuf = new Dictionary< Type, Dictionary<int, int> >(32);
    /// <summary>
    /// Builds, and caches once per enum type, a map from each underlying value to its position in
    /// Enum.GetValues order; for example, {A=0, B=5, C=10} maps to {0:0, 5:1, 10:2}.
    /// </summary>
    static Dictionary<int, int> getEnumInfo(Type eType)
    {
        Dictionary<int, int> enumInfo;
        if ( !_enumInfoBuf.TryGetValue(eType, out enumInfo) ) {
            Array enumValues = Enum.GetValues(eType);
            enumInfo = new Dictionary<int, int>(enumValues.Length);
            for ( int i=0; i<enumValues.Length; ++i ) {
                // The unboxing cast assumes the enum's underlying type is int.
                int val = (int)enumValues.GetValue(i);
                enumInfo[val] = i;
            }

            _enumInfoBuf[eType] = enumInfo;
        }

        return enumInfo;
    }

    /// <summary>
    /// Counts distinct values, taken from the cached map.
    /// </summary>
    public static int enumCount(this Enum e)
    {
        Type eType = e.GetType();
        Dictionary<int, int> enumInfo = getEnumInfo(eType);
        return enumInfo.Count;
    }

    public static int enumIndex(this Enum e)
    {
        Type eType = e.GetType();
        Dictionary<int, int> enumInfo = getEnumInfo(eType);
        // An enum with no members returns -1.
        if ( enumInfo.Count < 1 ) return -1;

        int val = Convert.ToInt32(e);
        // A value that is not a declared member, such as an arbitrary cast int, is not in the map,
        // so the indexer throws KeyNotFoundException.
        return enumInfo[ val ];
    }


	/// <summary>
	/// measure process time
	/// </summary>
	static Dictionary<string, float> _dTimeList = new Dictionary<string, float>(16);
	/// <summary>
	/// Overwrites any running measurement with the same key.
	/// </summary>
	public static void timeStart(this string key)
	{
		_dTimeList[key] = Time.realtimeSinceStartup;
	}

	public static float timeEnd(this string key)
	{
		float iniTime;
		// If timeStart was never called for key, iniTime stays 0, and the result is the time since
		// startup.
		_dTimeList.TryGetValue(key, out iniTime);

		float measureTime = Time.realtimeSinceStartup - iniTime;
		logConsole(measureTime);

		return measureTime;
	}




	/// <summary>
	/// Affects direct children only; grandchildren keep their own activeSelf.
	/// </summary>
	public static void setChildrenActive(this GameObject obj, bool b)
	{
		Transform t = obj.transform;

		int childCount = t.childCount;
		for ( int i=0; i<childCount; ++i )
		{
			Transform child = t.GetChild(i);
			// Skips children already in the requested state, so no redundant SetActive calls are
			// made.
			if ( child.gameObject.activeSelf == b ) continue;

			child.gameObject.SetActive(b);
		}
	}

    /// <summary>
    /// Gets or adds the component, so repeated calls on one object share a single GuiEvt and its
    /// subscribers.
    /// </summary>
    public static GuiEvt onGui(this GameObject obj)
    {
        GuiEvt evts = obj.GetComponent<GuiEvt>();
        if (evts == null) evts = obj.AddComponent<GuiEvt>();

        return evts;
	}
}


/// <summary>
/// Overrides each EventTrigger handler without calling base, so the inherited triggers list is not
/// run for these events; only the C# events below fire.
/// </summary>
public class GuiEvt : UnityEngine.EventSystems.EventTrigger
{
	public event Action<GameObject, UnityEngine.EventSystems.PointerEventData> dragStart;
	public event Action<GameObject, UnityEngine.EventSystems.PointerEventData> drag;
	public event Action<GameObject, UnityEngine.EventSystems.PointerEventData> drop;
	public event Action<GameObject, UnityEngine.EventSystems.PointerEventData> dragEnd;
	public event Action<GameObject, UnityEngine.EventSystems.PointerEventData> click;
	public event Action<GameObject, UnityEngine.EventSystems.PointerEventData> clickDown;
	public event Action<GameObject, UnityEngine.EventSystems.PointerEventData> enter;
	public event Action<GameObject, UnityEngine.EventSystems.PointerEventData> exit;
	public event Action<GameObject, UnityEngine.EventSystems.PointerEventData> clickUp;
	public event Action<GameObject, UnityEngine.EventSystems.PointerEventData> scroll;
	public event Action<GameObject, UnityEngine.EventSystems.BaseEventData>    select;
	public event Action<GameObject, UnityEngine.EventSystems.BaseEventData>    updateSelected;


	public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if ( dragStart != null) dragStart(gameObject, eventData);
	}

	public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if ( drag != null ) drag(gameObject, eventData);
	}

	public override void OnDrop(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if ( drop != null ) drop(gameObject, eventData);
	}

	public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if ( dragEnd != null ) dragEnd(gameObject, eventData);
	}

	public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if ( click != null ) click(gameObject, eventData);
	}

	public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if ( clickDown != null ) clickDown(gameObject, eventData);
	}

	public override void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if ( enter != null ) enter(gameObject, eventData);
	}

	public override void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if ( exit != null ) exit(gameObject, eventData);
	}

	public override void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if ( clickUp != null ) clickUp(gameObject, eventData);
	}

	public override void OnScroll(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if ( scroll != null ) scroll(gameObject, eventData);
	}

	public override void OnSelect(UnityEngine.EventSystems.BaseEventData eventData)
	{
		if ( select != null ) select(gameObject, eventData);
	}

	public override void OnUpdateSelected(UnityEngine.EventSystems.BaseEventData eventData)
	{
		if ( updateSelected != null ) updateSelected(gameObject, eventData);
	}
}
