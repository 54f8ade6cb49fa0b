// Stand-in for the Unity engine's ParticleSystem. Nothing is drawn: the system holds its settings
// and a list of particles. Emit adds particles at the system's position; a particle lives for
// startLifetime seconds of game time (Simulate adds extra time), so particleCount falls back to 0.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace
    {
        Local = 0,
        World = 1
    }

    public class ParticleSystem : Component
    {
        readonly List<Particle> particles = new List<Particle>();
        float simulatedTime;
        bool playing;

        public struct Particle
        {
            internal float bornAt;

            public Vector3 position { get; set; }
            /// <summary>
            /// Never applied: particles stay where they were emitted, unlike Unity, which moves
            /// them by velocity.
            /// </summary>
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
        }

        /// <summary>A value that may vary over a particle's life.</summary>
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
            }
        }

        /// <summary>The emission settings: only Emit adds particles here, so the rate is not kept.</summary>
        public struct EmissionModule
        {
            public MinMaxCurve rate
            {
                set { }
            }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(); }
        }

        public float startLifetime { get; set; } = 5f;
        public bool enableEmission { get; set; } = true;
        public int maxParticles { get; set; } = 1000;
        public ParticleSystemSimulationSpace simulationSpace { get; set; }
        public float time { get; set; }

        float Age
        {
            get { return Time.time + simulatedTime; }
        }

        void RemoveDead()
        {
            float now = Age;
            particles.RemoveAll(p => now - p.bornAt >= p.remainingLifetime);
            for (int i = 0; i < particles.Count; i++)
            {
                Particle p = particles[i];
                float age = now - p.bornAt;
                p.remainingLifetime -= age;
                p.bornAt = now;
                particles[i] = p;
            }
        }

        public int particleCount
        {
            get
            {
                RemoveDead();
                return particles.Count;
            }
        }

        public bool isPlaying
        {
            get { return playing; }
        }

        /// <summary>Nothing pauses a system here.</summary>
        public bool isPaused
        {
            get { return false; }
        }

        public bool isStopped
        {
            get { return !playing && particleCount == 0; }
        }

        public void Emit(int count)
        {
            RemoveDead();
            Vector3 origin = simulationSpace == ParticleSystemSimulationSpace.World ? transform.position : Vector3.zero;
            for (int i = 0; i < count && particles.Count < maxParticles; i++)
            {
                particles.Add(new Particle { bornAt = Age, position = origin, remainingLifetime = startLifetime });
            }
        }

        public void Play()
        {
            // Play only sets the flag; Unity then emits at the emission rate, while here only Emit
            // adds particles.
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        public void Clear()
        {
            // Only this system is cleared; Unity's Clear() also clears child systems, as
            // Clear(true) does.
            particles.Clear();
        }

        public void Clear(bool withChildren)
        {
            Clear();
            if (withChildren)
            {
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>(true))
                {
                    if (child != this)
                    {
                        child.Clear();
                    }
                }
            }
        }

        public bool IsAlive()
        {
            return playing || particleCount > 0;
        }

        /// <summary>Moves the system on by t seconds (from the start when restart is set).</summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            if (restart)
            {
                Clear();
                time = 0f;
            }
            simulatedTime += t;
            time += t;
            RemoveDead();
            if (withChildren)
            {
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>(true))
                {
                    if (child != this)
                    {
                        child.Simulate(t, false, restart);
                    }
                }
            }
        }

        public int GetParticles(Particle[] buffer)
        {
            RemoveDead();
            int count = Math.Min(buffer.Length, particles.Count);
            particles.CopyTo(0, buffer, 0, count);
            return count;
        }

        public void SetParticles(Particle[] buffer, int size)
        {
            float now = Age;
            particles.Clear();
            for (int i = 0; i < size; i++)
            {
                Particle p = buffer[i];
                p.bornAt = now;
                if (p.remainingLifetime > 0f)
                {
                    particles.Add(p);
                }
            }
        }
    }
}
