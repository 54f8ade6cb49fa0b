/*
 * Holds the local player's mentor/student record (MyInfo) and makes every change to it through the
 * IMentorStudent service resolved from Quavarel. Each changing method copies MyInfo into a new
 * MentorStudentItem with CloneMyInfo, alters one field and sends it asynchronously. MyInfo itself
 * is only updated in the callback, when the service reports success and this behaviour is not
 * disposed. Until GetMyInfo succeeds (it also runs on each Facebook login), MyInfo is a default
 * item, so the status checks, gift cooldown and rewards read default values. Friend lists come
 * from a service query over Facebook friend ids; names and pictures are then filled into
 * listResults by index.
 */
namespace QuaraVio.NitroChimpWT
{
	using QuaraVio.Contracts.UI;
	using QuaraVio.Core;
	using QuaraVio.Core.Facebook;
	using QuaraVio.Core.Facebook.Events;
	using QuaraVio.Core.Interfaces;
	using QuaraVio.NitroChimpWT;
	using QuaraVio.NitroChimpWT.Adapters.Repository;
	using QuaraVio.NitroChimpWTCore;
	using QuaraVio.NitroChimpWTCore.Controllers;
	using QuaraVio.NitroChimpWTCore.Events;
	using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
	using QuaraVio.NitroChimpWTCore.Model;
	// Alias to the related user Facebook Id
	using PFacebookId = System.String;
	using System;
	using System.Collections.Generic;
	using UnityEngine;

    public class MentorStudentViewModel : BaseBehaviour
	{
		public delegate void SocialSnapshotLoadedComplete(int index);

		public SocialSnapshotLoadedComplete onSnapshotLoaded;

		/// <summary>
		/// Base hard-currency amount per reward; GraduationRewardMentor and
		/// CollectMentorRewardFromStudentPromotion multiply it by a reward count.
		/// </summary>
		private const float HARD_CURRENCY_REWARD_MENTOR = 10;
		private const float HARD_CURRENCY_REWARD_STUDENT = 10;
		/// <summary>
		/// Soft currency added by a Coins gift in OnGiftReceived, and exposed through
		/// SoftCurrencyGift.
		/// </summary>
		private const float SOFT_CURRENCY_GIFT = 500;

		private MentorStudentItemGiftManager giftManager;
		/// <summary>
		/// CounterGift subtracts the elapsed seconds from this; a gift can be sent once the result
		/// reaches zero or below.
		/// </summary>
		private float secondsToSendGift = 60;  // Wait for 60 seconds for send gift
		/// <summary>
		/// Time.realtimeSinceStartup taken when MyInfo was loaded or a gift was last sent. Local
		/// seconds since then are added to MyInfo's server date to estimate the server's current
		/// time.
		/// </summary>
		private float myInfoSinceStartup;

		/// <summary>
		/// A CURRENT value only takes effect when it is above 1; otherwise the DEFAULT is returned.
		/// For example, CURRENT 1 or 0.5 gives 2, while CURRENT 3 gives 3.
		/// </summary>
		public static float DEFAULT_XP_MULTIPLIER = 2f;
		public static float DEFAULT_CURRENCY_MULTIPLIER = 2f;
		public static float CURRENT_XP_MULTIPLIER = 1f;
		public static float CURRENT_CURRENCY_MULTIPLIER = 1f;
		#region Properties

		/// <summary>
		/// Resolved lazily. A resolved box that is already disposed is dropped, so the next get
		/// tries to resolve it again; the result is null when nothing is registered.
		/// </summary>
		public IDialogBox DialogBox
		{
			get
			{
				if ( this.dialogBox == null && Quavarel.CanResolve<IDialogBox>() )
				{
					this.dialogBox = Quavarel.Resolve<IDialogBox>();

					if ( this.dialogBox != null && this.dialogBox.IsDisposed )
					{
						this.dialogBox = null;
					}
				}
				return this.dialogBox;
			}
		}

		/// <summary>
		/// Set asynchronously from the graduated-count request that GetMyInfo chains after loading
		/// MyInfo.
		/// </summary>
		public int GraduatedCount { get; protected set; }

		public static float CurrencyMultiplier
		{
			get { return CURRENT_CURRENCY_MULTIPLIER > 1 ? CURRENT_CURRENCY_MULTIPLIER : DEFAULT_CURRENCY_MULTIPLIER; }
		}

		public static float ExperienceMultiplier
		{
			get { return CURRENT_XP_MULTIPLIER > 1 ? CURRENT_XP_MULTIPLIER : DEFAULT_XP_MULTIPLIER; }
		}

