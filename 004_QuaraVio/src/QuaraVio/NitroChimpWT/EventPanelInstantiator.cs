/*
 * Creates one instance of the assigned pre-event window prefab when the object starts and parents
 * it under this object's transform. The public property replaces the prefab, which only affects
 * the result if it is set before Start runs.
 */
using System;
using UnityEngine;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Core;
using Object = UnityEngine.Object;

namespace QuaraVio.NitroChimpWT
{
	public class EventPanelInstantiator : MonoBehaviour
	{
		#region Serialized properties
		[SerializeField]
		GameObject preEventWindow;
		
		[SerializeField]
		Vector3 positionOffSet = new Vector3();
		
		#endregion
		
		#region Accessed Properties
		
		public GameObject PreEventWindow
		{
			get
			{
				return preEventWindow;
			}
			set
			{
				preEventWindow = value;
			}
		}
		
		#endregion
		
		#region MonoBehaviour Methods
		
		// Use this for initialization
		void Start () 
		{
			GameObject eventPanelInstance = null;
			
			if(PreEventWindow != null)
			{
				eventPanelInstance =  Object.Instantiate (PreEventWindow) as GameObject;
				// Assigning transform.parent keeps the instance's world position rather than its
				// local one.
				eventPanelInstance.transform.parent = this.transform;
				
			}
		}
		
		// Update is called once per frame
		void Update () 
		{
		}
		#endregion
	}
}
