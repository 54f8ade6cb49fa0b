// Stand-in for the Unity engine's animation components. Nothing is animated: Animation has no clip
// states; Animator holds the parameters the code sets (by name or by StringToHash id) and gives
// them back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Clamp = 1
    }

    public class AnimationState
    {
        public string name { get; set; }
        public float time { get; set; }
    }

    /// <summary>
    /// The clip states come from the scenes and prefabs, which are not written here, so an
    /// Animation has none and plays nothing.
    /// </summary>
    public class Animation : Behaviour, IEnumerable
    {
        public bool isPlaying
        {
            get { return false; }
        }

        public IEnumerator GetEnumerator()
        {
            return Enumerable.Empty<AnimationState>().GetEnumerator();
        }

        public bool Play()
        {
            return false;
        }

        /// <summary>False: there is no such state.</summary>
        public bool Play(string animation)
        {
            return false;
        }

        public void CrossFade(string animation, float fadeLength)
        {
        }

        public void Stop()
        {
        }

        public void Rewind()
        {
        }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public struct AnimatorStateInfo
    {
        public int nameHash { get; internal set; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        int currentState;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>A stable id for a parameter or state name (the same name always gives the same id).</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (char ch in name ?? string.Empty)
            {
                crc ^= ch;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            return (int)~crc;
        }

        T Get<T>(int id)
        {
            return parameters.TryGetValue(id, out object value) && value is T t ? t : default(T);
        }

        public void SetBool(string name, bool value)
        {
            SetBool(StringToHash(name), value);
        }

        public void SetBool(int id, bool value)
        {
            parameters[id] = value;
        }

        public bool GetBool(string name)
        {
            return GetBool(StringToHash(name));
        }

        public bool GetBool(int id)
        {
            return Get<bool>(id);
        }

        public void SetInteger(string name, int value)
        {
            SetInteger(StringToHash(name), value);
        }

        public void SetInteger(int id, int value)
        {
            parameters[id] = value;
        }

        public int GetInteger(string name)
        {
            return GetInteger(StringToHash(name));
        }

        public int GetInteger(int id)
        {
            return Get<int>(id);
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(StringToHash(name), value);
        }

        public void SetFloat(int id, float value)
        {
            parameters[id] = value;
        }

        public float GetFloat(string name)
        {
            return GetFloat(StringToHash(name));
        }

        public float GetFloat(int id)
        {
            return Get<float>(id);
        }

        /// <summary>Holds a vector parameter (001's SetAnimationParameterAction sets one).</summary>
        public void SetVector(string name, Vector3 value)
        {
            parameters[StringToHash(name)] = value;
        }

        public Vector3 GetVector(string name)
        {
            return Get<Vector3>(StringToHash(name));
        }

        // ---------------------------------------------------------------- states

        /// <summary>The state last played; a change of state is immediate, so never in a transition.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { nameHash = currentState };
        }

        /// <summary>No transition is ever under way, so there is no next state.</summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        public void Play(string stateName)
        {
            Play(StringToHash(stateName));
        }

        public void Play(int stateNameHash)
        {
            currentState = stateNameHash;
        }

        public void CrossFade(string stateName, float transitionDuration)
        {
            Play(stateName);
        }

        public void CrossFade(int stateNameHash, float transitionDuration)
        {
            Play(stateNameHash);
        }

        public void Stop()
        {
            currentState = 0;
        }

        public void SetTime(double time)
        {
        }
    }
}
