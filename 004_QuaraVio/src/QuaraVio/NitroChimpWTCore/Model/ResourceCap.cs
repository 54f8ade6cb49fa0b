/*
 * Holds a resource type, an amount to add and an optional ceiling for that amount.
 */
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Model
{
    public class ResourceCap
    {
        private string resourceType;
        private float valueToAdd;
        private float maxResourceValue;

        public string ResourceType
        {
            get { return resourceType; }
            set { resourceType = value; }
        }

        public float ValueToAdd
        {
            get { return valueToAdd; }
            set
            {
                // The ceiling applies only if it is set first and is above zero: with a maximum of
                // 50, 80 becomes 50 and -5 becomes 0; with a maximum of 0, any value is kept
                // unchanged.
                if (MaxResourceValue > 0)
                {
                    valueToAdd = Mathf.Clamp(value, 0, maxResourceValue);
                }
                else
                {
                    valueToAdd = value;
                }
            }
        }

        public float MaxResourceValue
        {
            get { return maxResourceValue; }
            set { maxResourceValue = value; }
        }
    }
}
