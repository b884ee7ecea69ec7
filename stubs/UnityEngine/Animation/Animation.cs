// Stand-in for UnityEngine.Animation, AnimationClip and AnimationState (Unity engine's legacy animation):
// clips and states are kept by name, and Play/Stop set which are playing (a state stays
// playing until stopped: time does not advance); nothing is posed.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
	}

	public sealed class AnimationState
	{
		internal Animation m_owner;
		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public bool enabled { get; set; }
		public float weight { get; set; }
		public WrapMode wrapMode { get; set; }
		public float time { get; set; }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
		public float speed { get; set; } = 1f;
		public float length { get { return clip != null ? clip.length : 0f; } }
		public int layer { get; set; }
		public AnimationBlendMode blendMode { get; set; }
		/// <summary>
		/// Does nothing in this stub, unlike Unity, where it limits the state to animating that
		/// transform (and its children when recursive).
		/// </summary>
		public void AddMixingTransform(Transform mix, bool recursive) { }
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_states = new List<AnimationState>();

		public AnimationClip clip { get; set; }
		public AnimationCullingType cullingType { get; set; }

		/// <summary>On a placeholder a missing state is made blank (see PlayerLoop.cs).</summary>
		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in m_states) if (s.name == name) return s;
				if (!gameObject.m_placeholder) return null;
				AddClip(new AnimationClip(), name);
				return m_states[m_states.Count - 1];
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			m_states.Add(new AnimationState { clip = clip, name = newName, m_owner = this, wrapMode = clip != null ? clip.wrapMode : WrapMode.Default });
		}
		public void RemoveClip(string clipName) { m_states.RemoveAll(s => s.name == clipName); }

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode)
		{
			if (clip == null) return false;
			if (this[clip.name] == null) AddClip(clip, clip.name);
			return Play(clip.name, mode);
		}
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = this[animation];
			if (state == null) return false;
			foreach (AnimationState s in m_states)
				if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer)) { s.enabled = false; s.time = 0f; }
			state.enabled = true;
			state.weight = 1f;
			return true;
		}
		public void Stop() { foreach (AnimationState s in m_states) { s.enabled = false; s.time = 0f; } }
		/// <summary>
		/// On a placeholder, an unknown name adds a blank, stopped state through the indexer before
		/// answering false; Unity adds nothing.
		/// </summary>
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

		public IEnumerator GetEnumerator() { return m_states.ToArray().GetEnumerator(); }
	}

	public enum WrapMode
	{
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public enum AnimationBlendMode
	{
		Blend = 0
	}

	public enum AnimationCullingType
	{
		AlwaysAnimate = 0,
		BasedOnRenderers = 1
	}
}
