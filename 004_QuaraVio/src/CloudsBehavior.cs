/*
 * Fades a serialized set of cloud objects by lowering each renderer's material alpha a little
 * every frame. Fading runs while the public startFade flag is set and the object is active in the
 * hierarchy, or while the B key is held. The component subscribes to the map-point success event
 * in Awake and removes that subscription in OnDestroy.
 */
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.Core.Map;
using QuaraVio.Core.Map.Events;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Controllers;

public class CloudsBehavior : MonoBehaviour 
{
	public bool startFade;
	
	[SerializeField]
	GameObject[] clouds;
	Vector3[] moveDirections;
	
	[SerializeField]
	float fadeSpeed = 5f;
	
	
	void CalculateDirections()
	{
		if(clouds.Length > 0)
		{
			moveDirections = new Vector3[clouds.Length];
			
			for (int i = 0; i < clouds.Length; i++) 
			{
				moveDirections[i] = clouds[i].transform.parent.position-clouds[i].transform.position;
			}
		}
	}
	
	void MoveClouds()
	{
		if(clouds.Length > 0)
		{
			for (int i = 0; i < clouds.Length; i++) 
			{
				Transform cloud = clouds[i].transform;
				
				Vector3 translatePos = new Vector3(Random.Range(-10f,10f),0f,Random.Range(-10f,10f));
				
				cloud.Translate(translatePos* Time.deltaTime, Space.World);
			}
		}
	}
	
	void VanishClouds()
	{
		if(clouds.Length > 0)
		{
			for (int i = 0; i < clouds.Length; i++) 
			{
				if(clouds[i] != null)
				{
					// Fading Clouds
					Color cloudColor = clouds[i].GetComponent<Renderer>().material.color;
					Color newCloudColor = new Color(cloudColor.r, clouds[i].GetComponent<Renderer>().material.color.g, clouds[i].GetComponent<Renderer>().material.color.b, clouds[i].GetComponent<Renderer>().material.color.a);
					
					// Alpha moves Time.deltaTime * fadeSpeed of the way to zero. At alpha 1,
					// fadeSpeed 5 and a 0.02 s frame, t is 0.1 and alpha becomes 0.9, so it only
					// reaches zero once t reaches 1.
					newCloudColor.a =  Mathf.Lerp(newCloudColor.a, 0, Time.deltaTime * fadeSpeed);
					clouds[i].GetComponent<Renderer>().material.color = newCloudColor;
				}
				else
				{
					// Null entries are skipped and logged again on every call.
					Debug.LogWarning("WARNING: cloud at " +i+" is null");
				}
			}
		}
	}
	
	
	
	void OnMapPointSuccess(MapPoint point)
	{
	}
	
	// Update is called once per frame
	void Update () {
		
		if (Input.GetKey(KeyCode.B))
			VanishClouds ();
		
		// This check is independent of the B key check, so both can fade in the same frame.
		if(startFade && gameObject.activeInHierarchy)
		{
			VanishClouds();
		}
	}
	
	void Awake()
	{
		C2gs.EventAggregator.GetEvent<MapPointSuccessEvent>().Subscribe(OnMapPointSuccess);
	}
	
	void OnDestroy()
	{
		C2gs.EventAggregator.GetEvent<MapPointSuccessEvent>().Unsubscribe(OnMapPointSuccess);
	}
}
