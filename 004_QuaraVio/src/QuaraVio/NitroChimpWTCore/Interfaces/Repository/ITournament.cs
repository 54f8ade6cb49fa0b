/*
 * Saves and lists tournament server items and tournament info items; each save reports a bool and
 * each get returns a list through a callback.
 */
using System;
using System.Collections.Generic;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Interfaces.Repository
{
    public interface ITournament
    {
        void SaveTournamentAsync(TournamentServerItem tournamentItem, Action<bool> actionResult);
        void GetTournamentAsync(Action<List<TournamentServerItem>> actionResult);

        void SaveTournamentInfoAsync(TournamentInfoItem tournamentItem, Action<bool> actionResult);
        void GetTournamentInfoAsync(Action<List<TournamentInfoItem>> actionResult);
    }
}
