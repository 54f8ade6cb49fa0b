/*
 * Trick and combo controller contract. It looks up trick data and names by TrickType, builds combo
 * and rating strings from scores, and keeps trick summaries per vehicle. Each Notify method is
 * paired with a settable Action hook of the same name.
 */
using System;
using System.Collections.Generic;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Interfaces
{
    public interface ITricksController
    {
        ITrickSummaryInfo PlayerTrickAction { get; }

        bool IsDisposed { get; set; }

        Action OnNotifyScoreChanged { get; set; }
        Action OnNotifyComboFinished { get; set; }
        Action OnNotifyComboCancelled { get; set; }

        string PlayerComboString { get; }

        Trick GetTrickData(TrickType type);
        string GetTrickName(TrickType type);
        string UpdateComboValorationString(float finalScore);
        void NotifyScoreChanged();
        void NotifyComboFinished();
        void NotifyComboCancelled();
        string UpdateComboString(List<TrickComboItem> trickComboList, float stuntScore);
        /// <summary>
        /// Summaries are added and removed one at a time; GetTrickActionForVehicle finds one by
        /// vehicle id.
        /// </summary>
        void AddTrickActionToList(ITrickSummaryInfo trickAction);
        void RemoveTrickActionToList(ITrickSummaryInfo trickAction);
        ITrickSummaryInfo GetTrickActionForVehicle(int vehicleID);
    }
}
