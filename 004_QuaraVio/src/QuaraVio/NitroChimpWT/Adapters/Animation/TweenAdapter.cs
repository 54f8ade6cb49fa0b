/*
 * Wraps iTween behind IAnimationHelper, registering itself as that singleton in Awake and
 * unregistering in OnDestroy. Hashtable overloads convert any "easetype" entry to iTween.EaseType
 * before forwarding. Hash with a callback stores the callback under a string key and puts that key
 * in "oncompleteparams". When OnCompleteJump or OnCompleteTween later gets that key, the callback
 * runs once and is removed.
 */
using QuaraVio.Contracts.Animation;
using QuaraVio.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Adapters.Animation
{
    public class TweenAdapter : MonoBehaviour, IAnimationHelper
    {
        public GameObject MyGameObject { get { return gameObject; } }

        /// <summary>
        /// Entries are added by Hash and removed only when a completion method receives their key.
        /// </summary>
        private Dictionary<string, System.Action> callbacks = new Dictionary<string, System.Action>();

        private const string EASY_TYPE_KEY = "easetype";

        public Hashtable Hash(System.Action onComplete, params object[] args)
        {
            // N0 rounds Time.time to a whole number and groups the hash code with separators. For
            // example, time 12.6 and hash 123456 give "13123,456" in an English culture. The same
            // delegate hashed again within the same rounded second gets the same key, so the later
            // entry replaces the earlier one.
            var callKey = string.Format("{0:N0}{1:N0}", Time.time, onComplete != null ? onComplete.GetHashCode() : 0);

            const string keyCall = "oncompleteparams";

            if (onComplete != null)
            {
                callbacks[callKey] = onComplete;
            }

            // iTween.Hash pairs the args as alternating keys and values.
            var hash = iTween.Hash(args);

            // Any caller-supplied "oncompleteparams" is replaced so the completion method receives
            // the callback key.
            if (hash.ContainsKey(keyCall))
            {
                hash[keyCall] = callKey;
            }
            else
            {
                hash.Add(keyCall, callKey);
            }

            return hash;
        }

        public Hashtable Hash(params object[] args)
        {
            return iTween.Hash(args);
        }

        public void Init(GameObject target)
        {
            iTween.Init(target);
        }

        public void LookTo(GameObject target, Hashtable args)
        {
            AdjustEasyTypeEnum(args);

            iTween.LookTo(target, args);
        }

        public void LookUpdate(GameObject target, Hashtable args)
        {
            AdjustEasyTypeEnum(args);

            iTween.LookUpdate(target, args);
        }

        /// <summary>
        /// Overloads without a Hashtable forward directly, with no ease-type conversion.
        /// </summary>
        public void MoveBy(GameObject target, Vector3 amount, float time)
        {
            iTween.MoveBy(target, amount, time);
        }

        public void MoveBy(GameObject target, Hashtable args)
        {
            AdjustEasyTypeEnum(args);

            iTween.MoveBy(target, args);
        }

        public void MoveTo(GameObject target, Vector3 position, float time)
        {
            iTween.MoveTo(target, position, time);
        }

        public void MoveTo(GameObject target, Hashtable args)
        {
            AdjustEasyTypeEnum(args);

            iTween.MoveTo(target, args);
        }

        /// <summary>
        /// Looks up the callback by keyCallback.ToString(). Unknown keys are ignored, so a second
        /// call with the same key does nothing.
        /// </summary>
        public void OnCompleteJump(object keyCallback)
        {
            if (callbacks.ContainsKey(keyCallback.ToString()))
            {
                callbacks[keyCallback.ToString()]();
                callbacks.Remove(keyCallback.ToString());
            }
        }

        /// <summary>
        /// Same lookup-run-remove sequence as OnCompleteJump.
        /// </summary>
        public void OnCompleteTween(object keyCallback)
        {
            if (callbacks.ContainsKey(keyCallback.ToString()))
            {
                callbacks[keyCallback.ToString()]();
                callbacks.Remove(keyCallback.ToString());
            }
        }

        public void RotateTo(GameObject target, Hashtable args)
        {
            AdjustEasyTypeEnum(args);

            iTween.RotateTo(target, args);
        }

        public void ShakePosition(GameObject target, Hashtable args)
        {
            AdjustEasyTypeEnum(args);

            iTween.ShakePosition(target, args);
        }

        public void ShakePosition(GameObject target, Vector3 amount, float time)
        {
            iTween.ShakePosition(target, amount, time);
        }

        public void ShakeRotation(GameObject target, Hashtable args)
        {
            AdjustEasyTypeEnum(args);

            iTween.ShakeRotation(target, args);
        }

        public void ShakeRotation(GameObject target, Vector3 amount, float time)
        {
            iTween.ShakeRotation(target, amount, time);
        }

        public void Stop()
        {
            iTween.Stop();
        }

        public void Stop(string type)
        {
            iTween.Stop(type);
        }

        public void Stop(GameObject gameObject)
        {
            iTween.Stop(gameObject);
        }

        private void Awake()
        {
            Core.Quavarel.RegisterSingleton<IAnimationHelper>(this);

        }

        private void OnDestroy()
        {
            Core.Quavarel.UnregisterSingleton<IAnimationHelper>();
        }

        /// <summary>
        /// A value that cannot be cast to iTween.EaseType throws InvalidCastException here. The
        /// caller's Hashtable is changed in place.
        /// </summary>
        private static void AdjustEasyTypeEnum(Hashtable args)
        {
            if (args.ContainsKey(EASY_TYPE_KEY))
            {
                args[EASY_TYPE_KEY] = (iTween.EaseType)args[EASY_TYPE_KEY];
            }
        }
    }
}
