// Stand-in for the phone the game runs on: Unity's Android bridge (AndroidJavaClass/AndroidJavaObject) and the
// Java activity behind "com.unity3d.player.UnityPlayer". No ad is ever ready (an interstitial that isn't shown
// answers closed at once), analytics calls are taken and dropped,
// a purchase answers unpaid (onIapCancel, sent to the game object as Java's UnitySendMessage would). Only a test's own
// call (Device.PayPurchases, Device.VideoReady, Device.Offline) makes a purchase pay, a video be ready or the network fail.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Device
	{
		/// <summary>Set by a test only: purchases answer paid (onIapOk) instead of unpaid.</summary>
		public static bool PayPurchases;
		/// <summary>Set by a test only: a rewarded video is ready and plays to its end.</summary>
		public static bool VideoReady;
		/// <summary>Set by a test only: the phone has no network, so a web request fails and its text is empty.</summary>
		public static bool Offline;

		static Device() { Engine.resets.Add(() => { PayPurchases = false; VideoReady = false; Offline = false; }); }

		// What Java's UnitySendMessage does: the named method of the object that hosts the receiver, on a later frame.
		internal static void SendToGame(string receiverType, string method, string arg)
		{
			Engine.Later(0, () =>
			{
				foreach (MonoBehaviour m in Object.FindObjectsOfType<MonoBehaviour>())
					if (m.GetType().Name == receiverType) { m.gameObject.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver); return; }
			});
		}

		internal static object Answer(string method, object[] args)
		{
			string first = args != null && args.Length > 0 ? Convert.ToString(args[0]) : "";
			switch (method)
			{
				case "iapBuy":
					SendToGame("Aux_UnityAndroid", PayPurchases ? "onIapOk" : "onIapCancel", first);
					return null;
				case "showAdInter":
					// no interstitial is ready: none shows, and the activity answers that it is over
					SendToGame("Aux_UnityAndroid", "onAdInterClosed", first);
					return false;
				case "hasAdVideo":
					return VideoReady;
				case "showAdVideo":
					if (VideoReady)
					{
						SendToGame("Aux_UnityAndroid", "onAdVideoShown", "");
						SendToGame("Aux_UnityAndroid", "onAdVideoClosed", "");
					}
					else SendToGame("Aux_UnityAndroid", "onAdVideoNotFound", "");
					return null;
				default:
					return null;    // no ad ready, analytics dropped
			}
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		internal readonly string _class;
		public AndroidJavaObject(string className, params object[] args) { _class = className; }
		public void Call(string method, params object[] args) => Device.Answer(method, args);
		public T Call<T>(string method, params object[] args)
		{
			object r = Device.Answer(method, args);
			return r is T t ? t : default;
		}
		/// <summary>
		/// Only UnityPlayer.currentActivity answers in this stub; any other static field gives
		/// default, unlike Unity, which reads the Java field.
		/// </summary>
		public T GetStatic<T>(string field) => typeof(T) == typeof(AndroidJavaObject) && field == "currentActivity" && _class == "com.unity3d.player.UnityPlayer"
			? (T)(object)new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity") : default;
		public void CallStatic(string method, params object[] args) => Device.Answer(method, args);
		public T CallStatic<T>(string method, params object[] args) => Call<T>(method, args);
		/// <summary>
		/// Frees nothing in this stub; Unity's Dispose releases the Java object reference.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	// Unity's web request: the game server (game.example) is the in-process stand-in in stubs/GameServer; other hosts, and any while offline, answer empty.
	public class WWW : IDisposable
	{
		public string text { get; }
		/// <summary>
		/// Done at once in this stub; Unity's WWW loads asynchronously and isDone stays false until
		/// the download ends.
		/// </summary>
		public bool isDone => true;
		public float progress => 1;
		public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text ?? "");
		public Texture2D texture => new Texture2D();
		public WWW(string url)
		{
			if (new Uri(url).Host == "game.example" && !Device.Offline) text = GameServer.Server.Answer(url);
			else text = "";
		}
		// a POST: the stand-in server reads the form's fields as it reads the query's
		public WWW(string url, WWWForm form) : this(url + form.fields) { }
		public void Dispose() { }
	}

	public class WWWForm
	{
		internal string fields = "";
		public void AddField(string fieldName, string value) => fields += "&" + Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value);
	}
}
