/// <summary>
/// The pickup effects a surprise box hands out. The values double as sub-action ids
/// (PickupFactory), as pool entry names (PickupItemFactory) and as indexes of the pickup
/// counters, so None is 0, Chilli 1 and SuperChilli 7 (the store's powerup types), and the
/// ten effects stay below GlobalPlayerStats' ten slots.
/// </summary>
public enum PickupEffectType
{
    None = 0,
    Chilli = 1,
    Shield = 2,
    Missiles = 3,
    Bomb = 4,
    Punch = 5,
    Oil = 6,
    SuperChilli = 7,
    DroneMissile = 8,
    Bat = 9
}
