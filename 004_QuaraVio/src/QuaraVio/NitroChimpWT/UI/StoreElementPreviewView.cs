/*
 * Shows a 3D preview of a store element: a character, a vehicle with its parts, a prefab by path,
 * or a part prefab. Display events pass through a single slot. EnqueueDisplayElementRoutine stores
 * the request and moves it into currentDisplayArguments once the current pass ends, and the
 * endless DisplayElementRoutine runs one ProcessDisplayElementRoutine pass at a time. A request
 * that arrives mid-pass sets cancelOperation, so the running pass hides the remaining kinds
 * instead of showing them. Replaced instances are hidden and reparented after delayHideElement
 * through timer events, then destroyed by GarbageDestroyerRoutine one per frame while nothing
 * loads. Load ids drop async results that arrive after a newer load has begun.
 */
using System.Collections;
using System.Collections.Generic;
using QuaraVio.Contracts;
using QuaraVio.Contracts.AssetBundle;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine.Assertions;
using Math = System.Math;
using Random = UnityEngine.Random;

namespace QuaraVio.NitroChimpWT.UI
{
	[UnityEngine.AddComponentMenu("NitroChimpWT/UI/Store element Preview")]
	public class StoreElementPreviewView : BaseView
	{
		#region Public Properties
		
		/// <summary>
		/// True from the frame a request is moved into the slot until the end of the pass that
		/// handles it; the garbage loop and the enqueue routine both wait on it.
		/// </summary>
		public bool IsLoading { get { return this.currentDisplayArguments!=null; } } // IsLoading
		#endregion Public Properties
		#region Protected Properties
		
		/// <summary>
		/// Re-resolves whenever the cached manager is missing or disposed. It returns null when the
		/// container cannot resolve one or hands back a disposed one, and then a display pass skips
		/// all showing and hiding.
		/// </summary>
		protected IAssetBundleManager AssetBundleManager
		{
			get
			{
				if (this.assetBundleManager == null
				   || (this.assetBundleManager != null && assetBundleManager.IsDisposed))
				{
					if (Quavarel.CanResolve<IAssetBundleManager>())
					{
						assetBundleManager = Quavarel.Resolve<IAssetBundleManager>();
						if (this.assetBundleManager != null && assetBundleManager.IsDisposed)
						{
							this.assetBundleManager = null;
						}
					} // if
					else
					{
						this.assetBundleManager = null;
					} // else
				} // if
			
				return this.assetBundleManager;
			}
		} // AssetBundleManager
		#endregion Protected Properties
		#region Public Methods
		
		protected override void Awake()
		{
			// Captures the placeholder local poses and the platform's world rotation before
			// base.Awake, so every pass that shows something can reset them. A reference left
			// unassigned is skipped.
			if (this.showroomPlatformAnimation != null)
			{
				this.showroomPlatformTransform = this.showroomPlatformAnimation.transform;
				this.defaultPlatformRotation = showroomPlatformTransform.rotation;
			}
			if (this.characterTransform != null)
			{
				this.defaultCharacterPlaceholderPosition = this.characterTransform.localPosition;
				this.defaultCharacterPlaceholderRotation = this.characterTransform.localRotation;
			}
			if (this.vehicleTransform != null)
			{
				this.defaultVehiclePlaceholderPosition = this.vehicleTransform.localPosition;
				this.defaultVehiclePlaceholderRotation = this.vehicleTransform.localRotation;
			}

			base.Awake();
		} // Awake
		
		/// <summary>
		/// Destroys at most one object per frame, and only while no pass is loading and no cancel
		/// is pending, so Destroy calls are spread over frames outside display passes.
		/// </summary>
		protected IEnumerator GarbageDestroyerRoutine()
		{
			yield return 0;
			
			while(true)
			{
				while (!this.IsLoading && !this.cancelOperation && this.garbageObjects.Count > 0)
				{
					UnityEngine.Object.Destroy(this.garbageObjects.Dequeue());
					yield return 0;
				} // while
				
				yield return 0;
			} // while

			// ReSharper disable once FunctionNeverReturns
		} // GarbageDestroyerRoutine
		