		public MentorStudentItemGiftManager GiftManager
		{
			get
			{
				if (this.giftManager == null && Quavarel.CanResolve<MentorStudentItemGiftManager>())
				{
					this.giftManager = Quavarel.Resolve<MentorStudentItemGiftManager>();
				}
				return this.giftManager;
			}
		}

		public IList<MentorStudentListItem> ListResults
		{
			get { return this.listResults; }
		}

		/// <summary>
		/// With RewardMentor 3 this gives 30; with RewardMentor 0 it falls back to 10, not 0.
		/// </summary>
		public float GraduationRewardMentor
		{
			get { return this.MyInfo.RewardMentor != 0 ? HARD_CURRENCY_REWARD_MENTOR * this.MyInfo.RewardMentor : HARD_CURRENCY_REWARD_MENTOR; }
		}

		public float GraduationRewardStudent
		{
			get { return HARD_CURRENCY_REWARD_STUDENT; }
		}

		public float SoftCurrencyGift
		{
			get { return SOFT_CURRENCY_GIFT; }
		}

		public Adapters.Repository.MentorStudentItem MyInfo { get { return this.myInfo; } set { this.myInfo = value; } }

		public bool IsLoggedIn
		{
			get { return ( this.Social != null && this.Social.IsLoggedIn ); }
		}

		/// <summary>
		/// This and the two getters below resolve their service once and cache it. They return null
		/// when Quavarel has no registration, which is why every caller checks for null first.
		/// </summary>
		protected ProfileManager ProfileManager
		{
			get
			{
				if ( profileManager == null && Quavarel.CanResolve<ProfileManager>() )
				{
					profileManager = Quavarel.Resolve<ProfileManager>();
				}

				return profileManager;
			}
		}

		protected ISocial Social
		{
			get
			{
				if ( this.social == null && Quavarel.CanResolve<ISocial>() )
				{
					this.social = Quavarel.Resolve<ISocial>();
				}
				return this.social;
			}
		}

		protected IMentorStudent AgentMentorStudent
		{
			get
			{
				if ( this.mentorStudent == null && Quavarel.CanResolve<IMentorStudent>() )
				{
					this.mentorStudent = Quavarel.Resolve<IMentorStudent>();
				}
				return this.mentorStudent;
			}
		}
		#endregion Properties

		#region Public Methods


		public void Suscribe( int userType )
		{
			this.Suscribe( userType, null );
		}

		/// <summary>
		/// The cloned keys are replaced with partition "0" and the Social user id as row key.
		/// Nothing happens, and actionResult never runs, when either service is missing.
		/// actionResult gets the requested type even if the change failed, so callers must read
		/// MyInfo.Status to see the outcome.
		/// </summary>
		public void Suscribe( int userType, Action<int> actionResult )
		{
			if ( this.AgentMentorStudent != null && this.Social != null )
			{
				Adapters.Repository.MentorStudentItem item = new Adapters.Repository.MentorStudentItem();
				this.CloneMyInfo( item );
				item.PartitionKey = "0";
				item.RowKey = this.Social.UserId;
				item.Status = userType;

				this.AgentMentorStudent.ChangeStatusAsync( item, delegate( bool complete )
				{
					if ( !this.IsDisposed )
					{
						if ( complete )
						{
							Quavarel.Log( "--> Suscribe" );
							this.MyInfo.Status = userType;
						}

						if ( actionResult != null )
						{
							actionResult( userType );
						}
					}
				} );
			}
		}

		public void Unsuscribe()
		{
			this.Unsuscribe( null );
		}

		/// <summary>
		/// Sends Status 0. On success it also clears the related id and the locally saved mentor
		/// XP. actionResult runs whether the change succeeded or not, unless this behaviour is
		/// disposed.
		/// </summary>
		public void Unsuscribe( Action actionResult )
		{
			if ( this.AgentMentorStudent != null )
			{
				Adapters.Repository.MentorStudentItem item = new Adapters.Repository.MentorStudentItem();
				this.CloneMyInfo( item );
				item.Status = 0;

				this.AgentMentorStudent.ChangeStatusAsync( item, delegate( bool complete )
				{
					if ( !this.IsDisposed )
					{
						if ( complete )
						{
							Quavarel.Log( "--> Unsuscribe" );
							this.MyInfo.FbIdRelated = string.Empty;
							this.MyInfo.Status = 0;
							this.ResetMentorXp();
						}

						if ( actionResult != null )
						{
							actionResult();
						}
					}
				} );
			}
		}

