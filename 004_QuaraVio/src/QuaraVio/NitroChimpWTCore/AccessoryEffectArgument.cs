/*
 * Data carried with an accessory effect: its trigger, an on/off flag and an alternate-effect
 * check.
 */
namespace QuaraVio.NitroChimpWTCore
{
    public class AccessoryEffectArgument
    {
        public AccessoryEffectTrigger EffectTrigger { get; set; }
        public bool Enable { get; set; }
        public bool CheckAlternateEffect { get; set; }
    }
}
