/*
 * Drives a cape from the nearest Motorcycle on this object or its ancestors: each frame it passes
 * the bike's speed to the Animator and tilts the cape's local x angle toward 22 degrees below
 * speed 10, else 0.
 */
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

public class CapeAnimation : MonoBehaviour
{
	private Animator animator;
	private Transform myTransform;
	private Motorcycle moto;
	
	private Quaternion originalRotation;
	
	private float capeRotation;
	
	
	
	void Awake()
	{
		myTransform = this.transform;
		animator = this.GetComponent<Animator>();
	}
	
	void Start()
	{
		Transform temp = this.myTransform;
		
		while (temp != null)
		{
			moto = temp.GetComponent<Motorcycle>();
			if (moto != null)
				break;
			else
				temp = temp.parent;
		}
		
	}
	
	void Update()
	{
		if (moto == null)
			return;
		
		animator.SetFloat("speed", moto.CurrentSpeed);
		
		if (moto.CurrentSpeed < 10)
		{
			capeRotation = 22;
		}
		else
		{
			capeRotation = 0;
		}
		
		if (capeRotation != myTransform.localRotation.eulerAngles.x)
		{
			// Moves at most 20 degrees per second toward the target angle.
			Vector3 tempVec = Vector3.MoveTowards(
				myTransform.localRotation.eulerAngles,
				new Vector3(capeRotation, 0, 0),
				Time.deltaTime * 20);
			
			myTransform.localRotation = Quaternion.Euler(tempVec);
		}
	}
}
