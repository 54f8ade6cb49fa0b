/*
 * Turns trick and idle-move notifications, given as integer ids, into published events for the
 * vehicle this component sits under. Start finds the parent Motorcycle when no vehicle is set.
 * Completed tricks go to both the externally assigned aggregator and the global Quavarel
 * aggregator, while idle moves go only to the external one. Nothing is published until
 * ExternalEventAggregator has been assigned.
 */
namespace QuaraVio.NitroChimpWTCore
{
    using QuaraVio.Core;
    using QuaraVio.NitroChimpWTCore.Events;
    using QuaraVio.NitroChimpWTCore.Interfaces;
    using QuaraVio.NitroChimpWTCore.Model;
    using QuaraVio.ActionProcessing;
    using UnityEngine;
    using QuaraVio.Core.EventAggregator;

    public class TrickCompleteTrigger : BaseBehaviour
    {
        private IEventAggregator externalEventAggregator;

        public IEventAggregator ExternalEventAggregator
        {
            get { return externalEventAggregator; }
            set { externalEventAggregator = value; }
        }

        private IVehicleActionObject vehicle;

		void Start ()
		{
			if(vehicle == null)
			{
				vehicle = GetComponentInParent<Motorcycle>();
			}
		}

        public void NotifyTrickComplete(int trickId)
        {
            // The id is cast straight to the enum, so it must match a TrickType value.
            var trickType = (TrickType)trickId;

            // Publishes only when an external aggregator exists and the trick is not Invalid,
            // BackFlip, FrontFlip or Wheelie.
            if (ExternalEventAggregator != null && trickType != TrickType.Invalid && trickType != TrickType.BackFlip && trickType != TrickType.FrontFlip && trickType != TrickType.Wheelie)                
            {
                var argument = new TrickCompletedEventArguments();
                argument.CompletedTrick = trickType;
                argument.Vehicle = vehicle;
                
                // The same argument object goes to both the external and the global aggregator.
                ExternalEventAggregator.GetEvent<TrickCompletedEvent>().Publish(argument);

                Quavarel.EventAggregator.GetEvent<TrickCompletedEvent>().Publish(argument);

            }
        }

        public void NotifyIdleMoveComplete(int trickId)
        {
            Quavarel.Log(string.Format("IdleMove completed", trickId));

            if (ExternalEventAggregator != null)                
            {
                // Publishes the raw integer id rather than a TrickType.
                ExternalEventAggregator.GetEvent<IdleMoveCompleteEvent>().Publish(trickId);
            }
        }

        protected override void OnDestroy()
        {
            if (!IsDisposed)
            {
                if (ExternalEventAggregator != null)
                {
                    ExternalEventAggregator = null;
                }
            }
            base.OnDestroy();
        }
    }
}
