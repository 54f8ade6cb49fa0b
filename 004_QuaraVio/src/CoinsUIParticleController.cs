using UnityEngine;
using QuaraVio.Core;
using QuaraVio.Core.Audio;

/// <summary>
/// Handles coin particles emittion for UI particle system effect
/// </summary>
public class CoinsUIParticleController : BaseBehaviour {

  public delegate void ParticleDestroyDelegate();
  public ParticleDestroyDelegate OnParticleDestroyed;

  /// <summary>
  /// Reference to particle system
  /// </summary>
  public ParticleSystem particleSystem;
  /// <summary>
  /// Effect to play when a star is destroyed
  /// </summary>
  public ParticleSystem particleDeathEffect;
  /// <summary>
  /// Reference to profile integration class
  /// </summary>
  public PlayerProfileIntegration profileIntegration;
  /// <summary>
  /// Reference to sound FXs
  /// </summary>
  public AudioManager audioManager;
  /// <summary>
  /// Model sound index to play when a coin is instantiate
  /// </summary>
  public int onStartSoundFXIndex;
  /// <summary>
  /// Model sound index to play when a coinis destroyed
  /// </summary>
  public int onDeathSoundFXIndex = 1;
  /// <summary>
  /// Counter for how many particles have been emitted
  /// </summary>
  private int emitedParticles;
  /// <summary>
  /// Counter for how many particles must be emitted
  /// </summary>
  private int particlesToEmit;
  /// <summary>
  /// Reference to the particle destroy class. Controls when a particle comes into contact with a modifier
  /// </summary>
  private ParticleDestroyer particleDestroyer;
  /// <summary>
  /// Particle emission timer event
  /// </summary>
  private TimeEvent emitParticleEvent;
  /// <summary>
  /// Timer event for stoping the particle effect. At some point the particles die even the system doesnt wants to, this destroyes the particle system
  /// </summary>
  private TimeEvent stopEffectEvent;
  /// <summary>
  /// Time track for previous particle emission
  /// </summary>
  private float prevEmissionTime;
  /// <summary>
  /// Timer in when was the effect called 
  /// </summary>
  private float effectStartTime;
  /// <summary>
  /// Reference for particle destroyer. Initialized in Start method
  /// </summary>
  public ParticleDestroyer ParticleDestroyer
  {
    get
    {
      // Unity object truthiness is used, so a destroyed component is fetched again.
      if (!particleDestroyer) particleDestroyer = particleSystem.GetComponent<ParticleDestroyer>();
      return particleDestroyer;
    }
  }

  /// <summary>
  /// Init references
  /// </summary>
  protected override void Start()
  {
    particleDestroyer = particleSystem.GetComponent<ParticleDestroyer>();
    if (particleDestroyer)
    {
      // Subscribed only when the destroyer is present; without it no death sound, effect or
      // callback ever runs.
      particleDestroyer.onModifierEntered += OnParticleDeath;
    }
  }

  /// <summary>
  /// Destroy references
  /// </summary>
  protected override void OnDestroy()
  {
    if (particleDestroyer)
    {
      particleDestroyer.onModifierEntered -= OnParticleDeath;
    }

    if (emitParticleEvent != null)
    {
      Quavarel.Timer.StopTimeEvent(emitParticleEvent);
    }

    if(stopEffectEvent != null)
    {
      Quavarel.Timer.StopTimeEvent(stopEffectEvent);
    }
  }

  /// <summary>
  /// Callback from particle destroyer when it comes into contact with a modifier. We play effects and execute vallue updates
  /// </summary>
  /// <param name="particle"></param>
  private void OnParticleDeath(ParticleSystem.Particle particle)
  {
    audioManager.Play(onDeathSoundFXIndex);

    // Emit some particles
    if (particleDeathEffect)
    {
      // The effect is placed at the destroyer's modifier, nudged 0.5 units toward the camera on z
      // so it draws in front of the coins.
      particleDeathEffect.transform.position = particleDestroyer.modifierTransform.position + new Vector3(0, 0, -0.5f);
      particleDeathEffect.Emit(50);
    }

    if (OnParticleDestroyed != null)
      OnParticleDestroyed();

    if (profileIntegration)
    {
      profileIntegration.Pulsate();
    }
  }

  /// <summary>
  /// Emits a quantity of particles in a position
  /// </summary>
  /// <param name="position"></param>
  /// <param name="quantity"></param>
	public void EmitParticles (Vector3 position, int quantity)
  {
    var particlesToEmit = quantity;
    this.particlesToEmit = particlesToEmit;
    // The counter is set to the full quantity so a running rate timer sees emission as done and
    // stops itself.
    emitedParticles = this.particlesToEmit;
    MyTransform.position = position;
    particleSystem.Emit(particlesToEmit);
    audioManager.Play(onStartSoundFXIndex);
  }

  /// <summary>
  /// /Emits a quantity of particles in a position at a given rate. ie: 10 particles in one seconds
  /// </summary>
  /// <param name="position"></param>
  /// <param name="quantity"></param>
  /// <param name="time"></param>
	public void EmitParticlesAtRate (Vector3 position, int quantity, float time) 
  {
		particlesToEmit = quantity;
		emitedParticles = 0;
		MyTransform.position = position;
		// Caps the system at the quantity so at most that many coins are alive.
		particleSystem.maxParticles = quantity;
		// The first coin is emitted now, so the timer only adds the rest; 10 coins over 1 second
		// gives a 0.1 second interval.
		EmitParticle ();
		effectStartTime = Time.realtimeSinceStartup;
    // A quantity of zero divides to infinity or NaN here.
    var timeRate = time / quantity;
    emitParticleEvent = Quavarel.Timer.ScheduleTimeEvent(EmitParticle, timeRate, true);
	}

  /// <summary>
  /// Emits particles at rate callback
  /// </summary>
	private void EmitParticle()
	{		
    // The repeating timer keeps firing until this check stops it after the last coin.
    if(emitedParticles >= particlesToEmit)
    {
      if(emitParticleEvent != null)
      {
        Quavarel.Timer.StopTimeEvent(emitParticleEvent);
      }
      return;
    }
    else
    {
      emitedParticles++;
      particleSystem.Emit(1);
      audioManager.Play(onStartSoundFXIndex);
      prevEmissionTime = Time.realtimeSinceStartup;
    }   
	}

  /// <summary>
  /// Stops particle effect
  /// </summary>
  private void StopParticleEffect()
  {
    particleSystem.Stop();
  }
}
