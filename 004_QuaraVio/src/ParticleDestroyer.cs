using UnityEngine;

/// <summary>
/// Destroys particles on contact
/// </summary>
[ExecuteInEditMode]
public class ParticleDestroyer : ParticleModifier
{
  public override ParticleSystem.Particle ApplyModifier(ParticleSystem.Particle particle, Vector3 fromTo)
  {
    // Zero remaining lifetime makes the system remove the particle on its next update.
    particle.remainingLifetime = 0;
    return particle;
  }
}
