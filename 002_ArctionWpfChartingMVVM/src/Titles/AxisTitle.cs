/*
 * Holds the axis title element together with the converters it relies on. AxisTitle exposes an
 * alignment value and a distance from the axis as dependency properties; their changed callbacks
 * mirror each new value into an internal field and call SignalChanged only when that field
 * actually changes. GeneralTypeConverter turns any object into a byte array and back with the
 * chart's TreeBinarySerializer, and lists properties sorted by name. StringToDoubleConverter is a
 * one-way binding converter that accepts commas as decimal separators, and WpfFontConverter parses
 * font strings made of a family followed by comma-separated size and style tokens.
 */
using Arction.Wpf.ChartingMVVM.TypeConverters;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Arction.Wpf.ChartingMVVM.ChartMath;



namespace Arction.Wpf.ChartingMVVM.Titles
{
    /// <summary>
    /// Axis title. Shows title text for axis.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter)), Description("Axis title. Shows title text for axis.")]
    [Serializable]
    public class AxisTitle : Arction.Wpf.ChartingMVVM.Titles.BorderedFilledTitle
    {
        /// <summary>
        /// Mirror of AlignToValue, kept in step by AxisTitleAlignToAxisValue_Changed; 0 matches the
        /// property's registered default.
        /// </summary>
        internal double m_dAlignToValue = 0;
        /// <summary>
        /// Mirror of DistanceToAxis, kept in step by AxisTitleDistanceFromAxis_Changed; 10 matches
        /// the registered default.
        /// </summary>
        internal int m_iDistanceFromAxis = 10;
        [NonSerialized]
        internal int m_autoDistance = 10;

        /// <summary>
        /// Constructor.
        /// </summary>
        public AxisTitle()
        {


            // Every constructor calls this, so each new title starts with the default axis title
            // color.
            InitializeColors();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner object.</param>
        public AxisTitle(IChartNode owner)
            : base(owner)
        {
            InitializeColors();
        }

        internal AxisTitle(IChartNode owner, ParentItemType parentItemType)
            : base(owner, parentItemType)
        {
            InitializeColors();
        }

        void InitializeColors()
        {

            // Both color fields are passed by reference, so the UI color and its rendering-side
            // counterpart come from the same default.
            ChartTools.InitColor(ref m_colorUI, DefaultColors.AxisTitleColor, ref m_colorRD);
            // SetCurrentValue makes the Color property match without replacing a binding or local
            // value, unlike SetValue.
            this.SetCurrentValue(TitleBase.ColorProperty, m_colorUI);


        }



        /// <summary>
        /// m_autoDistance is excluded from serialization, so it is restored to 10 here; the
        /// rendering color is rebuilt from the deserialized UI color so the two stay in step.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {



            m_autoDistance = 10;

            m_colorRD = m_colorUI.ToRenderingColor();

        }

        /// <summary>
        /// Gets string representation of the control.
        /// </summary>
        /// <returns>String representation of the control.</returns>
        public override string ToString()
        {
            // Returns an empty string, so any display built on ToString shows no text for the
            // title object.
            return "";
        }







        #region Dependency properties

        private static void AxisTitleAlignToAxisValue_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AxisTitle title = (AxisTitle)sender;
            double alignToValue = (double)e.NewValue;

            // Setting the same value again, or a value the field already holds, raises no
            // SignalChanged.
            if (title.m_dAlignToValue == alignToValue) return;
            title.m_dAlignToValue = alignToValue;

            title.SignalChanged(0u, null);
        }

        /// <summary>
        /// Gets or sets alignment value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets alignment value. This is a dependency property.")]
        [DefaultValue(0)]
        public double AlignToValue
        {
            get
            {
                return (double)GetValue(AlignToValueProperty);
            }
            set
            {
                SetValue(AlignToValueProperty, value);
            }
        }
        /// <summary>
        /// Dependency property.
        /// </summary>
        public static readonly DependencyProperty AlignToValueProperty =
          DependencyProperty.Register("AlignToValue", typeof(double), typeof(AxisTitle), new PropertyMetadata(0.0, AxisTitleAlignToAxisValue_Changed));





