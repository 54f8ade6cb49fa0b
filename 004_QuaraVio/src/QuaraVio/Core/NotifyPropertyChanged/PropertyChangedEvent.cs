using QuaraVio.Core.EventAggregator;

namespace QuaraVio.Core.NotifyPropertyChanged
{
    /// <summary>
    /// A model's property changed; the payload names the type and the property.
    /// </summary>
    public class PropertyChangedEvent : CompositeUnityBaseEvent<PropertyChangedEventArgs>
    {
    }
}
