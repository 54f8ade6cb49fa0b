/*
 * TrackBoundary is an editor context-menu action. It walks every MultiLoftController below it,
 * makes sure each loft has exactly one TrackBoundaryCollision, and gives each loft the boundary's
 * layer. TrackBoundaryCollision turns a physical contact or a trigger entry from a vehicle into a
 * wall crash message. SetBoundaryCollision makes its object solid, adding a MeshCollider first if
 * there is no collider.
 */
using UnityEngine;

public class TrackBoundary : MonoBehaviour
{
    [ContextMenu("Setup Boundary")]
    public void SetupBoundary()
    {
        MultiLoftController[] loftBodies = GetComponentsInChildren<MultiLoftController>();

        for (int i = 0; i < loftBodies.Length; ++i)
        {
            for (int j = 0; j < loftBodies[i].Lofts.Count; ++j)
            {
                TrackBoundaryCollision collision = loftBodies[i].Lofts[j].gameObject.GetComponent<TrackBoundaryCollision>();


                // Adding only when missing keeps setup repeatable, which matters because
                // DisallowMultipleComponent blocks a second copy.
                if (collision == null)
                {
                    collision = loftBodies[i].Lofts[j].gameObject.AddComponent<TrackBoundaryCollision>();
                }

                loftBodies[i].Lofts[j].gameObject.layer = gameObject.layer;
            }
        }
    }
}

[DisallowMultipleComponent]
public class TrackBoundaryCollision : MonoBehaviour
{
    public void SetBoundaryCollision()
    {
        Collider collision = gameObject.GetComponent<Collider>();

        if (collision == null)
        {
            collision = gameObject.AddComponent<MeshCollider>();
        }

        collision.isTrigger = false;
    }

    void OnCollisionEnter(Collision collision)
    {
        // Only the first contact is used; otherCollider is the collider belonging to the object
        // that hit the wall.
        if(collision != null && collision.contacts.Length > 0)
            SendCrashMessage(collision.contacts[0].otherCollider);
    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider != null)
            SendCrashMessage(collider);
    }

    void SendCrashMessage(Collider triggerCollider)
    {
        GameObject collisionObject = null;

        // A WheelCollider usually sits on a child object, so the vehicle is looked up on the
        // object of its attached Rigidbody instead.
        if (triggerCollider is WheelCollider)
        {
            collisionObject = ((WheelCollider)triggerCollider).attachedRigidbody.gameObject;
        }
        else
        {
            collisionObject = triggerCollider.gameObject;
        }

        QuaraVio.NitroChimpWTCore.Interfaces.IVehicleActionObject vehicle = collisionObject.GetComponent(typeof(QuaraVio.NitroChimpWTCore.Interfaces.IVehicleActionObject)) as QuaraVio.NitroChimpWTCore.Interfaces.IVehicleActionObject;
        
        // Colliders that belong to anything other than a vehicle are ignored.
        if (vehicle != null)
        {
            QuaraVio.NitroChimpWTCore.Controllers.CrashTrigger.SendCrashMessage(vehicle, triggerCollider, QuaraVio.NitroChimpWTCore.Model.CrashResponsible.Wall, null, true);
        }
    }
}
