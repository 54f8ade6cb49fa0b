using UnityEngine;

namespace QuaraVio.NitroChimpWTCore
{
    /// <summary>
    /// Draws a green square outline in the Scene view while the object is selected. The square is
    /// centred on the object's x and z, is size units wide and lies at y 0.
    /// </summary>
    public class RaceMap : MonoBehaviour
    {
        public float size = 40.0f;
        void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            // Example: at position (10, 5, 0) with size 40, the corners span x -10 to 30 and z -20
            // to 20.
            Vector3 p1 = new Vector3(transform.position.x - HalfSize(), 0, transform.position.z - HalfSize());
            Vector3 p2 = new Vector3(transform.position.x - HalfSize(), 0, transform.position.z + HalfSize());
            Vector3 p3 = new Vector3(transform.position.x + HalfSize(), 0, transform.position.z - HalfSize());
            Vector3 p4 = new Vector3(transform.position.x + HalfSize(), 0, transform.position.z + HalfSize());

            Gizmos.DrawLine(p1, p2);
            Gizmos.DrawLine(p2, p4);
            Gizmos.DrawLine(p4, p3);
            Gizmos.DrawLine(p3, p1);
        }
        public Transform MyTransform { get; set; }

        /// <summary>
        /// The transform is cached in Awake for other code to read through MyTransform.
        /// </summary>
        void Awake()
        {
            MyTransform = transform;
        }

        public float HalfSize()
        {
            return size / 2;
        }

    }
}
