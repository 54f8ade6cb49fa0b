/*
 * Sets one parameter on the target entity's animation controller, choosing the setter from the
 * runtime type of ParamState. Boolean, Int32, Single and Vector3 values are forwarded, and any
 * other type leaves the controller unchanged.
 */
using QuaraVio.ActionProcessing;
using QuaraVio.Core.Interfaces;
using UnityEngine;

namespace QuaraVio.Core.Actions
{
    public class SetAnimationParameterAction : EntityActionBase<IAnimationEntity>
    {
        public override bool IsDisposable { get { return false; } }

        public string ParamName { get; set; }
        public object ParamState { get; set; }

        public override void Execute()
        {
            // The switch is on the short type name, so a boxed 3 goes to SetInteger while a boxed
            // 3.0 double matches no case. A null ParamState throws at GetType.
            switch (ParamState.GetType().Name)
            {
                case "Boolean":
                    EntityTarget.AnimationController.SetBool(ParamName, (bool)ParamState);
                    break;
                case "Int32":
                    EntityTarget.AnimationController.SetInteger(ParamName, (int)ParamState);
                    break;
                case "Single":
                    EntityTarget.AnimationController.SetFloat(ParamName, (float)ParamState);
                    break;
                case "Vector3":
                    EntityTarget.AnimationController.SetVector(ParamName, (Vector3)ParamState);
                    break;
            }
        }
    }
}
