/*
 * The minimal action object, adding only access to its Unity Transform.
 */
using UnityEngine;

namespace QuaraVio.Core.Interfaces
{
    public interface IBasicTransformEntity: ActionProcessing.IActionObject
    {
        Transform MyTransform { get; }

    }
}
