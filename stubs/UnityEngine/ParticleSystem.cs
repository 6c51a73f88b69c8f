// Stand-in for UnityEngine.ParticleSystem: holds its settings and whether it plays (it plays when its object becomes
// active, a one-shot stops after its duration); no particles are simulated or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class ParticleSystem : Component
	{
		static readonly List<ParticleSystem> s_all = new List<ParticleSystem>();

		public Color startColor = Color.white;
		public float emissionRate = 10f;
		public bool enableEmission = true;
		public float startRotation;
		public bool loop = true;
		public float duration = 5f;
		public bool playOnAwake = true;

		bool m_playing;
		bool m_wasActive;
		float m_startTime;

		public ParticleSystem()
		{
			s_all.Add(this);
		}

		public partial struct MainModule
		{
			readonly ParticleSystem m_system;

			internal MainModule(ParticleSystem system) { m_system = system; }

			public bool loop { get { return m_system.loop; } set { m_system.loop = value; } }
		}

		public MainModule main { get { return new MainModule(this); } }

		public bool isPlaying
		{
			get
			{
				Poll();
				return m_playing;
			}
		}

		public void Play()
		{
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
				ps.Start();
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			if (!withChildren)
			{
				m_playing = false;
				return;
			}
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
				ps.m_playing = false;
		}

		public void Clear()
		{
		}

		void Start()
		{
			m_playing = true;
			m_startTime = Time.time;
		}

		/// <summary>Catches the object becoming active (play on awake) and a one-shot running out.</summary>
		void Poll()
		{
			bool active = gameObject.activeInHierarchy;
			if (active && !m_wasActive && playOnAwake)
				Start();
			if (!active)
				m_playing = false;
			m_wasActive = active;
			if (m_playing && !loop && Time.time - m_startTime >= duration)
				m_playing = false;
		}

		internal static void PollAll()
		{
			s_all.RemoveAll(ps => ps == null);
			foreach (ParticleSystem ps in s_all.ToArray())
				ps.Poll();
		}
	}
}
