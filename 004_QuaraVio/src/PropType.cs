using UnityEngine;

/// <summary>
/// Tags a prop placed on a race track with its kind, so the track tools can tell the props apart.
/// </summary>
public class PropType : MonoBehaviour
{
    public enum PROP_TYPE_ENUM
    {
        Misc
    }

    public PROP_TYPE_ENUM propType;
}
