/*
 * Serializable list of tournament item entries, each holding an id and a badge flag that defaults
 * to true.
 */
using System;

namespace QuaraVio.NitroChimpWTCore.Model
{
    [Serializable()]
    public class TournamentItemsProfile 
    {
        public SuperRacesItem[] items;

        public class SuperRacesItem
        {
            public string id;
            public bool badge = true;
        }
    }
}
