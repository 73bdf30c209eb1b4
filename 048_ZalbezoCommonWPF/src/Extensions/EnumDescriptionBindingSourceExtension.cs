/*
 * Markup extension that supplies descriptions of an enum's values, taken from
 * EnumHelpers.GetDescriptions. EnumType accepts only an enum or a nullable enum, and ProvideValue
 * throws if it was never set.
 */
using Zalbezo.CoreUtils.Helpers;
using System;
using System.Windows.Markup;

namespace Zalbezo.Common.WPF.Extensions
{
    public class EnumDescriptionBindingSourceExtension : MarkupExtension
    {
        private Type _enumType;
        public Type EnumType
        {
            get { return _enumType; }
            set
            {
                // Setting the same type again does nothing; null clears the type without the enum
                // check.
                if (value != _enumType)
                {
                    if (null != value)
                    {
                        Type enumType = Nullable.GetUnderlyingType(value) ?? value;

                        if (!enumType.IsEnum)
                            throw new ArgumentException("Type must be for an Enum.");
                    }

                    _enumType = value;
                }
            }
        }

        public EnumDescriptionBindingSourceExtension()
        {
        }

        public EnumDescriptionBindingSourceExtension(Type enumType)
        {
            EnumType = enumType;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (null == _enumType)
                throw new InvalidOperationException("The EnumType must be specified.");

            Type actualEnumType = Nullable.GetUnderlyingType(_enumType) ?? _enumType;
            var enumValues = EnumHelpers.GetDescriptions(actualEnumType);

            // A plain enum returns the helper's array directly. For a nullable enum a new array of
            // the same element type, one slot longer, receives the descriptions from index 1, so
            // index 0 holds that type's default, e.g. null if the elements are strings.
            if (actualEnumType == _enumType)
                return enumValues;

            Array tempArray = Array.CreateInstance(enumValues.GetType().GetElementType(), enumValues.Length + 1);
            enumValues.CopyTo(tempArray, 1);
            return tempArray;
        }
    }
}
