/*
 * Sets or adds a fixed velocity on each particle passed in, depending on updateMode. In local
 * simulation space the world velocity is first turned into the system transform's local space. Any
 * other mode leaves velocity unchanged.
 */
using UnityEngine;

public class PaticleVelocityModifier : ParticleModifier {
    public MODIFIER_UPDATE_MODE updateMode;
    public Vector3 velocity = new Vector3();
 
    public override ParticleSystem.Particle ApplyModifier(ParticleSystem.Particle particle, Vector3 fromTo) {
        Vector3 velocityTransof = this.velocity;
        if (particleSystem && particleSystem.simulationSpace == ParticleSystemSimulationSpace.Local) {
            velocityTransof = ParticleSystemTransform.InverseTransformDirection(this.velocity);
        }
 
        if (updateMode == MODIFIER_UPDATE_MODE.Replace) {
            particle.velocity = velocityTransof;
        } else if (updateMode == MODIFIER_UPDATE_MODE.Aditive) {
            particle.velocity += velocityTransof;
        }
 
        return particle;
    }
}
