/*
 * A ScriptableObject holding the array of pickup effect parts, with a constant giving the path of
 * its asset file in the project.
 */
namespace QuaraVio.NitroChimpWTCore.Controllers
{
    using UnityEngine;

    public class PickupEffectsAsset : ScriptableObject
    {
        #region Constants

        /// <summary>
        /// This is an editor asset path, located inside a Resources folder.
        /// </summary>
        public const string PICKUP_EFFECTS_PATH = "Assets/GameAssets/Resources/Tracks/PickupEffects_v1_PDEF.asset";

        #endregion Constants

        #region Variables

        [SerializeField]
        private PickupEffectPart[] pickupEffects;

        #endregion Variables

        #region Properties

        public PickupEffectPart[] PickupEffects
        {
            get
            {
                return this.pickupEffects;
            }
            set
            {
                this.pickupEffects = value;
            }
        }

        #endregion Properties
    }
}
