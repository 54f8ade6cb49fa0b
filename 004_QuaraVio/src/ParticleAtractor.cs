/*
 * Pulls particles toward the modifier point: ApplyModifier sets or adds a velocity of
 * atractionSpeed along the normalized particle-to-modifier vector, depending on updateMode.
 */
using UnityEngine;
/// <summary>
/// Particle atractor
/// </summary>
[ExecuteInEditMode]
public class ParticleAtractor : ParticleModifier
{
  /// <summary>Velocity update mode</summary>
  public ParticleModifier.MODIFIER_UPDATE_MODE updateMode;
  /// <summary>Atraction speed</summary>
  public float atractionSpeed = 1;


  /// <summary>Implementation of override</summary>
  public override ParticleSystem.Particle ApplyModifier(ParticleSystem.Particle particle, Vector3 fromTo)
  {
    if(updateMode == MODIFIER_UPDATE_MODE.Constant)
    {
      // Replace has the same value as Constant in the enum, so Replace also takes this branch.
      particle.velocity = (fromTo.normalized * atractionSpeed);
    }
    else if(updateMode == MODIFIER_UPDATE_MODE.Aditive)
    {
      particle.velocity += (fromTo.normalized * atractionSpeed);
    }
    return particle;
  }
}
