namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// Codes of the item instructions of the overall tutorial, in the order they are shown. They
    /// follow the reminder codes 1 to 9, so the two sets never meet; 0 means no instruction.
    /// </summary>
    public enum ItemInstructionState
    {
        None = 0,
        FirstItemAppear = 10,
        FirstItemDescription,
        ActivateItem,
        SecondItemAppear,
        SecondItemDescription,
        SelectSecondItem,
        ActivateSecondItem
    }
}
