/*
 * Loads a character prefab onto a vehicle entity, then attaches its accessories and applies its
 * suit materials. It uses an asset bundle manager when one can be resolved and loads from
 * resources otherwise. LoadElements finds the "CharacterPosition" reference point and picks the
 * prefab path, so it must run before Execute. Execute then calls CreateCharacterAsync, whose
 * callback parents the loaded character under that point, attaches crash, vehicle-variable and
 * trick actions, hands the character to the entity, and only then starts the static
 * LoadAccessoriesAsync on the definition's accessories. The resolved asset bundle manager is
 * cached in a static field shared by every instance.
 */
using QuaraVio.ActionProcessing;
using QuaraVio.AssetSystem;
using QuaraVio.Contracts.AssetBundle;
using QuaraVio.Core;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Character
{
    public class LoadCharacterAction : EntityActionBase<Interfaces.IVehicleActionObject>
    {
        /// <summary>
        /// Name of the reference point on the vehicle entity under which the character instance is
        /// parented.
        /// </summary>
        public const string CHARACTER_POINT_REFERENCE_POINT = "CharacterPosition";

        //Cache dependencies
        private static QuaraVio.Contracts.AssetBundle.IAssetBundleManager assetBundleManager;

        /// <summary>
        /// Set inside the load callback of CreateCharacterAsync, so it stays null until that load
        /// returns; Execute reads it from that same callback when it starts the accessory load.
        /// </summary>
        private NitroChimpWTCore.Model.Character characterInstance;
        /// <summary>
        /// Filled by LoadElements and used as the parent for the loaded character; when the point
        /// is missing this stays null and only a warning is logged.
        /// </summary>
        private Transform characterPoint;

        /// <summary>
        /// An empty path here means LoadElements fails when no CharacterDefinition is set, and
        /// Dispose can clear the accessory list without a null case.
        /// </summary>
        public LoadCharacterAction()
        {
            CharacterPrefabPath = string.Empty;
            CharacterAccessories = new List<CharacterPart>();
        }

        //Properties
        public NitroChimpWTCore.Model.CharacterBaseDefinition CharacterDefinition { get; set; }
        public string CharacterPrefabPath { get; set; }
        public override bool IsDisposable { get { return false; } }

        //Private properties
        protected static QuaraVio.Contracts.AssetBundle.IAssetBundleManager AssetBundleManager
        {
            get
            {
                // Resolves again when nothing is cached or the cached manager was disposed. A
                // disposed instance returned by the container is discarded, so callers get null
                // and take the resources fallback.
                if (assetBundleManager == null || (assetBundleManager != null && assetBundleManager.IsDisposed))
                {
                    if (Quavarel.CanResolve<IAssetBundleManager>())
                    {
                        assetBundleManager = Quavarel.Resolve<IAssetBundleManager>();
                        if (assetBundleManager != null && assetBundleManager.IsDisposed)
                            assetBundleManager = null;
                    }
                    else
                        assetBundleManager = null;
                }
                return LoadCharacterAction.assetBundleManager;
            }
        }

        /// <summary>
        /// Cleared on Dispose.
        /// </summary>
        protected List<CharacterPart> CharacterAccessories { get; set; }

        //Methods
        public static void LoadAccessoriesAsync(CharacterPart[] accessories, QuaraVio.NitroChimpWTCore.Model.Character characterForAccesories, System.Action actionResult)
        {
            // Null accessories or a null character skip all loading, and actionResult (when given)
            // is invoked directly by the trailing else.
            if (accessories != null && characterForAccesories != null)
            {
                // An empty array completes at once, but the callback is skipped if the character
                // is already disposed.
                if (accessories.Length == 0)
                {
                    if (!characterForAccesories.IsDisposed && actionResult != null)
                        actionResult();
                    return;
                }

                // Counts accessories still pending. Each skipped, failed or finished accessory
                // decrements it, and the step that brings it to zero invokes actionResult.
                // Example: with 3 accessories where one has no reference point name, the count
                // drops to 2 right away, then to 1 and 0 as the two loads return.
                int sumControl = accessories.Length;
                for (int i = 0; i < accessories.Length; i++)
                {
                    // Non-suit parts are meshes attached to a named reference point on the
                    // character, while suit parts toggle the eyes and replace body materials.
                    var suitPart = accessories[i] as SuitCharacterPart;
                    if (suitPart == null)
                    {
                        // A part with no reference point name has nothing to attach to, so it
                        // counts as done without loading anything.
                        if (string.IsNullOrEmpty(accessories[i].PartReferencePointName))
                        {
                            sumControl--;
                            QuaraVio.Core.Quavarel.LogWarning("Part added without mesh");
                            if (sumControl == 0 && actionResult != null)
                                actionResult();
                            continue;
                        }
                        // Resolves the attach point by name on the character, not on the vehicle.
                        var accessoryPoint = characterForAccesories.ReferencePoints.GetTransform(accessories[i].PartReferencePointName);
                        if (accessoryPoint == null)
                        {
                            Core.Quavarel.LogError($"Reference point from accessory {accessories[i].PartName} with name {accessories[i].PartReferencePointName} not found");
                            sumControl--;
                            if (sumControl == 0 && !characterForAccesories.IsDisposed && actionResult != null)
                                actionResult();
                            continue;
                        }

                        // always give bundle path priority if the content is relative to the bundle.
                        string pathString = !string.IsNullOrEmpty(accessories[i].PartPrefabAbsolutePath) && (LoadCharacterAction.AssetBundleManager == null || LoadCharacterAction.AssetBundleManager.UseBuildResources) ? accessories[i].PartPrefabAbsolutePath : accessories[i].PartBundleAbsolutePath;
                        if ((string.IsNullOrEmpty(pathString) && !string.IsNullOrEmpty(accessories[i].PartPrefabAbsolutePath)) || pathString.IsNullOrEqualTo("bundle://"))
                            pathString = accessories[i].PartPrefabAbsolutePath;
                        // Both loaders take the path in resources-relative form.
                        pathString = pathString.GetResourcesRelativePath();

                        if (LoadCharacterAction.AssetBundleManager != null)
                        {
                            // With a manager, the load is given the character transform as its
                            // parent, and the returned object is used directly as the GameObject
                            // without instantiating it here. This branch sets only the follow
                            // target, not Owner.
                            LoadCharacterAction.AssetBundleManager.LoadFromResourcePathAsync(pathString, characterForAccesories.MyTransform, null, (UnityEngine.Object accessoryPrefab, object data) =>
                            {
                                // Decrements before the null check, so a failed load still counts
                                // toward completion.
                                sumControl--;
                                if (accessoryPrefab != null)
                                {
                                    GameObject accessoryInstance = (GameObject)accessoryPrefab;
                                    // If the character was disposed during the load, the accessory
                                    // is hidden instead of being attached.
                                    if (characterForAccesories.IsDisposed)
                                        accessoryInstance.SetActive(false);
                                    else
                                    {
                                        var accesoryCache = accessoryInstance.GetComponent<CharacterAccessoryCache>();
                                        // Points the accessory's follow component at the reference
                                        // point so the accessory tracks that bone or point.
                                        if (accesoryCache != null)
                                            accesoryCache.FollowTransform.TransformFollow = accessoryPoint;
                                    }
                                }

                                if (sumControl == 0 && !characterForAccesories.IsDisposed && actionResult != null)
                                    actionResult();
                            });
                        }
                        else
                        {
                            // Without a manager, the prefab is loaded from resources, then
                            // instantiated and parented to the character here.
                            GameObjectExtensions.LoadFromResourcePathAsync(pathString, (UnityEngine.Object accessoryPrefab) =>
                            {
                                sumControl--;

                                if (accessoryPrefab != null)
                                {
                                    GameObject accessoryInstance = UnityEngine.Object.Instantiate(accessoryPrefab) as GameObject;
                                    Transform accessoryInstanceTransform = accessoryInstance.GetComponent<Transform>();
                                    accessoryInstanceTransform.parent = characterForAccesories.MyTransform;

                                    if (characterForAccesories.IsDisposed)
                                        accessoryInstance.SetActive(false);
                                    else
                                    {
                                        var accesoryCache = accessoryInstance.GetComponent<CharacterAccessoryCache>();
                                        if (accesoryCache != null)
                                        {
                                            accesoryCache.FollowTransform.TransformFollow = accessoryPoint;
                                            accesoryCache.Owner = characterForAccesories;
                                        }
                                    }
                                }

                                if (sumControl == 0 && !characterForAccesories.IsDisposed && actionResult != null)
                                    actionResult();
                            });
                        }
                    }
                    else
                    {
                        // Eye visibility follows HasEyes and is set at once, before any material
                        // has loaded.
                        var eyeController = characterForAccesories.GetComponent<EyeController>();
                        if (eyeController != null && eyeController.eyesRenderer != null)
                        {
                            eyeController.eyesObject.SetActive(suitPart.HasEyes);
                            eyeController.eyesRenderer.enabled = suitPart.HasEyes;
                        }

                        if (AssetBundleManager != null)
                        {
                            // A suit with components counts as one pending item and is decremented
                            // up front. Each component's material goes to the renderer chosen by
                            // its SuitMaterialType.
                            if (suitPart.SuitComponents != null && suitPart.SuitComponents.Length > 0)
                            {
                                sumControl--;
                                for (int j = 0; j < suitPart.SuitComponents.Length; j++)
                                {
                                    var currentSuitComponent = suitPart.SuitComponents[j];
                                    // Copies the loop index so each callback compares against its
                                    // own component index.
                                    int componentIndex = j;
                                    if (currentSuitComponent != null)
                                    {
                                        string suitComponentPath = currentSuitComponent.PrefabResourceAbsolutePath.GetResourcesRelativePath();
                                        // Components with an empty path are skipped without a
                                        // load.
                                        if (!string.IsNullOrEmpty(suitComponentPath))
                                            AssetBundleManager.LoadFromResourcePathAsync(suitComponentPath, characterForAccesories.MyTransform, null, (UnityEngine.Object accessoryPrefab, object data) =>
                                            {
                                                // Results that arrive for a disposed character are
                                                // dropped, completion included.
                                                if (!characterForAccesories.IsDisposed)
                                                {
                                                    Quavarel.Log("Character accessories 9.");
                                                    if (accessoryPrefab != null)
                                                    {
                                                        if (characterForAccesories.Ragdoll != null)
                                                            characterForAccesories.Ragdoll.SetMaterialToIndexedRenderer((Material)accessoryPrefab, currentSuitComponent.SuitMaterialType);
                                                        else
                                                            Quavarel.LogError("No character renderer.");
                                                    }
                                                    else
                                                        Quavarel.LogError("No material accessory.");

                                                    // Completion is checked only in the callback for the
                                                    // last component index, not after every component
                                                    // returns. Example: a single suit with 3 components
                                                    // and no other accessories leaves sumControl at 0
                                                    // after the loop, and actionResult runs when the
                                                    // callback for component 2 returns.
                                                    if (componentIndex == suitPart.SuitComponents.Length - 1 && sumControl == 0 && !characterForAccesories.IsDisposed && actionResult != null)
                                                        actionResult();
                                                }
                                            });
                                    }
                                }
                            }
                            else
                            {
                                // A suit without components loads one material from
                                // PartPrefabRelativePath and applies it to the whole ragdoll. Here
                                // the decrement happens in the callback, and only while the
                                // character is alive.
                                Action<UnityEngine.Object, object> callback = (accessoryPrefab, data) =>
                                {
                                    if (!characterForAccesories.IsDisposed)
                                    {
                                        Quavarel.Log("Character accessories 9.");
                                        sumControl--;
                                        if (accessoryPrefab != null)
                                        {
                                            if (characterForAccesories.Ragdoll != null)
                                                characterForAccesories.Ragdoll.SetMaterial((Material)accessoryPrefab);
                                            else
                                                Quavarel.LogError("No character renderer.");
                                        }
                                        else
                                            Quavarel.LogError("No material accessory.");

                                        if (sumControl == 0 && !characterForAccesories.IsDisposed && actionResult != null)
                                            actionResult();
                                    }
                                };
                                AssetBundleManager.LoadFromResourcePathAsync(accessories[i].PartPrefabRelativePath, characterForAccesories.MyTransform, null, callback);
                            }
                        }
                        else
                        {
                            // Mirrors the bundle branch, except that each loaded material is
                            // instantiated before use, so the character receives a copy rather
                            // than the loaded asset.
                            if (suitPart.SuitComponents != null && suitPart.SuitComponents.Length > 0)
                            {
                                sumControl--;
                                for (int j = 0; j < suitPart.SuitComponents.Length; j++)
                                {
                                    var currentSuitComponent = suitPart.SuitComponents[j];
                                    int componentIndex = j;
                                    if (currentSuitComponent != null)
                                    {
                                        string suitComponentPath = currentSuitComponent.PrefabResourceAbsolutePath.GetResourcesRelativePath();
                                        if (!string.IsNullOrEmpty(suitComponentPath))
                                            GameObjectExtensions.LoadFromResourcePathAsync(suitComponentPath, (UnityEngine.Object accessoryPrefab) =>
                                            {
                                                if (!characterForAccesories.IsDisposed)
                                                {
                                                    Quavarel.Log("Character accessories 9.");
                                                    if (accessoryPrefab != null)
                                                    {
                                                        // Instantiating gives this character its own
                                                        // Material instance.
                                                        var instancedMaterial = UnityEngine.Object.Instantiate(accessoryPrefab) as Material;
                                                        if (characterForAccesories.Ragdoll != null)
                                                            characterForAccesories.Ragdoll.SetMaterialToIndexedRenderer(instancedMaterial, currentSuitComponent.SuitMaterialType);
                                                        else
                                                            Quavarel.LogError("No character renderer.");
                                                    }
                                                    else
                                                        Quavarel.LogError("No material accessory.");

                                                    if (componentIndex == suitPart.SuitComponents.Length - 1 && sumControl == 0 && !characterForAccesories.IsDisposed && actionResult != null)
                                                        actionResult();
                                                }
                                            });
                                    }
                                }
                            }
                            else
                            {
                                Action<UnityEngine.Object> callback = (accessoryPrefab) =>
                                {
                                    if (!characterForAccesories.IsDisposed)
                                    {
                                        Quavarel.Log("Character accessories 9.");
                                        sumControl--;
                                        if (accessoryPrefab != null)
                                        {
                                            // The same copy step as above, for a single whole-body
                                            // material.
                                            var instancedMaterial = UnityEngine.Object.Instantiate(accessoryPrefab) as Material;
                                            if (characterForAccesories.Ragdoll != null)
                                                characterForAccesories.Ragdoll.SetMaterial(instancedMaterial);
                                            else
                                                Quavarel.LogError("No character renderer.");
                                        }
                                        else
                                            Quavarel.LogError("No material accessory.");

                                        if (sumControl == 0 && !characterForAccesories.IsDisposed && actionResult != null)
                                            actionResult();
                                    }
                                };
                                GameObjectExtensions.LoadFromResourcePathAsync(accessories[i].PartPrefabRelativePath, callback);
                            }
                        }
                    }
                }
            }
            else if (actionResult != null)
                actionResult();
        }

        //External references.
        public override void Dispose()
        {
            // References are released only on the first call, while base.Dispose runs on every
            // call.
            if (!this.Disposed)
            {
                this.characterPoint = null;
                if (this.CharacterAccessories != null)
                    this.CharacterAccessories.Clear();
                if (this.characterInstance != null)
                    this.characterInstance = null;
            }

            base.Dispose();
        }

        #region Internal

        #region IAction

        /// <summary>
        /// The accessories depend on characterInstance, so they start only from the character
        /// load's completion callback. The null result callback means nothing waits on the
        /// accessories, and a failed character load leaves characterInstance null, which makes
        /// LoadAccessoriesAsync return immediately.
        /// </summary>
        public override void Execute()
        {
            this.CreateCharacterAsync(() =>
            {
                if (this.CharacterDefinition != null)
                {
                    if (CharacterDefinition.Accesories != null)
                        LoadCharacterAction.LoadAccessoriesAsync(this.CharacterDefinition.Accesories, this.characterInstance, null);
                }
            });
        }

        /// <summary>
        /// Must run before Execute, because CreateCharacterAsync uses the point and path stored
        /// here.
        /// </summary>
        public override bool LoadElements()
        {
            bool validLoad = false;

            // The point is looked up on the vehicle entity and may be missing, which does not fail
            // the load.
            this.characterPoint = this.EntityTarget.ReferencePoints.GetTransform(CHARACTER_POINT_REFERENCE_POINT);
            if (this.characterPoint == null)
                Quavarel.LogWarning("Character point not found");

            if (this.CharacterDefinition != null)
            {
                // always give bundle path priority if the content is relative to the bundle.
                string pathString = !string.IsNullOrEmpty(CharacterDefinition.CharacterPrefabAbsolutePath) && (AssetBundleManager == null || AssetBundleManager.UseBuildResources) ? CharacterDefinition.CharacterPrefabAbsolutePath : CharacterDefinition.CharacterBundleAbsolutePath;
                // Uses the same bundle-or-prefab fallback as accessory paths, then stores the
                // result in resources-relative form.
                if ((string.IsNullOrEmpty(pathString) && !string.IsNullOrEmpty(CharacterDefinition.CharacterPrefabAbsolutePath)) || pathString.IsNullOrEqualTo("bundle://"))
                    pathString = CharacterDefinition.CharacterPrefabAbsolutePath;
                this.CharacterPrefabPath = pathString.GetResourcesRelativePath();
            }
            // Without a definition the path keeps its constructor value of empty, so validation
            // fails here.
            if (string.IsNullOrEmpty(this.CharacterPrefabPath))
                Quavarel.LogError("Character prefab path empty");
            validLoad = !string.IsNullOrEmpty(this.CharacterPrefabPath);

            // Because && short-circuits, base.LoadElements runs only when a path was found.
            return validLoad && base.LoadElements();
        }

        #endregion

        /// <summary>
        /// Both branches perform the same wiring. The bundle branch uses the returned object as the
        /// instance, while the resources branch instantiates the prefab first.
        /// </summary>
        private void CreateCharacterAsync(System.Action actionResult)
        {
            // The definition is assigned before loading, so the entity has it even if the prefab
            // fails to load.
            this.EntityTarget.CharacterDefinition = CharacterDefinition;
            if (AssetBundleManager != null)
            {
                // characterPoint is passed as the parent, and the callback sets the parent again
                // explicitly.
                AssetBundleManager.LoadFromResourcePathAsync(this.CharacterPrefabPath, this.characterPoint, null, (UnityEngine.Object characterPrefab, object data) =>
                {
                    if (characterPrefab != null)
                    {
                        GameObject characterInstance = (GameObject)characterPrefab;
                        Transform characterTransform = characterInstance.GetComponent<Transform>();
                        characterTransform.parent = this.characterPoint;

                        var bikeGameObject = characterPrefab as GameObject;
                        if (bikeGameObject != null)
                        {
                            var bikeTransform = bikeGameObject.GetComponent<Transform>();
                            if (bikeTransform != null && characterTransform != null)
                            {
                                characterTransform.localPosition = bikeTransform.localPosition;
                                Quavarel.Log("Character local position updated. " + bikeTransform.localPosition);
                            }
                        }

                        // Reuses an existing Character component on the prefab, or adds one.
                        this.characterInstance = characterInstance.GetComponent<NitroChimpWTCore.Model.Character>();
                        if (this.characterInstance == null)
                            this.characterInstance = (NitroChimpWTCore.Model.Character)characterInstance.AddComponent(typeof(NitroChimpWTCore.Model.Character));

                        // The final local position is the character's bikePivotOffset relative to
                        // characterPoint, and it replaces any position set earlier.
                        if (this.characterInstance != null)
                            characterTransform.localPosition = this.characterInstance.bikePivotOffset;

                        // The crash and trick actions share the entity cache's event aggregator,
                        // which TrickQueueAction subscribes to for trick requests and completions.
                        var crashAction = new CharacterCrashAction { CrashDispatcherEventAggregator = this.EntityCache.ActionObjectEventAggregator };
                        this.characterInstance.AddAction(crashAction);

                        var updateVehicleVariablesAction = new UpdateVehicleVariablesAction() { VehicleActionObject = this.EntityTarget };
                        this.characterInstance.AddAction(updateVehicleVariablesAction);

                        var trickAction = new TrickQueueAction() { TrickDispatcherEventAggregator = this.EntityCache.ActionObjectEventAggregator };
                        // A TrickCompleteTrigger on the animator's object is reused or added, and
                        // it gets the same aggregator as the trick queue.
                        if (this.characterInstance.AnimationController != null)
                        {
                            var trickComplete = this.characterInstance.AnimationController.gameObject.GetComponent<TrickCompleteTrigger>();
                            if (trickComplete == null)
                                trickComplete = this.characterInstance.AnimationController.gameObject.AddComponent<TrickCompleteTrigger>();
                            trickComplete.ExternalEventAggregator = EntityCache.ActionObjectEventAggregator;
                        }

                        this.characterInstance.AddAction(trickAction);

                        // The entity receives the character only after all actions are attached,
                        // and the definition then recomputes its totals.
                        this.EntityTarget.Character = this.characterInstance;
                        this.CharacterDefinition.UpdateTotalPercents();
                    }

                    // actionResult runs even when the prefab failed to load, so callers must
                    // handle a null characterInstance.
                    if (actionResult != null)
                        actionResult();
                });
            }
            else
            {
                // Without a manager, the prefab is loaded from resources and instantiated before
                // the same wiring.
                GameObjectExtensions.LoadFromResourcePathAsync(this.CharacterPrefabPath, (UnityEngine.Object characterPrefab) =>
                {
                    if (characterPrefab != null)
                    {
                        GameObject characterInstance = UnityEngine.Object.Instantiate(characterPrefab) as GameObject;
                        Transform characterTransform = characterInstance.GetComponent<Transform>();
                        characterTransform.parent = this.characterPoint;

                        if (characterInstance != null && characterTransform != null && characterTransform != null)
                        {
                            characterTransform.localPosition = characterTransform.localPosition;
                            Quavarel.Log("Character local position updated. " + characterTransform.localPosition);
                        }

                        // Reuses or adds the Character component, as in the bundle branch.
                        this.characterInstance = characterInstance.GetComponent<NitroChimpWTCore.Model.Character>();
                        if (this.characterInstance == null)
                            this.characterInstance = (NitroChimpWTCore.Model.Character)characterInstance.AddComponent(typeof(NitroChimpWTCore.Model.Character));

                        // Places the character at its bikePivotOffset under characterPoint.
                        if (this.characterInstance != null)
                            characterTransform.localPosition = this.characterInstance.bikePivotOffset;

                        var crashAction = new CharacterCrashAction { CrashDispatcherEventAggregator = this.EntityCache.ActionObjectEventAggregator };
                        this.characterInstance.AddAction(crashAction);

                        var updateVehicleVariablesAction = new UpdateVehicleVariablesAction() { VehicleActionObject = this.EntityTarget };
                        this.characterInstance.AddAction(updateVehicleVariablesAction);

                        var trickAction = new TrickQueueAction() { TrickDispatcherEventAggregator = this.EntityCache.ActionObjectEventAggregator };
                        if (this.characterInstance.AnimationController != null)
                        {
                            var trickComplete = this.characterInstance.AnimationController.gameObject.GetComponent<TrickCompleteTrigger>();
                            if (trickComplete == null)
                                trickComplete = this.characterInstance.AnimationController.gameObject.AddComponent<TrickCompleteTrigger>();
                            trickComplete.ExternalEventAggregator = EntityCache.ActionObjectEventAggregator;
                        }
                        this.characterInstance.AddAction(trickAction);

                        // Same handoff and total update as the bundle branch.
                        this.EntityTarget.Character = this.characterInstance;
                        this.CharacterDefinition.UpdateTotalPercents();
                    }

                    // Invoked whether or not the prefab loaded.
                    if (actionResult != null)
                        actionResult();
                });
            }
        }
        #endregion
    }
}
