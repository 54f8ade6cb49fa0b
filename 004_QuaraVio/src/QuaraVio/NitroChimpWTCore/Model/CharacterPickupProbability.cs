using System;

namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// Integer weight of each pickup a surprise box can hand out; a type with weight 3 comes three
    /// times as often as one with weight 1, and 0 never comes. All zero means every type the
    /// track allows is equally likely.
    /// </summary>
    [Serializable]
    public class CharacterPickupProbability
    {
        public int None { get; set; }
        public int Chilli { get; set; }
        public int SuperChilli { get; set; }
        public int Shield { get; set; }
        public int Missiles { get; set; }
        public int DroneMissiles { get; set; }
        public int Bomb { get; set; }
        public int Punch { get; set; }
        public int Bat { get; set; }
        public int Oil { get; set; }
    }
}
