/*
 * An animated action object that also exposes a RagdollManager and looks up reference-point
 * Transforms by string ID.
 */
using QuaraVio.ActionProcessing;
using UnityEngine;

namespace QuaraVio.Core.Interfaces
{
    public interface IAnimationWithRagdollEntity : IAnimationEntity, IActionObject
    {
        RagdollManager Ragdoll { get; }
        Transform GetReferencePointTransform(string id);
    }
}
