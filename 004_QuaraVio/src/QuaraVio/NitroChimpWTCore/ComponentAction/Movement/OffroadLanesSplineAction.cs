/*
 * Declares a lane action that adds nothing to OffroadLanesAction; its only constructor chains to
 * the base one, so all behaviour is inherited.
 */
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Movement
{
    public class OffroadLanesSplineAction : OffroadLanesAction
    {
        public OffroadLanesSplineAction()
            : base()
        {
        }
    }
}
