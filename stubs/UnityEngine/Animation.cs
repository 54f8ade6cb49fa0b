// Stand-in for the Unity engine's animation components. Nothing is animated: Animation holds its
// clip states (AnimationState: name, time) and which one plays; Animator holds the
// parameters the code sets (by name or by StringToHash id) and gives them back.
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

    /// <summary>A clip is engine data; here it is only a name an Animation can hold a state for.</summary>
    public class AnimationClip : Object
    {
    }

    public class AnimationState
    {
        internal AnimationClip clip;

        public string name { get; set; }
        public bool enabled { get; set; }
        public float time { get; set; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> states = new List<AnimationState>();

        public AnimationClip clip { get; set; }

        public bool isPlaying
        {
            get { return states.Any(s => s.enabled); }
        }

        public AnimationState this[string name]
        {
            get { return states.FirstOrDefault(s => s.name == name); }
        }

        public IEnumerator GetEnumerator()
        {
            return states.ToList().GetEnumerator();
        }

        /// <summary>Gives the Animation a state for the clip (Unity's scenes and prefabs do this; here the host or a test).</summary>
        public void AddClip(AnimationClip clip, string newName)
        {
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState { name = newName, clip = clip });
        }

        /// <summary>Plays the default clip (the first state when no clip is set).</summary>
        public bool Play()
        {
            AnimationState state = (clip == null ? null : states.FirstOrDefault(s => s.clip == clip)) ?? states.FirstOrDefault();
            return state != null && Play(state.name);
        }

        /// <summary>Plays the named state and stops the others; false when there is no such state.</summary>
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                return false;
            }
            foreach (AnimationState other in states)
            {
                other.enabled = false;
            }
            state.enabled = true;
            return true;
        }

        public void CrossFade(string animation, float fadeLength)
        {
            Play(animation);
        }

        public void Stop()
        {
            foreach (AnimationState state in states)
            {
                state.enabled = false;
                state.time = 0f;
            }
        }

        public void Rewind()
        {
            foreach (AnimationState state in states)
            {
                state.time = 0f;
            }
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
        double playbackTime;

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
            playbackTime = 0;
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
            playbackTime = time;
        }
    }
}
