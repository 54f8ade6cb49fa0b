// Stand-in for the Unity engine's enumerations that the project names.
namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        NotEditable = 8,
        HideAndDontSave = 61
    }

    /// <summary>The engine's names for the six default quality levels (index 0 to 5).</summary>
    public enum QualityLevel
    {
        Fastest,
        Fast,
        Simple,
        Good,
        Beautiful,
        Fantastic
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public enum Space
    {
        World,
        Self
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }
}
