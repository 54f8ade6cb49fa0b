/*
 * Loads a character prefab for a vehicle entity and attaches it under the entity's
 * "CharacterPosition" reference point. LoadElements picks the prefab path from CharacterDefinition
 * and finds that point, and it has to run before Execute, because the asynchronous load reads
 * both. CreateCharacterAsync loads through the resolved asset bundle manager when there is one,
 * and otherwise through GameObjectExtensions with an explicit Instantiate. Both branches set up
 * the Character, its trick trigger and its idle animation, and they publish the character and its
 * definition on EntityTarget. Accessories are then loaded, and when that finishes a
 * "VehicleRestored" message is broadcast down the entity's hierarchy.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using QuaraVio.Core;
using QuaraVio.Contracts.AssetBundle;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.ActionProcessing;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Character
{
    using Character = QuaraVio.NitroChimpWTCore.Model.Character;

    public class LoadBasicCharacterAction : EntityActionBase<IVehicleActionObject>
    {
        /// <summary>
        /// Reference point name that LoadElements looks up on EntityTarget to find the character's
        /// parent transform.
        /// </summary>
        public const string CHARACTER_POINT_REFERENCE_POINT = "CharacterPosition";

        /// <summary>
        /// Cache read only through the AssetBundleManager property, which replaces it when it is
        /// null or disposed.
        /// </summary>
        private IAssetBundleManager assetBundleManager;
        /// <summary>
        /// Set inside the load callback; Execute's continuation passes it to LoadAccessoriesAsync.
        /// </summary>
        private Character characterInstance;
        /// <summary>
        /// Becomes the loaded character's parent; it stays null when the reference point is
        /// missing, and the character is then parented to nothing.
        /// </summary>
        private Transform characterPoint;

        public LoadBasicCharacterAction()
        {
            // With no CharacterDefinition, this empty path makes LoadElements report failure.
            CharacterPrefabPath = string.Empty;
            CharacterAccessories = new List<CharacterPart>();
        }

        public CharacterBaseDefinition CharacterDefinition { get; set; }
        public string CharacterPrefabPath { get; set; }

        public override bool IsDisposable
        {
            get
            {
                //When character model is removed everything has to be rebuild
                return false;
            }
        }

        protected IAssetBundleManager AssetBundleManager
        {
            get
            {
                // Resolves again on every read while the cached manager is null or disposed. A
                // null result sends CreateCharacterAsync to the Resources-based branch.
                if (assetBundleManager == null || (assetBundleManager != null && assetBundleManager.IsDisposed))
                {
                    if (Quavarel.CanResolve<IAssetBundleManager>())
                    {
                        assetBundleManager = Quavarel.Resolve<IAssetBundleManager>();
                        // A disposed instance handed back by Quavarel is discarded, so the caller
                        // gets null rather than a disposed manager.
                        if (assetBundleManager != null && assetBundleManager.IsDisposed)
                        {
                            assetBundleManager = null;
                        }
                    }
                    else
                    {
                        assetBundleManager = null;
                    }
                }
                return assetBundleManager;
            }
        }
        protected List<CharacterPart> CharacterAccessories { get; set; }

        public override void Dispose()
        {
            // The guard makes the cleanup run only once, but base.Dispose is called on every call.
            if (!Disposed)
            {

                characterPoint = null;
                if (CharacterAccessories != null)
                    CharacterAccessories.Clear();

                if (characterInstance != null)
                    characterInstance = null;
            }
            base.Dispose();
        }

        public override void Execute()
        {
            // The continuation runs even when the prefab failed to load. UpdateCurrentGear is
            // called for each accessory right after the asynchronous load starts, so before that
            // load finishes.
            CreateCharacterAsync(() =>
            {
                if (CharacterDefinition != null && CharacterDefinition.Accesories != null)
                {
                    LoadCharacterAction.LoadAccessoriesAsync(CharacterDefinition.Accesories, characterInstance, LoadCharacterAccesoriesComplete);

                    for (var i = 0; i < CharacterDefinition.Accesories.Length; i++)
                    {
                        CharacterDefinition.UpdateCurrentGear(CharacterDefinition.Accesories[i], false);
                    }
                }
            });
        }

        private void LoadCharacterAccesoriesComplete()
        {
            // With DontRequireReceiver, no error is logged when no component in the hierarchy
            // handles the message.
            EntityTarget.MyTransform.BroadcastMessage("VehicleRestored", SendMessageOptions.DontRequireReceiver);
        }

        public override bool LoadElements()
        {
            bool result = false;

            characterPoint = EntityTarget.ReferencePoints.GetTransform(CHARACTER_POINT_REFERENCE_POINT);
            if (characterPoint == null)
            {
                Quavarel.LogWarning("Character point not found");
            }

            if (CharacterDefinition != null)
            {
                // Uses the prefab path when it is set and either there is no manager or the
                // manager uses build resources. Example: prefab path set and UseBuildResources
                // false gives the bundle path.
                var path = !string.IsNullOrEmpty(CharacterDefinition.CharacterPrefabAbsolutePath) &&
                        (AssetBundleManager == null || AssetBundleManager.UseBuildResources)
                            ? CharacterDefinition.CharacterPrefabAbsolutePath
                            : CharacterDefinition.CharacterBundleAbsolutePath;

                if (
                    (string.IsNullOrEmpty(path) &&
                     !string.IsNullOrEmpty(CharacterDefinition.CharacterPrefabAbsolutePath)) ||
                    path.IsNullOrEqualTo("bundle://"))
                {
                    path = CharacterDefinition.CharacterPrefabAbsolutePath;
                }

                // The stored path is the one CreateCharacterAsync passes to both loaders.
                CharacterPrefabPath = path.GetResourcesRelativePath();
            }

            if (string.IsNullOrEmpty(CharacterPrefabPath))
            {
                Quavarel.LogError("Character prefab path empty");
            }

            // Because of the && short-circuit, base.LoadElements is called only when a prefab path
            // was found.
            result = !string.IsNullOrEmpty(CharacterPrefabPath);

            return result && base.LoadElements();
        }

        private void CreateCharacterAsync(Action actionResult)
        {
            if (AssetBundleManager != null)
            {
                // Unlike the fallback branch, the prefab is not instantiated here. characterPoint
                // is passed to the manager and the callback's object is used directly.
                AssetBundleManager.LoadFromResourcePathAsync(CharacterPrefabPath, characterPoint, null, (characterPrefab, data) =>
                {
                    if (characterPrefab != null)
                    {
                        // A hard cast, so the callback's object must be a GameObject.
                        var characterGameObject = (GameObject)characterPrefab;

                        var characterComponent = characterGameObject.GetComponent<Character>();

                        var transformComponent = characterGameObject.GetComponent<Transform>();
                        if (transformComponent != null)
                        {
                            // The parent is set first, so bikePivotOffset is applied as an offset
                            // relative to characterPoint.
                            transformComponent.parent = characterPoint;
                            if (characterComponent != null)
                                transformComponent.localPosition = characterComponent.bikePivotOffset;
                        }

                        // A Character component is added when the prefab has none, so the steps
                        // after this can rely on characterInstance.
                        characterInstance = characterGameObject.GetComponent<Character>();
                        if (characterInstance == null)
                            characterInstance = (Character)characterGameObject.AddComponent(typeof(Character));

                        if (characterInstance.AnimationController != null)
                        {
                            // An existing TrickCompleteTrigger is reused or one is added, and its
                            // events are forwarded to the entity's action object aggregator.
                            var trickTrigger = characterInstance.AnimationController.gameObject.GetComponent<TrickCompleteTrigger>();
                            if (trickTrigger == null)
                                trickTrigger = characterInstance.AnimationController.gameObject.AddComponent<TrickCompleteTrigger>();

                            trickTrigger.ExternalEventAggregator = EntityCache.ActionObjectEventAggregator;
                        }

                        // The idle animation action is wired to the character's own action
                        // processor aggregator for trick dispatch.
                        characterInstance.AddAction(new IdleVehicleAnimationAction()
                        {
                            TrickDispatcherEventAggregator = characterInstance.ActionProcessor.ActionObjectEventAggregator,
                            LoadedPreRace = true
                        });
                        EntityTarget.Character = characterInstance;
                        // Totals are recalculated before the definition is published on
                        // EntityTarget.
                        CharacterDefinition.UpdateTotalPercents();
                        EntityTarget.CharacterDefinition = CharacterDefinition;

                        if (EntityTarget.Character != null && EntityTarget.Character.Ragdoll != null &&
                        EntityTarget.Character.Ragdoll.SkinnedMeshRenderer != null)
                        {
                            // Raises skinning of the ragdoll mesh to four bones per vertex.
                            EntityTarget.Character.Ragdoll.SkinnedMeshRenderer.quality = UnityEngine.SkinQuality.Bone4;
                        }
                    }

                    // actionResult is invoked even when the prefab was null, so Execute always
                    // continues.
                    if (actionResult != null)
                        actionResult();
                });
            }
            else
            {
                // Used when no asset bundle manager could be resolved; characterPoint is not
                // passed here and is applied only after instantiation.
                GameObjectExtensions.LoadFromResourcePathAsync(CharacterPrefabPath, (characterPrefab) =>
                {
                    if (characterPrefab != null)
                    {

                        // Spawns a copy of the loaded prefab; the remaining setup matches the
                        // bundle branch line for line.
                        var characterGameObject = MonoBehaviour.Instantiate(characterPrefab) as GameObject;

                        var characterComponent = characterGameObject.GetComponent<Character>();

                        var transformComponent = characterGameObject.GetComponent<Transform>();
                        if (transformComponent != null)
                        {
                            transformComponent.parent = characterPoint;
                            if (characterComponent != null)
                                transformComponent.localPosition = characterComponent.bikePivotOffset;
                        }

                        characterInstance = characterGameObject.GetComponent<Character>();
                        if (characterInstance == null)
                            characterInstance = (Character)characterGameObject.AddComponent(typeof(Character));

                        if (characterInstance.AnimationController != null)
                        {
                            var trickTrigger = characterInstance.AnimationController.gameObject.GetComponent<TrickCompleteTrigger>();
                            if (trickTrigger == null)
                                trickTrigger = characterInstance.AnimationController.gameObject.AddComponent<TrickCompleteTrigger>();

                            trickTrigger.ExternalEventAggregator = EntityCache.ActionObjectEventAggregator;
                        }

                        characterInstance.AddAction(new IdleVehicleAnimationAction()
                        {
                            TrickDispatcherEventAggregator = characterInstance.ActionProcessor.ActionObjectEventAggregator,
                            LoadedPreRace = true
                        });
                        EntityTarget.Character = characterInstance;
                        CharacterDefinition.UpdateTotalPercents();
                        EntityTarget.CharacterDefinition = CharacterDefinition;

                        if (EntityTarget.Character != null && EntityTarget.Character.Ragdoll != null &&
                        EntityTarget.Character.Ragdoll.SkinnedMeshRenderer != null)
                        {
                            EntityTarget.Character.Ragdoll.SkinnedMeshRenderer.quality = UnityEngine.SkinQuality.Bone4;
                        }
                    }

                    // As in the bundle branch, completion is signalled whether or not a character
                    // was created.
                    if (actionResult != null)
                        actionResult();
                });
            }
        }
    }
}
