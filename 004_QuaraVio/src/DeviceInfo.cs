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
            string deviceId = string.Empty;
            // The hardware model name, not a unique id: devices of the same model return the same
            // value.
            deviceId = SystemInfo.deviceModel;
            return deviceId;
        }
    }
}
