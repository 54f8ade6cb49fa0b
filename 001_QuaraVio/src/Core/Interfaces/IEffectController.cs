/*
 * Shows a C2Effect chosen by index or by name, either at a Vector3 position or under a parent
 * Transform, and returns that effect.
 */
using QuaraVio.Core.Effects;
using UnityEngine;

namespace QuaraVio.Core.Interfaces
{
    public interface IEffectController
    {
        C2Effect ShowEffect(int effectIndex, Vector3 position);
        C2Effect ShowEffect(string effectName, Vector3 position);
        C2Effect ShowEffect(string effectName, Transform parentTransform);

    }
}