		protected override void OnDestroy()
		{
			// Instance fields are only cleared here, not destroyed. Timers still queued are
			// stopped, so their hide and disable callbacks do not run after this component is
			// gone.
			if (!this.IsDisposed)
			{
				Quavarel.EventAggregator.GetEvent<DisplayStoreElementEvent>().Unsubscribe(DisplayElementEvent);
				StopAllCoroutines();
				if (characterPrefabInstance != null)
				{
					this.characterPrefabInstance = null;
				}

				if (vehiclePrefabInstance != null)
				{
					this.vehiclePrefabInstance = null;
				}

				if (garbageObjects != null)
				{
					this.garbageObjects.Clear();
				}
				
				if(hideTimedEvents != null)
				{
					while(this.hideTimedEvents.Count > 0)
					{
						Quavarel.Timer.StopTimeEvent(this.hideTimedEvents.Dequeue());
					} // while
				} // if
			} // if

			base.OnDestroy();
		} // OnDestroy
		#endregion Public Methods
		#region Private Methods
		
		private void DisableTransform(UnityEngine.Transform transformToDisable)
		{
			if(transformToDisable != null)
				transformToDisable.gameObject.SetActive(false);
		} // DisableTransform
		
		/// <summary>
		/// Inactive objects ignore display requests entirely, so nothing is queued for them.
		/// </summary>
		private void DisplayElementEvent(DisplayStoreElementArgument displayArguments)
		{
			// null == ocultar
			if (MyGameObject.activeInHierarchy && displayArguments!=null)
			{
				Quavarel.Log("<color=cyan>" +
				         "Display event recieved.</color>: Character null " + (displayArguments.Character == null) +
				         ", Vehicle null " +(displayArguments.Vehicle == null));
				this.StopCoroutine("EnqueueDisplayElementRoutine");
				StartCoroutine(EnqueueDisplayElementRoutine(displayArguments));
			}
		} // DisplayElementEvent

		/// <summary>
		/// Polls the slot every frame. Yielding on the nested coroutine waits until the pass has
		/// finished, so two passes never overlap.
		/// </summary>
		private IEnumerator DisplayElementRoutine()
		{
			yield return 0;

			while (true)
			{
				if (this.currentDisplayArguments!=null)
				{
					yield return
						StartCoroutine(ProcessDisplayElementRoutine(this.currentDisplayArguments));
					yield return 0;
				}

				yield return 0;
			}

			// ReSharper disable once FunctionNeverReturns
		} // DisplayElementRoutine

		/// <summary>
		/// Example: while request A is processing, B arrives. nextDisplayArguments becomes B and
		/// cancelOperation is set. A's pass hides its remaining kinds and then clears the slot and
		/// the flag. This routine sees IsLoading turn false and copies B into the slot, and a later
		/// frame of DisplayElementRoutine starts B's pass.
		/// </summary>
		private IEnumerator EnqueueDisplayElementRoutine(
			DisplayStoreElementArgument displayArguments)
		{
			yield return 0;
			
			this.nextDisplayArguments = displayArguments;

			if (this.IsLoading)
			{
				this.cancelOperation = true;
			}

			yield return 0;
			
			while (this.IsLoading)
			{
				yield return 0;
			}
			
			// Reads the shared field at the moment loading ends, so a newer request stored in the
			// meantime replaces this one.
			this.currentDisplayArguments = this.nextDisplayArguments;
			
			yield return 0;
		} // EnqueueDisplayElementRoutine

