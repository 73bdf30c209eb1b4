/*
 * Markup extension that supplies the values of an enum type as an array. EnumType accepts an enum
 * or a nullable enum and rejects anything else when it is set, and ProvideValue throws if it was
 * never set.
 */
using System;
using System.Windows.Markup;

namespace Zalbezo.Common.WPF.Extensions
{
    public class EnumBindingSourceExtension : MarkupExtension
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

        public EnumBindingSourceExtension() { }

        public EnumBindingSourceExtension(Type enumType)
        {
            EnumType = enumType;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (null == _enumType)
                throw new InvalidOperationException("The EnumType must be specified.");

            Type actualEnumType = Nullable.GetUnderlyingType(_enumType) ?? _enumType;
            Array enumValues = Enum.GetValues(actualEnumType);

            // A plain enum gets its values as is. A nullable enum gets an array one longer with
            // the values copied from index 1; the element type is the enum, so index 0 holds its
            // zero value, e.g. A, A, B for an enum with A = 0 and B = 1.
            if (actualEnumType == _enumType)
                return enumValues;

            Array tempArray = Array.CreateInstance(actualEnumType, enumValues.Length + 1);
            enumValues.CopyTo(tempArray, 1);
            return tempArray;
        }
    }
}
