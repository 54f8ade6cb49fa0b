using QuaraVio.Core;
using QuaraVio.Core.Util;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    /// <summary>
    /// Keeps an object (an effect, a guide marker) with a vehicle without taking its lean or
    /// pitch: every LateUpdate the object goes to the vehicle's position plus the offset, turned to
    /// the direction of the track at the vehicle (the direction of its last waypoint, or the
    /// vehicle's own heading without one), kept level.
    /// </summary>
    [AddComponentMenu("NitroChimpWT/Logic/Follow vehicle track")]
    public class FollowVehicleTrackComponent : BaseBehaviour
    {
        /// <summary>
        /// Where the object sits from the vehicle, in the track direction: x to the right, y up,
        /// z forward.
        /// </summary>
        [SerializeField]
        private Vector3 offset;

        private IVehicleActionObject vehicle;
        private GameObject vehicleGameObject;

        /// <summary>
        /// The vehicle followed.
        /// </summary>
        public IVehicleActionObject Vehicle
        {
            get { return vehicle; }
            set
            {
                vehicle = value;
                vehicleGameObject = vehicle != null ? vehicle.MyTransform.gameObject : null;
            }
        }

        /// <summary>
        /// The object of the vehicle followed; its vehicle component, when it has one, gives the
        /// track direction.
        /// </summary>
        public GameObject VehicleGameObject
        {
            get { return vehicleGameObject; }
            set
            {
                vehicleGameObject = value;
                vehicle = vehicleGameObject != null ? vehicleGameObject.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject : null;
            }
        }

        private void LateUpdate()
        {
            if (vehicleGameObject == null || (vehicle != null && vehicle.IsDisposed))
            {
                return;
            }

            Transform target = vehicleGameObject.transform;
            Vector3 direction = target.forward;

            if (vehicle != null && vehicle.LastWayPoint != WayPoint.Empty && vehicle.LastWayPoint.Direction != Vector3.zero)
            {
                direction = vehicle.LastWayPoint.Direction;
            }

            direction.y = 0f;

            Quaternion heading = direction.sqrMagnitude > 0f ? Quaternion.LookRotation(direction.normalized, Vector3.up) : Quaternion.identity;

            MyTransform.position = target.position + heading * offset;
            MyTransform.rotation = heading;
        }
    }
}
