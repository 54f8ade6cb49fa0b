/*
 * Serializable reward kinds: None at zero, then currencies, multipliers, vehicle, character,
 * outfit parts and consumables, numbered 1 to 11.
 */
using System;

namespace QuaraVio.NitroChimpWTCore.Model
{
    [Serializable]
    public enum GatchaItemType
    {
        None = 0,
        SoftCurrency,
        HardCurrency,
        ExperienceMultiplier,
        SoftCurrencyMultiplier,
        HardCurrencyMultiplier,
        Vehicle,
        Character,
        Suit,
        Helmet,
        Accessory,
        Consumable
    }
}
