using System;

namespace QuaraVio.NitroChimpWTCore.Model
{
	/// <summary>
	/// One racer's result in an event: who (RacerId), the place reached (0 while none is recorded)
	/// and the score.
	/// </summary>
	[Serializable()]
	public class EventRacerResults
	{
		[UnityEngine.SerializeField] private string racerId = string.Empty;
		[UnityEngine.SerializeField] private int eventPosition;
		[UnityEngine.SerializeField] private EventScore eventScore;

		public string RacerId
		{
			get { return racerId; }
			set { racerId = value; }
		}

		public int EventPosition
		{
			get { return eventPosition; }
			set { eventPosition = value; }
		}

		public EventScore EventScore
		{
			get { return eventScore; }
			set { eventScore = value; }
		}

		public override string ToString()
		{
			return string.Format("[EventRacerResults: RacerId={0}, EventPosition={1}, EventScore={2}]", RacerId, EventPosition, EventScore);
		}
	}
}
