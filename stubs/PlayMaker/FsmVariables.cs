// Stand-in for PlayMaker (HutongGames.PlayMaker): an FSM's variables, found by name. A variable is
// created, with its type's default value, the first time it is asked for, so the FSM then holds
// it and later lookups of the same name return the same variable. GlobalVariables is shared by all.
using System;
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class FsmVariables
    {
        static FsmVariables globalVariables = new FsmVariables();

        List<NamedVariable> variables = new List<NamedVariable>();

        public static FsmVariables GlobalVariables
        {
            get { return globalVariables; }
        }

        T Find<T>(string name, Func<string, T> create) where T : NamedVariable
        {
            foreach (NamedVariable variable in variables)
            {
                if (variable is T found && variable.Name == name)
                {
                    return found;
                }
            }
            T created = create(name);
            variables.Add(created);
            return created;
        }

        public FsmString GetFsmString(string name)
        {
            return Find(name, n => new FsmString(n));
        }

        public FsmBool GetFsmBool(string name)
        {
            return Find(name, n => new FsmBool(n));
        }

        public FsmInt GetFsmInt(string name)
        {
            return Find(name, n => new FsmInt(n));
        }

        public FsmFloat GetFsmFloat(string name)
        {
            return Find(name, n => new FsmFloat(n));
        }

        public FsmTexture GetFsmTexture(string name)
        {
            return Find(name, n => new FsmTexture(n));
        }

        public FsmVector3 GetFsmVector3(string name)
        {
            return Find(name, n => new FsmVector3(n));
        }
    }
}
