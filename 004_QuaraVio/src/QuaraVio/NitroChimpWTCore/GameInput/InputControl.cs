/*
 * Gives a GameObject that carries a Motorcycle an input surface. Acceleration and deceleration
 * calls go straight to the Motorcycle found by Moto. DoStunt turns a StuntDirection into a
 * TrickType published on the aggregator's TrickMessageEvent. The lane-change, flip and wheelie
 * hooks do nothing unless a subclass overrides them.
 */
using QuaraVio.Core;
using QuaraVio.Core.Audio;

using QuaraVio.NitroChimpWTCore.ComponentAction;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;

using UnityEngine;
using LaneSwitch = QuaraVio.NitroChimpWTCore.ComponentAction.Movement.LaneSwitch;

namespace QuaraVio.NitroChimpWTCore.GameInput
{
	[AddComponentMenu("NitroChimpWT/Input/InputControl")]
	public class InputControl : MonoBehaviour
	{
		private Motorcycle moto;

		/// <summary>
		/// Looks the Motorcycle up on this GameObject on first use, and again whenever the cached
		/// reference compares as null, such as after the component is destroyed.
		/// </summary>
		public Motorcycle Moto {
			get {
				if(moto == null) {
					moto = GetComponent<Motorcycle>();
				}
				return moto;
			}
		}

		#region Gamepad methods

		public virtual void ChangeLanes(LaneSwitch laneSwitch)
		{}

		public virtual void DoFlip()
		{}

		public virtual void DoStunt(StuntDirection swipeDir)
		{
// The event is fetched from the aggregator on each call rather than cached.
var trick = Quavarel.EventAggregator.GetEvent<TrickMessageEvent>();

			// When the aggregator returns no event, an error is logged and no trick is published.
			if (trick != null) {
				switch (swipeDir) {
				case StuntDirection.Up:
					trick.Publish(TrickType.HandStand);
					break;
				case StuntDirection.Down:
					trick.Publish(TrickType.Surf);
					break;
				case StuntDirection.Left:
					trick.Publish(TrickType.Superman);
					break;
				case StuntDirection.Right:
					trick.Publish(TrickType.Split);

					break;
				case StuntDirection.ULeft:
					trick.Publish(TrickType.Christ);
					break;
				case StuntDirection.URight:
					trick.Publish(TrickType.Amazon);
					break;
				case StuntDirection.DLeft:
					trick.Publish(TrickType.BreakDance);
					break;
				case StuntDirection.DRight:
					trick.Publish(TrickType.CanCan);
					break;
				// Any other StuntDirection value publishes nothing.
				default:
					break;
				}
			} else {
				Quavarel.LogError ("Event is null");
			}
		}

		public virtual void DoWheelie(bool doingWheelie)
		{}

		#endregion

		public virtual void Accelerate()
		{
			Moto.Accelerate();
		}

		/// <summary>
		/// Unlike Accelerate, this method is not virtual, so a subclass cannot replace how
		/// deceleration reaches the Motorcycle.
		/// </summary>
		public void Deaccelerate()
		{
			Moto.Deaccelerate();
		}
	}
}
