#region

using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

#endregion

namespace QuaraVio.NitroChimpWT.UI.Store.ViewModels
{
    /// <summary>
    /// Racer item.
    /// </summary>
    public class RacerItem
    {
        /// <summary>
        /// Gets or sets the character.
        /// </summary>
        /// <value>The character.</value>
        public CharacterBaseDefinition Character { get; set; }

        /// <summary>
        /// Gets or sets the vehicle.
        /// </summary>
        /// <value>The vehicle.</value>
        public MotorcyleBaseDefinition Vehicle { get; set; }

        public Texture CharacterSnapShot {get;set;}

        public Texture SocialSnapShot {get;set;}

        /// <summary>
        /// Only the social picture counts. A character snapshot alone does not make this true.
        /// </summary>
        public bool HasSnapShot
        {
            get
            {
                return SocialSnapShot != null;
            }

        }

        public bool IsAI { get; set; }

        public BasePowerUp EquippedPowerUp { get; set; }
    }

    /// <summary>
    /// Racer pair, each prerace panel has two of these. Only one may be filled potentially.
    /// </summary>
    public class RacerPair{

        public bool HasLeftRacer{
            get{
                return LeftRacer != null;
            }
        }

        public bool HasRightRacer{
            get{
                return RightRacer != null;
            }
        }

        public RacerItem LeftRacer{ get; set; }

        public RacerItem RightRacer{ get; set; }
    }


}
