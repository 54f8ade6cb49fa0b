using UnityEngine;

/// <summary>
/// Device information.
/// </summary>
public class DeviceInfo
{
    /// <summary>
    /// Gets the device identifier.
    /// </summary>
    public static string DeviceId
    {
        get
        {
            // A unique id for this device, so devices of the same model return different values.
            return SystemInfo.deviceUniqueIdentifier;
        }
    }
}
