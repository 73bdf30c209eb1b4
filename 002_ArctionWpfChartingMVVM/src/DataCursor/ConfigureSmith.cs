/*
 * Holds Smith chart display settings for the Real and Img sides as WPF dependency properties on a
 * ChartNode: label and line visibility, dynamic-color flags, line styles, and label and border
 * colors. Each property is registered through NodeProperty with a lambda that returns the matching
 * SmithChart property. Its change callback copies the new value into an internal m_ field,
 * converting Color to ColorRD for colors, and then raises OnPropertyChanged. The constructor fills
 * those fields first, and SetInstanceDefaults then pushes them into the dependency properties;
 * deserialization repeats that push. Dispose releases the two LineStyle objects the constructor
 * creates.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Axis;
using Arction.Wpf.ChartingMVVM.Axis.Styles;
using Arction.Wpf.ChartingMVVM.LegendBoxes;
using Arction.Wpf.ChartingMVVM.Palettes;
using Arction.Wpf.ChartingMVVM.Series;
using Arction.Wpf.ChartingMVVM.Series.Styles;
using Arction.Wpf.ChartingMVVM.TitleAndBorders;
using Arction.Wpf.ChartingMVVM.Transformations.NonLinearAxes;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.UDC;

namespace Arction.Wpf.ChartingMVVM.DataCursor
{
    /// <summary>
    /// Result table showing information about the closest data value.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Result table showing information about the closest data value.")]
    [Serializable]
    public class ConfigureSmith : ChartNode
    {
        #region Dependency properties

        #region RealLabelVisible


        /// <summary>
        /// Visible. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty RealLabelVisibleProperty = NodeProperty<bool, ConfigureSmith>(value => SmithChart.RealLabelVisibleProperty, true, OnRealLabelVisiblePropertyChanged);

        /// <summary>
        /// Real label visible. This is a dependency property.
        /// </summary>
        [Description("Real label visible. This is a dependency property.")]
        public bool RealLabelVisible
        {
            // The getter reads the dependency property, not m_bRealLabelVisible. The field is the
            // copy that OnRealLabelVisiblePropertyChanged keeps in step for internal readers.
            get { return (bool)GetValue(RealLabelVisibleProperty); }
            // SetValue stores a local value, which replaces a one-way binding on this property.
            // WPF invokes the change callback only when the effective value actually changes, so
            // assigning true twice runs it at most once.
            set { SetValue(RealLabelVisibleProperty, value); }
        }


        /// <summary>
        /// OnRealLabelVisiblePropertyChanged
        /// </summary>
        private static void OnRealLabelVisiblePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared by every instance, so the instance is recovered by
            // casting the sender. The cast holds because the property is registered with
            // ConfigureSmith as the owner type.
            var _obj = (ConfigureSmith)o;

            // UpdateIfChanged receives the backing field by reference together with the unboxed
            // new value. OnPropertyChanged runs only when it returns true.
            if (_obj.UpdateIfChanged(ref _obj.m_bRealLabelVisible, (bool)e.NewValue))
            {
                // Notification comes after the field write, so anything reacting to it already
                // sees the new m_bRealLabelVisible.
                _obj.OnPropertyChanged();
            }
        }
        #endregion

        #region ImgLabelVisible


        /// <summary>
        /// ImgLabelVisible. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty ImgLabelVisibleProperty = NodeProperty<bool, ConfigureSmith>(value => SmithChart.ImgLabelVisibleProperty, true, OnImgLabelVisiblePropertyChanged);

        /// <summary>
        /// ImgLabelVisible. This is a dependency property.
        /// </summary>
        [Description("ImgLabelVisible. This is a dependency property.")]
        public bool ImgLabelVisible
        {
            // This follows the same pattern as RealLabelVisible: the dependency property is the
            // public value, and m_bImgLabelVisible mirrors it for internal code.
            get { return (bool)GetValue(ImgLabelVisibleProperty); }
            set { SetValue(ImgLabelVisibleProperty, value); }
        }


        /// <summary>
        /// OnImgLabelVisiblePropertyChanged
        /// </summary>
        private static void OnImgLabelVisiblePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var _obj = (ConfigureSmith)o;

            // The (bool) unboxing matches the NodeProperty<bool, ConfigureSmith> registration. A
            // boxed value of any other type would throw InvalidCastException here.
            if (_obj.UpdateIfChanged(ref _obj.m_bImgLabelVisible, (bool)e.NewValue))
            {
                _obj.OnPropertyChanged();
            }
        }
        #endregion

        #region RealLineVisible


        /// <summary>
        /// RealLineVisible. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty RealLineVisibleProperty = NodeProperty<bool, ConfigureSmith>(value => SmithChart.RealLineVisibleProperty, true, OnRealLineVisiblePropertyChanged);

        /// <summary>
        /// RealLineVisible. This is a dependency property.
        /// </summary>
        [Description("RealLineVisible. This is a dependency property.")]
        public bool RealLineVisible
        {
            // The value comes from RealLineVisibleProperty. It is registered with a default of
            // true, which equals the constructor's field value, so the initial push changes
            // nothing.
            get { return (bool)GetValue(RealLineVisibleProperty); }
            set { SetValue(RealLineVisibleProperty, value); }
        }


        /// <summary>
        /// OnRealLineVisiblePropertyChanged
        /// </summary>
        private static void OnRealLineVisiblePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var _obj = (ConfigureSmith)o;

            // This writes m_bRealLineVisible. Each visibility flag has its own field and callback,
            // so the four flags never overwrite one another.
            if (_obj.UpdateIfChanged(ref _obj.m_bRealLineVisible, (bool)e.NewValue))
            {
                _obj.OnPropertyChanged();
            }
        }
        #endregion

        #region ImgLineVisible


        /// <summary>
        /// ImgLineVisible. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty ImgLineVisibleProperty = NodeProperty<bool, ConfigureSmith>(value => SmithChart.ImgLineVisibleProperty, true, OnImgLineVisiblePropertyChanged);

        /// <summary>
        /// ImgLineVisible. This is a dependency property.
        /// </summary>
        [Description("ImgLineVisible. This is a dependency property.")]
        public bool ImgLineVisible
        {
            // The registered default of true matches m_bImgLineVisible as set in the constructor.
            get { return (bool)GetValue(ImgLineVisibleProperty); }
            set { SetValue(ImgLineVisibleProperty, value); }
        }


        /// <summary>
        /// OnImgLineVisiblePropertyChanged
        /// </summary>
        private static void OnImgLineVisiblePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var _obj = (ConfigureSmith)o;

            // The notification is gated on UpdateIfChanged's result, exactly as for the other
            // three visibility flags.
            if (_obj.UpdateIfChanged(ref _obj.m_bImgLineVisible, (bool)e.NewValue))
            {
                _obj.OnPropertyChanged();
            }
        }
        #endregion

        #region RealLabelDynamicColor


        /// <summary>
        /// RealLabelDynamicColor. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty RealLabelDynamicColorProperty = NodeProperty<bool, ConfigureSmith>(value => SmithChart.RealLabelDynamicColorProperty, true, OnMarksVisiblePropertyChanged);

        /// <summary>
        /// RealLabelDynamicColor. This is a dependency property.
        /// </summary>
        [Description("RealLabelDynamicColor. This is a dependency property.")]
        public bool RealLabelDynamicColor
        {
            // NodeProperty registers a default of true, but the constructor stores false in
            // m_bRealLabelDynamicColor and SetInstanceDefaults pushes it. A fresh instance
            // therefore reads false here.
            get { return (bool)GetValue(RealLabelDynamicColorProperty); }
            set { SetValue(RealLabelDynamicColorProperty, value); }
        }


        /// <summary>
        /// OnMarksVisiblePropertyChanged
        /// </summary>
        private static void OnMarksVisiblePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var _obj = (ConfigureSmith)o;

            // OnMarksVisiblePropertyChanged is the callback registered for
            // RealLabelDynamicColorProperty, and the field it updates is m_bRealLabelDynamicColor.
            if (_obj.UpdateIfChanged(ref _obj.m_bRealLabelDynamicColor, (bool)e.NewValue))
            {
                _obj.OnPropertyChanged();
            }
        }
        #endregion

        #region ImgLabelDynamicColor


        /// <summary>
        /// ImgLabelDynamicColor. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty ImgLabelDynamicColorProperty = NodeProperty<bool, ConfigureSmith>(value => SmithChart.ImgLabelDynamicColorProperty, false, OnImgLabelDynamicColorPropertyChanged);

        /// <summary>
        /// ImgLabelDynamicColor. This is a dependency property.
        /// </summary>
        [Description("ImgLabelDynamicColor. This is a dependency property.")]
        public bool ImgLabelDynamicColor
        {
            // The registered default is false, the same value the constructor gives
            // m_bImgLabelDynamicColor.
            get { return (bool)GetValue(ImgLabelDynamicColorProperty); }
            // This setter uses SetCurrentValue rather than SetValue. Assigning through the
            // property changes the effective value while a binding, style or other value source
            // stays in place.
            set { SetCurrentValue(ImgLabelDynamicColorProperty, value); }
        }


        /// <summary>
        /// OnImgLabelDynamicColorPropertyChanged
        /// </summary>
        private static void OnImgLabelDynamicColorPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var _obj = (ConfigureSmith)o;

            // This stores into m_bImgLabelDynamicColor before any notification, so the field and
            // the property agree when listeners run.
            if (_obj.UpdateIfChanged(ref _obj.m_bImgLabelDynamicColor, (bool)e.NewValue))
            {
                _obj.OnPropertyChanged();
            }
        }
        #endregion

        #region ImgLineStyle


        /// <summary>
        /// ImgLineStyle. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty ImgLineStyleProperty = NodeProperty<LineStyle, ConfigureSmith>(value => SmithChart.ImgLineStyleProperty, null, OnImgLineStylePropertyChanged);

        /// <summary>
        /// ImgLineStyle. This is a dependency property.
        /// </summary>
        [Description("ImgLineStyle. This is a dependency property.")]
        public LineStyle ImgLineStyle
        {
            // The registered default is null. The constructor replaces it with a dotted LineStyle
            // through SetInstanceDefaults, so a new instance returns that object here.
            get { return (LineStyle)GetValue(ImgLineStyleProperty); }
            set { SetValue(ImgLineStyleProperty, value); }
        }


        /// <summary>
        /// OnImgLineStylePropertyChanged
        /// </summary>
        private static void OnImgLineStylePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var _obj = (ConfigureSmith)o;

            // On object operands != compares references. Assigning a different LineStyle instance
            // therefore runs the update even when its settings equal the current ones.
            if (e.NewValue != e.OldValue)
            {
                // The field now refers to the assigned object, which may be null; Dispose checks
                // both style fields for null before disposing them.
                _obj.m_ImgLineStyle = (LineStyle)e.NewValue;
                _obj.OnPropertyChanged();
            }
        }
        #endregion

        #region RealLineStyle


        /// <summary>
        /// RealLineStyle. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty RealLineStyleProperty = NodeProperty<LineStyle, ConfigureSmith>(value => SmithChart.RealLineStyleProperty, null, OnRealLineStylePropertyChanged);

        /// <summary>
        /// RealLineStyle. This is a dependency property.
        /// </summary>
        [Description("ImgLineStyle. This is a dependency property.")]
        public LineStyle RealLineStyle
        {
            // This reads RealLineStyleProperty, whose value is the m_RealLineStyle instance after
            // construction.
            get { return (LineStyle)GetValue(RealLineStyleProperty); }
            set { SetValue(RealLineStyleProperty, value); }
        }


        /// <summary>
        /// OnRealLineStylePropertyChanged
        /// </summary>
        private static void OnRealLineStylePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var _obj = (ConfigureSmith)o;

            if (e.NewValue != e.OldValue)
            {
                // Only m_RealLineStyle is replaced. The Img style, its field and its callback are
                // independent of this one.
                _obj.m_RealLineStyle = (LineStyle)e.NewValue;
                _obj.OnPropertyChanged();
            }
        }
        #endregion

        #region ImgLabelBackground


        /// <summary>
        /// ImgLabelBackground. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty ImgLabelBackgroundProperty = NodeProperty<Color, ConfigureSmith>(value => SmithChart.ImgLabelBackgroundProperty, System.Windows.Media.Colors.Black, OnImgLabelBackgroundPropertyChanged);

        /// <summary>
        /// ImgLabelBackground. This is a dependency property.
        /// </summary>
        [Description("ImgLabelBackground. This is a dependency property.")]
        public Color ImgLabelBackground
        {
            // The registered default is Colors.Black. The constructor's ColorRD.Black is pushed in
            // after conversion with jdozb in SetInstanceDefaults.
            get { return (Color)GetValue(ImgLabelBackgroundProperty); }
            set { SetValue(ImgLabelBackgroundProperty, value); }
        }


        /// <summary>
        /// OnImgLabelBackgroundPropertyChanged
        /// </summary>
        private static void OnImgLabelBackgroundPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }

            var _obj = (ConfigureSmith)o;

            // The boxed object is unboxed to a WPF Color first, because jdoza is called on a
            // Color.
            var NewValue = (Color)e.NewValue;

            // jdoza turns the WPF Color into the ColorRD kept in m_ImgLabelBackground.
            // SetInstanceDefaults uses jdozb to go the other way.
            _obj.m_ImgLabelBackground = NewValue.jdoza();
            // The notification follows the field write, so a listener reading m_ImgLabelBackground
            // gets the new color.
            _obj.OnPropertyChanged();
        }
        #endregion

        #region ImgLabelForeground


        /// <summary>
        /// ImgLabelForeground. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty ImgLabelForegroundProperty = NodeProperty<Color, ConfigureSmith>(value => SmithChart.ImgLabelForegroundProperty, System.Windows.Media.Colors.Yellow, OnImgLabelForegroundPropertyChanged);

        /// <summary>
        /// ImgLabelForeground. This is a dependency property.
        /// </summary>
        [Description("ImgLabelForeground. This is a dependency property.")]
        public Color ImgLabelForeground
        {
            // The registered default is Colors.Yellow, matching ColorRD.Yellow in the
            // constructor's field setup.
            get { return (Color)GetValue(ImgLabelForegroundProperty); }
            set { SetValue(ImgLabelForegroundProperty, value); }
        }


        /// <summary>
        /// OnImgLabelForegroundPropertyChanged
        /// </summary>
        private static void OnImgLabelForegroundPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }

            var _obj = (ConfigureSmith)o;

            var NewValue = (Color)e.NewValue;

            // The foreground is converted with jdoza, the same way as the background, and stored
            // in m_ImgLabelForeground.
            _obj.m_ImgLabelForeground = NewValue.jdoza();
            _obj.OnPropertyChanged();
        }
        #endregion

        #region RealLabelBackground


        /// <summary>
        /// RealLabelBackground. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty RealLabelBackgroundProperty = NodeProperty<Color, ConfigureSmith>(value => SmithChart.RealLabelBackgroundProperty, System.Windows.Media.Colors.Black, OnRealLabelBackgroundPropertyChanged);

        /// <summary>
        /// RealLabelBackground. This is a dependency property.
        /// </summary>
        [Description("RealLabelBackground. This is a dependency property.")]
        public Color RealLabelBackground
        {
            // This reads RealLabelBackgroundProperty, which has a registered default of
            // Colors.Black.
            get { return (Color)GetValue(RealLabelBackgroundProperty); }
            set { SetValue(RealLabelBackgroundProperty, value); }
        }


        /// <summary>
        /// OnRealLabelBackgroundPropertyChanged
        /// </summary>
        private static void OnRealLabelBackgroundPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }

            var _obj = (ConfigureSmith)o;

            // This converts with an explicit ColorRD cast instead of jdoza. The inner (Color) cast
            // is needed because a user-defined conversion cannot be applied directly to a boxed
            // object.
            _obj.m_RealLabelBackground = (ColorRD)(Color)e.NewValue;
            _obj.OnPropertyChanged();
        }
        #endregion

        #region RealLabelForeground


        /// <summary>
        /// RealLabelForeground. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty RealLabelForegroundProperty = NodeProperty<Color, ConfigureSmith>(value => SmithChart.RealLabelForegroundProperty, System.Windows.Media.Colors.Yellow, OnRealLabelForegroundPropertyChanged);

        /// <summary>
        /// RealLabelForeground. This is a dependency property.
        /// </summary>
        [Description("RealLabelForeground. This is a dependency property.")]
        public Color RealLabelForegroundVisible
        {
            // RealLabelForegroundVisible is the accessor for RealLabelForegroundProperty. It
            // carries a Color, not a visibility flag.
            get { return (Color)GetValue(RealLabelForegroundProperty); }
            set { SetValue(RealLabelForegroundProperty, value); }
        }


        /// <summary>
        /// OnRealLabelForegroundPropertyChanged
        /// </summary>
        private static void OnRealLabelForegroundPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }

            var _obj = (ConfigureSmith)o;

            var NewValue = (Color)e.NewValue;

            // The result is stored in m_RealLabelForeground and then announced, in the same order
            // as the other color callbacks.
            _obj.m_RealLabelForeground = NewValue.jdoza();
            _obj.OnPropertyChanged();
        }
        #endregion

        #region RealBorderColor


        /// <summary>
        /// RealBorderColor. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty RealBorderColorProperty = NodeProperty<Color, ConfigureSmith>(value => SmithChart.RealBorderColorProperty, System.Windows.Media.Colors.White, OnRealBorderColorPropertyChanged);



        /// <summary>
        /// RealBorderColor. This is a dependency property.
        /// </summary>
        [Description("RealBorderColor. This is a dependency property.")]
        public Color RealBorderColor
        {
            // The registered default is Colors.White, which pairs with ColorRD.White in the
            // constructor.
            get { return (Color)GetValue(RealBorderColorProperty); }
            set { SetValue(RealBorderColorProperty, value); }
        }


        /// <summary>
        /// OnRealBorderColorPropertyChanged
        /// </summary>
        private static void OnRealBorderColorPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }

            var _obj = (ConfigureSmith)o;

            var NewValue = (Color)e.NewValue;

            // jdoza converts the border color before it is stored in m_RealBorderColor.
            _obj.m_RealBorderColor = NewValue.jdoza();
            _obj.OnPropertyChanged();
        }
        #endregion

        #region ImgBorderColor


        /// <summary>
        /// ImgBorderColor. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty ImgBorderColorProperty = NodeProperty<Color , ConfigureSmith >(value => SmithChart.ImgBorderColorProperty  , System.Windows.Media.Colors.White, OnImgBorderColorPropertyChanged);

        /// <summary>
        /// ImgBorderColor. This is a dependency property.
        /// </summary>
        [Description("ImgBorderColor. This is a dependency property.")]
        public Color  ImgBorderColor
        {
            // This wraps ImgBorderColorProperty, which has a registered default of Colors.White.
            get { return (Color )GetValue(ImgBorderColorProperty); }
            set { SetValue(ImgBorderColorProperty, value); }
        }


        /// <summary>
        /// OnImgBorderColorPropertyChanged
        /// </summary>
        private static void OnImgBorderColorPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // This callback has no early-return check, unlike the other color callbacks. Every
            // invocation stores the converted color and raises OnPropertyChanged.
            var _obj = (ConfigureSmith)o;

            var NewValue = (Color)e.NewValue;

            // The field is overwritten unconditionally with the jdoza conversion of the new Color.
            _obj.m_ImgBorderColor = NewValue.jdoza();
            _obj.OnPropertyChanged();
        }
        #endregion

        #endregion

        #region Private variables

        /// <summary>
        /// These are internal mirrors of the dependency properties. The change callbacks keep them
        /// in step so other code in the assembly can read plain fields instead of calling GetValue.
        /// </summary>
        internal bool m_bRealLabelVisible;

        internal bool m_bImgLabelVisible;

        internal bool m_bRealLineVisible;

        internal bool m_bImgLineVisible;

        /// <summary>
        /// The two dynamic-color flags start as false in the constructor.
        /// </summary>
        internal bool m_bRealLabelDynamicColor;

        internal bool m_bImgLabelDynamicColor;

        /// <summary>
        /// Both line styles are created in the constructor with this node as owner, and Dispose
        /// releases them.
        /// </summary>
        internal LineStyle m_ImgLineStyle;
        internal LineStyle m_RealLineStyle;

        /// <summary>
        /// The label colors are held as ColorRD, converted from the WPF Color of the matching
        /// dependency property.
        /// </summary>
        internal ColorRD m_ImgLabelBackground;
        internal ColorRD m_ImgLabelForeground;
        internal ColorRD m_RealLabelBackground;
        internal ColorRD m_RealLabelForeground;

        /// <summary>
        /// The border colors start as ColorRD.White for both the Real and Img sides.
        /// </summary>
        internal ColorRD m_RealBorderColor;
        internal ColorRD m_ImgBorderColor;
        #endregion

        #region Construction and initialization

        /// <summary>
        /// Constructor
        /// </summary>
        public ConfigureSmith()
            : this(null)
        {
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner"></param>
        public ConfigureSmith(IChartNode owner)
            : base(owner)
        {
            // The fields are assigned before SetInstanceDefaults because it reads them to seed the
            // dependency properties. Calling it first would push the fields' unassigned values.
            m_ImgLabelBackground = ColorRD.Black;
            m_RealLabelBackground = ColorRD.Black;
            m_ImgLabelForeground = ColorRD.Yellow;
            m_RealLabelForeground = ColorRD.Yellow;

            m_ImgBorderColor = ColorRD.White;
            m_RealBorderColor = ColorRD.White;

            // Each LineStyle receives this node as owner and a dotted pattern. These two instances
            // are what ImgLineStyle and RealLineStyle return after construction.
            m_ImgLineStyle = new LineStyle(this) { Pattern = LinePattern.Dot };
            m_RealLineStyle = new LineStyle(this) { Pattern = LinePattern.Dot };

            // False differs from RealLabelDynamicColorProperty's registered default of true, so
            // the later push runs that property's callback.
            m_bRealLabelDynamicColor = false;
            m_bImgLabelDynamicColor = false;

            // These four flags equal their registered defaults of true. SetCurrentValue with them
            // changes no effective value, and WPF runs no callback.
            m_bRealLabelVisible = true;
            m_bImgLabelVisible = true;
            m_bImgLineVisible = true;
            m_bRealLineVisible = true;

            // Where a pushed value differs from the registered default, the property's callback
            // runs and writes the value back into the same field it came from.
            SetInstanceDefaults();
        }


        /// <summary>
        /// Set Instance dependency property values as defaults
        /// </summary>
        private void SetInstanceDefaults()
        {
            // SetCurrentValue sets effective values without creating local values. Seeding here
            // therefore does not displace bindings or styles applied later.
            this.SetCurrentValue(ImgLabelBackgroundProperty, m_ImgLabelBackground.jdozb());
            this.SetCurrentValue(RealLabelBackgroundProperty, m_RealLabelBackground.jdozb());
            this.SetCurrentValue(ImgLabelForegroundProperty, m_ImgLabelForeground.jdozb());
            this.SetCurrentValue(RealLabelForegroundProperty, m_RealLabelForeground.jdozb());

            // The border colors are converted from ColorRD to WPF Color with jdozb, like the label
            // colors above.
            this.SetCurrentValue(ImgBorderColorProperty , m_ImgBorderColor.jdozb());
            this.SetCurrentValue(RealBorderColorProperty, m_RealBorderColor.jdozb());


            // The LineStyle objects themselves are passed. Because the defaults are null,
            // OnImgLineStylePropertyChanged and OnRealLineStylePropertyChanged run, store the same
            // references back and raise OnPropertyChanged.
            this.SetCurrentValue(ImgLineStyleProperty, m_ImgLineStyle);
            this.SetCurrentValue(RealLineStyleProperty, m_RealLineStyle);

            // Pushing false into RealLabelDynamicColorProperty, which defaults to true, runs
            // OnMarksVisiblePropertyChanged with false. The ImgLabelDynamicColor push equals its
            // default and runs nothing.
            this.SetCurrentValue(RealLabelDynamicColorProperty, m_bRealLabelDynamicColor);
            this.SetCurrentValue(ImgLabelDynamicColorProperty, m_bImgLabelDynamicColor);

            // These pushes keep the dependency properties aligned with the visibility fields after
            // deserialization too, since UpdateValues calls this method.
            this.SetCurrentValue(RealLabelVisibleProperty, m_bRealLabelVisible);
            this.SetCurrentValue(ImgLabelVisibleProperty, m_bImgLabelVisible);
            this.SetCurrentValue(ImgLineVisibleProperty, m_bImgLineVisible);
            this.SetCurrentValue(RealLineVisibleProperty, m_bRealLineVisible);
        }


        /// <summary>
        /// UpdatePropertyValues
        /// </summary>
        internal void UpdatePropertyValues(ryebd source)
        {

        }
        #endregion

        #region Interface implementation
        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The line styles are disposed only on the disposing path. The references are cleared
            // on either path, and base cleanup runs last.
            if (disposing)
            {
                // The null checks cover a style property that was assigned null and a second
                // Dispose call after the fields were cleared below.
                if (m_ImgLineStyle != null)
                {
                    m_ImgLineStyle.Dispose();
                }

                if (m_RealLineStyle != null)
                {
                    m_RealLineStyle.Dispose();
                }
            }

            // Clearing the fields means a repeated Dispose skips both style disposals.
            m_ImgLineStyle = null;
            m_RealLineStyle = null;
            base.Dispose(disposing);
        }
        #endregion

        #region Event handlers


        /// <summary>
        /// OnDeserialized
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        void UpdateValues(System.Runtime.Serialization.StreamingContext context)
        {
            // This runs after deserialization. Because the getters read dependency properties
            // rather than the m_ fields, the fields' values are pushed back into them here.
            SetInstanceDefaults();
        }
        #endregion


        #region ToString

        /// <summary>
        /// ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // This override returns an empty string instead of the type name that object.ToString
            // would give.
            return "";
        }
        #endregion
    }
}
