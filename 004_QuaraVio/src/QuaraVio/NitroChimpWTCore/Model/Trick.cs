using System;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// What one trick is worth each time it is done: score, turbo, experience, points and cash.
    /// The tricks controller holds one per trick type, set in the inspector.
    /// </summary>
    [Serializable]
    public class Trick
    {
        [SerializeField]
        private TrickType type;

        [SerializeField]
        private float baseScore;

        [SerializeField]
        private float baseTurboAdd;

        [SerializeField]
        private float baseExpAdd;

        [SerializeField]
        private float baseApAdd;

        [SerializeField]
        private float baseCashAdd;

        public TrickType Type
        {
            get { return type; }
            set { type = value; }
        }

        public float BaseScore
        {
            get { return baseScore; }
            set { baseScore = value; }
        }

        /// <summary>
        /// Turbo time added to the vehicle.
        /// </summary>
        public float BaseTurboAdd
        {
            get { return baseTurboAdd; }
            set { baseTurboAdd = value; }
        }

        public float BaseExpAdd
        {
            get { return baseExpAdd; }
            set { baseExpAdd = value; }
        }

        public float BaseApAdd
        {
            get { return baseApAdd; }
            set { baseApAdd = value; }
        }

        public float BaseCashAdd
        {
            get { return baseCashAdd; }
            set { baseCashAdd = value; }
        }
    }
}
