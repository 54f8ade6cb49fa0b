/*
 * Tracks per-trick values for each of the four places in a trick chain, with one float array per
 * place indexed by TrickType, and draws weighted random tricks from them. The integer indexer maps
 * places 0 to 3 onto Stunts1 through Stunts4, and SelectStunt, UpdateStat and ClearTotals all go
 * through it, so any other place reads as null and is skipped.
 */
using System;
using QuaraVio.Core;

namespace QuaraVio.NitroChimpWTCore.Model
{
    public class StuntStats
    {
        

        public StuntStats()
        {
            // Each array gets one slot per member that TrickType declares.
            System.Array values = System.Enum.GetValues(typeof (TrickType));

            Quavarel.Log("Trick type count");

            if (values != null)
            {
                Stunts1 = new float[values.Length];
                Stunts2 = new float[values.Length];
                Stunts3 = new float[values.Length];
                Stunts4 = new float[values.Length];
            }
        }

        public int ChainTotal
        {
            get
            {
                // Fixed to the four arrays that the indexer maps.
                return 4;
            }
        }

        public float[] Stunts1 { get; set; }

        public float[] Stunts2 { get; set; }

        public float[] Stunts3 { get; set; }

        public float[] Stunts4 { get; set; }

        public int TrickArrayCount
        {
            get
            {
                // Reports the length of Stunts1 only, or 0 if it has not been created.
                int count = 0;
                if (Stunts1 != null)
                {
                    count = Stunts1.Length;
                }
                return count;
            }
        }

        /// <summary>
        /// Draws a trick for the given chain place, weighted by that place's per-trick values
        /// (index = TrickType). A missing place or all-zero values give TrickType.None.
        /// </summary>
        public TrickType SelectStunt(int chainIndex)
        {
            TrickType selected = TrickType.None;
            float[] weights = this[chainIndex];
            if (weights != null)
            {
                // Zero and negative weights are left out of the total, so they can never be drawn.
                float total = 0f;
                for (int i = 0; i < weights.Length; i++)
                {
                    if (weights[i] > 0f)
                    {
                        total += weights[i];
                    }
                }

                if (total > 0f)
                {
                    // Walk-through with weights [0, 2, 0, 3]: the total is 5, and a pick of 3.5
                    // passes index 1 (leaving 1.5) and stops at index 3, while a pick of 1 stops
                    // at index 1.
                    float pick = UnityEngine.Random.Range(0f, total);
                    for (int i = 0; i < weights.Length; i++)
                    {
                        if (weights[i] > 0f)
                        {
                            // The candidate is recorded before subtracting, so if rounding leaves
                            // the pick above zero after the loop, the last positive-weight trick
                            // is returned.
                            selected = (TrickType)i;
                            pick -= weights[i];
                            if (pick <= 0f)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return selected;
        }

        /// <summary>
        /// Counts one trick of the given type at the given chain place (0 to 3). A place outside
        /// the chain, or a type outside the arrays, is ignored.
        /// </summary>
        public void UpdateStat(int chainIndex, TrickType trickType)
        {
            float[] counts = this[chainIndex];
            int trickIndex = (int)trickType;
            if (counts != null && trickIndex >= 0 && trickIndex < counts.Length)
            {
                counts[trickIndex] += 1f;
            }
        }

        /// <summary>
        /// Sets every per-trick total of the four chain places back to zero; the arrays keep their
        /// size.
        /// </summary>
        public void ClearTotals()
        {
            for (int i = 0; i < ChainTotal; i++)
            {
                float[] counts = this[i];
                if (counts != null)
                {
                    Array.Clear(counts, 0, counts.Length);
                }
            }
        }

        public float[] this [int i]
        {
            get
            {
                // Any index other than 0 to 3 returns null.
                float[] val = null;
                switch (i)
                {
                case 0:
                    val = Stunts1;
                    break;
                case 1:
                    val = Stunts2;
                    break;
                case 2:
                    val = Stunts3;
                    break;
                case 3:
                    val = Stunts4;
                    break;
                }
                return val;
            }
        }
    }
}
