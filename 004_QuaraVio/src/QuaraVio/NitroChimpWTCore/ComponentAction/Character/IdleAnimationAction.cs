namespace QuaraVio.NitroChimpWTCore.ComponentAction.Character
{
    using QuaraVio.ActionProcessing;
    using QuaraVio.Core;
    using QuaraVio.Core.EventAggregator;
    using QuaraVio.Core.Interfaces;
    using QuaraVio.NitroChimpWTCore.Events;

    using UnityEngine;

    /// <summary>
    /// The idle animation action.
    /// </summary>
    public class IdleAnimationAction : EntityActionFrameTimeAction<IAnimationEntity>
    {
        /// <summary>
        /// The idle pre race trigger parameter name.
        /// </summary>
        private const string IDLE_PRERACE_TRIGGER = "IdlePreRaceTrigger";

        /// <summary>
        /// The idle transition state name.
        /// </summary>
        private const string IDLE_TRANSITION_STATE = "IdleTransition";

        /// <summary>
        /// The idle trigger parameter name.
        /// </summary>
        private const string IDLE_TRIGGER_NAME = "IdleTrigger";

        /// <summary>
        /// The idle value parameter name.
        /// </summary>
        private const string IDLE_VALUE_PARAM = "IdleValue";

        /// <summary>
        /// The is idle parameter name.
        /// </summary>
        private const string IS_IDLE_PARAM = "IsIdle";

        /// <summary>
        /// The is racing parameter name.
        /// </summary>
        private const string IS_RACING_PARAM = "IsRacing";

        /// <summary>
        /// The idle pre race trigger parameter.
        /// </summary>
        private int idlePreraceTriggerHash;

        /// <summary>
        /// The idle trigger name.
        /// </summary>
        private int idleTriggerHash;

        /// <summary>
        /// The idle value parameter.
        /// </summary>
        private int idleValueHash;

        /// <summary>
        /// The is idle parameter.
        /// </summary>
        private int isIdleHash;

        /// <summary>
        /// The is race parameter.
        /// </summary>
        private int isRacingHash;

        /// <summary>
        /// The race start count parameter.
        /// </summary>
        private int raceStartCountHash;

        /// <summary>
        /// Initializes a new instance of the <see cref="IdleAnimationAction"/> class.
        /// </summary>
        public IdleAnimationAction()
        {
        }

        /// <summary>
        /// Gets a value indicating whether is disposable.
        /// </summary>
        public override bool IsDisposable
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether loaded pre race.
        /// </summary>
        public bool LoadedPreRace { get; set; }

        /// <summary>
        /// Gets or sets the race start count.
        /// </summary>
        public int RaceStartCount
        {
            get
            {
                // A hash of zero means not yet computed, so the hash is built lazily on first get
                // or set.
                if (this.raceStartCountHash == 0)
                {
                    this.raceStartCountHash = Animator.StringToHash("RaceStartCount");
                }

                return this.EntityTarget.AnimationController.GetInteger(this.raceStartCountHash);
            }

            set
            {
                if (this.raceStartCountHash == 0)
                {
                    this.raceStartCountHash = Animator.StringToHash("RaceStartCount");
                }

                this.EntityTarget.AnimationController.SetInteger(this.raceStartCountHash, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of trick dispatcher event aggregator.
        /// </summary>
        public IEventAggregator TrickDispatcherEventAggregator { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is idle animation.
        /// </summary>
        protected bool IsIdleAnimation
        {
            get
            {
                if (this.isIdleHash == 0)
                {
                    this.isIdleHash = Animator.StringToHash(IS_IDLE_PARAM);
                }

                return this.EntityTarget.AnimationController.GetBool(this.isIdleHash);
            }

            set
            {
                if (this.isIdleHash == 0)
                {
                    this.isIdleHash = Animator.StringToHash(IS_IDLE_PARAM);
                }

                this.EntityTarget.AnimationController.SetBool(this.isIdleHash, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is idle trigger.
        /// </summary>
        protected bool IsIdleTrigger
        {
            get
            {
                if (this.idleTriggerHash == 0)
                {
                    this.idleTriggerHash = Animator.StringToHash(IDLE_TRIGGER_NAME);
                }

                return this.EntityTarget.AnimationController.GetBool(this.idleTriggerHash);
            }

            set
            {
                // The setter does not build the hash, so setting before LoadElements or the getter
                // uses hash zero.
                this.EntityTarget.AnimationController.SetBool(this.idleTriggerHash, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is pre race trigger.
        /// </summary>
        protected bool IsPreRaceTrigger
        {
            get
            {
                if (this.idlePreraceTriggerHash == 0)
                {
                    this.idlePreraceTriggerHash = Animator.StringToHash(IDLE_PRERACE_TRIGGER);
                }

                return this.EntityTarget.AnimationController.GetBool(this.idlePreraceTriggerHash);
            }

            set
            {
                // Like the idle trigger, this relies on the hash having been computed already by
                // the getter or LoadElements.
                this.EntityTarget.AnimationController.SetBool(this.idlePreraceTriggerHash, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is racing animation.
        /// </summary>
        protected bool IsRacingAnimation
        {
            get
            {
                if (this.isRacingHash == 0)
                {
                    this.isRacingHash = Animator.StringToHash(IS_RACING_PARAM);
                }

                return this.EntityTarget.AnimationController.GetBool(this.isRacingHash);
            }

            set
            {
                if (this.isRacingHash == 0)
                {
                    this.isRacingHash = Animator.StringToHash(IS_RACING_PARAM);
                }

                this.EntityTarget.AnimationController.SetBool(this.isRacingHash, value);
            }
        }

        /// <summary>
        /// Dispose action.
        /// </summary>
        public override void Dispose()
        {
            // The guard matches LoadElements, which subscribes only when an aggregator was given.
            if (!this.Disposed && this.TrickDispatcherEventAggregator != null)
            {
                this.TrickDispatcherEventAggregator.GetEvent<IdleMoveCompleteEvent>().Unsubscribe(this.IdleMoveComplete);
            }

            base.Dispose();
        }

        /// <summary>
        /// Execute frame update.
        /// </summary>
        public override void ExecuteFrameUpdate()
        {
            if (this.EntityTarget.AnimationController && !this.IsIdleAnimation)
            {
                // isIdleHash is computed by the IsIdleAnimation getter in the condition, so it is
                // valid here even when LoadElements skipped an inactive animator.
                this.EntityTarget.AnimationController.SetBool(this.isIdleHash, true);
            }
        }

        /// <summary>
        /// Load elements.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public override bool LoadElements()
        {
            // This is always true, so the error branch never runs and loading depends only on the
            // base class.
            bool entityLoaded = true;

            if (entityLoaded)
            {
                // Hashes are set and the idle flag raised only for an animator that exists and is
                // active in the hierarchy.
                if (this.EntityTarget.AnimationController && this.EntityTarget.AnimationController.gameObject.activeInHierarchy)
                {
                    this.idleValueHash = Animator.StringToHash(IDLE_VALUE_PARAM);
                    this.idleTriggerHash = Animator.StringToHash(IDLE_TRIGGER_NAME);
                    this.idlePreraceTriggerHash = Animator.StringToHash(IDLE_PRERACE_TRIGGER);
                    this.isRacingHash = Animator.StringToHash(IS_RACING_PARAM);
                    this.isIdleHash = Animator.StringToHash(IS_IDLE_PARAM);
                    this.EntityTarget.AnimationController.SetBool(this.isIdleHash, true);
                }

                if (this.TrickDispatcherEventAggregator != null)
                {
                    this.TrickDispatcherEventAggregator.GetEvent<IdleMoveCompleteEvent>().Subscribe(this.IdleMoveComplete);
                }
            }
            else
            {
                C2gs.LogError("No event aggregator included.");
            }

            return entityLoaded && base.LoadElements();
        }

        /// <summary>
        /// Do idle move.
        /// </summary>
        /// <param name="move">The idle move.</param>
        private void DoIdleMove(float move)
        {
            this.EntityTarget.AnimationController.SetFloat(this.idleValueHash, move);
        }

        /// <summary>
        /// Idle move is complete.
        /// </summary>
        /// <param name="move">The last idle move.</param>
        private void IdleMoveComplete(float move)
        {
            // Random.Range with int arguments excludes the maximum, so the idle value is a whole
            // number from 0 to 8.
            this.DoIdleMove(Random.Range(0, 9));
            // LoadedPreRace decides which trigger is raised, and each one is set only if it is not
            // already set.
            if (this.LoadedPreRace)
            {
                if (!this.IsPreRaceTrigger)
                {
                this.IsPreRaceTrigger = true;
                }
            }
            else
            {
            if (!this.IsIdleTrigger)
            {
                this.IsIdleTrigger = true;
                }
            }
        }
    }
}
