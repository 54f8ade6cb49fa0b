/*
 * Queues trick requests and plays them one at a time on an animated entity. Requests arriving as
 * TrickMessageEvent are accepted only while the animator reports being in the air and above a
 * minimum ground distance. A trick is played by setting the animator's trick type integer and
 * cross-fading into its stunt state. ExecuteFrameUpdate starts queued tricks while airborne and
 * clears everything on landing, TrickCompleted advances the queue when the playing trick finishes,
 * and Dispose removes both subscriptions.
 */
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.Core.EventAggregator;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Character
{
    /// <summary>
    /// Queues and executes trick animations.
    /// </summary>
    public class TrickQueueAction : QuaraVio.ActionProcessing.EntityActionFrameTimeAction<IAnimationEntity>
    {
        public const float MIN_TIME_QUEUE = 0.000f;
        public const float TIME_TRICK_COMPLETED = 0.7f;
        public const float TIME_TRICK_CHAIN = 0.05f;
        /// <summary>
        /// New tricks are queued only while the animator's DistanceToGround value is above this.
        /// </summary>
        public const float MIN_GROUND_DISTANCE_TRICK = 4.5f;

        private const string IS_FALLING_PARAM = "IsFalling";
        private const string TRICK_TYPE_PARAM = "TrickType";
        private const string TRICK_COMPLETE_PARAM = "TrickComplete";
        private const string DISTANCE_GROUND_PARAM = "DistanceToGround";

        private const string AIR_STATE = "Air.InAir";
        /// <summary>
        /// Formatted with a trick's numeric value and then its enum name to build the stunt state
        /// name.
        /// </summary>
        private const string STUNT_STATE_PATTER = "Air.Stunt{0}{1}";

        /// <summary>
        /// The trick that is currently playing, or None when idle.
        /// </summary>
        private TrickType currentTrick = TrickType.None;

        /// <summary>
        /// Animator parameter hashes are computed lazily; 0 means not yet computed.
        /// </summary>
        private int isFallingHash;
        private int distanceToGroundHash;
        private int trickAnimationTypeHash;

        private Queue<TrickType> trickQueue = new Queue<TrickType>();

        /// <summary>
        /// Stunt state hashes where the entry at index k belongs to the trick with value k + 2.
        /// </summary>
        private List<int> stuntHashCache = new List<int>();
        /// <summary>
        /// Kept so Dispose can unsubscribe from the same aggregator used for trick requests.
        /// </summary>
        private IEventAggregator externalEventAggregator;

        public TrickQueueAction()
        {}

        public override bool IsDisposable { get { return true; } }
        public IEventAggregator TrickDispatcherEventAggregator { get; set; }
        protected bool IsQueueEnabled { get; set; }
        protected bool IsInAirAnimation
        {
            get
            {
                if (this.isFallingHash == 0)
                    this.isFallingHash = Animator.StringToHash(IS_FALLING_PARAM);
                return this.EntityTarget.AnimationController.GetBool(this.isFallingHash);
            }
        }
        protected float DistanceToGroundAnimation
        {
            get
            {
                if (this.distanceToGroundHash == 0)
                    this.distanceToGroundHash = Animator.StringToHash(DISTANCE_GROUND_PARAM);
                return this.EntityTarget.AnimationController.GetFloat(this.distanceToGroundHash);
            }
        }
        protected TrickType TrickTypeAnimation
        {
            get
            {
                if (this.trickAnimationTypeHash == 0)
                    this.trickAnimationTypeHash = Animator.StringToHash(TRICK_TYPE_PARAM);
                return (TrickType)this.EntityTarget.AnimationController.GetInteger(this.trickAnimationTypeHash);
            }
        }

        public override bool LoadElements()
        {
            bool valid = this.TrickDispatcherEventAggregator != null;
            if (valid)
            {
                RegisterSubscriptions(TrickDispatcherEventAggregator);

                this.stuntHashCache.Clear();
                // Covers enum values from 2 up to, but not including, Firebreath, which fixes the
                // value-minus-2 indexing used by DoTrick.
                for (int i = 2; i < (int)TrickType.Firebreath; i++)
                {
                    TrickType trick = (TrickType)i;
                    string stuntState = string.Format(STUNT_STATE_PATTER, i, trick.ToString());
                    this.stuntHashCache.Add(Animator.StringToHash(stuntState));
                }
            }
            else
                Quavarel.LogError("No event aggregator included.");

            return valid && base.LoadElements();
        }

        public override void ExecuteFrameUpdate()
        {
            if (this.IsInAirAnimation)
            {
                var currentState = this.EntityTarget.AnimationController.GetCurrentAnimatorStateInfo(0);
                var nextState = this.EntityTarget.AnimationController.GetNextAnimatorStateInfo(0);
                // A stunt counts as running if either the current state or the transition target
                // is a cached stunt state.
                bool isDoingTrck = this.stuntHashCache.Contains(currentState.nameHash) || this.stuntHashCache.Contains(nextState.nameHash);
                // True only while a stunt other than a flip or wheelie is running; in that case
                // queued tricks wait for TrickCompleted.
                bool isReadyToTrick = isDoingTrck && this.currentTrick != TrickType.None && this.currentTrick != TrickType.BackFlip && this.currentTrick != TrickType.FrontFlip && this.currentTrick != TrickType.Wheelie;

                // Recomputed every airborne frame, so requests arriving too close to the ground
                // are discarded by TrickHandler.
                this.IsQueueEnabled = this.DistanceToGroundAnimation > MIN_GROUND_DISTANCE_TRICK;

                if (!isReadyToTrick && this.IsQueueEnabled && this.trickQueue.Count > 0)
                {
                    this.currentTrick = this.trickQueue.Dequeue();
                    this.DoTrick(this.currentTrick);
                }
            }
            else
            {
                // On the ground, the animator trick type is reset and all pending tricks are
                // dropped.
                if (this.TrickTypeAnimation != TrickType.None)
                    this.ResetTrickState();
                this.IsQueueEnabled = false;
                this.trickQueue.Clear();
                this.currentTrick = TrickType.None;
            }
        }

        public override void Dispose()
        {
            if (!this.Disposed)
            {
                if (this.externalEventAggregator != null)
                {
                    this.externalEventAggregator.GetEvent<TrickMessageEvent>().Unsubscribe(this.TrickHandler);
                    this.externalEventAggregator = null;
                }

                if (this.TrickDispatcherEventAggregator != null)
                {
                    this.TrickDispatcherEventAggregator.GetEvent<TrickCompletedEvent>().Unsubscribe(this.TrickCompleted);
                }
            }
            base.Dispose();
        }

        //Private

        private void RegisterSubscriptions(IEventAggregator eventAggregator)
        {
            this.externalEventAggregator = eventAggregator;
            // The subscription goes to the passed aggregator, which LoadElements supplies as
            // TrickDispatcherEventAggregator.
            eventAggregator.GetEvent<TrickMessageEvent>().Subscribe(TrickHandler);

            if (this.TrickDispatcherEventAggregator != null)
                this.TrickDispatcherEventAggregator.GetEvent<TrickCompletedEvent>().Subscribe(TrickCompleted);
        }

        private void TrickHandler(NitroChimpWTCore.Model.TrickType trickType)
        {
            // Requests are not buffered while the queue is disabled.
            if (this.IsQueueEnabled)
                this.trickQueue.Enqueue(trickType);
        }

        private void TrickCompleted(TrickCompletedEventArguments args)
        {
            var completedTrick = args.CompletedTrick;
            // Completions for any trick other than the current one are ignored.
            if (this.currentTrick != TrickType.None && this.currentTrick == completedTrick)
            {
                if (this.trickQueue.Count > 0)
                {
                    this.currentTrick = this.trickQueue.Dequeue();
                    this.DoTrick(this.currentTrick);
                }
                else
                {
                    this.currentTrick = TrickType.None;
                    if (this.TrickTypeAnimation != TrickType.None)
                        this.ResetTrickState();
                }
            }
        }

        private void ResetTrickState()
        {
            DoTrick(TrickType.None);
        }

        private void DoTrick(TrickType trick)
        {
            this.EntityTarget.AnimationController.SetInteger(this.trickAnimationTypeHash, (int)trick);
            if (trick != TrickType.None)
            {
                // Maps a trick value to its cached stunt hash; for example, value 2 maps to index
                // 0 and is cross-faded over 0.08.
                int hashIndex = (int)trick - 2;
                if (hashIndex > -1 && hashIndex < this.stuntHashCache.Count)
                    this.EntityTarget.AnimationController.CrossFade(this.stuntHashCache[hashIndex], 0.08f);
                else
                    Quavarel.LogError($"Trick outside cache {trick.ToString()}");
            }
        }
    }
}