		/// <summary>
		/// Without Social, actionResult receives "Error" right away. Otherwise it receives whatever
		/// name the service returns; this callback does not check IsDisposed.
		/// </summary>
		public void GetRelatedUserName( PFacebookId targetFacebookId, Action<string> actionResult )
		{
			String name = "Error";
			if ( this.Social != null )
			{
				this.Social.GetFriendNameAsync( targetFacebookId, delegate( string retrievedName )
				{
					name = retrievedName;
					if ( actionResult != null )
					{
						actionResult( name );
					}
				} );
			}
			else if ( actionResult != null )
			{
				actionResult( name );
			}
		}

		/// <summary>
		/// Without Social, actionResult receives null right away; otherwise it receives the texture
		/// the service returns.
		/// </summary>
		public void GetRelatedImage( PFacebookId targetFacebookId, Action<Texture> actionResult )
		{
			Texture fbImage = null;

			if ( this.Social != null )
			{
				this.Social.GetPictureFriendAsync( targetFacebookId, delegate( Texture image )
				{
					fbImage = image;
					if ( actionResult != null )
					{
						actionResult( fbImage );
					}
				} );
			}
			else if ( actionResult != null )
			{
				actionResult( fbImage );
			}
		}

		public void GetMyInfo()
		{
			this.GetMyInfo( null );
		}

		/// <summary>
		/// Only the first returned item is kept. Its load time is stamped for the gift cooldown.
		/// actionResult runs after MyInfo is stored but does not wait for the graduated-count
		/// request chained from it. An empty or null result leaves MyInfo unchanged, and
		/// actionResult still runs.
		/// </summary>
		public void GetMyInfo( Action actionResult )
		{
			if ( this.AgentMentorStudent != null )
			{
				this.AgentMentorStudent.GetMyInfoAsync( delegate( List<Adapters.Repository.MentorStudentItem> info )
				{
					if ( !this.IsDisposed )
					{
						if ( info != null && info.Count > 0 )
						{
							Quavarel.Log( string.Format( "--> Info - Status: {0}, FbIdRelated: {1}, FbIdMentor: {2}, RewardMentor: {3}, " +
								"Gift: {4}, DateGift: {5}, DateServer: {6}, MentorXP: {7}",
													 info[0].Status, info[0].FbIdRelated, info[0].FbIdMentor, info[0].RewardMentor.ToString(),
													 info[0].GiftType, info[0].DateGift.ToString(), info[0].DateServer.ToString(), info[0].MentorXp ) );

							this.MyInfo = info[0];
							this.myInfoSinceStartup = Time.realtimeSinceStartup;

							this.GetGraduatedCount( this.MyInfo.RowKey, delegate( int count )
							{
								GraduatedCount = count;
							} );
						}
						else if ( info == null )
						{
							Quavarel.Log( "Omega: info is null" );
						}
						else if ( info.Count == 0 )
						{
							Quavarel.Log( "Omega: info has no items" );
						}

						if ( actionResult != null )
						{
							actionResult();
						}
					}
				} );
			}
		}

		public void GetUserLevel( string FacebookId )
		{
			this.GetUserLevel( FacebookId, null );
		}

		/// <summary>
		/// This method and the next two only forward to the service and log. When the service is
		/// missing, nothing happens and the callback never runs; a disposed view also skips the
		/// callback.
		/// </summary>
		public void GetUserLevel( string FacebookId, Action<int> actionResult )
		{
			if ( this.AgentMentorStudent != null )
			{
				this.AgentMentorStudent.GetUserLevelAsync( FacebookId, delegate( int level )
				{
					if ( !this.IsDisposed )
					{
						Quavarel.Log( string.Format( "--> User Level: " + level, "" ) );

						if ( actionResult != null )
						{
							actionResult( level );
						}
					}
				} );
			}
		}

		public void GetRelLastConn( string FacebookId )
		{
			this.GetRelLastConn( FacebookId, null );
		}

		public void GetRelLastConn( string FacebookId, Action<DateTime> actionResult )
		{
			if ( this.AgentMentorStudent != null )
			{
				this.AgentMentorStudent.GetRelLastConnAsync( FacebookId, delegate( DateTime dateTime )
				{
					if ( !this.IsDisposed )
					{
						Quavarel.Log( string.Format( "--> Rel Last Conn: " + dateTime, "" ) );
						if ( actionResult != null )
						{
							actionResult( dateTime );
						}
					}
				} );
			}
		}

		public void GetGraduatedCount( string FacebookId )
		{
			this.GetGraduatedCount( FacebookId, null );
		}

