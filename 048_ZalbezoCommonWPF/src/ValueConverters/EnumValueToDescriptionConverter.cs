/*
 * Turns an enum value into its description through GetDescription and turns a description string
 * back into an enum value through EnumHelpers.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.Common.WPF.ValueConverters
{
    public class EnumValueToDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only boxed enums are accepted; any other value, null included, throws.
            if (value is Enum)
                return ((IConvertible) value).GetDescription<IConvertible>();
            else
                throw new Exception("value should be of Type");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must carry the enum Type; anything else becomes null here.
            Type enumType = parameter as Type;
            return EnumHelpers.GetValueFromDescription((string) value, enumType);
        }
    }
}
