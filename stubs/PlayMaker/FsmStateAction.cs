// Stand-in for PlayMaker (HutongGames.PlayMaker): the base of the game's own FSM actions and the
// attribute that files them under a category in the editor. OnEnter runs when the state is
// entered; with no state graph running here, Finish has nothing to move on.
using System;

namespace HutongGames.PlayMaker
{
    public abstract class FsmStateAction
    {
        public virtual void OnEnter()
        {
        }

        public void Finish()
        {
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
