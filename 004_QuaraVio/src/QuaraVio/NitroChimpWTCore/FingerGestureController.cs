/*
 * Toggles map input while the pointer is over UI. Pause makes the screen raycaster use pauseLayer
 * as its ignore mask, disables pinching and, if asked, camera panning; Unpause restores panning,
 * pinching and unpauseLayer. The instance registers itself as a Quavarel singleton.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Cameras;
using UnityEngine;
using UnityEngine.EventSystems;
namespace QuaraVio.NitroChimpWTCore 
{
	public class FingerGestureController : BaseBehaviour
	{
		public PinchRecognizer pinchRecognizer;
		[SerializeField]
		private CameraMapPan cameraMapPan;
		[SerializeField]
		private ScreenRaycaster screenRaycaster;
		[SerializeField]
		private LayerMask pauseLayer;
		[SerializeField]
		private LayerMask unpauseLayer;
		
		
		private LayerMask layer;
		private bool changeFingerGesture;

		public CameraMapPan CameraMapPan
		{
			get
			{
				return cameraMapPan;
			}
		}

		public EventSystem eventsystem;

		public void Pause(bool disableCameraPan = true)
		{
			if (disableCameraPan)
			{
				CameraMapPan.enabled = false;
			}
			
			screenRaycaster.IgnoreLayerMask = pauseLayer;
			pinchRecognizer.enabled = false;
		}

		public void Unpause()
		{
			CameraMapPan.enabled = true;
			screenRaycaster.IgnoreLayerMask = unpauseLayer;
			pinchRecognizer.enabled = true;
		}

		protected override void Awake()
		{
			base.Awake();
			Quavarel.RegisterSingleton<FingerGestureController>(this);
		}

		protected override void OnDestroy()
		{
			if (!IsDisposed)
			{
				Quavarel.UnregisterSingleton<FingerGestureController>();
			}			
			base.OnDestroy();
		}

		private void Update()
		{
			if(eventsystem!=null)
			{
				bool MouseOverUI=eventsystem.IsPointerOverGameObject();
			
				// Acts only when the over-UI state changes, tracked in changeFingerGesture, so a
				// Pause or Unpause called elsewhere holds until the pointer next crosses a UI
				// edge; panning is left as it is over UI.
				if(MouseOverUI!=changeFingerGesture)
				{
					if(MouseOverUI)
					{
						Pause(false);				
					}
					else
					{
						Unpause();					
					}	
					changeFingerGesture = MouseOverUI;
				}
			}
		}
	}
}
