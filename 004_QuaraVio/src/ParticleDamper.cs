using UnityEngine;

/// <summary>
/// Damps particle movement per ms
/// </summary>
public class ParticleDamper : ParticleModifier {

  public float damping = 1;
  public override ParticleSystem.Particle ApplyModifier(ParticleSystem.Particle particle, Vector3 fromTo)
  {
    // A damping of 1 zeroes velocity in one update; 0.1 removes a tenth per update; values above 1
    // reverse it.
    particle.velocity += -particle.velocity * damping;
    return particle;
  }
}
