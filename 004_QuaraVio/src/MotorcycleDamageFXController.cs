/*
 * Drives a smoke particle system from a damage value. Above the threshold the smoke plays, and at
 * or below it the smoke stops. While it plays, the emission rate scales linearly from
 * minDamageEmission to maxDamageEmission as damage rises from the threshold to 1. Start must run
 * before UpdateDamageEffect, because it caches the emission module that the rate is written to.
 */
using UnityEngine;

public class MotorcycleDamageFXController : MonoBehaviour {

	public ParticleSystem smokeParticle;
	private ParticleSystem.EmissionModule emissionModule;
	public float damageSmokeThershold = 0.5f;
	public int minDamageEmission = 10;
	public int maxDamageEmission = 30;
	#region Methods
	
	
	void Start()
	{
		emissionModule = smokeParticle.emission;
	}

	public void ToggleDamageEffect(bool state)
	{
		if(state == true)
		{
			if(smokeParticle.isPlaying == false)
			{
				smokeParticle.Play();
			}
		}
		else
		{
			if(smokeParticle.isPlaying == true)
			{
				smokeParticle.Stop();
			}
		}
	}

	public void Clear()
	{
		smokeParticle.Clear();
	}
	
	public void UpdateDamageEffect(float damage)
	{
		// Points the smoke straight up in world space on every update, whatever way the bike is
		// turned.
		smokeParticle.transform.forward = Vector3.up;
		bool state = damage > damageSmokeThershold;
		ToggleDamageEffect(state);
		if(state == true)
		{
			float ceilDamage = 1 - damageSmokeThershold;
			// Maps damage onto 0..1 above the threshold. Example: threshold 0.5 and damage 0.75
			// give 0.25 / 0.5 = 0.5, so the rate is Lerp(10, 30, 0.5) = 20. Mathf.Lerp clamps, so
			// damage above 1 stays at the maximum.
			float damageDelta = (damage - damageSmokeThershold) / ceilDamage;
			emissionModule.rate = new ParticleSystem.MinMaxCurve(Mathf.Lerp(minDamageEmission, maxDamageEmission, damageDelta));
		}
	}
	#endregion
}
