using System;

namespace QuaraVio.NitroChimpWTCore.Model
{
	/// <summary>
	/// A reward cap of a tutorial stage: besides the time and score of a race cap it holds the
	/// counts the stage asks for (coins picked, stunts, flips, wheelies, items used).
	/// </summary>
	[Serializable()]
	public class TutorialRewardCap : RewardCap
	{
		[UnityEngine.SerializeField] private TutorialStageType stageType;
		[UnityEngine.SerializeField] private int pickedCoins;
		[UnityEngine.SerializeField] private int stuntsDone;
		[UnityEngine.SerializeField] private int flipsDone;
		[UnityEngine.SerializeField] private int wheelieCount;
		[UnityEngine.SerializeField] private int itemsUsed;

		public TutorialStageType StageType
		{
			get { return stageType; }
			set { stageType = value; }
		}

		public int PickedCoins
		{
			get { return pickedCoins; }
			set { pickedCoins = value; }
		}

		public int StuntsDone
		{
			get { return stuntsDone; }
			set { stuntsDone = value; }
		}

		public int FlipsDone
		{
			get { return flipsDone; }
			set { flipsDone = value; }
		}

		public int WheelieCount
		{
			get { return wheelieCount; }
			set { wheelieCount = value; }
		}

		public int ItemsUsed
		{
			get { return itemsUsed; }
			set { itemsUsed = value; }
		}

		/// <summary>
		/// A cap with no stage, no counts, a score cap of 0 and DateTime.MinValue.
		/// </summary>
		public static TutorialRewardCap DefaultTutorialCap()
		{
			TutorialRewardCap cap = new TutorialRewardCap();
			cap.ScoreCap = 0;
			cap.TimeCap = DateTime.MinValue;
			cap.StageType = TutorialStageType.None;
			return cap;
		}
	}
}
