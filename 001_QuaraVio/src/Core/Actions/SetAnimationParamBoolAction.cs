using QuaraVio.ActionProcessing;
using QuaraVio.Core.Interfaces;
using UnityEngine;

namespace QuaraVio.Core.Actions
{
    /// <summary>
    /// Action to set a bool state in an animator
    /// </summary>
    public class SetAnimationParamBoolAction: EntityActionBase<IAnimationEntity> {

        /// <summary>
        /// The action is reported as not disposable, so it can be kept and executed again.
        /// </summary>
        public override bool IsDisposable => false;

        public string ParamName { get; set; }

        public bool ParamState { get; set; }

        public override void Execute() {
            // The parameter is set on the target entity's animator with ParamName and ParamState
            // as they are when this runs.
            EntityTarget.AnimationController.SetBool(ParamName, ParamState);
        }
    }
}
