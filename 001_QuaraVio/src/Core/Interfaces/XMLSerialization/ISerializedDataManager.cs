/*
 * Supplies the application's data, persistent-data and streaming-assets paths, and logging at
 * message, warning and error levels.
 */
namespace QuaraVio.Core.Interfaces.XMLSerialization
{
    public interface ISerializedDataManager
    {
        string ApplicationDataPath { get; }
        string ApplicationPersistentDataPath { get; }
        string ApplicationStreamingAssetsPath { get; }

        void Log(string message);
        void LogWarning(string message);
        void LogError(string message);
    }
}
