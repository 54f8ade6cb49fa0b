// Stand-in for MegaShapes (Chris West): how a loft builds its frames along the path. The game only
// stores it.
public enum MegaFrameMethod
{
}