        /// <summary>
        /// Gets or sets title distance from axis line. 
        /// Value is ignored, if AxisTitleAutoPlacement is enabled. This is a dependency property.
        /// </summary>
        [Description("Gets or sets title distance from axis line. Value is ignored, if AxisTitleAutoPlacement is enabled. This is a dependency property.")]
        [DefaultValue(10)]
        public int DistanceToAxis
        {
            get
            {
                return (int)GetValue(DistanceToAxisProperty);
            }
            set
            {
                SetValue(DistanceToAxisProperty, value);
            }
        }
        /// <summary>
        /// Dependency property.
        /// </summary>
        public static readonly DependencyProperty DistanceToAxisProperty =
          DependencyProperty.Register("DistanceToAxis", typeof(int), typeof(AxisTitle), new PropertyMetadata(10, AxisTitleDistanceFromAxis_Changed));
        /// <summary>
        /// Same pattern as the alignment callback: copy into m_iDistanceFromAxis, then signal only
        /// on a real change.
        /// </summary>
        private static void AxisTitleDistanceFromAxis_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AxisTitle title = (AxisTitle)sender;
            int distanceFromAxis = (int)e.NewValue;

            if (title.m_iDistanceFromAxis == distanceFromAxis) return;
            title.m_iDistanceFromAxis = distanceFromAxis;

            title.SignalChanged(0u, null);
        }

        #endregion

        #region Cloning

        /// <summary>
        /// Make a copy of this object.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning calls this to get a blank AxisTitle from the parameterless
            // constructor; WPF then copies the property values onto it.
            return new AxisTitle();
        }

        #endregion
    }
}



namespace Arction.Wpf.ChartingMVVM.TypeConverters
{
    /// <summary>
    /// General type converter.
    /// </summary>
    [Serializable]
    [Description("General type converter.")]
    public class GeneralTypeConverter : System.ComponentModel.TypeConverter
    {
        /// <summary>
        /// Get object properties.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // value must not be null; Sort with no arguments orders the descriptors by property
            // name.
            return TypeDescriptor.GetProperties(value.GetType(), attributes).Sort();
        }

        /// <summary>
        /// Get if object properties are supported.
        /// </summary>
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Convert from.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Null stays null, byte arrays are deserialized, and any other input goes to the base
            // TypeConverter, which throws NotSupportedException for types it cannot handle.
            if (value == null) return null;
            if (value is byte[]) return ConvertFromByteArray(context, culture, value, typeof(object));
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Convert to.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Serializing path: a null or empty result is raised as NotSupportedException instead
            // of being returned.
            if (destinationType == typeof(byte[]))
            {


                byte[] returnArray = ConvertToByteArray(context, culture, value, destinationType);

                if (returnArray == null || returnArray.Length == 0)
                {
                    throw new NotSupportedException();
                }

                return returnArray;
            }
            else
                if (value is byte[]) return ConvertFromByteArray(context, culture, value, destinationType);
            // Reached only when the destination is not byte[] and value is not a byte array; a
            // byte-array value is deserialized instead, whatever destinationType asks for.
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Wraps the bytes in a MemoryStream, reads an ItemDataSet from it and rebuilds the object
        /// with the static DeserializeItem; the type argument is not used.
        /// </summary>
        object ConvertFromByteArray(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type type)
        {
            Serialization.TreeBinarySerializer newDeserializationEngine = new Serialization.TreeBinarySerializer();
            newDeserializationEngine.SerializationSelection = Serialization.TreeBinarySerializer.SelectionMode.All;
            System.IO.MemoryStream memStream = new System.IO.MemoryStream(value as byte[]);

            // Currently object input.
            object returnObject = Serialization.TreeBinarySerializer.DeserializeItem(Serialization.TreeBinarySerializer.ItemDataSet.ReadFrom(memStream));

            memStream.Dispose();
            newDeserializationEngine.Dispose();

