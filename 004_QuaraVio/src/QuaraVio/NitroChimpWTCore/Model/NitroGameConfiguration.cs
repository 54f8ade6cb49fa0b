/*
 * Game configuration that keeps resource configuration items in a list where position carries
 * meaning: index 0 is read as the energy configuration and index 1 as the tournament reward cap
 * time. Reading either property while its slot is missing appends a default item, so those getters
 * change the list. The array property is the serialisable form of the list. Its setter, like
 * ServerTimeUrl's, refreshes the modified time.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using QuaraVio.Core.GameConfiguration;

namespace QuaraVio.NitroChimpWTCore.Model
{
    public class NitroGameConfiguration : GameConfigurationBase
    {
        private List<ResourceConfigurationItem> resourceConfigurations;
        private string serverTimeUrl;

        public NitroGameConfiguration()
        {
            resourceConfigurations = new List<ResourceConfigurationItem>();
            Id = Guid.NewGuid().ToString();
            UpdateModifiedTime();
        }
        
        public List<ResourceConfigurationItem> ResourceConfigurationsList
        {
            get
            {
                return resourceConfigurations;
            }
        }

        /// <summary>
        /// The getter returns a copy, so edits to the returned array do not reach the
        /// configuration. The setter copies the incoming array into a new list and stamps the
        /// modified time.
        /// </summary>
        public ResourceConfigurationItem[] ResourceConfigurations
        {
            get { return resourceConfigurations.ToArray(); }
            set 
            { 
                resourceConfigurations = new List<ResourceConfigurationItem>(value); 
                UpdateModifiedTime();
            }
        }
        
        public ResourceConfigurationItem EnergyConfiguration
        {
            get {
                // With an empty list, this appends the default energy item and returns it, so the
                // next read finds it at index 0.
                return (ResourceConfigurationsList.Count > 0) ? ResourceConfigurationsList[0] : CreateDefaultEnergyConfiguration();
            }
        }

		public ResourceConfigurationItem TournamentRewardCapTime
		{
			get {
				// With only the energy item present, the default is appended at index 1. With an
				// empty list, the appended item lands at index 0, which EnergyConfiguration reads.
				return (ResourceConfigurationsList.Count > 1) ? ResourceConfigurationsList[1] : CreateDefaultTournamentRewardTimeCapConfiguration();
			}
		}
        #region Methods
        /// <summary>
        /// Adds energy first and the tournament cap second, so they land at indices 0 and 1 as the
        /// getters expect.
        /// </summary>
        public static NitroGameConfiguration CreateDefaultConfiguration()
        {
            NitroGameConfiguration config = new NitroGameConfiguration();
            config.CreateDefaultEnergyConfiguration();
			config.CreateDefaultTournamentRewardTimeCapConfiguration();
            return config;
        }

        public override string ToString()
        {
            return string.Format("[NitroGameConfiguration: ResourceConfigurationsList={0}, EnergyConfiguration={1}]", ResourceConfigurationsList, EnergyConfiguration);
        }

        #endregion

        #region Protected methods

        protected ResourceConfigurationItem CreateDefaultEnergyConfiguration()
        {
            // Appends without checking for an existing Energy entry, so each call adds another
            // item.
            ResourceConfigurationItem resource = new ResourceConfigurationItem { ResourceId = "Energy", TimeToAddResource = 3 };
            ResourceConfigurationsList.Add(resource);
            return resource;
        }

		protected ResourceConfigurationItem CreateDefaultTournamentRewardTimeCapConfiguration()
		{
			ResourceConfigurationItem resource = new ResourceConfigurationItem { ResourceId = "TournamentRewardCapTime", TimeToAddResource = 5 };
			ResourceConfigurationsList.Add(resource);
			return resource;
		}
        #endregion

		public string ServerTimeUrl {
			get {
				// A null URL is replaced by a fixed default on first read and stored. Unlike the
				// setter, this does not call UpdateModifiedTime.
				if (serverTimeUrl == null) {
					serverTimeUrl = "http://www.earthtools.org/timezone-1.1/0/0";
				}
				return serverTimeUrl;
			}
			set {
				serverTimeUrl = value;
				UpdateModifiedTime();
			}
		}
    }
}
