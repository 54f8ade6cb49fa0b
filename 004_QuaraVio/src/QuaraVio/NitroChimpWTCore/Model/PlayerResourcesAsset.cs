/*
 * Keeps a player's six tracked resources in a fixed array that the named properties and the
 * indexer address by slot position, and keeps per-race running averages of the player's racing
 * stats. DefaultResources fills every slot. The tournament cap and event cups slots also build
 * themselves on first read if they are still empty. PlayerStats needs the caller to raise
 * TotalPlayerRaces before each race's Update calls, because every average divides by it. For a
 * given race, UpdateAverageStartBoosts must run before UpdateAverageSuccessfullStartBoost.
 */
using UnityEngine;
using QuaraVio.Contracts.Store;

namespace QuaraVio.NitroChimpWTCore.Model
{
	public class PlayerResources : ICurrencyBag
	{
		/// <summary>
		/// Resource ids for the non-currency slots; the soft and hard currency slots use
		/// CurrencyType names as their ids instead.
		/// </summary>
		public const string EXPERIENCE_RESOURCE_TYPE = "Experience";
		public const string ENERGY_RESOURCE_TYPE = "Energy";
		public const string TOURNAMENT_COINS_REWARD_CAP = "TournamentCoinsCap";
		public const string EVENTS_TOTAL_CUPS = "EventTotalCups";
		/// <summary>
		/// Most caps below become MaxQuantity when DefaultResources or the lazy getters for slots 4
		/// and 5 build a slot.
		/// </summary>
		public const float EVENT_TOTAL_CUPS_CUANTITY = 99999f;
		public const float DEFAULT_MAX_EXPERIENCE = 99999f;
		const float DEFAULT_MAX_CASH = 9999F;
		const float DEFAULT_MAX_HARD_CURRENCY = 9999F;
		const float DEFAULT_MAX_ENERGY = 9999F;
		const float DEFAULT_MAX_TOURNAMENT_COINS_REWARD = 10F;
		const float DEFAULT_MAX_TURBO_TIMER = 10f;

		/// <summary>
		/// Slot layout used by every accessor: 0 Experience, 1 Energy, 2 SoftCurrency, 3
		/// HardCurrency, 4 MaxTournamentRewardCap, 5 EventsCups. Slots start null, so properties
		/// without a lazy default return null until they are assigned.
		/// </summary>
		Resource[] playerCurrentResources = new Resource[6];
		public int Length
		{
			get
			{
				return playerCurrentResources.Length;
			}
		}
		public Resource SoftCurrency
		{
			get
			{
				return playerCurrentResources[2];
			}
			set
			{
				playerCurrentResources[2] = value;
			}
		}
		
		public Resource Experience
		{
			get
			{
				return playerCurrentResources[0];
			}
			set
			{
				playerCurrentResources[0] = value;
			}
		}

		
		public Resource EventsCups 
		{
			get
			{
				// Built on first read if still null, so this getter never returns null, even after
				// null was assigned. The new slot gets the cups cap but no quantity.
				if(playerCurrentResources[5] == null)
				{
					playerCurrentResources[5] = new Resource() { ResourceId = EVENTS_TOTAL_CUPS, MaxQuantity = EVENT_TOTAL_CUPS_CUANTITY };
				}
				return playerCurrentResources[5];
			}
			set
			{
				playerCurrentResources[5] = value;
			}
		}
		
		public Resource Energy
		{
			get
			{
				return playerCurrentResources[1];
			}
			set
			{
				playerCurrentResources[1] = value;
			}
		}
		
		public Resource HardCurrency
		{
			get
			{
				return playerCurrentResources[3];
			}
			set
			{
				playerCurrentResources[3] = value;
			}
		}
		
		public Resource MaxTournamentRewardCap
		{
			get
			{
				if(playerCurrentResources[4] == null)
				{
					playerCurrentResources[4] = new Resource() { ResourceId = TOURNAMENT_COINS_REWARD_CAP, MaxQuantity = DEFAULT_MAX_TOURNAMENT_COINS_REWARD };
				}
				return playerCurrentResources[4];
			}
			set
			{
				playerCurrentResources[4] = value;
			}
		}

