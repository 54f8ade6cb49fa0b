/*
 * Material property kinds a motion can drive, from Color to TexEnv.
 */
namespace MaterialMotion
{
    public enum MotionPropertyType
    {
        Color,
        Vector,
        Float,
        Range,
        TexEnv
    }
}
