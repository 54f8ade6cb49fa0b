/*
 * Registers itself as the Quavarel singleton for its lifetime and forwards UI display and
 * mentor-status queries to a serialized MentorStudentIntegration. It does nothing, or returns
 * false, when none is assigned.
 */
using HutongGames.PlayMaker;
using QuaraVio.Core;

namespace QuaraVio.NitroChimpWT
{
	public class MentorStudentView : UnityEngine.MonoBehaviour
	{
		[UnityEngine.SerializeField]
		private MentorStudentIntegration mentorStudentIntegration;
		
		public void ShowUI()
		{
			if (mentorStudentIntegration != null)
			{
				mentorStudentIntegration.ShowUI();
			}
		}

		public bool UserIsMentor
		{
			get
			{
				return mentorStudentIntegration != null ? mentorStudentIntegration.UpdateMentorLevelStat() : false;
			}
		}
		
		private void Start()
		{
			Quavarel.RegisterSingleton(this);
		}
		
		private void OnDestroy()
		{
			Quavarel.UnregisterSingleton<MentorStudentView>();
		}
	}
}
