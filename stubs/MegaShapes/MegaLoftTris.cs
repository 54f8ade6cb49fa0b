// Stand-in for MegaShapes (Chris West): the triangles of one piece of a loft. The game only keeps
// empty lists of them.
public class MegaLoftTris
{
}
