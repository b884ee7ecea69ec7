// Stand-in for UnityEngine.ParticleSystem (Unity engine's legacy Shuriken API): play state and settings
// are kept, Emit adds particles to a list that Get/SetParticles read and write; nothing is simulated.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		List<Particle> m_particles = new List<Particle>();
		bool m_playing;

		public bool isPlaying { get { return m_playing; } }
		public bool loop { get; set; } = true;
		public float time { get; set; }
		public bool enableEmission { get; set; } = true;
		public int particleCount { get { return m_particles.Count; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			m_playing = true;
			if (withChildren) foreach (ParticleSystem child in Children()) child.Play(false);
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			m_playing = false;
			if (withChildren) foreach (ParticleSystem child in Children()) child.Stop(false);
		}
		public void Pause(bool withChildren)
		{
			m_playing = false;
			if (withChildren) foreach (ParticleSystem child in Children()) child.Pause(false);
		}
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren)
		{
			m_particles.Clear();
			if (withChildren) foreach (ParticleSystem child in Children()) child.Clear(false);
		}
		public void Simulate(float t) { Simulate(t, true, true); }
		public void Simulate(float t, bool withChildren, bool restart)
		{
			time = restart ? t : time + t;
			m_playing = false;
		}
		public void Emit(int count)
		{
			// Each new particle gets only a white colour and no position, lifetime or movement;
			// Unity gives emitted particles the system's start values and simulates them.
			for (int i = 0; i < count && m_particles.Count < 1000; i++) m_particles.Add(new Particle { color = Color.white });
		}
		public int GetParticles(Particle[] particles)
		{
			int n = Mathf.Min(particles.Length, m_particles.Count);
			for (int i = 0; i < n; i++) particles[i] = m_particles[i];
			return n;
		}
		public void SetParticles(Particle[] particles, int size)
		{
			m_particles.Clear();
			for (int i = 0; i < size && i < particles.Length; i++) m_particles.Add(particles[i]);
		}

		IEnumerable<ParticleSystem> Children()
		{
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
				if (ps != this) yield return ps;
		}

		public struct Particle
		{
			public Color32 color { get; set; }
		}
	}
}
