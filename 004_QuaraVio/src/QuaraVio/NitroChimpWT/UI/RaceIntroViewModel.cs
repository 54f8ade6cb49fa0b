/*
 * Supplies what the race intro screen shows and slides its panels in and out. The current event is
 * read through a LevelManager that Quavarel resolves, and the tournament race count and current
 * race number come from the level loader cache and the tournament profile. Medal checks build on
 * each other: CheckBronceMedal holds when the player finished in position 1, CheckSilverMedal adds
 * RewardCaps[1] and CheckGoldMedal adds RewardCaps[2]. Tournament and StyleCup events compare
 * points against ScoreCap. Other events compare a stored DateTime against TimeCap, and TimeAttack
 * reverses the direction of that comparison.
 */
using UnityEngine;

using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWT.Adapters;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Core.Binding;

namespace QuaraVio.NitroChimpWT.UI
{
    using QuaraVio.Core;
    using QuaraVio.NitroChimpWTCore.Model;
    using System;

    public class RaceIntroViewModel : BaseBehaviour
    {
        public UIPanel panelTop;
        public UIPanel panelBottom;
        public UIPanel panelSkip;
        public UIPanel cupsPanel;

        private RaceEvent raceEvent;

        /// <summary>
        /// ShowPanel fills totalNumberOfRaces and currentRaceLabel only when this panel is
        /// assigned, so a screen without it never touches those labels.
        /// </summary>
        public UIPanel tournamentRaceCount;
        [SerializeField]
        private SpriteText totalNumberOfRaces;

        [SerializeField]
        private SpriteText currentRaceLabel;

        private LevelManager levelManager;
        private ProfileManager profileManager;

        public RaceEvent RaceEvent
        {
            get{
                // Read through LevelManager on every access, so each property below follows
                // whatever event the level manager currently holds.
                return LevelManager.CurrentEvent;
            }
        }


        protected LevelManager LevelManager
        {
            get
            {
                // Resolves again when no manager is cached or the cached one has been disposed, so
                // a replacement LevelManager is picked up without recreating this component.
                if (levelManager == null || (levelManager != null && levelManager.IsDisposed))
                {
                    levelManager = Quavarel.Resolve<LevelManager>();
                }

                return levelManager;
            }
        }

        public ProfileManager ProfileManager
        { 
            get
            {
                // Resolved once, and only when Quavarel can supply it; until then callers of this
                // property receive null.
                if (profileManager == null && Quavarel.CanResolve<ProfileManager>())
                {
                    profileManager = Quavarel.Resolve<ProfileManager>();
                }
                
                return profileManager;
            }
        }


        /// <summary>
        /// Brings in each assigned panel and skips any left unassigned.
        /// </summary>
        public void ShowPanel()
        {
            if (panelTop != null)
            {
                panelTop.BringIn();
              
            }

            if (panelBottom != null)
            {
                panelBottom.BringIn();
            }
            if (panelSkip != null)
            {
                panelSkip.BringIn();
            }
            if (cupsPanel != null)
            {
                cupsPanel.BringIn();
            }

            if (tournamentRaceCount != null)
            {
                // Both labels are written before the count panel comes in, so it appears with
                // current numbers. For example, a tournament with 4 races that is on index 1 shows
                // 4 and 2.
                totalNumberOfRaces.Text = TournamentMaxRaceCount.ToString();
                currentRaceLabel.Text = TournamentCurrentRaceNumber.ToString();
                tournamentRaceCount.BringIn();
            }
        }

        /// <summary>
        /// Reverses ShowPanel by dismissing the same panels; the race labels keep their last text.
        /// </summary>
        public void HidePanel()
        {
            if (panelTop != null)
            {
                panelTop.Dismiss();
                
            }

            if (panelBottom != null)
            {
                panelBottom.Dismiss();
            }
            if (panelSkip != null)
            {
                panelSkip.Dismiss();
            }
            if (cupsPanel != null)
            {
                cupsPanel.Dismiss();
            }

             
            if (tournamentRaceCount != null)
            {
                tournamentRaceCount.Dismiss();
            }
        }

