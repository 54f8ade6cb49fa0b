using System.Collections.Generic;

namespace QuaraVio.NitroChimpWTCore
{
    /// <summary>
    /// Equip helpers for the part sets of vehicles and characters. Each slot is a reference point
    /// name and holds at most one part; the helpers return new arrays and leave the given ones
    /// unchanged.
    /// </summary>
    public static class PartExtensions
    {
        /// <summary>
        /// Returns the set with the part fitted: a part on the same reference point is replaced in
        /// its place, otherwise the part is added at the end. A part already in the set (same id)
        /// is not added twice. A part with no reference point takes no slot, so it replaces only
        /// itself. A null part returns the set as it is; a null set gives a set of the part alone.
        /// </summary>
        public static T[] EquipPart<T>(this T[] parts, T part) where T : BasePart
        {
            if (part == null)
            {
                return parts;
            }

            var result = new List<T>();
            bool placed = false;

            if (parts != null)
            {
                for (int i = 0; i < parts.Length; i++)
                {
                    T current = parts[i];
                    if (current == null)
                    {
                        continue;
                    }

                    bool sameSlot = !string.IsNullOrEmpty(part.PartReferencePointName) &&
                                    string.Compare(current.PartReferencePointName, part.PartReferencePointName) == 0;
                    bool samePart = string.Compare(current.Id, part.Id) == 0;

                    if (sameSlot || samePart)
                    {
                        if (!placed)
                        {
                            result.Add(part);
                            placed = true;
                        }
                    }
                    else
                    {
                        result.Add(current);
                    }
                }
            }

            if (!placed)
            {
                result.Add(part);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Returns the set with the entry of the same id replaced by the given part, so an
        /// equipped part picks up its new data; a part that is not equipped is not added. A null
        /// part or set returns the set as it is.
        /// </summary>
        public static T[] UpdateEquippedPart<T>(this T[] parts, T part) where T : BasePart
        {
            if (parts == null || part == null)
            {
                return parts;
            }

            var result = new T[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                result[i] = parts[i] != null && string.Compare(parts[i].Id, part.Id) == 0 ? part : parts[i];
            }

            return result;
        }

        /// <summary>
        /// Returns the set without the parts on the given reference point; a null set stays null.
        /// </summary>
        public static T[] RemoveIncompatibleParts<T>(this T[] parts, string referencePointName) where T : BasePart
        {
            if (parts == null)
            {
                return null;
            }

            var result = new List<T>();
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i] != null && string.Compare(parts[i].PartReferencePointName, referencePointName) != 0)
                {
                    result.Add(parts[i]);
                }
            }

            return result.ToArray();
        }
    }
}
