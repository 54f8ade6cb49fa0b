/*
 * Runs a vehicle's pickup sub-actions so they fire only while racing and are shut off at race
 * boundaries. LoadElements subscribes to race start, finish and restart only if the base manager
 * loads, and Dispose removes those handlers. Finish stops every sub-action and empties the fired
 * queue; restart does the same and then calls ResetManager.
 */
using QuaraVio.Core;
using QuaraVio.Core.SubActions;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle {
	public class PickupEffectsAction : SubActionManager<IVehicleActionObject> {
		public PickupEffectsAction() {

		}

		public override bool IsConsumableSubAction {
			get {
				return false;
			}
		}        

		public override void Dispose() {
			if ( !Disposed ) {
				Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe( RaceStarted );
				Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe( RaceFinished );
				Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe( RaceRestarted );
			}

			base.Dispose();
		}

		public override bool LoadElements() {
			bool loaded = base.LoadElements();

			if ( loaded ) {
				Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe( RaceStarted );
				Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe( RaceFinished );
				Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe( RaceRestarted );

				DisableEffects( true );
			}

			// Set whether or not loading succeeded.
			SubActionCooldown = 0.5f;

			return loaded;
		}

		protected virtual void DisableEffects( CrashDetail crashDetail ) {
			DisableEffects( true );

			ResetManager();
		}

		/// <summary>
		/// cleanQueue goes to each sub-action and also decides whether queued firings are
		/// discarded; null slots are skipped.
		/// </summary>
		protected void DisableEffects( bool cleanQueue ) {
			for ( int i = 0; i < SubActions.Length; i++ ) {
				if ( SubActions[i] != null ) {
					SubActions[i].DisableSubAction( cleanQueue );
				}
			}

			if ( cleanQueue ) {
				ActionFiredQueue.Clear();
			}
		}

		protected virtual void RaceFinished( RaceFinishedEventArguments args ) {
			DisableEffects( true );
		}

		protected virtual void RaceRestarted() {
			DisableEffects( true );

			ResetManager();
		}

		protected virtual void RaceStarted() {

		}

		/// <summary>
		/// Only the player's activations are reported, with the id cast back to PickupEffectType.
		/// </summary>
		protected override void ReportSubActionActivated( int pickupEffectId ) {
			if ( EntityTarget.IsPlayer ) {
				PickupEffectType pickupEffectType = (PickupEffectType) pickupEffectId;
				ComponentAction.Analytics.ReportRaceAnalyticsAction.ReportConsumableActivation( pickupEffectType, IsConsumableSubAction );
			}
		}

		protected override void SubActionActivated() {
			if ( EntityTarget.IsRacing ) {
				base.SubActionActivated();
			}
		}

		protected override void SubActionFired( SubActionFiredArgument argument ) {
			// Firings are ignored outside a race or while an effect is already selected.
			if ( EntityTarget.IsRacing && !SelectedEffect ) {
				Quavarel.Log( string.Format("<color=orange>Omega: PickupEffectsAction: {0} effect is selected from box</color>", (PickupEffectType) argument.SubActionId ) );
				base.SubActionFired( argument );
			}
		}

		/// <summary>
		/// Passes firings straight to the base, skipping the racing and selection checks.
		/// </summary>
		protected virtual void SubActionFiredOffRace( SubActionFiredArgument argument ) {
			base.SubActionFired( argument );
		}
	}
}
