// Stands in for the engine's Animation, AnimationState and AnimationClip: which clips are playing, and their time, advancing with Time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		internal float m_Length = 1f;

		public AnimationClip() { }

		public float length { get { return m_Length; } }
		public float frameRate = 30f;
		public WrapMode wrapMode = WrapMode.Default;
	}

	public sealed class AnimationState
	{
		internal Animation m_Animation;
		internal bool m_Playing;

		public string name;
		public AnimationClip clip;
		public int layer;
		public float speed = 1f;
		public float time;
		public float weight;
		public bool enabled { get { return m_Playing; } set { m_Playing = value; } }
		public WrapMode wrapMode = WrapMode.Default;
		public AnimationBlendMode blendMode = AnimationBlendMode.Blend;

		public float length { get { return clip != null ? clip.length : 1f; } }
		public float normalizedSpeed
		{
			get { return length > 0f ? speed / length : speed; }
			set { speed = value * length; }
		}
		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		internal WrapMode EffectiveWrap
		{
			get
			{
				if (wrapMode != WrapMode.Default) return wrapMode;
				if (m_Animation != null && m_Animation.wrapMode != WrapMode.Default) return m_Animation.wrapMode;
				return clip != null ? clip.wrapMode : WrapMode.Default;
			}
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_States = new List<AnimationState>();

		public AnimationClip clip;
		public bool playAutomatically = true;
		public bool animatePhysics;
		public AnimationCullingType cullingType = AnimationCullingType.AlwaysAnimate;
		public WrapMode wrapMode = WrapMode.Default;

		// A state for any name: one not added yet is made on demand with a one-second clip.
		public AnimationState this[string name]
		{
			get
			{
				// Unity gives null for a name with no state; this stub adds a state with a fresh
				// one-second clip instead, so every name looks present to the methods that call
				// this.
				if (name == null) return null;
				AnimationState s = Find(name);
				if (s != null) return s;
				AnimationClip c = new AnimationClip();
				c.m_Name = name;
				return AddState(c, name);
			}
		}

		AnimationState Find(string name)
		{
			foreach (AnimationState s in m_States)
				if (s.name == name) return s;
			return null;
		}

		AnimationState AddState(AnimationClip c, string name)
		{
			AnimationState s = Find(name);
			if (s == null)
			{
				s = new AnimationState();
				s.m_Animation = this;
				s.name = name;
				m_States.Add(s);
			}
			s.clip = c;
			return s;
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_States) if (s.m_Playing) return true;
				return false;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) { Debug.LogError("Animation.AddClip: clip is null"); return; }
			AddState(clip, newName);
		}
		/// <summary>
		/// The frame range is ignored here and the whole clip is added; Unity cuts a new clip from
		/// firstFrame to lastFrame.
		/// </summary>
		public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame) { AddClip(clip, newName); }
		public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame) { AddClip(clip, newName); }

		public void RemoveClip(AnimationClip clip) { m_States.RemoveAll(s => s.clip == clip); }
		public void RemoveClip(string clipName) { m_States.RemoveAll(s => s.name == clipName); }

		public AnimationClip GetClip(string name)
		{
			AnimationState s = Find(name);
			return s != null ? s.clip : null;
		}

		public int GetClipCount() { return m_States.Count; }

		public IEnumerator GetEnumerator() { return new List<AnimationState>(m_States).GetEnumerator(); }

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode)
		{
			if (clip == null) return false;
			return Play(Find(clip.name) != null ? clip.name : AddState(clip, clip.name).name, mode);
		}
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		/// <summary>
		/// Unity returns false when no state has this name; here the indexer makes one, so the call
		/// always succeeds.
		/// </summary>
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = this[animation];
			foreach (AnimationState o in m_States)
				if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) { o.m_Playing = false; o.time = 0f; }
			s.m_Playing = true;
			s.weight = 1f;
			return true;
		}

		/// <summary>
		/// There is no fade in this stub: the clip starts at once at full weight and the others on
		/// its layer stop, while Unity fades them over fadeLength.
		/// </summary>
		public void CrossFade(string animation) { Play(animation, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength) { Play(animation, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }

		public void Blend(string animation) { Blend(animation, 1f, 0.3f); }
		public void Blend(string animation, float targetWeight) { Blend(animation, targetWeight, 0.3f); }
		/// <summary>
		/// The target weight is set at once and fadeLength is ignored; Unity moves the weight
		/// towards it over fadeLength.
		/// </summary>
		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState s = this[animation];
			s.m_Playing = true;
			s.weight = targetWeight;
		}

		public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
		public AnimationState PlayQueued(string animation, QueueMode queue) { return PlayQueued(animation, queue, PlayMode.StopSameLayer); }
		/// <summary>
		/// The queue mode is ignored and the clip starts at once; Unity's CompleteOthers waits for
		/// the other clips to end and plays a copy of the state.
		/// </summary>
		public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
		{
			Play(animation, mode);
			return this[animation];
		}
		public AnimationState CrossFadeQueued(string animation) { return PlayQueued(animation); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength) { return PlayQueued(animation); }

		public bool IsPlaying(string name)
		{
			AnimationState s = Find(name);
			return s != null && s.m_Playing;
		}

		public void Stop()
		{
			foreach (AnimationState s in m_States) { s.m_Playing = false; s.time = 0f; }
		}
		public void Stop(string name)
		{
			AnimationState s = Find(name);
			if (s != null) { s.m_Playing = false; s.time = 0f; }
		}

		public void Rewind() { foreach (AnimationState s in m_States) s.time = 0f; }
		public void Rewind(string name) { AnimationState s = Find(name); if (s != null) s.time = 0f; }
		/// <summary>
		/// Empty here; Unity applies the current state of every playing clip to the object.
		/// </summary>
		public void Sample() { }

		// Plays the default clip when first enabled, as playAutomatically asks.
		bool m_AutoPlayed;

		internal override void Tick(float deltaTime)
		{
			if (!enabled) return;
			if (!m_AutoPlayed)
			{
				m_AutoPlayed = true;
				if (playAutomatically && clip != null && !isPlaying) Play();
			}
			foreach (AnimationState s in m_States.ToArray())
			{
				if (!s.m_Playing) continue;
				s.time += deltaTime * s.speed;
				WrapMode w = s.EffectiveWrap;
				if (w == WrapMode.Loop || w == WrapMode.PingPong) continue;
				if (w == WrapMode.ClampForever)
				{
					if (s.time > s.length) s.time = s.length;
					continue;
				}
				if (s.time >= s.length || s.time < 0f) { s.m_Playing = false; s.time = 0f; }
			}
		}

		internal override void CopyFrom(Component source, Dictionary<Object, Object> map)
		{
			Animation a = (Animation)source;
			clip = a.clip;
			playAutomatically = a.playAutomatically;
			animatePhysics = a.animatePhysics;
			cullingType = a.cullingType;
			wrapMode = a.wrapMode;
			foreach (AnimationState s in a.m_States)
			{
				AnimationState n = AddState(s.clip, s.name);
				n.layer = s.layer;
				n.speed = s.speed;
				n.wrapMode = s.wrapMode;
				n.blendMode = s.blendMode;
			}
		}
	}
}
