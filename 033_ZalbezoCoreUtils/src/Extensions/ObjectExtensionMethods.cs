/*
 * Reflection helpers that copy property values from one object onto another. CopyPropertiesFrom
 * matches public properties by identical name and type, while MatchPropertiesFrom maps only child
 * properties tagged with MatchParentAttribute to a parent property named by that attribute.
 */
using System;
using System.Reflection;

namespace Zalbezo.CoreUtils.Extensions;

/// <summary>
/// Put on a child property to name the parent property that MatchPropertiesFrom reads from.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class MatchParentAttribute : Attribute
{
    public readonly string ParentPropertyName;

    public MatchParentAttribute(string parentPropertyName)
    {
        ParentPropertyName = parentPropertyName;
    }
}

public static class ObjectExtensionMethods
{
    public static void CopyPropertiesFrom(this object self, object parent)
    {
        if (parent == null)
        {
            return;
        }
        var parentProperties = parent.GetType().GetProperties();
        var childProperties = self.GetType().GetProperties();

        foreach (var parentProperty in parentProperties)
        {
            foreach (var childProperty in childProperties)
            {
                // A pair is copied only when names and types are identical, the parent value is
                // non-null and the child property has a set accessor, so null parent values leave
                // the child value unchanged.
                if (parentProperty.Name == childProperty.Name && parentProperty.PropertyType == childProperty.PropertyType && parentProperty.GetValue(parent) != null && childProperty.SetMethod != null)
                {
                    childProperty.SetValue(self, parentProperty.GetValue(parent));
                    // Once a value is copied, the search moves on to the next parent property.
                    break;
                }
            }
        }
    }

    public static void MatchPropertiesFrom(this object self, object parent)
    {
        var childProperties = self.GetType().GetProperties();

        foreach (var childProperty in childProperties)
        {
            object[] customAttributes = childProperty.GetCustomAttributes(typeof(MatchParentAttribute), true);
            var customAttributeFound = false;
            MatchParentAttribute matchParentAttribute = null;

            foreach (var attribute in customAttributes)
            {
                // This is an exact type comparison, so subclasses of MatchParentAttribute are not
                // treated as matches.
                if (attribute.GetType() == typeof(MatchParentAttribute))
                {
                    customAttributeFound = true;
                    matchParentAttribute = (MatchParentAttribute) attribute;
                    break;
                }
            }


            if (customAttributeFound)
            {
                var parentProperties = parent.GetType().GetProperties();
                object parentProperty = null;

                foreach (var propertyInfo in parentProperties)
                {
                    // The parent property must have the same type as the child property as well as
                    // the named name.
                    if (propertyInfo.Name == matchParentAttribute.ParentPropertyName && propertyInfo.PropertyType == childProperty.PropertyType)
                    {
                        parentProperty = propertyInfo.GetValue(parent);
                    }
                }

                // This runs even when no parent property matched, so in that case the child
                // property is set to null.
                childProperty.SetValue(self, parentProperty);
            }
        }
    }
}
