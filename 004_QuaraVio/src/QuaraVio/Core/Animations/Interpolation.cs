namespace QuaraVio.Core.Animations
{
    /// <summary>
    /// Interpolation curves between a start and an end value over a time t from 0 to 1: t = 0 gives
    /// start and t = 1 gives end. The eased curves are the usual Penner easing equations.
    /// </summary>
    public static class Interpolation
    {
        /// <summary>
        /// How far EaseOutBack overshoots the end before it settles (about 10%).
        /// </summary>
        private const float BACK_OVERSHOOT = 1.70158f;

        /// <summary>
        /// Straight line from start to end.
        /// </summary>
        public static float Linear(float start, float end, float t)
        {
            return start + (end - start) * t;
        }

        /// <summary>
        /// Fast at first and slowing down to the end (quadratic).
        /// </summary>
        public static float EaseOutQuad(float start, float end, float t)
        {
            return start - (end - start) * t * (t - 2f);
        }

        /// <summary>
        /// Slowing down to the end, which it passes a little before coming back to it.
        /// </summary>
        public static float EaseOutBack(float start, float end, float t)
        {
            float shifted = t - 1f;
            return start + (end - start) * (shifted * shifted * ((BACK_OVERSHOOT + 1f) * shifted + BACK_OVERSHOOT) + 1f);
        }
    }
}
