/*
 * Holds one race event as a Unity asset: a serialized RaceEvent definition and a reference to
 * another asset of the same type, both exposed through plain get/set properties. An editor
 * context-menu action fills the definition's pickup list from the PickupEffectType enum.
 */
#region

using System;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

#endregion

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    public class RaceEventAsset : ScriptableObject
    {
        [SerializeField]
        private RaceEvent definition;

        [SerializeField]
        private RaceEventAsset unlockedByRaceEvent;

        #region FIELDS

        public RaceEvent Definition
        {
            get { return definition; }
            set { definition = value; }
        }

        public RaceEventAsset UnlockedByRaceEvent
        {
            get { return unlockedByRaceEvent; }
            set { unlockedByRaceEvent = value; }
        }

        #endregion

        /// <summary>
        /// Shown in the inspector's context menu. It replaces EventPickups with every
        /// PickupEffectType except None, in the ascending underlying-value order that
        /// Enum.GetValues returns. Definition must already be assigned, or the final write throws.
        /// </summary>
        [ContextMenu("Fill pickup types")]
        public virtual void FillPickupTypes()
        {
            // Selecting all pickup types
            var eventPickupArray = Enum.GetValues(typeof (PickupEffectType));
            if (eventPickupArray != null)
            {
                var pickupsArray = new System.Collections.Generic.List<PickupEffectType>();
                foreach (PickupEffectType pickupType in eventPickupArray)
                {
                    if (pickupType != PickupEffectType.None)
                    {
                        pickupsArray.Add(pickupType);
                    }
                }
                Definition.EventPickups = pickupsArray.ToArray();
            }
        }
    }
}
