// Stand-in for the skeleton animation runtime (Spine): the skeleton, its data and the animation state with tracks; it keeps the animations it is asked to play and advances their time.
using System;
using System.Collections.Generic;

namespace Spine
{
	/// <summary>
	/// An animation by name. The skeleton files are not read, so an animation has no keys and its
	/// duration is 0 unless set.
	/// </summary>
	public class Animation
	{
		public Animation(string name, float duration)
		{
			Name = name;
			Duration = duration;
		}

		public string Name { get; private set; }

		public float Duration { get; set; }

		public override string ToString()
		{
			return Name;
		}
	}

	public class Skin
	{
		public Skin(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }

		public override string ToString()
		{
			return Name;
		}
	}

	/// <summary>
	/// The animations and skins of a skeleton, made on demand by name (the skeleton file is not
	/// read).
	/// </summary>
	public class SkeletonData
	{
		private readonly List<Animation> animations = new List<Animation>();

		private readonly List<Skin> skins = new List<Skin>();

		public SkeletonData(string name)
		{
			Name = name;
		}

		public string Name { get; set; }

		public List<Animation> Animations
		{
			get { return animations; }
		}

		public List<Skin> Skins
		{
			get { return skins; }
		}

		public Animation FindAnimation(string animationName)
		{
			return animations.Find(a => a.Name == animationName);
		}

		public Skin FindSkin(string skinName)
		{
			return skins.Find(s => s.Name == skinName);
		}

		internal Animation GetOrAddAnimation(string animationName)
		{
			Animation animation = FindAnimation(animationName);
			if (animation == null)
			{
				animation = new Animation(animationName, 0f);
				animations.Add(animation);
			}
			return animation;
		}

		internal Skin GetOrAddSkin(string skinName)
		{
			Skin skin = FindSkin(skinName);
			if (skin == null)
			{
				skin = new Skin(skinName);
				skins.Add(skin);
			}
			return skin;
		}
	}

	public class Skeleton
	{
		public Skeleton(SkeletonData data)
		{
			Data = data;
			ScaleX = 1f;
			ScaleY = 1f;
		}

		public SkeletonData Data { get; private set; }

		public Skin Skin { get; private set; }

		public float ScaleX { get; set; }

		public float ScaleY { get; set; }

		public float X { get; set; }

		public float Y { get; set; }

		public void SetSkin(string skinName)
		{
			Skin = string.IsNullOrEmpty(skinName) ? null : Data.GetOrAddSkin(skinName);
		}

		public void SetSkin(Skin newSkin)
		{
			Skin = newSkin;
		}

		/// <summary>
		/// Bones and slots have no pose here; nothing to reset.
		/// </summary>
		public void SetToSetupPose()
		{
		}

		public void SetBonesToSetupPose()
		{
		}

		public void SetSlotsToSetupPose()
		{
		}
	}

