using UnityEngine;
using QuaraVio.Core;
using QuaraVio.Core.PreAllocatedObjects;

namespace QuaraVio.Core.PreAllocatedObjects {
    [AddComponentMenu("C2/PreAllocatedObjects/RecycleThisTimed")]
    public class RecycleThisTimed : MonoBehaviour {
		// how long the object will be alive for
		public float recycleTime = 5f;
		
		// internal reference to the pao script
		private PreAllocatedObject preAllocatedObjectController;
		
		/// <summary>
		/// The controller is looked up once and may be missing; RecycleObject then does nothing.
		/// </summary>
		void Awake() {
			preAllocatedObjectController = GetComponent<PreAllocatedObject>();
		}
		
		void ObjectSpawnMessage() {
			// Each spawn schedules its own recycle recycleTime seconds later.
			Invoke("RecycleObject", recycleTime);
		}
		
		void RecycleObject() {
			if(preAllocatedObjectController) {
				preAllocatedObjectController.RecycleObject();	
			}
		}
    }
}
