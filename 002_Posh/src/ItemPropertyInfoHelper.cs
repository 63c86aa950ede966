/*
 * Builds ItemPropertyInfo entries for all public instance properties of a class, walking from the
 * type up through each base class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

public static class ItemPropertyInfoHelper
{
    public static ItemPropertyInfo[] GetAllItemPropertyInfos(this Type type)
    {
        if (type == null) {
            throw new ArgumentNullException(nameof(type));
        }
        if (type.IsInterface) {
            throw new ArgumentException("Interfaces are not supported. Pass a concrete class type.", nameof(type));
        }

        // Keys ignore case, so "Name" and "name" count as one property, and the first one seen,
        // from the most derived class, is kept.
        Dictionary<String, PropertyInfo> selectedProperties = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);

        do
        {
            foreach (PropertyInfo property in type.GetProperties((BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)))
            {
                if (!(selectedProperties.ContainsKey(property.Name)))
                {
                    selectedProperties[property.Name] = property;
                }

            }


            // DeclaredOnly plus this step visits each class once. The loop ends after Object,
            // whose BaseType is null.
            type = type.BaseType;
        } while (type != null);

        var items = selectedProperties.Values
            .Select(p => new ItemPropertyInfo(p.Name, p.PropertyType, p))
            .ToArray();
        return items; 
    }
}
