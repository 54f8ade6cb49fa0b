// Stand-in for MegaShapes (Chris West): the base of a loft's layers (see MegaShapeLoft).
using UnityEngine;

public class MegaLoftLayerBase : MonoBehaviour
{
}
