// Stand-in for the Spine runtime (outside library, spine-unity 3.x): the skeleton component and its data asset.
using System.Runtime.CompilerServices;
using UnityEngine;
using Spine;

namespace Spine.Unity
{
	// Plays animations by name on tracks, advancing each frame by Time.deltaTime * timeScale * state.TimeScale.
	public class SkeletonAnimation : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset = new SkeletonDataAsset();   // the art data, shared by a prefab's clones
		public string initialSkinName;
		public bool loop;
		public float timeScale = 1;
		[SerializeField] string _animationName;

		// Instantiate copies every field, so a clone knows by the id whether the state it holds is its own.
		int initializedFor;
		AnimationState _state;
		Skeleton _skeleton;

		public AnimationState state { get { Initialize(false); return _state; } }
		public Skeleton skeleton { get { Initialize(false); return _skeleton; } }
		public Skeleton Skeleton => skeleton;

		// The animation on track 0; setting it plays it there with the current `loop`.
		public string AnimationName
		{
			get => state.GetCurrent(0)?.Animation.Name;
			set
			{
				_animationName = value;
				TrackEntry current = state.GetCurrent(0);
				if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
				else if (current == null || current.Animation.Name != value || current.Loop != loop) state.SetAnimation(0, value, loop);
			}
		}

		/// <summary>Builds the skeleton and the state afresh (handlers go with the old state), with the initial skin and animation.</summary>
		public void Reset() => Initialize(true);

		void Initialize(bool overwrite)
		{
			if (!overwrite && initializedFor == GetInstanceID()) return;
			initializedFor = GetInstanceID();
			_skeleton = new Skeleton(skeletonDataAsset?.GetSkeletonData(false));
			if (!string.IsNullOrEmpty(initialSkinName)) _skeleton.SetSkin(initialSkinName);
			_state = new AnimationState(skeletonDataAsset?.GetAnimationStateData() ?? new AnimationStateData(_skeleton.Data));
			if (!string.IsNullOrEmpty(_animationName)) _state.SetAnimation(0, _animationName, loop);
		}

		void Awake() => Initialize(false);

		void Update()
		{
			state.Update(Time.deltaTime * timeScale);
			_state.Apply();
		}

#pragma warning disable CA2255
		// A SkeletonAnimation the code asks for by this name and does not find is added as the one the other callers name.
		[ModuleInitializer]
		internal static void Register() => Engine.SetConcrete(typeof(SkeletonAnimation), typeof(global::SkeletonAnimation));
#pragma warning restore CA2255
	}
}

// The game names these bare, most files without `using Spine.Unity` (older spine-unity kept them global).
public class SkeletonAnimation : Spine.Unity.SkeletonAnimation { }

// The skeleton's art data; a scene set-up declares animations with GetSkeletonData(false).SetAnimation(...).
public class SkeletonDataAsset : UnityEngine.Object
{
	SkeletonData data;
	AnimationStateData stateData;

	/// <summary>
	/// Makes an empty SkeletonData on first call and ignores quiet; spine-unity's reads the
	/// skeleton file and gives null when none is set.
	/// </summary>
	public SkeletonData GetSkeletonData(bool quiet) => data ??= new SkeletonData();
	public AnimationStateData GetAnimationStateData() => stateData ??= new AnimationStateData(GetSkeletonData(false));
}
