using UnityEngine;
using System.Collections.Generic;

namespace QuaraVio.NitroChimpWT.Adapters.Input
{
	/// <summary>
	/// Caches one Unity touch plus gesture bookkeeping; InitialPressPosition is only set when a
	/// Began-phase touch is passed to SetTouch.
	/// </summary>
	public class TouchCache
	{
		/// <summary>
		/// Squared length of the drag, so compare it against squared thresholds: a drag of (3,4)
		/// gives 25, not 5.
		/// </summary>
		public float DragMagnitude {
			get { return InitialPressDelta.sqrMagnitude; }
		}
		
		public int Id {get; private set;}
		
		/// <summary>
		/// The initial press delta. Relative to InitialPressPosition
		/// </summary>
		/// <value>The initial press delta.</value>
		public Vector2 InitialPressDelta {
			get { return Value.position - InitialPressPosition; }
		}
		
		/// <summary>
		/// Initial press position. Always the first recorded touch position when the touch was
		/// acquired.
		/// </summary>
		/// <value>The initial press position.</value>
		public Vector2 InitialPressPosition {get; private set;}
		
		public float MaxPressureApplied {
			get {
				return maxPressureApplied;
			}
			set {
				maxPressureApplied = value;
			}
		}
		
		/// <summary>
		/// The most recent recorded touch pressure.
		/// </summary>
		/// <value>The pressure.</value>
		public float Pressure {
			// Without pressure support the last cached value (initially 0) is returned instead of
			// reading the touch.
			get {
				if(UnityEngine.Input.touchPressureSupported)
					pressure = Value.pressure;
	
				return pressure;
			}
		}
		
		public bool Rotating {get; set;}
		
		public Vector2 gestureAnchorPosition;
		public float prevAngleOffset;
		public Vector2 previousTouch;
		public int rotationGestureStationaryCount;
		public Vector2 startVector;
		public Queue<Vector2> touchSamples;

		float pressure, maxPressureApplied;
		Touch value;
		
		/// <summary>
		/// The most recent UnityEngine.Touch touch value
		/// </summary>
		/// <value>The value.</value>
		public Touch Value {
			get { return value; }
			private set { 
				this.value = value;
				this.Id = value.fingerId;

				// If the phase is began it is the first touch, hence
				// initial press position.
				if(value.phase == TouchPhase.Began) {
					InitialPressPosition = value.position;
				}
			}
		}
		
		public TouchCache(int maxTouchSamples)
		{
			// The capacity is only an initial size; the queue does not enforce a maximum by
			// itself.
			touchSamples = new Queue<Vector2>(maxTouchSamples);
			rotationGestureStationaryCount = 0;
			previousTouch = Vector2.zero;
			startVector = Vector2.zero;
			prevAngleOffset = 0f;
			gestureAnchorPosition = Vector2.zero;

			value = new Touch();
			Id = 0;
		}
		
		public void SetTouch(Touch t)
		{
			Value = t;			
		}
	}
}
