/*
 * Holds the rows of a race results table as display-ready strings and exposes each field through
 * index-based getters, with RacersCount giving the valid index range. When clearOnAwake is set,
 * Awake empties the array so rows entered in the inspector are dropped. RaceResultsIntegration
 * replaces the whole array on each refresh.
 */
using UnityEngine;

public class RaceResultList : MonoBehaviour {
    
    [System.Serializable]
    public class RaceResultListItem {
        public string playerName;
        public string score;
        public string cylinders;
        public bool isPlayerVehicle;
        public string time;
        public string position;
        public bool isScoredEvent;
        public Texture profilePicture;
        public string racerID;
        private PlayMakerFSM itemFSM;
        public PlayMakerFSM ItemFSM {
            get { return itemFSM; }
            set { itemFSM = value; }
        }
    }
    
    public RaceResultListItem[] resultItemList;
    public bool clearOnAwake = true;
    
    void Awake()
    {
        // With clearOnAwake false, any serialized rows stay until the array is replaced.
        if (clearOnAwake)
            resultItemList = new RaceResultListItem[0];
    }
    
    public int RacersCount
    {
        get
        {
            return resultItemList.Length;
        }
    }
    
    /// <summary>
    /// These getters do no bounds check, so an index outside 0 to RacersCount - 1 throws
    /// IndexOutOfRangeException.
    /// </summary>
    public string GetPlayerNameAt(int index)
    {
        return resultItemList[index].playerName;
    }

    public string GetPlayerScoreAt(int index)
    {
        return resultItemList[index].score;
    }


    public string GetPlayerCcAt(int index)
    {
        return resultItemList[index].cylinders;
    }

    public string GetPlayerTimeAt(int index)
    {
        return resultItemList[index].time;
    }
    public string GetPlayerPositionAt(int index)
    {
        return resultItemList[index].position;
    }

    /// <summary>
    /// The cast throws InvalidCastException when the object is not a PlayMakerFSM, while a null
    /// reference is stored as null.
    /// </summary>
    public void SetItemFSM(int index, Object fsm) {
        resultItemList[index].ItemFSM = (PlayMakerFSM)fsm;
    }

    public Texture GetPlayerPictureAt(int index) {
        return resultItemList[index].profilePicture;
    }

    public bool GetIsScoredEventAt(int index) {
        return resultItemList[index].isScoredEvent;
    }

    public string GetRacerIdAt(int index) {
        return resultItemList[index].racerID;
    }

    void Start() {}

    void Update() {}
}