		public void GetGraduatedCount( string FacebookId, Action<int> actionResult )
		{
			if ( this.AgentMentorStudent != null )
			{
				this.AgentMentorStudent.GetGraduatedCountAsync( FacebookId, delegate( int count )
				{
					if ( !this.IsDisposed )
					{
						Quavarel.Log( string.Format( "--> Graduated count: " + count, "" ) );
						if ( actionResult != null )
						{
							actionResult( count );
						}
					}
				} );
			}
		}
        #endregion Public Methods

        /// <summary>
        /// Editor context-menu hook that adds 5 through SaveMentorXp.
        /// </summary>
        [ContextMenu("Test Mentor XP")]
        public void TestMentorXp()
		{
			this.SaveMentorXp(5);
		}


		/// <summary>
		/// XP is accumulated in PlayerPrefs only while Status is 1 and a related user is set;
		/// otherwise the amount is dropped. For example, stored 12 plus 5 saves 17.
		/// </summary>
		public void SaveMentorXp(int mentorXp)
		{
			if (this.MyInfo.Status == 1 && !String.IsNullOrEmpty(this.MyInfo.FbIdRelated))
			{
				int savedMentorXp = PlayerPrefs.GetInt("c2.MentorXp", 0);

				PlayerPrefs.SetInt("c2.MentorXp", savedMentorXp + mentorXp);
			}
		}

		public void SendMentorXp()
		{
			this.SendMentorXp(null);
		}

		/// <summary>
		/// Sends the whole accumulated total. The stored value is reset only on success, so a
		/// failed send keeps it for the next attempt. actionResult runs only on success.
		/// </summary>
		public void SendMentorXp( Action actionResult )
		{
			int mentorXp = PlayerPrefs.GetInt("c2.MentorXp", 0);


			if (this.MyInfo.Status == 1 && !String.IsNullOrEmpty(this.MyInfo.FbIdRelated) && mentorXp > 0 && this.AgentMentorStudent != null)
			{
				Adapters.Repository.MentorStudentItem item = new Adapters.Repository.MentorStudentItem();
				this.CloneMyInfo(item);
				item.MentorXp = mentorXp;

				this.AgentMentorStudent.MentorXpAsync(item, delegate(bool complete)
				                                      {
						if (!this.IsDisposed)
						{
							if (complete)
							{
								Quavarel.Log(string.Format("Add MentorXp: " + mentorXp, ""));
								ResetMentorXp();
								if (actionResult != null)
								{
									actionResult();
								}
							}
						}
				});
			}
		}

		/// <summary>
		/// Shared by SendMentorXp, Unsuscribe and CancelRelatedUser so the stored XP never outlives
		/// the relation it was earned in.
		/// </summary>
		private void ResetMentorXp()
		{
			PlayerPrefs.SetInt("c2.MentorXp", 0);
		}

		public void AcceptRelatedUser( PFacebookId fbIdRelated )
		{
			this.AcceptRelatedUser( fbIdRelated, null );
		}

		/// <summary>
		/// The related id is written to MyInfo only when the service accepts it. actionResult runs
		/// in either case.
		/// </summary>
		public void AcceptRelatedUser( PFacebookId fbIdRelated, Action actionResult )
		{
			if ( this.AgentMentorStudent != null )
			{
				Adapters.Repository.MentorStudentItem item = new Adapters.Repository.MentorStudentItem();
				this.CloneMyInfo( item );
				item.FbIdRelated = fbIdRelated;

				this.AgentMentorStudent.AcceptMenStuAsync( item, delegate( bool accept )
				{
					if ( !this.IsDisposed )
					{
						if ( accept )
						{
							Quavarel.Log( "--> Accept Related User" );
							this.MyInfo.FbIdRelated = fbIdRelated;
						}

						if ( actionResult != null )
						{
							actionResult();
						}
					}
				} );
			}
		}

		public void CancelRelatedUser()
		{
			this.CancelRelatedUser( null );
		}

		/// <summary>
		/// Goes through ChangeStatusAsync with only the related id cleared, so the status is kept.
		/// Unlike Suscribe, actionResult runs only on success.
		/// </summary>
		public void CancelRelatedUser( Action actionResult )
		{
			if ( this.AgentMentorStudent != null )
			{
				Adapters.Repository.MentorStudentItem item = new Adapters.Repository.MentorStudentItem();
				this.CloneMyInfo( item );
				item.FbIdRelated = string.Empty;

				this.AgentMentorStudent.ChangeStatusAsync( item, delegate( bool complete )
				{
					if ( !this.IsDisposed )
					{
						if ( complete )
						{
							Quavarel.Log( "--> Cancel Related User" );
							this.MyInfo.FbIdRelated = string.Empty;
							this.ResetMentorXp();
							if ( actionResult != null )
							{
								actionResult();
							}
						}
					}
				} );
			}
		}

