/*
 * Declares the tween calls the game runs on game objects, and how those tweens finish. Each motion
 * takes either a target with an amount and a time, or a target with an argument table built by
 * Hash. A finished tween comes back through OnCompleteTween or OnCompleteJump with a key, and the
 * Stop overloads end tweens.
 */
using System;
using System.Collections;
using UnityEngine;

namespace QuaraVio.Contracts.Animation
{
    /// <summary>
    /// Tweens objects (move, rotate, look, shake) from argument tables. A table made with
    /// Hash(onComplete, ...) runs onComplete once when the tween completes, through
    /// OnCompleteTween on MyGameObject.
    /// </summary>
    public interface IAnimationHelper
    {
        GameObject MyGameObject { get; }

        /// <summary>
        /// Use this overload rather than the one below whenever the caller must learn when the
        /// tween finished.
        /// </summary>
        Hashtable Hash(Action onComplete, params object[] args);

        Hashtable Hash(params object[] args);

        void Init(GameObject target);

        void LookTo(GameObject target, Hashtable args);

        void LookUpdate(GameObject target, Hashtable args);

        void MoveBy(GameObject target, Vector3 amount, float time);

        void MoveBy(GameObject target, Hashtable args);

        void MoveTo(GameObject target, Vector3 position, float time);

        void MoveTo(GameObject target, Hashtable args);

        void OnCompleteJump(object keyCallback);

        void OnCompleteTween(object keyCallback);

        void RotateTo(GameObject target, Hashtable args);

        void ShakePosition(GameObject target, Hashtable args);

        void ShakePosition(GameObject target, Vector3 amount, float time);

        void ShakeRotation(GameObject target, Hashtable args);

        void ShakeRotation(GameObject target, Vector3 amount, float time);

        void Stop();

        void Stop(string type);

        void Stop(GameObject gameObject);
    }
}
