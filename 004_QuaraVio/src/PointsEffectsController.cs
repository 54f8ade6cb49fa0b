/*
 * Shows a particle burst and, optionally, a pooled text label where points were awarded. It
 * listens for PointsAwardedEvent and turns the event's viewport position into a world position
 * through the UI camera.
 */
using QuaraVio.Core;
using QuaraVio.Core.EventAggregator.Events;
using QuaraVio.Core.PreAllocatedObjects;
using QuaraVio.NitroChimpWTCore.Model;
using System.Collections;
using UnityEngine;


public class PointsEffectsController : MonoBehaviour {

	public ParticleSystem particleEffect;

	public PreAllocatedObjectManager labelPool;

	public Camera uiCamera;

	private IEnumerator Start()
	{
		C2gs.EventAggregator.GetEvent<PointsAwardedEvent>().Subscribe(OnPointsAwarded);
		
		yield return null;

		labelPool.transform.localScale = Vector3.one;
	}

	private void OnDestroy()
	{
		C2gs.EventAggregator.GetEvent<PointsAwardedEvent>().Unsubscribe(OnPointsAwarded);
	}
	
	/// <summary>
	/// A label appears only when showPoints is set; otherwise the empty message makes
	/// ShowPointsEffect skip the label.
	/// </summary>
	private void OnPointsAwarded(PointsAwardedEventArguments args)
	{
		string message = string.Empty;

		if(args.showPoints)
		{
			message = args.points.ToString();
		}
			
		ShowPointsEffect(args.sourceViewportPosition, message, args.emissionQuantity);
	}

	/// <summary>
	/// Keeps this object's depth, so the effect stays on its own plane. A zero or negative amount,
	/// including the default -1, plays the system normally; a positive amount emits exactly that
	/// many particles.
	/// </summary>
	public void ShowPointsEffect(Vector3 viewPortPosition, string labelMessage, int emissionAmount = -1)
	{
		Vector3 worldPos = uiCamera.ViewportToWorldPoint(viewPortPosition);
		worldPos.z = this.transform.position.z;
		particleEffect.transform.position = worldPos;

		if(emissionAmount <= 0)
		{
			particleEffect.Play();
		}
		else
		{
			particleEffect.Emit(emissionAmount);
		}

		if(labelMessage != string.Empty)
		{
			// The pooled object's payload is cast to PointsLabelController, so entry 0 of the pool
			// must carry one.
			PreAllocatedObject pooledLabel = labelPool.GetPreallocatedObject(0);
			pooledLabel.MyTransform.position = worldPos;
			
			PointsLabelController labelController = (PointsLabelController) pooledLabel.dataPayload;
			labelController.label.text =labelMessage;
		}
	}
}
