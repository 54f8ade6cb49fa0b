/*
 * Keeps the trick bookkeeping for a race: localized trick names and rating words, a static table
 * of per-vehicle trick summaries keyed by action id, the text of the current combo, and callbacks
 * for score and combo changes. Awake registers the component as the ITricksController singleton
 * and loads all strings, so name and rating lookups depend on Awake having run. Summaries are
 * added and removed through the list methods; the one flagged as the player's is also exposed as
 * PlayerTrickAction. As an ILapPositionCalculator it ranks vehicles by their total stunt score
 * instead of by track progress.
 */
namespace QuaraVio.NitroChimpWTCore.Controllers
{
    using QuaraVio.Core;
    using QuaraVio.Core.Util;
    using QuaraVio.NitroChimpWTCore.Interfaces;
    using QuaraVio.NitroChimpWTCore.Model;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using UnityEngine;

    [AddComponentMenu("NitroChimpWT/Logic/Tricks Controller")]
    public class TricksController : QuaraVio.Core.BaseBehaviour, ITricksController, ILapPositionCalculator
    {
        
        #region TOP
        /// <summary>
        /// Prefix for localization keys; TrickType.BackFlip becomes the key "TRICK_NAME_BACKFLIP".
        /// </summary>
        private const string TRICK_PREFIX = "TRICK_NAME_";

        [SerializeField]
        private QuaraVio.NitroChimpWTCore.Model.Trick[] tricks;
        private string wheelieStr;
        private string backflipStr;
        private string frontflipStr;
        private string surfStr;
        private string cancanStr;
        private string amazonStr;
        private string splitStr;
        private string crossStr;
        private string breakdanceStr;
        private string handstandStr;
        private string supermanStr;
        private string[] stuntValorationNames;

        /// <summary>
        /// Static, so every instance shares one table; OnDestroy clears it for all of them.
        /// </summary>
        private static Dictionary<int, ITrickSummaryInfo> trickActions = new Dictionary<int, ITrickSummaryInfo>();

        private ITrickSummaryInfo playerTrickAction;

        #endregion TOP

        #region GETSET

        public ITrickSummaryInfo PlayerTrickAction
        {
            get
            {
                return playerTrickAction;
            }
            private set
            {
                playerTrickAction = value;
                // Raises a change notification under the property name each time a player summary
                // is assigned.
                OnPropertyChanged("PlayerTrickAction");
            }
        }
        public Action OnNotifyScoreChanged { get; set; }
        public Action OnNotifyComboFinished { get; set; }
        public Action OnNotifyComboCancelled { get; set; }

        private System.Text.StringBuilder trickComboStringBuilder = new StringBuilder(128);

        public string PlayerComboString
        {
            get
            {
                string retVal = string.Empty;

                // The builder is nulled in OnDestroy, after which this returns an empty string.
                if (trickComboStringBuilder != null)
                {
                    retVal = trickComboStringBuilder.ToString();
                }
                return retVal;
            }
        }

        protected Dictionary<int, ITrickSummaryInfo> TrickActions
        {
            get
            {
                return trickActions;
            }
            private set
            {
                trickActions = value;
            }
        }


        #endregion GETSET     

        #region PUBLIC

        public Trick GetTrickData(TrickType type)
        {
            Trick retVal = null;

            // Scans every entry, so with duplicate types the last match wins; no match returns
            // null.
            for (int i = 0; i < tricks.Length; i++)
            {
                if (tricks[i].Type == type)
                {
                    retVal = tricks[i];
                }
            }

            return retVal;
        }

