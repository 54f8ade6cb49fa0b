/*
 * Applies a chilli speed pickup to a vehicle, in a normal or a super form chosen by IsSuperChilli.
 * PrepareSubAction counts a pending activation. EnableSubAction spends one, publishes a
 * cross-ground boost scaled by player status and AI difficulty, and adds time to ChilliTurboTimer;
 * for super chilli it also turns on the effects, the chilli collision layer, unlimited speed and a
 * red tint on the driver. ExecuteFrameUpdate counts ChilliTimer down and, for super chilli, calls
 * DisableSubAction when it runs out. An oil hit cancels only the normal form. LoadElements gathers
 * the effects, materials and collider that the rest of the class relies on.
 */
using System;
using System.Collections.Generic;
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.Core.SubActions;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.PickupActions
{
    public class ApplyChilliAction : EntityActionFrameTimeAction<IVehicleActionObject>, IEntitySubAction
    {
        /// <summary>
        /// Both forms last six seconds; EnableSubAction uses this pair for ChilliTimer and for the
        /// amount added to ChilliTurboTimer.
        /// </summary>
        private const float CHILI_BOOST_TIME = 6;
        private const float SUPER_CHILI_BOOST_TIME = 6;
        /// <summary>
        /// Base boost forces before the scaling in EnableSubAction; worked values are given there.
        /// </summary>
        private const float CHILI_BASE_FORCE = 70f;
        private const float SUPERCHILI_BASE_FORCE = 100f;
        /// <summary>
        /// Layer the vehicle collider moves to while super chilli runs; SetVehicleLayer puts it
        /// back on VEHICLE_LAYER.
        /// </summary>
        private const int CHILLI_LAYER = 14;
        private const int VEHICLE_LAYER = 9;
        private float chilliTimer;
        private bool isSuperChilli;
        /// <summary>
        /// Pure red at half alpha, written to every collected driver material while super chilli is
        /// active.
        /// </summary>
        private Color chilliColor = new Color(Color.red.r, Color.red.g, Color.red.b, 0.5f);
        /// <summary>
        /// Holds only the vehicle's SuperChilli-type pickup effects, filled by LoadElements; it
        /// stays null until then, which ActivateEffects tolerates.
        /// </summary>
        private List<IVehiclePickupEffect> pickupEffects;
        /// <summary>
        /// Every material of the driver's tintable renderers; Dispose destroys each one.
        /// </summary>
        private List<Material> characterMaterials;
        

        /// <summary>
        /// Found by name in LoadElements and never assigned to a material here; originalShader only
        /// gates ResetCharacterColor and tintedVertexLitShader only gates SetCharacterColor.
        /// </summary>
        private Shader originalShader;
        /// <summary>
        /// The single color that ResetCharacterColor restores to every material; LoadElements takes
        /// it from the first collected material.
        /// </summary>
        private Color originalShaderColor;
        private Shader tintedVertexLitShader;

        /// <summary>
        /// The vehicle collider's GameObject, whose layer SetVehicleLayer swaps; if the vehicle has
        /// no collider it stays null and layer changes are skipped.
        /// </summary>
        private GameObject targetGameObject;

        public ApplyChilliAction() : base()
        {
            IsActive = false;
        }

        public override bool IsDisposable
        {
            get
            {
                return false;
            }
        }

        public float ChilliTimer
        {
            get
            {
                return chilliTimer;
            }
            set
            {
                chilliTimer = value;
            }
        }

        public bool IsSuperChilli
        {
            get
            {
                return isSuperChilli;
            }
            set
            {
                isSuperChilli = value;
            }
        }

        /// <summary>
        /// Pending activations: PrepareSubAction adds one, EnableSubAction subtracts one, and
        /// DisableSubAction(true) clears the count.
        /// </summary>
        public int ActivationRemainingCount
        {
            get;
            set;
        }

        public override bool LoadElements()
        {
            // Created before the readiness check, so the color methods and Dispose have a list to
            // loop over even when loading fails.
            characterMaterials = new List<Material>();

            bool isReady = EntityTarget.VehicleConfig != null && EntityTarget.VehicleConfig.VehiclePickupEffects != null;
            if (isReady)
            {
                pickupEffects = new List<IVehiclePickupEffect>();
                IVehiclePickupEffect pickupEffect = null;

                for (int i = 0; i < EntityTarget.VehicleConfig.VehiclePickupEffects.Count; i++)
                {
                    pickupEffect = EntityTarget.VehicleConfig.VehiclePickupEffects[i];
                    // Only super chilli effects are kept, because ActivateEffects(true) is reached
                    // only for the super form.
                    if (pickupEffect.PickupType == PickupEffectType.SuperChilli)
                    {
                        pickupEffects.Add(pickupEffect);
                    }
                }

                if (EntityTarget.DriverCharacter != null)
                {
                    for (int i = 0; i < EntityTarget.DriverCharacter.tintableRenderers.Length; i++)
                    {
                        for (int j = 0; j < EntityTarget.DriverCharacter.tintableRenderers[i].materials.Length; j++)
                        {
                            characterMaterials.Add(EntityTarget.DriverCharacter.tintableRenderers[i].materials[j]);
                            // Reassigned on every pass but always from element 0, so it ends up as
                            // the first material's color.
                            originalShaderColor = characterMaterials[0].color;
                        }
                    }
                }
                else
                {
                    Quavarel.LogWarning("Character not found.");
                }

                tintedVertexLitShader = Shader.Find("VertexLit");
                originalShader = Shader.Find("Standard");

                // Missing shaders are only logged; the tint and the reset are then skipped rather
                // than failing.
                if (tintedVertexLitShader == null || originalShader == null)
                {
                    Quavarel.LogWarning("Character shaders not found.");
                }

                if (EntityTarget.VehicleCollider != null)
                {
                    targetGameObject = EntityTarget.VehicleCollider.gameObject;
                }
                else
                {
                    Quavarel.LogWarning("Vehicle collider not found.");
                }

                // Starts from the normal state: effects stopped, vehicle layer set, speed limited
                // and original color restored.
                ActivateEffects(false);

                // An oil hit on this vehicle calls HitOil, which cancels normal chilli.
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<OilHazardCollidedEvent>().Subscribe(HitOil);
            }
            else
            {
                Quavarel.LogWarning("No pickup effects configured.");
            }

            // base.LoadElements runs only when the vehicle config check passed, because && stops
            // at false.
            return isReady && base.LoadElements();
        }

        public override void ExecuteFrameUpdate()
        {
            if (IsActive)
            {
                // Counted in seconds through Time.deltaTime; a six-second chilli lasts about 360
                // frames at 60 fps.
                ChilliTimer -= Time.deltaTime;

                if (IsSuperChilli)
                {
                    // Set again every frame so the collider stays on the chilli layer for as long
                    // as super chilli lasts.
                    SetVehicleLayer(true);

                    if (ChilliTimer <= 0)
                    {
                        DisableSubAction();
                    }
                }

                // For normal chilli this line alone ends the action; DisableSubAction is not
                // called, since this class turned nothing visual on for that form.
                IsActive = ChilliTimer > 0;
            }
        }

        public override void Dispose()
        {
            // Each link is checked because Dispose can run when LoadElements never subscribed or
            // the target is already gone.
            if(EntityTarget != null && EntityTarget.ActionProcessor != null && EntityTarget.ActionProcessor.ActionObjectEventAggregator != null)
            {
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<OilHazardCollidedEvent>().Unsubscribe(HitOil);
            }

            if (characterMaterials != null)
            {
                for (int i = 0; i < characterMaterials.Count; i++)
                {
                    if (characterMaterials[i] != null)
                    {
                        // Destroys each collected material that still exists; Unity's null check
                        // skips materials that were already destroyed.
                        UnityEngine.Object.DestroyImmediate(characterMaterials[i]);
                    }
                }
            }

            originalShader = null;
            tintedVertexLitShader = null;

            pickupEffects = null;

            base.Dispose();
        }

        public void EnableSubAction(SubActionFiredArgument argument)
        {
            // Spends one pending activation; if the count drops below zero, the next
            // PrepareSubAction resets it to zero before adding.
            ActivationRemainingCount -= 1;

            // The timer is set, not added to: a second pickup during a running chilli restarts the
            // six seconds instead of extending them.
            ChilliTimer = IsSuperChilli ? SUPER_CHILI_BOOST_TIME : CHILI_BOOST_TIME;

            float vehicleForceMultiplier = 1.0f;
            // AI vehicles flagged RubberBandingBack get 80% of the force; player vehicles never
            // get this cut.
            if (!EntityTarget.IsPlayer && EntityTarget.RubberBandingBack)
            {
                vehicleForceMultiplier = 0.8f;
            }

            float baseForce = IsSuperChilli ? SUPERCHILI_BASE_FORCE : CHILI_BASE_FORCE;
            float force = baseForce * vehicleForceMultiplier;
            //Apply a slighter force to easy AI vehicles
            if (!EntityTarget.IsPlayer)
            {
                // Example: normal chilli on an Easy AI with RubberBandingBack gives 70 × 0.8 ×
                // 0.75 = 42; super chilli on a SuperEasy AI without it gives 100 × 0.5 = 50.
                if (EntityTarget.CharacterDefinition.CharacterAIProfile.AIType == AIType.SuperEasy)
                {
                    force *= 0.5f;
                }
                else if (EntityTarget.CharacterDefinition.CharacterAIProfile.AIType == AIType.Easy)
                {
                    force *= 0.75f;
                }
            }

            var crossBoostArgument = new CrossGroundBoostArgument();
            crossBoostArgument.Force = force;
            crossBoostArgument.ForceVector = EntityTarget.SteeringDirection;
            // The boost is handed off as an event along the current steering direction rather than
            // applied here.
            EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<CrossGroundBoostEvent>().Publish(crossBoostArgument);

            // Added, unlike ChilliTimer, so repeated pickups stack on the turbo timer until HitOil
            // zeroes it.
            EntityTarget.ChilliTurboTimer += IsSuperChilli ? SUPER_CHILI_BOOST_TIME : CHILI_BOOST_TIME;

            if (IsSuperChilli)
            {
                ActivateEffects(true);
                // While this is set, OilMovementAction ignores oil hits on this vehicle.
                EntityTarget.IsSuperChillOn = true;

                if (EntityTarget.DriverCharacter != null && EntityTarget.DriverCharacter.audioManager != null)
                {
                    EntityTarget.DriverCharacter.audioManager.Play("ChilliScream");
                }
            }
        }

        public void DisableSubAction(bool clearRemainingCount)
        {
            if (clearRemainingCount)
            {
                ActivationRemainingCount = 0;
            }

            // IsSuperChillOn is cleared only for the super form, the only form that sets it.
            if (IsSuperChilli)
            {
                EntityTarget.IsSuperChillOn = false;
            }
            ChilliTimer = 0;
            IsActive = false;
            ActivateEffects(false);
            SetVehicleLayer(false);
        }

        public void DisableSubAction()
        {
            // Keeps ActivationRemainingCount; ExecuteFrameUpdate uses this overload when super
            // chilli runs out.
            DisableSubAction(false);
        }

        public void ActivateEffects(bool isActiveEffect)
        {
            if (pickupEffects != null)
            {
                for (int i = 0; i < pickupEffects.Count; i++)
                {
                    if (isActiveEffect)
                    {
                        pickupEffects[i].PlayEffect(EntityTarget);
                    }
                    else
                    {
                        pickupEffects[i].StopEffect(true);
                    }
                }
            }

            SetVehicleLayer(isActiveEffect);
            // Unlimited speed follows the effects, so it is on exactly while the super chilli
            // visuals are on.
            EntityTarget.UnlimitedSpeed = isActiveEffect;

            if (isActiveEffect)
            {
                SetCharacterColor(chilliColor);
            }
            else
            {
                ResetCharacterColor();
            }
        }

        public void PrepareSubAction(SubActionFiredArgument argument)
        {
            // A negative count left by extra EnableSubAction calls is clamped first; for example,
            // -1 becomes 0 and then 1.
            if (ActivationRemainingCount < 0)
            {
                ActivationRemainingCount = 0;
            }

            ActivationRemainingCount += 1;
        }

        private void SetCharacterColor(Color color)
        {
            // Skipped entirely when the VertexLit shader lookup failed in LoadElements.
            if (tintedVertexLitShader != null)
            {
                for (int i = 0; i < characterMaterials.Count; i++)
                {
                    if (characterMaterials[i] != null)
                    {
                        characterMaterials[i].color = color;
                    }
                }
            }
        }

        private void ResetCharacterColor()
        {
            if (originalShader != null)
            {
                for (int i = 0; i < characterMaterials.Count; i++)
                {
                    if (characterMaterials[i] != null)
                    {
                        characterMaterials[i].color = originalShaderColor;
                    }
                }
            }
        }

        private void SetVehicleLayer(bool chilliLayer)
        {
            if (targetGameObject != null)
            {
                // The layer is written only when it differs, so calling this every frame repeats
                // no assignment.
                if (chilliLayer && targetGameObject.layer != CHILLI_LAYER)
                {
                    targetGameObject.layer = CHILLI_LAYER;
                }
                else if (!chilliLayer && targetGameObject.layer != VEHICLE_LAYER)
                {
                    targetGameObject.layer = VEHICLE_LAYER;
                }
            }
        }

        private void HitOil()
        {
            // Super chilli ignores oil; normal chilli loses its remaining time and all stacked
            // turbo time, so the next frame update ends it.
            if (!IsSuperChilli)
            {
                ChilliTimer = 0;
                EntityTarget.ChilliTurboTimer = 0;
            }
        }
    }
}