		private IEnumerator ProcessDisplayElementRoutine(DisplayStoreElementArgument displayArguments)
		{
			yield return 0;

			// A null argument or an unavailable manager skips straight to the end, which still
			// clears the slot.
			if (displayArguments != null && AssetBundleManager != null)
			{
				var showElement = displayArguments.Character != null ||
				                  displayArguments.Vehicle != null ||
				                  displayArguments.Part != null ||
				                  !string.IsNullOrEmpty(displayArguments.PrefabAbsolutePath);

				if (this.showroomPlatformAnimation != null)
				{
					// Poses are reset only when something will be shown, so an empty request
					// leaves the placeholders where they were.
					if (showElement)
					{
						this.characterTransform.localPosition = defaultCharacterPlaceholderPosition;
						this.characterTransform.localRotation = defaultCharacterPlaceholderRotation;
						this.vehicleTransform.localPosition = defaultVehiclePlaceholderPosition;
						this.vehicleTransform.localRotation =  defaultVehiclePlaceholderRotation;
						this.showroomPlatformTransform.rotation = defaultPlatformRotation;
					}

					// The platform animation plays only for a detail view of a single kind,
					// character or vehicle but not both; every other request stops it.
					if ( displayArguments.ShowDetail && (displayArguments.Vehicle == null || displayArguments.Character == null))
					{
						if (!this.showroomPlatformAnimation.enabled)
							this.showroomPlatformAnimation.enabled = true;
						
						this.showroomPlatformAnimation.Rewind();
						this.showroomPlatformAnimation.Play();
					}
					else
						this.showroomPlatformAnimation.enabled = false;
				}

				// Each kind is handled on its own frame, and a cancel that arrives during the pass
				// takes effect from the next step.
				yield return 0;

				if (displayArguments.Character == null || this.cancelOperation)
				{
					if (this.characterPrefabInstance != null)
					{
						QueueDestroy(this.characterPrefabInstance); 
						this.characterPrefabInstance = null;
					} // if

					// The delayed disable checks again that no character is loaded, so a character
					// shown within the delay keeps its placeholder active. Timers are queued so
					// OnDestroy can stop them.
					this.hideTimedEvents.Enqueue(Quavarel.Timer.ScheduleTimeEvent(
						() => { if (this.characterPrefabInstance == null) DisableTransform(characterTransform); }, this.delayHideElement));
				} // if
				else
				{
					if (displayArguments.ShowDetail && displayArguments.Vehicle == null)
					{
						// A lone character in detail view is centred on x and z, and its height is
						// kept.
						this.characterTransform.localPosition = new UnityEngine.Vector3(0f,
							this.characterTransform.localPosition.y,0f);
					}
					ShowCharacter(displayArguments.Character);
				} // else

				yield return 0;

				if (displayArguments.Vehicle == null || this.cancelOperation)
				{
					if (this.vehiclePrefabInstance != null)
					{
						QueueDestroy(this.vehiclePrefabInstance);
						this.vehiclePrefabInstance = null;
					} // if

					this.hideTimedEvents.Enqueue(Quavarel.Timer.ScheduleTimeEvent(
						() => { if (this.vehiclePrefabInstance == null) DisableTransform(vehicleTransform); }, this.delayHideElement));
				} // if
				else
				{
					// A lone vehicle in detail view is centred the same way as a lone character.
					if (displayArguments.ShowDetail && displayArguments.Character == null)
					{
						this.vehicleTransform.localPosition = new UnityEngine.Vector3(0f,
							this.vehicleTransform.localPosition.y,0f);
					}
					ShowVehicle(displayArguments.Vehicle);
				} // else

				yield return 0;

				// Path and part share objectPrefabInstance and prefabTransform; the part step below
				// leaves an object loaded from a path alone when no part is given.
				if (string.IsNullOrEmpty(displayArguments.PrefabAbsolutePath) || this.cancelOperation)
				{
					// Unlike the character and vehicle steps, this disable is not conditional, so
					// prefabTransform is switched off after the delay.
					if (this.objectPrefabInstance != null)
					{
						QueueDestroy(this.objectPrefabInstance); 
						this.objectPrefabInstance = null;
					} // if

					this.hideTimedEvents.Enqueue(Quavarel.Timer.ScheduleTimeEvent(
						() => DisableTransform(prefabTransform), this.delayHideElement));
				} // if
				else
				{
					ShowPrefab(displayArguments.PrefabAbsolutePath);
				} // else

				yield return 0;

				// Example: a part with no path. The path step has already queued the old object
				// and scheduled a disable; this step then loads the part prefab into the same
				// slot.
				if ((displayArguments.Part == null && string.IsNullOrEmpty(displayArguments.PrefabAbsolutePath)) || cancelOperation)
				{
					if (objectPrefabInstance != null)
					{
						QueueDestroy(objectPrefabInstance);
						objectPrefabInstance = null;
					} // if

					this.hideTimedEvents.Enqueue(Quavarel.Timer.ScheduleTimeEvent(
						() => DisableTransform(prefabTransform), this.delayHideElement));

				} // if
				else if (displayArguments.Part != null)
				{
					ShowPrefab(displayArguments.Part.PartPrefabAbsolutePath);
				} // else
			} // if
			// Reset on every exit path, including a skipped pass, and this reset is what releases
			// a waiting enqueue routine.
			this.currentDisplayArguments = null;
			this.cancelOperation = false;
			yield return 0;
		} // ProcessDisplayElementRoutine

