// Stand-in for PlayMaker (HutongGames.PlayMaker): the named FSM variables. Each is a plain holder
// of a name and a value that the game's code sets and reads.
using System;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public abstract class NamedVariable
    {
        protected NamedVariable(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    [Serializable]
    public class FsmString : NamedVariable
    {
        public FsmString(string name) : base(name)
        {
            Value = string.Empty;
        }

        public string Value { get; set; }
    }

    [Serializable]
    public class FsmBool : NamedVariable
    {
        public FsmBool(string name) : base(name)
        {
        }

        public bool Value { get; set; }
    }

    [Serializable]
    public class FsmInt : NamedVariable
    {
        public FsmInt(string name) : base(name)
        {
        }

        public int Value { get; set; }
    }

    [Serializable]
    public class FsmFloat : NamedVariable
    {
        public FsmFloat(string name) : base(name)
        {
        }

        public float Value { get; set; }
    }

    [Serializable]
    public class FsmTexture : NamedVariable
    {
        public FsmTexture(string name) : base(name)
        {
        }

        public Texture Value { get; set; }
    }

    [Serializable]
    public class FsmVector3 : NamedVariable
    {
        public FsmVector3(string name) : base(name)
        {
        }

        public Vector3 Value { get; set; }
    }

    [Serializable]
    public class FsmGameObject : NamedVariable
    {
        public FsmGameObject(string name) : base(name)
        {
        }

        public GameObject Value { get; set; }
    }
}
