/*
 * Cloud save contract: swap properties hold a profile, device model, debug flag and map list.
 * Saving, name saving and Facebook-id checks each report a bool through a callback, and TimeOut is
 * a settable flag.
 */
using System;
using QuaraVio.Core.Map;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Interfaces.Repository
{
    public interface IDataCloud
    {
        PlayerProfile PlayerProfileSwap { get; set; }

        bool TimeOut { get; set; }

        string DeviceModelSwap { get; set; }

        int DebugEnableSwap { get; set; }

        MapInfoList MapInfoListSwap { get; set; }

        void SaveProfileMapper();

        void SaveAsync(MapInfoList mapInfoList, PlayerProfile playerProfile, string facebookId, Action<bool> actionResult);

        void SaveNameAsync(PlayerProfile playerProfile, Action<bool> actionResult);

        void ExistFacebookIdAsync(string facebookId, Action<bool> actionResult);
    }
}