		/// <summary>
		/// After delayHideElement the object is deactivated, parented under this component and
		/// queued once; the Contains check keeps it from being queued twice. The actual Destroy
		/// happens later in GarbageDestroyerRoutine.
		/// </summary>
		private void QueueDestroy(UnityEngine.GameObject objectDestroy)
		{
			if (objectDestroy != null)
			{
				this.hideTimedEvents.Enqueue(Quavarel.Timer.ScheduleTimeEvent(
					() =>
					{
						objectDestroy.SetActive(false);
						objectDestroy.transform.parent = this.transform;
						if (!garbageObjects.Contains(objectDestroy))
						{
							garbageObjects.Enqueue(objectDestroy);
						}
					},
					this.delayHideElement));
			}
		} // QueueDestroy
		
		/// <summary>
		/// The old instance is always queued for removal first. The new one loads under
		/// prefabTemporalTransform and is then moved to characterTransform. Example: loads 3 and 4
		/// start in turn, and load 3 returns last. Since 3 differs from characterLoadId (4), its
		/// object is queued for destruction instead of being shown.
		/// </summary>
		private void ShowCharacter(CharacterBaseDefinition characterDefinition)
		{
			if (this.characterPrefabInstance != null)
			{
				QueueDestroy(this.characterPrefabInstance);
				this.characterPrefabInstance = null;
			} // if

			if (this.characterTransform != null && characterDefinition != null)
			{
				var loadId = ++this.characterLoadId;
				LevelManager.InstanceBasicCharacterFromPrefabPathAsync(characterDefinition, prefabTemporalTransform, false, characterPrefab => {
					if (!IsDisposed)
					{

						if (characterPrefab)
						{
							if (loadId != this.characterLoadId)
							{
								QueueDestroy(characterPrefab.MyGameObject);
								return;
							} // if
							// The loaded event carrying the character is what clears the
							// elevator's character flag.
							characterPrefabInstance = characterPrefab.MyGameObject;
							Quavarel.Log("<color=cyan>Character loaded.</color>");

							// Broadcast Preview Character
							Quavarel.EventAggregator.GetEvent<PreviewStoreElementLoadedEvent>()
								.Publish(new DisplayStoreElementArgument
								{
									Character = characterDefinition
								});

							ShowTransitionPreview(characterPrefabInstance.gameObject, characterTransform);
						} // if
						else
						{
							Quavarel.LogError("<color=cyan>Character not loaded.</color>");
						} // else
					} // if
				});
			} // if
		} // ShowCharacter
		
		/// <summary>
		/// There is no load id here, so every completed load is assigned, and no loaded event is
		/// published for prefab or part loads. The object loads directly under prefabTransform.
		/// </summary>
		private void ShowPrefab(string prefabAbsolutePath)
		{
			if (objectPrefabInstance != null)
			{
				QueueDestroy(this.objectPrefabInstance);
				this.objectPrefabInstance = null;
			} // if

			if (!string.IsNullOrEmpty(prefabAbsolutePath) && this.prefabTransform != null)
			{
				this.AssetBundleManager.LoadFromResourcePathAsync(
					prefabAbsolutePath.GetResourcesRelativePath(), 
					this.prefabTransform, 
					null,
					(objectPrefab, data) =>
					{
						if (objectPrefab!=null)
						{
							this.objectPrefabInstance = (UnityEngine.GameObject) objectPrefab;
							this.objectPrefabInstance.transform.parent = this.prefabTransform;
						
							ShowTransitionPreview(this.objectPrefabInstance.gameObject);
						} // if
					});
			} // if
		} // ShowPrefab
		
