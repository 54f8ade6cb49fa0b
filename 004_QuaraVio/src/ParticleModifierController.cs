/*
 * Post-processes a ParticleSystem each frame, in edit mode too: it copies live particles into a
 * buffer, passes each through every enabled modifier in list order, pins locked axes to this
 * object's position with zero velocity, and writes them back. In play mode it can also advance the
 * system by real-time deltas, independent of Time.timeScale.
 */
using UnityEngine;
using QuaraVio.Contracts;
using QuaraVio.Core;
using QuaraVio.Store;

[ExecuteInEditMode]
public class ParticleModifierController : BaseBehaviour
{
	public ParticleSystem particleSystem;

	[SerializeField]
	private System.Collections.Generic.List<ParticleModifier> modifiers;

	[Header("Constrains")]
	public bool lockXAxis;
	public bool lockYAxis;
	public bool lockZAxis;


	[Header("Playback")]
	public bool timeScaleIndependent;
	private float deltaTime;
	private float prevTime;

	public bool alwaysUpdate = false;

	private bool isPlaying;
	private bool isStopped;
	private bool isPaused;
	private bool isAlive;
	private int particleCount;

	private ParticleSystem.Particle[] particles;

	private Transform particleSystemTransform;
	public Transform ParticleSystemTransform
	{
		get
		{
			if (particleSystem != null)
			{
				particleSystemTransform = GetComponent<Transform>();
			}
			return particleSystemTransform;
		}
	}

	public System.Collections.Generic.List<ParticleModifier> Modifiers
	{
		get { return modifiers; }
		set { modifiers = value; }
	}

	void Start()
	{
		prevTime = Time.realtimeSinceStartup;

		// Sized to maxParticles so GetParticles can return every live particle.
		if (particles == null || particles.Length < particleSystem.maxParticles)
		{
			particles = new ParticleSystem.Particle[particleSystem.maxParticles];
		}

		if (particleSystem)
		{
			particleSystem.Clear(true);
		}
	}

	void Update()
	{
		if (particleSystem != null)
		{
			deltaTime = Time.realtimeSinceStartup - prevTime;
			prevTime = Time.realtimeSinceStartup;

			if (particleSystem.particleCount > 0 || alwaysUpdate)
			{
				// Only the first count entries are processed and written back.
				var count = particleSystem.GetParticles(particles);

				for (var i = 0; i < count; i++)
				{

					if (modifiers != null)
					{
						for (var j = 0; j < modifiers.Count; j++)
						{
							if (modifiers[j].enabled)
							{
								// Each modifier receives the previous one's output, so list order
								// matters.
								particles[i] = modifiers[j].UpdateModifier(particles[i]);
							}
						}
					}

					var position = particles[i].position;
					var velocity = particles[i].velocity;
					var pos = MyTransform.position;

					// Local-space particle positions need the pin point converted into the same
					// space.
					if (particleSystem.simulationSpace == ParticleSystemSimulationSpace.Local)
					{
						pos = MyTransform.InverseTransformPoint(pos);
					}

					if (lockXAxis)
					{
						position.x = pos.x;
						velocity.x = 0f;
					}

					if (lockYAxis)
					{
						position.y = pos.y;
						velocity.y = 0f;
					}

					if (lockZAxis)
					{
						position.z = pos.z;
						velocity.z = 0f;
					}

					particles[i].position = position;
					particles[i].velocity = velocity;
				}

				particleSystem.SetParticles(particles, count);
			}

			if (Application.isPlaying)
			{
				isPlaying = particleSystem.isPlaying;
				isStopped = particleSystem.isStopped;
				isPaused = particleSystem.isPaused;
				isAlive = particleSystem.particleCount > 0;

				if ((timeScaleIndependent && isAlive) || alwaysUpdate)
				{
					// restart false advances the current state by deltaTime instead of replaying
					// from the start; child systems are included.
					particleSystem.Simulate(deltaTime, true, false);
				}
			}
		}
	}

	void OnSceneLoaded(int sceneIndex)
	{
		if (particleSystem)
		{
			particleSystem.Clear(true);
		}
	}

	/// <summary>
	/// Unity calls Reset when the component is added or reset in the Inspector.
	/// </summary>
	void Reset()
	{
		particleSystem = GetComponent<ParticleSystem>();
	}
}