        public string GetTrickName(TrickType trickType)
        {
            string retVal = string.Empty;
            // Returns the localized strings loaded in Awake; a type not listed falls back to the
            // literal "DefaultTrick".
            switch (trickType)
            {
                case TrickType.Wheelie:
                    retVal = wheelieStr;
                    break;
                case TrickType.BackFlip:
                    retVal = backflipStr;
                    break;
                case TrickType.FrontFlip:
                    retVal = frontflipStr;
                    break;
                case TrickType.HandStand:
                    retVal = handstandStr;
                    break;
                case TrickType.Surf:
                    retVal = surfStr;
                    break;
                case TrickType.Superman:
                    retVal = supermanStr;
                    break;
                case TrickType.Split:
                    retVal = splitStr;
                    break;
                case TrickType.Amazon:
                    retVal = amazonStr;
                    break;
                case TrickType.CanCan:
                    retVal = cancanStr;
                    break;
                case TrickType.BreakDance:
                    retVal = breakdanceStr;
                    break;
                case TrickType.Christ:
                    retVal = crossStr;
                    break;
                default:
                    retVal = "DefaultTrick";
                    break;
            }
            return retVal;
        }

        public ITrickSummaryInfo GetTrickActionForVehicle(int vehicleID)
        {
            ITrickSummaryInfo retVal = null;
            if (TrickActions != null)
            {
                // Uses the dictionary indexer, so an id with no registered summary throws
                // KeyNotFoundException.
                retVal = TrickActions[vehicleID];
            }
            return retVal;
        }

        // returns a string with all the tricks done this combo
        public string UpdateComboString(List<TrickComboItem> trickComboList, float stuntScore)
        {
            string retVal = string.Empty;

            // Reuses the shared builder, so PlayerComboString reflects the most recent combo built
            // here.
            trickComboStringBuilder.Length = 0;

            for (var i = 0; i < trickComboList.Count; i++)
            {
                var item = trickComboList [i];

                if (i > 0)
                {
                    trickComboStringBuilder.Append(" + ");
                }

                string trickName = GetTrickName(item.TrickData.Type);
                
                trickComboStringBuilder.Append(trickName);

                // Repeats are shown only above one and never for wheelies: BackFlip×1, Surf×3,
                // Wheelie×2 reads "backflip + surf x 3 + wheelie" in the localized names.
                if (item.Repetitions > 1 && item.TrickData.Type != TrickType.Wheelie)
                {
                    trickComboStringBuilder.AppendFormat(string.Format(" x {0}", item.Repetitions));
                }
            }

            retVal = trickComboStringBuilder.ToString();

            return retVal;
        }

        public void NotifyScoreChanged()
        {
            if(OnNotifyScoreChanged != null)
            {
                OnNotifyScoreChanged();
            }
        }

        public void NotifyComboFinished()
        {
            if (OnNotifyComboFinished != null)
            {
                OnNotifyComboFinished();
            }
        }

        public void NotifyComboCancelled()
        {
            if(OnNotifyComboCancelled != null)
            {
                OnNotifyComboCancelled();
            }
        }

        public string UpdateComboValorationString(float finalScore)
        {
            string retVal = string.Empty;

            // Ratings by score band: up to 50 is word 0, up to 100 word 1, up to 120 word 2,
            // higher word 3; 110 gives word 2.
            if (finalScore <= 50)
            {
                retVal = stuntValorationNames[0];
            }
            else if(finalScore <= 100)
            {
                retVal = stuntValorationNames[1];
            }
            else if(finalScore <= 120)
            {
                retVal = stuntValorationNames[2];
            }
            else
            {
                retVal = stuntValorationNames[3];
            }

            return retVal;
        }

        public void AddTrickActionToList(ITrickSummaryInfo trickAction)
        {
            if(TrickActions != null && trickAction != null)
            {
                // Dictionary.Add throws if an action with the same ActionID is already registered.
                TrickActions.Add(trickAction.ActionID, trickAction);

                if (trickAction.IsPlayerAction)
                {
                    // The player's summary is remembered separately for quick access.
                    PlayerTrickAction = trickAction;
                }
            }
        }

        public void RemoveTrickActionToList(ITrickSummaryInfo trickAction)
        {
            if (TrickActions != null && trickAction != null)
            {
                if(TrickActions.ContainsKey(trickAction.ActionID))
                {
                    // Removing the player's summary does not reset PlayerTrickAction.
                    TrickActions.Remove(trickAction.ActionID);
                }
            }
        }

