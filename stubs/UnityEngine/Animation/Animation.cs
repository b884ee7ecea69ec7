// Stand-in for UnityEngine.Animation, AnimationClip and AnimationState (Unity engine's legacy animation):
// clips and states are kept by name, and Play/Stop/Blend/CrossFade set which are playing (a state stays
// playing until stopped: time does not advance); nothing is posed.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public float frameRate { get; set; } = 30f;
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; } = true;
		public Bounds localBounds { get; set; }
		public void AddEvent(AnimationEvent evt) { }
		public void SetCurve(string relativePath, System.Type type, string propertyName, AnimationCurve curve) { }
		public void ClearCurves() { }
	}

	public sealed class AnimationEvent
	{
		public string functionName { get; set; }
		public float time { get; set; }
		public string stringParameter { get; set; }
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
		public Object objectReferenceParameter { get; set; }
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
		public float normalizedSpeed { get { return length > 0f ? speed / length : 0f; } set { speed = value * length; } }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public int layer { get; set; }
		public AnimationBlendMode blendMode { get; set; }
		public void AddMixingTransform(Transform mix) { }
		public void AddMixingTransform(Transform mix, bool recursive) { }
		public void RemoveMixingTransform(Transform mix) { }
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_states = new List<AnimationState>();

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public bool animatePhysics { get; set; }
		public AnimationCullingType cullingType { get; set; }
		public Bounds localBounds { get; set; }
		public bool isPlaying { get { foreach (AnimationState s in m_states) if (s.enabled) return true; return false; } }
		public int GetClipCount() { return m_states.Count; }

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
		public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame) { AddClip(clip, newName); }
		public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame) { AddClip(clip, newName); }
		public void RemoveClip(string clipName) { m_states.RemoveAll(s => s.name == clipName); }
		public void RemoveClip(AnimationClip clip) { m_states.RemoveAll(s => s.clip == clip); }
		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s != null ? s.clip : null; }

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
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }
		public void Blend(string animation) { Blend(animation, 1f, 0.3f); }
		public void Blend(string animation, float targetWeight) { Blend(animation, targetWeight, 0.3f); }
		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState state = this[animation];
			if (state == null) return;
			state.enabled = true;
			state.weight = targetWeight;
		}
		public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
		public AnimationState PlayQueued(string animation, QueueMode queue) { return PlayQueued(animation, queue, PlayMode.StopSameLayer); }
		public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode) { Play(animation, mode); return this[animation]; }
		public AnimationState CrossFadeQueued(string animation) { return PlayQueued(animation); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue, PlayMode mode) { return PlayQueued(animation, queue, mode); }
		public void Stop() { foreach (AnimationState s in m_states) { s.enabled = false; s.time = 0f; } }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }
		public void Rewind() { foreach (AnimationState s in m_states) s.time = 0f; }
		public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0f; }
		public void Sample() { }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }
		public void SyncLayer(int layer) { }

		public IEnumerator GetEnumerator() { return m_states.ToArray().GetEnumerator(); }
	}

	public sealed class AnimationCurve
	{
		public Keyframe[] keys { get; set; } = new Keyframe[0];
		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public int length { get { return keys.Length; } }
		public WrapMode preWrapMode { get; set; }
		public WrapMode postWrapMode { get; set; }
		/// <summary>Linear interpolation between keys (tangents are not used).</summary>
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
				{
					float span = keys[i].time - keys[i - 1].time;
					return Mathf.LerpUnclamped(keys[i - 1].value, keys[i].value, span > 0f ? (time - keys[i - 1].time) / span : 1f);
				}
			return keys[keys.Length - 1].value;
		}
		public int AddKey(float time, float value)
		{
			List<Keyframe> list = new List<Keyframe>(keys);
			list.Add(new Keyframe(time, value));
			list.Sort((a, b) => a.time.CompareTo(b.time));
			keys = list.ToArray();
			return list.FindIndex(k => k.time == time);
		}
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}
	}

	public struct Keyframe
	{
		public Keyframe(float time, float value) : this() { this.time = time; this.value = value; }
		public Keyframe(float time, float value, float inTangent, float outTangent) : this(time, value) { this.inTangent = inTangent; this.outTangent = outTangent; }
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
	}

	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8,
		Clamp = 1
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public enum QueueMode
	{
		CompleteOthers = 0,
		PlayNow = 2
	}

	public enum AnimationBlendMode
	{
		Blend = 0,
		Additive = 1
	}

	public enum AnimationCullingType
	{
		AlwaysAnimate = 0,
		BasedOnRenderers = 1,
		BasedOnClipBounds = 2,
		BasedOnUserBounds = 3
	}
}
