/*
 * A serializable pair of transforms marking where the left and right hands go on the handlebars.
 */
using System;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    [Serializable]
    public class MotorcycleIKTargets
    {
        public Transform leftHandHandle;
        public Transform rightHandHandle;

        public MotorcycleIKTargets() { }
    }
}
