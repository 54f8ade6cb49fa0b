namespace QuaraVio.Contracts.UI
{
    /// <summary>
    /// Turns a value read by a view-model binding into the value its target shows.
    /// </summary>
    public interface IValueConverter
    {
        object ConvertTo(object originalValue);
    }
}
