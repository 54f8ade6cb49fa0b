/*
 * Holds one gear's tuning values for Unity serialization: torque, speed bounds, shift points,
 * clutch delay, RPM damping and RPM time. The setters clamp torque to 0–2000, max speed to 0–120
 * and both shift values to 0–1, and store the other values as given.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Model
{
	[Serializable]
	public class VehicleGear
	{
		/**
		 * Constans
		 * */
		public const float MIN_TORQUE = 0.0f;
		public const float MIN_SPEED = 0.0f;

		public const float MAX_TORQUE = 2000f;
		public const float MAX_SPEED = 120f;


		/**
		 * Data fields
		 * */
		[SerializeField]
		private float clutchDelay;
		[SerializeField]
		private float decelerationRPMDamp;
		[SerializeField]
		private float torque;
		[SerializeField]
		private float maxSpeed;
		[SerializeField]
		private float minSpeed;
		[SerializeField]
		private float upShiftRPM;
		[SerializeField]
		private float downShiftRPM;
		[SerializeField]
		private float rpmTime;


		/**
		 * Getters and setters
		 * */
		public float Torque {
			get {
				return torque;
			}
			set {
				// Mathf.Clamp stores 2500 as 2000 and -5 as 0; a value Unity deserializes straight
				// into the field is not clamped.
				torque = Mathf.Clamp(value, MIN_TORQUE, MAX_TORQUE);
			}
		}

		public float ClutchDelay {
			get {
				return clutchDelay;
			}
			set {
				clutchDelay = value;
			}
		}

		public float DecelerationRPMDamp {
			get {
				return decelerationRPMDamp;
			}
			set {
				decelerationRPMDamp = value;
			}
		}

		public float MaxSpeed {
			get {
				return maxSpeed;
			}
			set	 {
				maxSpeed = Mathf.Clamp(value, MIN_SPEED, MAX_SPEED);
			}
		}

		public float MinSpeed {
			get {
				return minSpeed;
			}
			set {
				// Not clamped, unlike MaxSpeed, so nothing keeps it at or below MaxSpeed.
				minSpeed = value;
			}
		}

		public float UpShiftRPM {
			get {
				return upShiftRPM;
			}
			set {
				// Kept as a 0–1 value; 1.3 is stored as 1 and -0.1 as 0.
				upShiftRPM = Mathf.Clamp(value, 0f, 1f);
			}
		}

		public float DownShiftRPM {
			get {
				return downShiftRPM;
			}
			set {
				downShiftRPM = Mathf.Clamp(value, 0f, 1f);
			}
		}

		public float RpmTime {
			get {
				return rpmTime;
			}
			set {
				rpmTime = value;
			}
		}

		public VehicleGear()
		{

		}
	}
}
