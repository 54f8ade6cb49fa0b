/*
 * Holds an inspector-filled array of achievement item records and exposes each field through an
 * index-based getter. The nested serializable class is one record. Its FSM reference is a private
 * field, which Unity does not serialize, so it is set at run time through SetItemFSM. Every getter
 * indexes the array directly, so an index outside 0 to AchivmentCont minus 1 throws
 * IndexOutOfRangeException.
 */
using System;
using UnityEngine;

using QuaraVio.Core; using QuaraVio.Contracts.Trace;

public class AchivmentItem : MonoBehaviour 
{
    #region ATTRIBUTES
       [Serializable]
        public class AchivmentsItemList
        {
            public string achivmentName;
            public string id;
            public Texture icon;
            public string description;
            public int progress;
            public int currentLevel;
            /// <summary>
            /// Kept as text, the same form as the Reward string in the item FSM.
            /// </summary>
            public string reward;
            public bool isSoftCurrency;
            public bool isHardCurrency;
            public bool isStoreItem;
		public string currentMissionId;
		public int achievementIndex;
		public float progressPercentage;
		public string progressString;
		public bool isComplete;
		public int achievementLevels;
		public bool isHide;
            private PlayMakerFSM itemFSM;

            public PlayMakerFSM ItemFSM
            {
                get
                {
                    return itemFSM;
                }
                set
                {
                    itemFSM = value;
                }
            }
        }

        /// <summary>
        /// Filled in the inspector; AchivmentCont reports its length, and every getter indexes into
        /// it.
        /// </summary>
        public AchivmentItem.AchivmentsItemList[] achivmentsList;
  	AchivmentsPanelIntegration achivmentIntegration;
	
    #endregion /ATTRIBUTES
	#region PROPERTIES
		/// <summary>
		/// Resolves again on every read rather than reusing the cached field, and sets the field to
		/// null whenever Quavarel cannot resolve the type.
		/// </summary>
		public AchivmentsPanelIntegration AchivmentIntegration
		{
			get
			{
				if (Quavarel.CanResolve<AchivmentsPanelIntegration>())
				{
					achivmentIntegration = Quavarel.Resolve<AchivmentsPanelIntegration>();
				}
				else
				{
					achivmentIntegration = null;
				}
				return achivmentIntegration;
			}
		}

	public int AchivmentCont
	{
		get
		{
			return achivmentsList.Length;
		}
	}
	#endregion /PROPERTIES

	public string GetAchivmentNameAt(int index)
	{
		return achivmentsList [index].achivmentName;
	}

	public string GetAchivmentIdAt(int index)
	{
		return achivmentsList [index].id;
	}

	public Texture GetAchivmentIconAt(int index)
	{
		return achivmentsList [index].icon;
	}

	public string GetAchivmentDescroptionAt(int index)
	{
		return achivmentsList [index].description;
	}

	public int GetAchivmentProgressAt(int index)
	{
		return achivmentsList [index].progress;
	}

	public int GetCurrentLevelAt(int index)
	{
		return achivmentsList [index].currentLevel;
	}

    /// <summary>
    /// Casts the argument to PlayMakerFSM: another object type throws InvalidCastException, and
    /// null is stored as null.
    /// </summary>
    public void SetItemFSM(int index, UnityEngine.Object fsm)
    {
        achivmentsList[index].ItemFSM = (PlayMakerFSM)fsm;
    }

    public string GetRewardAt(int index)
    {
        return achivmentsList[index].reward;
    }

    public bool GetIsSoftCurrencyAt(int index)
    {
        return achivmentsList[index].isSoftCurrency;
    }

    public bool GetIsHardCurrencyAt(int index)
    {
        return achivmentsList[index].isHardCurrency;
    }

    public bool GetIsStoreItemAT(int index)
    {
        return achivmentsList[index].isStoreItem;
	}

	public string GetCurrentMissionId(int index)
	{
		return achivmentsList[index].currentMissionId;
	}

	public int GetAchievementIndexAt(int index)
	{
		return achivmentsList[index].achievementIndex;
	}

	public float GetProgressPercentageAt(int index)
	{
		return achivmentsList[index].progressPercentage;
	}

	public string GetProgressStringAt(int index)
	{
		return achivmentsList[index].progressString;
	}

	public bool GetIsCompleteAt(int index)
	{
		return achivmentsList[index].isComplete;
	}

	public int GetAchievementLevelsAt(int index)
	{
		return achivmentsList[index].achievementLevels;
	}

	/// <summary>
	/// Returns the inspector flag for the record.
	/// </summary>
	public bool GetIsHideAt(int index)
	{
		return achivmentsList[index].isHide;
	}
	
	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
