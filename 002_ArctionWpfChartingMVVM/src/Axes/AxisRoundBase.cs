/*
 * Base class for round chart axes: it exposes the axis settings as WPF dependency properties and
 * copies most of them into plain fields through their change callbacks. It then uses those fields
 * to build renderer draw data for the axis circle, the angular ticks and grid segments, and the
 * rotated angle labels. Property callbacks and parent, center or angle changes do not redraw
 * anything themselves. They raise recreate flags such as m_bForceRecreateAngularGridOnRender and
 * m_bLayoutOrRepositionDirty and notify the chart, and CreateAxis and RebuildAngularGrid later
 * read those flags, rebuild the draw data and clear them. Subclasses supply the labels font, the
 * grid draw arguments, title positions, value-to-coordinate mapping and division-count handling
 * through the abstract members. Mouse hit tests use the radii and rotated rectangles left by the
 * last rebuild, rotating points about m_pointCenter with screen Y pointing down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Extensions;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
using Arction.Wpf.ChartingMVVM.Views.ViewRound;


// ReSharper disable once CheckNamespace
namespace Arction.Wpf.ChartingMVVM.Axes
{
    using PointFloat = Arction.RenderingDefinitions.PointFloat;

    /// <summary>
    /// Base class for round axes.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Base class for round axes.")]
    public abstract class AxisRoundBase : HighlightingItemBase
    {
        #region Constants

        /// <summary>
        /// Sample text measured with the labels font. AdjustToMarginOuterMax uses its height to
        /// reserve label space, and RebuildAngularGrid divides the drag-band circumference by its
        /// width to estimate how many labels fit around the circle.
        /// </summary>
        private const string csLabelsTestString = "paTu";
        protected const double cdMinRange = 1e-300;

        #endregion // Constants

        #region Public events

        /// <summary>
        /// The delegate to use for handlers that receive the SupplyCustomAngleString event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the SupplyCustomAngleString event.")]
        public delegate void SupplyCustomAngleStringEventHandler(
            object sender, SupplyCustomAngleStringEventArgs e);

        /// <summary>
        /// Event to format angle as a custom string.
        /// </summary>
        [Description("Event to format angle as a custom string.")]
        public event SupplyCustomAngleStringEventHandler SupplyCustomAngleString;

        /// <summary>
        /// Defines a method that receives angle changed notification.
        /// </summary>
        public delegate void AngleChangedEventHandler(object sender, AngleChangedEventArgs e);

        /// <summary>
        /// Event invoked if amplitude axis angle has changed.
        /// </summary>
        public event AngleChangedEventHandler AmplitudeAxisAngleChanged;

        /// <summary>
        /// Event invoked if angular axis angle has changed.
        /// </summary>
        public event AngleChangedEventHandler AngularAxisAngleChanged;

        #endregion // Public events

        #region Internal enums

        /// <summary>
        /// Pointer state that SetProperCursor switches on. The explicit values do not line up with
        /// MouseOverState (margin drag is 1 here and 2 there), so converting between the two enums
        /// by number would mix up states.
        /// </summary>
        internal enum MouseState
        {
            mousesIdle = 0,
            mousesOverAngularAxisCircle = 2,
            mousesOverMarginRadiusDrag = 1,
            mousesOverOneOfScaleNibs = 3,
            mousesOverAmplitudeAxisNibDragArea = 4
        }

        /// <summary>
        /// Numbered implicitly from 0 to 4 in declaration order. It is the type of both the hover
        /// field m_mouseOverState and the capture field m_mouseCaptureState.
        /// </summary>
        internal enum MouseOverState
        {
            moIdle = 0,
            moOverAngularAxisCircle,
            moOverMarginRadiusDrag,
            moOverOneOfScaleNibs,
            moOverAmplitudeAxisNibDragArea
        }

        #endregion // Internal enums

        #region Internal structures

        /// <summary>
        /// One set of angular grid drawing arguments. GetGridAngularDrawArgs in a subclass fills
        /// it, and RebuildAngularGrid reads it once per rebuild.
        /// </summary>
        internal struct GridAngularDrawStruct
        {
            /// <summary>
            /// When true, RebuildAngularGrid allocates pointsLines, fills one segment per angle
            /// step and builds m_drawDataAngularGridLine with fLineWidth and iPatternScale.
            /// </summary>
            public bool bDrawLines;
            public float fLineWidth;
            public int iPatternScale;
            /// <summary>
            /// RebuildAngularGrid treats this as a radial length in pixels. It widens the mouse
            /// drag band, sets how far the tick lines reach past the axis radius, and half of it
            /// shifts the radius for Near and Far alignment.
            /// </summary>
            public int iDivCount;
            /// <summary>
            /// Multiplied by the grid outer diameter to give the radius where the inner grid
            /// segments start. For example, 0.1 with a 400 px diameter starts them 40 px from the
            /// center.
            /// </summary>
            public float fTextSize;
            /// <summary>
            /// When true, labels whose rotated bounds would leave the graph area are slid along
            /// their ray toward the center.
            /// </summary>
            public bool bMirroredLabels;
            /// <summary>
            /// Near moves the tick radius inward by iDivCount / 2, using integer division (5 gives
            /// 2). Far moves it outward by the same amount, and Center leaves it unchanged.
            /// </summary>
            public Alignment enumHorzLabelAlignment;
        }

        #endregion // Internal structures

        #region NonSerialized fields

        [NonSerialized]
        internal MouseState m_mouseState;
        [NonSerialized]
        internal MouseOverState m_mouseCaptureState;
        /// <summary>
        /// Pixel height of an "M" in the labels font. UpdateAngularLabelsSpace and
        /// LabelsFontPropertyChanged refresh it, and 10 stands until the first measurement and
        /// again after deserialization.
        /// </summary>
        [NonSerialized]
        internal int m_iAngularLabelsSpace = 10;
        /// <summary>
        /// Renderer-format copy of the axis color. SetAxisColor keeps it equal to m_axisColorUI,
        /// and CreateAxis draws the circle with it.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorAxis = (ColorRD)DefaultColors.AxisColor;

        /// <summary>
        /// Cached size of csLabelsTestString. AdjustToMarginOuterMax measures only while the height
        /// is 0, whereas RebuildAngularGrid remeasures on every rebuild.
        /// </summary>
        [NonSerialized]
        protected RectangleRD m_rectTextMeasured;

        #endregion // NonSerialized fields


        #region internal memberdata

        /// <summary>
        /// When true, RebuildAngularGrid negates the angle step, so labels and ticks advance
        /// clockwise instead of counter-clockwise.
        /// </summary>
        internal bool m_bReversed;

        internal MouseOverState m_mouseOverState;

        [NonSerialized]
        internal RectangleRD m_rectDownArrowMouse;
        [NonSerialized]
        internal RectangleRD m_rectUpArrowMouse;

        /// <summary>
        /// The owning round view. It provides GraphArea, GraphDiameter and the zoom dirty flag and
        /// receives DirtyLayout calls. It is null until either the owner constructor or
        /// SetBatchParentAndZIndex assigns it.
        /// </summary>
        internal Views.ViewRound.ViewRoundBase m_ViewBase;

        /// <summary>
        /// When false, RebuildAngularGrid raises SupplyCustomAngleString for each label so that
        /// handlers can replace its text and rotation.
        /// </summary>
        internal bool m_bAutoFormatLabels = true;
        /// <summary>
        /// WPF-side axis color, paired with m_colorAxis through SetAxisColor.
        /// </summary>
        internal Color m_axisColorUI;
        internal int m_iAxisThickness = 4;
        internal RoundAxisTitle m_title;
        internal RoundAxisTitle m_units;
        /// <summary>
        /// Pixel gap between the tick ends and the label centers' offset. CoerceLabelsTicksGap
        /// keeps it at 0 or more.
        /// </summary>
        internal double m_dLabelTickGap = 5;
        internal const double d_dLabelTicksGapDefault2D = 5;
        internal bool m_bAngularLabelsVisible = true;
        internal bool m_bAllowMouseScaling = true;
        /// <summary>
        /// Owned scale nib. SetScaleNib disposes a replaced instance and recreates a default one
        /// instead of storing null.
        /// </summary>
        internal AxisDragNib m_scaleNib;
        internal double m_dMajorDivMagnitude = 1.0;
        internal bool m_bAngularAxisCircleVisible = true;
        internal bool m_bAngularAxisAutoDivSpacing = true;
        /// <summary>
        /// Read only when automatic spacing is off. 360 divided by this count is the smallest angle
        /// RebuildAngularGrid allows between labels.
        /// </summary>
        internal int m_iAngularAxisMajorDivCount = 8;
        /// <summary>
        /// MajorDivCountPropertyChanged compares incoming values with this field and skips
        /// SetGridDivCount when they are equal.
        /// </summary>
        internal int m_iGridDivCount = 5;
        internal bool m_bDiamAxisLineVisible = true;
        /// <summary>
        /// Renderer draw data. RebuildAngularGrid builds the inner segments and tick lines, and
        /// CreateAxis builds the circle. FreeDrawData disposes all of them and raises the recreate
        /// flags so that they are rebuilt.
        /// </summary>
        [NonSerialized]
        internal DrawData m_drawDataAngularGridInner;
        [NonSerialized]
        internal DrawData m_drawDataAngularGridLine;
        [NonSerialized]
        internal DrawData m_drawDataAxisCircle;
        [NonSerialized]
        internal DrawData m_drawDataAngularGridOuter;
        [NonSerialized]
        internal bool m_bRecreateOnRender = true;
        /// <summary>
        /// Recreate flags are raised by property, layout, center and parent changes and cleared by
        /// the code that rebuilds. CreateAxis clears m_bLayoutOrRepositionDirty, and
        /// RebuildAngularGrid clears m_bForceRecreateAngularGridOnRender.
        /// </summary>
        [NonSerialized]
        internal bool m_bForceRecreateAxisOnRender = true;
        [NonSerialized]
        internal bool m_bForceRecreateAngularGridOnRender = true;
        [NonSerialized]
        internal bool m_bLayoutOrRepositionDirty = true;
        /// <summary>
        /// Diameter in pixels of the angular grid circle. Half of it is the base radius for the
        /// circle, ticks, labels and drag band, and it is reset to 0 after deserialization.
        /// </summary>
        [NonSerialized]
        internal double m_dAngularGridOuterDiameter;
        /// <summary>
        /// Labels produced by the last RebuildAngularGrid. The items are disposed and the list
        /// replaced at the start of each rebuild, and they are disposed again in Dispose.
        /// </summary>
        [NonSerialized]
        internal List<BatchTextDrawItem> m_listAngularGridAngularLabels;
        /// <summary>
        /// Outer margin in pixels. AdjustToMarginOuterMax subtracts it on both sides of the
        /// diameter.
        /// </summary>
        internal int m_iMarginOuter = 5;
        internal bool m_bAntialiasing = true;

        /// <summary>
        /// Cursors that SetProperCursor applies: the nib cursor over scale nibs and the amplitude
        /// drag area, and the circle cursor over the angular axis circle.
        /// </summary>
        protected Cursor m_cursorNibScaleDrag = MouseCursors.SizeWE;
        protected Cursor m_cursorAxisDrag = MouseCursors.NoMoveHoriz;
        protected Cursor m_cursorCircDrag = MouseCursors.SizeAll;

        /// <summary>
        /// Backing value returned by the GridVisibilityOrder getter. Only
        /// VisibilityOrderPropertyChanged writes it, and deserialization resets it to the default.
        /// </summary>
        [NonSerialized]
        private GridVisibilityOrder m_grid_visibility_order = s_grid_visibility_order_default;

        /// <summary>
        /// Rotation in radians that IsPointOverRect undoes before testing a scale nib rectangle.
        /// </summary>
        internal double m_dAngleScaleNib;

        internal RoundGridTickmarkLocation m_tickMarkLocation;
        internal AngularUnits m_angularUnitDisplay;
        internal GridOptionsAngular m_gridOptionsAngular;

        [NonSerialized]
        internal RectangleRD m_rectTitleCached;
        [NonSerialized]
        internal RectangleRD m_rectUnitsCached;
        [NonSerialized]
        internal RectangleRD m_rectAmplitudeAxisDragArea;

        protected double m_dOrigVectorLen;

        /// <summary>
        /// Inner and outer radii of the ring in which IsMouseOverCircularAxis reports a hit.
        /// RebuildAngularGrid sets them from tick location, axis thickness, iDivCount and font
        /// height.
        /// </summary>
        internal int m_iDrawRadiusInnerDragArea;
        internal int m_iDrawRadiusOuterDragArea;

        /// <summary>
        /// Circle center in screen pixels, with Y growing downward. Every rotation and radius
        /// computation in this class is relative to it.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_pointCenter;
        /// <summary>
        /// Rendered angles in radians. The matching properties mirror them into the read-only
        /// dependency properties in degrees.
        /// </summary>
        internal double m_dAmplitudeAxisRenderedAngleRad;
        internal double m_dAngularAxisRenderedAngleRad;
        [NonSerialized]
        internal bool m_bPolarNotLinear;

        /// <summary>
        /// WPF font taken from the LabelsFont property. m_labelsFont is the shared font converted
        /// from it and is the one used for measuring and drawing.
        /// </summary>
        internal WpfFont m_labelsFontRef;
        internal SharedFont m_labelsFont;

        #endregion // internal memberdata

        #region Dependency properties

        /// <summary>
        /// The default of 5 matches the initial m_iMarginOuter, so the field and the property agree
        /// before any change arrives.
        /// </summary>
        public static readonly DependencyProperty MarginOuterProperty =
            DependencyProperty.Register("MarginOuter", typeof(int), typeof(AxisRoundBase),
                new PropertyMetadata(5, MarginOuterPropertyChanged));

        /// <summary>
        /// Gets or sets outer margin. This is a dependency property.
        /// </summary>
        [Description("Gets or sets outer margin. This is a dependency property.")]
        [DefaultValue(5)]
        public int MarginOuter
        {
            get
            {
                return (int)GetValue(MarginOuterProperty);
            }
            set
            {
                SetValue(MarginOuterProperty, value);
            }
        }

        /// <summary>
        /// TickMarkLocationProperty attached dependency property.
        /// </summary>
        public static readonly DependencyProperty TickMarkLocationProperty =
            DependencyProperty.Register("TickMarkLocation", typeof(RoundGridTickmarkLocation), typeof(AxisRoundBase),
                new PropertyMetadata(RoundGridTickmarkLocation.Outside, TickMarkLocationPropertyChanged));

        /// <summary>
        /// Gets or sets tick mark location. This is a dependency property.
        /// </summary>
        [Description("Gets or sets tick mark location. This is a dependency property.")]
        [DefaultValue(RoundGridTickmarkLocation.Outside)]
        public RoundGridTickmarkLocation TickMarkLocation
        {
            // With Outside, ticks and labels sit beyond the axis radius and AdjustToMarginOuterMax
            // reserves text height on both sides. With Inside, they are placed toward the center.
            get
            {
                return (RoundGridTickmarkLocation)GetValue(TickMarkLocationProperty);
            }
            set
            {
                SetValue(TickMarkLocationProperty, value);
            }
        }

        /// <summary>
        /// AngularUnitDisplayProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty AngularUnitDisplayProperty =
            DependencyProperty.Register("AngularUnitDisplay", typeof(AngularUnits), typeof(AxisRoundBase),
                new PropertyMetadata(AngularUnits.Degrees, AngularUnitDisplayPropertyChanged));

        /// <summary>
        /// Gets or sets displayed angular unit. Default is degrees. This is a dependency property.
        /// </summary>
        [Description("Gets or sets displayed angular unit. Default is degrees. This is a dependency property.")]
        [DefaultValue(AngularUnits.Degrees)]
        public AngularUnits AngularUnitDisplay
        {
            // A change also rewrites the Units title text to the unit name and switches how
            // RebuildAngularGrid formats label strings.
            get
            {
                return (AngularUnits)GetValue(AngularUnitDisplayProperty);
            }
            set
            {
                SetValue(AngularUnitDisplayProperty, value);
            }
        }

        /// <summary>
        /// GridAngularProperty attached dependency property.
        /// </summary>
        public static readonly DependencyProperty GridAngularProperty =
            DependencyProperty.Register("GridAngular", typeof(GridOptionsAngular), typeof(AxisRoundBase),
                new PropertyMetadata(null, GridAngularPropertyChanged));

        /// <summary>
        /// Gets or sets angular grid options. This is a dependency property.
        /// </summary>
        [Description("Gets or sets angular grid options. This is a dependency property.")]
        public GridOptionsAngular GridAngular
        {
            // Assigning null makes the callback create fresh default grid options. An instance
            // that is replaced is disposed.
            get
            {
                return (GridOptionsAngular)GetValue(GridAngularProperty);
            }
            set
            {
                SetValue(GridAngularProperty, value);
            }
        }

        /// <summary>
        /// AntiAliasingProperty attached dependency property.
        /// </summary>
        public static readonly DependencyProperty AntiAliasingProperty =
            DependencyProperty.Register("AntiAliasing", typeof(bool), typeof(AxisRoundBase),
                new PropertyMetadata(true, AntiAliasingPropertyChanged));

        /// <summary>
		/// Gets or sets anti-aliased draw. This is a dependency property.
		/// </summary>
		[DefaultValue(true)]
        [Description("Gets or sets anti-aliased draw. This is a dependency property.")]
        public bool AntiAliasing
        {
            get
            {
                return (bool)GetValue(AntiAliasingProperty);
            }
            set
            {
                SetValue(AntiAliasingProperty, value);
            }
        }

        /// <summary>
        /// VisibleProperty attached dependency property.
        /// </summary>
        public new static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register(nameof(Visible), typeof(bool), typeof(AxisRoundBase),
                new PropertyMetadata(true, VisiblePropertyChanged));

        /// <summary>
        /// Gets or sets axis visibility. This is a dependency property.
        /// </summary>
        [Description("Gets or sets axis visibility. This is a dependency property.")]
        [DefaultValue(true)]
        public new bool Visible
        {
            // Hides the inherited Visible. Its callback stores the value in the inherited
            // m_bVisible and requests axis recreation.
            get
            {
                return (bool)GetValue(VisibleProperty);
            }
            set
            {
                SetValue(VisibleProperty, value);
            }
        }

        /// <summary>
        /// AutoFormatLabelsProperty attached dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoFormatLabelsProperty =
            DependencyProperty.Register(nameof(AutoFormatLabels), typeof(bool), typeof(AxisRoundBase),
                new PropertyMetadata(true, AutoFormatLabelsPropertyChanged));

        /// <summary>
        /// Gets or sets if labels are automatically formatted. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if labels are automatically formatted. " +
                     "This is a dependency property.")]
        [DefaultValue(true)]
        public bool AutoFormatLabels
        {
            get
            {
                return (bool)GetValue(AutoFormatLabelsProperty);
            }
            set
            {
                SetValue(AutoFormatLabelsProperty, value);
            }
        }

        /// <summary>
        /// TitleProperty attached dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(RoundAxisTitle), typeof(AxisRoundBase),
                new PropertyMetadata(null, TitlePropertyChanged));

        /// <summary>
        /// Gets or sets axis title. This is a dependency property.
        /// </summary>
        [Description("Gets or sets axis title. This is a dependency property.")]
        public RoundAxisTitle Title
        {
            // Replacing the title disposes the previous instance and makes the new one a child of
            // this axis through SetBatchParentAndZIndex.
            get
            {
                return (RoundAxisTitle)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        /// <summary>
        /// UnitsProperty attached dependency property.
        /// </summary>
        public static readonly DependencyProperty UnitsProperty =
            DependencyProperty.Register("Units", typeof(RoundAxisTitle), typeof(AxisRoundBase),
                new PropertyMetadata(null, UnitsPropertyChanged));

        /// <summary>
        /// Gets or sets axis units. This is a dependency property.
        /// </summary>
        [Description("Gets or sets axis units. This is a dependency property.")]
        public RoundAxisTitle Units
        {
            get
            {
                return (RoundAxisTitle)GetValue(UnitsProperty);
            }
            set
            {
                SetValue(UnitsProperty, value);
            }
        }

        /// <summary>
        /// AxisColorProperty attached dependency property.
        /// </summary>
        public static readonly DependencyProperty AxisColorProperty =
            DependencyProperty.Register("AxisColor", typeof(Color), typeof(AxisRoundBase),
                new PropertyMetadata(DefaultColors.AxisColor, AxisColorPropertyChanged));

        /// <summary>
        /// Gets or sets axis line color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets axis line color. This is a dependency property.")]
        [DefaultValue(typeof(Color), "Black")]
        public Color AxisColor
        {
            // A change updates both the WPF color and its renderer copy through SetAxisColor.
            get
            {
                return (Color)GetValue(AxisColorProperty);
            }
            set
            {
                SetValue(AxisColorProperty, value);
            }
        }

        /// <summary>
        /// AxisThicknessProperty attached dependency property.
        /// </summary>
        public static readonly DependencyProperty AxisThicknessProperty =
            GetDependecyProperty<int, AxisRoundBase>("AxisThickness", 4, AxisThicknessPropertyChanged,
                CoerceGridDivCount, null);

        /// <summary>
        /// Gets or sets thickness of the axis line. This is a dependency property.
        /// </summary>
        [Description("Gets or sets thickness of the axis line. This is a dependency property.")]
        [DefaultValue(4)]
        public int AxisThickness
        {
            // Coerced by CoerceGridDivCount, so values below 1 become 1. The thickness is added to
            // the circle radius and subtracted on both sides in AdjustToMarginOuterMax.
            get
            {
                return (int)GetValue(AxisThicknessProperty);
            }
            set
            {
                SetValue(AxisThicknessProperty, value);
            }
        }

        /// <summary>
        /// LabelTicksGapProperty attached dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelTicksGapProperty =
            GetDependecyProperty<double, AxisRoundBase>("LabelTicksGap", d_dLabelTicksGapDefault2D, 
                LabelTicksGapPropertyChanged, CoerceLabelsTicksGap, null);

        /// <summary>
        /// Gets or sets gap between labels and ticks in pixels. This is a dependency property.
        /// </summary>
        [Description("Gets or sets gap between labels and ticks in pixels. This is a dependency property.")]
        [DefaultValue(5d)]
        public double LabelTicksGap
        {
            // Negative values are coerced to 0 by CoerceLabelsTicksGap.
            get
            {
                return (double)GetValue(LabelTicksGapProperty);
            }
            set
            {
                SetValue(LabelTicksGapProperty, value);
            }
        }

        /// <summary>
        /// AngularLabelsVisibleProperty attached dependency property.
        /// </summary>
        public static readonly DependencyProperty AngularLabelsVisibleProperty =
            DependencyProperty.Register("AngularLabelsVisible", typeof(bool), typeof(AxisRoundBase),
                new PropertyMetadata(true, AngularLabelsVisiblePropertyChanged));

        /// <summary>
        /// Gets or sets if angular label are visible. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if angular label are visible. This is a dependency property.")]
        [DefaultValue(true)]
        public bool AngularLabelsVisible
        {
            // When false, RebuildAngularGrid creates no labels, but it still builds the ticks and
            // grid segments.
            get
            {
                return (bool)GetValue(AngularLabelsVisibleProperty);
            }
            set
            {
                SetValue(AngularLabelsVisibleProperty, value);
            }
        }

        /// <summary>
        /// AllowScalingProperty attached dependency property.
        /// </summary>
        static readonly DependencyProperty AllowScalingProperty =
            DependencyProperty.Register(nameof(AllowScaling), typeof(bool), typeof(AxisRoundBase),
                new PropertyMetadata(true, AllowScalingPropertyChanged));

        /// <summary>
		/// Gets or sets if axis min and max values can be adjusted by user.
		/// Draws scale nibs in the ends of the axis. This is a dependency property.
		/// </summary>
		[Description(@"Gets or sets if axis min and max values can be adjusted by user. " +
                     @"Draws scale nibs in the ends of the axis. " +
                     @"This is a dependency property.")]
        [DefaultValue(true)]
        public bool AllowScaling
        {
            // When false, SetProperCursor leaves the cursor unchanged over scale nibs and the
            // amplitude drag area.
            get
            {
                return (bool)GetValue(AllowScalingProperty);
            }
            set
            {
                SetValue(AllowScalingProperty, value);
            }
        }

        /// <summary>
        /// ScaleNibsProperty attached dependency property.
        /// </summary>
        public static readonly DependencyProperty ScaleNibsProperty =
            DependencyProperty.Register("ScaleNibs", typeof(AxisDragNib), typeof(AxisRoundBase),
                new PropertyMetadata(null, ScaleNibsPropertyChanged));

        /// <summary>
        /// Gets or sets scale nib appearance. This is a dependency property.
        /// </summary>
        [Description("Gets or sets scale nib appearance. This is a dependency property.")]
        public AxisDragNib ScaleNibs
        {
            // Assigning null replaces the nib with a new default 8 by 4 nib created by
            // CreateScaleNib.
            get
            {
                return (AxisDragNib)GetValue(ScaleNibsProperty);
            }
            set
            {
                SetValue(ScaleNibsProperty, value);
            }
        }

        /// <summary>
        /// MajorDivCountProperty attached dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorDivCountProperty =
            GetDependecyProperty<int, AxisRoundBase>("MajorDivCount", 5,
                MajorDivCountPropertyChanged, CoerceMajorDivCount, ValidateDivCount);

        /// <summary>
        /// Gets or sets major division count. This is a dependency property.
        /// </summary>
        [Description("Gets or sets major division count. This is a dependency property.")]
        [DefaultValue(5)]
        public int MajorDivCount
        {
            // ValidateDivCount rejects values below 1 and CoerceMajorDivCount clamps to 1. The
            // callback then hands changes to the subclass through SetGridDivCount without
            // notifying from here.
            get
            {
                return (int)GetValue(MajorDivCountProperty);
            }
            set
            {
                SetValue(MajorDivCountProperty, value);
            }
        }

        /// <summary>
        /// AngularAxisCircleVisibleProperty attached dependency property.
        /// </summary>
        public static readonly DependencyProperty AngularAxisCircleVisibleProperty =
            DependencyProperty.Register("AngularAxisCircleVisible", typeof(bool), typeof(AxisRoundBase),
                new PropertyMetadata(true, AngularAxisCircleVisiblePropertyChanged));

        /// <summary>
        /// Gets or sets angular axis circle visibility. This is a dependency property.
        /// </summary>
        [Description("Gets or sets angular axis circle visibility. This is a dependency property.")]
        [DefaultValue(true)]
        public bool AngularAxisCircleVisible
        {
            // Controls whether CreateAxis builds the circle. It also changes the radius arithmetic
            // in RebuildAngularGrid and AdjustToMarginOuterMax, because a hidden circle takes up
            // no thickness.
            get
            {
                return (bool)GetValue(AngularAxisCircleVisibleProperty);
            }
            set
            {
                SetValue(AngularAxisCircleVisibleProperty, value);
            }
        }

        /// <summary>
        /// AngularAxisMajorDivCountProperty attached dependency property.
        /// </summary>
        public static readonly DependencyProperty AngularAxisMajorDivCountProperty =
            GetDependecyProperty<int, AxisRoundBase>("AngularAxisMajorDivCount", 8,
                AngularAxisMajorDivCountPropertyChanged, CoerceMajorDivCount2, ValidateDivCount2);

        /// <summary>
        /// Gets or sets angular axis major division count. This is a dependency property.
        /// </summary>
        [Description("Gets or sets angular axis major division count. This is a dependency property.")]
        [DefaultValue(8)]
        public int AngularAxisMajorDivCount
        {
            // The validation and coercion callbacks keep this at 2 or more. This caps the minimum
            // label spacing 360 / count at 180 degrees when automatic spacing is off.
            get
            {
                return (int)GetValue(AngularAxisMajorDivCountProperty);
            }
            set
            {
                SetValue(AngularAxisMajorDivCountProperty, value);
            }
        }

        /// <summary>
        /// AngularAxisAutoDivSpacingProperty attached dependency property.
        /// </summary>
        public static readonly DependencyProperty AngularAxisAutoDivSpacingProperty =
            DependencyProperty.Register("AngularAxisAutoDivSpacing", typeof(bool), typeof(AxisRoundBase),
                new PropertyMetadata(true, AngularAxisAutoDivSpacingPropertyChanged));

        /// <summary>
        /// Gets or sets angular axis auto div spacing. This is a dependency property.
        /// </summary>
        [Description("Gets or sets angular axis auto div spacing. This is a dependency property.")]
        [DefaultValue(true)]
        public bool AngularAxisAutoDivSpacing
        {
            // When true, RebuildAngularGrid rounds the label spacing up to a fixed ladder of
            // angles. When false, it uses AngularAxisMajorDivCount as a lower bound instead.
            get
            {
                return (bool)GetValue(AngularAxisAutoDivSpacingProperty);
            }
            set
            {
                SetValue(AngularAxisAutoDivSpacingProperty, value);
            }
        }

        /// <summary>
        /// LabelsFontProperty attached dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelsFontProperty =
            DependencyProperty.Register("LabelsFont", typeof(WpfFont), typeof(AxisRoundBase),
                new PropertyMetadata(null, LabelsFontPropertyChanged));

        /// <summary>
        /// Gets or sets labels font. This is a dependency property.
        /// </summary>
        [Description("Gets or sets labels font. This is a dependency property.")]
        public WpfFont LabelsFont
        {
            // Assigning a new font disposes the previous WPF font and remeasures
            // m_iAngularLabelsSpace.
            get
            {
                return (WpfFont)GetValue(LabelsFontProperty);
            }
            set
            {
                SetValue(LabelsFontProperty, value);
            }
        }

        /// <summary>
        /// The same default seeds the backing field, the dependency property metadata and the reset
        /// after deserialization.
        /// </summary>
        [NonSerialized]
        private static readonly GridVisibilityOrder s_grid_visibility_order_default = GridVisibilityOrder.BehindSeries;

        /// <summary>
        /// GridVisibilityOrderProperty attached dependency property.
        /// </summary>
        public static readonly DependencyProperty GridVisibilityOrderProperty =
            DependencyProperty.Register("GridVisibilityOrder", typeof(GridVisibilityOrder), typeof(AxisRoundBase),
                new PropertyMetadata(s_grid_visibility_order_default, VisibilityOrderPropertyChanged));

        /// <summary>
        /// Defines if the grid should be drawn behind or top of series information and axes.
        /// </summary>
        [Description(
            "Defines if the grid should be drawn behind or top of series information and axes.")]
        public GridVisibilityOrder GridVisibilityOrder
        {
            // Returns the cached field that the change callback updates, not GetValue.
            get
            {
                return m_grid_visibility_order;
            }
            set
            {
                SetValue(GridVisibilityOrderProperty, value);
            }
        }

        /// <summary>
        /// The key stays internal, so only this assembly can write the read-only property. The
        /// AngularAxisRenderedAngleRad setter stores its value in degrees.
        /// </summary>
        internal static readonly DependencyPropertyKey AngularAxisRenderedAngleKey =
            DependencyProperty.RegisterReadOnly("AngularAxisRenderedAngle", typeof(double), typeof(AxisRoundBase),
                new PropertyMetadata(0.0));

        public static readonly DependencyProperty AngularAxisRenderedAngleProperty =
            AngularAxisRenderedAngleKey.DependencyProperty;

        /// <summary>
        /// Read-only angle in degrees, updated when AngularAxisRenderedAngleRad changes.
        /// </summary>
        [Browsable(false)]
        [Description("Angular axis rendered angle.")]
        public double AngularAxisRenderedAngle
        {
            get
            {
                return (double)GetValue(AngularAxisRenderedAngleProperty);
            }
        }

        /// <summary>
        /// Key for the read-only amplitude angle, written in degrees by the
        /// AmplitudeAxisRenderedAngleRad setter.
        /// </summary>
        internal static readonly DependencyPropertyKey AmplitudeAxisRenderedAngleKey =
            DependencyProperty.RegisterReadOnly(nameof(AmplitudeAxisRenderedAngle), typeof(double),
                typeof(AxisRoundBase), new PropertyMetadata(0.0));

        public static readonly DependencyProperty AmplitudeAxisRenderedAngleProperty =
            AmplitudeAxisRenderedAngleKey.DependencyProperty;

        [Browsable(false)]
        [Description("Amplitude axis rendered angle.")]
        public double AmplitudeAxisRenderedAngle
        {
            get
            {
                return (double)GetValue(AmplitudeAxisRenderedAngleProperty);
            }
        }

        #endregion // Dependency properties

        #region Construction / initialization


        /// <summary>
        /// Stores the view before Construct, so the owner is already known while the child objects
        /// are being created.
        /// </summary>
        protected AxisRoundBase(Views.ViewRound.ViewRoundBase owner)
            : base(owner)
        {
            m_ViewBase = owner;
            Construct();
        }

        /// <summary>
        /// Leaves m_ViewBase null. It is assigned later when SetBatchParentAndZIndex receives a
        /// ViewRoundBase.
        /// </summary>
        protected AxisRoundBase()
        {
            Construct();
        }

        /// <summary>
        /// Polar-view constructor. It sets m_bPolarNotLinear and passes the owner to the base, and
        /// unlike the other two constructors it does not run Construct.
        /// </summary>
        internal AxisRoundBase(ViewPolarBase owner, bool bPolar)
            : base(owner)
        {
            m_bPolarNotLinear = true;
        }

        /// <summary>
        /// Child objects are created first and the dependency properties set afterwards, so that
        /// each property receives the exact instance held in its field.
        /// </summary>
        protected virtual void Construct()
        {
            // Create labels fonts.
            CreateLabelsFont();
            CreateTitle();
            CreateUnits();
            CreateScaleNib();
            CreateGridOptionsAngular();
            // Create color members.
            SetAxisColor(m_colorAxis.ToColor());
            // Set dependency properties.
            SetCurrentValue(LabelsFontProperty, m_labelsFontRef);
            // Each SetCurrentValue receives the instance already stored in its field. The change
            // callbacks see equal values and return at once, so nothing is disposed or notified
            // twice.
            SetCurrentValue(TitleProperty, m_title);
            SetCurrentValue(UnitsProperty, m_units);
            SetCurrentValue(ScaleNibsProperty, m_scaleNib);
            SetCurrentValue(GridAngularProperty, m_gridOptionsAngular);
            SetCurrentValue(AxisColorProperty, m_axisColorUI);
        }

        /// <summary>
        /// Sets both color copies together, keeping the WPF color and the renderer color in
        /// agreement.
        /// </summary>
        private void SetAxisColor(Color color)
        {
            m_axisColorUI = color;
            m_colorAxis = m_axisColorUI.ToColorRD();
        }

        /// <summary>
        /// Restores the state that is not serialized: recreate flags and layout dirty set, mouse
        /// states idle, cached rectangles and center empty, and labels list dropped, so the next
        /// render rebuilds everything.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_bRecreateOnRender = true;
            m_bForceRecreateAxisOnRender = true;
            m_bForceRecreateAngularGridOnRender = true;
            m_bLayoutOrRepositionDirty = true;
            m_iAngularLabelsSpace = 10;
            m_mouseState = MouseState.mousesIdle;
            m_mouseCaptureState = MouseOverState.moIdle;
            m_rectTitleCached = new RectangleRD();
            m_rectUnitsCached = new RectangleRD();
            m_rectTextMeasured = new RectangleRD();
            m_pointCenter = new PointFloat();
            m_grid_visibility_order = s_grid_visibility_order_default;
            m_dAngularGridOuterDiameter = 0;
            m_listAngularGridAngularLabels = null;
            m_rectAmplitudeAxisDragArea = new RectangleRD();
            m_rectDownArrowMouse = new RectangleRD();
            m_rectUpArrowMouse = new RectangleRD();
            m_pointCenter = new PointFloat();

            // Renderer colors are recomputed from the serialized UI colors so that both copies
            // match after loading. m_units and m_title must be present here.
            SetAxisColor(m_axisColorUI);
            m_units.m_colorRDUI = m_units.m_colorUI.ToColorRD();
            m_title.m_colorRDUI = m_title.m_colorUI.ToColorRD();

            m_grid_visibility_order = s_grid_visibility_order_default;
            // Labels font.
            m_labelsFont = m_labelsFontRef.ToSharedFont();
        }

        #endregion // Construction / initialization

        #region Abstract members

        protected abstract void CreateLabelsFont();

        internal abstract PointFloat GetTitlePosition(BorderedFilledTitle title);

        public abstract ChartingMVVM.PointFloat ValueToCoord(IPointRound value, bool useDIP = true);

        internal abstract GridAngularDrawStruct GetGridAngularDrawArgs();

        protected abstract void SetGridDivCount(int NewCount);

        #endregion // Abstract members

        #region Point rotation

        /// <summary>
        /// Rotates point about center by angle radians, counter-clockwise as seen on screen. It
        /// flips Y into math orientation, rotates, then flips back. Example: center (0,0), point
        /// (10,0), angle π/2 gives dx 10, dy 0, x ≈ 0, y 10, so the result is (0,-10), straight
        /// above the center.
        /// </summary>
        internal static void RotatePoint(ChartingMVVM.PointFloat center, ref ChartingMVVM.PointFloat point, double angle)
        {
            float dx = point.X - center.X;
            float dy = center.Y - point.Y;
            float x = (float)(dx * Math.Cos(angle) - dy * Math.Sin(angle));
            float y = (float)(dx * Math.Sin(angle) + dy * Math.Cos(angle));
            point.X = center.X + x;
            point.Y = center.Y - y;
        }

        /// <summary>
        /// Same rotation for the rendering-definitions PointFloat type, which this file aliases as
        /// PointFloat.
        /// </summary>
        internal static void RotatePoint(PointFloat center, ref PointFloat point, double angle)
        {
            float dx = point.X - center.X;
            float dy = center.Y - point.Y;
            float x = (float)(dx * Math.Cos(angle) - dy * Math.Sin(angle));
            float y = (float)(dx * Math.Sin(angle) + dy * Math.Cos(angle));
            point.X = center.X + x;
            point.Y = center.Y - y;
        }

        /// <summary>
        /// Same arithmetic as RotatePoint, returning the rotated point instead of writing through a
        /// ref parameter.
        /// </summary>
        internal static PointFloat RotatedPoint(PointFloat center, PointFloat point, double angle)
        {
            float dx = point.X - center.X;
            float dy = center.Y - point.Y;
            float x = (float)(dx * Math.Cos(angle) - dy * Math.Sin(angle));
            float y = (float)(dx * Math.Sin(angle) + dy * Math.Cos(angle));
            point.X = center.X + x;
            point.Y = center.Y - y;
            return point;
        }

        #endregion // Point rotation

        #region Cleanup

        /// <summary>
        /// Free resources used by this object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Owned children are disposed only on the disposing path. The reference clearing below
            // runs on both paths.
            if (disposing)
            {
                FreeDrawData();
                m_labelsFontRef?.Dispose();
                m_title?.Dispose();
                m_units?.Dispose();
                m_gridOptionsAngular?.Dispose();
                if (m_listAngularGridAngularLabels != null)
                {
                    ExtensionsClass.ClearDisposeList(m_listAngularGridAngularLabels);
                }
                m_scaleNib?.Dispose();
            }
            // Dropping references after disposal makes later access fail fast on null rather than
            // reuse disposed objects.
            m_cursorAxisDrag = null;
            m_cursorCircDrag = null;
            m_cursorNibScaleDrag = null;
            m_scaleNib = null;
            m_listAngularGridAngularLabels = null;
            m_gridOptionsAngular = null;
            m_units = null;
            m_title = null;
            m_labelsFontRef = null;
            m_labelsFont = null;
            m_drawDataAngularGridLine = null;
            m_ViewBase = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Disposes all renderer draw data and raises every recreate flag, so the next render
        /// rebuilds the circle, grid and layout.
        /// </summary>
        internal virtual void FreeDrawData()
        {
            DrawData.DisposeAndNull(ref m_drawDataAngularGridOuter);
            DrawData.DisposeAndNull(ref m_drawDataAngularGridInner);
            ExtensionsClass.DisposeIfNot(m_drawDataAngularGridLine);
            DrawData.DisposeAndNull(ref m_drawDataAxisCircle);
            m_bForceRecreateAngularGridOnRender = true;
            m_bLayoutOrRepositionDirty = true;
            m_bForceRecreateAxisOnRender = true;
            m_drawDataAngularGridLine = null;
        }

        #endregion // Cleanup

        #region Private methods
        /// <summary>
        /// Attaches this axis to a round view and reports whether anything changed that needs
        /// redrawing.
        /// </summary>
        internal override bool SetBatchParentAndZIndex(IChartNodeInt refBatchParent)
        {
            // The chart is captured before the base call so that a change of chart made by the
            // base can be detected afterwards.
            var chart = _chart;
            var dirty = base.SetBatchParentAndZIndex(refBatchParent);
            bool chartChanged = chart != _chart;
            if (refBatchParent != null)
            {
                var viewBase = refBatchParent as ViewRoundBase;
                if (viewBase == null)
                {
                    // Only ViewRoundBase parents are accepted, because the rebuild code reads the
                    // view's GraphArea and GraphDiameter.
                    throw new ArgumentException("Batch parent has wrong type. Must be ViewRoundBase.");
                }
                m_ViewBase = viewBase;
            }
            // A non-null parent was already stored above, so this branch is entered when a null
            // parent arrives while a view was attached. The result is then marked dirty and the
            // view reference cleared.
            if (m_ViewBase != refBatchParent)
            {
                dirty = true;
                m_ViewBase = refBatchParent as ViewRoundBase;
                if (m_ViewBase != null)
                {
                    CenterPoint = m_ViewBase.CenterPoint;
                }
            }
            // Moving to a different chart requires all axis and grid geometry to be rebuilt on the
            // next render.
            if (chartChanged)
            {
                m_bForceRecreateAngularGridOnRender = true;
                m_bForceRecreateAxisOnRender = true;
                m_bLayoutOrRepositionDirty = true;
            }

            return dirty;
        }

        /// <summary>
        /// Creates the default title: text "Title", angle 0, shadow off with a 1 px offset, 50%
        /// radial offset and bottom alignment, and pushes each value into the title's dependency
        /// properties.
        /// </summary>
        private void CreateTitle()
        {
            m_title?.Dispose();
            m_title = new RoundAxisTitle(this, ObjectLinkType.Title);
            m_title.m_strTitleText = "Title";

            m_title.m_dAngle = 0;
            ChartTools.SetColorPair(ref m_title.m_colorUI, DefaultColors.AxisTitleColor, ref m_title.m_colorRDUI);
            // The default title color is blended toward ColorRD.FromArgb(200, 0, 0, 0) with a
            // factor of 50 through CalculateGradient, and the result replaces the pair set just
            // above.
            var color = m_title.m_colorRDUI.CalculateGradient(ColorRD.FromArgb(200, 0, 0, 0), 50).ToColor();
            ChartTools.SetColorPair(ref m_title.m_colorUI, color, ref m_title.m_colorRDUI);

            m_title.m_shadow.m_style = TextShadowStyle.Off;
            m_title.m_shadow.m_offset.m_iX = 1;
            m_title.m_shadow.m_offset.m_iY = 1;
            m_title.m_iRadialOffsetPercentage = 50;
            m_title.m_enumVertAlign = AlignmentVertical.Bottom;

            m_title.SetCurrentValue(RoundAxisTitle.TextProperty, m_title.m_strTitleText);
            m_title.SetCurrentValue(RoundAxisTitle.AngleProperty, m_title.m_dAngle);
            m_title.SetCurrentValue(RoundAxisTitle.ColorProperty, m_title.m_colorUI);

            m_title.m_shadow.SetCurrentValue(TextShadow.DropColorProperty, m_title.m_shadow.m_colorUI);
            m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
            m_title.m_shadow.m_offset.ResetCurrentValues();
            m_title.SetCurrentValue(RoundAxisTitle.RadialOffsetPercentageProperty, m_title.m_iRadialOffsetPercentage);
            m_title.SetCurrentValue(RoundAxisTitle.VerticalAlignProperty, m_title.m_enumVertAlign);
            SetCurrentValue(TitleProperty, m_title);
        }

        /// <summary>
        /// Creates the default units title: text "Units" at 90 degrees, shadow off, placed at 100%
        /// of the radius plus 25 pixels and vertically centered.
        /// </summary>
        private void CreateUnits()
        {
            m_units?.Dispose();
            m_units = new RoundAxisTitle(this, ObjectLinkType.Units);

            m_units.m_strTitleText = "Units";
            m_units.m_dAngle = 90;
            ChartTools.SetColorPairRD(ref m_units.m_colorRDUI, DefaultColors.AxisUnitsColor.ToColorRD(), ref m_units.m_colorUI);
            m_units.m_shadow.m_style = TextShadowStyle.Off;
            m_units.m_iRadialOffsetPercentage = 100;
            m_units.m_iRadialOffsetPixels = 25;
            m_units.m_enumVertAlign = AlignmentVertical.Center;
            m_units.SetCurrentValue(RoundAxisTitle.TextProperty, m_units.m_strTitleText);
            m_units.SetCurrentValue(RoundAxisTitle.AngleProperty, m_units.m_dAngle);
            m_units.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_units.m_shadow.m_style);
            m_units.SetCurrentValue(RoundAxisTitle.RadialOffsetPercentageProperty, m_units.m_iRadialOffsetPercentage);
            m_units.SetCurrentValue(RoundAxisTitle.RadialOffsetPixelsProperty, m_units.m_iRadialOffsetPixels);
            m_units.SetCurrentValue(RoundAxisTitle.VerticalAlignProperty, m_units.m_enumVertAlign);
            SetCurrentValue(UnitsProperty, m_units);
        }

        /// <summary>
        /// Replaces the nib and its size object, disposing the old ones, with a new nib sized 8 by
        /// 4.
        /// </summary>
        private void CreateScaleNib()
        {
            m_scaleNib?.Dispose();
            m_scaleNib = new AxisDragNib(this);
            m_scaleNib.m_size?.Dispose();
            m_scaleNib.m_size = new SizeDoubleXY(m_scaleNib, 8, 4);
        }

        /// <summary>
        /// Creates global angular grid options.
        /// </summary>
        protected virtual void CreateGridOptionsAngular()
        {
            m_gridOptionsAngular?.Dispose();
            m_gridOptionsAngular = new GridOptionsAngular(this);
            Color colorDefault = DefaultColors.GridColor;
            // The grid color keeps the default RGB with one third of its alpha; for example, 255
            // becomes 85 through integer division.
            var color = ColorRD.FromArgb(colorDefault.A / 3, colorDefault.R,
                colorDefault.G, colorDefault.B).ToColor();
            ChartTools.SetColorPair(ref m_gridOptionsAngular.m_colorUI, color, ref m_gridOptionsAngular.m_colorRDUI);
            m_gridOptionsAngular.m_enumPattern = LinePattern.Solid;
        }

        /// <summary>
        /// Disposes a different previous instance. A null argument is turned into fresh default
        /// options instead of being stored.
        /// </summary>
        private void SetGridOptionsAngular(GridOptionsAngular grid)
        {
            if (m_gridOptionsAngular != null && m_gridOptionsAngular != grid)
            {
                m_gridOptionsAngular.Dispose();
            }
            if (grid == null)
            {
                CreateGridOptionsAngular();
                return;
            }
            m_gridOptionsAngular = grid;
            if (m_gridOptionsAngular != null)
            {
                m_gridOptionsAngular.SetBatchParentAndZIndex(this);
            }
        }

        /// <summary>
        /// Disposes a different previous title, stores the new one, and parents it to this axis
        /// when it is not null.
        /// </summary>
        private void SetTitle(RoundAxisTitle title)
        {
            if (m_title != null && m_title != title)
            {
                m_title.Dispose();
            }
            m_title = title;
            if (m_title != null)
            {
                m_title.SetBatchParentAndZIndex(this);
            }
        }
        /// <summary>
        /// Same ownership rule as SetTitle, applied to the units title.
        /// </summary>
        private void SetUnits(RoundAxisTitle units)
        {
            if (m_units != null && m_units != units)
            {
                m_units.Dispose();
            }
            m_units = units;
            if (m_units != null)
            {
                m_units.SetBatchParentAndZIndex(this);
            }
        }
        /// <summary>
        /// Returns false when nothing changed so that the callback can skip notification. A real
        /// change marks the axis and layout dirty and asks the view to relayout.
        /// </summary>
        private bool setMarginOuter(int iValue)
        {
            if (m_iMarginOuter == iValue)
            {
                return false;
            }
            m_iMarginOuter = iValue;
            m_bForceRecreateAxisOnRender = true;
            m_bLayoutOrRepositionDirty = true;
            m_ViewBase?.DirtyLayout();
            return true;
        }
        /// <summary>
        /// Unlike SetTitle, a null nib is not kept: a default nib is created in its place.
        /// </summary>
        private void SetScaleNib(AxisDragNib scaleNib)
        {
            if (m_scaleNib != null && m_scaleNib != scaleNib)
            {
                m_scaleNib.Dispose();
            }
            m_scaleNib = scaleNib;
            if (m_scaleNib != null)
            {
                m_scaleNib.SetBatchParentAndZIndex(this);
            }
            else
            {
                CreateScaleNib();
            }
        }
        /// <summary>
        /// Returns true only on a real change, after marking the view layout and this axis's layout
        /// dirty.
        /// </summary>
        private bool SetTickMarkLocation(RoundGridTickmarkLocation enumValue)
        {
            if (m_tickMarkLocation != enumValue)
            {
                m_tickMarkLocation = enumValue;
                m_ViewBase?.DirtyLayout();
                m_bLayoutOrRepositionDirty = true;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns true only on a real change. The thickness affects the circle radius and
        /// available diameter, so the layout is marked dirty.
        /// </summary>
        private bool setAxisThickness(int iValue)
        {
            if (m_iAxisThickness == iValue)
            {
                return false;
            }
            m_iAxisThickness = iValue;
            m_ViewBase?.DirtyLayout();
            m_bLayoutOrRepositionDirty = true;
            return true;
        }
        /// <summary>
        /// Change cursor according to <see cref="m_mouseState"/> member value.
        /// </summary>
        public override void SetProperCursor()
        {
            // States not listed here, such as mousesOverMarginRadiusDrag, fall to default and
            // leave the current cursor unchanged.
            switch (m_mouseState)
            {
                case MouseState.mousesIdle:
                    SetChartCursor(MouseCursors.Default);
                    break;
                case MouseState.mousesOverAngularAxisCircle:
                    SetChartCursor(m_cursorCircDrag);
                    break;
                case MouseState.mousesOverOneOfScaleNibs:
                    if (m_bAllowMouseScaling)
                    {
                        // Change mouse cursor.
                        SetChartCursor(m_cursorNibScaleDrag);
                    }
                    break;
                case MouseState.mousesOverAmplitudeAxisNibDragArea:
                    if (m_bAllowMouseScaling)
                    {
                        // Change mouse cursor.
                        SetChartCursor(m_cursorNibScaleDrag);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Circle center used for all geometry. Assigning a different point marks the axis and
        /// layout dirty so that the circle and grid are rebuilt around it.
        /// </summary>
        internal PointFloat CenterPoint
        {
            get { return m_pointCenter; }
            set
            {
                if (value != m_pointCenter)
                {
                    m_pointCenter = value;
                    m_bForceRecreateAxisOnRender = true;
                    m_bLayoutOrRepositionDirty = true;
                }
            }
        }
        /// <summary>
        /// Builds the axis circle draw data when the circle is visible and either the layout is
        /// dirty, no draw data exists yet, or the view's zoom scale changed. bForceReCreate
        /// rebuilds it unconditionally.
        /// </summary>
        internal void CreateAxis(bool bForceReCreate = false)
        {
            // With no view attached, the zoom scale is treated as changed, so a visible circle is
            // rebuilt on every call.
            bool bZoomScaleChanged = true;
            if (m_ViewBase != null)
            {
                bZoomScaleChanged = m_ViewBase.m_bZoomScaleDirty;
            }
            if ((m_bAngularAxisCircleVisible &&
                 (m_bLayoutOrRepositionDirty || m_drawDataAxisCircle == null || bZoomScaleChanged)) ||
                bForceReCreate)
            {
                // The circle is drawn as a full 0 to 2π sector reaching the grid radius plus the
                // axis thickness. For example, a 400 px diameter with thickness 4 gives an outer
                // radius of 204.
                var dAxisRadius = m_dAngularGridOuterDiameter / 2;

                // Draw axis circle.
                PointFloat[] points = null;
                RectangleRD rect = new RectangleRD();
                double dAxisThickness = m_iAxisThickness;

                _chart.m_rd.MakeCircleSectorDrawData(m_pointCenter, 0, Math.PI * 2, 0, 0,
                    dAxisRadius + dAxisThickness, m_colorAxis, m_colorAxis, m_iAxisThickness,
                    ref points, ref rect, ref m_drawDataAxisCircle);
                // The dirty flag is cleared only when a rebuild happened. A hidden circle leaves
                // it set for the angular grid code.
                m_bLayoutOrRepositionDirty = false;
            }
        }

        /// <summary>
        /// Setting a new radian value updates the read-only degree property, forces the grid and
        /// axis to be rebuilt, and raises AmplitudeAxisAngleChanged.
        /// </summary>
        internal double AmplitudeAxisRenderedAngleRad
        {
            get
            {
                return m_dAmplitudeAxisRenderedAngleRad;
            }
            set
            {
                if (value != m_dAmplitudeAxisRenderedAngleRad)
                {
                    m_dAmplitudeAxisRenderedAngleRad = value;
                    // This must run before OnAmplitudeAxisAngleChanged, because the event reads
                    // its angle from the dependency property rather than from the field.
                    SetValue(AmplitudeAxisRenderedAngleKey,
                        Extensions.Extensions.RadToDeg(m_dAmplitudeAxisRenderedAngleRad));
                    m_bForceRecreateAngularGridOnRender = true;
                    m_bForceRecreateAxisOnRender = true;
                    OnAmplitudeAxisAngleChanged();
                }
            }
        }

        /// <summary>
        /// Same pattern for the angular axis, but it marks the layout dirty instead of forcing axis
        /// recreation, since labels and ticks start from this angle.
        /// </summary>
        internal double AngularAxisRenderedAngleRad
        {
            get
            {
                return m_dAngularAxisRenderedAngleRad;
            }
            set
            {
                if (value != m_dAngularAxisRenderedAngleRad)
                {
                    m_dAngularAxisRenderedAngleRad = value;
                    SetValue(AngularAxisRenderedAngleKey, Extensions.Extensions.RadToDeg(m_dAngularAxisRenderedAngleRad));
                    m_bForceRecreateAngularGridOnRender = true;
                    m_bLayoutOrRepositionDirty = true;
                    OnAngularAxisAngleChanged();
                }
            }
        }
        #endregion

        #region Internal / protected methods

        /// <summary>
        /// Tests whether the given point is over the axis circle or the amplitude axis drag area.
        /// </summary>
        /// <param name="x">X coordinate of the point.</param>
        /// <param name="y">Y coordinate of the point.</param>
        /// <param name="useDIP">Whether the coordinates are given in DIPs.</param>
        /// <returns>True if the point is over this object, false otherwise.</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // DIP input is converted in place, because the hit tests below compare against pixel
            // radii and rectangles.
            if (useDIP)
            {
                UserInteractiveObject.ToDIP(ref x, ref y);
            }
            // A hit on either the ring between the drag radii or the rotated amplitude drag
            // rectangle counts as being over the axis.
            return IsMouseOverCircularAxis(x, y) || IsPointOverPhase(x, y);
        }

        /// <summary>
        /// Reduces a candidate diameter by everything drawn outside the grid circle. Example: 400
        /// with margin 5 and thickness 4 gives 400 − 18 = 382. Outside ticks with a text height of
        /// 12 and no extra space then give 382 − 24 = 358, and a hidden circle adds back 4 to give
        /// 362.
        /// </summary>
        internal double AdjustToMarginOuterMax(double fValue)
        {
            fValue -= (m_iMarginOuter + m_iAxisThickness) * 2f;
            if (_chart == null)
            {
                return fValue;
            }
            // Text is measured lazily, and only once while the cached height stays non-zero.
            // Without a font, renderer or measure function, an empty rectangle is cached, so no
            // text height is reserved.
            if (m_rectTextMeasured.Height == 0)
            {
                if (m_labelsFont != null && _chart.m_rd != null && _chart.MeasureText != null)
                {
                    m_rectTextMeasured = _chart.MeasureText(csLabelsTestString, m_labelsFont);
                }
                else
                {
                    m_rectTextMeasured = new RectangleRD();
                }
            }
            if (m_tickMarkLocation == RoundGridTickmarkLocation.Outside)
            {
                fValue -= (m_rectTextMeasured.Height + GetExtraDirTicksSpace()) * 2f;
            }
            // Only one thickness is added back, while two were subtracted above.
            if (!m_bAngularAxisCircleVisible)
            {
                fValue += m_iAxisThickness;
            }
            return fValue;
        }

        /// <summary>
        /// Extra radial space per side for outside labels. The base reserves none, and derived axes
        /// may override it.
        /// </summary>
        internal virtual int GetExtraDirTicksSpace()
        {
            return 0;
        }
        /// <summary>
        /// Tick style changes additionally request stretch recalculation. Changes in the grid
        /// options force an angular grid rebuild and drop the inner segment draw data before
        /// passing the change on with this axis as the source.
        /// </summary>
        internal override void PropertyChanged(object obj, object sender, uint flags, string key)
        {
            if (sender is AxisTickStyle)
            {
                flags |= (uint)PropertyChangedFlagsRT.ForceRecalculateStretches;
            }
            else if (sender == m_gridOptionsAngular)
            {
                m_bForceRecreateAngularGridOnRender = true;
                m_drawDataAngularGridInner?.Dispose();
                m_drawDataAngularGridInner = null;
            }
            base.PropertyChanged(this, sender, flags, key);
        }
        /// <summary>
        /// Requires the chart and m_labelsFont to be set. The height of "M" becomes the label space
        /// estimate.
        /// </summary>
        internal void UpdateAngularLabelsSpace()
        {
            m_iAngularLabelsSpace = (int)_chart.MeasureText("M", m_labelsFont).Height;
        }
        /// <summary>
        /// Reads the angle from the read-only dependency property in degrees, so the setter must
        /// have written it first.
        /// </summary>
        internal void OnAmplitudeAxisAngleChanged()
        {
            AmplitudeAxisAngleChanged?.Invoke(this,
                new AngleChangedEventArgs { Angle = AmplitudeAxisRenderedAngle, Axis = this });
        }
        internal void OnAngularAxisAngleChanged()
        {
            AngularAxisAngleChanged?.Invoke(this,
                new AngleChangedEventArgs { Angle = AngularAxisRenderedAngle, Axis = this });
        }
        /// <summary>
        /// Tests the stored mouse position against a rectangle whose X and Y are its center. Both
        /// the rectangle center and the mouse are rotated by −m_dAngleScaleNib about the circle
        /// center, which turns a rotated rectangle into an axis-aligned test.
        /// </summary>
        internal bool IsPointOverRect(RectangleRD rect, UserInteractiveDeviceEventArgs e)
        {
            var p = new PointFloat(rect.X, rect.Y);
            RotatePoint(m_pointCenter, ref p, -m_dAngleScaleNib);
            float x = m_iMouseX, y = m_iMouseY;
            var ptfTmp = new PointFloat(x, y);
            RotatePoint(m_pointCenter, ref ptfTmp, -m_dAngleScaleNib);

            x = ptfTmp.X;
            y = ptfTmp.Y;

            var fX = rect.Width / 2f;
            var fY = rect.Height / 2f;
            return (p.X - fX <= x && x <= p.X + fX) && (p.Y - fY <= y && y <= p.Y + fY);
        }
        /// <summary>
        /// Same rotated-rectangle test against m_rectAmplitudeAxisDragArea, undoing the amplitude
        /// axis rendered angle and taking the coordinates from the arguments.
        /// </summary>
        internal bool IsPointOverPhase(int iMouseX, int iMouseY)
        {
            var p = new PointFloat(m_rectAmplitudeAxisDragArea.X, m_rectAmplitudeAxisDragArea.Y);
            RotatePoint(m_pointCenter, ref p, -m_dAmplitudeAxisRenderedAngleRad);
            float x = iMouseX, y = iMouseY;
            var ptfTmp = new PointFloat(x, y);
            RotatePoint(m_pointCenter, ref ptfTmp, -m_dAmplitudeAxisRenderedAngleRad);

            x = ptfTmp.X;
            y = ptfTmp.Y;

            var fX = m_rectAmplitudeAxisDragArea.Width / 2f;
            var fY = m_rectAmplitudeAxisDragArea.Height / 2f;
            return (p.X - fX <= x && x <= p.X + fX) && (p.Y - fY <= y && y <= p.Y + fY);
        }
        /// <summary>
        /// Annulus test. Example: center (100,100), radii 90 and 110; the mouse at (200,100) is 100
        /// px away and hits, while (100,100) is 0 px away and misses.
        /// </summary>
        internal bool IsMouseOverCircularAxis(int iMouseX, int iMouseY)
        {
            double dX = iMouseX - m_pointCenter.X, dY = m_pointCenter.Y - iMouseY;
            var dDistanceMouse = Math.Sqrt(dX * dX + dY * dY);
            return (m_iDrawRadiusInnerDragArea <= dDistanceMouse &&
                    dDistanceMouse <= m_iDrawRadiusOuterDragArea);
        }
        /// <summary>
        /// With no subscribers the args are left as passed in, so the caller keeps its default text
        /// and angle.
        /// </summary>
        protected void AngleToString(SupplyCustomAngleStringEventArgs args)
        {
            SupplyCustomAngleString?.Invoke(this, args);
        }
        /// <summary>
        /// Rebuilds the angular ticks, tick lines and labels from the current diameter, center,
        /// rotation, font and tick location, then clears the angular grid recreate flag.
        /// </summary>
        protected void RebuildAngularGrid()
        {
            if (CheckIfInvalidRefAndComplain(m_ViewBase))
            {
                return;
            }

            // Subclass arguments are read once, before any geometry is computed.
            GridAngularDrawStruct gdargs = GetGridAngularDrawArgs();

            // The previous segment and line draw data are released first, so disabled parts end up
            // with null draw data after the rebuild.
            ExtensionsClass.DisposeIfNot(m_drawDataAngularGridInner);
            m_drawDataAngularGridInner = null;
            ExtensionsClass.DisposeIfNot(m_drawDataAngularGridLine);
            m_drawDataAngularGridLine = null;

            // Calc draw radius.
            var dPolarDiameter = m_dAngularGridOuterDiameter;
            var iPolarRadius = dPolarDiameter / 2.0;
            int iDivCount = gdargs.iDivCount;
            // Space in pixels between the grid circle and the graph diameter. Mirrored labels
            // shrink the graph area by it before their containment test.
            var fMinRadiusSpace = (float)(((m_ViewBase != null ? m_ViewBase.GraphDiameter : 0) - m_dAngularGridOuterDiameter) / 2);
            double dLimitPixelsMax = 1;
            var font = m_labelsFont;
            // The sample text width sets how many labels fit around a circle, and the cached size
            // is shared with AdjustToMarginOuterMax.
            m_rectTextMeasured = _chart.MeasureText(csLabelsTestString, font);

            // Set drag area radii and label count limit.
            if (m_tickMarkLocation == RoundGridTickmarkLocation.Inside)
            {
                // For inside ticks, the drag band runs from the radius inward by the thickness,
                // iDivCount and the font height. The label count estimate uses the band's inner
                // circumference.
                m_iDrawRadiusOuterDragArea = (int)iPolarRadius;
                m_iDrawRadiusInnerDragArea = (int)(iPolarRadius - m_iAxisThickness - iDivCount - m_labelsFont.Height);
                dLimitPixelsMax = m_iDrawRadiusInnerDragArea * 2f * Math.PI / m_rectTextMeasured.Width;
            }
            else if (m_tickMarkLocation == RoundGridTickmarkLocation.Outside)
            {
                // For outside ticks, a visible circle pushes the tick base out by the axis
                // thickness, and the band extends outward from there.
                if (m_bAngularAxisCircleVisible)
                {
                    iPolarRadius += m_iAxisThickness;
                }
                m_iDrawRadiusInnerDragArea = (int)iPolarRadius;
                m_iDrawRadiusOuterDragArea = (int)(iPolarRadius + m_iAxisThickness + iDivCount + m_labelsFont.Height);
                // Label count estimate. Example: an outer band radius of 200 and a text width of
                // 25 give 200·2π/25 ≈ 50.3 labels, so one label width spans 2π/50.3 ≈ 0.125 rad.
                dLimitPixelsMax = m_iDrawRadiusOuterDragArea * 2f * Math.PI / m_rectTextMeasured.Width;
            }

            // Angle taken up by one sample label width on the estimate circle.
            var dAngleInterval = 2 * Math.PI / dLimitPixelsMax;

            int iSourceSegmentCount = 4;
            double angleAddition;
            if (m_bAngularAxisAutoDivSpacing)
            {
                // Four label widths in degrees, truncated and taken modulo 360, then rounded up to
                // the ladder 2, 5, 10, 30, 60, 90, 120 or 180. With the example above, 4 × 7.16° =
                // 28.6°, which truncates to 28 and becomes 30°, giving 12 steps.
                angleAddition = (int)MathRoutines.RadiansAsDegrees(dAngleInterval * iSourceSegmentCount) % 360;
                if (angleAddition <= 2)
                {
                    angleAddition = 2;
                }
                else if (angleAddition <= 5)
                {
                    angleAddition = 5;
                }
                else if (angleAddition <= 10)
                {
                    angleAddition = 10;
                }
                else if (angleAddition <= 30)
                {
                    angleAddition = 30;
                }
                else if (angleAddition <= 60)
                {
                    angleAddition = 60;
                }
                else if (angleAddition <= 90)
                {
                    angleAddition = 90;
                }
                else if (angleAddition <= 120)
                {
                    angleAddition = 120;
                }
                else
                {
                    angleAddition = 180;
                }
            }
            else
            {
                // Manual spacing allows labels two widths apart but never closer than 360 /
                // AngularAxisMajorDivCount. With 8 divisions the floor is 45°, so a computed 14°
                // becomes 45° and gives 8 steps.
                iSourceSegmentCount = 2;
                var iOrigCalculated = (int)MathRoutines.RadiansAsDegrees(dAngleInterval * iSourceSegmentCount) % 360;
                var fForceAdd = 360.0 / m_iAngularAxisMajorDivCount;
                if (fForceAdd > iOrigCalculated)
                {
                    angleAddition = fForceAdd;
                }
                else
                {
                    angleAddition = iOrigCalculated;
                }
            }
            dAngleInterval = MathRoutines.DegreesAsRadians(angleAddition);
            // The number of steps around the full circle, rounded and kept at least 1, sizes the
            // point arrays and the loop.
            dLimitPixelsMax = (int)Math.Round(2 * Math.PI / dAngleInterval);
            if (dLimitPixelsMax < 1)
            {
                dLimitPixelsMax = 1;
            }

            PointFloat[] pointsLines = null;
            if (gdargs.bDrawLines)
            {
                // Two points per tick.
                pointsLines = new PointFloat[(int)dLimitPixelsMax * 2];
            }

            // Inner ticks.
            var pointsTicks = new PointFloat[(int)dLimitPixelsMax * 2];

            // Angle offset of angular axis.
            var dRotateAngle = m_dAngularAxisRenderedAngleRad;
            var dymAngleOffset = dRotateAngle;
            // Reversed axes step clockwise; the label angle is still shown as an absolute offset
            // from the start.
            if (m_bReversed)
            {
                dAngleInterval = -dAngleInterval;
            }
            double dRadiusOuter = iPolarRadius;
            // The old labels are disposed before the list is replaced, so their resources are
            // released on every rebuild.
            if (m_listAngularGridAngularLabels != null)
            {
                ExtensionsClass.ClearDisposeList(m_listAngularGridAngularLabels);
            }
            m_listAngularGridAngularLabels = new List<BatchTextDrawItem>();
            // Calc extra direction space.
            double dExtraDirSpace = 0.0;
            switch (gdargs.enumHorzLabelAlignment)
            {
                case Alignment.Near:
                    {
                        // Integer division: iDivCount 5 gives ±2 pixels.
                        dExtraDirSpace = -iDivCount / 2;
                        break;
                    }
                case Alignment.Far:
                    {
                        dExtraDirSpace = iDivCount / 2;
                        break;
                    }
                case Alignment.Center:
                    {
                        dExtraDirSpace = 0.0;
                        break;
                    }
            }
            // Calc extra text drawing perpendicular space.
            double dExtraDirAutoSpace = 0;
            // Outside ticks grow outward: the base radius moves by the alignment shift, tick ends
            // lie iDivCount further out, and the labels' sign is +1. Inside mirrors this toward
            // the center with sign −1.
            if (m_tickMarkLocation == RoundGridTickmarkLocation.Outside)
            {
                iPolarRadius += dExtraDirSpace;
                dRadiusOuter += iDivCount + dExtraDirSpace;
                dExtraDirAutoSpace = 1.0;
            }
            else if (m_tickMarkLocation == RoundGridTickmarkLocation.Inside)
            {
                iPolarRadius -= dExtraDirSpace;
                dRadiusOuter -= iDivCount + dExtraDirSpace;
                dExtraDirAutoSpace = -1.0;
            }
            // Label centers sit half a font height plus the tick gap beyond the tick ends, on the
            // side given by the sign.
            var dRadiusLabels = dRadiusOuter + (m_labelsFont.Height / 2f + m_dLabelTickGap) * dExtraDirAutoSpace;
            // The inner segment radius scales with the grid diameter through fTextSize.
            var dRadiusTicksInner = dPolarDiameter * gdargs.fTextSize;

            // Labels are produced only inside this loop, so with lines off and grid options
            // hidden, no labels are made even if labels are visible.
            if (gdargs.bDrawLines || (m_gridOptionsAngular != null && m_gridOptionsAngular.m_bVisible))
            {
                var rectView = m_ViewBase.GraphArea;
                bool fillIt = true;
                for (int i = 0; i < dLimitPixelsMax; i++)
                {
                    var iter = new PointFloat();
                    // Screen Y grows downward, so the sine term is subtracted from the center Y in
                    // every point below.
                    var fDx = (float)Math.Cos(dymAngleOffset);
                    var fDy = (float)Math.Sin(dymAngleOffset);
                    int iInner = i * 2, iOuter = iInner + 1;

                    // Axis side point.
                    var point = new PointFloat(
                        (float)(m_pointCenter.X + iPolarRadius * fDx),
                        (float)(m_pointCenter.Y - iPolarRadius * fDy));
                    if (gdargs.bDrawLines)
                    {
                        pointsLines[iInner] = point;
                    }
                    pointsTicks[iOuter] = point;

                    // Inner grid point.
                    pointsTicks[iInner] = new PointFloat(
                        (float)(m_pointCenter.X + dRadiusTicksInner * fDx),
                        (float)(m_pointCenter.Y - dRadiusTicksInner * fDy));

                    if (gdargs.bDrawLines)
                    {
                        // Tick end point.
                        pointsLines[iOuter] = new PointFloat(
                            (float)(m_pointCenter.X + dRadiusOuter * fDx),
                            (float)(m_pointCenter.Y - dRadiusOuter * fDy));
                    }

                    if (m_bAngularLabelsVisible)
                    {
                        // The label value is the absolute distance from the start angle. It grows
                        // by one step per iteration, for example 0, 30, 60 with 30° steps.
                        var fAngleDegrees = Math.Abs(dRotateAngle - dymAngleOffset);
                        string sTTime = "";
                        switch (m_angularUnitDisplay)
                        {
                            case AngularUnits.Degrees:
                                {
                                    sTTime = MathRoutines.RadiansAsDegreesString(fAngleDegrees);
                                    break;
                                }
                            case AngularUnits.Gradians:
                                {
                                    sTTime = MathRoutines.RadiansAsGradsString(fAngleDegrees);
                                    break;
                                }
                            case AngularUnits.Radians:
                                {
                                    sTTime = MathRoutines.RadiansAsString(fAngleDegrees);
                                    break;
                                }
                        }
                        // Calc angle counter balance spinning.
                        double dCounterAngleSpinning = (270.0 + Extensions.Extensions.RadToDeg(dymAngleOffset)) % 360;
                        // Revert reverted text.
                        if (dCounterAngleSpinning > 90 && dCounterAngleSpinning < 270)
                        {
                            dCounterAngleSpinning += 180;
                            dCounterAngleSpinning %= 360;
                        }
                        var bSpinning = false;
                        // With automatic formatting off, handlers may change the text and the
                        // rotation. A non-NaN LabelAngle that differs from the computed one counts
                        // as a custom spin.
                        if (!m_bAutoFormatLabels)
                        {
                            var sargs = new SupplyCustomAngleStringEventArgs
                            {
                                Angle = fAngleDegrees,
                                AngleAsString = sTTime,
                                LabelAngle = dCounterAngleSpinning
                            };

                            AngleToString(sargs);
                            sTTime = sargs.AngleAsString;
                            bSpinning = !double.IsNaN(sargs.LabelAngle) && !(dCounterAngleSpinning == sargs.LabelAngle);
                            if (bSpinning)
                            {
                                // Spin label.
                                dCounterAngleSpinning = sargs.LabelAngle;
                            }
                        }
                        var rectTextMeasured2 = _chart.MeasureText(sTTime, font);
                        var sizefText = rectTextMeasured2.Size;

                        // Rotated bounds of the label text, later used to decide whether a
                        // mirrored label fits inside the graph area.
                        var rectInner = _chart.m_rd.CalcRotatedRectBoundsRect(sizefText, dCounterAngleSpinning, new PointFloat(.5f, .5f), iter);
                        fillIt = true;
                        var dymRadiusT1 = dRadiusLabels;
                        // A custom-rotated label is pushed out by its half diagonal projected onto
                        // the radial direction plus the gap, so the rotated box does not overlap
                        // the tick ends.
                        if (bSpinning)
                        {
                            // Label size as a vector.
                            var p4 = ExtensionsClass.SizeToPoint(rectTextMeasured2);
                            // Calc label half diagonal.
                            var lenText = p4.Length() / 2.0;
                            // Interract angles.
                            double angleInterreact = dymAngleOffset % Math.PI - Math.Abs(Extensions.Extensions.DegToRad(dCounterAngleSpinning)) - p4.Angle;
                            // Calc projected diagonal shadow len.
                            var lenShadow = lenText * Math.Abs(Math.Cos(angleInterreact));
                            dymRadiusT1 = dRadiusOuter + (lenShadow + m_dLabelTickGap) * dExtraDirAutoSpace;
                        }
                        // Label positions are truncated to whole pixels.
                        iter.X = (int)(m_pointCenter.X + dymRadiusT1 * fDx);
                        iter.Y = (int)(m_pointCenter.Y - dymRadiusT1 * fDy);
                        if (gdargs.bMirroredLabels)
                        {
                            // The graph area minus the circle gap must contain the label. When it
                            // does not, the area is shrunk by the label size, and a center outside
                            // it is moved to where the ray from the circle center crosses the
                            // shrunk area.
                            var rectItem = ExtensionsClass.Shrink(rectView, fMinRadiusSpace);
                            if (!rectItem.Contains(rectInner))
                            {
                                rectItem = new RectangleRD(
                                    rectItem.X + rectInner.Width / 2f,
                                    rectItem.Y + rectInner.Height / 2f,
                                    rectItem.Width - rectInner.Width,
                                    rectItem.Height - rectInner.Height);
                                if (!rectItem.Contains(iter))
                                {
                                    iter = ExtensionsClass.SnapPoint(ExtensionsClass.IntersectFromCenter(rectItem, m_pointCenter, iter), iter);
                                    // A moved label is kept only when its squared-distance measure
                                    // from the center exceeds the square of dRadiusTicksInner, so
                                    // labels pulled inside the inner segments are dropped.
                                    fillIt = iter.DistanceCbSquareTo(m_pointCenter) > Math.Pow(dRadiusTicksInner, 2);
                                }
                            }
                        }
                        var colorAngular = m_gridOptionsAngular.m_colorRDText;
                        if (fillIt)
                        {
                            // Labels are centered on their anchor point both horizontally and
                            // vertically and carry their final rotation.
                            BatchTextDrawItem item = new BatchTextDrawItem(this, null, sTTime, iter,
                                ExtensionsClass.ToFontData(font), colorAngular,
                                Arction.RenderingDefinitions.Alignment.Center,
                                Arction.RenderingDefinitions.Alignment.Center,
                                dCounterAngleSpinning, ref rectTextMeasured2);
                            m_listAngularGridAngularLabels.Add(item);
                        }
                    }
                    dymAngleOffset += dAngleInterval;
                }
            }

            // Creates angular grid line draw data.
            if (gdargs.bDrawLines)
            {
                // The tick lines use the width and pattern scale from the subclass arguments.
                m_drawDataAngularGridLine = _chart.m_rd.MakeLineDrawData(pointsLines,
                    true,
                    gdargs.fLineWidth,
                    unchecked((Arction.RenderingDefinitions.LinePattern)(-1)),
                    1,
                    LineAntialias.False,
                    gdargs.iPatternScale,
                    LineJointMitering.Sharp,
                    true,
                    false);
            }
            // Creates angular grid ticks draw data.
            if (m_gridOptionsAngular != null && m_gridOptionsAngular.m_bVisible)
            {
                // The inner segments take their width, pattern, pattern scale and color from the
                // angular grid options.
                m_drawDataAngularGridInner = _chart.m_rd.MakeLineDrawData(pointsTicks,
                    true,
                    (float)m_gridOptionsAngular.m_dLineWidth,
                    m_gridOptionsAngular.m_enumPattern,
                    m_gridOptionsAngular.m_iPatternScale,
                    LineAntialias.False,
                    m_gridOptionsAngular.m_colorRDUI.ToArgb(),
                    LineJointMitering.Sharp,
                    true,
                    false);
            }
            m_bForceRecreateAngularGridOnRender = false;
        }
        #endregion // Internal / protected methods

        #region Dependency properties action

        /// <summary>
        /// Notifies with ForceRecreateAxis only when setMarginOuter reports a real change.
        /// </summary>
        private static void MarginOuterPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (AxisRoundBase)d;
            var iOuterMargin = (int)e.NewValue;
            if (obj.setMarginOuter(iOuterMargin))
            {
                obj.NotifyPropertyChanged(PropertyChangedFlagsRT.ForceRecreateAxis, null);
            }
        }

        private static void TickMarkLocationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (AxisRoundBase)d;
            var tickMarkLocation = (RoundGridTickmarkLocation)e.NewValue;
            // Only a real change of tick location is notified, because all radii and the drag band
            // depend on it.
            if (obj.SetTickMarkLocation(tickMarkLocation))
            {
                obj.NotifyPropertyChanged(PropertyChangedFlags.None, null);
            }
        }

        private static void AngularUnitDisplayPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (AxisRoundBase)d;
            var angularUnitDisplay = (AngularUnits)e.NewValue;
            // Equal values return early. Otherwise the units title text is renamed, which requires
            // m_units to be present.
            if (obj.m_angularUnitDisplay == angularUnitDisplay)
            {
                return;
            }
            obj.m_angularUnitDisplay = angularUnitDisplay;
            // Change title text.
            switch (obj.m_angularUnitDisplay)
            {
                case AngularUnits.Degrees:
                    obj.m_units.SetValue(RoundAxisTitle.TextProperty, "Degrees");
                    break;
                case AngularUnits.Gradians:
                    obj.m_units.SetValue(RoundAxisTitle.TextProperty, "Gradians");
                    break;
                case AngularUnits.Radians:
                    obj.m_units.SetValue(RoundAxisTitle.TextProperty, "Radians");
                    break;
            }
            obj.NotifyPropertyChanged(PropertyChangedFlagsRT.ForceRecreateAxis, null);
        }

        private static void GridAngularPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (AxisRoundBase)d;
            GridOptionsAngular grid = (GridOptionsAngular)e.NewValue;
            // Setting the same instance again is ignored, so it is neither disposed nor
            // reparented.
            if (obj.m_gridOptionsAngular == grid)
            {
                // Same grid options instance set again.
                return;
            }
            obj.SetGridOptionsAngular(grid);
            obj.m_bForceRecreateAngularGridOnRender = true;
            obj.NotifyPropertyChanged(PropertyChangedFlagsRT.ForceRecreateAxis, null);
        }

        private static void AntiAliasingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (AxisRoundBase)d;
            var value = (bool)e.NewValue;
            // Stores the flag and notifies without extra recreate flags.
            if (obj.m_bAntialiasing == value)
            {
                return;
            }
            obj.m_bAntialiasing = value;
            obj.NotifyPropertyChanged(PropertyChangedFlags.None, null);
        }

        private static void VisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (AxisRoundBase)d;
            var value = (bool)e.NewValue;
            if (obj.m_bVisible == value)
            {
                return;
            }
            // Writes the inherited visibility field used by the base item.
            obj.m_bVisible = value;
            obj.NotifyPropertyChanged(PropertyChangedFlagsRT.ForceRecreateAxis, null);
        }

        private static void AutoFormatLabelsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (AxisRoundBase)d;
            var value = (bool)e.NewValue;
            if (obj.m_bAutoFormatLabels == value)
            {
                return;
            }
            obj.m_bAutoFormatLabels = value;
            obj.NotifyPropertyChanged(PropertyChangedFlagsRT.ForceRecreateAxis, null);
        }

        private static void TitlePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (AxisRoundBase)d;
            var title = (RoundAxisTitle)e.NewValue;
            if (obj.m_title == title)
            {
                return;
            }
            obj.SetTitle(title);
            obj.NotifyPropertyChanged(PropertyChangedFlagsRT.ForceRecreateAxis, null);
        }

        private static void UnitsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (AxisRoundBase)d;
            var units = (RoundAxisTitle)e.NewValue;
            if (obj.m_units == units)
            {
                return;
            }
            obj.SetUnits(units);
            obj.NotifyPropertyChanged(PropertyChangedFlagsRT.ForceRecreateAxis, null);
        }

        private static void AxisColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (AxisRoundBase)d;
            var value = (Color)e.NewValue;
            if (obj.m_axisColorUI == value)
            {
                return;
            }
            obj.SetAxisColor(value);
            obj.NotifyPropertyChanged(PropertyChangedFlagsRT.ForceRecreateAxis, null);
        }

        private static void AxisThicknessPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (AxisRoundBase)d;
            var value = (int)e.NewValue;
            if (obj.m_iAxisThickness == value)
            {
                return;
            }
            // setAxisThickness repeats the equality check, so notification happens only on a real
            // change.
            if (obj.setAxisThickness(value))
            {
                obj.NotifyPropertyChanged(PropertyChangedFlags.None, null);
            }
        }

        private static void LabelTicksGapPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (AxisRoundBase)d;
            var value = (double)e.NewValue;
            if (obj.m_dLabelTickGap == value)
            {
                return;
            }
            obj.m_dLabelTickGap = value;
            obj.NotifyPropertyChanged(PropertyChangedFlagsRT.ForceRecreateAxis, null);
        }

        private static void AngularLabelsVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (AxisRoundBase)d;
            var value = (bool)e.NewValue;
            if (obj.m_bAngularLabelsVisible == value)
            {
                return;
            }
            obj.m_bAngularLabelsVisible = value;
            obj.NotifyPropertyChanged(PropertyChangedFlagsRT.ForceRecreateAxis, null);
        }

        private static void AllowScalingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (AxisRoundBase)d;
            var value = (bool)e.NewValue;
            if (obj.m_bAllowMouseScaling == value)
            {
                return;
            }
            obj.m_bAllowMouseScaling = value;
            obj.NotifyPropertyChanged(PropertyChangedFlags.None, null);
        }

        private static void ScaleNibsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (AxisRoundBase)d;
            var nib = (AxisDragNib)e.NewValue;
            if (obj.m_scaleNib == nib)
            {
                return;
            }
            obj.SetScaleNib(nib);
            obj.NotifyPropertyChanged(PropertyChangedFlags.None, null);
        }

        private static void MajorDivCountPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (AxisRoundBase)d;
            var value = (int)e.NewValue;
            // A value already equal to m_iGridDivCount is ignored. Otherwise the subclass decides
            // how the new count is applied and notified.
            if (obj.m_iGridDivCount == value)
            {
                return;
            }
            obj.SetGridDivCount(value);
        }

        private static void AngularAxisMajorDivCountPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var obj = (AxisRoundBase)d;
            var value = (int)e.NewValue;
            if (obj.m_iAngularAxisMajorDivCount == value)
            {
                return;
            }
            obj.m_iAngularAxisMajorDivCount = value;
            obj.NotifyPropertyChanged(PropertyChangedFlagsRT.ForceRecreateAxis, null);
        }

        private static void AngularAxisCircleVisiblePropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var obj = (AxisRoundBase)d;
            var value = (bool)e.NewValue;
            if (obj.m_bAngularAxisCircleVisible == value)
            {
                return;
            }
            obj.m_bAngularAxisCircleVisible = value;
            obj.NotifyPropertyChanged(PropertyChangedFlagsRT.ForceRecreateAxis, null);
        }
        private static void AngularAxisAutoDivSpacingPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var obj = (AxisRoundBase)d;
            var value = (bool)e.NewValue;
            if (obj.m_bAngularAxisAutoDivSpacing == value)
            {
                return;
            }
            obj.m_bAngularAxisAutoDivSpacing = value;
            obj.NotifyPropertyChanged(PropertyChangedFlagsRT.ForceRecreateAxis, null);
        }

        private static void LabelsFontPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var obj = (AxisRoundBase)d;
            var font = (WpfFont)e.NewValue;

            // The same non-null font is ignored. A null value still passes, so the converted
            // shared font and its measurement are refreshed.
            if (obj.m_labelsFontRef == font && font != null)
            {
                return;
            }
            // The previous WPF font is disposed before the new one is stored, because this axis
            // owns the font it holds.
            if (obj.m_labelsFontRef != null)
            {
                obj.m_labelsFontRef.Dispose();
                obj.m_labelsFontRef = null;
            }

            obj.m_labelsFontRef = font;
            obj.m_labelsFont = obj.m_labelsFontRef.ToSharedFont();
            // The label space is remeasured only when the chart and its measure function are
            // available; otherwise the previous value stays.
            if (ExtensionsClass.TestDependenciesAssigned(obj._chart, false)
                && obj._chart.MeasureText != null && obj.m_labelsFont != null)
            {
                var rect = obj._chart.MeasureText("M", obj.m_labelsFont);
                obj.m_iAngularLabelsSpace = (int)rect.Height;
            }
            obj.NotifyPropertyChanged(PropertyChangedFlagsRT.ForceRecalculateStretches, null);
        }

        private static void VisibilityOrderPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var obj = (AxisRoundBase)d;
            var order = (GridVisibilityOrder)e.NewValue;
            // No equality check here. Every change is stored in the cached field read by the
            // GridVisibilityOrder getter.
            obj.m_grid_visibility_order = order;
            obj.NotifyPropertyChanged(PropertyChangedFlags.None, null);
        }
        /// <summary>
        /// Shared callback for a diameter axis line visibility property in a derived class. It
        /// stores the flag and forces axis recreation on change.
        /// </summary>
        internal static void DiameterAxisLineVisiblePropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (AxisRoundBase)d;
            var value = (bool)e.NewValue;
            if (obj.m_bDiamAxisLineVisible == value)
            {
                return;
            }
            obj.m_bDiamAxisLineVisible = value;
            obj.NotifyPropertyChanged(PropertyChangedFlagsRT.ForceRecreateAxis, null);
        }

        /// <summary>
        /// Accepts only int values of 1 or more. WPF rejects failing values before coercion runs.
        /// </summary>
        protected static bool ValidateDivCount(object count)
        {
            if (count is int)
            {
                var value = (int)count;
                return 0 < value;
            }
            return false;
        }
        /// <summary>
        /// Accepts only int values of 2 or more, which keeps 360 / count at 180 degrees or less.
        /// </summary>
        private static bool ValidateDivCount2(object count)
        {
            if (count is int)
            {
                var value = (int)count;
                return 1 < value;
            }
            return false;
        }
        #endregion

        #region Dependency property value adjust

        // ReSharper disable once UnusedParameter.Local
        private static object CoerceGridDivCount(DependencyObject axis, object value)
        {
            // ReSharper disable once NotAccessedVariable
            var obj = (AxisRoundBase)axis;
            // Used for AxisThickness: counts below 1 become 1.
            var count = (int)value;
            if (count < 1)
            {
                count = 1;
            }
            return count;
        }

        // ReSharper disable once UnusedParameter.Local
        private static object CoerceLabelsTicksGap(DependencyObject axis, object value)
        {
            // ReSharper disable once NotAccessedVariable
            var obj = (AxisRoundBase)axis;
            // Negative gaps become 0, so labels never move back over the tick ends.
            var value2 = (double)value;
            if (value2 < 0)
            {
                value2 = 0;
            }
            return value2;
        }
        private static object CoerceMajorDivCount(DependencyObject axis, object value)
        {
            // Counts below 1 become 1, matching ValidateDivCount.
            var divCount = (int)value;
            if (divCount < 1)
            {
                return 1;
            }
            return divCount;
        }
        private static object CoerceMajorDivCount2(DependencyObject axis, object value)
        {
            // Counts below 2 become 2, matching ValidateDivCount2.
            var count = (int)value;
            if (count < 2)
            {
                return 2;
            }
            return count;
        }
        #endregion
    }
}
