/*
 * Adds an empty AIInput MonoBehaviour to the NitroChimpWT/Input component menu.
 */
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.GameInput
{
    [AddComponentMenu("NitroChimpWT/Input/AIInput")]
    public class AIInput : MonoBehaviour
    {

    }
}