		public void SendGift( int giftType )
		{
			this.SendGift( giftType, null );
		}

		/// <summary>
		/// Gated by CanSendGift. While the cooldown is running, nothing is sent and actionResult
		/// never runs.
		/// </summary>
		public void SendGift( int giftType, Action actionResult )
		{
			if ( this.AgentMentorStudent != null && this.CanSendGift() )
			{
				Adapters.Repository.MentorStudentItem item = new Adapters.Repository.MentorStudentItem();
				this.CloneMyInfo( item );
				item.GiftType = giftType;

				this.AgentMentorStudent.SendGiftAsync( item, delegate( bool complete )
				{
					if ( !this.IsDisposed )
					{
						if ( complete )
						{
							Quavarel.Log( "--> Send Gift" );

							// 10,000,000 ticks make one second. The seconds since MyInfo was
							// loaded, added to the server date it carried, give the server's now.
							long timeSinceStartup = ( long ) ( ( Time.realtimeSinceStartup - this.myInfoSinceStartup ) * 10000000 );

							// After these two lines, DateServer equals DateGift and the stamp is
							// reset, so CounterGift restarts at the full 60. For example, with
							// 12.5 s elapsed, both tick values become the old DateServerTicks plus
							// 125,000,000.
							this.MyInfo.DateGiftTicks = this.MyInfo.DateServerTicks + timeSinceStartup;
							this.MyInfo.DateServerTicks = this.MyInfo.DateGiftTicks;
							myInfoSinceStartup = Time.realtimeSinceStartup;

							if ( actionResult != null )
							{
								actionResult();
							}
						}
					}
				} );
			}
		}

		public void TakeGift()
		{
			this.TakeGift( null );
		}

		/// <summary>
		/// The gift type is captured before the request, so actionResult still receives it after
		/// MyInfo.GiftType is cleared. Nothing happens when no gift is pending (type 0).
		/// </summary>
		public void TakeGift( Action<int> actionResult )
		{
			int receivedGiftType = 0;

			if ( this.MyInfo.GiftType != 0 )
			{
				receivedGiftType = this.MyInfo.GiftType;

				if ( this.AgentMentorStudent != null )
				{
					Adapters.Repository.MentorStudentItem item = new Adapters.Repository.MentorStudentItem();
					this.CloneMyInfo( item );
					item.GiftType = 0;

					this.AgentMentorStudent.MenStuUpdateAsync( item, delegate( bool taked )
					{
						if ( !this.IsDisposed )
						{
							if ( taked )
							{
								Quavarel.Log( string.Format( "Take Gift", "" ) );
								this.MyInfo.GiftType = 0;

								if ( actionResult != null )
								{
									actionResult( receivedGiftType );
								}
							}
						}
					} );
				}
			}
		}

		public void Graduate()
		{
			this.Graduate( null );
		}

		/// <summary>
		/// Sends MyInfo unchanged. On success, the local status and related id are reset, and only
		/// then does actionResult run.
		/// </summary>
		public void Graduate( Action actionResult )
		{
			if ( this.AgentMentorStudent != null )
			{
				Adapters.Repository.MentorStudentItem item = new Adapters.Repository.MentorStudentItem();
				this.CloneMyInfo( item );

				this.AgentMentorStudent.GraduateAsync( item, delegate( bool taked )
				{
					if ( !this.IsDisposed )
					{
						if ( taked )
						{
							Quavarel.Log( string.Format( "Graduate", "" ) );
							this.MyInfo.Status = 0;
							this.MyInfo.FbIdRelated = string.Empty;

							if ( actionResult != null )
							{
								actionResult();
							}
						}
					}
				} );
			}
		}

		public void RewardMentor()
		{
			this.RewardMentor( null );
		}

		/// <summary>
		/// Like TakeGift, this captures the pending count before clearing it. actionResult receives
		/// that count after the server stores 0.
		/// </summary>
		public void RewardMentor( Action<int> actionResult )
		{
			if ( this.MyInfo.RewardMentor != 0 )
			{
				int rewardMentor = this.MyInfo.RewardMentor;

				if ( this.AgentMentorStudent != null )
				{
					Adapters.Repository.MentorStudentItem item = new Adapters.Repository.MentorStudentItem();
					this.CloneMyInfo( item );
					item.RewardMentor = 0;

					this.AgentMentorStudent.MenStuUpdateAsync( item, delegate( bool taked )
					{
						if ( !this.IsDisposed )
						{
							if ( taked )
							{
								// Logged before the reset below, so the message still shows the
								// reward count.
								Quavarel.Log( string.Format( "Reward Mentor: " + this.MyInfo.RewardMentor, "" ) );
								this.MyInfo.RewardMentor = 0;

								if ( actionResult != null )
								{
									actionResult( rewardMentor );
								}
							}
						}
					} );
				}
			}
		}

