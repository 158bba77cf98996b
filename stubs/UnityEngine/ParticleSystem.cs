// Stand-in for the Unity engine's ParticleSystem (Shuriken, Unity 4) and legacy ParticleEmitter, written from this game's calls; not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps its particles: each lives its lifetime and moves by its velocity. While playing it
	/// emits emissionRate particles a second from its position (along its forward at startSpeed)
	/// for duration seconds, again and again when it loops. Time runs at playbackSpeed.
	/// </summary>
	public class ParticleSystem : Component
	{
		public float startLifetime = 5f, startSize = 1f, startSpeed = 5f, startRotation, duration = 5f, emissionRate = 10f, playbackSpeed = 1f, time;
		public Color startColor = Color.white;
		public bool loop = true, playOnAwake = true, enableEmission = true;
		readonly List<Particle> mParticles = new List<Particle>();
		bool mPlaying, mPaused;
		float mOwed;

		/// <summary>One particle; lifetime is the time it has left.</summary>
		public struct Particle
		{
			public Vector3 position, velocity;
			public float lifetime, startLifetime, size, rotation, angularVelocity;
			public Color color;
			public uint randomSeed;
		}

		public int particleCount => mParticles.Count;
		public bool isPlaying => mPlaying;

		/// <summary>This system and, if asked, those below it.</summary>
		List<ParticleSystem> Systems(bool withChildren) => withChildren ? new List<ParticleSystem>(GetComponentsInChildren<ParticleSystem>(true)) : new List<ParticleSystem> { this };

		/// <summary>Starts from time 0, or goes on from where Simulate left it.</summary>
		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem s in Systems(withChildren))
			{
				if (!s.mPlaying && !s.mPaused)
				{
					s.time = s.mOwed = 0f;
				}
				s.mPlaying = true;
				s.mPaused = false;
			}
		}

		/// <summary>Ends the emission; living particles go on to the end of their lives.</summary>
		public void Stop(bool withChildren = true)
		{
			Systems(withChildren).ForEach(s => s.mPlaying = s.mPaused = false);
		}

		public void Clear(bool withChildren = true)
		{
			Systems(withChildren).ForEach(s => s.mParticles.Clear());
		}

		/// <summary>True while it plays or any particle lives.</summary>
		public bool IsAlive(bool withChildren = true) => Systems(withChildren).Exists(s => s.mPlaying || s.mParticles.Count > 0);

		public void Emit(int count)
		{
			for (int i = 0; i < count; i++)
			{
				mParticles.Add(new Particle { position = transform.position, velocity = transform.forward * startSpeed, lifetime = startLifetime, startLifetime = startLifetime, size = startSize, rotation = startRotation, color = startColor });
			}
		}

		/// <summary>Adds the particle as given (world position).</summary>
		public void Emit(Particle particle)
		{
			mParticles.Add(particle);
		}

		/// <summary>Runs the system and those below it t seconds from the start at once, then leaves them paused there.</summary>
		public void Simulate(float t)
		{
			foreach (ParticleSystem s in Systems(true))
			{
				s.mParticles.Clear();
				s.time = s.mOwed = 0f;
				s.mPlaying = true;
				s.Advance(t);
				s.mPlaying = false;
				s.mPaused = true;
			}
		}

		void OnEnable()
		{
			if (playOnAwake)
			{
				mParticles.Clear();
				mPlaying = mPaused = false;
				Play(false);
			}
		}

		internal override void EngineFrame()
		{
			if (!mPaused)
			{
				Advance(Time.deltaTime * playbackSpeed);
			}
		}

		void Advance(float dt)
		{
			for (int i = mParticles.Count - 1; i >= 0; i--)
			{
				Particle p = mParticles[i];
				p.lifetime -= dt;
				p.position += p.velocity * dt;
				p.rotation += p.angularVelocity * dt;
				if (p.lifetime <= 0f)
				{
					mParticles.RemoveAt(i);
				}
				else
				{
					mParticles[i] = p;
				}
			}
			if (!mPlaying)
			{
				return;
			}
			time += dt;
			if (enableEmission && (loop || time - dt < duration))
			{
				mOwed += emissionRate * (loop ? dt : System.Math.Min(dt, duration - time + dt));
				Emit((int)mOwed);
				mOwed -= (int)mOwed;
			}
			if (time >= duration)
			{
				if (loop)
				{
					time -= duration;
				}
				else if (mParticles.Count == 0)
				{
					mPlaying = false;
				}
			}
		}
	}

	/// <summary>
	/// The legacy emitter: particles of random energy (minEnergy..maxEnergy seconds), a random
	/// minEmission..maxEmission of them per Emit() or, while emit is on, every second.
	/// </summary>
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public float minSize = 0.1f, maxSize = 0.1f, minEnergy = 3f, maxEnergy = 3f, minEmission = 50f, maxEmission = 50f;
		readonly List<float> mEnergies = new List<float>();
		float mOwed;

		public int particleCount => mEnergies.Count;

		public void Emit() => Emit((int)Random.Range(minEmission, maxEmission));

		public void Emit(int count)
		{
			for (int i = 0; i < count; i++)
			{
				mEnergies.Add(Random.Range(minEnergy, maxEnergy));
			}
		}

		public void ClearParticles() => mEnergies.Clear();

		internal override void EngineFrame()
		{
			float dt = Time.deltaTime;
			Engine.CountDown(mEnergies, dt);
			if (emit)
			{
				mOwed += Random.Range(minEmission, maxEmission) * dt;
				Emit((int)mOwed);
				mOwed -= (int)mOwed;
			}
		}
	}
}
