/*
 * Orbit camera for the store spotlight that targets the transform given by c2ft. While auto
 * rotation is off, each frame pushes orbitXY to the orbit. Buying an item that is not of the
 * Manager type turns auto rotation off. Activate and Deactivate reset the orbit to 20 degrees past
 * the model's yaw, and SetMotoTransform resets it to 45 degrees past it and sets the auto-rotating
 * flag. Each re-registers this camera as the singleton, and motoTransform must be set before
 * Activate or Deactivate.
 */
using UnityEngine;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.Store.StoreEntities;
using QuaraVio.Core.Util;
using QuaraVio.Core;

public class StoreSpotlightCamera : C2OrbitCamera 
{	
	public C2FollowTransform c2ft;

	private StoreViewModel storeViewModel;

	private Transform motoTransform;

	public RectTransform myRectTransform;

	private bool isInsideRectTransform = false;

	public Camera cam; 

	// Use this for initialization
	// Viene llegit el C2FollowTransform per poder posicionar la motoAnimator a la posició correcte.
	void Start () 
	{
		myRectTransform = GetComponent<RectTransform>();
		target = c2ft.TransformFollow;
		// Subscribed here and removed in OnDestroy, so purchases are handled only while this
		// camera exists.
		StoreViewModel.OnVirtualStoreItemPurchased += OnVirtualStoreItemPurchased;
		C2gs.RegisterSingleton<StoreSpotlightCamera>(this);
	}

	void Update()
	{
		if( isAutoRotating == false )
		{
			SetOrbitParams(this.orbitXY);
		}
	}
	
	private void OnVirtualStoreItemPurchased(StoreItem item, bool operationCompleted)
	{
		// Purchases of Manager items and null items leave rotation unchanged.
		if (item != null && ((ItemType)item.ItemCategory) != ItemType.Manager)
		{
			DeactivateRotation();
		}
	}
		
	void OnDestroy()
	{
		StoreViewModel.OnVirtualStoreItemPurchased -= OnVirtualStoreItemPurchased;
		C2gs.UnregisterSingleton<StoreSpotlightCamera>();
	}

	void SetMotoTransform(Transform trans)
	{ 
		motoTransform = trans;
		// Example: a model at yaw 90 starts the orbit at 135 degrees.
		GoToInitialTransform( motoTransform.localEulerAngles.y + 45.0f);	
		isAutoRotating = true;
		C2gs.RegisterSingleton<StoreSpotlightCamera>(this);

	}	

	public void ActivateRotation() 
	{
		C2gs.RegisterSingleton<StoreSpotlightCamera>(this);
		ActivateAutoRotation();				
		GoToInitialTransform( motoTransform.localEulerAngles.y + 20.0f);			
		hasToWait = false;
	}

	public void DeactivateRotation() 
	{
		C2gs.RegisterSingleton<StoreSpotlightCamera>(this);
		DeactivateAutoRotation();
		GoToInitialTransform (motoTransform.localEulerAngles.y + 20.0f);
		hasToWait = false;
	}

	public void RotateRightSpotlightCamera()
	{
		this.RotateRight ();
	}

	public void RotateLeftSpotlightCamera()
	{
		this.RotateLeft ();
	}
}
