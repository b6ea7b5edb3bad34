// Stand-in for the Spine runtime (outside library, spine-csharp 3.x): animation state, tracks, events and skeleton data.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	// Art data: the skeleton's animations with their durations and user events. An animation the data does not declare
	// plays for the default time with no events; the scene set-up declares the rest with SetAnimation.
	public class SkeletonData
	{
		internal const float DefaultDuration = 1f;
		public readonly List<Animation> Animations = new List<Animation>();

		public Animation FindAnimation(string animationName)
		{
			if (animationName == null) throw new ArgumentNullException(nameof(animationName));
			Animation a = Animations.Find(x => x.Name == animationName);
			// An unknown name gets a new animation of DefaultDuration with no events. Spine's
			// FindAnimation returns null instead, and its AnimationState.SetAnimation throws for
			// such a name.
			if (a == null) Animations.Add(a = new Animation(animationName, DefaultDuration));
			return a;
		}

		/// <summary>Not Spine's: declares an animation's duration and its user events (name, time), as the art would.</summary>
		public SkeletonData SetAnimation(string animationName, float duration, params (string name, float time)[] events)
		{
			Animation a = FindAnimation(animationName);
			a.Duration = duration;
			a.events.Clear();
			a.events.AddRange(events);
			a.events.Sort((x, y) => x.time.CompareTo(y.time));
			return this;
		}
	}

	public class Animation
	{
		public readonly string Name;
		public float Duration;
		internal readonly List<(string name, float time)> events = new List<(string, float)>();

		internal Animation(string name, float duration) { Name = name; Duration = duration; }
		// The user events with lastTime < time <= now, as Spine's event timeline fires them.
		internal void Fired(float lastTime, float time, bool loop, List<Event> fired)
		{
			if (loop && Duration > 0)
			{
				time %= Duration;
				if (lastTime > 0) lastTime %= Duration;
				if (lastTime > time) { Fired(lastTime, float.MaxValue, false, fired); lastTime = -1; }
			}
			foreach ((string name, float t) in events) if (t > lastTime && t <= time) fired.Add(new Event(name));
		}
	}

	public class Event
	{
		readonly string name;
		internal Event(string name) { this.name = name; }
		public override string ToString() => name;
	}

	public class AnimationStateData
	{
		public readonly SkeletonData SkeletonData;
		internal AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData ?? new SkeletonData(); }
	}

	public class Skeleton
	{
		public readonly SkeletonData Data;
		internal Skeleton(SkeletonData data) { Data = data ?? new SkeletonData(); }
		// Skins and poses are art: nothing to do.
		public void SetSkin(string skinName) { }
		public void SetSlotsToSetupPose() { }
	}

	public class TrackEntry
	{
		public readonly Animation Animation;
		public bool Loop;
		internal float time, lastTime = -1, endTime, delay;
		internal TrackEntry next;
		internal bool ended;   // End already sent (Spine would recurse when an End handler replaces its own track)

		public event AnimationState.StartEndDelegate End;
		public event AnimationState.CompleteDelegate Complete;
		public event AnimationState.EventDelegate Event;

		internal TrackEntry(Animation animation, bool loop) { Animation = animation; Loop = loop; endTime = animation.Duration; }
		public override string ToString() => Animation.Name;

		internal void OnEnd(AnimationState s, int i) => AnimationState.Send(End, h => h(s, i));
		internal void OnComplete(AnimationState s, int i, int n) => AnimationState.Send(Complete, h => h(s, i, n));
		internal void OnEvent(AnimationState s, int i, Event e) => AnimationState.Send(Event, h => h(s, i, e));
	}

	public class AnimationState
	{
		public delegate void StartEndDelegate(AnimationState state, int trackIndex);
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
		public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);

		public event StartEndDelegate Start, End;
		public event CompleteDelegate Complete;
		public event EventDelegate Event;

		// Times are compared within Eps, as the engine's timers, so sums of 1/30 s steps land on the frame due.
		const float Eps = 1e-4f;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();
		readonly List<Event> fired = new List<Event>();
		public AnimationStateData Data { get; }
		public float TimeScale = 1;

		internal AnimationState(AnimationStateData data) { Data = data ?? new AnimationStateData(null); }

		public TrackEntry GetCurrent(int trackIndex) => trackIndex < tracks.Count ? tracks[trackIndex] : null;

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			TrackEntry entry = new TrackEntry(Data.SkeletonData.FindAnimation(animationName), loop);
			SetCurrent(trackIndex, entry);
			return entry;
		}

		// Queued after the last entry of the track; delay <= 0 means when that entry's duration (or loop) is over.
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			TrackEntry entry = new TrackEntry(Data.SkeletonData.FindAnimation(animationName), loop);
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null) { SetCurrent(trackIndex, entry); return entry; }
			while (last.next != null) last = last.next;
			last.next = entry;
			entry.delay = delay <= 0 ? delay + last.endTime : delay;
			return entry;
		}

		internal void ClearTrack(int trackIndex)
		{
			TrackEntry current = GetCurrent(trackIndex);
			if (current == null) return;
			SendEnd(current, trackIndex);
			if (tracks[trackIndex] == current) tracks[trackIndex] = null;   // unless an End handler put another there
		}

		void SetCurrent(int index, TrackEntry entry)
		{
			while (tracks.Count <= index) tracks.Add(null);
			TrackEntry current = tracks[index];
			if (current != null) SendEnd(current, index);   // still current while End runs
			tracks[index] = entry;
			Send(Start, h => h(this, index));
		}

		void SendEnd(TrackEntry entry, int index)
		{
			if (entry.ended) return;
			entry.ended = true;
			entry.OnEnd(this, index);
			Send(End, h => h(this, index));
		}

		// Moves time on: Complete at the end of each loop (or of the duration), the next queued entry when due,
		// End and an empty track when a non-looping entry is over with nothing queued.
		internal void Update(float delta)
		{
			delta *= TimeScale;
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry current = tracks[i];
				if (current == null) continue;
				float time = current.time + delta, end = current.endTime;
				current.time = time;
				float t = time + Eps, last = current.lastTime + Eps;
				if (current.Loop ? end > 0 && last % end > t % end : last < end && t >= end)
				{
					int count = end > 0 ? (int)(t / end) : 1;
					current.OnComplete(this, i, count);
					Send(Complete, h => h(this, i, count));
					if (tracks[i] != current) continue;
				}
				TrackEntry next = current.next;
				if (next != null)
				{
					next.time = current.lastTime - next.delay;
					if (next.time + Eps >= 0) SetCurrent(i, next);
				}
				else if (!current.Loop && last >= end) ClearTrack(i);
			}
		}

		// Fires the user events the tracks passed since the last call.
		internal void Apply()
		{
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry current = tracks[i];
				if (current == null) continue;
				float time = current.Loop ? current.time : Math.Min(current.time, current.endTime);
				fired.Clear();
				current.Animation.Fired(current.lastTime + Eps, time + Eps, current.Loop, fired);
				foreach (Event e in fired.ToArray())
				{
					current.OnEvent(this, i, e);
					Send(Event, h => h(this, i, e));
				}
				current.lastTime = current.time;
			}
		}

		// Each handler on its own: one that throws is logged and the rest still run.
		internal static void Send<T>(T handlers, Action<T> call) where T : Delegate
		{
			if (handlers == null) return;
			foreach (Delegate h in handlers.GetInvocationList())
				try { call((T)h); } catch (Exception e) { Debug.LogException(e); }
		}
	}
}
