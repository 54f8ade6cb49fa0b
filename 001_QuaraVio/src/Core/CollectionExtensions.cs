/*
 * List helpers: add an item only if Contains finds no equal item, and find a reference point's
 * transform by Id.
 */
using QuaraVio.ActionProcessing;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace QuaraVio.Core
{
  public static class CollectionExtensions
  {
    public static void UniqueAdd<T>(this IList<T> @this, T itemAdd)
    {
      if (!@this.Contains(itemAdd))
      {
        @this.Add(itemAdd);
      }
    }

    public static Transform GetTransform(this ActionObjectReferencePoint[] referencePoints, string id)
    {
      // Ids are matched with string.Compare; the first match wins, and null is returned when none
      // matches.
      return referencePoints.Where(refPoint => string.Compare(refPoint.Id, id) == 0).Select(refPoint => refPoint.PointTransform).FirstOrDefault();
    }
  }
}
