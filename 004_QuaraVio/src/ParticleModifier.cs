/*
 * Tests each particle against a sphere of radius around modifierTransform. A particle passes if it
 * is inside the sphere (or outside it, when invertTrigger is set) and passes the lifetime filter.
 * A passing particle fires onModifierEntered and then goes through ApplyModifier, which subclasses
 * override to change it. UpdateModifier takes and returns the particle struct by value, so a
 * caller only sees changes through the returned copy. Reset adds the modifier to its controller's
 * Modifiers list, and OnDestroy removes it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// <para>Generic modifier that injects some functionality to a particle.</para>
/// Classes can be derived from this to create custom modifiers for a particle system
/// </summary>
[ExecuteInEditMode]
public class ParticleModifier : MonoBehaviour
{
  /// <summary>
  /// Replace = Constant gives both names one value, so a check against Constant also matches
  /// Replace.
  /// </summary>
  public enum MODIFIER_UPDATE_MODE { Constant, Aditive, Replace = Constant }

  public Transform modifierTransform;
  public float radius = 1f;
  public ParticleModifierController modifierController;
  public ParticleSystem particleSystem;
  public bool invertTrigger;
  public bool filterByLifeTime;
  public float particleLifeTimeStart;
  public float particleLifeTimeEnd = 1;

  public delegate void ModifierEnteredDelegate(ParticleSystem.Particle particle);

  public ModifierEnteredDelegate onModifierEntered;

  private Transform particleSystemTransform;
  public Color gizmoColor = new Color(0, 0, 0.5f, 0.5f);

  /// <summary>Reference to particle system controller if any</summary>
  public Transform ParticleSystemTransform
  {
    // Resolved again on every read. The controller's transform wins over the particle system's,
    // and the result is null when neither is assigned.
    get
    {
      if (modifierController != null)
      {
        particleSystemTransform = modifierController.MyTransform;
      }
      else if (particleSystem != null)
      {
        particleSystemTransform = particleSystem.GetComponent<Transform>();
      }
      else
      {
        particleSystemTransform = null;
      }
      return particleSystemTransform;
    }
  }

  void Start()
  {
  }

  public ParticleSystem.Particle UpdateModifier(ParticleSystem.Particle particle)
  {
    if (modifierTransform != null)
    {
      var modPos = modifierTransform.position;

      /*
       * Convert modifier transform to particle local space if simulation space is local
       * */
      if(particleSystem.simulationSpace == ParticleSystemSimulationSpace.Local)
      {
        // This uses modifierController's transform, so local-space systems need a controller
        // assigned.
        modPos = modifierController.MyTransform.InverseTransformPoint(modPos);
      }

      if (modifierController)
      {
        // A locked axis copies the particle's own coordinate, which zeroes that component of
        // fromTo. For example, locking Z with modPos (0,0,5) and the particle at (3,4,0) gives
        // fromTo (-3,-4,0), a distance of 5.
        if(modifierController.lockXAxis)
        {
          modPos.x = particle.position.x;
        }

        if(modifierController.lockYAxis)
        {
          modPos.y = particle.position.y;
        }

        if(modifierController.lockZAxis)
        {
          modPos.z = particle.position.z;
        }
      }

      Vector3 fromTo = modPos - particle.position;
      bool success = fromTo.magnitude <= radius && TestLifeTime(particle);

      if (invertTrigger) success = !success;

      if (success)
      {
        //call only once at the particle lifetime
        if (onModifierEntered != null && particle.remainingLifetime > 0)
        {
          onModifierEntered(particle);
        }

        particle = ApplyModifier(particle, fromTo);
      }
    }

    return particle;
  }

  /// <summary>
  /// Test on particle lifetime status
  /// </summary>
  /// <param name="particle"></param>
  /// <returns></returns>
  public virtual bool TestLifeTime(ParticleSystem.Particle particle)
  {
    if (!filterByLifeTime) return true;
    // remainingLifetime counts down, so particleLifeTimeStart is the upper bound and
    // particleLifeTimeEnd the lower. With Start 2 and End 0.5, values from 0.5 to 2 pass. With the
    // defaults (Start 0, End 1), no value passes.
    if (particle.remainingLifetime <= particleLifeTimeStart && particle.remainingLifetime >= particleLifeTimeEnd)
      return true;

    return false;
  }

  public virtual ParticleSystem.Particle ApplyModifier(ParticleSystem.Particle particle, Vector3 fromTo)
  {
    return particle;
  }

  protected void OnDrawGizmos()
  {
    if (modifierTransform != null && enabled)
    {
      Gizmos.color = gizmoColor;
      Gizmos.DrawWireSphere(modifierTransform.position, radius);
    }
  }

  /// <summary>
  /// Reset modifier
  /// </summary>
  protected void Reset()
  {
    modifierController = GetComponent<ParticleModifierController>();

    if (modifierController == null)
    {
      particleSystem = GetComponent<ParticleSystem>();
    }
    else
    {
      particleSystem = modifierController.particleSystem;

      if (modifierController.Modifiers == null)
      {
        modifierController.Modifiers = new List<ParticleModifier>();
      }

      if (!modifierController.Modifiers.Contains(this))
      {
        modifierController.Modifiers.Add(this);
      }
    }
  }

  void OnDestroy()
  {
    if (modifierController != null)
    {
      if (modifierController.Modifiers != null && modifierController.Modifiers.Contains(this))
      {
        modifierController.Modifiers.Remove(this);
      }
    }
  }
}
