/*
 * Keeps an inspector-edited array of tournament special events. Index-based getters return each
 * entry's name, type code and completion flags as plain string, int and bool values. SetItemFSM
 * stores a PlayMakerFSM reference back onto an entry. No index is range-checked, so an index
 * outside the array throws.
 */
using System;
using UnityEngine;
using HutongGames.PlayMaker;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.ObmeZaWT;

public class TournamentSpecialEventItem : MonoBehaviour {
	[Serializable]
	public class TournamentSpecialEventItemList 
	{
		public string eventName;
		public TrackEventType eventType;
		public bool isComplete;
		public bool isCurrent;

		/// <summary>
		/// Private and not marked SerializeField, so Unity does not serialize it; it is only filled
		/// at runtime through ItemFSM or SetItemFSM.
		/// </summary>
		private PlayMakerFSM itemFSM;
		
		public PlayMakerFSM ItemFSM
		{
			get { return this.itemFSM; }
			set { this.itemFSM = value; }
		}
	}

	public TournamentSpecialEventItemList[] tournamentSpecialEventItemList;

	public int EventsCount
	{
		get { return tournamentSpecialEventItemList.Length; }
	}

	public string GetEventNameAt (int index)
	{
		return tournamentSpecialEventItemList[index].eventName;
	}

	/// <summary>
	/// Maps the event type to a fixed code from 1 to 6; for example, TimeAttack gives 3, and any
	/// type not listed returns 0.
	/// </summary>
	public int GetEventTypeAt (int index)
	{
		int ret = 0;
		switch (tournamentSpecialEventItemList[index].eventType)
		{
		case TrackEventType.SpeedCup:
			ret = 1;
			break;
			
		case TrackEventType.HeadToHead:
			ret = 2;
			break;
			
		case TrackEventType.TimeAttack:
			ret = 3;
			break;
			
		case TrackEventType.Elimination:
			ret = 4;
			break;
			
		case TrackEventType.EnduroCross:
			ret = 5;
			break;
			
		case TrackEventType.StyleCup:
			ret = 6;
			break;
		}

		return ret;
	}

	public bool GetCompleteStateAt (int index)
	{
		return tournamentSpecialEventItemList[index].isComplete;
	}

	public bool GetCurrentStateAt (int index)
	{
		return tournamentSpecialEventItemList[index].isCurrent;
	}

	/// <summary>
	/// The cast throws InvalidCastException for an object that is not a PlayMakerFSM, while null is
	/// stored as null.
	/// </summary>
	public void SetItemFSM (int index, UnityEngine.Object fsm)
	{
		tournamentSpecialEventItemList[index].ItemFSM = ((PlayMakerFSM) fsm);
	}

}
