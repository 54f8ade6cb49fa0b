/*
 * Collects pickup positions published through the event aggregator and answers which pickup lies
 * next along the z axis. Awake subscribes to PublishTransformEvent, and each published position is
 * appended unsorted. SortList must then run once to sort the positions by z and build a parallel
 * list of z values, which SearchForNextPickup binary-searches. ClearLists empties both lists and
 * resets the sorted flag so a new batch can be collected.
 */
using UnityEngine;
using QuaraVio.Core;
using System.Collections.Generic;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWTCore.Model
{
	[AddComponentMenu("NitroChimpWT/Logic/Pickup Transform Collector")]
	public class PickupTransformCollector : MonoBehaviour
	{
		private bool listSorted;
		#region Fields
		private List<Vector3> pickupTransforms = new List<Vector3>();
		private List<float> pickupZLocations = new List<float>();
		
		#endregion
		
		public void SortList()
		{
			// Runs once per batch. Positions added after sorting are neither sorted nor copied
			// into pickupZLocations until ClearLists resets the flag.
			if (listSorted == false)
			{
				pickupTransforms.Sort(delegate(Vector3 v1, Vector3 v2) { return v1.z.CompareTo(v2.z); });
				for (int counter = 0; counter < pickupTransforms.Count; counter++)
				{
					pickupZLocations.Add(pickupTransforms[counter].z);
				}
				listSorted = true;
			}
		}
		
		public void ClearLists()
		{
			pickupTransforms.Clear();
			pickupZLocations.Clear();
			listSorted = false;
		}
		
		/// <summary>
		/// Uses binary search to find the next element in the list defined by
		/// current z location parameter. If not found, returns an empty vector, Vector3.zero.
		/// </summary>
		/// <returns>The next pickup vector.</returns>
		/// <param name="currentZPos">Current pickup z location.</param>
		public Vector3 SearchForNextPickup(float currentZPos)
		{
			// A negative result is the bitwise complement of the index of the first larger z.
			// Example: z values 10, 20, 30 and currentZPos 15 give -2, complemented to 1, which
			// returns the pickup at 20. currentZPos 35 gives index 3, which is out of range, so
			// Vector3.zero comes back.
			int foundElement = pickupZLocations.BinarySearch(currentZPos);
			Vector3 nextPickupTransform = Vector3.zero;
		
			if (foundElement >= 0)
			{
				
				nextPickupTransform = pickupTransforms[foundElement];
			}
			else 
			{
				foundElement = ~foundElement;
				if (foundElement >= 0 && foundElement < pickupTransforms.Count)
				{
					nextPickupTransform = pickupTransforms[foundElement];
				}
			}
			return nextPickupTransform;
		}
		#region Unity lifecycle
		private void Awake()
		{
			Quavarel.RegisterSingleton<PickupTransformCollector>(this);
			
			// Positions published before this subscription are not collected.
			Quavarel.EventAggregator.GetEvent<PublishTransformEvent>().Subscribe(AddTransformPosition);
		}
		
		private void OnDestroy()
		{
			Quavarel.UnregisterSingleton<PickupTransformCollector>();
		}
		#endregion
		
		#region Private methods
		private void AddTransformPosition(Vector3 position)
		{
			pickupTransforms.Add(position);
		}
		
		private void PrintList()
		{
			for (int counter = 0; counter < pickupTransforms.Count; counter++)
			{
				Quavarel.Log(string.Format("Transform: {0}", pickupTransforms[counter]));
			}
		}
		#endregion
	}
}
