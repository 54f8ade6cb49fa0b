/*
 * Receives push notifications through OneSignal and turns their extra data into state that other
 * code reads later: a gem or coin reward, a video to open with a reward, or per-item store
 * discounts. HandleNotification is registered in Start and only writes public fields and
 * properties; nothing in this class consumes them. Each time the app regains focus, a coroutine
 * waits one second and then asks RewardEffectController to check for push content, so a
 * notification handled during that second is already recorded. The static Instance is set in Awake
 * and cleared in OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;

public class OneSignalController : MonoBehaviour {

		private static OneSignalController instance;

		/// <summary>
		/// Maps item names to discounts, filled from notifications that carry no reward key.
		/// Because it is written through the indexer, a repeated name keeps the latest value.
		/// </summary>
		public Dictionary<string,float> pushDiscounts = new Dictionary<string,float> ();

		public OneSignalController ()
		{
		}

		public static OneSignalController Instance { get {
						return instance;
				}
		}

		// Use this for initialization
		void Start ()
		{

				OneSignal.Init ("ONESIGNAL_APP_ID", "GOOGLE_PROJECT_NUMBER", HandleNotification);



		}

		private static string extraMessage;

		public bool hasPlainReward = false;
		private float rewardValue;

		public RewardEffectController RewardEffectControllerInstance { get { return RewardEffectController.Instance; } }

		public float RewardValue {
				get { return rewardValue; }
				set { 
						Quavarel.Log ("-->> rewad value set " + value);
						rewardValue = value;
				}
		}

		private int rewardType;

		public int RewardType {
				get { return rewardType; }
				set { 
						Quavarel.Log ("-->> rewad type set  " + value);
						rewardType = value;
						
						
						
				}
		}

		public bool openVideo = false;

		public int videoReward;

		private void HandleNotification (string message, Dictionary<string, object> additionalData, bool isActive)
		{
		
				if (additionalData != null) {
					
                        
						// Only the first matching key is used, checked in this order: RewardGems
						// (type 1), RewardCoins (type 2), OpenVideoGems (type 1), OpenVideoCoins
						// (type 2). For example {"RewardCoins": "50"} sets hasPlainReward,
						// RewardValue 50 and RewardType 2. This class never clears the flags set
						// here.
						if (additionalData.ContainsKey ("RewardGems")) {
								Quavarel.Log ("-->> valor del reward " + additionalData ["RewardGems"].ToString ());
                           
								hasPlainReward = true;
								RewardType = 1;
								RewardValue = Convert.ToSingle (additionalData ["RewardGems"]);
				
						} else if (additionalData.ContainsKey ("RewardCoins")) {
								Quavarel.Log ("-->> valor del reward " + additionalData ["RewardCoins"].ToString ());
                       
								hasPlainReward = true;
						
								RewardValue = Convert.ToSingle (additionalData ["RewardCoins"]);
								RewardType = 2;
				
						} else if (additionalData.ContainsKey ("OpenVideoGems")) {
								Quavarel.Log ("-->> open a video with reward" + additionalData ["OpenVideoGems"].ToString ());
								openVideo = true;
								videoReward = Convert.ToInt32 (additionalData ["OpenVideoGems"]);
								RewardType = 1;
				
						} else if (additionalData.ContainsKey ("OpenVideoCoins")) {
								Quavarel.Log ("-->> open a video with reward" + additionalData ["OpenVideoCoins"].ToString ());
								openVideo = true;
								videoReward = Convert.ToInt32 (additionalData ["OpenVideoCoins"]);
								RewardType = 2;
				
						} else {
								// When none of the reward keys is present, every entry is treated
								// as a store item and its value as a discount. A value
								// Convert.ToSingle cannot parse throws and ends the loop.
								foreach (var pair in additionalData) {

										Quavarel.Log ("-->> store item name " + pair.Key + " discount " + pair.Value);
										pushDiscounts [pair.Key] = Convert.ToSingle (pair.Value);
								}
						}
            
				}
		
		}

		void OnApplicationFocus (bool focusStatus)
		{
				if (focusStatus == true) {
                    
						Quavarel.Log ("-->> on focus check for content");
						StartCoroutine (waitForOneSignalEvent ());
				}
		
		}

		IEnumerator waitForOneSignalEvent ()
		{
				yield return new WaitForSeconds(1f);

				CheckPushContent ();
		}
		
		public void CheckPushContent ()
		{
			
				RewardEffectController.Instance.CheckForPushContent ();

		}

		#region Monobehaviour

		void Awake ()
		{

				instance = this;
		}

		void OnDestroy ()
		{
				instance = null;
		}

		#endregion
}
