/*
 * Frame action that calls ExecuteSecondUpdate at most once per frame, once WaitTime seconds of
 * game time (1 by default) have passed since the last call.
 */
using UnityEngine;

namespace QuaraVio.ActionProcessing
{
    public abstract class EntityActionSecondsTimeAction<TActionObject> : EntityActionFrameTimeAction<TActionObject> where TActionObject : class, IActionObject
    {
        public float WaitTime
        {
            get
            {
                return waitTime;
            }
            set
            {
                waitTime = value;
            }
        }

        public float CurrentDeltaTime
        {
            get
            {
                return Time.time - prevTime;
            }
        }

        /// <summary>
        /// Taken at construction, so the first call comes WaitTime after the object was created,
        /// not after it was added.
        /// </summary>
        private float prevTime = Time.time;
        private float waitTime = 1;

        public EntityActionSecondsTimeAction() : base() { }

        public override void ExecuteFrameUpdate()
        {
            if (CurrentDeltaTime >= waitTime)
            {
                // Resets to the current frame time, not to prevTime plus waitTime: with wait 1 and
                // a last call at 3.0, a frame at 4.02 calls it and the next is due at 5.02.
                prevTime = Time.time;
                ExecuteSecondUpdate();
            }
        }

        protected abstract void ExecuteSecondUpdate();
    }
}
