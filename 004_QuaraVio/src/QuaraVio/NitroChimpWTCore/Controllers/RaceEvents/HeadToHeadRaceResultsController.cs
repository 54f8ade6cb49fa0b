/*
 * Reuses the speed-race results logic unchanged for head-to-head events; its constructor registers
 * this instance as the IRaceRewardsController singleton.
 */
using QuaraVio.Core;
using QuaraVio.Core.Util;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Controllers.RaceEvents
{
    public class HeadToHeadRaceResultsController : SpeedRaceResultsController
    {
        public HeadToHeadRaceResultsController()
        {
            C2gs.UnregisterSingleton<IRaceRewardsController>();
            C2gs.RegisterSingleton<IRaceRewardsController>(this);
        }

    }
}
