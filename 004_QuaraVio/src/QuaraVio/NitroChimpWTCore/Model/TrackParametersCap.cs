using System;

namespace QuaraVio.NitroChimpWTCore.Model
{
	/// <summary>
	/// Limits an event or a track puts on the racing bikes: the engine category (cc) and the top
	/// values of speed, speed modifier, handling, grip and boost speed increase. NO_CAP (999) means
	/// no practical limit.
	/// </summary>
	[Serializable()]
	public class TrackParametersCap
	{
		public const int NO_CAP = 999;

		[UnityEngine.SerializeField] private int ccCap;
		[UnityEngine.SerializeField] private float speedCap;
		[UnityEngine.SerializeField] private float speedModifierCap;
		[UnityEngine.SerializeField] private float handlingCap;
		[UnityEngine.SerializeField] private float gripCap;
		[UnityEngine.SerializeField] private float boostspeedIncreaseCap;

		/// <summary>
		/// Bikes above this engine category race as this category; 0 or less means no limit.
		/// </summary>
		public int CcCap
		{
			get { return ccCap; }
			set { ccCap = value; }
		}

		/// <summary>
		/// Top speed limit; 0 or less means no limit.
		/// </summary>
		public float SpeedCap
		{
			get { return speedCap; }
			set { speedCap = value; }
		}

		public float SpeedModifierCap
		{
			get { return speedModifierCap; }
			set { speedModifierCap = value; }
		}

		public float HandlingCap
		{
			get { return handlingCap; }
			set { handlingCap = value; }
		}

		public float GripCap
		{
			get { return gripCap; }
			set { gripCap = value; }
		}

		public float BoostspeedIncreaseCap
		{
			get { return boostspeedIncreaseCap; }
			set { boostspeedIncreaseCap = value; }
		}

		/// <summary>
		/// A cap that limits nothing: every value at NO_CAP.
		/// </summary>
		public static TrackParametersCap DefaultCap()
		{
			TrackParametersCap cap = new TrackParametersCap();
			cap.CcCap = NO_CAP;
			cap.SpeedCap = NO_CAP;
			cap.SpeedModifierCap = NO_CAP;
			cap.HandlingCap = NO_CAP;
			cap.GripCap = NO_CAP;
			cap.BoostspeedIncreaseCap = NO_CAP;
			return cap;
		}
	}
}
