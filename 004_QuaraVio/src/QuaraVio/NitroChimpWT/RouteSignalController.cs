/*
 * Holds the numbers and flags shown on a map route sign for UI binding. Most setters raise
 * OnPropertyChanged so bound views refresh, and NewEventsAvailable is read through from the
 * assigned MapPointTouch.
 */
using UnityEngine;
using QuaraVio.NitroChimpWT.Map;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Controllers;

namespace QuaraVio.NitroChimpWT
{
	public class RouteSignalController : BaseBehaviour
	{
		private MapPointTouch mapPointTouch;
		public MapPointTouch MapPointTouchController {
			get {
				return mapPointTouch;
			}	
			set {
				mapPointTouch = value;
			}
		}
		//These fields will be served to the text localization.

		private int eventNumber;
		/// <summary>
		/// EventNumber, ZoneNumber and UnPlayedEventsCount raise no change notification when set.
		/// </summary>
		public int EventNumber
		{
			get{
				return eventNumber;
			}
			set{
				eventNumber = value;
			}
		}
		
		private int zoneNumber;
		public int ZoneNumber
		{
			get{
				return zoneNumber;
			}
			set{
				zoneNumber = value;
			}
		}
		private int newEvents;
		public int NewEvents
		{
			get{
				return newEvents;
			}
			// Notifies NewEventsAvailable rather than NewEvents, so views bound to the derived
			// flag re-read it.
			set{
				newEvents = value;
				OnPropertyChanged("NewEventsAvailable");
			}
		}
		
		/// <summary>
		/// False when no MapPointTouch is assigned or it has been destroyed.
		/// </summary>
		public bool NewEventsAvailable
		{
			get{
				return MapPointTouchController && MapPointTouchController.NewEventsAvailable;
			}
		}

		private bool enableSignal;

		public bool EnableSignal
		{
			get{
				return enableSignal;
			}
			set{
				enableSignal = value;
				OnPropertyChanged("EnableSignal");
			}
		}

		private bool newEventsAvailable;
		
		private bool allEventsOnGold;
		public bool AllEventsOnGold
		{
			get{
				return allEventsOnGold;
			}
			set{
				allEventsOnGold = value;
				OnPropertyChanged("AllEventsOnGold");
			}
		}

		private int cupsWonOnEvent;

		private int unPlayedEventsCount;

		public int UnPlayedEventsCount {
			get {
				return unPlayedEventsCount;
			}
			set {
				unPlayedEventsCount = value;
			}
		}

		private int totalEventCups;
		public int TotalEventCups
		{
			get{
				return totalEventCups;
			}
			set{
				totalEventCups = value;
				OnPropertyChanged("TotalEventCups");
			}
		}

		public int CupsWonOnEvent
		{
			get{
				return cupsWonOnEvent;
			}
			set{
				cupsWonOnEvent = value;
				OnPropertyChanged("CupsWonOnEvent");
			}
		}

		/// <summary>
		/// Lets callers refresh the derived flag after the MapPointTouch state changes without
		/// NewEvents being set.
		/// </summary>
		public void RefreshNewEventsAvailableBinding()
		{
			OnPropertyChanged("NewEventsAvailable");
		}
				

	}
}
