// Stand-in for MegaShapes (Chris West): carves a terrain along a loft's surface. Only the game's
// editor tooling uses it; here it holds the loft it is given and carves nothing.
using UnityEngine;

public class MegaLoftTerrainCarve : MonoBehaviour
{
    public MegaShapeLoft surfaceLoft;
}
