// Stand-in for the Unity engine's Camera. Nothing is rendered: Render() leaves the target blank.
// The camera holds its settings, and its projection maths are real: WorldToViewportPoint and
// ViewportToWorldPoint go through the projection matrix (perspective from fieldOfView, or
// orthographic from orthographicSize, over the screen's aspect) unless the code sets its own.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3
    }

    public class Camera : Behaviour
    {
        bool customProjection;
        Matrix4x4 projection;

        public RenderTexture targetTexture { get; set; }
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Render has an empty body in this stub, unlike Unity, which draws the camera's view into
        /// targetTexture or onto the screen.
        /// </summary>
        public void Render()
        {
        }

        /// <summary>
        /// Unlike Unity, the aspect cannot be set here: it always follows the screen's width over
        /// height, with 1 when the height is 0.
        /// </summary>
        float Aspect
        {
            get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (customProjection)
                {
                    return projection;
                }
                Matrix4x4 p = Matrix4x4.zero;
                float near = nearClipPlane, far = farClipPlane;
                if (orthographic)
                {
                    p[0, 0] = 1f / (orthographicSize * Aspect);
                    p[1, 1] = 1f / orthographicSize;
                    p[2, 2] = -2f / (far - near);
                    p[2, 3] = -(far + near) / (far - near);
                    p[3, 3] = 1f;
                }
                else
                {
                    float f = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                    p[0, 0] = f / Aspect;
                    p[1, 1] = f;
                    p[2, 2] = (far + near) / (near - far);
                    p[2, 3] = 2f * far * near / (near - far);
                    p[3, 2] = -1f;
                }
                return p;
            }
            set
            {
                projection = value;
                customProjection = true;
            }
        }

        public void ResetProjectionMatrix()
        {
            customProjection = false;
        }

        /// <summary>Camera space looks down -z, as in Unity: (x right, y up, -distance in front).</summary>
        Vector3 ToView(Vector3 world)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            return new Vector3(local.x, local.y, -local.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 view = ToView(position);
            Matrix4x4 p = projectionMatrix;
            float x = p[0, 0] * view.x + p[0, 1] * view.y + p[0, 2] * view.z + p[0, 3];
            float y = p[1, 0] * view.x + p[1, 1] * view.y + p[1, 2] * view.z + p[1, 3];
            float w = p[3, 0] * view.x + p[3, 1] * view.y + p[3, 2] * view.z + p[3, 3];
            if (Mathf.Abs(w) < 1e-7f)
            {
                w = 1e-7f;
            }
            return new Vector3(x / w * 0.5f + 0.5f, y / w * 0.5f + 0.5f, -view.z);
        }

        /// <summary>The world point at distance position.z in front of the camera that shows at the viewport point.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Matrix4x4 p = projectionMatrix;
            float nx = position.x * 2f - 1f, ny = position.y * 2f - 1f, vz = -position.z;
            float a = p[0, 0] - nx * p[3, 0], b = p[0, 1] - nx * p[3, 1];
            float c = p[1, 0] - ny * p[3, 0], d = p[1, 1] - ny * p[3, 1];
            float e = -((p[0, 2] - nx * p[3, 2]) * vz + (p[0, 3] - nx * p[3, 3]));
            float f = -((p[1, 2] - ny * p[3, 2]) * vz + (p[1, 3] - ny * p[3, 3]));
            float det = a * d - b * c;
            float x = Math.Abs(det) < 1e-12f ? 0f : (e * d - b * f) / det;
            float y = Math.Abs(det) < 1e-12f ? 0f : (a * f - e * c) / det;
            return transform.position + transform.rotation * new Vector3(x, y, -vz);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }
    }
}