		private void ShowTransitionPreview(UnityEngine.GameObject objectToShow)
		{
			ShowTransitionPreview(objectToShow, null);
		} // ShowTransitionPreview
		
		/// <summary>
		/// Starts the object at scale 0.1. With a parent given, it reparents the object with a zero
		/// local pose. It then reactivates the parent if an earlier DisableTransform switched it
		/// off and animates the scale by (1,1,1) over showElementTime after showElementDelay.
		/// </summary>
		private void ShowTransitionPreview(UnityEngine.GameObject objectToShow, UnityEngine.Transform parentTransform)
		{	
			if (objectToShow != null)
			{
                objectToShow.transform.localScale = new UnityEngine.Vector3(.1f, .1f, .1f);

                if (parentTransform)
				{
					objectToShow.transform.parent = parentTransform;
					objectToShow.transform.localPosition = UnityEngine.Vector3.zero;
					objectToShow.transform.localRotation = UnityEngine.Quaternion.identity;
					
					objectToShow.transform.localScale =  new UnityEngine.Vector3(.1f,.1f,.1f);
				} // if

				if (objectToShow.transform.parent != null
				    && !objectToShow.transform.parent.gameObject.activeInHierarchy)
				{
					objectToShow.transform.parent.gameObject.SetActive(true);
				} // if

				objectToShow.SetActive(true);
				AnimateScale.Do(
					objectToShow,
					EZAnimation.ANIM_MODE.By,
					objectToShow.transform.localScale,
					new UnityEngine.Vector3(1f,1f,1f),
					EZAnimation.linear,
					this.showElementTime,
					this.showElementDelay,
					null,
					null);
			} // objectToShow
		} // ShowTransitionPreview
					
		/// <summary>
		/// Callers pass a non-null definition, since the pass calls this only when a vehicle is
		/// set. The frame loads under prefabTemporalTransform and is checked against vehicleLoadId
		/// as in ShowCharacter. Once its parts finish loading, the pose is zeroed and the rigidbody
		/// is made kinematic with no interpolation, so physics does not move the preview. The
		/// loaded event is then published and the vehicle is shown under vehicleTransform. If the
		/// frame lacks a usable Motorcycle component, it stays assigned but is never shown.
		/// </summary>
		private void ShowVehicle(MotorcyleBaseDefinition motorcyleBaseDefinition)
		{
			if (vehiclePrefabInstance != null)
			{
				QueueDestroy(this.vehiclePrefabInstance);
				this.vehiclePrefabInstance = null;
			} // if

			if (this.vehicleTransform != null)
			{
				var assetRelativePath = motorcyleBaseDefinition.FramePrefabRelativePath;
				var loadId = ++this.vehicleLoadId;

				AssetBundleManager.LoadFromResourcePathAsync(
					assetRelativePath,
					prefabTemporalTransform, 
					null,
					(vehiclePrefab, data) =>
					{
						if (vehiclePrefab!=null)
						{
							if (loadId != this.vehicleLoadId)
							{
								QueueDestroy((UnityEngine.GameObject) vehiclePrefab);
								return;
							} // if
							this.vehiclePrefabInstance = (UnityEngine.GameObject) vehiclePrefab;
							var vehicle = vehiclePrefabInstance.GetComponent<NitroChimpWTCore.Model.Motorcycle>();
							if (vehicle!=null && !vehicle.IsDisposed)
							{
                                vehicle.LoadVehiclePartsAsync(motorcyleBaseDefinition.Parts, false, () => {
									if (!IsDisposed && vehicle != null && !vehicle.IsDisposed)
									{
										Quavarel.Log("Preview vehicle loaded.");

										vehicle.MyTransform.localPosition =
											UnityEngine.Vector3.zero;
										vehicle.MyTransform.localRotation =
											 UnityEngine.Quaternion.identity;
										vehicle.MyRigidbody.interpolation =
											UnityEngine.RigidbodyInterpolation.None;
										// Broadcast Preview Vehicle
										vehicle.MyRigidbody.isKinematic = true;
										Quavarel.EventAggregator.GetEvent<PreviewStoreElementLoadedEvent>()
											.Publish(new DisplayStoreElementArgument
											{
												Vehicle = motorcyleBaseDefinition
											});

										ShowTransitionPreview(
											this.vehiclePrefabInstance.gameObject, vehicleTransform);
									}
								});
							}
						} // if
                    });
			} // if

		} // ShowVehicle
		
