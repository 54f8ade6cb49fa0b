/*
 * Runs a vehicle's protective shield. PlayEffect turns on its collider, renderer, emitter,
 * particle systems and sounds, gives it one life, and knocks nearby rival vehicles away through
 * ShieldBlast. While the collider is enabled the shield counts as emitting, and OnTriggerEnter
 * sorts contacts by layer to bump vehicles, destroy hazards or cancel enemy projectiles. Each of
 * those hits goes through ExplodeItem, which spends a life and calls StopEffect when none are
 * left. StopEffect switches the visuals off at once and hides the extra FX objects one second
 * later, while Update fades the shield in over its first second.
 */
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    [AddComponentMenu("NitroChimpWT/Logic/Shield Trigger")]
    public class ShieldTrigger : BasePickupTrigger, IVehiclePickupEffect, IVehiclePartEffect
    {
        [SerializeField]
        private GameObject[] fxObjects;

        [SerializeField]
        private string destroyAudioClipName;

        [SerializeField]
        private ParticleSystem[] particleSystems;

        [SerializeField]
        private Collider shieldCollider;

        /// <summary>
        /// Working colour for shieldMaterial, taken from the material on first play; PlayEffect and
        /// Update drive its alpha.
        /// </summary>
        private Color shieldColor;

        [SerializeField]
        private ParticleEmitter shieldEmitter;

        [SerializeField]
        private Material shieldMaterial;

        [SerializeField]
        private Renderer shieldRenderer;

        /// <summary>
        /// Time of the last PlayEffect; Update measures the fade-in from it.
        /// </summary>
        private float shieldStartTime;

        [SerializeField]
        private string spawnAudioClipName;

        [SerializeField]
        private string shieldOnClipName;

        /// <summary>
        /// True while the fade-in in Update is still running.
        /// </summary>
        private bool startEffect;

        [SerializeField]
        private FollowVehicleTrackComponent vehicleFollower;

        /// <summary>
        /// The shield blast radius
        /// </summary>
        public const float SHIELD_BLAST_RADIUS = 15f;

        /// <summary>
        /// Layer mask containing only the vehicle layer, used by ShieldBlast's overlap query.
        /// </summary>
        private static readonly LayerMask vehicleCollided = (1 << Layers.Vehicle);

        /// <summary>
        /// Shield state is read from the collider rather than stored, so anything that disables the
        /// collider also makes the shield count as stopped.
        /// </summary>
        public override bool Emiting
        {
            get
            {
                return shieldCollider != null && shieldCollider.enabled;
            }
        }

        public bool PreloadMusicEffects
        {
            get;
            set;
        }

        protected ParticleSystem[] ParticleSystems
        {
            get
            {
                return particleSystems;
            }
            set
            {
                particleSystems = value;
            }
        }

        /// <summary>
        /// Hits the shield can take; PlayEffect sets it to 1 and StopEffect sets it to 0.
        /// </summary>
        protected virtual int ShieldLifes
        {
            get;
            set;
        }


        /// <summary>
        /// Hits while the shield is off are ignored. With the single life PlayEffect sets, the
        /// first hit ends the shield.
        /// </summary>
        public override void ExplodeItem()
        {
            if (Emiting)
            {
                this.ShieldLifes--;
                if (this.ShieldLifes < 1)
                {
                    this.StopEffect(true);
                }
                else
                {
                    return;
                }
            }
            else
            {
                return;
            }
        }

        public override void PlayEffect()
        {
           
            this.FxObjects(true);
           
            // The follower is pointed at the activating vehicle only while this shield is parented
            // under another transform.
            if (this.vehicleFollower != null && this.VehicleActivatedEffect != null && this.MyTransform.parent != null)
            {
                this.vehicleFollower.Vehicle = this.VehicleActivatedEffect;
            }

            if (VehicleActivatedEffect != null)
            {
                this.Owner = VehicleActivatedEffect;
            }

            this.startEffect = true;
            this.shieldStartTime = Time.time;
            if (this.shieldCollider != null && !this.shieldCollider.enabled)
            {
                this.shieldCollider.enabled = true;
            }
            if (this.shieldRenderer != null && !this.shieldRenderer.enabled)
            {
                this.shieldRenderer.enabled = true;
                // The renderer's material getter yields a per-renderer copy, captured once so
                // later colour writes affect only this shield; OnDestroy frees it.
                if (this.shieldMaterial == null)
                {
                    this.shieldMaterial = this.shieldRenderer.material;
                    this.shieldColor = this.shieldMaterial.color;
                }
                // Alpha starts at 0 so Update can fade the shield in; this reset happens only when
                // the renderer was off.
                this.shieldColor.a = 0f;
                this.shieldMaterial.SetColor("_Color", this.shieldColor);
            }
            if (this.shieldEmitter != null && !this.shieldEmitter.emit)
            {
                this.shieldEmitter.emit = true;
            }

            if (ParticleSystems != null)
            {
                for (int i = 0; i < ParticleSystems.Length; i++)
                {
                    if (!ParticleSystems[i].isPlaying)
                    {
                        ParticleSystems[i].Play();
                    }
                }
            }

            if (SoundFX != null)
            {
                SoundFX.Play(spawnAudioClipName);
                SoundFX.Play(shieldOnClipName);
            }
            // Lives are set after the visuals so the shield begins with exactly one hit. The blast
            // runs last, once Owner is known and can be excluded.
            this.ShieldLifes = 1;
            ShieldBlast();
        }

        private void FxObjects(bool activeValue)
        {
            for (int i = 0; i < fxObjects.Length; i++)
            {
                fxObjects[i].SetActive(activeValue);
            }
        }

        /// <summary>
        /// Stopping does nothing if the shield is already off, so a second call cannot replay the
        /// destroy sound or reschedule the FX shutdown.
        /// </summary>
        public override void StopEffect(bool includeSound)
        {
            if (Emiting)
            {
                if (SoundFX != null)
                {
                    // The destroy clip is skipped when includeSound is false or when
                    // SoundFX.IsPlaying(1) reports true.
                    if (includeSound && !SoundFX.IsPlaying(1))
                    {
                        SoundFX.Play(destroyAudioClipName);
                    }
                }
                if (shieldCollider != null && shieldCollider.enabled)
                {
                    shieldCollider.enabled = false;
                }
                if (shieldRenderer != null && shieldRenderer.enabled)
                {
                    shieldRenderer.enabled = false;
                }
                if (shieldEmitter != null && shieldEmitter.emit)
                {
                    shieldEmitter.emit = false;
                }
                if (ParticleSystems != null)
                {
                    for (int i = 0; i < ParticleSystems.Length; i++)
                    {
                        if (ParticleSystems[i].isPlaying)
                        {
                            ParticleSystems[i].Stop();
                        }
                    }
                }
                if (SoundFX != null)
                {
                    SoundFX.Stop(shieldOnClipName);
                }
                this.ShieldLifes = 0;
                // FX objects stay visible for one more second after the shield goes off.
                Invoke("DisableGameObject", 1f);
            }
            
        }
        /// <summary>
        /// Hazards flagged IgnoreDestructionByItem neither explode nor cost the shield a life.
        /// </summary>
        protected virtual void ExplodeHazard(HazardCollisionTrigger hazard)
        {
            if (hazard != null && !hazard.IgnoreDestructionByItem)
            {
                hazard.ExplodeHazard(this.MyTransform.position);
                this.ExplodeItem();
            }
        }



        protected override void OnDestroy()
        {
            if (shieldMaterial != null)
            {
                DestroyImmediate(shieldMaterial);
                shieldMaterial = null;
            }
        }

        protected virtual void OnTriggerEnter(Collider triggerCollider)
        {
            GameObject otherGameObject = triggerCollider.gameObject;
            // For trigger colliders the layer picks the action. Vehicles are pushed, and hazards
            // other than MudCollisionTrigger explode. A projectile with a different owner is
            // destroyed together with the shield.
            if (triggerCollider.isTrigger)
            {
                IVehicleActionObject vehicleActionObject = otherGameObject.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;
                if (otherGameObject.layer == Layers.Vehicle)
                {
                    if (vehicleActionObject != null)
                    {
                        this.PushVehicle(otherGameObject, vehicleActionObject);
                    }
                }
                else
                {
                    if (otherGameObject.layer == Layers.Hazard)
                    {
                        HazardCollisionTrigger hazardCollisionTrigger = otherGameObject.GetComponent(typeof(HazardCollisionTrigger)) as HazardCollisionTrigger;
                        if (hazardCollisionTrigger != null && !(hazardCollisionTrigger is MudCollisionTrigger))
                        {
                            ExplodeHazard(hazardCollisionTrigger);
                        }

                    }
                    else if (otherGameObject.layer == Layers.Projectile)
                    {
                        BasePickupTrigger pickup = otherGameObject.GetComponent(typeof(BasePickupTrigger)) as BasePickupTrigger;

                        if (pickup != null && Owner != pickup.Owner)
                        {
                            pickup.ExplodeItem();
                            ExplodeItem();
                        }
                    }
                    else if (otherGameObject.layer == 14 && vehicleActionObject != null)
                    {
                        // Layer 14 is also the layer Reset assigns to this shield's own object.
                        // Only contacts with IsSuperChillOn are acted on: the other object is
                        // bumped and this shield spends its life.
                        if (vehicleActionObject.IsSuperChillOn)
                        {
                            CrashTrigger.SendBumpMessage(MyTransform, null, vehicleActionObject, IdVehicleActivatedEffect, Owner);
                            this.ExplodeItem();
                        }
                    }
                }
            }
            else
            {
                // For solid colliders, a projectile carrying both components is destroyed together
                // with the shield when its own IVehicleActionObject is not its owner. Layer 25
                // objects not tagged NotHazzard cost the shield its life.
                if (otherGameObject.layer == Layers.Projectile)
                {
                    IVehicleActionObject vehicleActionObject = otherGameObject.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;
                    BasePickupTrigger pickup = otherGameObject.GetComponent(typeof(BasePickupTrigger)) as BasePickupTrigger;

                    if (pickup != null && vehicleActionObject != null)
                    {
                        if (vehicleActionObject != pickup.Owner)
                        {
                            pickup.ExplodeItem();
                            ExplodeItem();
                        }
                    }
                }
                else
                {
                    if (otherGameObject.layer == 25 && !otherGameObject.CompareTag("NotHazzard"))
                    {
                        this.ExplodeItem();
                    }
                }
            }
        }

        /// <summary>
        /// Only racing rival vehicles on the vehicle layer are bumped. A vehicle that IsFallingHard
        /// also costs the shield its life, and the bump is still sent afterwards.
        /// </summary>
        protected virtual void PushVehicle(GameObject targetGameobject, IVehicleActionObject vehicle)
        {
            if (vehicle != null && vehicle != this.Owner && vehicle.IsRacing && targetGameobject.layer == Layers.Vehicle)
            {
                if (vehicle.IsFallingHard)
                {
                   this.ExplodeItem();
                }
                CrashTrigger.SendBumpMessage(this.MyTransform, null, vehicle, this.IdVehicleActivatedEffect, Owner);
            }
        }

        /// <summary>
        /// Editor Reset defaults: puts this object on layer 14 and makes its collider a trigger so
        /// OnTriggerEnter fires. It also picks up the renderer and follower from the same object.
        /// </summary>
        protected void Reset()
        {
            this.MyGameObject.layer = 14;
            this.shieldCollider = base.GetComponent<Collider>();
            if (this.shieldCollider != null)
            {
                this.shieldCollider.isTrigger = true;
            }
            this.shieldRenderer = base.GetComponent<Renderer>();
            this.vehicleFollower = base.GetComponent<FollowVehicleTrackComponent>();
        }

        protected void Update()
        {
            if (!this.startEffect)
            {
                return;
            }
            if (this.shieldMaterial != null)
            {
                // Elapsed seconds feed SmoothStep directly, so alpha reaches 1 one second after
                // PlayEffect; for example, 0.5 s gives 0.5.
                this.shieldColor.a = Mathf.SmoothStep(0f, 1f, Time.time - this.shieldStartTime);
                this.shieldMaterial.SetColor("_Color", this.shieldColor);
                // Strength oscillates between 2.8 and 4.8, one cycle about every 1.05 s.
                this.shieldMaterial.SetFloat("_Strength", Mathf.Cos(Time.time * 6f) * 1f + 3.8f);
                // The fade ends once alpha reaches 1, and the strength pulse stops updating with
                // it.
                this.startEffect = this.shieldColor.a < 1f;
                return;
            }
            this.startEffect = false;
        }


        /// <summary>
        /// Invoked by name from StopEffect.
        /// </summary>
        private void DisableGameObject()
        {
            FxObjects(false);
        }

        /// <summary>
        /// Shields the blast.
        /// </summary>
        void ShieldBlast()
        {            
            // Searches a radius of 15 around the shield, vehicle layer only. Each collider found
            // is handled separately, so a vehicle with several colliders in range can be bumped
            // more than once.
            Collider[] racers = Physics.OverlapSphere(MyTransform.position, SHIELD_BLAST_RADIUS, vehicleCollided);

            if (racers != null)
            {
                for (int i = 0; i < racers.Length; i++)
                {
                    IVehicleActionObject vehicleActionObject = racers[i].GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;

                    if (vehicleActionObject != null)
                    {
                        if (vehicleActionObject != Owner && !vehicleActionObject.IsInvulnerable)
                        {
                            // Skips the activating vehicle by instance ID as well as by the Owner
                            // reference.
                            if (this.IdVehicleActivatedEffect != vehicleActionObject.GetInstanceID())
                            {
                                CrashTrigger.SendBumpMessage(MyTransform, null, vehicleActionObject, this.IdVehicleActivatedEffect, true, true);
                            }
                        }
                    }
                }
            }
        }
    }

}