		public void ShowMenStuList( int listType )
		{
			this.ShowMenStuList( listType, null );
		}

		/// <summary>
		/// The list is cleared first so the indexes that ListMenStuBuild hands to the loaders start
		/// at 0 and match positions in listResults. The list then fills asynchronously.
		/// </summary>
		public void ShowMenStuList( int listType, Action actionResult )
		{
			this.listResults.Clear();
			this.FriendsList( listType, actionResult );
		}

		/// <summary>
		/// The int code is cast to the gift enum. Codes other than SuperChilli and Coins change
		/// nothing, but the profile is still saved.
		/// </summary>
		public void OnGiftReceived( int giftTypeCode )
		{
			MentorStudentGiftType giftType = (MentorStudentGiftType) giftTypeCode;
			Quavarel.Log( string.Format( "Omega: Received gift type [{0}]", giftType ) );

			if ( this.ProfileManager != null )
			{
				switch ( giftType )
				{
					case MentorStudentGiftType.SuperChilli:
						{
							if ( this.ProfileManager.CurrentPlayerProfile != null 
							     && this.ProfileManager.CurrentPlayerProfile.CharacterPowerUps != null )
							{
								bool existsInInventory = false;

								// Every matching power-up entry gets one more; a purchase is made
								// only when none matched.
								for ( int i = 0; i < this.ProfileManager.CurrentPlayerProfile.CharacterPowerUps.Length; i++ )
								{
									BasePowerUp item = this.ProfileManager.CurrentPlayerProfile.CharacterPowerUps[ i ];

									if ( item.PowerupType == (int)PickupEffectType.SuperChilli )
									{
										item.ItemQuantity += 1;
										existsInInventory = true;
									}
								}

								if ( existsInInventory == false && this.GiftManager != null )
								{
									this.GiftManager.PurchaseConsumable( PickupEffectType.SuperChilli );
								}
							}
							break;
						}
					case MentorStudentGiftType.Coins:
						{
							if ( this.ProfileManager.CurrentPlayerProfile != null 
							     && this.ProfileManager.CurrentPlayerProfile.Resources != null 
							     && this.ProfileManager.CurrentPlayerProfile.Resources.SoftCurrency != null )
							{
								this.ProfileManager.CurrentPlayerProfile.Resources.SoftCurrency.Quantity += SOFT_CURRENCY_GIFT;
							}
							break;
						}
				}


				this.ProfileManager.SaveCurrentPlayerProfile();
			}
		}

		/// <summary>
		/// Grants a fixed 10 hard currency, saves the profile and publishes a non-purchased
		/// CurrencyAwardedEvent. It does nothing if any link from the profile down to HardCurrency
		/// is null.
		/// </summary>
		public void CollectStudentRewardFromGraduation()
		{
			if ( this.ProfileManager != null && this.ProfileManager.CurrentPlayerProfile != null 
			     && this.ProfileManager.CurrentPlayerProfile.Resources != null 
			     && this.ProfileManager.CurrentPlayerProfile.Resources.HardCurrency != null )
			{
				float rewardToGive = HARD_CURRENCY_REWARD_STUDENT;
				this.ProfileManager.CurrentPlayerProfile.Resources.HardCurrency.Quantity += rewardToGive;
				this.ProfileManager.SaveCurrentPlayerProfile();


				CurrencyAwardedEvent evt = EventAgregatorExtensions.GetEvent<CurrencyAwardedEvent>( Quavarel.EventAggregator );
				CurrencyAwardedArguments args = new CurrencyAwardedArguments();
				args.Amount = rewardToGive;
				args.Type = CurrencyType.HardCurrency;
				args.Purchased = false;
				evt.Publish( args );
			}
		}

		/// <summary>
		/// The amount is the base reward times the count; for example, rewardsToGive 3 grants 30.
		/// </summary>
		public void CollectMentorRewardFromStudentPromotion( int rewardsToGive )
		{
			if (this.ProfileManager != null && this.ProfileManager.CurrentPlayerProfile != null 
			             && this.ProfileManager.CurrentPlayerProfile.Resources != null 
			             && this.ProfileManager.CurrentPlayerProfile.Resources.HardCurrency != null)
			{
				float rewardToGive = HARD_CURRENCY_REWARD_MENTOR * rewardsToGive;
				this.ProfileManager.CurrentPlayerProfile.Resources.HardCurrency.Quantity += rewardToGive;
				this.ProfileManager.SaveCurrentPlayerProfile();


				CurrencyAwardedEvent evt = EventAgregatorExtensions.GetEvent<CurrencyAwardedEvent>( Quavarel.EventAggregator );
				CurrencyAwardedArguments args = new CurrencyAwardedArguments();
				args.Amount = rewardToGive;
				args.Type = CurrencyType.HardCurrency;
				args.Purchased = false;
				evt.Publish( args );
			}
		}


