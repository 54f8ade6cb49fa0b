// Stand-in for smaller parts of the Unity engine: the legacy ParticleEmitter, AudioListener,
// TouchScreenKeyboard, LightmapSettings/LightProbes, the Android Java bridge, and
// UnityEngine.Assertions/Rendering/Serialization types the code names.
using System;

namespace UnityEngine
{
    /// <summary>The legacy particle emitter: holds whether it emits; nothing is emitted.</summary>
    public class ParticleEmitter : Component
    {
        public bool enabled { get; set; } = true;
        public bool emit { get; set; } = true;

        public void Emit()
        {
        }
    }

    public class AudioListener : Behaviour
    {
    }

    public enum TouchScreenKeyboardType
    {
        Default = 0,
        NumberPad = 4
    }

    /// <summary>The on-screen keyboard. No one types here: the host or a test sets text and done.</summary>
    public class TouchScreenKeyboard
    {
        /// <summary>The keyboard Open gave last (for the host and tests).</summary>
        public static TouchScreenKeyboard lastOpened { get; private set; }

        public string text { get; set; }
        public bool done { get; set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
        {
            lastOpened = new TouchScreenKeyboard { text = text ?? string.Empty };
            return lastOpened;
        }
    }

    public class LightProbes : Object
    {
        public Rendering.SphericalHarmonicsL2[] bakedProbes { get; set; } = new Rendering.SphericalHarmonicsL2[0];
    }

    /// <summary>The loaded scene has no baked lighting: no light probes.</summary>
    public static class LightmapSettings
    {
        public static LightProbes lightProbes { get; set; } = new LightProbes();
    }

    /// <summary>There is no Java VM on this machine: every call into Java fails.</summary>
    public class AndroidJavaObject
    {
        protected readonly string className;

        internal AndroidJavaObject(string className)
        {
            this.className = className;
        }

        protected Exception NoJava(string member)
        {
            return new NotSupportedException("No Java VM on this machine: cannot use " + className + "." + member);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            throw NoJava(methodName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }

        public T GetStatic<T>(string fieldName)
        {
            throw NoJava(fieldName);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            throw NoJava(methodName);
        }
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>Spherical harmonics lighting: 27 coefficients (9 per colour channel).</summary>
    public struct SphericalHarmonicsL2
    {
        float[] coefficients;

        public static SphericalHarmonicsL2 operator *(SphericalHarmonicsL2 lhs, float rhs)
        {
            float[] result = new float[27];
            if (lhs.coefficients != null)
            {
                for (int i = 0; i < 27; i++)
                {
                    result[i] = lhs.coefficients[i] * rhs;
                }
            }
            return new SphericalHarmonicsL2 { coefficients = result };
        }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}
