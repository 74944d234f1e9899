// Stand-in for the skeleton animation runtime's engine components (Spine.Unity): SkeletonGraphic and SkeletonAnimation keep the skeleton and the animation state they are asked for and advance it each frame; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
	/// <summary>
	/// The skeleton asset. The skeleton file is not read: its data holds the animations and skins
	/// asked for by name.
	/// </summary>
	public class SkeletonDataAsset : ScriptableObject
	{
		private SkeletonData skeletonData;

		public SkeletonData GetSkeletonData(bool quiet)
		{
			if (skeletonData == null)
			{
				skeletonData = new SkeletonData(name);
			}
			return skeletonData;
		}

		public void Clear()
		{
			skeletonData = null;
		}
	}

	public interface ISkeletonAnimation
	{
		Skeleton Skeleton { get; }
	}

	public interface IAnimationStateComponent
	{
		AnimationState AnimationState { get; }
	}

	/// <summary>
	/// Builds the skeleton and animation state from the data asset and plays the starting
	/// animation; shared by the two components.
	/// </summary>
	internal sealed class SkeletonRuntime
	{
		internal Skeleton skeleton;

		internal AnimationState state;

		internal bool Initialize(SkeletonDataAsset asset, string skinName, string startingAnimation, bool startingLoop, bool overwrite)
		{
			if (state != null && !overwrite)
			{
				return true;
			}
			skeleton = null;
			state = null;
			if (asset == null)
			{
				return false;
			}
			SkeletonData data = asset.GetSkeletonData(false);
			skeleton = new Skeleton(data);
			if (!string.IsNullOrEmpty(skinName))
			{
				skeleton.SetSkin(skinName);
			}
			state = new AnimationState(data);
			if (!string.IsNullOrEmpty(startingAnimation))
			{
				state.SetAnimation(0, startingAnimation, startingLoop);
			}
			return true;
		}
	}

	/// <summary>
	/// The skeleton on a canvas.
	/// </summary>
	public class SkeletonGraphic : MaskableGraphic, ISkeletonAnimation, IAnimationStateComponent
	{
		public SkeletonDataAsset skeletonDataAsset;

		public string initialSkinName;

		public string startingAnimation;

		public bool startingLoop;

		public float timeScale = 1f;

		public bool freeze;

		public bool unscaledTime;

		private readonly SkeletonRuntime runtime = new SkeletonRuntime();

		public Skeleton Skeleton
		{
			get
			{
				Initialize(false);
				return runtime.skeleton;
			}
		}

		public AnimationState AnimationState
		{
			get
			{
				Initialize(false);
				return runtime.state;
			}
		}

		public SkeletonData SkeletonData
		{
			get { return Skeleton == null ? null : Skeleton.Data; }
		}

		public bool IsValid
		{
			get { return runtime.skeleton != null; }
		}

		protected override void Awake()
		{
			base.Awake();
			Initialize(false);
		}

		/// <summary>
		/// Builds the skeleton and state (again, when overwrite) and plays startingAnimation.
		/// </summary>
		public void Initialize(bool overwrite)
		{
			runtime.Initialize(skeletonDataAsset, initialSkinName, startingAnimation, startingLoop, overwrite);
		}

		public void Clear()
		{
			runtime.skeleton = null;
			runtime.state = null;
		}

		public virtual void Update()
		{
			if (freeze)
			{
				return;
			}
			Update(unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
		}

		public virtual void Update(float deltaTime)
		{
			if (runtime.state != null)
			{
				runtime.state.Update(deltaTime * timeScale);
			}
		}
	}

	/// <summary>
	/// The skeleton in the world. Setting AnimationName plays that animation on track 0.
	/// </summary>
	public class SkeletonAnimation : MonoBehaviour, ISkeletonAnimation, IAnimationStateComponent
	{
		public SkeletonDataAsset skeletonDataAsset;

		public string initialSkinName;

		[SerializeField]
		protected string _animationName;

		public bool loop;

		public float timeScale = 1f;

		private readonly SkeletonRuntime runtime = new SkeletonRuntime();

		public Skeleton Skeleton
		{
			get
			{
				Initialize(false);
				return runtime.skeleton;
			}
		}

		public AnimationState AnimationState
		{
			get
			{
				Initialize(false);
				return runtime.state;
			}
		}

		public AnimationState state
		{
			get { return AnimationState; }
		}

		public bool valid
		{
			get { return runtime.skeleton != null; }
		}

		/// <summary>
		/// The animation on track 0; setting it plays it (looping as loop says), null or empty
		/// clears the track.
		/// </summary>
		public string AnimationName
		{
			get
			{
				AnimationState s = AnimationState;
				TrackEntry entry = s == null ? null : s.GetCurrent(0);
				return entry == null ? null : entry.Animation.Name;
			}
			set
			{
				_animationName = value;
				AnimationState s = AnimationState;
				if (s == null)
				{
					return;
				}
				if (string.IsNullOrEmpty(value))
				{
					s.ClearTrack(0);
				}
				else
				{
					s.SetAnimation(0, value, loop);
				}
			}
		}

		protected virtual void Awake()
		{
			Initialize(false);
		}

		public virtual void Initialize(bool overwrite)
		{
			runtime.Initialize(skeletonDataAsset, initialSkinName, _animationName, loop, overwrite);
		}

		public virtual void ClearState()
		{
			if (runtime.state != null)
			{
				runtime.state.ClearTracks();
			}
		}

		public virtual void Update()
		{
			Update(Time.deltaTime);
		}

		public virtual void Update(float deltaTime)
		{
			if (runtime.state != null)
			{
				runtime.state.Update(deltaTime * timeScale);
			}
		}
	}
}
