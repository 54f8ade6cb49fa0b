using System.Xml.Serialization;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables {
  /// <summary>
  /// Object that represents a EVENT XML node.
  /// </summary>
  [XmlType("EVENT")]
  public class DeserializableTournamentEventData : NitroWTDeserializableBaseObject {
		/// <summary>
		/// Gets or sets the tournament identifier ( Not used ).
		/// </summary>
		[XmlElement("TOURNAMENT_ID")]
		public string TournamentId { get; set; }

    /// <summary>
		/// Gets or sets the total racers in this event.
		/// </summary>
		[XmlElement("TOTAL_RACERS")]
		public int TotalRacers { get; set; }

		/// <summary>
		/// Gets or sets the total laps in this event
		/// </summary>
		[XmlElement("TOTAL_LAPS")]
		public int TotalLaps { get; set; }

		/// <summary>
		/// Gets or sets the type.
		/// </summary>
		/// <value>The type.</value>
		[XmlElement("EVENT_TYPE")]
		public int Type { get; set; }

		/// <summary>
		/// Gets or sets the track code.
		/// </summary>
		/// <value>The track code.</value>
		[XmlElement("TRACK_CODE")]
		public string TrackCode { get; set; }
    
		/// <summary>
		/// Gets or sets the track asset path.
		/// </summary>
		/// <value>The track asset path.</value>
		[XmlElement("TRACK_ASSET")]
		public string TrackAssetPath { get; set; }

    /// <summary>
		/// Gets or sets the event pickups.
		/// </summary>
		/// <value>The event pickups.</value>
		[XmlArray("PICKUPS")]
		[XmlArrayItem("PICKUP_TYPE")]
		public int[] EventPickups { get; set; }

		/// <summary>
		/// Gets or sets the time limit of this event.
		/// </summary>
		/// <value>The time limit.</value>
		[XmlElement("TIME_LIMIT")]
		public int TimeLimit { get; set; }

		/// <summary>
		/// Checkpoint times when the event is a hardcore event.
		/// </summary>
		/// <value>The checkpoint times.</value>
		[XmlArray("CHECKPOINT_TIMES")]
		[XmlArrayItem("CHECKPOINT_TIME")]
		public float[] CheckpointTimes { get; set; }

		/// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="DeserializableTournamentEventData"/>.
    /// </summary>
    /// <returns>A <see cref="System.String"/> that represents the current <see cref="DeserializableTournamentEventData"/>.</returns>
    public override string ToString()
    {
      // EventPickups and CheckpointTimes print as array type names, not their values.
      return string.Format("[DeserializableTournamentEventData: TournamentId={0}, TotalRacers={1}, TotalLaps={2}, Type={3}, TrackCode={4}, TrackAssetPath={5}, EventPickups={6}, TimeLimit={7}, CheckpointTimes={8}]", TournamentId, TotalRacers, TotalLaps, Type, TrackCode, TrackAssetPath, EventPickups, TimeLimit, CheckpointTimes);
    }
  }
}