        public string EventName
        {
            get
            {
                string eventName = string.Empty;

                // Tournament events get the fixed label "Tournament". Any other event uses its
                // track definition's name, and the result is an empty string when there is no
                // event or any step of the track chain is null.
                if (RaceEvent != null && RaceEvent is TournamentEvent)
                {
                    eventName = "Tournament";
                }
                else if (RaceEvent != null && RaceEvent.EventTrack != null && RaceEvent.EventTrack.Definition != null)
                {
                    eventName = RaceEvent.EventTrack.Definition.Name;
                }

                return eventName;
            }
        }
        //this bool is used to see if the panel is race or score event.
        public bool IsScoreEvent
        {
            get
            {
                // True for a tournament event, for a StyleCup event, or whenever the cache holds a
                // current tournament, even if the race itself is timed. The same three-way test
                // picks the score wording and caps in the helpers further down.
                return (RaceEvent is TournamentEvent || RaceEvent.EventType == TrackEventType.StyleCup ||
                        LevelManager.LevelLoaderCache.CurrentTournamentEvent != null);                
            }
        }

        public bool HasGoldTrophy
        {
            get {
                return CheckGoldMedal(RaceEvent);
            }
        }

        public int TournamentMaxRaceCount
        {
            get {
                // Stays 0 when no tournament is loaded in the cache.
                int raceCount = 0;
                if(LevelManager!= null && LevelManager.LevelLoaderCache != null && LevelManager.LevelLoaderCache.CurrentTournamentEvent != null){
                    // A special or daily tournament counts its definitions, which only
                    // EndgameTournamentEvent provides, so another type with this flag yields 0.
                    if(LevelManager.LevelLoaderCache.CurrentTournamentEvent.IsSpecialOrDailyTournament){
                    
                           EndgameTournamentEvent edt = LevelManager.LevelLoaderCache.CurrentTournamentEvent as EndgameTournamentEvent;
                        if(edt != null){

                                raceCount = edt.TournamentEventDefinitions.Length;
                        }
                    }
                    else{
                        // An ordinary tournament counts its race events.
                        raceCount = LevelManager.LevelLoaderCache.CurrentTournamentEvent.RaceEvents.Length;
                    }
                }

                return raceCount;
            }
        }

        public int TournamentCurrentRaceNumber
        {        
            get {
                int crRaceNumber= 0; 
                if(LevelManager != null && LevelManager.ProfileManager != null && LevelManager.ProfileManager.CurrentTournamentProfile != null){
                    // CurrentEventIndex starts at 0, so adding 1 turns index 0 into race 1 for
                    // display; without a tournament profile the result stays 0.
                    crRaceNumber = LevelManager.ProfileManager.CurrentTournamentProfile.CurrentEventIndex + 1;
                    
            
                }
                return crRaceNumber;
            }
        }

        public bool IsTournament
        {
            get{
                bool isTournament = false;
                // Depends only on the cache holding a current tournament, not on the type of
                // RaceEvent.
                if (LevelManager != null && LevelManager.LevelLoaderCache.CurrentTournamentEvent != null )
                {
                    isTournament = true;
                }

                return isTournament;
            }

        }

        public bool HasSilverTrophy
        {
            get {
                return CheckSilverMedal(RaceEvent);
            }
        }


        public bool HasBronceTrophy
        {
            get {
                return CheckBronceMedal(RaceEvent);

            }
        }

        /// <summary>
        /// The two time conditions return DateTime.MinValue for score events; the gold values read
        /// RewardCaps[2] and the silver values read RewardCaps[1].
        /// </summary>
        public DateTime GoldTrophyCondition
        {
            get {
                return GetFirstTrophyRequirementsTimed(RaceEvent);
            }
        }

        public DateTime SilverTrophyCondition
        {
            get{
                return GetSecondTrophyRequirementsTimed(RaceEvent);

            }
        }

        public string BronceTrophyCondition
        {
            get {
                return GetThirdTrophyRequirementsTimed(RaceEvent);
            }
        }

        public float GoldTrophyConditionScore
        {
            get {
                return GetFirstTrophyRequirementsScore(RaceEvent);
            }
        }

        public float SilverTrophyConditionScore
        {
            get {
                return GetSecondTrophyRequirementsScore(RaceEvent);
            }
        }

        public string BronceTrophyConditionScore
        {
            get {
                return GetThirdTrophyRequirementsScore(RaceEvent);
            }
        }


