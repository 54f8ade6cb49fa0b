/*
 * Polls the keyboard every frame in Update and forwards commands to an IInputControl resolved
 * through Quavarel. It uses the same resolve-on-null-or-disposed cache as the gamepad component.
 */
using QuaraVio.Core;
using QuaraVio.Core.SubActions;
using UnityEngine;
using LaneSwitch = QuaraVio.NitroChimpWTCore.ComponentAction.Movement.LaneSwitch;

namespace QuaraVio.NitroChimpWTCore.GameInput
{
    public class InputManager : MonoBehaviour
    {
        #region Input Properties

        /// <summary>
        /// This cache is filled only by the IInputCtrl getter, which replaces it when it is null or
        /// disposed.
        /// </summary>
        private IInputControl inputCtrl;

        /// <summary>
        /// Resolves the control again through Quavarel when nothing is cached or the cached one is
        /// disposed.
        /// </summary>
        private IInputControl IInputCtrl
        {
            get
            {
                if (inputCtrl == null || (inputCtrl != null && inputCtrl.Disposed))
                {
                    inputCtrl = Quavarel.Resolve<IInputControl>();
                }
                return inputCtrl;
            }
        }
        #endregion

        #region Unity Methods

        private void Start()
        {
        }

        private void Update()
        {
            // GetKey is true on every frame the key is held, so holding D calls Accelerate once
            // per frame.
            if (Input.GetKey(KeyCode.D))
            {
                this.IInputCtrl.Accelerate();
            }
            // Likewise, holding W requests LaneUp once per frame.
            if (Input.GetKey(KeyCode.W))
            {
                this.IInputCtrl.ChangeLanes(LaneSwitch.LaneUp);
            }
            if (Input.GetKey(KeyCode.S))
            {
                this.IInputCtrl.ChangeLanes(LaneSwitch.None);
            }
            else
            {
                this.IInputCtrl.ChangeLanes(LaneSwitch.None);
            }
        }

        #endregion
    }
}
