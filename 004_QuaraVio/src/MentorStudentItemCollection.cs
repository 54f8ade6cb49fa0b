/// <summary>
/// Holds an inspector-editable array of mentor or student entries and answers index-based queries
/// about them. Every getter goes through GetItemAtIndex and falls back to a default when it finds
/// no entry: an empty string, false or null. SetItemFSMObjectAtIndex is the only method that
/// changes an entry after load, and it fills in the entry's PlayMakerFSM reference.
/// </summary>
public class MentorStudentItemCollection : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Marked serializable so Unity can store and edit each entry inside the parent's list array.
    /// </summary>
    [System.Serializable]
	public class MentorStudentItemSource
	{
		[UnityEngine.SerializeField]
		private string userName;
		public string UserName { get { return this.userName; } set { this.userName = value; } }

		[UnityEngine.SerializeField]
		private string userLevel;
		public string UserLevel { get { return this.userLevel; } set { this.userLevel = value; } }

		[UnityEngine.SerializeField]
		private bool isMentor = false;
		public bool IsMentor { get { return this.isMentor; } set { this.isMentor = value; } }
        
		[UnityEngine.SerializeField]
		private bool sentRequest = false;
		public bool SentRequest { get { return this.sentRequest; } set { this.sentRequest = value; } }

		[UnityEngine.SerializeField]
		private UnityEngine.Texture picture;
		public UnityEngine.Texture Picture { get { return this.picture; } set { this.picture = value; } }

		/// <summary>
		/// Left for SetItemFSMObjectAtIndex to fill in at runtime.
		/// </summary>
		[UnityEngine.SerializeField]
		private PlayMakerFSM itemFSM;
		public PlayMakerFSM ItemFSM { get { return this.itemFSM; } set { this.itemFSM = value; } }

	}

	[UnityEngine.SerializeField]
	private MentorStudentItemSource[] list;
	public MentorStudentItemSource[] List { get { return this.list; } set { this.list = value; } }

	public int Count
	{
		get
		{
			// Returns -1 rather than 0 when no list exists, so callers can tell a missing list
			// from an empty one.
			int count = -1;

			if (this.list != null)
			{
				count = this.list.Length;
			}

			return count;
		}
	}

	public MentorStudentItemSource GetItemAtIndex(int index)
	{
		MentorStudentItemSource t = null;

		// Any index at or past Count gives null; for example, with three entries, index 3 returns
		// null instead of throwing.
		if (this.list != null && index < this.Count)
		{
			t = this.list[index];
		}

		return t;
	}
	
	public string GetUserNameAtIndex(int index)
	{
		// The empty string applies only when no entry is found; an entry whose UserName is null
		// still returns null.
		string result = string.Empty;

		MentorStudentItemSource item = this.GetItemAtIndex(index);

		if (item != null)
		{
			result = item.UserName;
		}

		return result;
	}

	public string GetUserLevelAtIndex(int index)
	{
		string result = string.Empty;

		MentorStudentItemSource item = this.GetItemAtIndex(index);

		if (item != null)
		{
			result = item.UserLevel;
		}

		return result;
	}

	public bool GetIsMentorAtIndex(int index)
	{
		bool result = false;

		MentorStudentItemSource item = this.GetItemAtIndex(index);

		if (item != null)
		{
			result = item.IsMentor;
		}

		return result;
	}

    public bool GetSentRequestAtIndex(int index)
    {
        bool result = false;
        
        MentorStudentItemSource item = this.GetItemAtIndex(index);
        
        if (item != null)
        {
            result = item.SentRequest;
        }
        
        return result;
    }

	public UnityEngine.Texture GetPictureAtIndex(int index)
	{
		MentorStudentItemSource item = this.GetItemAtIndex(index);

		return item != null ? item.Picture : null;
	}

	public void SetItemFSMObjectAtIndex(UnityEngine.Object itemFSM, int index)
	{
		MentorStudentItemSource item = this.GetItemAtIndex(index);

		if (item != null)
		{
			// The as cast stores null when the object is not a PlayMakerFSM, which clears the
			// reference instead of throwing.
			item.ItemFSM = itemFSM as PlayMakerFSM;
		}
	}
}
