// Stand-in for the engine's ParticleSystem (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	// Holds its settings and whether it plays; simulates and draws nothing, so it has no live
	// particles except those given to SetParticles.
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 velocity { get; set; }
			public float lifetime { get; set; }
			public float startLifetime { get; set; }
		}

		bool m_Playing;
		bool m_EnableEmission = true;
		float m_EmissionRate = 10f;
		float m_StartSize = 1f;
		float m_StartSpeed = 5f;
		Color m_StartColor = Color.white;
		Particle[] m_Particles = new Particle[0];

		public bool isPlaying
		{
			get { return m_Playing; }
		}

		public bool enableEmission
		{
			get { return m_EnableEmission; }
			set { m_EnableEmission = value; }
		}

		public float emissionRate
		{
			get { return m_EmissionRate; }
			set { m_EmissionRate = value; }
		}

		public float startSize
		{
			get { return m_StartSize; }
			set { m_StartSize = value; }
		}

		public float startSpeed
		{
			get { return m_StartSpeed; }
			set { m_StartSpeed = value; }
		}

		public Color startColor
		{
			get { return m_StartColor; }
			set { m_StartColor = value; }
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.m_Playing = true;
			}
		}

		// This system and its children.
		public void Stop()
		{
			foreach (ParticleSystem system in Systems(true))
			{
				system.m_Playing = false;
			}
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			if (!withChildren)
			{
				return new ParticleSystem[] { this };
			}
			return GetComponentsInChildren<ParticleSystem>(true);
		}

		// Copies the live particles into the array; returns how many.
		public int GetParticles(Particle[] particles)
		{
			int n = System.Math.Min(particles.Length, m_Particles.Length);
			System.Array.Copy(m_Particles, particles, n);
			return n;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			m_Particles = new Particle[size];
			System.Array.Copy(particles, m_Particles, size);
		}
	}
}