        /// <summary>
        /// Gold needs silver, and through it bronze, plus a result that meets RewardCaps[2]. A null
        /// event or null caps yields false.
        /// </summary>
        public bool CheckGoldMedal(RaceEvent raceEvent)
        {
            var retVal = false;

            if (raceEvent != null && raceEvent.RewardCaps != null)
            {
                // The second argument is false here, whereas CheckBronceMedal passes true for
                // tournament events.
                var profile = ProfileManager.GetEventProfileById(raceEvent.ProfileId, false);

                if (raceEvent is TournamentEvent || raceEvent.EventType == TrackEventType.StyleCup)
                {
                    // A missing best score is replaced on the stored profile with a zero score of
                    // the matching kind: points for StyleCup, DateTime.MinValue time otherwise.
                    // Later reads therefore find a score object.
                    if (profile.BestScore == null)
                    {
                        if (raceEvent.EventType == TrackEventType.StyleCup)
                        {
                            profile.BestScore = new EventPointsScore() {PointsScore = 0f};
                        }
                        else
                        {
                            profile.BestScore = new EventTimeScore() {ScoreTime = DateTime.MinValue};
                        }                        
                    }
                    
                    // Example: a best of 120 points against a ScoreCap of 100 gives gold once
                    // silver holds. A time score reads as 0 points through GetPointScore.
                    retVal = CheckSilverMedal(raceEvent) && GetPointScore(profile.BestScore) >= raceEvent.RewardCaps[2].ScoreCap;
                }
                else
                {
                    // cc is negative when the best time is earlier than the cap, 0 when equal and
                    // positive when later.
                    var cc = DateTime.Compare(GetTimeScore(profile.BestScore), raceEvent.RewardCaps[2].TimeCap);

                    // For most events a time at or below the cap passes (cc <= 0). For example,
                    // 1:05 against a 1:10 cap passes, but under TimeAttack the same time fails
                    // because only a value strictly above the cap passes.
                    var retTestCC = raceEvent.EventType != TrackEventType.TimeAttack? cc <= 0:cc > 0;

                    // DateTime.MinValue means no time was recorded, so an empty score earns
                    // nothing even though it compares below every cap.
                    if(retTestCC && GetTimeScore(profile.BestScore) != DateTime.MinValue && CheckSilverMedal(raceEvent))
                    {    
                        retVal = true;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Same structure as CheckGoldMedal one tier lower: it needs CheckBronceMedal and a result
        /// that meets RewardCaps[1].
        /// </summary>
        public bool CheckSilverMedal(RaceEvent raceEvent)
        {
            var retVal = false;

            if (raceEvent != null && raceEvent.RewardCaps != null)
            {
                var profile = ProfileManager.GetEventProfileById(raceEvent.ProfileId, false);

                if (raceEvent is TournamentEvent || raceEvent.EventType == TrackEventType.StyleCup)
                {
                    if (profile.BestScore == null)
                    {
                        if (raceEvent.EventType == TrackEventType.StyleCup)
                        {
                            profile.BestScore = new EventPointsScore() {PointsScore = 0f};
                        }
                        else
                        {
                            profile.BestScore = new EventTimeScore() {ScoreTime = DateTime.MinValue};
                        }                        
                    }
                    // A best of 80 points with a ScoreCap of 60 gives silver if the player also
                    // finished first.
                    retVal = CheckBronceMedal(raceEvent) && GetPointScore(profile.BestScore) >= raceEvent.RewardCaps[1].ScoreCap;
                }
                else
                {
                    var cc = DateTime.Compare(GetTimeScore(profile.BestScore), raceEvent.RewardCaps[1].TimeCap);

                    var retTestCC = raceEvent.EventType != TrackEventType.TimeAttack? cc <= 0:cc > 0;


                    if (retTestCC && GetTimeScore(profile.BestScore) != DateTime.MinValue && CheckBronceMedal(raceEvent))
                    {
                        retVal = true;
                    }
                }
            }
            
            return retVal;
        }

        /// <summary>
        /// Bronze depends only on the event profile's finishing position being 1, never on a reward
        /// cap.
        /// </summary>
        public bool CheckBronceMedal(RaceEvent raceEvent)
        {
            var profile = ProfileManager.GetEventProfileById(raceEvent.ProfileId, raceEvent is TournamentEvent);
            var retVal = false;

            if (profile.PlayerEventResult.EventPosition == 1)
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Returns 0 for null or for any score that is not an EventPointsScore, so a time score
        /// meets a cap only when the cap is 0 or less.
        /// </summary>
        private float GetPointScore(EventScore eventScore)
        {
            var retVal = 0f;

            if (eventScore != null)
            {
                var pointScore = eventScore as EventPointsScore;

                if (pointScore != null)
                {
                    retVal = pointScore.PointsScore;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns DateTime.MinValue for null or non-time scores, the same value the medal checks
        /// treat as "no time recorded".
        /// </summary>
        private DateTime GetTimeScore(EventScore eventScore)
        {

            var timeScore = eventScore as EventTimeScore;

            if (timeScore != null)
            {
                return timeScore.ScoreTime;
            }

            return DateTime.MinValue;
        }

        private DateTime GetFirstTrophyRequirementsTimed(RaceEvent raceEvent)
        {
            // Without an event or caps, and for score events, the result is DateTime.MinValue
            // instead of a cap.
            if (raceEvent != null && raceEvent.RewardCaps != null)
            {
                if (raceEvent is TournamentEvent || raceEvent.EventType == TrackEventType.StyleCup)
                {
                    return DateTime.MinValue;
                }

                return raceEvent.RewardCaps[2].TimeCap;
            }

            return DateTime.MinValue;
                        
        }

        private DateTime GetSecondTrophyRequirementsTimed(RaceEvent raceEvent)
        {
            if (raceEvent != null && raceEvent.RewardCaps != null)
            {
                if (raceEvent is TournamentEvent || raceEvent.EventType == TrackEventType.StyleCup)
                {
                    return DateTime.MinValue;
                }

                return raceEvent.RewardCaps[1].TimeCap;
            }

            return DateTime.MinValue;
        }

        private string GetThirdTrophyRequirementsTimed(RaceEvent raceEvent)
        {
            // Chooses the HUD text for the score or timed requirement with the same three-way test
            // as IsScoreEvent. Bronze shows text rather than a number because its check uses
            // finishing position.
            return (raceEvent is TournamentEvent || raceEvent.EventType == TrackEventType.StyleCup || LevelManager.LevelLoaderCache.CurrentTournamentEvent != null) ? Quavarel.Language.Get("BRONCE_CUP_REQUIREMENT_SCORE", "HUD") : Quavarel.Language.Get("BRONCE_CUP_REQUIREMENT_TIMED", "HUD");
        }

        private float GetFirstTrophyRequirementsScore(RaceEvent raceEvent)
        {
             // A tournament held in the cache takes priority, so its own caps are shown in place
             // of the single race's caps.
             if (raceEvent is TournamentEvent || raceEvent.EventType == TrackEventType.StyleCup || LevelManager.LevelLoaderCache.CurrentTournamentEvent != null)
             {
                if (LevelManager.LevelLoaderCache.CurrentTournamentEvent != null)
                {
                    return LevelManager.LevelLoaderCache.CurrentTournamentEvent.RewardCaps[2].ScoreCap;
                }     
                else
                {
                    return raceEvent.RewardCaps[2].ScoreCap;          
                }
             }

             // Timed events have no score threshold, so they report 0.
             return 0f;
        }

        private float GetSecondTrophyRequirementsScore(RaceEvent raceEvent)
        {
            // Same selection as the gold version, reading RewardCaps[1].
            if (raceEvent is TournamentEvent || raceEvent.EventType == TrackEventType.StyleCup || LevelManager.LevelLoaderCache.CurrentTournamentEvent != null)
            {
                if (LevelManager.LevelLoaderCache.CurrentTournamentEvent != null)
                {
                    Quavarel.Log("-->> silver cap " + raceEvent.RewardCaps[1].ScoreCap);
                    return LevelManager.LevelLoaderCache.CurrentTournamentEvent.RewardCaps[1].ScoreCap;
                }     
                else
                {
                    return raceEvent.RewardCaps[1].ScoreCap;
                }                
            }
            
            return 0f;
        }

        private string GetThirdTrophyRequirementsScore(RaceEvent raceEvent)
        {
            // Gives the score wording whatever the event type.
            return Quavarel.Language.Get("BRONCE_CUP_REQUIREMENT_SCORE", "HUD");
        }
    }
}
