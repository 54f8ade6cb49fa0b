/*
 * Makes a name unique against a list by appending an increasing number.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuaraVio.Core.Util
{
    public class StringUtilities
    {
        public StringUtilities()
        {
        }

        /// <summary>
        /// The number is appended to desiredName itself, and the check uses case-sensitive
        /// List.Contains. Example: "Shift" against {Shift, Shift1} tries Shift1, then returns
        /// Shift2.
        /// </summary>
        public static string GetUniqueNameString(string desiredName, List<string> otherNames)
        {
            string uniqueShiftName = desiredName;
            int index = 1;
            while (otherNames.Contains(uniqueShiftName))
            {
                uniqueShiftName = desiredName + index;
                index++;
            }
            return uniqueShiftName;
        }
    }
}