		#region Protected and Private Methods

		/// <summary>
		/// Registers this instance as the resolvable singleton and subscribes to login before the
		/// base start, then initializes the gift manager's items if one resolves.
		/// </summary>
		protected override void Start()
		{
			Quavarel.RegisterSingleton<MentorStudentViewModel>( this );
			EventAgregatorExtensions.GetEvent<FacebookLoginEvent>( Quavarel.EventAggregator ).Subscribe( this.OnFacebookLogin );
			base.Start();

			if (this.GiftManager != null)
			{
				this.GiftManager.InitializeGiftManagerItems ();
			}
		}

		protected void OnFacebookLogin()
		{
			this.GetMyInfo( null );
		}

		/// <summary>
		/// Unsubscribes so the login event no longer calls into this destroyed behaviour.
		/// </summary>
		protected override void OnDestroy()
		{
			EventAgregatorExtensions.GetEvent<FacebookLoginEvent>( Quavarel.EventAggregator ).Unsubscribe( this.OnFacebookLogin );
			base.OnDestroy();
		}

		/// <summary>
		/// The friend-list callback does not check IsDisposed. The not-logged-in branch builds with
		/// an empty id list instead of returning, so actionResult still runs.
		/// </summary>
		private void FriendsList( int status, Action actionResult )
		{
			if ( this.Social != null && this.Social.IsLoggedIn )
			{
				this.Social.GetFriendsAsync( 50, delegate( List<string> friends )
				{
					this.ListMenStuBuild( friends, status, delegate()
					{
						if ( actionResult != null )
						{
							actionResult();
						}
					} );
				} );
			}
			else
			{
				// here we should still trigger something to refresh UI, even if not logged in
				this.listFriendsId = new List<string>();
				// When the user isn't logged in, an empty id list still goes to the server query
				// so the UI gets its callback.
				this.ListMenStuBuild( this.listFriendsId, status, actionResult );
				Quavarel.LogWarning( "Omega: Error retrieving friends list" );
			}
		}

		private void ListMenStuBuild( List<string> friendsId, int status )
		{
			this.ListMenStuBuild( friendsId, status, null );
		}

		/// <summary>
		/// Each returned entry is appended to listResults and then gets two loads, a name and a
		/// picture, that count down one shared counter. For example, 3 entries start the count at
		/// 6, and actionResult runs on the sixth completion. An empty or null result runs
		/// actionResult at once.
		/// </summary>
		private void ListMenStuBuild( List<string> friendsId, int status, Action actionResult )
		{
			int limit = 10;

			this.AgentMentorStudent.GetMenStuListAsync( friendsId, limit, status, delegate( List<Adapters.Repository.MentorStudentItem> menStu )
			{
				if ( menStu == null || menStu.Count < 1 )
				{
					Quavarel.LogWarning( "Omega: Error with friends list or social stuff" );

					// here we should still trigger something to refresh UI, even if not logged in
					if ( actionResult != null )
					{
						actionResult();
					}
				}
				else
				{
					int actionCount = menStu.Count * 2; // load name, then load snapshot on success
					for ( int i = 0; i < menStu.Count; i++ )
					{
						Debug.Log( "--> Name: " + menStu[i].RowKey );
						this.listResults.Add( new MentorStudentListItem() { FacebookId = menStu[i].RowKey } );

						this.LoadFriendNameAsync( i, menStu[i].RowKey, delegate()
						{
							actionCount--;
							if ( actionCount <= 0 && actionResult != null )
							{
								actionResult();
							}
						} );
						this.LoadFriendSnapshotAsync( i, menStu[i].RowKey, delegate()
						{
							actionCount--;
							if ( actionCount <= 0 && actionResult != null )
							{
								actionResult();
							}
						} );
					}
				}
			} );
		}

		/// <summary>
		/// A null name leaves RacerName as it was but still completes the countdown. The
		/// not-logged-in branch completes immediately.
		/// </summary>
		private void LoadFriendNameAsync( int index, string id, Action actionResult )
		{
			if ( this.Social != null && this.Social.IsLoggedIn )
			{
				this.Social.GetFriendNameAsync( id, delegate( string socialName )
				{
					if ( !this.IsDisposed )
					{
						if ( socialName != null )
						{
							this.ListResults[index].RacerName = socialName;
						}

						if ( actionResult != null )
						{
							actionResult();
						}
					}
				} );
			}
			else
			{
				Quavarel.Log( "Social not logged in." );
				if ( !this.IsDisposed && actionResult != null )
				{
					actionResult();
				}
			}
		}