	public class TrackEntry
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);

		public event TrackEntryDelegate Start;

		public event TrackEntryDelegate Complete;

		public event TrackEntryDelegate End;

		internal TrackEntry next;

		internal bool completeFired;

		public TrackEntry()
		{
			TimeScale = 1f;
		}

		public int TrackIndex { get; internal set; }

		public Animation Animation { get; internal set; }

		public bool Loop { get; set; }

		public float Delay { get; set; }

		/// <summary>
		/// Seconds the entry has played.
		/// </summary>
		public float TrackTime { get; set; }

		public float TimeScale { get; set; }

		public float AnimationTime
		{
			get
			{
				float duration = Animation == null ? 0f : Animation.Duration;
				if (Loop && duration > 0f)
				{
					return TrackTime % duration;
				}
				return Math.Min(TrackTime, duration);
			}
		}

		public bool IsComplete
		{
			get { return Animation != null && TrackTime >= Animation.Duration; }
		}

		public TrackEntry Next
		{
			get { return next; }
		}

		internal void RaiseStart()
		{
			if (Start != null)
			{
				Start(this);
			}
		}

		internal void RaiseComplete()
		{
			if (Complete != null)
			{
				Complete(this);
			}
		}

		internal void RaiseEnd()
		{
			if (End != null)
			{
				End(this);
			}
		}

		public override string ToString()
		{
			return Animation == null ? "<none>" : Animation.Name;
		}
	}

	/// <summary>
	/// Tracks of playing animations. SetAnimation replaces a track's animation; AddAnimation
	/// queues one to follow when the current one completes (after its delay). Update advances the
	/// tracks' time and raises Start, Complete and End.
	/// </summary>
	public class AnimationState
	{
		private readonly List<TrackEntry> tracks = new List<TrackEntry>();

		private readonly SkeletonData data;

		public event TrackEntry.TrackEntryDelegate Start;

		public event TrackEntry.TrackEntryDelegate Complete;

		public event TrackEntry.TrackEntryDelegate End;

		public AnimationState(SkeletonData data)
		{
			this.data = data;
			TimeScale = 1f;
		}

		public float TimeScale { get; set; }

		public SkeletonData Data
		{
			get { return data; }
		}

		public List<TrackEntry> Tracks
		{
			get { return tracks; }
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			if (string.IsNullOrEmpty(animationName))
			{
				throw new ArgumentException("animationName cannot be null or empty.", "animationName");
			}
			return SetAnimation(trackIndex, data.GetOrAddAnimation(animationName), loop);
		}

		public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
		{
			if (animation == null)
			{
				throw new ArgumentNullException("animation");
			}
			TrackEntry current = GetCurrent(trackIndex);
			if (current != null)
			{
				EndEntry(current);
			}
			TrackEntry entry = new TrackEntry { TrackIndex = trackIndex, Animation = animation, Loop = loop };
			SetCurrent(trackIndex, entry);
			return entry;
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			if (string.IsNullOrEmpty(animationName))
			{
				throw new ArgumentException("animationName cannot be null or empty.", "animationName");
			}
			return AddAnimation(trackIndex, data.GetOrAddAnimation(animationName), loop, delay);
		}

		public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
		{
			if (animation == null)
			{
				throw new ArgumentNullException("animation");
			}
			TrackEntry entry = new TrackEntry { TrackIndex = trackIndex, Animation = animation, Loop = loop, Delay = delay };
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null)
			{
				SetCurrent(trackIndex, entry);
				return entry;
			}
			while (last.next != null)
			{
				last = last.next;
			}
			last.next = entry;
			return entry;
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		public void ClearTrack(int trackIndex)
		{
			TrackEntry current = GetCurrent(trackIndex);
			if (current != null)
			{
				EndEntry(current);
				tracks[trackIndex] = null;
			}
		}

		public void ClearTracks()
		{
			for (int i = 0; i < tracks.Count; i++)
			{
				ClearTrack(i);
			}
		}

		/// <summary>
		/// Advances every track by delta seconds (times the state's and the entry's time scale).
		/// A non-looping entry completes when its time reaches the animation's duration; a queued
		/// entry then follows once its delay has passed too.
		/// </summary>
		public void Update(float delta)
		{
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry entry = tracks[i];
				if (entry == null)
				{
					continue;
				}
				entry.TrackTime += delta * TimeScale * entry.TimeScale;
				float duration = entry.Animation.Duration;
				if (!entry.completeFired && entry.TrackTime >= duration)
				{
					entry.completeFired = !entry.Loop || duration <= 0f;
					entry.RaiseComplete();
					if (Complete != null)
					{
						Complete(entry);
					}
				}
				if (entry.next != null && entry.TrackTime >= Math.Max(duration, entry.next.Delay))
				{
					TrackEntry next = entry.next;
					EndEntry(entry);
					SetCurrent(i, next);
				}
			}
		}

		private void SetCurrent(int trackIndex, TrackEntry entry)
		{
			while (tracks.Count <= trackIndex)
			{
				tracks.Add(null);
			}
			tracks[trackIndex] = entry;
			entry.RaiseStart();
			if (Start != null)
			{
				Start(entry);
			}
		}

		private void EndEntry(TrackEntry entry)
		{
			entry.RaiseEnd();
			if (End != null)
			{
				End(entry);
			}
		}
	}
}
