/*
 * Holds an array of racer entries and reads them by position. Each entry carries a name, a
 * cylinders string, a picture, an id and a PlayMakerFSM reference. When clearOnAwake is set, Awake
 * replaces any entries set in the inspector with an empty array, so the list starts from zero
 * entries at runtime.
 */
using UnityEngine;

public class RacersList : MonoBehaviour
{
    [System.Serializable]
    public class RacersListItem
    {
        public string racerName;
        public string cylinders;
        public Texture profilePicture;
        public string racerID;

        PlayMakerFSM itemFSM;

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

    public RacersListItem[] racersListItem;
    public bool clearOnAwake = true;

    void Awake()
    {
        if (clearOnAwake)
        {
            // RacersCount reads 0 after this, and every index getter throws until the array is
            // assigned again.
            racersListItem = new RacersListItem[0];
        }
    }

    public int RacersCount
    {
        get
        {
            return racersListItem.Length;
        }
    }

    public string GetPlayerNameAt(int index)
    {
        return racersListItem[index].racerName;
    }

    public string GetPlayerCcAt(int index)
    {
        return racersListItem[index].cylinders;
    }

    /// <summary>
    /// The cast throws InvalidCastException when the object is not a PlayMakerFSM, and an index
    /// outside the array throws as well.
    /// </summary>
    public void SetItemFSM(int index, Object fsm)
    {
        racersListItem[index].ItemFSM = (PlayMakerFSM)fsm;
    }

    public Texture GetPlayerPictureAt(int index)
    {
        return racersListItem[index].profilePicture;
    }

    public string GetRacerIdAt(int index)
    {
        return racersListItem[index].racerID;
    }

    void Start()
    {
    }

    void Update()
    {

    }
}