		/// <summary>
		/// Indexes 0 to 5 go through the properties, so slots 4 and 5 get their lazy defaults. Any
		/// other index reads the six-slot array directly and throws IndexOutOfRangeException.
		/// </summary>
		public Resource this[int index]
		{
			get
			{
				Resource resource = null;
				switch (index)
				{
				case 0:
					resource = Experience;
					break;
				case 1:
					resource = Energy;
					break;
				case 2:
					resource = SoftCurrency;
					break;
				case 3:
					resource = HardCurrency;
					break;
				case 4:
					resource = MaxTournamentRewardCap;
					break;
				case 5:
					resource = EventsCups;
					break;
				default:
					resource = playerCurrentResources[index];
					break;
				}
				
				return resource;
			}
		}

		/// <summary>
		/// Returns an instance of PlayerResources initialized with hard coded default values
		/// </summary>
		/// <returns>The resources.</returns>
		public static PlayerResources DefaultResources()
		{
			PlayerResources pResources = new PlayerResources();

			pResources.SoftCurrency = new Resource() { ResourceId = CurrencyType.SoftCurrency.ToString(), MaxQuantity = DEFAULT_MAX_CASH};
			// Energy is the only slot that starts full, with its quantity equal to its 9999 cap;
			// the other slots set only the cap.
			pResources.Energy = new Resource() { ResourceId = ENERGY_RESOURCE_TYPE, Quantity = DEFAULT_MAX_ENERGY, MaxQuantity = DEFAULT_MAX_ENERGY };
			pResources.Experience = new Resource() { ResourceId = EXPERIENCE_RESOURCE_TYPE, MaxQuantity = DEFAULT_MAX_EXPERIENCE };
			pResources.HardCurrency = new Resource() { ResourceId = CurrencyType.HardCurrency.ToString(), MaxQuantity = DEFAULT_MAX_HARD_CURRENCY };
			pResources.MaxTournamentRewardCap = new Resource() { ResourceId = TOURNAMENT_COINS_REWARD_CAP, MaxQuantity = DEFAULT_MAX_TOURNAMENT_COINS_REWARD};
			// Filling slots 4 and 5 here means their lazy getters never need to create them; the
			// values match what those getters would build.
			pResources.EventsCups = new Resource() { ResourceId = EVENTS_TOTAL_CUPS, MaxQuantity = EVENT_TOTAL_CUPS_CUANTITY };

			return pResources;
		}

		public Contracts.Store.Resource FindResourceByCurrencyTypeId(int currencyTypeId)
		{
			Contracts.Store.Resource resource = null;

			// The int is cast to CurrencyType without a range check. Any id other than
			// SoftCurrency or HardCurrency falls through and returns null.
			switch((CurrencyType)currencyTypeId)
			{
			case CurrencyType.SoftCurrency:
				resource = SoftCurrency;
				break;
			case CurrencyType.HardCurrency:
				resource = HardCurrency;
				break;
			}

			return resource;
		}
	}

	public class PlayerStats
	{
		public PlayerStats()
		{
			// Building Stunts here means a new PlayerStats never starts with null stunt stats.
			Stunts = new StuntStats ();
		}

		public string RunId{get;set;}

		public float TotalPlayerRaces{get;set;}
		public float AverageHazardsInRace{get;set;}
		public float AverageHazardsCrashed{get;set;}
		public float AverageStartBoosts{get;set;}
		public float AverageSuccessfullStartBoosts{get;set;}
		public float AveragePickupsInRace{get;set;}
		public float AveragePickedRacePickups{get;set;}
		public float AverageVehiclesCrashed{get;set;}
		public float AverageItemsUsed{get;set;}
		public float AverageBoostOverPercentage{get;set;}
		public float AverageBumpsInRace{get;set;}
		public float AverageOvertakesInRace{get;set;}

