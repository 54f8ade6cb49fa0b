/*
 * Serializable cap pairing a point in time with a score limit, with a factory for an all-zero
 * default.
 */
using System;

namespace QuaraVio.NitroChimpWTCore.Model
{
    [Serializable()] 
    public class RewardCap
    {
        /// <summary>
        /// Upper bound enforced by the ScoreCap setter.
        /// </summary>
        public const float MAX_SCORE = 9999999f;
        [UnityEngine.SerializeField] private float timeCapTicks;
        [UnityEngine.SerializeField] private float scoreCap;

        public DateTime TimeCap
        {
            // The tick count lives in a float field and is converted back to a long on read, so it
            // round-trips only to float precision.
            get { return new DateTime(Convert.ToInt64(timeCapTicks)); }
            set { timeCapTicks = Convert.ToSingle(value.Ticks); }
        }

        public float ScoreCap
        {
            get
            {
                return scoreCap;
            }
            set
            {
                // Values outside 0 to MAX_SCORE are pinned to the nearer bound, so -5 becomes 0.
                scoreCap = UnityEngine.Mathf.Clamp(value, 0, MAX_SCORE);
            }
        }

        public static RewardCap DefaultRewardCap()
        {
            RewardCap rewardCap = new RewardCap();
            rewardCap.ScoreCap = 0;
            // DateTime.MinValue has zero ticks, so the default leaves timeCapTicks at 0.
            rewardCap.TimeCap = DateTime.MinValue;
            return rewardCap;
        }
    }
}
