using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    /// <summary>
    /// Mueve las nubes hacia la izaquierda o la derecha a diferentes velocidades, hace un efecto de capas de parallax
    /// </summary>
    public class CloudTranslate : MonoBehaviour
    {
        private Transform[] cloud;
        private float[] speed;
        private float   positionInit;
        private float   offsetLimit = 5;

        /// <summary>
        /// Reverses every cloud at once, so the layers keep their relative speeds as they swing
        /// back.
        /// </summary>
        private void ChangeDirection()
        {
            for(int i = 0;i < cloud.Length; i++)
            {
                speed[i] *= -1;
            }
        }

        void Start()
        {
            cloud = new Transform[transform.childCount];
            int j = 0;
            foreach (Transform t in transform)
            {
                cloud[j] = t;
                j++;
            }
            if(cloud.Length > 0)
            {
                // Only the first cloud's x is tracked. It moves at the fixed top speed of 0.3, so
                // it reaches the turn limit before the slower layers do.
                positionInit = cloud[0].position.x;

                //crear los valores aleatorios de velocidades para cada nube
                speed = new float[cloud.Length];
            
                for(int i = 0;i < cloud.Length; i++)
                {
                    if (i == 0)
                    {
                        speed[0] = 0.3f;
                    }
                    else
                    {
                        // The other clouds get random speeds in [0.1, 0.3], which gives the
                        // parallax depth.
                        speed[i] = Random.Range(0.1f, 0.3f);
                    }
                }
            }
        }

        void Update()
        {
            if (cloud.Length == 0)
            {
                return;
            }
            // Flips direction once the first cloud drifts more than 5 units from its start. A
            // cloud a little past the limit flips every frame until it is back inside.
            if(Mathf.Abs(positionInit - cloud[0].position.x) > offsetLimit)
            {
                ChangeDirection();
            }
            //actualizacion de poscion en todas las nubes
            for (int i = 0;i < cloud.Length; i++)
            {
                // Moves in local space along the cloud's own right axis, scaled by frame time.
                cloud[i].Translate(Vector3.right * Time.deltaTime * speed[i]);
            }
        }
    }
}
