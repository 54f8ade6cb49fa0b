namespace QuaraVio.NitroChimpWTCore.ComponentAction.Character
{
    using UnityEngine;

    /// <summary>
    /// The idle vehicle animation action.
    /// </summary>
    public class IdleVehicleAnimationAction : IdleAnimationAction
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IdleVehicleAnimationAction"/> class.
        /// </summary>
        public IdleVehicleAnimationAction()
        {
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The execute frame update.
        /// </summary>
        public override void ExecuteFrameUpdate()
        {
            // On every frame this switches the animator out of idle and into racing, and it writes
            // a flag only when it needs to change.
            if (this.EntityTarget.AnimationController && this.EntityTarget.AnimationController.gameObject.activeInHierarchy)
            {
                if (this.IsIdleAnimation)
                {
                    this.IsIdleAnimation = false;
                }

                if (!this.IsRacingAnimation)
                {
                    this.IsRacingAnimation = true;
                }
            }
        }

        /// <summary>
        /// The load elements.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public override bool LoadElements()
        {
            // The base load runs first so the hashes exist and idle is set before this class turns
            // idle off.
            var entityLoaded = base.LoadElements();

            if (this.EntityTarget.AnimationController && this.EntityTarget.AnimationController.gameObject.activeInHierarchy)
            {
                this.IsIdleAnimation = false;
                // RaceStartCount is set to 2 on load, and IsRacing is raised straight after.
                this.RaceStartCount = 2;
                this.IsRacingAnimation = true;
            }

            return entityLoaded;
        }

        #endregion
    }
}
