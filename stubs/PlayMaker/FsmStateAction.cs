// Stand-in for PlayMaker (HutongGames.PlayMaker): the base of the game's own FSM actions and the
// attribute that files them under a category in the editor. OnEnter runs when the state is
// entered; Finish marks the action done.
using System;

namespace HutongGames.PlayMaker
{
    public abstract class FsmStateAction
    {
        public bool Finished { get; private set; }

        public virtual void OnEnter()
        {
        }

        public void Finish()
        {
            Finished = true;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute
    {
        public ActionCategoryAttribute(string category)
        {
        }
    }
}
