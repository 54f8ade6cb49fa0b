/*
 * Maps a player's experience onto rows of an experience table and keeps the profile's level,
 * resource caps and level-up rewards in step with it. The table comes from a repository resolved
 * lazily through Quavarel, as does the ProfileManager that owns the current profile.
 * ReloadProfileExperienceTable is the entry point: it walks the table, carrying overflow
 * experience into later levels, and selects the current, previous and next rows. It may add a
 * history entry, report a level-up and grant rewards, and it always finishes by reapplying
 * resource caps. GetCurrentLevelProgress reads the rows that the reload selected, so a reload must
 * run before it.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

using QuaraVio.Core;
using QuaraVio.Contracts.Repository;
using QuaraVio.Contracts.Trace;

using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using QuaraVio.NitroChimpWTCore.Controllers;

namespace QuaraVio.ObmeZaWTCore.Controllers
{
    public class ProfileExperienceManager
    {
        /// <summary>
        /// Used as the cap only when no repository resolves; otherwise LevelCap overwrites it on
        /// every read.
        /// </summary>
        private int levelCap = 8;

		/// <summary>
		/// Stays null if the repository cannot be resolved at construction;
		/// ReloadProfileExperienceTable retries the load on each call while it is still null.
		/// </summary>
		private IList<ExperienceRow> experienceTableCache = null;
		
		/// <summary>
		/// The three rows are set only by ReloadProfileExperienceTable; a null next row marks the
		/// last table level.
		/// </summary>
		private ExperienceRow currentExperienceRow;
		private ExperienceRow previousExperienceRow;
		private ExperienceRow nextExperienceRow;
		
		private IRepositoryExperienceTables experienceLevelRepository;
		
		private ProfileManager profileManager;
        
		/// <summary>
		/// Reading ExperienceLevelRepository here triggers its lazy resolution, so construction
		/// fills the cache only if the resolver already knows the repository type.
		/// </summary>
		public ProfileExperienceManager ()
		{
            // load Experience table
			if (ExperienceLevelRepository != null)
			{
				this.experienceTableCache = this.ExperienceLevelRepository.Get();
			}
		}
		
		
		#region Public accessors
		
        public IList<ExperienceRow> ExperienceTableCache
        {
            get
            {
                return experienceTableCache;
            }
        }
        
        /// <summary>
        /// Re-reads the repository value on every access and stores it, so the fallback of 8
        /// applies only while no repository resolves.
        /// </summary>
        public int LevelCap
        {
            get
            {
                if (this.ExperienceLevelRepository != null)
                {
                    this.levelCap = ExperienceLevelRepository.LevelCap;
                }
                return this.levelCap;
            }
        }
        
        public ExperienceRow CurrentExperienceRow
        {
            get
            {
                return currentExperienceRow;
            }
            private set
            {
                currentExperienceRow = value;
            }
        }
        
        public ExperienceRow PreviousExperienceRow
        {
            get
            {
                return previousExperienceRow;
            }
            private set
            {
                previousExperienceRow = value;
            }
        }
        
        public ExperienceRow NextExperienceRow
        {
            get
            {
                return nextExperienceRow;
            }
            private set
            {
                nextExperienceRow = value;
            }
        }
        
        /// <summary>
        /// Checks CanResolve before Resolve and keeps the result, so a missing registration yields
        /// null and is retried on the next access instead of throwing.
        /// </summary>
        public IRepositoryExperienceTables ExperienceLevelRepository
        {
            get
            {
                if (experienceLevelRepository == null && 
                    Quavarel.CanResolve<IRepositoryExperienceTables>())
                {
                    experienceLevelRepository = Quavarel.Resolve<IRepositoryExperienceTables>();
                }
                
                return experienceLevelRepository;
            }
        }
        
        /// <summary>
        /// Resolved lazily like the repository; every caller in this class null-checks it before
        /// touching the profile, except AddLevelUpRewards and the cap loop in
        /// RecalculateResourcesCaps.
        /// </summary>
        public ProfileManager ProfileManager
        {
            get
            {
                if (profileManager == null && 
                    Quavarel.CanResolve<ProfileManager>())
                {
                    profileManager = Quavarel.Resolve<ProfileManager>();
                }
                
                return profileManager;
            }
        }
        
        /// <summary>
        /// Returns 1 when there is no manager or profile, and raises any stored level below 1 to 1,
        /// so table lookups never search for level 0 or below.
        /// </summary>
        public int CurrentPlayerLevel
        {
            get
            {
                int result = 1;
                if(this.ProfileManager != null &&
                   this.ProfileManager.CurrentPlayerProfile!=null)
                {
                    result = this.ProfileManager.CurrentPlayerProfile.CurrentLevel;
                    if (result < 1)
                    {
                        result = 1;
                    }
                }

                return result;
            }
        }
		
		// Get progress of current level for the given experience value.
		public float GetCurrentLevelProgress(float currentExperience)
		{
			// Requires CurrentExperienceRow and PreviousExperienceRow to be set, since both are
			// dereferenced before the max-level check.
			float result = 0.0f; // contains progress percent [0..1] of current level
			
			float currentMaxExperience = CurrentExperienceRow.MaxExperienceValue;
			float previousMaxExperience = PreviousExperienceRow.MaxExperienceValue;
			
			if (NextExperienceRow == null) // if it's max level, then it's 1.0f for progress
			{
				result = 1.0f;
			}
			else
			{
				// The experience passed in is relative to the current level, because the reload
				// subtracts earlier levels' maxima. For example, 30 against a current max of 250
				// gives 0.12.
				result = currentExperience / currentMaxExperience;
			}
			
			return result;
		}	

		#endregion
		
		/// <summary>
		/// Gets the current experience file based on experience value. 
		/// </summary>
		public  void ReloadProfileExperienceTable(float experience, bool reportLevelUp = true) 
		{
            Quavarel.Log("ReloadProfileExperienceTable");
			if (experienceTableCache == null && 
			    ExperienceLevelRepository != null)
			{
				experienceTableCache = ExperienceLevelRepository.Get();
			}
			
			// Keeps 0 unless a row is selected, and is only written to the profile in that case.
			int resultLevel = 0;
			float experienceValue = experience;
			
			// CurrentPlayerLevel is re-read on every iteration, so raising the profile level in
			// the carry-over branch makes the next row match.
			for (int i = 0; i < experienceTableCache.Count; i++) 
			{
				// Example with rows level 1 (max 100) and level 2 (max 250), starting at level 1
				// with 130. Row 0 is not above 130, so 30 carries over and the level becomes 2.
				// Row 1 then holds it, because 250 > 30.
				if (experienceTableCache[i].Level == CurrentPlayerLevel) 			// firstly search in current level range
				{
					if (experienceTableCache[i].MaxExperienceValue > experienceValue) 	// it's our level 
					{
						// An already selected row skips the profile update, history and level-up
						// reporting entirely.
						if (CurrentExperienceRow == experienceTableCache[i]) // same experience table, so no rask for to reset table
						{
							break;
						}
						CurrentExperienceRow = experienceTableCache[i];
						// At index 0 a level-zero row stands in for the previous row, so later
						// code reading PreviousExperienceRow has a row to work with.
						PreviousExperienceRow = i > 0 ? experienceTableCache[i-1] : ExperienceRow.LevelZeroRow(); // if index is zero, we should fake previous row
						// The last row gets a null next row, which GetCurrentLevelProgress treats
						// as full progress.
						NextExperienceRow = i < experienceTableCache.Count - 1 ? experienceTableCache[i + 1] : null; //если индекс меньше количества элементов - 1, то получаем следующую запись, таблицы екс?
						
						resultLevel = CurrentExperienceRow.Level;
                        
						if (this.ProfileManager != null && this.ProfileManager.CurrentPlayerProfile!=null)
                        {
                            this.ProfileManager.CurrentPlayerProfile.CurrentLevel = resultLevel;
                        }
                        
						System.DateTime currentTime = System.DateTime.Now;
                        // This is the last level-change entry, read before the new history row is
                        // added.
                        PlayerExperienceHistoryRow lastLevelChangeEntry = this.ProfileManager != null ? this.ProfileManager.LastLevelChangeData : null;
						
                        // add current experience to experience history
                        if (this.ProfileManager != null && this.ProfileManager.ExperienceHistory != null)
                        {
                            this.ProfileManager.ExperienceHistory.Add(new PlayerExperienceHistoryRow()
                            {
                                SavedPlayerExperience = experienceValue,
                            });
                        
                            // Counts as a level-up only if the raw experience passed in exceeds
                            // the entry's saved experience and the current time is later than its
                            // saved time.
                            if (lastLevelChangeEntry != null && experience > lastLevelChangeEntry.SavedPlayerExperience 
                                && currentTime > lastLevelChangeEntry.SavedLevelDateTime
                                )
                            {
                                if (reportLevelUp)
                                {
                                    Quavarel.Log(string.Format("[Flurry] Comparing lastLevelChange experience [{0}] / [{1}] current experience", lastLevelChangeEntry.SavedPlayerExperience, experience));
                                    
                                    if (this.ProfileManager != null &&
                                        this.ProfileManager.CurrentPlayerProfile != null && 
                                        this.ProfileManager.CurrentPlayerProfile.Resources != null)
                                    {
                                        string softResource = Mathf.RoundToInt(ProfileManager.CurrentPlayerProfile.Resources.SoftCurrency.Quantity).ToString();
                                        string hardResource = Mathf.RoundToInt(ProfileManager.CurrentPlayerProfile.Resources.HardCurrency.Quantity).ToString();
                                        
                                        TraceContextParameterCollection paramsCollection = new TraceContextParameterCollection();
                                        // Converts the 0..1 progress to a whole percentage by
                                        // rounding up. For example, 0.123 becomes 13.
                                        int currentUserXP = Mathf.CeilToInt(GetCurrentLevelProgress(ProfileManager.CurrentPlayerProfile.Resources.Experience.Quantity) * 100);
                                        
                                        paramsCollection.Add(new TraceContextParameter("levelUpID", CurrentPlayerLevel));
                                        paramsCollection.Add(new TraceContextParameter("levelUpName", string.Format("Reached level {0}", CurrentPlayerLevel)));
                                        paramsCollection.Add(new TraceContextParameter("platform", ReportAnalytics.GetDDNAPlatformName()));
                                        paramsCollection.Add(new TraceContextParameter("userLevel", CurrentPlayerLevel));
                                        paramsCollection.Add(new TraceContextParameter("userXP", currentUserXP));
                                        
                                        Quavarel.LogAnalytic("levelUp", paramsCollection);

                                    }

                                    // Rewards are granted whenever reporting is requested and the
                                    // checks above pass, even if the analytics block was skipped
                                    // for lack of resources.
                                    AddLevelUpRewards();
                                }
                            }
                            
                            if (this.ProfileManager != null && 
                                this.ProfileManager.CurrentPlayerProfile != null &&
                                resultLevel < 1)
                            {
                                this.ProfileManager.CurrentPlayerProfile.CurrentLevel = resultLevel;
                            }
                            break;
                        }
					}
					else if (i >= experienceTableCache.Count - 1) // sometimes this method is overflow, so cotrol click to last level for to not crash code
					{
						// When the experience exceeds the last row's maximum, the selection is
						// pinned to the last two rows, with no next row.
						CurrentExperienceRow = experienceTableCache[experienceTableCache.Count - 1];
						PreviousExperienceRow = experienceTableCache[experienceTableCache.Count - 2];
						NextExperienceRow = null;
					}
                    else if (this.ProfileManager != null && 
                             this.ProfileManager.CurrentPlayerProfile !=null) // update experience interval
					{
						// The row's maximum is subtracted and the remainder is stored in the
						// profile as the new experience, then the level goes up by one. For
						// example, 130 - 100 leaves 30 at the next level.
						float updatedExperience = experienceValue - experienceTableCache[i].MaxExperienceValue;
						this.ProfileManager.CurrentPlayerProfile.Resources.Experience.Quantity = updatedExperience;
						experienceValue = updatedExperience;
						this.ProfileManager.CurrentPlayerProfile.CurrentLevel += 1;
						
						Quavarel.Log(string.Format("<color=magenta>ProfileExperienceManager: Recalculated new experience value: {0}</color>", experienceValue));
						Quavarel.Log(string.Format("<color=magenta>ProfileExperienceManager: Recalculated current level: {0}</color>", CurrentPlayerLevel));
					}
				}
			}
			
            RecalculateResourcesCaps();            
		}

		/// <summary>
		/// Adds each ValueToAdd from the current row to every profile resource with a matching id.
		/// Duplicate cap entries for one type therefore add more than once.
		/// </summary>
		private void AddLevelUpRewards ()
		{
			if (CurrentExperienceRow != null)
			{
				Quavarel.Log(string.Format("<color=magenta>Adding rewards for level {0}</color>", CurrentExperienceRow.Level));
				// ResourceCaps and the profile's resources are matched by type/id in nested loops,
				// so their order does not matter.
				for (int i = 0; i < CurrentExperienceRow.ResourceCaps.Length; i++) // кол-во ресурсов, в квантах, которое было получено в конкретном уровне 
				{
					for (int j = 0; j < ProfileManager.CurrentPlayerProfile.Resources.Length; j++)
					{
						if (CurrentExperienceRow.ResourceCaps[i].ResourceType == ProfileManager.CurrentPlayerProfile.Resources[j].ResourceId) // for HC or SC
						{
							ProfileManager.CurrentPlayerProfile.Resources[j].Quantity += currentExperienceRow.ResourceCaps[i].ValueToAdd; // add value for SC or HC (for example 200 HC)
						}
					}
				}
			}
			else
			{
				Quavarel.LogWarning("Current experience row is null");
			}
		}
        
        /// <summary>
        /// Runs at the end of every reload, even when no row changed.
        /// </summary>
        private void RecalculateResourcesCaps()
        {
            if (this.ProfileManager != null && 
                this.ProfileManager.CurrentPlayerProfile != null && 
                this.ProfileManager.CurrentPlayerProfile.Resources != null &&
                this.ProfileManager.CurrentPlayerProfile.Resources.Experience != null)
            {
                // The experience maximum is reset to the default first, so only a positive table
                // cap for experience overrides it.
                this.ProfileManager.CurrentPlayerProfile.Resources.Experience.MaxQuantity = PlayerResources.DEFAULT_MAX_EXPERIENCE;
            }
            
            if (CurrentExperienceRow != null) // recalculate resource caps
            {
                for (int i = 0; i < CurrentExperienceRow.ResourceCaps.Length; i++) // loop by row resources
                {
                    for (int j = 0; j < ProfileManager.CurrentPlayerProfile.Resources.Length; j++)
                    {
                        // Caps of zero or less leave that resource's current maximum and quantity
                        // untouched.
                        if (CurrentExperienceRow.ResourceCaps[i].ResourceType == ProfileManager.CurrentPlayerProfile.Resources[j].ResourceId &&
                           CurrentExperienceRow.ResourceCaps[i].MaxResourceValue > 0.0f)
                        {
                            ProfileManager.CurrentPlayerProfile.Resources[j].MaxQuantity = CurrentExperienceRow.ResourceCaps[i].MaxResourceValue; // set cap from table
                            // Quantities above the new cap are cut down to it, and negative
                            // quantities are raised to 0.
                            ProfileManager.CurrentPlayerProfile.Resources[j].Quantity = Mathf.Clamp(ProfileManager.CurrentPlayerProfile.Resources[j].Quantity, 0, ProfileManager.CurrentPlayerProfile.Resources[j].MaxQuantity); // resource should be no greater than it's cap 
                        }
                    }
                }
            }
        }
        
	}
}
