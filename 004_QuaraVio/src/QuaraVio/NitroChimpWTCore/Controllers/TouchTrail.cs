/*
 * Keeps a fixed pool of trail objects that follow touches on a UI camera and registers itself as
 * the ITouchTrail singleton. BeginTrail moves a trail from the inactive queue to the active list
 * and returns its Transform hash code as a handle. UpdateTrailPosition moves the active trail with
 * that handle, and StopTrail hides it and queues it again. When the pool is used up, BeginTrail
 * returns 0, and the other two methods ignore that handle.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;
using System.Collections.Generic;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
	[AddComponentMenu("NitroChimpWT/UI/Touch trail")]
    public class TouchTrail : BaseBehaviour, ITouchTrail
    {
		#region Fields

		[SerializeField]
		private Camera cameraUI;

		[SerializeField]
		private List<GameObject> trailPool;

		private List<Transform> activeTransforms;
		private Queue<Transform> inactiveTransforms;

		#endregion

		#region ITouchTrail implementation

		public int BeginTrail()
		{
			int hashTrail = 0;
			if(inactiveTransforms != null && inactiveTransforms.Count > 0)
			{
				var trail = inactiveTransforms.Dequeue();
				if(trail != null)
				{
					// The Transform's hash code is the handle callers must pass back to
					// UpdateTrailPosition and StopTrail.
					hashTrail = trail.GetHashCode();
					activeTransforms.Add(trail);
					trail.gameObject.SetActive(true);
				}
			}

			return hashTrail;
		}
		
		public void StopTrail(int idTrail)
		{
			if(activeTransforms != null && inactiveTransforms != null && idTrail != 0)
			{
				for (int i = 0; i < activeTransforms.Count; i++)
				{
					if(activeTransforms[i] != null && activeTransforms[i].GetHashCode() == idTrail)
					{
						activeTransforms[i].gameObject.SetActive(false);
						inactiveTransforms.Enqueue(activeTransforms[i]);
						// Removing while iterating is followed by break, so the loop index is not
						// used after the list shifts.
						activeTransforms.Remove(activeTransforms[i]);
						break;
					}
				}
			}
		}

		public void UpdateTrailPosition (int idTrail, Vector2 newPosition)
		{
			// While the game is paused, positions are not updated, so trails stay where they were.
			if(cameraUI != null && !PauseGame.IsGamePaused && activeTransforms != null && idTrail != 0)
			{
				for (int i = 0; i < activeTransforms.Count; i++)
				{
					if(activeTransforms[i] != null && activeTransforms[i].GetHashCode() == idTrail)
					{
						// The trail's current z is passed as the depth for ScreenToWorldPoint, so
						// the trail keeps its distance from the UI camera.
						activeTransforms[i].position =
							cameraUI.ScreenToWorldPoint(new Vector3(newPosition.x, newPosition.y, activeTransforms[i].position.z));
						break;
					}
				}
			}
		}

		#endregion

		#region Unity methods

		protected override void Awake()
		{
			base.Awake();

			activeTransforms = new List<Transform>();
			inactiveTransforms = new Queue<Transform>();
			// Registered before the queue is filled, so other code can resolve ITouchTrail as soon
			// as Awake runs.
			Quavarel.RegisterSingleton<ITouchTrail>(this);

			FillQueueAllTrails();
		}

		#endregion

		#region Class methods

		protected void FillQueueAllTrails()
		{
			if(trailPool != null)
			{
				for (int i = 0; i < trailPool.Count; i++)
				{
					if(trailPool[i] != null)
					{					
						trailPool[i].SetActive(false);
						inactiveTransforms.Enqueue(trailPool[i].GetComponent<Transform>());
					}	
				}
			}
		}

		#endregion

        protected override void OnDestroy()
        {
            if (!IsDisposed)
            {
                // Unregisters only when not already disposed, which matches the dispose guard used
                // in the other OnDestroy overrides.
                Quavarel.UnregisterSingleton<ITouchTrail>();
            }
            base.OnDestroy();
        }

		private void Reset()
		{
			if(MyGameObject != null)
			{				
				MyGameObject.layer = 12;
			}
		}
	}
}