            return returnObject;
        }
        /// <summary>
        /// Serializes value with SerializationSelection set to All, writes the resulting
        /// ItemDataSet into a MemoryStream and copies the stream's contents out as an array.
        /// </summary>
        byte[] ConvertToByteArray(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type type)
        {
            Serialization.TreeBinarySerializer newDeserializationEngine = new Serialization.TreeBinarySerializer();
            newDeserializationEngine.SerializationSelection = Serialization.TreeBinarySerializer.SelectionMode.All;

            // Currently object input.
            Arction.Wpf.ChartingMVVM.Serialization.TreeBinarySerializer.ItemDataSet serializedItem
              = newDeserializationEngine.SerializeItem(value);

            System.IO.MemoryStream memStream = new System.IO.MemoryStream();
            serializedItem.WriteTo(memStream);

            // WriteTo leaves the position at the end, so without rewinding, Read would return 0
            // bytes and the array would never be filled.
            memStream.Position = 0;
            byte[] outputBytes = new byte[memStream.Length];
            // A MemoryStream returns the full requested count in one Read when that many bytes
            // remain, so this single call fills the array.
            memStream.Read(outputBytes, 0, (int)memStream.Length);
            memStream.Dispose();
            newDeserializationEngine.Dispose();

            return outputBytes;
        }

        /// <summary>
        /// Check if type conversion is possible.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            bool value = base.CanConvertFrom(context, sourceType);
            // Byte arrays are always accepted on top of whatever the base converter allows;
            // CanConvertTo below does the same for byte[] as a target.
            if (sourceType == typeof(System.Byte[])) return true;
            return value;
        }
        /// <summary>
        /// Check if type conversion is possible.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            bool value = base.CanConvertTo(context, destinationType);
            if (destinationType == typeof(System.Byte[])) return true;
            return value;
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        public GeneralTypeConverter()
        {
        }
    }



    [Description("String to double converter.")]
    [System.Windows.Data.ValueConversion(typeof(string), typeof(double))]
    public class StringToDoubleConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Replaces every comma with a dot before invariant parsing, so "1,5" gives 1.5, but
        /// "1,000.5" becomes "1.000.5" and fails. Any exception, including the one a null input
        /// causes, yields false with d left as NaN.
        /// </summary>
        static bool TryParseDouble(string input, out double d)
        {
            d = double.NaN;
            try
            {
                input = input.Replace(',', '.');
                d = double.Parse(input, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                return false;
            }
            return true;
        }
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double result;
            // A non-string value becomes null here, fails to parse and is passed back unchanged,
            // as is any string that cannot be parsed.
            if (TryParseDouble(value as string, out result))
            {
                return result;
            }
            else
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way converter: converting back to the source always throws.
            throw new NotSupportedException();
        }
        #endregion
    }
}

namespace Arction.Wpf.ChartingMVVM.TypeConverters
{
    /// <summary>
    /// Converts values between WpfFont and string.
    /// </summary>
    class WpfFontConverter : System.ComponentModel.TypeConverter
    {
        public override System.ComponentModel.PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // Same name-sorted property list as GeneralTypeConverter; value must not be null here
            // either.
            return TypeDescriptor.GetProperties(value.GetType(), attributes).Sort();
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Check if type conversion is possible.
        /// </summary>
        public bool CanConvertToType(Type fx)
        {
            // WpfFont and string are accepted both as targets here and as sources in
            // CanConvertFromType; other types fall back to the base rules.
            if (fx == typeof(Arction.Wpf.ChartingMVVM.WpfFont)) return true;
            if (fx == typeof(string)) return true;
            return base.CanConvertTo(fx);
        }
        /// <summary>
        /// Check if type conversion is possible.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type fx)
        {
            return CanConvertToType(fx);
        }

        /// <summary>
        /// Check if type conversion is possible.
        /// </summary>
        public bool CanConvertFromType(Type fx)
        {
            if (fx == typeof(Arction.Wpf.ChartingMVVM.WpfFont)) return true;
            if (fx == typeof(string)) return true;
            return base.CanConvertFrom(fx);
        }
        /// <summary>
        /// Check if type conversion is possible.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type fx)
        {
            return CanConvertFromType(fx);
        }

