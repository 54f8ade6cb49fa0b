/*
 * Copies public instance property and field values from one object onto another by reflection,
 * matching members by name. It returns the target, so calls can be chained. Neither argument may
 * be null, because GetType is called on both.
 */
using System.Linq;
using System.Reflection;

namespace EVVEREL.Util
{
    /// <summary>
    /// Extension methods for classes.
    /// </summary>
    public static class ClassExtensions
    {
        /// <summary>
        /// Copies matching properties and members from source to target.
        /// </summary>
        public static T1 MemberwiseCopy<T1, T2>(this T1 obj, T2 otherObject)
            where T1 : class
            where T2 : class
        {
            // Member lists come from the runtime types, not from T1 and T2, so members declared on
            // derived types are included.
            PropertyInfo[] otherProperties = otherObject.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            PropertyInfo[] objProperties = obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (PropertyInfo property in otherProperties)
            {
                PropertyInfo propertyInfo = objProperties.FirstOrDefault(x => x.Name == property.Name);
                
                // A property is copied only when a target property has the same name and exactly
                // the same type; any other source property is skipped.
                if (propertyInfo != null && property.PropertyType == propertyInfo.PropertyType)
                {
                    propertyInfo.SetValue(obj, property.GetValue(otherObject, null), null);
                }
            }

            FieldInfo[] otherFields = otherObject.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
            FieldInfo[] objFields = obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);

            foreach (FieldInfo field in otherFields)
            {
                FieldInfo fieldInfo = objFields.FirstOrDefault(x => x.Name == field.Name);
                
                // Fields match by name only, with no type check, so a same-named field of an
                // incompatible type makes SetValue throw.
                if (fieldInfo != null)
                {
                    fieldInfo.SetValue(obj, field.GetValue(otherObject));
                }
            }

            return obj;
        }
    }
}