		/// <summary>
		/// Both loops run until StopAllCoroutines in OnDestroy; requests published before this
		/// Start are not received.
		/// </summary>
		private void Start()
		{
			Quavarel.EventAggregator.GetEvent<DisplayStoreElementEvent>().Subscribe(DisplayElementEvent);
			StartCoroutine(GarbageDestroyerRoutine());
			StartCoroutine(DisplayElementRoutine());
		} // Start
		#endregion Private Methods
		#region Fields
		
		private IAssetBundleManager assetBundleManager;
		
		/// <summary>
		/// Serialized, so the pending cancel can be seen in the inspector; each pass clears it at
		/// its end.
		/// </summary>
		[UnityEngine.SerializeField] 
		private bool cancelOperation;
		
		private UnityEngine.GameObject characterPrefabInstance;

		/// <summary>
		/// Incremented before each character load; only a callback whose captured id still matches
		/// may keep its object.
		/// </summary>
		private int characterLoadId;

		[UnityEngine.SerializeField] 
		private UnityEngine.Transform characterTransform;
		
		private DisplayStoreElementArgument currentDisplayArguments;
		
		private UnityEngine.Vector3 defaultCharacterPlaceholderPosition;
		
		private UnityEngine.Quaternion defaultCharacterPlaceholderRotation;
		
		private UnityEngine.Quaternion defaultPlatformRotation;

		private UnityEngine.Vector3 defaultVehiclePlaceholderPosition;

		private UnityEngine.Quaternion defaultVehiclePlaceholderRotation;
		
		[UnityEngine.SerializeField] 
		[UnityEngine.Range(0f, 3f)]
		private float delayHideElement = 0.2f;
		
		/// <summary>
		/// Hidden objects waiting for GarbageDestroyerRoutine to destroy them.
		/// </summary>
		private Queue<UnityEngine.GameObject> garbageObjects = new Queue<UnityEngine.GameObject>();
		
		/// <summary>
		/// Every scheduled hide or disable timer, kept so OnDestroy can stop them.
		/// </summary>
		private Queue<TimeEvent> hideTimedEvents = new Queue<TimeEvent>();

		private DisplayStoreElementArgument nextDisplayArguments;

		private UnityEngine.GameObject objectPrefabInstance;
		
		[UnityEngine.SerializeField] 
		[UnityEngine.Range(0f, 3f)]
		private float showElementDelay = 0.2f;
		
		[UnityEngine.SerializeField] 
		[UnityEngine.Range(0f, 3f)]
		private float showElementTime = 0.2f;
		
		[UnityEngine.SerializeField] 
		private UnityEngine.Transform prefabTemporalTransform;
		
		[UnityEngine.SerializeField] 
		private UnityEngine.Transform prefabTransform;

		[UnityEngine.SerializeField] 
		private UnityEngine.Animation showroomPlatformAnimation;
		
		private UnityEngine.Transform showroomPlatformTransform;

		private UnityEngine.GameObject vehiclePrefabInstance;

		private int vehicleLoadId;
		
		[UnityEngine.SerializeField] 
		private UnityEngine.Transform vehicleTransform;
		#endregion Fields
	} // class StoreElementPreviewView
} // namespace QuaraVio.NitroChimpWT.UI
