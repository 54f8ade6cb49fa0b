// Stand-in for the Unity engine's Matrix4x4 (column vectors, [row, column]) with real results.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Matrix4x4
    {
        readonly float[] m;

        Matrix4x4(float[] values)
        {
            m = values;
        }

        float[] Values
        {
            get { return m ?? new float[16]; }
        }

        public float this[int row, int column]
        {
            // Here [0, 5] reads cell [1, 1]; Unity throws for a row or column outside 0 to 3.
            get { return Values[row * 4 + column]; }
            set
            {
                // Copy on write: a Matrix4x4 is a value, so a changed copy must not change the original.
                float[] values = (float[])Values.Clone();
                values[row * 4 + column] = value;
                this = new Matrix4x4(values);
            }
        }

        public static Matrix4x4 zero { get { return new Matrix4x4(new float[16]); } }

        public static Matrix4x4 identity
        {
            get
            {
                Matrix4x4 r = zero;
                r[0, 0] = r[1, 1] = r[2, 2] = r[3, 3] = 1f;
                return r;
            }
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Matrix4x4 r = identity;
            Vector3 cx = q * new Vector3(s.x, 0f, 0f);
            Vector3 cy = q * new Vector3(0f, s.y, 0f);
            Vector3 cz = q * new Vector3(0f, 0f, s.z);
            for (int i = 0; i < 3; i++)
            {
                r[i, 0] = cx[i];
                r[i, 1] = cy[i];
                r[i, 2] = cz[i];
                r[i, 3] = pos[i];
            }
            return r;
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            Matrix4x4 r = zero;
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    float sum = 0f;
                    for (int k = 0; k < 4; k++)
                    {
                        sum += a[i, k] * b[k, j];
                    }
                    r[i, j] = sum;
                }
            }
            return r;
        }

        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            return MultiplyVector(p) + new Vector3(this[0, 3], this[1, 3], this[2, 3]);
        }

        public Vector3 MultiplyVector(Vector3 v)
        {
            return new Vector3(
                this[0, 0] * v.x + this[0, 1] * v.y + this[0, 2] * v.z,
                this[1, 0] * v.x + this[1, 1] * v.y + this[1, 2] * v.z,
                this[2, 0] * v.x + this[2, 1] * v.y + this[2, 2] * v.z);
        }
    }
}
