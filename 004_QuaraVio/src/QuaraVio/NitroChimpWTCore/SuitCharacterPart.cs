/*
 * Character part for a suit, extending CharacterPart with an array of suit components and an eyes
 * flag that defaults to true.
 */
using System;
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore
{
    [Serializable()]
    public class SuitCharacterPart : CharacterPart
    {
        /// <summary>
        /// Each entry pairs a ragdoll renderer type with prefab paths.
        /// </summary>
        [SerializeField]
	    private SuitCharacterPartComponent[] suitComponents;
        [SerializeField]
        private bool hasEyes = true;

        public SuitCharacterPartComponent[] SuitComponents
        {
            get{ return suitComponents; }
            set{ suitComponents = value; }
        }

        public bool HasEyes
        {
            get{ return hasEyes; }
            set{ hasEyes = value; }
        }
    }
}
