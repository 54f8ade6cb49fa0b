/*
 * Pairs a resource id with a time value, and derives the same time multiplied by sixty.
 */
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Model
{
    public class ResourceConfigurationItem 
    {
        private string resourceId;
        private float timeToAddResource;

        public string ResourceId
        {
            get { return resourceId; }
            set { resourceId = value; }
        }

        public float TimeToAddResource
        {
            get { return timeToAddResource; }
            set { timeToAddResource = value; }
        }

        public float TimeToAddResourceInSeconds
        {
            // Worked example: a TimeToAddResource of 2.5 gives 150.
            get { return TimeToAddResource*60; }
        }

        public override string ToString()
        {
            return string.Format("[ResourceConfigurationItem: ResourceId={0}, TimeToAddResource={1}, TimeToAddResourceInSeconds={2}]", ResourceId, TimeToAddResource, TimeToAddResourceInSeconds);
        }
    }
}
