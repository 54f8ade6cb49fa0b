// Stand-in for MegaShapes (Chris West): an axis setting of a loft layer. The game only stores and
// copies it.
public enum MegaAxis
{
}
