/*
 * Holds the display settings of a polar data cursor: whether the angle and amplitude labels and
 * lines are shown, whether each label uses a dynamic color, the two line styles, and the label
 * background, foreground and border colors. Each setting is stored twice, in an internal m_ field
 * and in a WPF dependency property. Each property's change callback copies the new value into its
 * field and calls EmitChanged(0) to notify the chart. Construction fills the fields first and then
 * pushes them into the properties with SetCurrentValue, and deserialization repeats that push.
 * Disposing releases the two line styles this node owns.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;

namespace Arction.Wpf.ChartingMVVM.DataCursor
{
    /// <summary>
    /// Result table showing information about the closest data value.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
    [Description("Result table showing information about the closest data value.")]
    public class ConfigurePolar : ChartNode
    {
        /// <summary>
        /// Visibility flags for internal readers; they mirror the four visibility dependency
        /// properties and are kept in step only by the change callbacks and Constructor2.
        /// </summary>
        internal bool m_bAngleLabelVisible, m_bAmplitudeLabelVisible,
            m_bAngleLineVisible, m_bAmplitudeLineVisible;
        /// <summary>
        /// AngleLabelDynamicColor.
        /// </summary>
        internal bool m_bAngleLabelDynamicColor;
        /// <summary>
        /// AmplitudeLabelDynamicColor.
        /// </summary>
        internal bool m_bAmplitudeLabelDynamicColor;


        /// <summary>
        /// Line styles for the amplitude and angle lines, created in Constructor with this node as
        /// owner and disposed in Dispose when still set.
        /// </summary>
        internal LineStyle m_AmplitudeLineStyle, m_AngleLineStyle;

        /// <summary>
        /// Label and border colors in the rendering color type. The matching properties hold WPF
        /// Color values: ToColor converts toward the properties, and CreateColorRD or an explicit
        /// cast converts back into these fields.
        /// </summary>
        internal Arction.RenderingDefinitions.ColorRD m_AmplitudeLabelBackground,
            m_AmplitudeLabelForeground, m_AngleLabelBackground, m_AngleLabelForeground,
            m_AngleBorderColor, m_AmplitudeBorderColor;
      
        /// @copydoc ChartNode::ChartNode()
        public ConfigurePolar()
            : this(null)
        {
        }
       
        /// @copydoc ChartNode::ChartNode(object owner)
        public ConfigurePolar(IChartNode owner)
            : base(owner)
        {
            // Both constructors end up here, since the parameterless one chains to this one with a
            // null owner.
            Constructor();
        }

        /// <summary>
        /// Writes the default state into the fields, then calls Constructor2 to copy it into the
        /// dependency properties. These defaults match the metadata defaults registered below:
        /// black backgrounds, yellow foregrounds and white borders. All four elements start
        /// visible, and dynamic color starts on for the angle label only.
        /// </summary>
        private void Constructor()
        {
            m_AmplitudeLabelBackground = Arction.RenderingDefinitions.ColorRD.Black;
            m_AngleLabelBackground = Arction.RenderingDefinitions.ColorRD.Black;
            m_AmplitudeLabelForeground = Arction.RenderingDefinitions.ColorRD.Yellow;
            m_AngleLabelForeground = Arction.RenderingDefinitions.ColorRD.Yellow;
            m_AmplitudeBorderColor = Arction.RenderingDefinitions.ColorRD.White;
            m_AngleBorderColor = Arction.RenderingDefinitions.ColorRD.White;

            // Each line style takes this node as owner and starts with a dotted pattern, so both
            // cursor lines draw dotted until a caller edits or replaces the style.
            m_AmplitudeLineStyle = new LineStyle(this);
            m_AmplitudeLineStyle.Pattern = LinePattern.Dot;

            m_AngleLineStyle = new LineStyle(this);
            m_AngleLineStyle.Pattern = LinePattern.Dot;

            m_bAngleLabelDynamicColor = true;
            m_bAmplitudeLabelDynamicColor = false;
            m_bAngleLabelVisible = true;
            m_bAmplitudeLabelVisible = true;
            m_bAmplitudeLineVisible = true;
            m_bAngleLineVisible = true;

            Constructor2();
        }

        /// <summary>
        /// Pushes every field into its dependency property with SetCurrentValue. It runs after
        /// Constructor and again after deserialization, so at both points the fields decide the
        /// property values. A push fires the property's change callback only when the value differs
        /// from the property's current one, and that callback writes the same value back into the
        /// field.
        /// </summary>
        private void Constructor2()
        {
            SetCurrentValue(AmplitudeLabelBackgroundProperty, m_AmplitudeLabelBackground.ToColor());
            SetCurrentValue(AngleLabelBackgroundProperty, m_AngleLabelBackground.ToColor());
            SetCurrentValue(AmplitudeLabelForegroundProperty, m_AmplitudeLabelForeground.ToColor());
            SetCurrentValue(AngleLabelForegroundProperty, m_AngleLabelForeground.ToColor());
            SetCurrentValue(AmplitudeBorderColorProperty, m_AmplitudeBorderColor.ToColor());
            SetCurrentValue(AngleBorderColorProperty, m_AngleBorderColor.ToColor());

            // The line style properties are registered with a null default, so these two calls are
            // what make AmplitudeLineStyle and AngleLineStyle return the instances created in
            // Constructor.
            SetCurrentValue(AmplitudeLineStyleProperty, m_AmplitudeLineStyle);
            SetCurrentValue(AngleLineStyleProperty, m_AngleLineStyle);



            SetCurrentValue(AngleLabelDynamicColorProperty, m_bAngleLabelDynamicColor);
            SetCurrentValue(AmplitudeLabelDynamicColorProperty, m_bAmplitudeLabelDynamicColor);
            SetCurrentValue(AngleLabelVisibleProperty, m_bAngleLabelVisible);
            SetCurrentValue(AmplitudeLabelVisibleProperty, m_bAmplitudeLabelVisible);
            SetCurrentValue(AmplitudeLineVisibleProperty, m_bAmplitudeLineVisible);
            SetCurrentValue(AngleLineVisibleProperty, m_bAngleLineVisible);
     
        }

        internal void SerializePropertiesForBackwardsCompatibility(BinaryWriterExtension writer)
        {
            
        }

        /// @copydoc ChartNode::Dispose(Boolean disposing)
        protected override void Dispose(bool disposing)
        {
            // Only a managed dispose calls Dispose on the line styles; the other path just drops
            // the references.
            if (disposing)
            {
                if (m_AmplitudeLineStyle != null)
                    m_AmplitudeLineStyle.Dispose();
                if (m_AngleLineStyle != null)
                    m_AngleLineStyle.Dispose();
            }

            // The fields are cleared on both paths so nothing reaches a disposed style through
            // them, and base disposal runs last.
            m_AmplitudeLineStyle = null;
            m_AngleLineStyle = null;
            base.Dispose(disposing);
        }


        /// <summary>
        /// After deserialization the restored fields are copied into the dependency properties
        /// again, so property reads agree with the deserialized state.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            Constructor2();
        }


        /// @copydoc ChartNode::ToString()
        public override string ToString()
        {
            return "";
        }




        #region Dependency properties


        /// <summary>
        /// Angle label visible. This is a dependency property.
        /// </summary>
        [Description("Angle label visible. This is a dependency property.")]
        public bool AngleLabelVisible
        {
            // Reads go through the dependency property, not m_bAngleLabelVisible; the field is
            // brought in line by _0AmplitudeChanged_ after each change.
            get => (bool)GetValue(AngleLabelVisibleProperty);
            set => SetValue(AngleLabelVisibleProperty, value);
        }

        /// <summary>
        /// Change callback bound in the registration of AngleLabelVisibleProperty below.
        /// ChartNode.ExternalValueChanged receives the field by reference together with the new
        /// value. EmitChanged(0) runs only when that call returns true.
        /// </summary>
        internal static void _0AmplitudeChanged_(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurePolar instance = (ConfigurePolar)d;
            bool v = (bool)e.NewValue;
            if (ChartNode.ExternalValueChanged(ref instance.m_bAngleLabelVisible, v)) instance.EmitChanged(0);
        }


        /// <summary>
        /// AmplitudeLabelVisible. This is a dependency property.
        /// </summary>
        [Description("AmplitudeLabelVisible. This is a dependency property.")]
        public bool AmplitudeLabelVisible
        {
            get => (bool)GetValue(AmplitudeLabelVisibleProperty);
            set => SetValue(AmplitudeLabelVisibleProperty, value);
        }

        /// <summary>
        /// Change callback registered for AmplitudeLabelVisibleProperty; it follows the same
        /// pattern for m_bAmplitudeLabelVisible.
        /// </summary>
        internal static void _1AmplitudeChanged_(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurePolar instance = (ConfigurePolar)d;
            bool v = (bool)e.NewValue;
            if (ChartNode.ExternalValueChanged(ref instance.m_bAmplitudeLabelVisible, v)) instance.EmitChanged(0);

        }

        /// <summary>
        /// AngleLineVisible. This is a dependency property.
        /// </summary>
        [Description("AngleLineVisible. This is a dependency property.")]
        public bool AngleLineVisible
        {
            get => (bool)GetValue(AngleLineVisibleProperty);
            set => SetValue(AngleLineVisibleProperty, value);
        }

        /// <summary>
        /// Change callback registered for AngleLineVisibleProperty; it keeps m_bAngleLineVisible in
        /// step.
        /// </summary>
        internal static void _2AmplitudeChanged_(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurePolar instance = (ConfigurePolar)d;
            bool v = (bool)e.NewValue;
            if (ChartNode.ExternalValueChanged(ref instance.m_bAngleLineVisible, v)) instance.EmitChanged(0);
        }


        /// <summary>
        /// AmplitudeLineVisible. This is a dependency property.
        /// </summary>
        [Description("AmplitudeLineVisible. This is a dependency property.")]
        public bool AmplitudeLineVisible
        {
            get => (bool)GetValue(AmplitudeLineVisibleProperty);
            set => SetValue(AmplitudeLineVisibleProperty, value);
        }

        /// <summary>
        /// Change callback registered for AmplitudeLineVisibleProperty; it keeps
        /// m_bAmplitudeLineVisible in step.
        /// </summary>
        internal static void _3AmplitudeLineChanged_(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurePolar instance = (ConfigurePolar)d;
            bool v = (bool)e.NewValue;
            if (ChartNode.ExternalValueChanged(ref instance.m_bAmplitudeLineVisible, v)) instance.EmitChanged(0);
        }


        /// <summary>
        /// AngleLabelDynamicColor. This is a dependency property.
        /// </summary>
        [Description("AngleLabelDynamicColor. This is a dependency property.")]
        public bool AngleLabelDynamicColor
        {
            get => (bool)GetValue(AngleLabelDynamicColorProperty);
            set => SetValue(AngleLabelDynamicColorProperty, value);
        }

        /// <summary>
        /// Change callback registered for AngleLabelDynamicColorProperty; it keeps
        /// m_bAngleLabelDynamicColor in step.
        /// </summary>
        internal static void _4AmplitudeChanged_(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurePolar instance = (ConfigurePolar)d;
            bool v = (bool)e.NewValue;
            if (ChartNode.ExternalValueChanged(ref instance.m_bAngleLabelDynamicColor, v)) instance.EmitChanged(0);
        }

        /// <summary>
        /// AmplitudeLabelDynamicColor. This is a dependency property.
        /// </summary>
        [Description("AmplitudeLabelDynamicColor. This is a dependency property.")]
        public bool AmplitudeLabelDynamicColor
        {
            get => (bool)GetValue(AmplitudeLabelDynamicColorProperty);
            // This setter uses SetCurrentValue rather than SetValue. It changes the effective
            // value while leaving an existing binding or value source on
            // AmplitudeLabelDynamicColorProperty in place.
            set => SetCurrentValue(AmplitudeLabelDynamicColorProperty, value);
        }

        /// <summary>
        /// Change callback registered for AmplitudeLabelDynamicColorProperty; it keeps
        /// m_bAmplitudeLabelDynamicColor in step.
        /// </summary>
        internal static void _5AmplitudeChanged_(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurePolar instance = (ConfigurePolar)d;
            bool v = (bool)e.NewValue;
            if (ChartNode.ExternalValueChanged(ref instance.m_bAmplitudeLabelDynamicColor, v)) instance.EmitChanged(0);

        }

        /// <summary>
        /// AmplitudeLineStyle. This is a dependency property.
        /// </summary>
        [Description("AmplitudeLineStyle. This is a dependency property.")]
        public LineStyle AmplitudeLineStyle
        {
            get => (LineStyle)GetValue(AmplitudeLineStyleProperty);
            set => SetValue(AmplitudeLineStyleProperty, value);
        }

        /// <summary>
        /// Change callback registered for AmplitudeLineStyleProperty. The comparison is by
        /// reference, so assigning a different LineStyle instance replaces m_AmplitudeLineStyle and
        /// notifies the chart. Assigning null leaves the field null. Editing members of the current
        /// instance does not pass through here.
        /// </summary>
        internal static void _6AmplitudeChanged_(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            ConfigurePolar instance = (ConfigurePolar)d;
            if (e.NewValue != e.OldValue)
            {
                instance.m_AmplitudeLineStyle = (LineStyle)e.NewValue;
                instance.EmitChanged(0);
            }

        }
        /// <summary>
        /// AngleLineStyle. This is a dependency property.
        /// </summary>
        [Description("AmplitudeLineStyle. This is a dependency property.")]
        public LineStyle AngleLineStyle
        {
            get => (LineStyle)GetValue(AngleLineStyleProperty);
            set => SetValue(AngleLineStyleProperty, value);
        }

        /// <summary>
        /// Change callback registered for AngleLineStyleProperty; it applies the same reference
        /// comparison and replacement to m_AngleLineStyle.
        /// </summary>
        internal static void _7AmplitudeChanged_(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            ConfigurePolar instance = (ConfigurePolar)d;
            if (e.NewValue != e.OldValue)
            {
                instance.m_AngleLineStyle = (LineStyle)e.NewValue;
                instance.EmitChanged(0);
            }

        }

        /// <summary>
        /// AmplitudeLabelBackground. This is a dependency property.
        /// </summary>
        [Description("AmplitudeLabelBackground. This is a dependency property.")]
        public Color AmplitudeLabelBackground
        {
            get => (Color)GetValue(AmplitudeLabelBackgroundProperty);
            set => SetValue(AmplitudeLabelBackgroundProperty, value);
        }

        /// <summary>
        /// Change callback registered for AmplitudeLabelBackgroundProperty. It converts the new WPF
        /// Color with CreateColorRD, stores the result in m_AmplitudeLabelBackground, then notifies
        /// the chart.
        /// </summary>
        internal static void _0AmplitudeLabelBackgroundChanged_(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            ConfigurePolar instance = (ConfigurePolar)d;
            Color v2 = (Color)e.NewValue;
            instance.m_AmplitudeLabelBackground = v2.CreateColorRD();
            instance.EmitChanged(0);
        }

        /// <summary>
        /// AmplitudeLabelForeground. This is a dependency property.
        /// </summary>
        [Description("AmplitudeLabelForeground. This is a dependency property.")]
        public Color AmplitudeLabelForeground
        {
            get { return (Color)GetValue(AmplitudeLabelForegroundProperty); }
            set { SetValue(AmplitudeLabelForegroundProperty, value); }
        }

        /// <summary>
        /// Change callback registered for AmplitudeLabelForegroundProperty; it converts the same
        /// way into m_AmplitudeLabelForeground.
        /// </summary>
        internal static void _1AmplitudeLabelForegroundChanged_(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            ConfigurePolar instance = (ConfigurePolar)d;
            Color v2 = (Color)e.NewValue;
            instance.m_AmplitudeLabelForeground = v2.CreateColorRD();

            instance.EmitChanged(0);
        }


        /// <summary>
        /// AngleLabelBackground. This is a dependency property.
        /// </summary>
        [Description("AngleLabelBackground. This is a dependency property.")]
        public Color AngleLabelBackground
        {
            get => (Color)GetValue(AngleLabelBackgroundProperty);
            set => SetValue(AngleLabelBackgroundProperty, value);
        }

        /// <summary>
        /// Change callback registered for AngleLabelBackgroundProperty. It converts through an
        /// explicit cast from Color to ColorRD, not through CreateColorRD, before storing into
        /// m_AngleLabelBackground.
        /// </summary>
        internal static void _2AmplitudeLabelBackgroundChanged_(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            ConfigurePolar instance = (ConfigurePolar)d;
            instance.m_AngleLabelBackground = (Arction.RenderingDefinitions.ColorRD)(Color)e.NewValue;
            instance.EmitChanged(0);
        }

        /// <summary>
        /// AngleLabelForeground. This is a dependency property.
        /// </summary>
        [Description("AngleLabelForeground. This is a dependency property.")]
        public Color AngleLabelForegroundVisible
        {
            get { return (Color)GetValue(AngleLabelForegroundProperty); }
            set { SetValue(AngleLabelForegroundProperty, value); }
        }

        /// <summary>
        /// Change callback registered for AngleLabelForegroundProperty, which is registered under
        /// the name of the AngleLabelForegroundVisible wrapper. The converted color goes into
        /// m_AngleLabelForeground.
        /// </summary>
        internal static void _3AmplitudeLabelForegroundChanged_(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            ConfigurePolar instance = (ConfigurePolar)d;
            Color v2 = (Color)e.NewValue;
            instance.m_AngleLabelForeground = v2.CreateColorRD();
            instance.EmitChanged(0);
        }


        /// <summary>
        /// AngleBorderColor. This is a dependency property.
        /// </summary>
        [Description("AngleBorderColor. This is a dependency property.")]
        public Color AngleBorderColor
        {
            get { return (Color)GetValue(AngleBorderColorProperty); }
            set { SetValue(AngleBorderColorProperty, value); }
        }

        /// <summary>
        /// Change callback registered for AngleBorderColorProperty; it stores the converted color
        /// into m_AngleBorderColor.
        /// </summary>
        internal static void _2AmplitudeAngleBorderColorChanged_(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            ConfigurePolar instance = (ConfigurePolar)d;
            Color v2 = (Color)e.NewValue;
            instance.m_AngleBorderColor = v2.CreateColorRD();
            instance.EmitChanged(0);
        }
        /// <summary>
        /// AmplitudeBorderColor. This is a dependency property.
        /// </summary>
        [Description("AmplitudeBorderColor. This is a dependency property.")]
        public Color AmplitudeBorderColor
        {
            get { return (Color)GetValue(AmplitudeBorderColorProperty); }
            set { SetValue(AmplitudeBorderColorProperty, value); }

        }

        /// <summary>
        /// Change callback registered for AmplitudeBorderColorProperty. It has no early-return
        /// comparison, so every invocation converts the value into m_AmplitudeBorderColor and calls
        /// EmitChanged(0).
        /// </summary>
        internal static void _1AmplitudeBorderColorChanged_(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurePolar instance = (ConfigurePolar)d;
            Color v2 = (Color)e.NewValue;
            instance.m_AmplitudeBorderColor = v2.CreateColorRD();
            instance.EmitChanged(0);
        }
        /// <summary>
        ///  AngleLabelVisible dependency property.
        /// </summary>
        public static readonly DependencyProperty AngleLabelVisibleProperty = ChartNode.CreateProperty<bool, ConfigurePolar>(nameof(AngleLabelVisible), true, _0AmplitudeChanged_);
        /// <summary>
        /// AmplitudeLabelVisible dependency property.
        /// </summary>
        public static readonly DependencyProperty AmplitudeLabelVisibleProperty = ChartNode.CreateProperty<bool, ConfigurePolar>(nameof(AmplitudeLabelVisible), true, _1AmplitudeChanged_);
        /// <summary>
        /// AngleLineVisibleProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty AngleLineVisibleProperty = ChartNode.CreateProperty<bool, ConfigurePolar>(nameof(AngleLineVisible), true, _2AmplitudeChanged_);
        /// <summary>
        /// AmplitudeLineVisibleProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty AmplitudeLineVisibleProperty = ChartNode.CreateProperty<bool, ConfigurePolar>(nameof(AmplitudeLineVisible), true, _3AmplitudeLineChanged_);
        /// <summary>
        /// AngleLabelDynamicColor dependency property.
        /// </summary>
        public static readonly DependencyProperty AngleLabelDynamicColorProperty = ChartNode.CreateProperty<bool, ConfigurePolar>(nameof(AngleLabelDynamicColor), true, _4AmplitudeChanged_);

        /// <summary>
        /// AmplitudeLabelDynamicColor dependency property.
        /// </summary>
        public static readonly DependencyProperty AmplitudeLabelDynamicColorProperty = ChartNode.CreateProperty<bool, ConfigurePolar>(nameof(AmplitudeLabelDynamicColor), false, _5AmplitudeChanged_);
        /// <summary>
        /// AmplitudeLineStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty AmplitudeLineStyleProperty = ChartNode.CreateProperty<LineStyle, ConfigurePolar>(nameof(AmplitudeLineStyle), null, _6AmplitudeChanged_);
        /// <summary>
        /// AngleLineStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty AngleLineStyleProperty = ChartNode.CreateProperty<LineStyle, ConfigurePolar>(nameof(AngleLineStyle), null, _7AmplitudeChanged_);
        /// <summary>
        /// AmplitudeLabelBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty AmplitudeLabelBackgroundProperty = ChartNode.CreateProperty<Color, ConfigurePolar>(nameof(AmplitudeLabelBackground), Colors.Black, _0AmplitudeLabelBackgroundChanged_);
        /// <summary>
        /// AmplitudeLabelForeground dependency property.
        /// </summary>
        public static readonly DependencyProperty AmplitudeLabelForegroundProperty = ChartNode.CreateProperty<Color, ConfigurePolar>(nameof(AmplitudeLabelForeground), Colors.Yellow, _1AmplitudeLabelForegroundChanged_);
        /// <summary>
        /// AngleLabelBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty AngleLabelBackgroundProperty = ChartNode.CreateProperty<Color, ConfigurePolar>(nameof(AngleLabelBackground), Colors.Black, _2AmplitudeLabelBackgroundChanged_);
        /// <summary>
        /// AngleLabelForeground dependency property.
        /// </summary>
        public static readonly DependencyProperty AngleLabelForegroundProperty = ChartNode.CreateProperty<Color, ConfigurePolar>(nameof(AngleLabelForegroundVisible), Colors.Yellow, _3AmplitudeLabelForegroundChanged_);
        /// <summary>
        /// AngleBorderColor dependency property.
        /// </summary>
        public static readonly DependencyProperty AngleBorderColorProperty = ChartNode.CreateProperty<Color, ConfigurePolar>(nameof(AngleBorderColor), Colors.White, _2AmplitudeAngleBorderColorChanged_);
        /// <summary>
        /// AmplitudeBorderColor dependency property.
        /// </summary>
        public static readonly DependencyProperty AmplitudeBorderColorProperty = ChartNode.CreateProperty<Color, ConfigurePolar>(nameof(AmplitudeBorderColor), Colors.White, _1AmplitudeBorderColorChanged_);




        #endregion
    }
}
