// Stand-in for the Unity engine's LayerMask: a bit mask of layers, converting to and from int.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        int mask;

        public int value
        {
            get { return mask; }
            set { mask = value; }
        }

        public static implicit operator int(LayerMask layerMask)
        {
            return layerMask.mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask layerMask;
            layerMask.mask = intVal;
            return layerMask;
        }
    }
}
