namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// One entry of a trick combo: the trick and how many times it was done in the combo. A value
    /// type, so a changed entry is put back into its list as a new item.
    /// </summary>
    public struct TrickComboItem
    {
        public TrickComboItem(Trick trickData, int repetitions) : this()
        {
            TrickData = trickData;
            Repetitions = repetitions;
        }

        public Trick TrickData { get; set; }

        public int Repetitions { get; set; }
    }
}
