/*
 * Maps a boolean binding value to one of two bitmaps, with an optional parameter that inverts the
 * mapping. The constructor loads the images from pack URIs, and TrueImage and FalseImage can
 * replace them; ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Zalbezo.Common.WPF.ValueConverters
{
    public class BooleanToImageConverter : IValueConverter
    {
        public BooleanToImageConverter()
        {
            TrueImage = new BitmapImage(new Uri("pack://application:,,,/Zalbezo.Common.WPF;component/Resources/Images/check.png"));
            FalseImage = new BitmapImage(new Uri("pack://application:,,,/Zalbezo.Common.WPF;component/Resources/Images/delete.png"));
        }

        public BitmapImage TrueImage { get; set; }
        public BitmapImage FalseImage { get; set; }

        /// <summary>
        /// Names accepted in the binding parameter. Enum.Parse matches them case-sensitively and
        /// throws on any other name.
        /// </summary>
        enum Parameters
        {
            Normal,
            Inverted
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                bool boolValue = (bool) value;
                Parameters parameterValue = Parameters.Normal;

                // A parameter that is not null must be a string, or the cast fails.
                if (parameter != null)
                    parameterValue =
                        (Parameters) Enum.Parse(typeof (Parameters), (string) parameter);

                // Inverted flips the value, so true with Inverted yields FalseImage.
                boolValue = parameterValue == Parameters.Normal ? boolValue : !boolValue;

                if (!boolValue)
                    return FalseImage;
                else
                    return TrueImage;
            }
            // Any value that is not a bool, null included, yields null and no image.
            return null;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
