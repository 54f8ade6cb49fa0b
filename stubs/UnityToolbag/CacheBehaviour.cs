// Stand-in for UnityToolbag (Nick Gravelyn)'s CacheBehaviour: a drop-in MonoBehaviour base that
// caches its component lookups. The game uses none of the cached getters, only the base.
using UnityEngine;

namespace UnityToolbag
{
    public class CacheBehaviour : MonoBehaviour
    {
    }
}
