/*
 * Records a player's experience value together with the time it was saved. Each assignment of
 * SavedPlayerExperience stamps the current local time, stored as a serialised string so the row
 * can be persisted, and SavedLevelDateTime parses that string back.
 */
using System;
using QuaraVio.Contracts.Util;

namespace QuaraVio.NitroChimpWTCore.Model
{
    public class PlayerExperienceHistoryRow
    {
        private float savedPlayerExperience;
        private string savedDateTimeString;

        public float SavedPlayerExperience
        {
            get { return savedPlayerExperience; }
            set 
            {
                savedPlayerExperience = value; 
                UpdateSavedLevelDateTime();
            }
        }

        public string SavedDateTimeString
        {
            get { return savedDateTimeString; }
            // Assigning the string directly changes the timestamp without touching the experience
            // value.
            set { savedDateTimeString = value; }
        }

        public DateTime SavedLevelDateTime
        {
            get { return SavedDateTimeString.ParseSerializedStringToDateTime(); }
            private set { SavedDateTimeString = value.ConvertToSerializedString(); }
        }

        private void UpdateSavedLevelDateTime()
        {
            SavedLevelDateTime = DateTime.Now;
        }
    }
}
