namespace QuaraVio.Contracts.Store
{
    /// <summary>
    /// The values of BasePowerUp.PowerupType: the number of the PickupEffectType that the
    /// consumable fires in the race, 0 for no power-up.
    /// </summary>
    public static class InGamePowerUpType
    {
        public const int None = (int)PickupEffectType.None;
        public const int Chilli = (int)PickupEffectType.Chilli;
        public const int SuperChilli = (int)PickupEffectType.SuperChilli;
    }
}
