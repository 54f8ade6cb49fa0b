/*
 * Plays the super races button reveal. Awake hides the button and its background. Play shows both
 * and runs the show animation, and two seconds later clears the background's Fade flag and plays
 * the move animation. After one more second the background is hidden again. ShowText and HideText
 * toggle the text object, and ShowText also calls audio.Play(0).
 */
using QuaraVio.Core;
using QuaraVio.Core.Audio;
using QuaraVio.NitroChimpWT.Map;
using QuaraVio.NitroChimpWTCore;
using System.Collections;
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
	public class SuperRacesAnimation : MonoBehaviour
	{
		public Animator backgroundAnimator;
		private Animator anim;

		public GameObject textObj;
		public AudioManager audio;

		private FingerGestureController fingerGestureController;
		public FingerGestureController FingerGestureController
		{
			get
			{
				if (fingerGestureController == null && Quavarel.CanResolve<FingerGestureController>())
				{
					fingerGestureController = Quavarel.Resolve<FingerGestureController>();
				}

				return fingerGestureController;
			}
		}

		private void Awake()
		{
			backgroundAnimator.gameObject.SetActive(false);
			// The Animator is fetched after hiding, since GetComponent works on inactive objects.
			gameObject.SetActive(false);
			anim = GetComponent<Animator>();
		}

		public void Play()
		{
			if(FingerGestureController != null)
			{
			}

			gameObject.SetActive(true);
			backgroundAnimator.gameObject.SetActive(true);
			anim.Play("SuperRacesShowButton");

			// Started by name, so it can be stopped with StopCoroutine using the same string.
			StartCoroutine("PlayMoveButton");
		}

		private IEnumerator PlayMoveButton()
		{
			yield return new WaitForSeconds(2f);
			backgroundAnimator.SetBool("Fade", false);
			anim.Play("SuperRacesMoveButton");
			yield return new WaitForSeconds(1f);
			backgroundAnimator.gameObject.SetActive(false);
			if (FingerGestureController != null)
			{
			}
		}

		public void ShowText()
		{
			textObj.SetActive(true);
			audio.Play(0);
		}

		public void HideText()
		{
			textObj.SetActive(false);
		}
	}
}
