/*
 * Holds the line settings of an axis grid: visibility, color, dash pattern and pattern scale. Each
 * setting is a WPF dependency property. Its change callback copies the value into an internal
 * field and calls _setDirty, and the rendering code reads those fields. The color is kept both as
 * a WPF Color and as a ColorRD, and the ColorRD is rebuilt from the serialized UI color after
 * deserialization. When the owner is a polar axis, every dirty notification also raises that
 * axis's grid-lines-dirty flag.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using Arction.RenderingDefinitions;
using Media = System.Windows.Media;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Grid options.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[Description("Grid options.")]
	public class GridOptions : ChartNode, IGridOptions
    {
        /// <summary>
        /// Used only as the DefaultValue text; it must match Colors.White in ColorProperty
        /// metadata.
        /// </summary>
        private const string m_cDefaultColorName = "White";

        /// <summary>
        /// Field mirrors of the dependency properties; their starting values equal the metadata
        /// defaults, so the callbacks skip values that are already stored.
        /// </summary>
        internal Media.Color m_colorUI;
        internal bool m_bVisible = true;
        internal LinePattern m_enumPattern = LinePattern.Solid;
        internal int m_iPatternScale = 1;

        /// <summary>
        /// Render-side color, not serialized; _setColor and OnDeserialized keep it matched to
        /// m_colorUI.
        /// </summary>
        [NonSerialized] internal ColorRD m_color = ColorRD.White;

        #region constructor
        public GridOptions() : this(null) { }

        /// <summary>
        /// Initialises the color pair and pushes the UI color with SetCurrentValue, which keeps any
        /// binding; the callback returns early because the field already matches.
        /// </summary>
        public GridOptions(IChartNode owner) : base(owner)
        {
            ChartTools.InitColor(ref m_color, m_color, ref m_colorUI);

            SetCurrentValue(ColorProperty, m_colorUI);
        }
        #endregion

        #region localized
        private void _setColor(Media.Color colValue)
        {
            m_colorUI = colValue;
            m_color = colValue.ToColorRD();
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Adds nothing to the base disposal; GridOptionsSmith overrides it to clear its custom
        /// line collection.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        #region OnDeserialized
        /// <summary>
        /// Rebuilds the NonSerialized ColorRD from the restored UI color.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            _setColor(m_colorUI);
        }
        #endregion

        #region _setDirty
        /// <summary>
        /// For a polar-axis owner, sets that axis's m_bGridLinesDirty before delegating. The base
        /// call receives this grid as its owner argument, not the value passed in.
        /// </summary>
        internal override void _setDirty(object owner, object newObject, uint flags, string reason)
        {
            if (this.owner != null && this.owner is Axes.AxisPolarBase)
            {
                ((this.owner as Axes.AxisPolarBase).m_bGridLinesDirty) = true;
            }
            base._setDirty(this, newObject, flags, reason);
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

        #region DependencyProperties
        internal static void _visibleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            GridOptions grid = (GridOptions)sender;
            bool newValue = (bool)e.NewValue;

            if (grid.m_bVisible == newValue)
            {
                return;
            }

            grid.m_bVisible = newValue;
            grid._setDirty(0);
        }
        internal static void _colorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            GridOptions grid = (GridOptions)sender;
            Media.Color newValue = (Media.Color)e.NewValue;

            if (grid.m_colorUI == newValue)
            {
                return;
            }
            grid._setColor(newValue);

            grid._setDirty(0);
        }
        internal static void _patternChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            GridOptions grid = (GridOptions)sender;
            LinePattern newValue = (LinePattern)e.NewValue;

            if (grid.m_enumPattern == newValue)
            {
                return;
            }
            grid.m_enumPattern = newValue;

            grid._setDirty(0);
        }
        /// <summary>
        /// Values of zero or less are replaced by 1 and written back. For example, with the field
        /// at 2, setting -3 re-enters this callback with 1, which stores 1 and marks the grid
        /// dirty; the outer call then finds the field equal and returns. The field therefore never
        /// holds less than 1.
        /// </summary>
        internal static void _patternScaleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            GridOptions grid = (GridOptions)sender;
            int newValue = (int)e.NewValue;

            if (newValue <= 0)
            {
                grid.SetCurrentValue(PatternScaleProperty, 1);
                newValue = 1;
            }

            if (grid.m_iPatternScale == newValue)
            {
                return;
            }
            grid.m_iPatternScale = newValue;

            grid._setDirty(0);
        }

        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(
            nameof(Visible),
            typeof(bool),
            typeof(GridOptions),
            new PropertyMetadata(true,
                new PropertyChangedCallback(_visibleChanged)));

        /// <summary>
        /// Gets or sets if grid if visible or not. This is a dependency property.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets or sets if grid if visible or not. This is a dependency property.")]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        /// <summary>
        /// RefreshProperties.All on the wrapper asks property grids to refresh every property when
        /// the color changes.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            nameof(Color),
            typeof(Media.Color),
            typeof(GridOptions),
            new PropertyMetadata(Media.Colors.White,
                new PropertyChangedCallback(_colorChanged)));

        /// <summary>
        /// Gets or sets line color. This is a dependency property.
        /// </summary>
        [DefaultValue(typeof(Media.Color), m_cDefaultColorName)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Gets or sets line color. This is a dependency property.")]
        public Media.Color Color
        {
            get { return (Media.Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public static readonly DependencyProperty PatternProperty = DependencyProperty.Register(
            nameof(Pattern),
            typeof(LinePattern),
            typeof(GridOptions),
            new PropertyMetadata(LinePattern.Solid,
                new PropertyChangedCallback(_patternChanged)));

        /// <summary>
        /// Gets or sets line pattern. This is a dependency property.
        /// </summary>
        [DefaultValue(LinePattern.Solid)]
        [Description("Gets or sets line pattern. This is a dependency property.")]
        public LinePattern Pattern
        {
            get { return (LinePattern)GetValue(PatternProperty); }
            set { SetValue(PatternProperty, value); }
        }

        /// <summary>
        /// The default of 1 is also the lower bound that _patternScaleChanged enforces.
        /// </summary>
        public static readonly DependencyProperty PatternScaleProperty = DependencyProperty.Register(
            nameof(PatternScale),
            typeof(int),
            typeof(GridOptions),
            new PropertyMetadata(1,
                new PropertyChangedCallback(_patternScaleChanged)));

        /// <summary>
        /// Gets or sets pattern scale. This is a dependency property.
        /// </summary>
        [DefaultValue(1)]
        [Description("Gets or sets pattern scale. This is a dependency property.")]
        public int PatternScale
        {
            get { return (int)GetValue(PatternScaleProperty); }
            set { SetValue(PatternScaleProperty, value); }
        }
        #endregion

        #region CreateInstanceCore
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new GridOptions();
        }
        #endregion
    }
}