		public StuntStats Stunts{get;set;}

		// The Update methods fold one race into the averages over TotalPlayerRaces, which the
		// caller counts up for the race first: avg += (value - avg) / TotalPlayerRaces.

		public void UpdateAverageHazardsInRace(float hazardsInRace)
		{
			AverageHazardsInRace = RunningAverage(AverageHazardsInRace, hazardsInRace);
		}

		public void UpdateAverageHazardsCrashed(float hazardsCrashed)
		{
			AverageHazardsCrashed = RunningAverage(AverageHazardsCrashed, hazardsCrashed);
		}

		/// <summary>
		/// Counts the race's start (one start boost chance per race) and, until
		/// UpdateAverageSuccessfullStartBoost says otherwise for the same race, a failed start
		/// boost.
		/// </summary>
		public void UpdateAverageStartBoosts()
		{
			// Each race feeds 1 into AverageStartBoosts and 0 into the success share. Example: 3
			// races with 2 successes give a share of 2/3; with TotalPlayerRaces raised to 4, it
			// becomes 2/3 + (0 - 2/3) / 4 = 0.5.
			AverageStartBoosts = RunningAverage(AverageStartBoosts, 1f);
			AverageSuccessfullStartBoosts = RunningAverage(AverageSuccessfullStartBoosts, 0f);
		}

		/// <summary>
		/// Turns the race's start boost, counted as failed by UpdateAverageStartBoosts, into a
		/// successful one, so AverageSuccessfullStartBoosts is the share of races with a successful
		/// start boost.
		/// </summary>
		public void UpdateAverageSuccessfullStartBoost()
		{
			if (TotalPlayerRaces > 0f)
			{
				// Adding 1/TotalPlayerRaces undoes the 0 fed in for this race. Continuing the
				// example, 0.5 + 1/4 = 0.75, which is 3 successes in 4 races. Min keeps the share
				// at or below 1.
				AverageSuccessfullStartBoosts = Mathf.Min(1f, AverageSuccessfullStartBoosts + 1f / TotalPlayerRaces);
			}
			else
			{
				// A zero or negative race count skips the division and sets the share to 1.
				AverageSuccessfullStartBoosts = 1f;
			}
		}

		public void UpdateAveragePickupsInRace(float pickupsInRace)
		{
			AveragePickupsInRace = RunningAverage(AveragePickupsInRace, pickupsInRace);
		}

		public void UpdateAveragePickedRacePickups(float pickedPickups)
		{
			AveragePickedRacePickups = RunningAverage(AveragePickedRacePickups, pickedPickups);
		}

		public void UpdateAverageItemUsedCount(float itemsUsed)
		{
			AverageItemsUsed = RunningAverage(AverageItemsUsed, itemsUsed);
		}

		public void UpdateAverageBoostOverPercentage(float boostOverPercentage)
		{
			AverageBoostOverPercentage = RunningAverage(AverageBoostOverPercentage, boostOverPercentage);
		}

		public void UpdateAverageBumpsInRace(float bumpsInRace)
		{
			AverageBumpsInRace = RunningAverage(AverageBumpsInRace, bumpsInRace);
		}

		public void UpdateAverageOvertakesInRace(float overtakesInRace)
		{
			AverageOvertakesInRace = RunningAverage(AverageOvertakesInRace, overtakesInRace);
		}

		/// <summary>
		/// For the first race counted the race's value is the average.
		/// </summary>
		private float RunningAverage(float average, float raceValue)
		{
			// A count of 0 or 1 returns the race value directly, which also keeps the division
			// below from running with a zero count.
			if (TotalPlayerRaces <= 1f)
			{
				return raceValue;
			}

			// Example: an average of 4 with TotalPlayerRaces 3 and a race value of 10 gives 4 +
			// (10 - 4) / 3 = 6.
			return average + (raceValue - average) / TotalPlayerRaces;
		}
	}
}
