/*
 * Builds pickup sub-actions from an integer id. The id is cast to PickupEffectType and each known
 * type gets a new action instance. Chilli and super chilli share ApplyChilliAction, and missiles
 * and drone missiles share MissileAction, each told apart by a flag. A new object is returned on
 * every call, so callers own their instances.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.ComponentAction.PickupActions;
using System;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    public class PickupFactory : ISubActionFactory
    {
        /// <summary>
        /// Equals the number of names in PickupEffectType; for example, an enum with 10 names gives
        /// 10.
        /// </summary>
        public int TotalSubActions { get { return Enum.GetNames(typeof(PickupEffectType)).Length; } }

        public IEntitySubAction CreateSubAction(int subActionID)
        {
            IEntitySubAction retValue = null;

            // Any int is accepted. An id with no matching case falls to default and returns null.
            PickupEffectType pickupEffectType = (PickupEffectType)subActionID;
            switch (pickupEffectType)
            {
                case PickupEffectType.Chilli:
                    retValue = new ApplyChilliAction() { IsSuperChilli = false };
                    break;
                case PickupEffectType.SuperChilli:
                    retValue = new ApplyChilliAction() { IsSuperChilli = true };
                    break;
                case PickupEffectType.Shield:
                    retValue = new ShieldAction();
                    break;
                case PickupEffectType.Missiles:
                    retValue = new MissileAction() { IsDrone = false };
                    break;
                case PickupEffectType.DroneMissile:
                    retValue = new MissileAction() { IsDrone = true };
                    break;
                case PickupEffectType.Punch:
                    retValue = new PunchAction();
                    break;
                case PickupEffectType.Bat:
                    retValue = new BatAction();
                    break;
                case PickupEffectType.Bomb:
                    retValue = new BombAction();
                    break;
                case PickupEffectType.Oil:
                    retValue = new OilAction();
                    break;
                default:
                    break;
            }

            return retValue;
        }
    }
}
