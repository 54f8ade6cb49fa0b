/*
 * Reveals and animates the super races button and keeps the tournament badge refreshed as map
 * events arrive. A success on pointToUnlock arms a flag, and a later CharacterDialogEnd plays the
 * button animation only while that flag is set. A success on any other point clears the flag.
 * Every success also refreshes the tournament selection one frame later. Instance points to the
 * last awakened component and is reset on destroy.
 */
namespace QuaraVio.NitroChimpWT
{
	using Core;
	using Core.Map;
	using Core.Map.Events;
	using NitroChimpWT.Map;
	using NitroChimpWTCore;
	using NitroChimpWTCore.Events;
	using TMPro;
	using System.Collections;
	using UnityEngine;

	public class MapPointSuperRaces : MonoBehaviour
	{
		public MapPoint pointToUnlock;
		public GameObject superRacesBtn;
		/// <summary>
		/// Written by OnMapPointSuccess and read by OnCharacterDialogEnd.
		/// </summary>
		private bool canAnimButton;

		public GameObject badgeGameObject;
		public TextMeshProUGUI badgeText;
		private SuperRacesAnimation superRacesAnimation;
		SpecialTournamentSelectionIntegration tournamentSelection;

		private static MapPointSuperRaces instance;
		public static MapPointSuperRaces Instance
		{
			get { return instance; }
		}

		public bool CanAnimButton
		{
			get { return canAnimButton; }
		}

		public SpecialTournamentSelectionIntegration TournamentSelection
		{
			get
			{
				// Resolved again on every access rather than cached.
				if (Quavarel.CanResolve<SpecialTournamentSelectionIntegration>())
				{
					tournamentSelection = Quavarel.Resolve<SpecialTournamentSelectionIntegration>();
				}
				else
				{
					tournamentSelection = null;
				}
				return tournamentSelection;
			}
		}

		#region MONO BEHAVIOUR ZONE
		private void Awake()
		{
			instance = this;
		}

		private void Start()
		{
			superRacesAnimation = superRacesBtn.GetComponent<SuperRacesAnimation>();
			Quavarel.EventAggregator.GetEvent<MapPointSuccessEvent>().Subscribe(OnMapPointSuccess);
			Quavarel.EventAggregator.GetEvent<CharacterDialogEnd>().Subscribe(OnCharacterDialogEnd);

			// When already unlocked, the button is shown at once without the animation.
			if (NitroMapController.Instance.SuperRacesUnlocked)
			{
				superRacesBtn.SetActive(true);
			}
		}

		private void OnDestroy()
		{
			Quavarel.EventAggregator.GetEvent<MapPointSuccessEvent>().Unsubscribe(OnMapPointSuccess);
			Quavarel.EventAggregator.GetEvent<CharacterDialogEnd>().Unsubscribe(OnCharacterDialogEnd);
			instance = null;
		}
		#endregion

		#region EVENT HANDLERS
		private void OnMapPointSuccess(MapPoint point)
		{
			// The flag is not reset after the animation plays, so each later dialog end replays it
			// until another point succeeds.
			if (point == pointToUnlock)
				canAnimButton = true;
			else
				canAnimButton = false;

			RefreshTournamenBadge();
		}

		private void OnCharacterDialogEnd()
		{
			if (canAnimButton)
			{
				StartCoroutine(AnimButtonCor());
			}
		}

		public void RefreshTournamenBadge()
		{
			StartCoroutine(RefreshBadge());
		}

		private IEnumerator RefreshBadge()
		{
			// Waits one frame before refreshing.
			yield return null;

			if(TournamentSelection != null)
			{
				TournamentSelection.Refresh();
			}
		}

		/// <summary>
		/// Lets the animation be triggered from the inspector's context menu.
		/// </summary>
		[ContextMenu("Test Animation")]
		private void AnimButton()
		{
			StartCoroutine(AnimButtonCor());
		}

		#endregion

		private IEnumerator AnimButtonCor()
		{
			// Waits half a second, then shows the button. The animation component was cached from
			// this button in Start.
			yield return new WaitForSeconds(0.5f);
			superRacesBtn.SetActive(true);
			superRacesAnimation.Play();
		}

		#region PUBLIC METHODS
		public void ShowBadge(int badge)
		{
			badgeGameObject.SetActive(true);
			// The badge count is shown as plain text.
			badgeText.text = badge.ToString();
		}
		#endregion
	}
}