        public void CalculateLapPosition(List<TrackVehicle> vehiclesCache)
        {
            if(vehiclesCache != null)
            {
                // Sorts highest score first and then numbers positions from 1: scores 30, 80, 50
                // become positions 3, 1, 2.
                vehiclesCache.Sort(CompareTrackVehicleScore);
                for (int i = 0; i < vehiclesCache.Count; i++)
                {
                    vehiclesCache[i].RacePosition = i + 1;
                }
            }
        }
        #endregion PUBLIC

        #region LIFECYCLE_COMPONENT

        protected override void Awake()
        {
            // Registered before strings are loaded; the base Awake is not called.
            Quavarel.RegisterSingleton<ITricksController>(this);

            LocalizeStrings();
        }

        protected override void OnDestroy()
        {
            if (!IsDisposed)
            {
                Quavarel.UnregisterSingleton<ITricksController>();
                trickComboStringBuilder = null;
                if(trickActions != null)
                {
                    // Clears the static table shared by all instances.
                    trickActions.Clear();
                }
            }
            base.OnDestroy();
        }
        #endregion LIFECYCLE_COMPONENT

        #region PRIVATE

        private void LocalizeStrings()
        {
            this.stuntValorationNames = new string[4];
            this.stuntValorationNames[0] = Quavarel.Language.Get("TRICK_ADJV_0", "HUD");
            this.stuntValorationNames[1] = Quavarel.Language.Get("TRICK_ADJV_1", "HUD");
            this.stuntValorationNames[2] = Quavarel.Language.Get("TRICK_ADJV_2", "HUD");
            this.stuntValorationNames[3] = Quavarel.Language.Get("TRICK_ADJV_3", "HUD");
            this.wheelieStr = Quavarel.Language.Get(TRICK_PREFIX + TrickType.Wheelie.ToString().ToUpper(), "HUD");
            this.backflipStr = Quavarel.Language.Get(TRICK_PREFIX + TrickType.BackFlip.ToString().ToUpper(), "HUD");
            this.frontflipStr = Quavarel.Language.Get(TRICK_PREFIX + TrickType.FrontFlip.ToString().ToUpper(), "HUD");
            this.surfStr = Quavarel.Language.Get(TRICK_PREFIX + TrickType.Surf.ToString().ToUpper(), "HUD");
            this.cancanStr = Quavarel.Language.Get(TRICK_PREFIX + TrickType.CanCan.ToString().ToUpper(), "HUD");
            this.amazonStr = Quavarel.Language.Get(TRICK_PREFIX + TrickType.Amazon.ToString().ToUpper(), "HUD");
            this.crossStr = Quavarel.Language.Get(TRICK_PREFIX + TrickType.Christ.ToString().ToUpper(), "HUD");
            this.breakdanceStr = Quavarel.Language.Get(TRICK_PREFIX + TrickType.BreakDance.ToString().ToUpper(), "HUD");
            this.splitStr = Quavarel.Language.Get(TRICK_PREFIX + TrickType.Split.ToString().ToUpper(), "HUD");
            this.handstandStr = Quavarel.Language.Get(TRICK_PREFIX + TrickType.HandStand.ToString().ToUpper(), "HUD");
            this.supermanStr = Quavarel.Language.Get(TRICK_PREFIX + TrickType.Superman.ToString().ToUpper(), "HUD");
        }

        int CompareTrackVehicleScore(TrackVehicle trackVehicle1, TrackVehicle trackVehicle2)
        {
            int retVal = 0;
            // Looks summaries up by the vehicle's instance id, so each vehicle's summary must be
            // registered under that id or the comparison throws.
            var scoreVehA1 = GetTrickActionForVehicle(trackVehicle1.Vehicle.GetInstanceID()).TotalStuntScore;
            var scoreVehA2 = GetTrickActionForVehicle(trackVehicle2.Vehicle.GetInstanceID()).TotalStuntScore;
            if (scoreVehA1 > scoreVehA2)
            {
                // Higher scores sort first; equal scores compare as 0 and List.Sort may leave them
                // in either order.
                retVal = -1;
            }
            else if (scoreVehA1 < scoreVehA2)
            {
                retVal = 1;
            }
            return retVal;
        }
        #endregion PRIVATE
    }
}
