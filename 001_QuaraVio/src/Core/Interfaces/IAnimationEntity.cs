/*
 * An action object that exposes a Unity Animator and its own Transform.
 */
using QuaraVio.ActionProcessing;
using UnityEngine;

namespace QuaraVio.Core.Interfaces
{
    public interface IAnimationEntity : IActionObject
    {
        Animator AnimationController { get; }
        Transform MyTransform { get; }
    }
}
