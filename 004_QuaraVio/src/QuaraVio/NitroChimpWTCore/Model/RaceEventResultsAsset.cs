/*
 * Stores a player's saved results for race events as repository entities. Each event gets one
 * profile holding the racers' results, the player's result, the best score and the medal flags. A
 * collection holds the profiles and finds one by event id. The setters for player result, event id
 * and best score stamp the local time as the modification date, which is kept as a string through
 * the serialization helpers. The other setters leave the date alone.
 */
using UnityEngine;
using QuaraVio.Contracts.Repository;
using QuaraVio.Contracts.Util;
using System;
using System.Collections.Generic;

namespace QuaraVio.NitroChimpWTCore.Model
{
	public class RaceEventProfile : IRepositoryEntityBase
	{
		[SerializeField] protected List<EventRacerResults> racersEventResults;

		[SerializeField] private string id;
		[SerializeField] private string eventId;
		[SerializeField] private int itemVersion;
		[SerializeField] private string modifiedDateString;

		[SerializeField] private EventScore bestScore;
		
		/// <summary>
		/// These fields carry no SerializeField, so a serializer that honours that attribute leaves
		/// them out.
		/// </summary>
		private bool hasBronceMedal;
		private bool hasSilverMedal;
		private bool hasGoldMedal;
		private EventRacerResults playerEventResult;

		public RaceEventProfile ()
		{

		}

		#region IRepositoryEntityBase implementation

		public EventRacerResults PlayerEventResult { 
			// Created on first read if missing. Creating it does not touch the modified date; only
			// the setter does.
			get{ 
				if (playerEventResult == null) {
					playerEventResult = new EventRacerResults ();
				}
				return playerEventResult; 
			} 
			set {
				playerEventResult = value;
				UpdateModifiedTime ();
			}
		}

		public bool HasBronceMedal {
			get { return hasBronceMedal; }
			set { hasBronceMedal = value; }
		}

		public bool HasSilverMedal {
			get { return hasSilverMedal; }
			set { hasSilverMedal = value; }
		}

		public bool HasGoldMedal {
			get { return hasGoldMedal; }
			set { hasGoldMedal = value; }
		}

		public string Id {
			get{ 
				return id; 
			}
			set{
				id = value;
			}
		}

		public int ItemVersion {
			get {
				return itemVersion;
			}
			set { 
				itemVersion = value; 
			}
		}

		public DateTime ModifiedDate {
			get {
				return ModifiedDateString.ParseSerializedStringToDateTime();
			}
			private set {
				ModifiedDateString = value.ConvertToSerializedString();
			}
		}

		public string ModifiedDateString
		{
			get{
				return modifiedDateString;
			}
			set{
				modifiedDateString = value;
			}
		}

		public string EventId { 
			get {
				return eventId;
			} 
			set {
				eventId = value;
				UpdateModifiedTime ();
			}
		}

		public EventScore BestScore {
			get {
				return bestScore;
			}
			set {
				bestScore = value;
				UpdateModifiedTime ();
			}
		}

		public List<EventRacerResults> RacersEventResultsList {
			get { 
				if (racersEventResults == null) {
					racersEventResults = new List<EventRacerResults> ();
				}
				return racersEventResults; 
			}
		}

		public EventRacerResults[] RacersEventResults {
			get {
				// Returns a new array on each call, so changes to it never reach the stored list;
				// use RacersEventResultsList to edit in place. The setter copies the given array
				// into a new list, and a null array throws ArgumentNullException.
				return RacersEventResultsList.ToArray ();
			}
			set{
				racersEventResults = new List<EventRacerResults> (value);
			}
		}

		public static RaceEventProfile DefaultRaceEventProfile ()
		{
			// The object initializer writes the private fields directly, so UpdateModifiedTime is
			// not called and the modified date string stays unset.
			return new RaceEventProfile () {Id = System.Guid.NewGuid ().ToString (), racersEventResults = new List<EventRacerResults> (), playerEventResult = new EventRacerResults ()};
		}

		void UpdateModifiedTime ()
		{
			// DateTime.Now is local time, so stored dates follow the device's time zone.
			ModifiedDate = System.DateTime.Now;
		}

		#endregion
	}

	public class RaceEventResultsCollection<T> : IRepositoryEntityBase where T : RaceEventProfile
	{
		[SerializeField] private string id;
		[SerializeField] private int itemVersion;
		[SerializeField] private string modifiedDateString;
		
		[SerializeField] private List<T> eventProfiles;

		public RaceEventResultsCollection()
		{

		}

		#region IRepositoryEntityBase implementation
		
		public string Id { 
			get{ 
				return id; 
			} 
			set{
				id = value; 
			} 
		}
		
		public int ItemVersion { 
			get{ 
				return itemVersion; 
			} 
			set { 
				itemVersion = value; 
			}
		}
		
		public DateTime ModifiedDate {
			get {
				return ModifiedDateString.ParseSerializedStringToDateTime();
			}
			private set {
				ModifiedDateString = value.ConvertToSerializedString();
			}
		}
		
		public string ModifiedDateString
		{
			get{
				return modifiedDateString;
			}
			set{
				modifiedDateString = value;
			}
		}
		
		#endregion
		
		public List<T> EventProfilesList { 
			get { 
				// Returns the stored list itself, or null when no profiles have been set; unlike
				// in RaceEventProfile, nothing creates the list on demand.
				return eventProfiles;
			}
		}

		public T[] EventProfiles{
			get {
				// eventProfiles must be set first, through the setter or loaded data, because
				// ToArray is called on it directly.
				return eventProfiles.ToArray ();
			}
			set {
				eventProfiles = new List<T>(value);
			}
		}

		public T this [string eventId] {
			get {

				T props = null;
				// A linear scan for the first profile whose EventId equals eventId by ordinal
				// string comparison; a null list or no match returns null.
				for (int i=0; EventProfilesList != null && i<EventProfilesList.Count; i++) {
					T prop = EventProfilesList [i];
					if (prop.EventId == eventId) {
						props = EventProfilesList[i];
						break;
					}
				}
				return props;
			}
		}
		
		public static RaceEventResultsCollection<T> DefaultRaceEventResultsCollection ()
		{
			// The new collection has no id and a null profile list until EventProfiles is
			// assigned.
			return new RaceEventResultsCollection<T> () {  };
		}
	}
}
