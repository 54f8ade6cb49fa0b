/*
 * A mud hazard that reuses the base hazard behaviour but always reports itself as respawn-only. It
 * sets its hazard type to Oil on start and counts as configured only when the current track has
 * hazards.
 */
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    [AddComponentMenu("NitroChimpWT/Logic/Mud Hazard Trigger")]
    public class MudCollisionTrigger : HazardCollisionTrigger
    {
        public override bool IsRespawnOnly
        {
            get
            {
                // The getter ignores the setter: reads always return true, while writes store
                // false in the base property.
                return true;
            }
            protected set
            {
                base.IsRespawnOnly = false;
            }
        }

        protected override void Start()
        {
            base.Start();
            ThisHazardType = HazardType.Oil;
        }

        protected override void Reset()
        {
            // This only writes false into the base property; reads of this property still return
            // true.
            IsRespawnOnly = false;

            base.Reset();
        }

        [ContextMenu("Restore Hazard")]
        protected override void DesignerRestore()
        {
            base.DesignerRestore();
        }

        protected override bool CheckTrackConfiguration()
        {
            return LevelCache != null && LevelCache.CurrentTrack != null && LevelCache.CurrentTrack.HasHazards;
        }
    }

}
