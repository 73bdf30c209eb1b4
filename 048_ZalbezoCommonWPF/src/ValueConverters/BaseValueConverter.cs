using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zalbezo.Common.WPF.ValueConverters
{
    /// <summary>
    /// A value converter that XAML can also use as a markup extension; every use shares one instance of
    /// <typeparamref name="T"/>.
    /// </summary>
    public abstract class BaseValueConverter<T> : MarkupExtension, IValueConverter where T : class, new()
    {
        private static T _converter;

        public override object ProvideValue(IServiceProvider serviceProvider) => _converter ??= new T();

        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public abstract object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}