		/// <summary>
		/// Writes the level as text into the list entry. It relies on GetUserLevel, so no callback
		/// runs when the service is missing.
		/// </summary>
		private void LoadFriendLevelAsync( int index, string id, Action actionResult )
		{
			this.GetUserLevel( id, delegate( int retrievedLevel )
			{
				if ( !this.IsDisposed )
				{
					this.ListResults[index].RacerLevel = retrievedLevel.ToString();

					if ( actionResult != null )
					{
						actionResult();
					}
				}
			} );
		}

		private void LoadFriendSnapshotAsync( int index, string id, Action actionResult )
		{
			if ( this.Social != null && this.Social.IsLoggedIn )
			{
				this.Social.GetPictureFriendAsync( id, delegate( Texture socialPicture )
				{
					// A disposed view skips actionResult. A friend with no picture keeps the
					// empty snapshot but still counts down in ListMenStuBuild.
					if ( !this.IsDisposed )
					{
						if ( socialPicture != null )
						{
							this.ListResults[index].SocialSnapShot = socialPicture;
						}

						if ( actionResult != null )
						{
							Quavarel.Log( "Social friend snap shot updated." );
							actionResult();
						}
					}
				} );
			}
			else
			{
				Quavarel.Log( "Social not logged in." );
				if ( !this.IsDisposed && actionResult != null )
				{
					actionResult();
				}
			}
		}

		public void LogCanSendGift()
		{
			if ( CanSendGift() )
			{
				Quavarel.Log( "CanSendGift true" );
			}
			else
			{
				Quavarel.Log( "CanSendGift false" );
			}
		}

		/// <summary>
		/// True once CounterGift has reached zero or gone negative.
		/// </summary>
		public bool CanSendGift()
		{
			bool canSend = false;

			if ( CounterGift() <= 0 )
			{
				canSend = true;
			}

			return canSend;
		}

		/// <summary>
		/// Seconds left before another gift may be sent. For example, if the server date was 20 s
		/// past the last gift and 15 s have passed locally since loading, 60 - (20 + 15) = 25.
		/// Negative values mean the cooldown has already passed.
		/// </summary>
		public float CounterGift()
		{
			double paseDateToNow = ( MyInfo.DateServer - MyInfo.DateGift ).TotalSeconds;

			return this.secondsToSendGift - ( Convert.ToSingle( paseDateToNow ) + ( ( Time.realtimeSinceStartup ) - myInfoSinceStartup ) );
		}

		/// <summary>
		/// Copies the keys, status, related and mentor ids, reward, XP, gift type and both dates.
		/// Each request therefore carries the current record with only the caller's intended field
		/// changed afterwards.
		/// </summary>
		private void CloneMyInfo( Adapters.Repository.MentorStudentItem menStuItem )
		{
			menStuItem.PartitionKey = this.MyInfo.PartitionKey;
			menStuItem.RowKey       = this.MyInfo.RowKey;
			menStuItem.Status       = this.MyInfo.Status;
			menStuItem.FbIdRelated  = this.MyInfo.FbIdRelated;
			menStuItem.FbIdMentor   = this.MyInfo.FbIdMentor;
			menStuItem.RewardMentor = this.MyInfo.RewardMentor;
			menStuItem.MentorXp     = this.MyInfo.MentorXp;
			menStuItem.DateGiftTicks = this.MyInfo.DateGiftTicks;
			menStuItem.GiftType     = this.MyInfo.GiftType;

			menStuItem.DateServerTicks = this.MyInfo.DateServerTicks;
		}
		#endregion Protected and Private Methods

		#region Fields

		/// <summary>
		/// Filled by ListMenStuBuild and updated in place by index from the name and picture
		/// loaders.
		/// </summary>
		private List<MentorStudentListItem> listResults = new List<MentorStudentListItem>();
		private Adapters.Repository.MentorStudentItem myInfo = new Adapters.Repository.MentorStudentItem();
		private ISocial social;
		private IMentorStudent mentorStudent;
		/// <summary>
		/// Only assigned on the not-logged-in path of FriendsList, as an empty list.
		/// </summary>
		private List<PFacebookId> listFriendsId;
		private ProfileManager profileManager;
		private IDialogBox dialogBox;

		#endregion Fields

	}
}
