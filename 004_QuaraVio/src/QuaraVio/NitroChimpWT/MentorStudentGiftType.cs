namespace QuaraVio.NitroChimpWT
{
    /// <summary>
    /// What a mentor or student sends as a gift; the server row keeps the number, 0 meaning no
    /// gift waiting.
    /// </summary>
    public enum MentorStudentGiftType
    {
        None = 0,
        Coins = 1,
        SuperChilli = 2
    }
}
