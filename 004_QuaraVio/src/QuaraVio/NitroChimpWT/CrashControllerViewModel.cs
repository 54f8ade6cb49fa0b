/*
 * Shows a kill notice on the HUD when a crash involves the player, and gives kill points and turbo
 * boost to the vehicle responsible. Crash, bump and race-start events from the global aggregator
 * drive it. BumbKillInfo records a bump done by the player in doBump and bumpDetailsTemp, and
 * PlayerDestroyed uses that state to show a notice at once or, through ShowInfoWithDelay, after
 * bumpKillCooldown. ShowInfo takes a panel from the pool, fills it, stacks it and hands it to
 * HideKillInfo, whose timer later hides it and recycles every pooled panel fetched since. Hide
 * timers, the highlight reset and the pending bump each live in single fields, so a later event
 * replaces the state of an earlier one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using QuaraVio.Core;
using QuaraVio.Core.EventAggregator;
using QuaraVio.Core.EventAggregator.Events;
using QuaraVio.Core.PreAllocatedObjects;

using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.ComponentAction.Analytics;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Events;


using System;

namespace QuaraVio.NitroChimpWT
{
    public class CrashControllerViewModel : MonoBehaviour
    {
        const int POINTS_TO_AWARD = 30;
        [SerializeField]
        private PreAllocatedObjectManager preAllocatedObjectManager;
        /// <summary>
        /// Seconds a shown panel stays up before the hide timer or the HideInfo coroutine takes it
        /// down.
        /// </summary>
        [SerializeField]
        private float hidePanelTimer;
        /// <summary>
        /// Seconds ShowInfoWithDelay waits after a bump kill before it checks the flags again and
        /// shows the notice.
        /// </summary>
        [SerializeField]
        private float bumpKillCooldown;
        [SerializeField]
        private float showBumbKillCoolDown;
        /// <summary>
        /// Panels stack from this point: the first at the point itself, later ones at the point
        /// plus infoPanelOffset times their index in killInfoList.
        /// </summary>
        [SerializeField]
        private GameObject positionReferencePoint;
        [SerializeField]
        private Vector3 infoPanelOffset;

        /// <summary>
        /// Holds the pooled object most recently fetched by ShowInfo; HideInfo recycles whatever
        /// this holds when it runs.
        /// </summary>
        private PreAllocatedObject preAllocate;        
        /// <summary>
        /// Every pooled object fetched since the last hide timer fired, null results included;
        /// HideKillInfoTimer recycles them all and then empties the list.
        /// </summary>
        private List<PreAllocatedObject> preAllocateList = new List<PreAllocatedObject>();
        /// <summary>
        /// Set to killInfoList.Count right after each add. It drives the stacking position and
        /// decides whether a new hide timer is kept.
        /// </summary>
        private int showingCount;
        private int showingCountReverse;

        /// <summary>
        /// Panels in the current stack. It is cleared when a hide timer fires, so the next panel
        /// starts again at index 1.
        /// </summary>
        private List<KillInfoViewModel> killInfoList = new List<KillInfoViewModel>();
        /// <summary>
        /// Every panel ShowInfo has shown. In the shown code it is only added to, and OnRaceRestart
        /// walks it.
        /// </summary>
        private List<KillInfoViewModel> killInfoPanelList = new List<KillInfoViewModel>();        
        private GameHudViewModel gameHudViewModel;

        public CrashControllerViewModel()
        {

        }

        /// <summary>
        /// Read through the HUD singleton on every access, so it reflects whatever track the HUD
        /// currently holds.
        /// </summary>
        public TrackController TrackController
        {
            get
            { 
                return GameHudViewModel.TrackController;
            }
        }
        

        public GameHudViewModel GameHudViewModel
        {
            get
            {
                return GameHudViewModel.Instance;
            }
        }

        /// <summary>
        /// Subscriptions start in Awake and end in OnDestroy with the same handlers. A bump event
        /// must arrive before the crash it caused for that crash to count as a bump kill.
        /// </summary>
        void Awake()
        {
            Quavarel.EventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(PlayerDestroyed);
            Quavarel.EventAggregator.GetEvent<VehicleBumpedDetailsEvent>().Subscribe(BumbKillInfo);
            Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(OnRaceRestart);
        }

        /// <summary>
        /// Removes the handlers so the aggregator stops calling back into a destroyed component.
        /// </summary>
        void OnDestroy()
        {
            Quavarel.EventAggregator.GetEvent<VehicleCrashedEvent>().Unsubscribe(PlayerDestroyed);
            Quavarel.EventAggregator.GetEvent<VehicleBumpedDetailsEvent>().Unsubscribe(BumbKillInfo);
            Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(OnRaceRestart);
            this.StopCoroutine("ShowInfoWithDelay");
        }
        
        /// <summary>
        /// Works out whether the player was hit and whether the player was responsible, then shows
        /// the notice either at once through ShowInfo or later through ShowInfoWithDelay.
        /// </summary>
        private void PlayerDestroyed(CrashDetail crashDetails)
        {
            bool responsibleIsPlayer= false;
            bool playerWasHit = false;            
            
            // A crash takes the direct path only when no bump by the player is pending on the
            // crashed vehicle and the cause is a rival rather than the environment. Every other
            // case, environmental deaths included, goes through the delayed bump path, which
            // ignores the cause.
            if ((!doBump || !TrackController.CheckVehicleByID(crashDetails.VehicleID)
                       || TrackController.GetVehicleByID(crashDetails.VehicleID).Vehicle != bumpDetailsTemp.affectedVehicle)
                       && (crashDetails.CrashResponsible != CrashResponsible.Offroad
                       && crashDetails.CrashResponsible != CrashResponsible.Ramp
                       && crashDetails.CrashResponsible != CrashResponsible.Spikes
                       && crashDetails.CrashResponsible != CrashResponsible.Stuck
                       && crashDetails.CrashResponsible != CrashResponsible.Track
                       && crashDetails.CrashResponsible != CrashResponsible.Wall))
            {                
                if (TrackController.CheckVehicleByID(crashDetails.VehicleID))
                {
                    playerWasHit = TrackController.GetVehicleByID(crashDetails.VehicleID).Vehicle.IsPlayer;
                }

                if (TrackController.CheckVehicleByID(crashDetails.VehicleResponsibleID))
                {
                    responsibleIsPlayer = TrackController.GetVehicleByID(crashDetails.VehicleResponsibleID).Vehicle.IsPlayer;
                }
                
                // ShowInfo picks its branch from doBump. Clearing it forces the direct branch for
                // this crash, and restoring it keeps a pending player bump on another vehicle
                // alive for its own crash.
                bool bumpPending = doBump;
                doBump = false;
                ShowInfo(crashDetails, playerWasHit, responsibleIsPlayer);
                doBump = bumpPending;

            }
            else
            {

                // bumpDetailsTemp is not cleared when a rival bump sets doBump false. A crash with
                // no bump pending can therefore still be compared with the last vehicle the player
                // bumped.
                if (bumpDetailsTemp.affectedVehicle != null)
                { 
                    playerWasHit = bumpDetailsTemp.affectedVehicle.IsPlayer;
                    // In this branch both flags come from the stored bump, not from the crash: the
                    // bumped vehicle is the victim and the bumping vehicle is the one responsible.
                    responsibleIsPlayer = TrackController.GetVehicleByID(bumpDetailsTemp.idVehicleDoingBump).Vehicle.IsPlayer;

                    IVehicleActionObject vehicleDestroyed = TrackController.GetVehicleByID(crashDetails.VehicleID).Vehicle;

                    // Only a crash of the very vehicle the player bumped counts as a bump kill.
                    // Any other crash starts no delayed coroutine and leaves a pending kill as it is.
                    bool targetKilled = vehicleDestroyed != null && vehicleDestroyed == bumpDetailsTemp.affectedVehicle;
                    if (targetKilled)
                    {
                        bumpTargetWasKilled = true;
                    }
                    else
                    { 
                        // A bump kill still waiting for its delayed notice keeps its flag.
                    }                    

                    // Analytics are reported only for a bump kill whose bumping vehicle is not the
                    // player's.
                    if (targetKilled)
                    {
                        if (!responsibleIsPlayer)
                        {                            
                            ReportRaceAnalyticsAction.ReportPlayerCrash(crashDetails.CrashResponsible, true);
                        }
                    }

                    // The notice is deferred, so it only appears if doBump and bumpTargetWasKilled
                    // still hold after bumpKillCooldown.
                    if (targetKilled)
                    {
                        StartCoroutine(ShowInfoWithDelay(crashDetails, playerWasHit, responsibleIsPlayer));
                    }
                }

            }

        }

        /// <summary>
        /// Fills, places and schedules the hide of one kill panel, and awards kill points. Nothing
        /// is shown unless the player was hit or responsible. The doBump branch reads names and the
        /// rewarded vehicle from bumpDetailsTemp at the time of the call, not from when the crash
        /// happened.
        /// </summary>
        private void ShowInfo(CrashDetail crashDetails, bool playerWasHit, bool responsibleIsPlayer)
         {
             
            // Runs on every call, before any check, and goes through the error log.
            Quavarel.LogError("Racer killed, crash details, vehicle ID = " + crashDetails.VehicleID + " | responsable ID = " + crashDetails.VehicleResponsibleID + " | killed by = " + crashDetails.CrashResponsible.ToString() + " | player was hit  = " + playerWasHit + " | responsibleIsPlayer = " + responsibleIsPlayer + " | doBump = " + doBump);
            if (playerWasHit || responsibleIsPlayer)
            {
                // The fetched object is added to preAllocateList even when the pool returns null,
                // so the hide timer later skips it.
                preAllocate = preAllocatedObjectManager.GetPreallocatedObject("KillInfo");
                preAllocateList.Add(preAllocate);
                
                if (!doBump)
                {
                    if (preAllocate != null)
                    {
                        KillInfoViewModel killInfoModel = preAllocate.GetComponent<KillInfoViewModel>();
                        
                        // The player killed someone, so the panel names the target. The
                        // responsible vehicle is flagged IsHitSucces, and CancelKillInfoAnim
                        // schedules that flag to be cleared one second later.
                        if (responsibleIsPlayer && TrackController.CheckVehicleByID(crashDetails.VehicleID))
                        {
                            killInfoModel.MyTarget.enabled = true;
                            killInfoModel.MyKiller.enabled = false;
                            killInfoModel.MyTarget.text = TrackController.GetVehicleByID(crashDetails.VehicleID).Vehicle.CharacterDefinition.Name;

                            if (TrackController.CheckVehicleByID(crashDetails.VehicleResponsibleID))
                            {
                                TrackController.GetVehicleByID(crashDetails.VehicleResponsibleID).Vehicle.IsHitSucces = true;
                                CancelKillInfoAnim(TrackController.GetVehicleByID(crashDetails.VehicleResponsibleID).Vehicle); 
                            }
                        }

                        // The player was killed, so the panel names the killer. If both this and
                        // the previous case apply, this one runs last and its text and visibility
                        // win.
                        if(playerWasHit && TrackController.CheckVehicleByID(crashDetails.VehicleResponsibleID))
                        {
                            killInfoModel.MyTarget.enabled = false;
                            killInfoModel.MyKiller.enabled = true;
                            killInfoModel.MyKiller.text = TrackController.GetVehicleByID(crashDetails.VehicleResponsibleID).Vehicle.CharacterDefinition.Name;

                            if (TrackController.CheckVehicleByID(crashDetails.VehicleResponsibleID))
                            {
                                TrackController.GetVehicleByID(crashDetails.VehicleResponsibleID).Vehicle.IsHitSucces = true;
                                CancelKillInfoAnim(TrackController.GetVehicleByID(crashDetails.VehicleResponsibleID).Vehicle);
                            }
                        }
                      

                        killInfoModel.IsShowing = false;
                       
                        // The outer check already guarantees this condition, so IsShowing always
                        // ends true here.
                        if (responsibleIsPlayer || playerWasHit)
                        {
                            killInfoModel.IsShowing = true;
                            killInfoList.Add(killInfoModel);                            
                            showingCount = killInfoList.Count;
                            killInfoModel.ShowIcon(crashDetails.CrashResponsible);
                            killInfoModel.gameObject.SetActive(true);
                            killInfoPanelList.Add(killInfoModel);
                        }
                        
                        if (killInfoModel.IsShowing)
                        {
       
                            // Example with an offset of (0,-40,0): the first panel sits on the
                            // reference point, the second at -80 and the third at -120, because
                            // the offset is multiplied by the count itself.
                            if (showingCount == 1)
                            {
                                killInfoModel.transform.position = positionReferencePoint.transform.position;
                            }
                            else {
                                killInfoModel.transform.position = positionReferencePoint.transform.position + infoPanelOffset * showingCount;
                            }
                           

                            killInfoModel.visualEffect.PlayIntro();
                          
                            HideKillInfo(killInfoModel);
                        }

                        // The global award uses the viewport position of this component's own
                        // transform, seen through the panel's camera, not the position of the
                        // crashed vehicle.
                        if (responsibleIsPlayer)
                        {

                            Vector3 viewPos = killInfoModel.MyCamera.WorldToViewportPoint(base.transform.position);
                            Quavarel.EventAggregator.GetEvent<PointsAwardedEvent>().Publish(new PointsAwardedEventArguments(viewPos, RaceActionRewards.RacerKilledPoints));
                        }                        

                        // This runs for any rival-caused kill that involves the player, including
                        // the player being killed, so the rival who did it also gets points and
                        // boost. The award is skipped when the responsible vehicle is not on the track.
                        if (TrackController.CheckVehicleByID(crashDetails.VehicleResponsibleID))
                        {
                            TrackVehicle vehicle = TrackController.GetVehicleByID(crashDetails.VehicleResponsibleID);
                            vehicle.Vehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<PointsAwardedEvent>().Publish(new PointsAwardedEventArguments(Vector3.zero, RaceActionRewards.RacerKilledPoints));

                            vehicle.Vehicle.TurboTimer += RaceActionRewards.RacerKilledBoost;
                        }

                    }
                    
                }
                else
                {                  
                    // Bump branch: it works like the direct branch but also turns on the panel
                    // text, and it names vehicles from the stored bump details.
                    if (preAllocate != null)
                    {
                        KillInfoViewModel killInfoModel = preAllocate.GetComponent<KillInfoViewModel>();                        
                        killInfoModel.IsShowing = false;

                        if (responsibleIsPlayer || playerWasHit)
                        {
                            killInfoModel.IsShowing = true;
                            killInfoList.Add(killInfoModel);                            
                            showingCount = killInfoList.Count;
                            killInfoModel.ShowIcon(crashDetails.CrashResponsible);
                            killInfoModel.ShowText(true);
                            killInfoModel.gameObject.SetActive(true);
                            killInfoPanelList.Add(killInfoModel);
                        }
                       
                        // Here the panel is filled after it has been activated and added to the
                        // stack, which is the reverse of the direct branch.
                        if (responsibleIsPlayer && TrackController.CheckVehicleByID(bumpDetailsTemp.idVehicleDoingBump))
                        {
                            killInfoModel.MyKiller.enabled = false;
                            killInfoModel.MyTarget.enabled = true;                            
                            killInfoModel.MyTarget.text = bumpDetailsTemp.affectedVehicle.CharacterDefinition.Name;
                            TrackController.GetVehicleByID(bumpDetailsTemp.idVehicleDoingBump).Vehicle.IsHitSucces = true;
                            CancelKillInfoAnim(TrackController.GetVehicleByID(bumpDetailsTemp.idVehicleDoingBump).Vehicle);                            
                        }

                        if (playerWasHit && TrackController.CheckVehicleByID(bumpDetailsTemp.idVehicleDoingBump))
                        {
                            killInfoModel.MyTarget.enabled = false;
                            killInfoModel.MyKiller.enabled = true;
                            killInfoModel.MyKiller.text = TrackController.GetVehicleByID(bumpDetailsTemp.idVehicleDoingBump).Vehicle.CharacterDefinition.Name;                            
                        }
                       
                        if (killInfoModel.IsShowing)
                        {
                           
                            if (showingCount == 1)
                            {
                                killInfoModel.transform.position = positionReferencePoint.transform.position;
                            }
                            else
                            {
                                killInfoModel.transform.position = positionReferencePoint.transform.position + infoPanelOffset * showingCount;
                            }


                            killInfoModel.visualEffect.PlayIntro();

                            // Extra logging when a visible name equals this literal. It tests the
                            // text GameObject's active state, not the component's enabled flag set
                            // above.
                            if ((killInfoModel.MyKiller.gameObject.activeSelf && string.Equals(killInfoModel.MyKiller.text, "Tiki-taka")) || (killInfoModel.MyTarget.gameObject.activeSelf && string.Equals(killInfoModel.MyTarget.text, "Tiki-taka")))
                            {
                                Quavarel.Log("-->> playerWasHit " + playerWasHit);
                                Quavarel.Log("-->> responsibleWasPlayer " + responsibleIsPlayer);
                                Quavarel.Log("-->> item Responsible " + crashDetails.CrashResponsible);
                                Quavarel.Log("-->> crashed Vehicle " + crashDetails.VehicleID);
                                Quavarel.Log("-->> vehicle responsible " + crashDetails.VehicleResponsibleID);
                            }
                            HideKillInfo(killInfoModel);
                        }

                        if (responsibleIsPlayer)
                        {

                            Vector3 viewPos = killInfoModel.MyCamera.WorldToViewportPoint(base.transform.position);
                            Quavarel.EventAggregator.GetEvent<PointsAwardedEvent>().Publish(new PointsAwardedEventArguments(viewPos, RaceActionRewards.RacerKilledPoints));
                        }

                        // The reward goes to the crash's responsible vehicle if it is on the
                        // track; otherwise it goes to the bumping vehicle.
                        TrackVehicle vehicle = null;
                        if (TrackController.CheckVehicleByID(crashDetails.VehicleResponsibleID))
                        {
                            vehicle = TrackController.GetVehicleByID(crashDetails.VehicleResponsibleID);
                        }
                        else if (TrackController.CheckVehicleByID(bumpDetailsTemp.idVehicleDoingBump))
                        {
                            vehicle = TrackController.GetVehicleByID(bumpDetailsTemp.idVehicleDoingBump);
                        }

                        if(vehicle != null)
                        { 
                            vehicle.Vehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<PointsAwardedEvent>().Publish(new PointsAwardedEventArguments(Vector3.zero, RaceActionRewards.RacerKilledPoints));

                            vehicle.Vehicle.TurboTimer += RaceActionRewards.RacerKilledBoost;
                        }else
                        {
                            // Neither vehicle is on the track, so nobody is rewarded; Debug.Break
                            // pauses the editor here.
                            Debug.LogError(" no vehicle responsable of this crash");
                            Debug.Break();
                        }
                    }
                }        
            }
        }

        /// <summary>
        /// Clears the hit flag after a fixed one-second wait, as a coroutine.
        /// </summary>
        private IEnumerator CancelAnim(IVehicleActionObject vehicle)
        {
            
            // This one-second delay is the same as the one CancelKillInfoAnim schedules through
            // Quavarel.Timer.
            yield return new WaitForSeconds(1f);

            vehicle.IsHitSucces = false;
            
        }

        IVehicleActionObject cancelAnimVehicle;
        TimeEvent cancelAnim;

        /// <summary>
        /// Only one vehicle is held. A second call before the first timer fires replaces it, so the
        /// first timer resets the newer vehicle and clears the field, and the second timer then
        /// finds null.
        /// </summary>
        void CancelKillInfoAnim(IVehicleActionObject vehicle)
        {
            cancelAnimVehicle = vehicle;
            cancelAnim = Quavarel.Timer.ScheduleTimeEvent(CancelKillInfoAnimTimer, 1f);
        }

        void CancelKillInfoAnimTimer()
        {
            if (cancelAnimVehicle != null)
            {
                cancelAnimVehicle.IsHitSucces = false;
                cancelAnimVehicle = null;
            }
        }

        KillInfoViewModel globalKillInfo;

        /// <summary>
        /// Coroutine form of the hide: it deactivates the given panel but recycles the object in
        /// preAllocate at the moment it wakes, which may belong to a later panel.
        /// </summary>
        private IEnumerator HideInfo(KillInfoViewModel killInfo)
        {
            yield return new WaitForSeconds(hidePanelTimer);

            killInfo.IsShowing = false;
            killInfo.gameObject.SetActive(false);
           
            if(showingCount == killInfoList.Count)
            { 
                killInfoList.Clear();
            }
            if (preAllocate != null)
            {
                preAllocate.RecycleObject();
            }
               
            
        }

        TimeEvent hideKillInfo;
        /// <summary>
        /// Example: the first kill has showingCount 1 and keeps its timer. A second kill within
        /// hidePanelTimer has count 2, so its own timer is stopped at once and globalKillInfo
        /// points at the second panel. When the first timer fires it hides that second panel,
        /// recycles both pooled objects and clears the stack.
        /// </summary>
        private void HideKillInfo(KillInfoViewModel killInfo)
        {

            if (killInfo.IsShowing)
            {
                globalKillInfo = killInfo;
                hideKillInfo = Quavarel.Timer.ScheduleTimeEvent(HideKillInfoTimer, hidePanelTimer);

                // Only the timer of the first panel in a stack survives, so the whole stack comes
                // down hidePanelTimer after its first panel appeared.
                if(showingCount>1)
                     Quavarel.Timer.StopTimeEvent(hideKillInfo);
            }
        }

        /// <summary>
        /// The panel that was shown directly is deactivated here; the other panels in the stack are
        /// handled only by RecycleObject.
        /// </summary>
        private void HideKillInfoTimer()
        {
            if (globalKillInfo != null)
            {
                globalKillInfo.IsShowing = false;
                globalKillInfo.gameObject.SetActive(false);
            }

            for (int i = 0; i < preAllocateList.Count; ++i)
            {
                if (preAllocateList[i] != null)
                {
                    preAllocateList[i].RecycleObject();
                }
            }

            preAllocateList.Clear();

            // showingCount is only ever set to the list count right after an add, so in the shown
            // code this check holds and the stack is reset.
            if (showingCount == killInfoList.Count)
            {
                killInfoList.Clear();
            }

            globalKillInfo = null;

        }

        /// <summary>
        /// If neither flag is set it ends without waiting and leaves both bumpTargetWasKilled and
        /// doBump as they are. If doBump is false once the wait is over, nothing is shown and
        /// bumpTargetWasKilled stays set.
        /// </summary>
        private IEnumerator ShowInfoWithDelay(CrashDetail crashDetails, bool playerWasHit, bool responsibleIsPlayer)
        {
            if (playerWasHit || responsibleIsPlayer)
            {
                yield return new WaitForSeconds(bumpKillCooldown);

                if (bumpTargetWasKilled && doBump)
                {
                    ShowInfo(crashDetails, playerWasHit, responsibleIsPlayer);
                    bumpTargetWasKilled = false;
                    doBump = false;
                }
            }

        }

        /// <summary>
        /// Set when the vehicle the player bumped crashes, and cleared only after a delayed notice
        /// has been shown.
        /// </summary>
        bool bumpTargetWasKilled;
        /// <summary>
        /// True while the last bump seen was done by the player. A bump by any rival clears it,
        /// which also cancels a delayed notice that is still waiting.
        /// </summary>
        private bool doBump;
        IVehicleActionObject bumpTarget;
        int idVehicleDoingBump;
        /// <summary>
        /// Details of the last bump done by the player. PlayerDestroyed and ShowInfo read them; the
        /// bumpTarget and idVehicleDoingBump fields hold copies.
        /// </summary>
        BumpDetails bumpDetailsTemp;

        /// <summary>
        /// Looks up the bumping vehicle without CheckVehicleByID, so its id is expected to be on
        /// the track.
        /// </summary>
        void BumbKillInfo(BumpDetails bumpDetails)
        {
            if (TrackController != null)
            {
                if (TrackController.GetVehicleByID(bumpDetails.idVehicleDoingBump).Vehicle.IsPlayer)
                {                                        
                    bumpTarget = bumpDetails.affectedVehicle;
                    idVehicleDoingBump = bumpDetails.idVehicleDoingBump;
                    bumpDetailsTemp = bumpDetails;
                    doBump = true;
                    
                }
                else
                {                    
                    doBump = false;
                }
            }
        }

        /// <summary>
        /// Recalls all pooled objects, then passes every panel ever shown to HideKillInfo. Only
        /// panels still marked IsShowing get a timer, and that timer is stopped at once while
        /// showingCount is above 1.
        /// </summary>
        void OnRaceRestart()
        {
            if (preAllocatedObjectManager != null)
            {
                preAllocatedObjectManager.RecallObjects();
            }

            for (int i = 0; i < killInfoPanelList.Count; ++i)
            { 
                HideKillInfo(killInfoPanelList[i]);
            }
             
        }

    }
}
