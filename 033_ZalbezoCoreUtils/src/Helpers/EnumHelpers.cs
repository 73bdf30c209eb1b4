/*
 * Uses reflection to map enum values to display text and back. A value's text is its
 * DescriptionAttribute when one is present, and otherwise its member name. GetDescriptions and
 * GetToolTips return string arrays parallel to Enum.GetValues, and the string-to-value methods
 * search the enum's fields for a matching description or name.
 */
using Zalbezo.Common.DataTypes;
using Zalbezo.Common.DataTypes.Attributes;
using System;
using System.ComponentModel;
using System.Reflection;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class EnumHelpers
    {
        /// <summary>
        /// A pass-through to Enum.GetValues; its order defines the indexes of the arrays that
        /// GetDescriptions and GetToolTips return.
        /// </summary>
        public static Array GetValues(Type enumType)
        {
            return Enum.GetValues(enumType);
        }

        public static Array GetDescriptions(Type enumType)
        {
            if (!enumType.IsEnum)
            {
                throw new ArgumentException("Type must be for an Enum.");
            }

            // Enum.GetValues orders members by their underlying values, and the result array
            // follows that order.
            Array enumValues = Enum.GetValues(enumType);

            // gets the length of the enum
            int enumValuesLength = enumValues.Length;

            // creates an array for the size of the enum
            // of type string
            Array descriptions = Array.CreateInstance(typeof(string), enumValuesLength);

            // starts at -1 since the foreach loop
            // starts with enumValuesCounter = 0
            int enumValuesCounter = -1;

            foreach (object key in enumValues)
            {
                enumValuesCounter++;

                // GetMember on the name returns the field that carries the attributes; a member
                // without a DescriptionAttribute keeps its own name.
                MemberInfo[] mi = enumType.GetMember(enumType.GetEnumName(key));
                string description = mi[0].Name;

                // Gets the description from the attribute
                object[] attrs = mi[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attrs.Length > 0)
                {
                    description = ((DescriptionAttribute)attrs[0]).Description;
                }

                // sets the description to the current
                // index of our descriptions array
                descriptions.SetValue(description, enumValuesCounter);
            }

            return descriptions;
        }

        public static Array GetToolTips(Type enumType)
        {
            if (!enumType.IsEnum)
            {
                throw new ArgumentException("Type must be for an Enum.");
            }

            Array enumValues = Enum.GetValues(enumType);

            // gets the length of the enum
            int enumValuesLength = enumValues.Length;

            // creates an array for the size of the enum
            // of type string
            Array tooltips = Array.CreateInstance(typeof(string), enumValuesLength);

            // starts at -1 since the foreach loop
            // starts with enumValuesCounter = 0
            int enumValuesCounter = -1;

            foreach (object key in enumValues)
            {
                enumValuesCounter++;

                MemberInfo[] mi = enumType.GetMember(enumType.GetEnumName(key));
                // The tooltip defaults to the member's description text, so an entry without a
                // ToolTipAttribute shows the same text as in GetDescriptions.
                string description = GetDescription((IConvertible)enumValues.GetValue(enumValuesCounter));

                // Gets the tooltip from the attribute
                object[] attrs = mi[0].GetCustomAttributes(typeof(ToolTipAttribute), false);
                if (attrs.Length > 0)
                {
                    description = ((ToolTipAttribute)attrs[0]).ToolTip;
                }

                // sets the tooltip to the current
                // index of our tooltips array
                tooltips.SetValue(description, enumValuesCounter);
            }

            return tooltips;
        }

        /// <summary>
        /// Returns null when e is not an enum or when its value matches no defined member, such as
        /// a cast number with no member or an unlisted flag combination. Otherwise it returns the
        /// description or the member name.
        /// </summary>
        public static string GetDescription<T>(this T e)
            where T : IConvertible
        {
            string description = null;

            if (e is Enum)
            {
                Type type = e.GetType();

                // Scans the values linearly and compares boxed values with Equals, which requires
                // both the same enum type and the same value.
                foreach (object value in Enum.GetValues(type))
                {
                    if (value.Equals(e))
                    {
                        var info = type.GetMember(type.GetEnumName(value));
                        description = info[0].Name;

                        object[] attrs = info[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
                        if (attrs.Length > 0)
                        {
                            description = ((DescriptionAttribute)attrs[0]).Description;
                            break;
                        }

                        break;
                    }
                }
            }

            return description;
        }        
        
        /// <summary>
        /// Scans the public fields in order and returns the first match as a boxed value, or null
        /// if nothing matches. Matching is exact and case-sensitive. A field that has a
        /// DescriptionAttribute matches only by its description, never by its name.
        /// </summary>
        public static object GetValueFromDescription(this string description, Type type)
        {
            if (!type.IsEnum)
            {
                throw new InvalidOperationException();
            }
            foreach (FieldInfo field in type.GetFields())
            {
                if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
                {
                    if (attribute.Description == description)
                    {
                        return field.GetValue(null);
                    }
                }
                else
                {
                    if (field.Name == description)
                    {
                        return field.GetValue(null);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Runs the same search typed to T. With no match it returns default(T), the enum's zero
        /// value, which cannot be told apart from a member whose value really is zero.
        /// </summary>
        public static T GetValueFromDescription<T>(this string description)
        {
            Type type = typeof(T);
            if (!type.IsEnum)
            {
                throw new InvalidOperationException();
            }
            foreach (FieldInfo field in type.GetFields())
            {
                if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
                {
                    if (attribute.Description == description)
                    {
                        return (T)field.GetValue(null);
                    }
                }
                else
                {
                    if (field.Name == description)
                    {
                        return (T)field.GetValue(null);
                    }
                }
            }
            return default;
        }

        /// <summary>
        /// This Enum.TryParse overload is case-sensitive and also accepts numeric text, so "7"
        /// parses even if no member has value 7; text that cannot be parsed gives default(T).
        /// </summary>
        public static T ToEnum<T>(this string value) where T : struct
        {
            if (!Enum.TryParse(value, out T result))
            {
                return default;
            }

            return result;
        }

        public static T ToEnum<T>(this int value) where T : struct
        {
            // Enum.GetName returns null for an undefined number, and parsing null fails, so an
            // undefined value also ends up as default(T).
            string name = Enum.GetName(typeof(T), value);
            return name.ToEnum<T>();
        }
    }
}
