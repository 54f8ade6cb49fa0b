/*
 * Holds the list of special tournament entries that the selection screen shows, and returns their
 * fields by index. SpecialTournamentSelectionIntegration.UpdateVariables replaces the whole
 * specialTournametList array on each refresh and fills every field of each entry except
 * thisTournament. Each getter indexes the array directly, so an out-of-range index throws, and so
 * does a null array.
 */
using UnityEngine;

public class SpecialTournamentItem: MonoBehaviour
{
	private SpecialTournamentEventSelectionIntegration eventSelection;
	public SpecialTournamentItemList[] specialTournametList;
	
	/// <summary>
	/// Resolves through Quavarel on every read and overwrites the cached field each time. It
	/// returns null when no instance is registered.
	/// </summary>
	public SpecialTournamentEventSelectionIntegration EventSelection {
		get{
			if(QuaraVio.Core.Quavarel.CanResolve<SpecialTournamentEventSelectionIntegration>())
				eventSelection = QuaraVio.Core.Quavarel.Resolve<SpecialTournamentEventSelectionIntegration>();
			else
				eventSelection = null;
			return eventSelection;
		}
	} 

	/// <summary>
	/// Gives the same value as GetListLenght. Both throw if the array has not been assigned yet.
	/// </summary>
	public int EventsCount
	{
		get
		{
			return specialTournametList.Length;
		}
	}

	[System.Serializable]
	public class SpecialTournamentItemList
	{
		public string tournamentID;
		public string tournamentName;
		public string reward;
		public string softReward;
		public string ccLimit;
		public bool isDaily;
		public bool isPro;
		public bool isRegistered;
		public bool isNew;
		public int pointToUnlockIndex;
		public Texture tournamentPicture;
		public QuaraVio.ObmeZaWTCore.Controllers.TournamentEventAsset thisTournament;
		
		/// <summary>
		/// This field is private and not serialized, so SetItemFSM sets it only at runtime. A
		/// refresh builds new entries, so the reference is lost and must be set again.
		/// </summary>
		private PlayMakerFSM itemFSM;
		
		public PlayMakerFSM ItemFSM {
			get {
				return itemFSM;
			}
			set {
				itemFSM = value;
			}
		}
		
	}
	
	void Awake ()
	{
		
	}
	
	public int GetListLenght()
	{
		return specialTournametList.Length;
	}
	
	public string GetTournametNameAt(int index)
	{
		return specialTournametList [index].tournamentName;
	}
	
	public string GetRewardAt(int index)
	{
		return specialTournametList [index].reward;
	}
	
	public string GetccLimitAt(int index)
	{
		return specialTournametList [index].ccLimit;
	}

	public bool GetisDailyAt(int index)
	{
		return specialTournametList [index].isDaily;
	}

	public bool GetisNewAt(int index)
	{
		return specialTournametList [index].isNew;
	}
	
	public Texture GetTournamentPicture(int index)
	{
		return specialTournametList [index].tournamentPicture;
	}
	
	/// <summary>
	/// An explicit cast, so a non-null object that is not a PlayMakerFSM throws
	/// InvalidCastException.
	/// </summary>
	public void SetItemFSM(int index, Object fsm)
	{
		specialTournametList [index].ItemFSM= ((PlayMakerFSM)fsm);
	}
	
	public string GetTournamentID(int index)
	{
		return specialTournametList [index].tournamentID;
	}

	public bool GetisProAt(int index)
	{
		return specialTournametList [index].isPro;
	}	

	public bool GetisRegistered(int index)
	{
		return specialTournametList [index].isRegistered;
	}	
	
	public string GetsoftReward(int index)
	{
		return specialTournametList [index].softReward;
	}


	// Use this for initialization
	void Start (){	
	}
	
	public void SetCurrentTournamentID ()
	{
	}
	// Update is called once per frame
	void Update ()
	{
	}
}
