/*
 * Describes how a rectangle is painted: a solid color, a two-color gradient with a direction and a
 * gradient type, or a bitmap with a smoothing filter, with a style setting that chooses among
 * them. Each setting is a WPF dependency property. Its change callback copies the new value into
 * an internal field and then calls _setDirty(0), so rendering code reads the fields rather than
 * the property system. Colors are stored twice, as a WPF Color for the UI and as a ColorRD for
 * rendering, and _setColor and _setColorGradient keep each pair in step. The fill owns a
 * BitmapFill and two DrawData renderers, which Dispose releases. Copy builds an independent
 * instance, and after deserialization the ColorRD values are rebuilt from the restored UI colors.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.TypeConverters;


#pragma warning disable 0618        // Never show Obsolete warnings

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Fill class that can be applied to a rectangle. 
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Fill class that can be applied to a rectangle.")]
    public class Fill : ChartNode
    {
        /// <summary>
        /// Text for the DefaultValue attribute on Color; it names the same color as Colors.White in
        /// the ColorProperty metadata.
        /// </summary>
        private const string m_cDefaultColorName = "White";

        /// <summary>
        /// Bitmap options owned by this fill and mirrored in BitmapProperty; every replacement
        /// disposes the previous instance first.
        /// </summary>
        internal BitmapFill m_bitmapFill;
        /// <summary>
        /// Field mirrors of the dependency properties; their starting values equal the metadata
        /// defaults, so the change callbacks' equality checks skip values that are already stored.
        /// </summary>
        internal RectFillStyle m_enumStyle = RectFillStyle.ColorOnly;
        /// <summary>
        /// Serialized UI color; its ColorRD counterpart is NonSerialized and is rebuilt from this
        /// field in _onDeserialized.
        /// </summary>
        internal System.Windows.Media.Color m_colorUI;
        internal double m_dGradientDirection = 270;
        internal System.Windows.Media.Color m_colorGradientUI;
        internal GradientFill m_enumGradientFillType = GradientFill.Linear;
        internal BitmapSmoothing m_bitmapSmoothingFilter = BitmapSmoothing.Linear;

        /// <summary>
        /// Render-side colors, not serialized; the gradient starts as the same gray as the
        /// GradientColorProperty default, since 0x8C is 140 in each channel.
        /// </summary>
        [NonSerialized] internal RenderingDefinitions.ColorRD m_color = ColorRD.White;
        [NonSerialized] internal RenderingDefinitions.ColorRD m_colorGradient = ColorRD.FromArgb(255, 0x8C, 0x8C, 0x8C);

        /// <summary>
        /// Cached 2D and 3D draw data, not serialized; deleteRenderers disposes and clears both.
        /// </summary>
        [NonSerialized] internal DrawData dd2D = null;
        [NonSerialized] internal DrawData dd3D = null;

        #region Constructors
        /// <summary>
        /// Parameterless form used by CreateInstanceCore; it creates a fill with no owner.
        /// </summary>
        public Fill() : this(null) { }

        public Fill(IChartNode owner) : base(owner)
        {
            _init();
        }

        private void _init()
        {
            // The owned BitmapFill is created before the colors are pushed into the property
            // system.
            _initBitmapFill();

            // Each color pair is initialised through ChartTools.InitColor from its render-side
            // default before the UI value is pushed into its dependency property.
            ChartTools.InitColor(ref m_color, m_color, ref m_colorUI);
            ChartTools.InitColor(ref m_colorGradient, m_colorGradient, ref m_colorGradientUI);
            // SetCurrentValue sets the value without replacing a binding; the callback then finds
            // the field already equal and returns without marking the node dirty.
            SetCurrentValue(ColorProperty, m_colorUI);
            SetCurrentValue(GradientColorProperty, m_colorGradientUI);
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Renderers and bitmap options are disposed only when disposing is true, but the
        /// references are cleared on both paths before the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                deleteRenderers();
                if (m_bitmapFill != null)
                {
                    m_bitmapFill.Dispose();
                }
            }
            m_bitmapFill = null;
            dd2D = null;
            dd3D = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Disposes the cached 2D and 3D draw data and nulls both fields; a second call finds both
        /// null and disposes nothing.
        /// </summary>
        internal void deleteRenderers()
        {
            if (dd2D != null)
            {
                ((IDisposable)dd2D).Dispose();
            }
            dd2D = null;
            if (dd3D != null)
            {
                ((IDisposable)dd3D).Dispose();
            }
            dd3D = null;
        }
        #endregion

        #region _initBitmapFill
        /// <summary>
        /// Disposes any current bitmap options and installs a fresh BitmapFill owned by this fill.
        /// The field is assigned before the SetCurrentValue call, so the re-entrant _bitmapChanged
        /// sees the same instance and returns at once.
        /// </summary>
        private void _initBitmapFill()
        {
            if (m_bitmapFill != null)
            {
                m_bitmapFill.Dispose();
            }

            m_bitmapFill = new BitmapFill(this);
            SetCurrentValue(BitmapProperty, m_bitmapFill);
        }
        #endregion

        #region Copy
        /// <summary>
        /// Builds a new Fill with the same owner and copies the bitmap options, both colors, the
        /// gradient direction, the gradient type and the style; allowSharing is passed on to
        /// BitmapFill.Copy. A null source gives null.
        /// </summary>
        internal static Fill Copy(Fill source, bool allowSharing)
        {
            if (source == null)
            {
                return null;
            }

            // The constructor already gives the copy a default BitmapFill, which is disposed below
            // before the copied options replace it.
            Fill fill = new Fill(source.owner as IChartNode);

            if (source.m_bitmapFill != null)
            {
                fill.m_bitmapFill.Dispose();
                fill.m_bitmapFill = BitmapFill.Copy(source.m_bitmapFill, allowSharing);
                fill.SetCurrentValue(BitmapProperty, fill.m_bitmapFill);
            };
            // The fields are set before the SetCurrentValue calls below, so each callback finds
            // its field already equal and the copy is not marked dirty.
            fill._setColor(source.m_colorUI);
            fill._setColorGradient(source.m_colorGradientUI);
            fill.m_dGradientDirection = source.m_dGradientDirection;
            fill.m_enumGradientFillType = source.m_enumGradientFillType;
            fill.m_enumStyle = source.m_enumStyle;
            fill.SetCurrentValue(ColorProperty, fill.m_colorUI);
            fill.SetCurrentValue(GradientColorProperty, fill.m_colorGradientUI);
            fill.SetCurrentValue(GradientDirectionProperty, fill.m_dGradientDirection);
            fill.SetCurrentValue(GradientFillProperty, fill.m_enumGradientFillType);
            fill.SetCurrentValue(StyleProperty, fill.m_enumStyle);

            return fill;
        }
        #endregion

        #region sets
        /// <summary>
        /// Receives the new Bitmap value from _bitmapChanged. It disposes the old instance and then
        /// attaches the new one with _apply(this). For null, _initBitmapFill installs a fresh
        /// default, so assigning null to Bitmap leaves a new BitmapFill in both the field and the
        /// property.
        /// </summary>
        private void _setBitmapFill(BitmapFill colValue)
        {
            if (m_bitmapFill != null)
            {
                m_bitmapFill.Dispose();
            }

            m_bitmapFill = colValue;
            if (m_bitmapFill != null)
            {
                m_bitmapFill._apply(this);
            }
            else
            {
                _initBitmapFill();
            }
        }

        /// <summary>
        /// Keeps the UI color and its render counterpart in step; the change callback, Copy and
        /// deserialization all set the color through this method.
        /// </summary>
        private void _setColor(System.Windows.Media.Color colValue)
        {
            m_colorUI = colValue;
            m_color = colValue.ToColorRD();
        }
        private void _setColorGradient(System.Windows.Media.Color colValue)
        {
            m_colorGradientUI = colValue;
            m_colorGradient = colValue.ToColorRD();
        }

        #endregion

        #region _apply
        /// <summary>
        /// Attaches this fill to its parent through the base class and then re-attaches the bitmap
        /// options to this fill. It returns true if either step reports a change. A missing
        /// BitmapFill is recreated here without being mirrored into BitmapProperty and without
        /// counting as a change.
        /// </summary>
        internal override bool _apply(IChartNodeInt parent)
        {
            bool change = base._apply(parent);
            if (m_bitmapFill == null)
            {
                m_bitmapFill = new BitmapFill(this);
            }
            else
            {
                // The OR keeps a change reported by the base call even when the bitmap reports
                // none.
                change |= m_bitmapFill._apply(this);
            }
            return change;
        }
        #endregion

        #region OnDeserialized
        /// <summary>
        /// Serialization skips the ColorRD fields, so they are rebuilt here from the restored UI
        /// colors.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void _onDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            _setColor(m_colorUI);
            _setColorGradient(m_colorGradientUI);
        }
        #endregion
                       
        #region ToString
        /// <summary>
        /// Returns an empty string instead of the type name.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        #endregion

        #region DependencyProperty
        /// <summary>
        /// Change callback for StyleProperty; it returns early when the field already holds the
        /// value, as it does after Copy has set the field first.
        /// </summary>
        internal static void _propertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Fill fill = (Fill)sender;

            RectFillStyle newValue = (RectFillStyle)e.NewValue;
            if (fill.m_enumStyle == newValue)
            {
                return;
            }
            fill.m_enumStyle = newValue;
            fill._setDirty(0);
        }
        /// <summary>
        /// The early return means the SetCurrentValue calls from the constructor and from Copy
        /// raise no dirty notification, because the field was set before them.
        /// </summary>
        internal static void _colorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Fill fill = (Fill)sender;
            System.Windows.Media.Color newValue = (System.Windows.Media.Color)e.NewValue;

            if (fill.m_colorUI == newValue)
            {
                return;
            }

            fill._setColor(newValue);

            fill._setDirty(0);
        }
        /// <summary>
        /// Same pattern as _colorChanged, applied to the gradient's second color.
        /// </summary>
        internal static void _gradientColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Fill fill = (Fill)sender;
            System.Windows.Media.Color newValue = (System.Windows.Media.Color)e.NewValue;

            if (fill.m_colorGradientUI == newValue)
            {
                return;
            }

            fill._setColorGradient(newValue);

            fill._setDirty(0);
        }
        /// <summary>
        /// The direction is stored as given, in degrees, with no wrapping or range check, so 450
        /// stays 450.
        /// </summary>
        internal static void _gradientDirectionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Fill fill = (Fill)sender;
            double newValue = (double)e.NewValue;

            if (fill.m_dGradientDirection == newValue)
            {
                return;
            }
            fill.m_dGradientDirection = newValue;

            fill._setDirty(0);
        }
        internal static void _gradientFillChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Fill fill = (Fill)sender;
            GradientFill newValue = (GradientFill)e.NewValue;

            if (fill.m_enumGradientFillType == newValue)
            {
                return;
            }
            fill.m_enumGradientFillType = newValue;

            fill._setDirty(0);
        }
        /// <summary>
        /// The identity comparison skips reassigning the instance already held; a null value goes
        /// on to _setBitmapFill, which substitutes a new default.
        /// </summary>
        internal static void _bitmapChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Fill fill = (Fill)sender;
            BitmapFill newValue = (BitmapFill)e.NewValue;

            if (fill == null || fill.m_bitmapFill == newValue)
            {
                return;
            }
            fill._setBitmapFill(newValue);

            fill._setDirty(0);
        }
        /// <summary>
        /// Only the field changes here; the BitmapFill object itself is not touched.
        /// </summary>
        internal static void _bitmapSmoothingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Fill fill = (Fill)sender;
            BitmapSmoothing newValue = (BitmapSmoothing)e.NewValue;

            if (fill == null || fill.m_bitmapSmoothingFilter == newValue)
            {
                return;
            }
            fill.m_bitmapSmoothingFilter = newValue;

            fill._setDirty(0);
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Registered with ColorOnly, the same value m_enumStyle starts with.
        /// </summary>
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register(
            nameof(Style),
            typeof(RectFillStyle),
            typeof(Fill),
            new PropertyMetadata(RectFillStyle.ColorOnly,
                new PropertyChangedCallback(_propertyChanged)));

        /// <summary>
        /// Gets or sets fill style. This is a dependency property.
        /// </summary>
        [DefaultValue(RectFillStyle.ColorOnly)]
        [Description("Gets or sets fill style. This is a dependency property.")]
        public RectFillStyle Style
        {
            get { return (RectFillStyle)GetValue(StyleProperty); }
            set { SetValue(StyleProperty, value); }
        }

        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            nameof(Color),
            typeof(System.Windows.Media.Color),
            typeof(Fill),
            new PropertyMetadata(System.Windows.Media.Colors.White,
                new PropertyChangedCallback(_colorChanged)));

        /// <summary>
        /// Gets or sets fill color. This is a dependency property.
        /// </summary>
        [DefaultValue(typeof(System.Windows.Media.Color), m_cDefaultColorName)]
        [Description("Gets or sets fill color. This is a dependency property.")]
        public System.Windows.Media.Color Color
        {
            get { return (System.Windows.Media.Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// The metadata default 255,140,140,140 equals m_colorGradient's starting value; unlike
        /// Color, the wrapper carries no DefaultValue attribute.
        /// </summary>
        public static readonly DependencyProperty GradientColorProperty = DependencyProperty.Register(
            nameof(GradientColor),
            typeof(System.Windows.Media.Color),
            typeof(Fill),
            new PropertyMetadata(System.Windows.Media.Color.FromArgb(255, 140, 140, 140),
                new PropertyChangedCallback(_gradientColorChanged)));

        /// <summary>
        /// Gets or sets gradient color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets gradient color. This is a dependency property.")]
        public System.Windows.Media.Color GradientColor
        {
            get { return (System.Windows.Media.Color)GetValue(GradientColorProperty); }
            set { SetValue(GradientColorProperty, value); }
        }

        /// <summary>
        /// The default of 270 degrees matches m_dGradientDirection's starting value.
        /// </summary>
        public static readonly DependencyProperty GradientDirectionProperty = DependencyProperty.Register(
            nameof(GradientDirection),
            typeof(double),
            typeof(Fill),
            new PropertyMetadata(270d,
                new PropertyChangedCallback(_gradientDirectionChanged)));

        /// <summary>
        /// Gets or sets gradient direction in degrees, angle increases counterclockwise. This is a dependency property.
        /// </summary>
        [DefaultValue(typeof(double), "270")]
        [Description("Gets or sets gradient direction in degrees, angle increases counterclockwise. This is a dependency property.")]
        public double GradientDirection
        {
            get { return (double)GetValue(GradientDirectionProperty); }
            set { SetValue(GradientDirectionProperty, value); }
        }

        public static readonly DependencyProperty GradientFillProperty = DependencyProperty.Register(
            nameof(GradientFill),
            typeof(GradientFill),
            typeof(Fill),
            new PropertyMetadata(GradientFill.Linear,
                new PropertyChangedCallback(_gradientFillChanged)));

        /// <summary>
        /// Gets or sets gradient type. This is a dependency property.
        /// </summary>
        [DefaultValue(GradientFill.Linear)]
        [Description("Gets or sets gradient type. This is a dependency property.")]
        public GradientFill GradientFill
        {
            get { return (GradientFill)GetValue(GradientFillProperty); }
            set { SetValue(GradientFillProperty, value); }
        }

        /// <summary>
        /// The metadata default is null, but the constructor sets a BitmapFill through
        /// SetCurrentValue, so a constructed Fill reports a non-null Bitmap.
        /// </summary>
        public static readonly DependencyProperty BitmapProperty = DependencyProperty.Register(
            nameof(Bitmap),
            typeof(BitmapFill),
            typeof(Fill),
            new PropertyMetadata(null,
                new PropertyChangedCallback(_bitmapChanged)));

        /// <summary>
        /// Gets or sets bitmap fill options. This is a dependency property.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets bitmap fill options. This is a dependency property.")]
        public BitmapFill Bitmap
        {
            get { return (BitmapFill)GetValue(BitmapProperty); }
            set { SetValue(BitmapProperty, value); }
        }

        public static readonly DependencyProperty BitmapSmoothingProperty = DependencyProperty.Register(
            nameof(BitmapSmoothing),
            typeof(BitmapSmoothing),
            typeof(Fill),
            new PropertyMetadata(BitmapSmoothing.Linear,
                new PropertyChangedCallback(_bitmapSmoothingChanged)));

        /// <summary>
        /// Gets or sets bitmap texture filtering. This is a dependency property.
        /// </summary>
        [Description("Gets or sets bitmap texture filtering. This is a dependency property.")]
        public BitmapSmoothing BitmapSmoothing
        {
            get { return (BitmapSmoothing)GetValue(BitmapSmoothingProperty); }
            set { SetValue(BitmapSmoothingProperty, value); }
        }
        #endregion

        #region CreateInstanceCore
        /// <summary>
        /// Freezable cloning obtains the new empty instance through this override and then copies
        /// the property values into it.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new Fill();
        }
        #endregion
    }
}