        /// <summary>
        /// Convert type.
        /// </summary>
        public object ConvertToType(object fx, Type outputType)
        {
            // WpfFont to string uses WpfFont.ToString, string to WpfFont always parses with the
            // invariant culture, and any other pair goes to the base converter.
            if (fx is Arction.Wpf.ChartingMVVM.WpfFont && outputType == typeof(string)) return (fx as Arction.Wpf.ChartingMVVM.WpfFont).ToString();
            else if (fx is string && outputType == typeof(Arction.Wpf.ChartingMVVM.WpfFont)) return ConvertStringToWpfFont(fx as string, System.Globalization.CultureInfo.InvariantCulture);
            return base.ConvertTo(fx, outputType);
        }
        /// <summary>
        /// Convert type.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object fx, Type outputType)
        {
            if (fx is Arction.Wpf.ChartingMVVM.WpfFont && outputType == typeof(string)) return (fx as Arction.Wpf.ChartingMVVM.WpfFont).ToString();
            else if (fx is string && outputType == typeof(Arction.Wpf.ChartingMVVM.WpfFont)) return ConvertStringToWpfFont(fx as string, System.Globalization.CultureInfo.InvariantCulture);
            return base.ConvertTo(context, culture, fx, outputType);
        }

        /// <summary>
        /// Convert type.
        /// </summary>
        public object ConvertFromObject(object fx)
        {
            // Unlike ConvertFrom below, this parses with the invariant culture rather than a
            // caller-supplied one.
            if (fx is string) return ConvertStringToWpfFont(fx as string, System.Globalization.CultureInfo.InvariantCulture);
            return base.ConvertFrom(fx);
        }
        /// <summary>
        /// Convert type.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object fx)
        {
            // The caller's culture is passed on to FontSizeConverter, so it affects how the size
            // token is read.
            if (fx is string) return ConvertStringToWpfFont(fx as string, culture);
            return base.ConvertFrom(context, culture, fx);
        }


        /// <summary>
        /// Splits on commas: the first part is the family, and each later trimmed part is a size
        /// token if it contains a digit, otherwise a style token. For example, "Segoe UI, 10pt, b_"
        /// gives family "Segoe UI", bold, and size "10pt", which FontSizeConverter turns into about
        /// 13.33 device-independent units (10 × 96 / 72). A string without a comma is passed whole
        /// to the single-argument WpfFont constructor.
        /// </summary>
        static object ConvertStringToWpfFont(string fx, System.Globalization.CultureInfo culture)
        {
            string[] parts = fx.Split(',');
            if (1 < parts.Length)
            {
                int numParts = parts.Length;
                Boolean italic = false;
                Boolean bold = false;
                string fontSize = null;
                for (int item = 1; item < numParts; item++)
                {
                    string part = parts[item].Trim();

                    // The digit test runs first, so a part such as "b_2" becomes the size; if
                    // several parts contain digits, the last one wins.
                    if (part.Contains('0') || part.Contains('1') || part.Contains('2') || part.Contains('3') || part.Contains('4') ||
                       part.Contains('5') || part.Contains('6') || part.Contains('7') || part.Contains('8') || part.Contains('9'))
                        fontSize = part;

                    else if (2 <= part.Length)
                    {
                        // Parts shorter than two characters, such as the empty part after a
                        // trailing comma, never reach this point; longer parts must start with b_
                        // or i_ in any letter case, or NotSupportedException is thrown.
                        string startString = part.Substring(0, 2);

                        if (startString.Equals("b_", StringComparison.InvariantCultureIgnoreCase))
                        {
                            bold = true;
                        }

                        else if (startString.Equals("i_", StringComparison.InvariantCultureIgnoreCase))
                        {
                            italic = true;
                        }

                        else throw new NotSupportedException("Type text character style identification: \"" + startString + "\" not supported");
                    }
                }

                // Size used when no part contained a digit.
                double FontSizeNbl = 12;
                if (fontSize != null)
                {
                    FontSizeNbl = (double)new System.Windows.FontSizeConverter().ConvertFrom(null, culture, fontSize);

                }
                // The family part is not trimmed, and both the converted size and the raw size
                // text (null when no size was given) are passed on.
                return new Arction.Wpf.ChartingMVVM.WpfFont(parts[0], FontSizeNbl, fontSize, bold, italic);
            }
            else return new Arction.Wpf.ChartingMVVM.WpfFont(fx);
        }

    }


}
