/*
 * Map drag handler that registers itself as the IGesturesDrag singleton while alive and moves its
 * own transform to each world position it is given.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.Map;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
	/// <summary>
	/// Drag behaviour for the map. Moves the object to the dragged position.
	/// </summary>
	[AddComponentMenu("NitroChimpWT/Map/Map Gesture Drag")]
    public class MapGesturesDrag : BaseBehaviour, IGesturesDrag
    {
        public void OnGestureDrag(Vector3 newPosition)
        {
            MyTransform.position = newPosition;
        }

        #region MonoBehaviourOverrides
        protected override void Awake()
        {
            base.Awake();
            // Registration happens in Awake, so the singleton can be resolved before other
            // components' Start.
            Quavarel.RegisterSingleton<IGesturesDrag>(this);

        }

        protected override void OnDestroy()
        {
            // Skips unregistering once already disposed.
            if (!IsDisposed)
            {
                Quavarel.UnregisterSingleton<IGesturesDrag>();
            }
            base.OnDestroy();
        }
        #endregion
    }
}
