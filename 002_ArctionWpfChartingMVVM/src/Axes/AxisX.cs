/*
 * Implements the horizontal axis of an XY view. Dependency properties for scrolling, triggering,
 * titles, units and scale breaks copy their values into m_ fields and pass a flag mask to ckvgs.
 * The other methods convert between pixel coordinates and axis values, fit the range to the
 * attached series, drop data that has scrolled before Minimum, and lay out segments, ticks and the
 * axis thickness. CalculateSegments fills m_calculation (segment lists ywtpk and ywtpl, settings
 * ywtpm and ywtpn) and m_listSegmentRects. The conversion, pan and zoom methods read those
 * results, so they follow the latest layout.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Windows;
using System.Threading.Tasks;
using System.ComponentModel.Design;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.EventMarkers;
using Arction.Wpf.ChartingMVVM.Extensions;
using Arction.RenderingEngine;
using SharpDX;
using System.Runtime.CompilerServices;

namespace Arction.Wpf.ChartingMVVM.Axes
{
    /// <summary>
    /// X axis class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
    [Description("X axis class.")]
    public class AxisX : Arction.Wpf.ChartingMVVM.Axes.AxisXYBase
    {
        #region Fields

        /// <summary>
        /// Four draw-data handles. FreeDrawData releases them through ExtensionsClass.jdpbv and
        /// then sets them to null. Being NonSerialized, they come back null after deserialization
        /// and have to be rebuilt before they are used.
        /// </summary>
        [NonSerialized]
        internal DrawData m_axisDrawData1;
        [NonSerialized]
        internal DrawData m_axisDrawData2;
        [NonSerialized]
        internal DrawData m_axisDrawData3;
        [NonSerialized]
        internal DrawData m_axisDrawData4;
        [NonSerialized]
        internal ryeca m_barLayout1;
        [NonSerialized]
        internal ryeca m_barLayout2;
        /// <summary>
        /// Pixel bounds of the first segment and of the second (sweeping) segment.
        /// GetSegmentIndexOfCoord, GetSegmentIndexOfPosition and CoordToValue test x coordinates
        /// against them. The second rectangle counts only when it is not empty, and OnDeserialized
        /// resets both to default.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rectSegment1;
        [NonSerialized]
        internal RectangleRD m_rectSegment2;
        /// <summary>
        /// Set to true only by the Scrolling branch of the ScrollPosition callback after the window
        /// has moved. The None, Stepping, Sweeping and Triggering branches set it to false.
        /// </summary>
        [NonSerialized]
        internal bool m_bScrollShifted;
        /// <summary>
        /// Together with m_mainSegment, this is set at the end of the CalculateSegments path
        /// without breaks, to the segment-0 settings and the single full-width segment.
        /// IsValueInMainSegment compares values against m_mainSegment's range.
        /// </summary>
        [NonSerialized]
        internal ryecq m_mainCalculationSettings;
        [NonSerialized]
        internal ryecr m_mainSegment;
        /// <summary>
        /// Value offset recorded by kqjxk when a pan first brings a scale break to the minimum end.
        /// Later pan steps measure from it while ywtpo stays set. m_dPanEndOffset plays the same
        /// role for the maximum end and ywtpp.
        /// </summary>
        [NonSerialized]
        internal double m_dPanStartOffset;
        [NonSerialized]
        internal double m_dPanEndOffset;
        /// <summary>
        /// Height reserved for the title, stored by CalculateAxisSize: the cached xmiop of a
        /// visible title, or 0 when there is no visible title. m_fUnitsSize is the same for the
        /// units text, and the two are combined with Math.Max.
        /// </summary>
        [NonSerialized]
        internal float m_fTitleSize;
        [NonSerialized]
        internal float m_fUnitsSize;
        [NonSerialized]
        internal float m_fExtraSize;
        /// <summary>
        /// Working list of scale breaks used by the conversion, layout and pan code. Segments and
        /// breaks refer to positions in this list through cunxf and xmjqt, so its order must match
        /// those indices.
        /// </summary>
        [NonSerialized]
        internal List<ScaleBreak> m_listScaleBreaks;
        [NonSerialized]
        internal int m_iScaleBreakState;
        /// <summary>
        /// Mirror of the Triggering property. The Triggering branch of the ScrollPosition callback
        /// calls SeekToTrigger on it and expects it to be non-null. SetTriggering replaces a null
        /// value with a new instance.
        /// </summary>
        internal Triggering m_triggering;
        /// <summary>
        /// Mirror of ScrollMode. It selects the ScrollPosition behaviour, whether CalculateSegments
        /// may add a second segment or split at breaks, and the drop rules in DropOldDataOfSeries.
        /// </summary>
        internal XAxisScrollMode m_enumScrollMode;
        /// <summary>
        /// Last scroll position in axis units. The ScrollPosition callback compares new values with
        /// it and returns when they are equal. That comparison is what stops ScrollMode's
        /// SetCurrentValue from re-running the scroll logic.
        /// </summary>
        internal double m_dScrollPos;
        /// <summary>
        /// Scrolling gap in percent of the visible range, kept within 0..90 by the coerce and
        /// validate callbacks of ScrollingGapProperty.
        /// </summary>
        internal double m_dScrollingGapPercents;
        /// <summary>
        /// Title and units objects. SetTitle and SetUnits dispose the previous instance when a
        /// different one is assigned, FreeDrawData releases their draw data, and Dispose disposes
        /// them when disposing is true.
        /// </summary>
        internal Arction.Wpf.ChartingMVVM.Titles.AxisXTitle m_title;
        internal Arction.Wpf.ChartingMVVM.Titles.AxisXTitle m_units;
        /// <summary>
        /// Four draw-data lists, disposed by DrawData.Dispose in FreeDrawData. OnDeserialized
        /// recreates them, because NonSerialized fields come back null.
        /// </summary>
        [NonSerialized]
        internal List<DrawData> m_listDrawData1 = new List<DrawData>();
        [NonSerialized]
        internal List<DrawData> m_listDrawData2 = new List<DrawData>();
        [NonSerialized]
        internal List<DrawData> m_listDrawData3 = new List<DrawData>();
        [NonSerialized]
        internal List<DrawData> m_listDrawData4 = new List<DrawData>();
        /// <summary>
        /// Segment state markers that start at -1. CalculateSegments sets m_iSegmentState1 to -1
        /// while it clears the layout, and to 0 once the range is positive. OnDeserialized resets
        /// both to -1.
        /// </summary>
        [NonSerialized]
        internal int m_iSegmentState1 = -1;
        [NonSerialized]
        internal int m_iSegmentState2 = -1;
        /// <summary>
        /// Holds the segment lists (ywtpk for the main segments, ywtpl for the second sweeping
        /// segment), the per-segment settings (ywtpm, ywtpn) and the pan flags. CalculateSegments
        /// recreates it when it is null and resets it with nkean before each layout.
        /// </summary>
        [NonSerialized]
        internal ryecp m_calculation = new ryecp();
        /// <summary>
        /// One rectangle per laid-out segment. It is cleared at the start of CalculateSegments and
        /// filled in the same order as the segment lists.
        /// </summary>
        [NonSerialized]
        internal List<RectangleRD> m_listSegmentRects = new List<RectangleRD>();
        [NonSerialized]
        internal ryecp m_calculationCache = new ryecp();
        /// <summary>
        /// Measured label extents along the axis. CalculateAxisSize appends to this list and clears
        /// it only on a forced recalculation. CalculateSegments clears it before each layout.
        /// </summary>
        [NonSerialized]
        internal List<float> m_listLabelWidths = new List<float>();
        /// <summary>
        /// Cached axis thickness across the axis. A negative value means it has not been measured.
        /// CalculateAxisSize returns the cached value while it is 0 or more, so FreeDrawData and
        /// CalculateSegments set it to -1 to force a new measurement.
        /// </summary>
        [NonSerialized]
        internal float m_fAxisSize = -1f;
        /// <summary>
        /// Step size the Stepping branch of ScrollPosition adds to Maximum. No range check is
        /// applied to it here.
        /// </summary>
        internal double m_dSteppingInterval = 1.0;
        /// <summary>
        /// Sweeping gap in percent of the range, held within 0..50 by its coerce and validate
        /// callbacks. CalculateSegments adds a second segment once the scroll position enters this
        /// last share of the window.
        /// </summary>
        internal double m_dSweepingGapPercents = 5.0;
        /// <summary>
        /// Axis placement in percent of the graph height, mirrored from Position. Changing it frees
        /// draw data so the axis is laid out again.
        /// </summary>
        internal double m_dPositionInPercents = 100.0;
        /// <summary>
        /// Mirror of VerticalAlign; m_enumLabelsPos mirrors LabelsPosition.
        /// </summary>
        internal AlignmentVertical m_enumAlignment = AlignmentVertical.Bottom;
        internal Alignment m_enumLabelsPos = Alignment.Far;
        /// <summary>
        /// Index of the segment used to clip the grid. -1 is the default, and SetGridSegmentIndex
        /// stores any value below -1 as -1.
        /// </summary>
        internal int m_iGridSegmentIndex = -1;
        /// <summary>
        /// Mirror of ExplicitAutoPlacementSide. Changes are passed to ckvgs with mask 1024.
        /// </summary>
        internal XAxisExplicitAutoPlacementSide m_eExplicitAutoPlacementSide = XAxisExplicitAutoPlacementSide.Bottom;
        /// <summary>
        /// Collection the user sets through ScaleBreaks. GetActiveScaleBreaks builds sorted, merged
        /// copies from it. The ScaleBreaks callback can set it to null, and GetActiveScaleBreaks
        /// checks for that.
        /// </summary>
        internal ScaleBreaksCollection m_listScaleBreaksFromUser = new ScaleBreaksCollection();

        #endregion

        #region Public members

        /// <summary>
        /// Gets or sets triggering options. Used when ScrollMode is 'Triggered'. This is a dependency property.
        /// </summary>
        [Description("Gets or sets triggering options. Used when ScrollMode is 'Triggered'. This is a dependency property.")]
        public Triggering Triggering
        {
            // Reads the dependency property. The TriggeringProperty callback keeps m_triggering,
            // which the scroll code uses, in step with it.
            get => (Triggering)GetValue(TriggeringProperty);
            // Setting null does not leave the axis without triggering: SetTriggering creates a new
            // Triggering and publishes it through SetCurrentValue.
            set => SetValue(TriggeringProperty, (object)value);
        }

        /// <summary>
        /// Gets or sets the index of a segment to clip the grid dependency property. This is a dependency property.
        /// </summary>
        [Description("Gets or sets the index of a segment to clip the grid dependency property. This is a dependency property.")]
        public int GridSegmentIndex
        {
            get
            {
                // Returns the property value as set. m_iGridSegmentIndex, the field the axis uses,
                // holds -1 in place of any value below -1.
                return (int)GetValue(GridSegmentIndexProperty);
            }
            set
            {
                // The callback returns early when the value equals the stored field. Otherwise it
                // clamps the value through SetGridSegmentIndex and calls ckvgs with a zero mask.
                SetValue(GridSegmentIndexProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets Scroll mode. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Scroll mode. This is a dependency property.")]
        [DefaultValue(XAxisScrollMode.None)]
        public XAxisScrollMode ScrollMode
        {
            get
            {
                // Returns the property value. Code inside the axis reads m_enumScrollMode, which
                // the callback updates only after its checks pass.
                return (XAxisScrollMode)GetValue(ScrollModeProperty);
            }
            set
            {
                // Setting any mode other than None throws from the change callback when the scale
                // type is logarithmic or any enabled scale break exists.
                SetValue(ScrollModeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if axis min and max values can be adjusted by user. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if axis min and max values can be adjusted by user. This is a dependency property.")]
        [DefaultValue(true)]
        public bool AllowScaling
        {
            get
            {
                // The effective setting inside the axis is m_bAllowMouseScaling, which is forced
                // to false in Sweeping mode whatever this property holds.
                return (bool)GetValue(AllowScalingProperty);
            }
            set
            {
                // Setting true while ScrollMode is Sweeping throws. Setting false is accepted in
                // every mode.
                SetValue(AllowScalingProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets current real-time scrolling position, in X axis values. This is a dependency property.
        /// </summary>
        [Description("Gets or sets current real-time scrolling position, in X axis values. This is a dependency property.")]
        [DefaultValue(0.0)]
        public double ScrollPosition
        {
            get
            {
                // Position in axis units, not pixels, compared against Minimum and Maximum by the
                // callback.
                return (double)GetValue(ScrollPositionProperty);
            }
            set
            {
                // Setting a new value may move Minimum and Maximum and drop old data, depending on
                // ScrollMode. Setting the value already stored in m_dScrollPos does nothing.
                SetValue(ScrollPositionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets scrolling gap, percents of graph width. This is a dependency property.
        /// </summary>
        [Description("Gets or sets scrolling gap, percents of graph width. This is a dependency property.")]
        [DefaultValue(0.0)]
        public double ScrollingGap
        {
            get
            {
                // Gap in percent of the visible range kept between the scroll position and the
                // window edge in Scrolling mode.
                return (double)GetValue(ScrollingGapProperty);
            }
            set
            {
                // Values outside 0..90 fail validation. A larger gap can shift the window at once
                // when the current position falls inside the new gap zone.
                SetValue(ScrollingGapProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets stepping interval. This is a dependency property.
        /// </summary>
        [Description("Gets or sets stepping interval. This is a dependency property.")]
        [DefaultValue(1.0)]
        public double SteppingInterval
        {
            get
            {
                // Amount Maximum advances in Stepping mode when the position passes it by at most
                // this much.
                return (double)GetValue(SteppingIntervalProperty);
            }
            set
            {
                // The callback stores the value and passes mask 131200 to ckvgs.
                SetValue(SteppingIntervalProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets sweeping gap, percents of graph width. This is a dependency property.
        /// </summary>
        [Description("Gets or sets sweeping gap, percents of graph width. This is a dependency property.")]
        [DefaultValue(5.0)]
        public double SweepingGap
        {
            get
            {
                // Percent of the range at the end of the window where the sweep opens a second
                // segment.
                return (double)GetValue(SweepingGapProperty);
            }
            set
            {
                // Values outside 0..50 fail validation. The callback only stores the value, and
                // the next CalculateSegments uses it.
                SetValue(SweepingGapProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets axis placement as percents of the graph height. This is a dependency property.
        /// </summary>
        [Description("Gets or sets axis placement as percents of the graph height. This is a dependency property.")]
        [DefaultValue(100.0)]
        public double Position
        {
            get
            {
                // Percent of the graph height at which the axis is placed.
                return (double)GetValue(PositionProperty);
            }
            set
            {
                // A change frees the axis draw data, which also clears the cached axis size.
                SetValue(PositionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets axis alignment from its calculated position. This is a dependency property.
        /// </summary>
        [Description("Gets or sets axis alignment from its calculated position. This is a dependency property.")]
        [DefaultValue(AlignmentVertical.Bottom)]
        public AlignmentVertical VerticalAlign
        {
            get
            {
                // Alignment of the axis relative to its computed position.
                return (AlignmentVertical)GetValue(VerticalAlignProperty);
            }
            set
            {
                // A change frees draw data like Position and then calls ckvgs with a zero mask.
                SetValue(VerticalAlignProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets labels position. This is a dependency property.
        /// </summary>
        [Description("Gets or sets labels position. This is a dependency property.")]
        [DefaultValue(Alignment.Far)]
        public Alignment LabelsPosition
        {
            get
            {
                // Side of the axis line on which labels are drawn.
                return (Alignment)GetValue(LabelsPositionProperty);
            }
            set
            {
                // A change passes mask 2 to ckvgs and keeps the existing draw data.
                SetValue(LabelsPositionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets axis title. This is a dependency property.
        /// </summary>
        [Description("Gets or sets axis title. This is a dependency property.")]
		public Arction.Wpf.ChartingMVVM.Titles.AxisXTitle Title
        {
            get
            {
                // Returns the title published by CreateTitle, or whatever was set since. It may be
                // null after a null assignment.
                return (Arction.Wpf.ChartingMVVM.Titles.AxisXTitle)GetValue(TitleProperty);
            }
            set
            {
                // Assigning a different title disposes the old one. Reassigning the same non-null
                // instance only calls yspxo on it.
                SetValue(TitleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets axis units. This is a dependency property.
        /// </summary>
        [Description("Gets or sets axis units. This is a dependency property.")]
		public Arction.Wpf.ChartingMVVM.Titles.AxisXTitle Units
        {
            get
            {
                // Returns the units title created hidden by CreateUnits, or the instance set
                // since.
                return (Arction.Wpf.ChartingMVVM.Titles.AxisXTitle)GetValue(UnitsProperty);
            }
            set
            {
                // Behaves like Title: a different instance replaces and disposes the old one, and
                // the same one is only refreshed with yspxo.
                SetValue(UnitsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets ScaleBreaks. This is a dependency property.
        /// </summary>
        [Description("Gets or sets ScaleBreaks. This is a dependency property.")]
        public ScaleBreaksCollection ScaleBreaks
        {
            get
            {
                // Returns the user collection, which the axis also stores in
                // m_listScaleBreaksFromUser.
                return (ScaleBreaksCollection)GetValue(ScaleBreaksProperty);
            }
            set
            {
                // A non-empty collection is accepted only with ScrollMode None and a linear scale,
                // and otherwise throws from the callback.
                SetValue(ScaleBreaksProperty, value);
            }
        }

        /// <summary>
        /// Axis automatic location, when XAxisAutoPlacement is Explicit. This is a dependency property.
        /// </summary>
        [Description("Axis automatic location, when XAxisAutoPlacement is Explicit. This is a dependency property.")]
        [DefaultValue(XAxisExplicitAutoPlacementSide.Bottom)]
        public XAxisExplicitAutoPlacementSide ExplicitAutoPlacementSide
        {
            get
            {
                // Side used for automatic placement when the layout uses explicit X-axis auto
                // placement.
                return (XAxisExplicitAutoPlacementSide)GetValue(XAxisExplicitAutoPlacementSideProperty);
            }
            set
            {
                // A change passes mask 1024 to ckvgs.
                SetValue(XAxisExplicitAutoPlacementSideProperty, value);
            }
        }

        /// <summary>
        /// Triggering options. Used when scrolling is 'Triggered'. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty TriggeringProperty =
            DependencyProperty.Register(
                "Triggering",
                typeof(Triggering),
                typeof(AxisX),
                new PropertyMetadata(null, (d, e) => 
                {
                    // d is always an AxisX because the property is registered with AxisX as owner.
                    AxisX axis = (AxisX)d;
                    Triggering triggering = (Triggering)e.NewValue;
                    // The same instance as m_triggering returns at once. This is also what ends
                    // the re-entry caused by CreateTriggering's SetCurrentValue.
                    if (axis.m_triggering == triggering) { return; }
                    // SetTriggering disposes a different previous instance, attaches the new one
                    // with yspxo, or builds a new Triggering when the value is null.
                    axis.SetTriggering(triggering);
                    axis.ckvgs(0u, null);
                }));

        /// <summary>
        /// X axis scroll mode. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollModeProperty =
            DependencyProperty.Register(
                "ScrollMode",
                typeof(XAxisScrollMode),
                typeof(AxisX),
                new PropertyMetadata(XAxisScrollMode.None, (d, e) =>
                {
                    // Change callback for ScrollMode. It validates the new mode before storing it.
                    AxisX a = (AxisX)d;
                    XAxisScrollMode newValue = (XAxisScrollMode)e.NewValue;
                    // No work is done when the mode is unchanged.
                    if (a.m_enumScrollMode == newValue) { return; }
                    // Builds the ckvgs mask: the 128 and 131072 bits are set on every accepted
                    // change, and the 4 bit is added when the mode being left is Sweeping.
                    uint iDirtyFlags = 128u;
                    iDirtyFlags |= 131072u;
                    if (a.m_enumScrollMode == XAxisScrollMode.Sweeping) { iDirtyFlags |= 4u; }
                    // Both checks run before m_enumScrollMode is assigned, so when they throw the
                    // field still holds the old mode.
                    if (newValue != XAxisScrollMode.None && a.m_scaleType == ScaleType.Logarithmic) { throw new Exception("X axis with Logarithmic scale can't have scrolling enabled."); }
                    if (a.HasEnabledScaleBreaks() && newValue != XAxisScrollMode.None) { throw new Exception("ScaleBreaks are supported only with ScrollMode.None - when no scrolling is used."); }
                    // Only now is the new mode stored, so the ScrollPosition callback and layout
                    // code see it.
                    a.m_enumScrollMode = newValue;
                    // Writes the stored position back into ScrollPosition so the property and
                    // field agree. The ScrollPosition callback returns early because the value
                    // equals m_dScrollPos, so the window is not moved here.
                    a.SetCurrentValue(ScrollPositionProperty, a.m_dScrollPos);
                    // Passes the mask built above.
                    a.ckvgs(iDirtyFlags, null);
                }));

        /// <summary>
        /// Flag if the axis min and max values can be adjusted by the user. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowScalingProperty =
            DependencyProperty.Register(
                "AllowScaling",
                typeof(bool),
                typeof(AxisX),
                new PropertyMetadata(true, (d, e) =>
                {
                    // Change callback for AllowScaling, which keeps m_bAllowMouseScaling false in
                    // Sweeping mode.
                    AxisX a = (AxisX)d;
                    bool newValue = (bool)e.NewValue;
                    // Comparison is against the field, not the old property value. Setting false
                    // again in Sweeping mode therefore returns here.
                    if (a.m_bAllowMouseScaling == newValue)
                        return;
                    // In Sweeping mode the field is forced to false before the exception for true
                    // is raised, so a rejected request leaves scaling off.
                    if (a.m_enumScrollMode == XAxisScrollMode.Sweeping)
                    {
                        a.m_bAllowMouseScaling = false;
                        if (newValue)
                            throw new System.Exception("AllowScaling not allowed when ScrollMode is 'Sweeping'");
                    }
                    else
                        a.m_bAllowMouseScaling = newValue;
                    // Reached only after the field was updated without an exception.
                    a.ckvgs(0u, null);
                }));

        /// <summary>
        /// Current real-time scrolling position, in X axis values. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollPositionProperty =
            DependencyProperty.Register(
                "ScrollPosition",
                typeof(double),
                typeof(AxisX),
                new PropertyMetadata(0.0, (d, e) =>
                {
                    // Change callback for ScrollPosition. It moves the window according to the
                    // scroll mode.
                    AxisX a = (AxisX)d;
                    double newValue = (double)e.NewValue;
                    // Equal values return early. This makes SetCurrentValue from the ScrollMode
                    // callback harmless and avoids repeated layout on identical positions.
                    if (a.m_dScrollPos == newValue)
                        return;
                    // The position is stored before the mode handling, so the branches below and
                    // CalculateSegments read the new value.
                    a.m_dScrollPos = newValue;
                    switch (a.m_enumScrollMode)
                    {
                        case XAxisScrollMode.None:
                            // Without scrolling the position is only stored. The range and data
                            // stay as they are and ckvgs is not called.
                            a.m_bScrollShifted = false;
                            break;
                        case XAxisScrollMode.Scrolling:
                            // The 131072 bit goes to ckvgs whenever the Scrolling window moves.
                            // The 32768 bit is added when dcfeq reports a change.
                            uint flags = 131072u;
                            // range1 is the current window width. Both shifts below keep it
                            // unchanged.
                            double range1 = a.m_dMaximum - a.m_dMinimum;
                            // The scrolling gap converted from percent to axis units. For example,
                            // range 100 with a 10 percent gap gives 10.
                            double gap1 = a.m_dScrollingGapPercents * range1 / 100.0;
                            // Forward move: once the position passes Maximum minus the gap, the
                            // window slides so the position sits gap1 before the new Maximum. With
                            // 0..100, gap 10 and position 95, the window becomes 5..105.
                            if (a.m_dScrollPos > a.m_dMaximum - gap1)
                            {
                                a.m_dMaximum = a.m_dScrollPos + gap1;
                                a.m_dMinimum = a.m_dMaximum - range1;
                                // dcfhr runs after both limits are stored. DropOldData then trims
                                // data before the new Minimum, and only forward moves call it.
                                a.dcfhr();
                                a.DropOldData();
                                bool changed2 = false;
                                // dcfeq reports through its ref argument whether something
                                // changed, which adds the 32768 bit.
                                a.dcfeq(ref changed2);
                                if (changed2)
                                    flags |= 32768u;
                                // Marks the window as moved by scrolling before ckvgs is called.
                                a.m_bScrollShifted = true;
                                a.ckvgs(flags, null);
                                break;
                            }
                            // Backward move: a position below Minimum plus the gap slides the
                            // window back so the position sits gap1 after the new Minimum. With
                            // 0..100, gap 10 and position 5, the window becomes -5..95. No data is
                            // dropped.
                            if (a.m_dScrollPos < a.m_dMinimum + gap1)
                            {
                                a.m_dMinimum = a.m_dScrollPos - gap1;
                                a.m_dMaximum = a.m_dMinimum + range1;
                                a.dcfhr();
                                bool changed2 = false;
                                a.dcfeq(ref changed2);
                                if (changed2)
                                    flags |= 32768u;
                                a.m_bScrollShifted = true;
                                a.ckvgs(flags, null);
                                break;
                            }
                            // A position inside the window leaves the limits, m_bScrollShifted and
                            // the layout untouched.
                            break;
                        case XAxisScrollMode.Stepping:
                            // Stepping never sets the scrolled flag, so m_bScrollShifted is
                            // cleared here.
                            a.m_bScrollShifted = false;
                            uint flags4 = 131072u;
                            double range4 = a.m_dMaximum - a.m_dMinimum;
                            // A position past Maximum advances Maximum by one SteppingInterval, or
                            // jumps straight to the position when it is more than one interval
                            // beyond. With max 100 and interval 10, position 105 gives max 110 and
                            // position 125 gives max 125.
                            if (a.m_dScrollPos > a.m_dMaximum)
                            {
                                if (a.m_dScrollPos > a.m_dMaximum + a.m_dSteppingInterval)
                                    a.m_dMaximum = a.m_dScrollPos;
                                else
                                    a.m_dMaximum = a.m_dMaximum + a.m_dSteppingInterval;
                                // Minimum follows so the window width stays range4.
                                a.m_dMinimum = a.m_dMaximum - range4;
                                a.dcfhr();
                                // Data before the new Minimum is dropped only on this forward
                                // step.
                                a.DropOldData();
                                bool changed3 = false;
                                a.dcfeq(ref changed3);
                                if (changed3)
                                    flags4 |= 32768u;
                                // Stepping adds the 128 bit to the mask as well, unlike Scrolling.
                                flags4 |= 128u;
                                a.ckvgs(flags4, null);
                                break;
                            }
                            // A position before Minimum moves the window back by exactly one
                            // interval, however far back the position is. With 100..200, interval
                            // 10 and position 50, the window becomes 90..190.
                            if (a.m_dScrollPos < a.m_dMinimum)
                            {
                                a.m_dMinimum = a.m_dMinimum - a.m_dSteppingInterval;
                                a.m_dMaximum = a.m_dMinimum + range4;
                                a.dcfhr();
                                bool changed3 = false;
                                a.dcfeq(ref changed3);
                                if (changed3)
                                    flags4 |= 32768u;
                                flags4 |= 128u;
                                a.ckvgs(flags4, null);
                                break;
                            }
                            break;
                        case XAxisScrollMode.Sweeping:
                            a.m_bScrollShifted = false;
                            // Sweeping starts with the 131072 bit. The 32768 and 128 bits are
                            // added when the window pages.
                            uint flags7 = 131072u;
                            // range7 is one page. The sweep draws the current page and the next
                            // one as two segments.
                            double range7 = a.m_dMaximum - a.m_dMinimum;
                            // The window pages only when the position is more than two pages past
                            // Minimum, beyond the second segment. pageCount counts whole pages
                            // past Maximum, truncated: with 0..100 and position 250 it is 1,
                            // giving window 100..200 with 250 in the second segment.
                            if (a.m_dScrollPos > a.m_dMinimum + range7 * 2.0)
                            {
                                int pageCount = (int)((a.m_dScrollPos - a.m_dMaximum) / range7);
                                a.m_dMaximum += range7 * (double)pageCount;
                                a.m_dMinimum += range7 * (double)pageCount;
                                a.dcfhr();
                                // Data before the new Minimum is dropped after the window has
                                // paged.
                                a.DropOldData();
                                bool changed4 = false;
                                a.dcfeq(ref changed4);
                                if (changed4)
                                    flags7 |= 32768u;
                                flags7 |= 128u;
                                a.ckvgs(flags7, null);
                                break;
                            }
                            // A position within the first two pages changes nothing;
                            // CalculateSegments decides from it whether a second segment is shown.
                            break;
                        case XAxisScrollMode.Triggering:
                            a.m_bScrollShifted = false;
                            // Mask for the non-trigger case. The 128 and 32768 bits are added
                            // below.
                            uint flags16 = 131072u;
                            double matchingX;
                            // When SeekToTrigger reports a match, only DropOldData runs. The
                            // window is left as it is and ckvgs is not called from here. matchingX
                            // is not used afterwards.
                            if (a.m_triggering.SeekToTrigger(out matchingX))
                            {
                                a.DropOldData();
                                break;
                            }
                            // Without a trigger match the window ends exactly at the scroll
                            // position, keeping its width. With width 50 and position 300, the
                            // window becomes 250..300.
                            double range16 = a.m_dMaximum - a.m_dMinimum;
                            a.m_dMaximum = a.m_dScrollPos;
                            a.m_dMinimum = a.m_dMaximum - range16;
                            a.dcfhr();
                            // Old data is dropped after the window has moved, using the new
                            // Minimum.
                            a.DropOldData();
                            flags16 |= 128u;
                            bool changed5 = false;
                            a.dcfeq(ref changed5);
                            if (changed5)
                                flags16 |= 32768u;
                            a.ckvgs(flags16, null);
                            break;
                    }
                }));

        /// <summary>
        /// Scrolling gap, percents of graph width. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollingGapProperty = ChartNode.ckvgk<double, AxisX>
            ("ScrollingGap", 0.0, (d, e) =>
                {
                    // Change callback for ScrollingGap. The value is already within 0..90 by
                    // validation.
                    AxisX a = (AxisX)d;
                    double percentNew = (double)e.NewValue;
                    double percentOld = a.m_dScrollingGapPercents;
                    // An unchanged percent returns without any work.
                    if (percentNew == percentOld)
                        return;
                    a.m_dScrollingGapPercents = percentNew;
                    // Only a larger gap can push the current position into the gap zone, so a
                    // smaller gap skips the repositioning.
                    if (a.m_dScrollingGapPercents > percentOld)
                    {
                        // We are increasing the gap left, so this may require some repositioning.
                        double oldWidth = a.m_dMaximum - a.m_dMinimum;
                        // Uses the new percent. With window 0..100, gap raised to 20 and position
                        // 85, the position passes 80, so Maximum becomes 105 and Minimum becomes
                        // 5.
                        if (a.m_dScrollPos > a.m_dMinimum + (oldWidth * (100.0 - a.m_dScrollingGapPercents) / 100.0))
                        {
                            a.m_dMaximum = a.m_dScrollPos + (oldWidth * a.m_dScrollingGapPercents / 100.0);
                            a.m_dMinimum = a.m_dMaximum - oldWidth;
                            a.dcfhr();
                            // This branch returns after dcfhr without calling ckvgs. Only the
                            // paths that do not reposition reach the ckvgs call.
                            return;
                        }
                    }
                    // Mask 131200 is the 131072 bit plus the 128 bit, the same bits the scroll
                    // branches use.
                    a.ckvgs(131200u, null);
                },
        
            (d, v) =>
            {
                // Coerce value
                double ret = (double)v; if (ret < 0) { ret = 0; } else if (90 < ret) { ret = 90; } return ret;
            }, 

            (o) =>
            {
                // Validate value function.
                if (o is double)
                {
                    // Only a boxed double is accepted. An int or any other type fails, so a value
                    // must be given as a double.
                    double d = (double)o;
                    // Accepts 0 through 90 inclusive, the same bounds the coerce callback clamps
                    // to.
                    return 0 <= d && d <= (double)90.0;
                }
                return false;
            });

        /// <summary>
        /// Stepping interval. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty SteppingIntervalProperty =
            DependencyProperty.Register(
                "SteppingInterval",
                typeof(double),
                typeof(AxisX),
                new PropertyMetadata(1.0, (d, e) =>
                {
                    // Change callback for SteppingInterval.
                    AxisX a = (AxisX)d;
                    double newValue = (double)e.NewValue;
                    if (a.m_dSteppingInterval == newValue)
                        return;
                    // The interval is stored as given. The Stepping branch of ScrollPosition adds
                    // it to Maximum on the next forward step.
                    a.m_dSteppingInterval = newValue;
                    a.ckvgs(131200u, null);
                }));

        /// <summary>
        /// Sweeping gap, percents of graph width. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty SweepingGapProperty = ChartNode.ckvgk<double, AxisX>
            ("SweepingGap", 5.0, (d, e) =>
                {
                    // Change callback for SweepingGap. It has no equality check and calls neither
                    // ckvgs nor any layout method.
                    AxisX a = (AxisX)d; 
                    // The next CalculateSegments reads the stored percent to decide whether to
                    // open the second segment.
                    double percentNew = (double)e.NewValue; a.m_dSweepingGapPercents = percentNew;
                },

                (d, v) =>
                {
                    // Coerce value
                    double ret = (double)v; if (ret < 0) { ret = 0; } else if (50 < ret) { ret = 50; } return ret;
                },

                (o) =>
                {
                    // Validate value function. Gap percents per given scale break gap (sweeping gap).
                    if (o is double)
                    {
                        // As with ScrollingGap, only a boxed double passes.
                        double d = (double)o;
                        // Accepts 0 through 50 inclusive, matching the coerce clamp.
                        return 0 <= d && d <= (double)50.0;
                    }
                    return false;
                });

        /// <summary>
        /// Axis placement as percents of the graph height. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register(
                "Position",
                typeof(double),
                typeof(AxisX),
                new PropertyMetadata(100.0, (d, e) =>
                {
                    // Change callback for Position.
                    AxisX a = (AxisX)d;
                    double newValue = (double)e.NewValue;
                    // Unchanged placement returns without freeing draw data.
                    if (a.m_dPositionInPercents == newValue)
                        return;
                    a.m_dPositionInPercents = newValue;
                    // FreeDrawData also resets m_fAxisSize to -1, so the thickness is measured
                    // again on the next layout.
                    a.FreeDrawData();
                    a.ckvgs(0u, null);
                }));

        /// <summary>
        /// Axis alignment from its location. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalAlignProperty =
            DependencyProperty.Register(
                "VerticalAlign",
                typeof(AlignmentVertical),
                typeof(AxisX),
                new PropertyMetadata(AlignmentVertical.Bottom, (d, e) =>
                {
                    // Change callback for VerticalAlign. It follows the same pattern as Position.
                    AxisX a = (AxisX)d;
                    AlignmentVertical newValue = (AlignmentVertical)e.NewValue;
                    if (a.m_enumAlignment == newValue)
                        return;
                    a.m_enumAlignment = newValue;
                    // Draw data is freed because the axis geometry depends on the alignment.
                    a.FreeDrawData();
                    a.ckvgs(0u, null);
                }));

        /// <summary>
        /// Labels position. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelsPositionProperty =
            DependencyProperty.Register(
                "LabelsPosition",
                typeof(Alignment),
                typeof(AxisX),
                new PropertyMetadata(Alignment.Far, (d, e) =>
                {
                    // Change callback for LabelsPosition.
                    AxisX a = (AxisX)d;
                    Alignment newValue = (Alignment)e.NewValue;
                    if (a.m_enumLabelsPos == newValue)
                        return;
                    a.m_enumLabelsPos = newValue;
                    // Unlike Position and VerticalAlign, the draw data is kept and only mask 2 is
                    // passed.
                    a.ckvgs(2u, null);
                }));

        /// <summary>
        /// The title. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(
                "Title",
                typeof(Arction.Wpf.ChartingMVVM.Titles.AxisXTitle),
                typeof(AxisX),
                new PropertyMetadata(null, (d, e) =>
                {
                    // Change callback for Title.
                    AxisX a = (AxisX)d;
                    Arction.Wpf.ChartingMVVM.Titles.AxisXTitle newValue = (Arction.Wpf.ChartingMVVM.Titles.AxisXTitle)e.NewValue;
                    // The same non-null instance as m_title is only re-attached with yspxo,
                    // passing the title itself. CreateTitle relies on this: it sets m_title before
                    // publishing the property.
                    if (a.m_title == newValue && newValue != null)
                        a.m_title.yspxo(a.m_title);
                    else
                    {
                        // SetTitle disposes a different previous title and attaches the new one. A
                        // null title leaves the axis without one, and CalculateAxisSize then
                        // reserves no title height.
                        a.SetTitle(newValue);
                        a.ckvgs(0u, null);
                    }
                }));

        /// <summary>
        /// The units. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty UnitsProperty =
            DependencyProperty.Register(
                "Units",
                typeof(Arction.Wpf.ChartingMVVM.Titles.AxisXTitle),
                typeof(AxisX),
                new PropertyMetadata(null, (d, e) =>
                {
                    // Change callback for Units. It mirrors the Title callback.
                    AxisX a = (AxisX)d;
                    Arction.Wpf.ChartingMVVM.Titles.AxisXTitle newValue = (Arction.Wpf.ChartingMVVM.Titles.AxisXTitle)e.NewValue;
                    // CreateUnits also relies on this branch, because it assigns m_units before
                    // SetCurrentValue.
                    if (a.m_units == newValue && newValue != null)
                        a.m_units.yspxo(a.m_units);
                    else
                    {
                        // SetUnits disposes a different previous units title before storing and
                        // attaching the new one.
                        a.SetUnits(newValue);
                        a.ckvgs(0u, null);
                    }
                }));

        /// <summary>
        /// Index of a segment to user grid clip dependency property.
        /// </summary>
        public static readonly DependencyProperty GridSegmentIndexProperty =
            DependencyProperty.Register(
                "GridSegmentIndex",
                typeof(int),
                typeof(AxisX),
                new PropertyMetadata(-1, (d, e) =>
                {
                    // Change callback for GridSegmentIndex.
                    AxisX a = (AxisX)d;
                    int newValue = (int)e.NewValue;
                    // The comparison uses the clamped field. Setting -5 after -1 therefore returns
                    // here, because the field already holds -1.
                    if (a.m_iGridSegmentIndex == newValue)
                        return;
                    // Values below -1 are stored as -1. Other values are stored unchanged.
                    a.SetGridSegmentIndex(newValue);
                    a.ckvgs(0u, null);
                }));

        /// <summary>
        /// ScaleBreaks collection dependency property.
        /// </summary>
        public static readonly DependencyProperty ScaleBreaksProperty =
            DependencyProperty.Register(
                "ScaleBreaks",
                typeof(ScaleBreaksCollection),
                typeof(AxisX),
                new PropertyMetadata(null, (d, e) =>
                {
                    // Change callback for ScaleBreaks. It validates, detaches the old collection
                    // and attaches the new one.
                    AxisX a = (AxisX)d;
                    ScaleBreaksCollection newValue = (e.NewValue as ScaleBreaksCollection);
                    ScaleBreaksCollection oldValue = (e.OldValue as ScaleBreaksCollection);
                    // Only a non-empty collection is validated, so an empty or null collection can
                    // be set in any scroll mode or scale type.
                    if (newValue != null && 0 < newValue.Count)
                    {
                        // The stored mode is checked. The ScrollMode callback checks the reverse
                        // case against enabled breaks.
                        if (a.m_enumScrollMode != XAxisScrollMode.None)
                        {
                            throw new System.Exception("ScaleBreaks are supported only with ScrollMode.None - when no scrolling is used.");
                        }
                        if (a.m_scaleType != ScaleType.Linear)
                        {
                            throw new System.Exception("ScaleBreaks are supported only with linear scale type.");
                        }
                    }
                    // Reference comparison: setting the same collection instance again skips the
                    // detach, the attach and ckvgs.
                    if (oldValue != newValue)
                    {
                        // m_listScaleBreaksFromUser becomes null when null is set.
                        // GetActiveScaleBreaks then returns null and no breaks are used.
                        a.m_listScaleBreaksFromUser = newValue;
                        if (oldValue != null)
                        {
                            // The old collection is detached first, by clearing rqbmu.Target and
                            // calling ufogd, so it no longer refers to this axis.
                            oldValue.rqbmu.Target = null;
                            oldValue.ufogd();
                        }

                        if (newValue != null)
                        {
                            // The new collection's rqbmu.Target is set to this axis and ufogc is
                            // called on it. Each break already in it is attached with yspxo.
                            newValue.rqbmu.Target = a;
                            newValue.ufogc();
                            foreach (ScaleBreak scaleBreak in newValue)
                            {
                                scaleBreak.yspxo(a);
                            }
                        }
                        // ckvgs with a zero mask follows every real collection change.
                        a.ckvgs(0u, null);
                    }
                }));

        /// <summary>
        /// XAxisExplicitAutoPlacementSide property.
        /// </summary>
        public static readonly DependencyProperty XAxisExplicitAutoPlacementSideProperty =
            DependencyProperty.Register(
                "ExplicitAutoPlacementSide",
                typeof(XAxisExplicitAutoPlacementSide),
                typeof(AxisX),
                new PropertyMetadata(XAxisExplicitAutoPlacementSide.Bottom, (d, e) =>
                {
                    // Change callback for ExplicitAutoPlacementSide.
                    AxisX a = (AxisX)d;
                    XAxisExplicitAutoPlacementSide newValue = (XAxisExplicitAutoPlacementSide)e.NewValue;
                    // Unchanged values return without calling ckvgs.
                    if (a.m_eExplicitAutoPlacementSide == newValue)
                        return;
                    a.m_eExplicitAutoPlacementSide = newValue;
                    a.ckvgs(1024u, null);
                }));

        /// <summary>
        /// Function to calculate axis label size.
        /// </summary>
        private float MeasureLabelWidth(string text, LightningChart.yvqdy measureText, SharedFont font)
        {
            // Labels are not rotated - calculation is easy.
            if (m_dLabelsAngle == 0.0 || m_dLabelsAngle == 180.0 || m_dLabelsAngle == -180.0)
            {
                // Returns the label's extent along the axis, and raises xmjmc to the largest
                // extent across the axis seen so far, so xmjmc grows over all measured labels.
                // Labels at 0 or ±180 degrees add their width along the axis and their height
                // across it.
                RectangleRD size = RectangleRD.Empty;
                // A null measureText leaves size as RectangleRD.Empty.
                if (measureText != null)
                {
                    size = measureText(text, font);
                }

                // xmjmc only grows here. CalculateAxisSize and CalculateSegments reset it to -1
                // before a fresh measurement.
                if (xmjmc < size.Height)
                {
                    xmjmc = size.Height;
                }
                return size.Width;
            }
            else if (m_dLabelsAngle == 90.0 || m_dLabelsAngle == 270.0 || m_dLabelsAngle == -90.0)
            {
                // At 90, 270 or -90 degrees the text runs across the axis, so width and height
                // swap roles. Only these exact angles take the two fast paths: 360 or -270, for
                // example, go to the general branch.
                RectangleRD size = RectangleRD.Empty;
                if (measureText != null)
                {
                    size = measureText(text, font);
                }

                if (xmjmc < size.Width)
                {
                    xmjmc = size.Width;
                }
                return size.Height;
            }
            // Labels are rotated - need to use function because calculations are harder.
            else
            {
                // For other angles the cross extent comes from AxisBase.dcffj and the along extent
                // from CalculateRotatedLabelWidth.
                xmjmc = Math.Max(xmjmc, AxisBase.dcffj(text, font, m_dLabelsAngle, measureText).Height);
                return CalculateRotatedLabelWidth(text, font, m_dLabelsAngle, measureText);
            }
        }

        #endregion

        #region Object members

        #region Constructor

        /// <summary>
        /// Creates a horizontal X-axis to given ViewXY.
        /// </summary>
        public AxisX(Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY owner)
            : base(owner)
        {
            // Before this axis is built, xmjno is cleared on every X axis already in the owner's
            // list. The loop is skipped when the owner or its list is null.
            if (owner != null && owner.m_listXAxes != null)
            {
                var lists = owner.m_listXAxes;
                foreach (var list in lists)
                {
                    list.xmjno = false;
                }
            }
            // ConfigureFormats reads m_valueType, which Construct sets to Number, so it has to run
            // after Construct.
            Construct();
            ConfigureFormats();
        }

        /// <summary>
        /// Creates an X axis NOT TO ANY ViewXY!
        /// </summary>
        public AxisX()
        {
            // Same initialisation as the owned constructor, without touching any view's axis list.
            Construct();
            ConfigureFormats();
        }

        /// <summary>
        /// Preconfiguration of axis used, when ViewXY is created.
        /// </summary>
        private void ConfigureFormats()
        {
            // Number formatting.
            if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
            {
                // Time and DateTime axes take the time format for xmjmi, and other value types
                // take the number format.
                xmjmi = m_strLabelsTimeFormat;
            }
            else
            {
                xmjmi = m_strLabelsNumberFormat;
            }
            // xmjlu gets the time format whatever the value type.
            xmjlu = m_strLabelsTimeFormat;

            // Tick labels.
            if (!String.IsNullOrEmpty(m_strLabelsNumberFormat))
            {
                // Both segment settings, ywtpm for segment 0 and ywtpn for segment 1, get the same
                // number format, so the two sweeping segments start with matching labels.
                m_calculation.ywtpm.uelrm = m_strLabelsNumberFormat;
                m_calculation.ywtpn.uelrm = m_strLabelsNumberFormat;
            }
            else
            {
                // An empty or null number format falls back to "0", which formats whole numbers.
                m_calculation.ywtpm.uelrm = "0";
                m_calculation.ywtpn.uelrm = "0";
            }
            if (!String.IsNullOrEmpty(m_strLabelsTimeFormat))
            {
                // The time format is copied to both segment settings in the same way.
                m_calculation.ywtpm.uelrn = m_strLabelsTimeFormat;
                m_calculation.ywtpn.uelrn = m_strLabelsTimeFormat;
            }
            else
            {
                // An empty or null time format falls back to "dateSpan".
                m_calculation.ywtpm.uelrn = "dateSpan";
                m_calculation.ywtpn.uelrn = "dateSpan";
            }
        }

        /// <summary>
        /// Disposes object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Children are disposed only when disposing is true. The references below are cleared
            // in both cases before base.Dispose runs.
            if (disposing)
            {
                // Free RenderingEngine resources.
                FreeDrawData();

                // Free resources
                m_title?.Dispose();
                // The null-conditional calls allow Dispose to run after these members were already
                // cleared.
                m_triggering?.Dispose();
                m_units?.Dispose();
                if (m_listScaleBreaks != null)
                {
                    // jdpbf is applied to the working scale-break list. The user collection in
                    // m_listScaleBreaksFromUser is not passed to it here.
                    ExtensionsClass.jdpbf<ScaleBreak>(m_listScaleBreaks);
                }
            }

            // Clearing the references keeps later calls such as FreeDrawData from reaching
            // disposed objects.
            m_title = null;
            m_triggering = null;
            m_units = null;

            // Dispose base object.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Virtual function create title.
        /// </summary>
        protected virtual void CreateTitle()
        {
            // Any existing title is disposed before it is replaced.
            m_title?.Dispose();

            // Create the new axis title.
            m_title = new Arction.Wpf.ChartingMVVM.Titles.AxisXTitle(this);
            // m_title already holds the new instance, so the TitleProperty callback takes its
            // "same instance" branch and only calls yspxo.
            SetCurrentValue(TitleProperty, m_title);
        }

        /// <summary>
        /// Virtual function create Units.
        /// </summary>
        protected virtual void CreateUnits()
        {
            // Create the new axis units.
            m_units = new Arction.Wpf.ChartingMVVM.Titles.AxisXTitle(this, ryeao.qspkp);
            // Units start as hidden text "Units" at angle 0, aligned to the bottom right at
            // distance 25 from the axis, with the shadow off.
            m_units.m_strTitleText = "Units";
            m_units.m_dAngle = 0.0;
            m_units.m_bVisible = false;
            // xjast sets both the UI color field and xmhzk from DefaultColors.srgis.
            ChartTools.xjast(ref m_units.m_colorUI, DefaultColors.srgis, ref m_units.xmhzk);
            m_units.m_shadow.m_style = TextShadowStyle.Off;
            m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
            m_units.m_enumHorizAlign = XAxisTitleAlignmentHorizontal.Right;
            m_units.m_iDistanceFromAxis = 25;

            // Fields are set first and then copied into the dependency properties with
            // SetCurrentValue, so both sides agree without replacing a value set or bound by the
            // user.
            m_units.SetCurrentValue(Arction.Wpf.ChartingMVVM.Titles.TitleBase.TextProperty, m_units.m_strTitleText);
            m_units.SetCurrentValue(Arction.Wpf.ChartingMVVM.Titles.TitleBase.AngleProperty, m_units.m_dAngle);
            m_units.SetCurrentValue(Arction.Wpf.ChartingMVVM.Titles.TitleBase.VisibleProperty, m_units.m_bVisible);
            m_units.SetCurrentValue(Arction.Wpf.ChartingMVVM.Titles.TitleBase.ColorProperty, m_units.m_colorUI);
            m_units.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_units.m_shadow.m_style);

            m_units.SetCurrentValue(Arction.Wpf.ChartingMVVM.Titles.AxisXTitle.VerticalAlignProperty, m_units.m_enumVertAlign);
            m_units.SetCurrentValue(Arction.Wpf.ChartingMVVM.Titles.AxisXTitle.HorizontalAlignProperty, m_units.m_enumHorizAlign);
            m_units.SetCurrentValue(Arction.Wpf.ChartingMVVM.Titles.AxisTitle.DistanceToAxisProperty, m_units.m_iDistanceFromAxis);

            // m_units already holds the instance, so the UnitsProperty callback only calls yspxo
            // on it.
            SetCurrentValue(UnitsProperty, m_units);
        }

        /// <summary>
        /// Virtual function create Scale Nib.
        /// </summary>
        protected override void CreateScaleNib()
        {
            // For ancestors.
            base.CreateScaleNib();

            // Scale nib size.
            m_scaleNib.m_size.m_dHeight = 3;
            // The nib is 8 wide and 3 high. CalculateAxisSize uses the height as the minimum line
            // thickness. esawq is called after both sizes are set.
            m_scaleNib.m_size.m_dWidth = 8;
            m_scaleNib.m_size.esawq();
        }

        private void CreateTriggering()
        {
            // The new object is stored before publishing, so the TriggeringProperty callback
            // returns at once on seeing the same instance.
            m_triggering = new Triggering(this);
            SetCurrentValue(TriggeringProperty, m_triggering);
        }

        /// <summary>
        /// Virtual function create major tick style.
        /// </summary>
        protected override void CreateMajorTickStyle()
        {
            // For ancestors.
            base.CreateMajorTickStyle();

            // Far alignment is the default for major ticks. CalculateAxisSize counts Far ticks at
            // full length and Center ticks at half.
            m_majorTickStyle.m_enumAlignment = Alignment.Far;
            // The field and the dependency property are set together so both hold Far.
            m_majorTickStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisTickStyle.AlignmentProperty, m_majorTickStyle.m_enumAlignment);
        }

        /// <summary>
        /// Virtual function create minor tick style.
        /// </summary>
        protected override void CreateMinorTickStyle()
        {
            // For ancestors.
            base.CreateMinorTickStyle();

            // Minor ticks get the same Far default as major ticks.
            m_minorTickStyle.m_enumAlignment = Alignment.Far;
            m_minorTickStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisTickStyle.AlignmentProperty, m_minorTickStyle.m_enumAlignment);
        }

        /// <summary>
        /// Virtual function deserialization callback.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // NonSerialized fields come back null or zero after deserialization. The lists and
            // calculation objects are recreated here, so later layout code does not meet null.
            m_listDrawData1 = new List<DrawData>();
            m_listDrawData2 = new List<DrawData>();
            m_listDrawData3 = new List<DrawData>();
            m_listDrawData4 = new List<DrawData>();
            m_listLabelWidths = new List<float>();
            m_calculation = new ryecp();
            m_listSegmentRects = new List<RectangleRD>();
            // Segment rectangles are emptied, so GetSegmentIndexOfCoord finds no second segment
            // until layout runs again.
            m_rectSegment1 = default(RectangleRD);
            m_rectSegment2 = default(RectangleRD);
            // The markers return to -1 and m_fAxisSize to -1, so the state counts as not computed
            // and the size is measured anew.
            m_iSegmentState1 = -1;
            m_iSegmentState2 = -1;
            m_fAxisSize = -1;
            m_calculationCache = new ryecp();
        }

        private void SetTriggering(Triggering triggering)
        {
            // The old object is disposed only when a different one replaces it, so re-setting the
            // same instance keeps it alive.
            if (m_triggering != null && m_triggering != triggering)
            {
                m_triggering.Dispose();
            }
            m_triggering = triggering;
            // A non-null triggering is attached to this axis with yspxo.
            if (m_triggering != null)
            {
                m_triggering.yspxo(this);
            }
            else
            {
                // A null argument is replaced by a new Triggering. Its SetCurrentValue re-enters
                // the property callback, which returns because m_triggering already holds it.
                CreateTriggering();
            }
        }

        private void SetTitle(Arction.Wpf.ChartingMVVM.Titles.AxisXTitle title)
        {
            // Disposes the previous title only when a different object is assigned.
            if (m_title != null && m_title != title)
            {
                m_title.Dispose();
            }
            m_title = title;
            // A null title is stored as null. Callers such as CalculateAxisSize check for null
            // before use.
            if (m_title != null)
            {
                m_title.yspxo(this);
            }
        }

        private void SetUnits(Arction.Wpf.ChartingMVVM.Titles.AxisXTitle units)
        {
            // Same ownership rule as SetTitle: a replaced units object is disposed.
            if (m_units != null && m_units != units)
            {
                m_units.Dispose();
            }
            m_units = units;
            if (m_units != null)
            {
                m_units.yspxo(this);
            }
        }

        private void SetGridSegmentIndex(int index)
        {
            // Values below -1 are clamped to -1. Any non-negative index is stored without checking
            // it against the segment count.
            if (index < -1)
            {
                m_iGridSegmentIndex = -1;
            }
            else
            {
                m_iGridSegmentIndex = index;
            }
        }

        /// <summary>
        /// Calculates the division values of the given segment.
        /// </summary>
        internal double[] CalculateDivisions(int lengthInPixels, int segmentIndex, out string format, double minimum, double maximum)
        {
            // Segment index 0 uses the ywtpm settings. Any other index uses ywtpn.
            ryecq calc = null;
            if (segmentIndex == 0)
            {
                calc = m_calculation.ywtpm;
            }
            else
            {
                calc = m_calculation.ywtpn;
            }

            int divCount = 1;
            // With automatic spacing, the interval comes from the label-length estimate and the
            // pixel length. Otherwise dcfet derives it from the range and length. Either result is
            // stored in calc.uelro.
            if (this.m_bAutoDivSpacing)
            {
                calc.uelro = this.CalculateAutoDivisionInterval(lengthInPixels, out divCount, minimum, maximum);
                // dcfev turns the interval and range into the division values and outputs the
                // label format.
                return dcfev(calc.uelro, minimum, maximum, out format);
            }
            else 
            {
                calc.uelro = dcfet(minimum, maximum, lengthInPixels, out _);
                return dcfev(calc.uelro, minimum, maximum, out format);
            }
        }

        internal double CalculateAutoDivisionInterval(int lengthInPixels, out int divisionCount, double minimum, double maximum)
        {
            // Table line present every x pixels.
            int iDivCountLocal = (int)(lengthInPixels / (this.xmjln * (100.0 + this.m_dAutoDivSpacePercent) / 100.0));

            double interval;
            // One division or none means the whole range becomes a single interval.
            if (iDivCountLocal <= 1)
            {
                interval = maximum - minimum;
            }
            else
            {
                // Otherwise the range is split evenly. With range 0..100 and 10 divisions the
                // interval is 10.
                interval = (maximum - minimum) / iDivCountLocal;
            }
            // The interval is made positive and never smaller than m_cdDIT, so a zero range still
            // gives a usable step.
            interval = Math.Max(Math.Abs(interval), this.m_cdDIT);

            // Return division count.
            divisionCount = iDivCountLocal;
            // When the % remainder of maximum by the interval is below m_cdDIT, the reported count
            // gains one. With maximum 100 and interval 10 the remainder is 0, so 10 becomes 11.
            if (maximum % interval < this.m_cdDIT)
            {
                divisionCount += 1;
            }
            return interval;
            
        }

        internal override void FreeDrawData()
        {
            // Base resources are released first, then this axis's lists and handles, then the draw
            // data of the title, triggering and units.
            base.FreeDrawData();
            DrawData.Dispose(m_listDrawData2);
            DrawData.Dispose(m_listDrawData4);
            ExtensionsClass.jdpbv(m_axisDrawData2);
            ExtensionsClass.jdpbv(m_axisDrawData4);
            ExtensionsClass.jdpbv(m_axisDrawData1);
            ExtensionsClass.jdpbv(m_axisDrawData3);
            DrawData.Dispose(m_listDrawData1);
            DrawData.Dispose(m_listDrawData3);
            m_title?.FreeDrawData();
            m_triggering?.cjekw();
            m_units?.FreeDrawData();
            // Handles are set to null after release so a second call finds nothing to free.
            m_axisDrawData2 = null;
            m_axisDrawData4 = null;
            m_axisDrawData1 = null;
            m_axisDrawData3 = null;
            // Resets the cached thickness, so the next CalculateAxisSize measures again.
            m_fAxisSize = -1;
        }

        internal int EstimateLabelLength(bool scaled)
        {
            // Create the maximum test value. Do not set max value to ""!
            string text;
            if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
            {
                // dcfez picks a time format from the range width. The sample text is then built
                // from m_dMaximum with that format.
                string format = Arction.Wpf.ChartingMVVM.Axes.AxisBase.dcfez(this.m_dMaximum - this.m_dMinimum);
                // Non-negative and negative maxima are handled separately. A negative maximum is
                // converted from its absolute value and gets a leading minus, so the sample is as
                // long as the displayed label.
                if (0.0 <= m_dMaximum)
                {
                    // DateTime.MaxValue stays as the sample when the condition below is false or
                    // the conversion throws. The empty catch keeps measurement going with that
                    // sample.
                    DateTime axisValue1 = DateTime.MaxValue;
                    try
                    {
                        if (m_dMaximum <= (double)DateTime.MaxValue.Second)
                        {
                            // Seconds become a TimeSpan, whose ticks form a DateTime counted from
                            // year 1.
                            TimeSpan ts = TimeSpan.FromSeconds(m_dMaximum);
                            axisValue1 = new System.DateTime(ts.Ticks);
                        }
                    }
                    catch { }
                    text = axisValue1.ToString(format);
                }
                else
                {
                    DateTime axisValue1 = DateTime.MaxValue;
                    try
                    {
                        if (-m_dMaximum <= (double)DateTime.MaxValue.Second)
                        {
                            axisValue1 = new System.DateTime(TimeSpan.FromSeconds(-m_dMaximum).Ticks);
                        }
                    }
                    catch { }
                    text = "-" + axisValue1.ToString(format);
                }
            }
            else if (m_valueType == AxisValueType.Number)
            {
                // Number axes measure the maximum with "0.#", which keeps at most one decimal.
                text = m_dMaximum.ToString("0.#");
            }
            else
            {
                // Other value types are formatted through FormatAxisValue with the "dateAndTime"
                // format.
                text = FormatAxisValue(m_dMaximum, "", "dateAndTime", true);
            }

            // Without xmhzi or its m_rd, measuring is not possible, and a fixed estimate of 20
            // pixels is returned.
            if (xmhzi == null)
            {
                return 20;
            }
            if (xmhzi.m_rd == null)
            {
                return 20;
            }

            // The horizontal unit vector onto which the label extent is projected.
            var dir = new Vector2(1.0f, 0.0f);

            RectangleRD size = RectangleRD.Empty;
            if (scaled)
            {
                size = xmhzi.rdxnq(text, m_labelsFont);
            }
            else
            {
                size = xmhzi.rdxnq(text, m_labelsFont);
            }

            // ryedc.rhdlm gives the extent of the measured rectangle along dir at the label angle.
            // It is rounded up to whole pixels.
            float lengthInDir = ryedc.rhdlm(size, m_dLabelsAngle, dir);

            return (int)Math.Ceiling(lengthInDir);
        }

        internal int GetSegmentIndexOfCoord(int coord)
        {
            // Validate.
            if (xmhzi == null || xmhzi.m_viewXY == null)
                return -1;
            // Coordinates outside the left and right view margins belong to no segment.
            if (coord < xmhzi.m_viewXY.m_iMarginLeft || coord > xmhzi.rdxkc - xmhzi.m_viewXY.m_iMarginRight)
                return -1;

            // Segment.
            if (m_rectSegment1.X <= coord && coord <= m_rectSegment1.Right)
                return 0;
            // Segment 0 is tested first, so a coordinate on a shared edge counts as segment 0. The
            // second segment is tested only when its rectangle is not empty.
            if (m_rectSegment2.X <= coord && coord <= m_rectSegment2.Right && !m_rectSegment2.IsEmpty)
                return 1;

            // Flag.
            return -1;
        }

        internal int GetSegmentIndexOfPosition(float position)
        {
            // Same test as GetSegmentIndexOfCoord for a float position, without the margin check.
            if (m_rectSegment1.X <= position && position <= m_rectSegment1.Right)
                return 0;
            // An empty second rectangle is ignored, so with one segment only 0 or -1 can come
            // back.
            if (m_rectSegment2.X <= position && position <= m_rectSegment2.Right && !m_rectSegment2.IsEmpty)
                return 1;
            return -1;
        }

        /// <summary>
        /// Converts coordinate to equivel X axis value
        /// </summary>
        /// <param name="xCoord">Coordinate to be converted</param>
        /// <param name="xValue">Equivel X axis value chart control.The xValue will be set to value indicated by coordinate even if rangeValidation is true, and if the xValue is incorrect, then method returns false</param>
        /// <param name="rangeValidation">Set false to ignore X axis scope. If value is false, and giver coordinate is outside of X axis range</param>
        /// <param name="UseDIP">If true, the coordinate is given in DPI independent units, otherwise in physical pixels.</param>
        /// <returns>Returns true if conversion succeeded, otherwise returns false</returns>
        public bool CoordToValue(int xCoord, out double xValue, bool rangeValidation, bool UseDIP = true)
        {
            // xValue starts at 0, which is what callers receive when the view is missing.
            xValue = 0;
            if (xmhzi == null || xmhzi.m_viewXY == null)
                return false;

            // DIP input is multiplied by xmhzi.rdxmv into physical pixels and truncated toward
            // zero. For example, 101 at 1.25 becomes 126.
            if (UseDIP)
                xCoord = (int)(xCoord * xmhzi.rdxmv);

            // Validate coordinate.
            int iCoordMin = xmhzi.m_viewXY.m_iMarginLeft;
            // iCoordMax is the first pixel past the plot on the right.
            int iCoordMax = xmhzi.rdxkc - xmhzi.m_viewXY.m_iMarginRight;
            // With validation, coordinates left of the plot or at or past iCoordMax return false.
            // xValue still gets the nearer end, with the ends swapped on a reversed axis.
            if (rangeValidation)
            {
                // Outside range.
                if (xCoord < iCoordMin)
                {
                    if (m_bReversed)
                    {
                        xValue = m_dMaximum;
                    }
                    else
                    {
                        xValue = m_dMinimum;
                    }
                    return false;
                }
                else if (xCoord >= iCoordMax)
                {
                    if (m_bReversed)
                    {
                        xValue = m_dMinimum;
                    }
                    else
                    {
                        xValue = m_dMaximum;
                    }
                    return false;
                }
            }

            // Default range.
            double maximum = m_dMaximum;
            double minimum = m_dMinimum;
            // Pixel span from the first to the last usable pixel. With rdxkc 600 and margins of
            // 50, iCoordMax is 550 and pixelRange is 499.
            double pixelRange = iCoordMax - 1 - iCoordMin;
            int iCalculationIndex = 0;

            // Check which segment the value.
            if (xCoord >= m_rectSegment1.X && xCoord <= m_rectSegment1.Right)
            {
                iCalculationIndex = 0;
            }
            else if (xCoord >= m_rectSegment2.X && xCoord <= m_rectSegment2.Right && !m_rectSegment2.IsEmpty)
            {
                // The second sweeping segment shows the next page, so its range is shifted by one
                // range width. With 0..100 it maps to 100..200.
                double range = m_dMaximum - m_dMinimum;
                // Extended range.
                maximum = m_dMaximum + range;
                minimum = m_dMinimum + range;
                iCalculationIndex = 1;
            }
            else if (rangeValidation)
            {
                // A coordinate in neither segment fails validation. Without validation it falls
                // through and maps with the main range.
                return false;
            }

            // Use the scale break segment at the coordinate, when scale breaks are present.
            ryecr calculation2 = null;
            // With scale breaks, FindSegmentCalculation supplies the segment under the coordinate.
            // Its value range and pixel bounds replace the whole-axis ones. A true result without
            // a segment means no segment applies, and the method gives NaN and false.
            if (FindSegmentCalculation(xCoord, iCalculationIndex, out calculation2))
            {
                if (calculation2 != null)
                {
                    // Recalculate axis range and [segment] bounds.
                    minimum = calculation2.cunxb;
                    maximum = calculation2.cunxc;
                    // pixelRange, iCoordMin and iCoordMax now describe only this segment, so the
                    // interpolation below stays inside it.
                    pixelRange = calculation2.cunxg.Width - 1f;
                    iCoordMin = (int)calculation2.cunxg.Left;
                    iCoordMax = (int)calculation2.cunxg.Right + 1;
                }
                else
                {
                    xValue = double.NaN;
                    return false;
                }
            }

            if (m_scaleType == ScaleType.Linear)
            {
                // In 1 axis units per 1 pixel distance.
                double valuePerPixel = 0.0;
                // A zero pixel range leaves valuePerPixel at 0, so every coordinate maps to
                // minimum, or to maximum when reversed.
                if (pixelRange != 0)
                {
                    valuePerPixel = (maximum - minimum) / pixelRange;
                }
                if (m_bReversed)
                {
                    // A reversed axis counts down from maximum at the left pixel.
                    xValue = maximum - (xCoord - iCoordMin) * valuePerPixel;
                }
                else
                {
                    // Linear interpolation. With range 0..1000, iCoordMin 50 and pixelRange 499, x
                    // 300 gives 250 * 1000 / 499, about 501.
                    xValue = minimum + (xCoord - iCoordMin) * valuePerPixel;
                }
            }
            else
            {
                // Logarithmic.
                double logMinimum = dcfeu(minimum);
                // The dcfeu values of both ends are interpolated linearly and raised back with
                // Math.Pow(m_dLogBase, ...).
                double logMaximum = dcfeu(maximum);
                // This path derives its pixel span from iCoordMax - 1 - iCoordMin rather than from
                // pixelRange above.
                double logPixelRange = (double)(iCoordMax - 1 - iCoordMin);
                if (m_bReversed)
                {
                    double logValue = logMaximum - ((double)xCoord - (double)iCoordMin) * (logMaximum - logMinimum) / logPixelRange;
                    xValue = Math.Pow(m_dLogBase, logValue);
                }
                else
                {
                    double logValue = logMinimum + ((double)xCoord - (double)iCoordMin) * (logMaximum - logMinimum) / logPixelRange;
                    xValue = Math.Pow(m_dLogBase, logValue);
                }
            }

            // Validate equivel value is inside of X axis scope
            if (calculation2 != null && rangeValidation)
            {
                if (xValue < minimum)
                    xValue = minimum;
                else
                {
                    if (maximum < xValue)
                        xValue = maximum;
                }
            }

            // Reached for every coordinate that was not rejected above, including ones mapped
            // without validation.
            return true;
        }

        internal bool FindSegmentCalculation(int coord, int segmentIndex, out ryecr calculation)
        {
            // Without working scale breaks the method returns false with a null calculation, and
            // callers use the whole-axis mapping.
            bool breaks = false;
            calculation = null;
            if (m_listScaleBreaks != null && 0 < m_listScaleBreaks.Count)
            {
                // Valid state, when scale breaks are registered.
                breaks = HasScaleBreaksInSegment(segmentIndex);
                // Select calculation.
                List<ryecr> arrayCalc = null;
                // Segment 0 searches ywtpk. Any other index searches ywtpl, the second sweeping
                // segment.
                if (segmentIndex == 0)
                {
                    arrayCalc = m_calculation.ywtpk;
                }
                else
                {
                    arrayCalc = m_calculation.ywtpl;
                }
                if (arrayCalc != null && 0 < arrayCalc.Count)
                {
                    // Check if coord is outside the outermost segments.
                    if (m_bReversed)
                    {
                        // On a reversed axis the last segment lies leftmost. A coordinate left of
                        // it snaps to the last segment, and one right of the first segment snaps
                        // to the first.
                        if (coord < arrayCalc[arrayCalc.Count - 1].cunxg.X)
                        {
                            calculation = arrayCalc[arrayCalc.Count - 1];
                            return true;
                        }
                        if (arrayCalc[0].cunxg.Right < coord)
                        {
                            calculation = arrayCalc[0];
                            return true;
                        }
                    }
                    else
                    {
                        // Normal order: a coordinate left of the first segment snaps to it, and
                        // one right of the last segment snaps to the last. Coordinates beyond the
                        // ends therefore still get a calculation.
                        if (coord < arrayCalc[0].cunxg.X)
                        {
                            calculation = arrayCalc[0];
                            return true;
                        }
                        if (arrayCalc[arrayCalc.Count - 1].cunxg.Right < coord)
                        {
                            calculation = arrayCalc[arrayCalc.Count - 1];
                            return true;
                        }
                    }
                    for (int calcIndex = 0; calcIndex < arrayCalc.Count; calcIndex++)
                    {
                        ryecr calc = arrayCalc[calcIndex];
                        // Bounds are widened by half a pixel and truncated, so a coordinate on a
                        // fractional edge still matches. A segment from 100.3 to 199.6 matches
                        // 99..200.
                        if ((int)(calc.cunxg.Left - 0.5f) <= coord && coord <= (int)(calc.cunxg.Right + 0.5f))
                        {
                            calculation = calc;
                            return true;
                        }
                    }
                }
            }
            // A coordinate in a gap between segments gets here. The result is true with a null
            // calculation when breaks overlap the segment, which CoordToValue turns into NaN.
            return breaks;
        }
        internal bool HasScaleBreaksInSegment(int segmentIndex)
        {
            // Check if enabled scale breaks overlap the range of the given segment.
            if (m_listScaleBreaks != null && 0 < m_listScaleBreaks.Count)
            {
                double xMin = m_dMinimum;
                double xMax = m_dMaximum;
                // Segment 1 tests the window shifted by one range, the range the second sweeping
                // segment displays.
                if (segmentIndex == 1)
                {
                    double range = m_dMaximum - m_dMinimum;
                    xMin += range;
                    xMax = xMin + range;
                }
                foreach (ScaleBreak scaleBreak in m_listScaleBreaks)
                {
                    if (scaleBreak.m_bEnabled)
                    {
                        // A break counts when it is enabled and its [begin, end] touches [xMin,
                        // xMax], edges included. Window 0..100 with a break 100..120 therefore
                        // counts.
                        if (!(xMax < scaleBreak.m_dBegin) && !(scaleBreak.m_dEnd < xMin))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Any enabled break counts, whatever its position relative to the current range.
        /// ScrollMode and StartTouchZoom use this wider test.
        /// </summary>
        internal bool HasEnabledScaleBreaks()
        {
            // Scale breaks that are enabled.
            if (m_listScaleBreaks != null)
            {
                foreach (ScaleBreak scaleBreak in m_listScaleBreaks)
                {
                    if (scaleBreak.m_bEnabled)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Converts coordinates to equivel X axis values
        /// </summary>
        /// <param name="xCoords">Coordinats to be converted</param>
        /// <param name="xValues">Equivel X axis valuses.</param>
        /// <param name="UseDIP">If true, the coordinates are given in DPI independent units, otherwise in physical pixels</param>
        /// <returns>Returns true if conversion succeeded, otherwise returns false</returns>
        public bool CoordsToValues(int[] xCoords, out double[] xValues, bool UseDIP = true)
        {
            // Validate.
            xValues = null;
            // Returns false with null values when the view or the input array is missing.
            if (xmhzi == null || xmhzi.m_viewXY == null || xCoords == null)
                return false;

            // Handle DIP
            if (xmhzi.rdxmv != 1 && UseDIP)
            {
                int iLength = xCoords.Length;
                float multi = xmhzi.rdxmv;
                xCoords = (int[])xCoords.Clone();
                // Coordinates are scaled in a copy, so the caller's array is left unchanged.
                // Rounding is half away from zero.
                Parallel.For(0, iLength, ryedd.jsskx, (i) =>
                {
                    // Parallel.For with ryedd.jsskx options writes each element of the clone
                    // independently, so no locking is needed. At factor 1.25, 3 becomes 4 and -3
                    // becomes -4.
                    float tmp = multi * xCoords[i];
                    if (tmp < 0)
                    {
                        xCoords[i] = (int)(tmp - 0.5f);
                    }
                    else
                    {
                        xCoords[i] = (int)(tmp + 0.5f);
                    }
                });
            }

            // The result array matches the input length.
            int iLength2 = xCoords.Length;
            xValues = new double[iLength2];

            // Default range.
            double maximum = m_dMaximum;
            double minimum = m_dMinimum;
            // Only segment 0 is considered here. Coordinates are not routed to the second sweeping
            // segment, and no range validation is applied.
            bool scaleBreak = HasScaleBreaksInSegment(0);
            int iCalculationIndex = 0;
            int iCoordMin = xmhzi.m_viewXY.m_iMarginLeft;
            int iCoordMax = xmhzi.rdxkc;
            int marginRight = xmhzi.m_viewXY.m_iMarginRight;

            if (m_scaleType == ScaleType.Linear)
            {
                // In 1 axis units per 1 pixel distance.
                double valuePerPixel = 0.0;
                // Same pixel span as CoordToValue: full width less both margins and one pixel.
                double pixelRange = (double)(xmhzi.rdxkc - 1 - xmhzi.m_viewXY.m_iMarginLeft - xmhzi.m_viewXY.m_iMarginRight);
                if (pixelRange != 0.0)
                {
                    valuePerPixel = (maximum - minimum) / pixelRange;
                }
                // defaultValuePerPixel keeps the whole-axis scale for coordinates outside break
                // segments, because valuePerPixel is overwritten per segment below.
                double defaultValuePerPixel = valuePerPixel;
                // Try to detect overlaying scale break.
                if (scaleBreak)
                {
                    for (int i = 0; i < iLength2; i++)
                    {
                        ryecr calculation2;
                        // A coordinate in a break segment is mapped with that segment's range and
                        // left pixel. Unlike CoordToValue, the pixel span here is the full width,
                        // without the one-pixel reduction.
                        if (FindSegmentCalculation(xCoords[i], iCalculationIndex, out calculation2))
                        {
                            if (calculation2 != null)
                            {
                                // Recalculate axis value per pixel value.
                                minimum = calculation2.cunxb;
                                maximum = calculation2.cunxc;
                                pixelRange = calculation2.cunxg.Width;
                                iCoordMin = (int)calculation2.cunxg.Left;
                                if (pixelRange != 0.0)
                                {
                                    valuePerPixel = (maximum - minimum) / pixelRange;
                                }
                                // Recalculate result.
                                if (m_bReversed)
                                {
                                    xValues[i] = maximum - (xCoords[i] - iCoordMin) * valuePerPixel;
                                }
                                else
                                {
                                    xValues[i] = minimum + (xCoords[i] - iCoordMin) * valuePerPixel;
                                }
                                // range validation
                                if (xValues[i] < minimum)
                                    xValues[i] = minimum;
                                else if (maximum < xValues[i])
                                    xValues[i] = maximum;
                            }
                            else
                            {
                                // A gap between segments yields NaN for that element only. The
                                // other coordinates are still converted.
                                xValues[i] = double.NaN;
                            }
                        }
                        else if (m_bReversed)
                        {
                            // Coordinates without a break segment use the whole-axis scale
                            // measured from the left margin.
                            xValues[i] = m_dMaximum - (xCoords[i] - xmhzi.m_viewXY.m_iMarginLeft) * defaultValuePerPixel;
                        }
                        else
                        {
                            xValues[i] = m_dMinimum + (xCoords[i] - xmhzi.m_viewXY.m_iMarginLeft) * defaultValuePerPixel;
                        }
                    }
                }
                else if (m_bReversed)
                {
                    for (int i = 0; i < iLength2; i++)
                    {
                        // Without breaks the loops apply one scale to every coordinate.
                        xValues[i] = maximum - (xCoords[i] - iCoordMin) * defaultValuePerPixel;
                    }
                }
                else
                {
                    for (int i = 0; i < iLength2; i++)
                    {
                        xValues[i] = minimum + (xCoords[i] - iCoordMin) * defaultValuePerPixel;
                    }
                }
            }
            else
            {
                // Logarithmic.
                double logMinimum = dcfeu(minimum);
                double logMaximum = dcfeu(maximum);
                // Try to detect overlaying scale break.
                if (scaleBreak)
                {
                    for (int i = 0; i < iLength2; i++)
                    {
                        ryecr calculation2;
                        // The whole-axis pixel span is recomputed per coordinate, because a
                        // matched segment replaces it for that coordinate.
                        double pixelRange = (double)(xmhzi.rdxkc - 1 - xmhzi.m_viewXY.m_iMarginLeft - xmhzi.m_viewXY.m_iMarginRight);
                        if (FindSegmentCalculation(xCoords[i], iCalculationIndex, out calculation2))
                        {
                            if (calculation2 != null)
                            {
                                // Recalculate axis value per pixel value.
                                minimum = calculation2.cunxb;
                                maximum = calculation2.cunxc;
                                logMinimum = dcfeu(minimum);
                                logMaximum = dcfeu(maximum);
                                iCoordMin = (int)calculation2.cunxg.Left;
                                // Segment span minus one pixel, as in CoordToValue.
                                pixelRange = calculation2.cunxg.Width - 1f;
                                if (m_bReversed)
                                {
                                    double logValue = logMaximum - ((double)xCoords[i] - (double)iCoordMin) * (logMaximum - logMinimum) / pixelRange;
                                    xValues[i] = Math.Pow(m_dLogBase, logValue);
                                }
                                else
                                {
                                    double logValue = logMinimum + ((double)xCoords[i] - (double)iCoordMin) * (logMaximum - logMinimum) / pixelRange;
                                    xValues[i] = Math.Pow(m_dLogBase, logValue);
                                }
                                // range validation
                                if (xValues[i] < minimum)
                                    xValues[i] = minimum;
                                else if (maximum < xValues[i])
                                    xValues[i] = maximum;
                            }
                            else
                            {
                                xValues[i] = double.NaN;
                            }
                        }
                        else if (m_bReversed)
                        {
                            double logValue = logMaximum - ((double)xCoords[i] - (double)iCoordMin) * (logMaximum - logMinimum) / pixelRange;
                            xValues[i] = Math.Pow(m_dLogBase, logValue);
                        }
                        else
                        {
                            double logValue = logMinimum + ((double)xCoords[i] - (double)iCoordMin) * (logMaximum - logMinimum) / pixelRange;
                            xValues[i] = Math.Pow(m_dLogBase, logValue);
                        }
                    }
                }
                else
                {
                    // Without breaks, iCoordMax is the full width, so the right margin is
                    // subtracted explicitly here.
                    double pixelRange = (double)(iCoordMax - 1 - iCoordMin - marginRight);
                    if (m_bReversed)
                    {
                        for (int i = 0; i < iLength2; i++)
                        {
                            double logValue = logMaximum - ((double)xCoords[i] - (double)iCoordMin) * (logMaximum - logMinimum) / pixelRange;
                            xValues[i] = Math.Pow(m_dLogBase, logValue);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < iLength2; i++)
                        {
                            double logValue = logMinimum + ((double)xCoords[i] - (double)iCoordMin) * (logMaximum - logMinimum) / pixelRange;
                            xValues[i] = Math.Pow(m_dLogBase, logValue);
                        }
                    }
                }
            }
            return true;
        }

        #region value(s) to coord(s) conversion

        /// <summary>
        /// Converts an X axis value to display coordinates
        /// </summary>
        /// <param name="xValue">X axis value to be converted</param>
        /// <param name="UseDIP">If true, return value is DPI independent, otherwise return value is physical pixels.</param>
        /// <returns>Returns the coordinate.</returns>
        public float ValueToCoord(double xValue, bool UseDIP = true)
        {
            // Narrowing of ValueToCoordD, with the same DIP handling.
            return (float)ValueToCoordD(xValue, UseDIP);
        }

        /// <summary>
        /// Converts a value to a rounded pixel coordinate.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal int ValueToCoordRounded(double value, bool calculateInsideBreaks = false, ryecr calculation = null)
        {
            // Adds 0.5 and truncates to round to the nearest pixel. A reversed axis then takes one
            // pixel off, so 120.4 gives 120 normally and 119 reversed.
            if (!this.m_bReversed)
            {
                return (int)(this.ValueToCoordInternal(value, calculateInsideBreaks, calculation) + 0.5);
            }
            return (int)(this.ValueToCoordInternal(value, calculateInsideBreaks, calculation) + 0.5) - 1;
        }

        /// <summary>
        /// This function can calculate the coord from the value anywhere in the graph area.
        /// </summary>
        /// <param name="value">The value to calculate position for.</param>
        /// <param name="calculateInsideBreaks">Whether to calculate the position inside a scale break instead of returning NaN.</param>
        /// <param name="calculation">Calculation object. If not given, scale breaks are checked to find the segment of the value.</param>
        /// <returns>Returns the pixel position on the X-axis.</returns>
        internal float ValueToCoordInternal(double value, bool calculateInsideBreaks = false, ryecr calculation = null)
        {
            // Don't crash during startup.
            if (xmhzi == null || xmhzi.m_viewXY == null)
                return 0.0f;

            // Starts at 0, so a logarithmic axis without breaks passes 0 and CalculateCoord uses
            // its dcfeu path instead.
            double pixelsPerValue = 0.0;
            // Pixel span of the whole plot. With rdxkc 600 and margins of 50 it is 499.
            double pixelRange = (double)(xmhzi.rdxkc - 1 - xmhzi.m_viewXY.m_iMarginLeft - xmhzi.m_viewXY.m_iMarginRight);

            // Try to detect scale break position.
            if (HasScaleBreaksInSegment(0))
            {
                // With breaks on segment 0, a given calculation is used directly, together with
                // the shared pixels-per-value stored in ywtpm.uelrp.
                if (calculation != null)
                {
                    pixelsPerValue = m_calculation.ywtpm.uelrp;
                    pixelRange = calculation.cunxg.Width;
                    return (float)CalculateCoord(calculation.cunxb, calculation.cunxd, calculation.cunxe, value, pixelsPerValue, pixelRange, calculation.cunxg.Left, calculation.cunxg.Right);
                }

                // Check if the value is inside any visible segment.
                foreach (ryecr calc in m_calculation.ywtpk)
                {
                    // Otherwise the first segment of ywtpk whose value range contains the value
                    // supplies the range and pixel bounds.
                    if (calc.cunxb <= value && value <= calc.cunxc)
                    {
                        pixelsPerValue = m_calculation.ywtpm.uelrp;
                        pixelRange = calc.cunxg.Width;
                        return (float)CalculateCoord(calc.cunxb, calc.cunxd, calc.cunxe, value, pixelsPerValue, pixelRange, calc.cunxg.Left, calc.cunxg.Right);
                    }
                }
                // Try to detect scale break position.
                ScaleBreak scaleBreak = null;
                if (m_listScaleBreaks != null)
                {
                    foreach (ScaleBreak scaleBreak2 in m_listScaleBreaks)
                    {
                        // A value outside every segment is looked up among the working breaks. The
                        // first break containing it is used.
                        if (scaleBreak2.m_dBegin <= value && value <= scaleBreak2.m_dEnd)
                        {
                            scaleBreak = scaleBreak2;
                            break;
                        }
                    }
                }
                if (scaleBreak != null)
                {
                    // Inside a break the result is NaN, unless calculateInsideBreaks asks for a
                    // position within the break's pixel gap.
                    if (calculateInsideBreaks)
                    {
                        // Position is within scale break.
                        int previousIndex = -1;
                        for (int index = 0; index < m_calculation.ywtpk.Count; index++)
                        {
                            ryecr calc2 = m_calculation.ywtpk[index];
                            // Finds the segment whose cunxf matches the break's xmjqt. The segment
                            // before it borders the break.
                            if (0 <= calc2.cunxf && calc2.cunxf == scaleBreak.xmjqt)
                            {
                                previousIndex = index - 1;
                                break;
                            }
                        }
                        if (0 <= previousIndex)
                        {
                            ryecr calc2 = m_calculation.ywtpk[previousIndex];
                            ScaleBreak scaleBreak3 = m_listScaleBreaks[calc2.cunxf];
                            // The offset is (value - calc2.cunxb) times m_dGap divided by the
                            // width of scaleBreak3, the break that calc2.cunxf refers to. For
                            // example, gap 20 px on a 10-unit break adds 2 px per unit.
                            float offset = (float)((value - calc2.cunxb) * scaleBreak3.m_dGap / (scaleBreak3.m_dEnd - scaleBreak3.m_dBegin));
                            // Return result.
                            if (m_bReversed)
                            {
                                return (float)(calc2.cunxg.Left - offset);
                            }
                            // The offset is added to the bordering segment's right edge, or
                            // subtracted from its left edge when reversed.
                            return (float)(calc2.cunxg.Right + offset);
                        }
                        else
                        {
                            // No earlier segment: the position extends outward from the first
                            // segment's outer edge by the same ratio, using the break found above.
                            ryecr calc2 = m_calculation.ywtpk[0];
                            // Return result.
                            float offset;
                            if (m_bReversed)
                            {
                                offset = (float)((calc2.cunxc - value) * scaleBreak.m_dGap / (scaleBreak.m_dEnd - scaleBreak.m_dBegin));
                                return (float)(calc2.cunxg.Right + offset);
                            }
                            offset = (float)((calc2.cunxb - value) * scaleBreak.m_dGap / (scaleBreak.m_dEnd - scaleBreak.m_dBegin));
                            return (float)(calc2.cunxg.Left - offset);
                        }
                    }
                    // A value inside a break without calculateInsideBreaks has no pixel position.
                    return float.NaN;
                }
            }

            // Normal processing.
            if (m_scaleType == ScaleType.Linear)
            {
                // Use calculation for coordinate, when available.
                if (calculation != null)
                {
                    // Without breaks, a given calculation is still honoured on a linear scale.
                    pixelsPerValue = m_calculation.ywtpm.uelrp;
                    pixelRange = calculation.cunxg.Width;
                    return (float)CalculateCoord(calculation.cunxb, calculation.cunxd, calculation.cunxe, value, pixelsPerValue, pixelRange, calculation.cunxg.Left, calculation.cunxg.Right);
                }
                // Axis total.
                double valueRange = m_dMaximum - m_dMinimum;
                if (0 != valueRange)
                {
                    // Pixels per value over the whole axis. A zero range leaves 0, which maps
                    // every value to the left edge, or to right - 1 when reversed.
                    pixelsPerValue = pixelRange / valueRange;
                }
            }

            // General number, time, logarithmic.
            return (float)CalculateCoord(m_dMinimum, xmjlr, xmjlq, value, pixelsPerValue, pixelRange, xmhzi.m_viewXY.m_iMarginLeft, xmhzi.rdxkc - xmhzi.m_viewXY.m_iMarginRight);
        }

        /// <summary>Calculates the coordinate of the given value from the range and scale factors.</summary>
        internal double CalculateCoord(double minimum, double logMinimum, double logMaximum, double value, double pixelsPerValue, double pixelRange, double left, double right)
        {
            // The logarithmic path ignores minimum and pixelsPerValue. It uses the value's share
            // of the dcfeu span times pixelRange.
            if (m_scaleType == ScaleType.Logarithmic)
            {
                double logOffset = (dcfeu(value) - logMinimum) * pixelRange / (logMaximum - logMinimum);
                if (m_bReversed)
                {
                    // A reversed axis counts back from right with one pixel subtracted, so the
                    // maximum lands on the last usable pixel.
                    return right - logOffset - 1.0;
                }
                return left + logOffset;
            }
            // Linear offset from minimum. With minimum 0, 0.5 pixels per value and value 200, the
            // offset is 100, so left 50 gives 150 and reversed right 550 gives 449.
            double offset = (value - minimum) * pixelsPerValue;
            if (m_bReversed)
            {
                return right - offset - 1.0;
            }
            return left + offset;
        }

        /// <summary>
        /// Converts a set of X axis values to display coordinates.
        /// </summary>
        /// <param name="xValues">The X axis values to convert.</param>
        /// <param name="UseDIP">Whether the returned value is DIP independant (true) or physical pixels.</param>
        /// <returns>The coordinate in pixels (DIP independant, if UseDIP is true).</returns>
        public float[] ValuesToCoords(double[] xValues, bool UseDIP = true)
        {
            // Uses the current Minimum and Maximum. Returns null when xmhzi or the array is null.
            return ValuesToCoordsInternal(xValues, m_dMinimum, m_dMaximum, UseDIP);
        }

        /// <summary>
        /// Converts an X axis value to a display coordinate.
        /// </summary>
        /// <param name="xValue">The value to calculate position for.</param>
        /// <param name="UseDIP">If true, return value is dpi independent, otherwise returns X axis value in pixels.</param>
        /// <returns>Returns the horizontal position in pixels (DIP independant, if UseDIP is true).</returns>
        public double ValueToCoordD(double xValue, bool UseDIP = true)
        {
            // Computed in physical pixels, with values inside breaks giving NaN.
            double ret = ValueToCoordInternal(xValue, false, null);

            if (!UseDIP)
                return ret;

            // The DIP conversion is left to Extensions.PxToDip.
            return Arction.Wpf.ChartingMVVM.Extensions.Extensions.PxToDip(ret, true);
        }

        /// <summary>
        /// This function can calculate the coord from the value with given Minimum and Maximum values and also used to implement some graph panning.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="minimum">Minimum value.</param>
        /// <param name="maximum">Maximum value.</param>
        /// <returns></returns>
        internal float ValueToCoordInRange(double value, double minimum, double maximum)
        {
            // Maps within a caller-given window and ignores scale breaks. xmhzi and its view must
            // exist, because no null check is made here.
            if (m_scaleType == ScaleType.Linear)
            {
                double pixelsPerValue = 0.0;
                double valueRange = maximum - minimum;
                if (valueRange != 0)
                {
                    // A zero-width window leaves 0 pixels per value, so every value lands on the
                    // left edge, or the right edge less one when reversed.
                    pixelsPerValue = (double)(xmhzi.rdxkc - 1 - xmhzi.m_viewXY.m_iMarginLeft - xmhzi.m_viewXY.m_iMarginRight) / valueRange;
                }
                float offset = (float)((value - minimum) * pixelsPerValue);
                if (m_bReversed)
                {
                    // Reversed axes count from the right edge less one, like CalculateCoord.
                    return xmhzi.rdxkc - xmhzi.m_viewXY.m_iMarginRight - offset - 1f;
                }
                return xmhzi.m_viewXY.m_iMarginLeft + offset;
            }

            // Logarithmic.
            double logMinimum = dcfeu(minimum);
            double logMaximum = dcfeu(maximum);
            // Logarithmic mapping with the dcfeu values of the given window ends.
            float logOffset = (float)((dcfeu(value) - logMinimum) * (float)(xmhzi.rdxkc - 1 - xmhzi.m_viewXY.m_iMarginLeft - xmhzi.m_viewXY.m_iMarginRight) / (logMaximum - logMinimum));
            if (m_bReversed)
            {
                return xmhzi.rdxkc - xmhzi.m_viewXY.m_iMarginRight - logOffset - 1f;
            }
            return xmhzi.m_viewXY.m_iMarginLeft + logOffset;
        }

        /// <summary>
        /// Converts a coordinate in physical pixels to an X axis value.
        /// </summary>
        /// <param name="coord">Coordinate.</param>
        /// <param name="value">Axis value.</param>
        /// <param name="rangeValidation">Whether the coordinate is validated against the axis range.</param>
        /// <returns></returns>
        internal bool CoordToValuePhysical(int coord, out double value, bool rangeValidation)
        {
            // Same as CoordToValue with DIP scaling turned off.
            return CoordToValue(coord, out value, rangeValidation, false);
        }

        /// <summary>
        /// This function can calculate the coord from the value with given Minimum and Maximum values and also used to implement some graph panning.
        /// </summary>
        /// <param name="values">Values.</param>
        /// <param name="minimum">Minimum value.</param>
        /// <param name="maximum">Maximum value.</param>
        internal float[] ValuesToCoordsInRange(double[] values, double minimum, double maximum)
        {
            // Physical pixels. With breaks overlapping segment 0 the given minimum and maximum are
            // not used, because positions come from the laid-out segments.
            return ValuesToCoordsInternal(values, minimum, maximum, false);
        }

        /// <summary>
        /// This function can calculate the coord from the value with given Minimum and Maximum values and also used to implement some graph panning.
        /// </summary>
        /// <param name="values">Values.</param>
        /// <param name="minimum">Minimum value.</param>
        /// <param name="maximum">Maximum value.</param>
        /// <param name="useDip">Whether the returned value is DIP independant (true) or physical pixels.</param>
        /// <returns></returns>
        internal float[] ValuesToCoordsInternal(double[] values, double minimum, double maximum, bool useDip)
        {
            // Validate.
            if (xmhzi == null || values == null)
            {
                return null;
            }

            int count = values.Length;
            float[] retVal = new float[count];
            // Only segment 0 is checked for breaks, so the second sweeping segment is never used
            // by this conversion.
            bool breaks = HasScaleBreaksInSegment(0);


            if (m_scaleType == ScaleType.Linear)
            {
                if (breaks)
                {
                    // All break segments share one pixels-per-value from the last layout.
                    double pixelsPerValue = m_calculation.ywtpm.uelrp;
                    for (int i = 0; i < count; i++)
                    {
                        double value = values[i];
                        // A non-matching segment writes NaN and a match overwrites it and stops. A
                        // value in a break or outside every segment therefore ends as NaN.
                        foreach (ryecr calc in m_calculation.ywtpk)
                        {
                            if (calc.cunxb <= value && value <= calc.cunxc)
                            {
                                double pixelRange = calc.cunxg.Width;

                                retVal[i] = (float)CalculateCoord(calc.cunxb, calc.cunxd, calc.cunxe, value, pixelsPerValue, pixelRange, calc.cunxg.Left, calc.cunxg.Right);
                                // The DIP result divides by xmhzi.rdxmv, the reverse of the
                                // multiplication CoordToValue applies to input.
                                if (useDip)
                                    retVal[i] /= xmhzi.rdxmv;
                                break;
                            }
                            retVal[i] = float.NaN;
                        }
                    }
                }
                else
                {
                    // Axis total.
                    double pixelsPerValue = 0.0;
                    double valueRange = maximum - minimum;
                    if (valueRange != 0.0)
                    {
                        // Without breaks the given window sets the scale. A zero-width window
                        // gives 0 pixels per value.
                        pixelsPerValue = (double)((double)(xmhzi.rdxkc - 1 - xmhzi.m_viewXY.m_iMarginLeft - xmhzi.m_viewXY.m_iMarginRight) / valueRange);
                    }
                    for (int i = 0; i < count; i++)
                    {
                        float offset = (float)((values[i] - minimum) * pixelsPerValue);
                        if (m_bReversed)
                        {
                            // Reversed axes place values from the right edge less one pixel.
                            retVal[i] = xmhzi.rdxkc - xmhzi.m_viewXY.m_iMarginRight - offset - 1f;
                        }
                        else
                        {
                            retVal[i] = xmhzi.m_viewXY.m_iMarginLeft + offset;
                        }

                        if (useDip)
                            retVal[i] /= xmhzi.rdxmv;
                    }
                }
            }
            else if (breaks)
            {
                // Logarithmic axes with breaks use the same segment search as the linear case, and
                // CalculateCoord then takes its logarithmic path.
                double pixelsPerValue = m_calculation.ywtpm.uelrp;
                for (int i = 0; i < count; i++)
                {
                    double value = values[i];
                    foreach (ryecr calc in m_calculation.ywtpk)
                    {
                        if (calc.cunxb <= value && value <= calc.cunxc)
                        {
                            double pixelRange = calc.cunxg.Width;
                            retVal[i] = (float)CalculateCoord(calc.cunxb, calc.cunxd, calc.cunxe, value, pixelsPerValue, pixelRange, calc.cunxg.Left, calc.cunxg.Right);
                            if (useDip)
                                retVal[i] /= xmhzi.rdxmv;
                            break;
                        }
                        retVal[i] = float.NaN;
                    }
                }
            }
            else
            {
                // With logarithmic scale type:
                double logMinimum = dcfeu(minimum);
                double logMaximum = dcfeu(maximum);
                for (int i = 0; i < count; i++)
                {
                    // Logarithmic mapping of each value over the given window's dcfeu span.
                    float logOffset = (float)((dcfeu(values[i]) - logMinimum) * (float)(xmhzi.rdxkc - 1 - xmhzi.m_viewXY.m_iMarginLeft - xmhzi.m_viewXY.m_iMarginRight) / (logMaximum - logMinimum));
                    if (m_bReversed)
                    {
                        retVal[i] = xmhzi.rdxkc - xmhzi.m_viewXY.m_iMarginRight - logOffset - 1f;
                    }
                    else
                    {
                        retVal[i] = xmhzi.m_viewXY.m_iMarginLeft + logOffset;
                    }

                    if (useDip)
                        retVal[i] /= xmhzi.rdxmv;
                }
            }
            return retVal;
        }

        #endregion

        #region Internal calculations.

        /// <summary>
        /// Fits the axis range to the data of the series attached to this axis.
        /// </summary>
        /// <param name="scaleChanged">True if the range was changed.</param>
        /// <param name="thorough">If true, the data ranges are always calculated from the data.</param>
        public void Fit(out bool scaleChanged, bool thorough)
        {
            // Collects each series' X extent in parallel, merges the bar extents, unites
            // everything and calls SetRange. scaleChanged reports whether either end moved by at
            // least m_cdDIT.
            scaleChanged = false;
            double oldMaximum = m_dMaximum;
            double oldMinimum = m_dMinimum;
            // Only series attached to this axis take part. xmhzi and its view must exist.
            IList<SeriesBaseXY> seriesList = xmhzi.m_viewXY.GetSeriesOfAxisX(this);
            int seriesCount = seriesList.Count;
            // ranges has one slot per series, so the parallel iterations write separate elements
            // without locking. The shared bar extents are updated under lockObject.
            SeriesXRange[] ranges = new SeriesXRange[seriesCount];
            double barMinimum = double.MaxValue;
            double barMaximum = double.MinValue;
            bool barsFound = false;
            ConcurrentBag<BarSeries> barSeriesList = new ConcurrentBag<BarSeries>();
            object lockObject = new object();

            // Parallel.For uses ryedd.jsskx as options. Each iteration handles one series.
            Parallel.For(0, seriesCount, ryedd.jsskx, (index) =>
            {
                SeriesBaseXY series = seriesList[index];
                // Hidden series and series excluded from auto fit leave their slot with IsValid
                // false.
                if (!series.m_bVisible || !series.m_bIncludeInAutoFit)
                    return;

                if (series is PointLineSeriesBase)
                {
                    PointLineSeriesBase pointLineSeries = series as PointLineSeriesBase;
                    // Cached statistics are used unless thorough is set or the cache is invalid.
                    // In those cases the extent is read from the data with GetXMinMax.
                    if (thorough || !pointLineSeries.m_stat.StatDataValid)
                    {
                        double xMin, xMax;
                        // A series that reports no extent leaves its slot invalid.
                        if (pointLineSeries.GetXMinMax(out xMin, out xMax))
                        {
                            ranges[index].Maximum = xMax;
                            ranges[index].Minimum = xMin;
                            ranges[index].IsValid = true;
                        }
                    }
                    else
                    {
                        ranges[index].Maximum = pointLineSeries.m_stat.XMax;
                        ranges[index].Minimum = pointLineSeries.m_stat.XMin;
                        ranges[index].IsValid = true;
                    }
                }
                else if (series is BlockSeriesBase)
                {
                    BlockSeriesBase blockSeries = series as BlockSeriesBase;
                    if (thorough || !blockSeries.xmirf.StatDataValid)
                    {
                        double xMin, xMax;
                        if (blockSeries.GetXMinMax(out xMin, out xMax))
                        {
                            ranges[index].Maximum = xMax;
                            ranges[index].Minimum = xMin;
                            ranges[index].IsValid = true;
                        }
                    }
                    else
                    {
                        ranges[index].Maximum = blockSeries.xmirf.XMax;
                        ranges[index].Minimum = blockSeries.xmirf.XMin;
                        ranges[index].IsValid = true;
                    }
                }
                else if (series is BarSeries)
                {
                    BarSeries barSeries = series as BarSeries;
                    int valueCount = barSeries.m_aValues.Length;
                    // Vertical bars place values along X by Location plus the base level.
                    if (xmhzi.m_viewXY.m_barViewOptions.m_orientation == BarsOrientation.Vertical)
                    {
                        for (int i = 0; i < valueCount; i++)
                        {
                            // Each iteration overwrites the slot with the current value's
                            // position. The running minimum and maximum are kept in barMinimum and
                            // barMaximum under the lock.
                            ranges[index].Maximum = barSeries.m_dBaseLevel + barSeries.m_aValues[i].Location;
                            ranges[index].Minimum = barSeries.m_dBaseLevel + barSeries.m_aValues[i].Location;
                            ranges[index].IsValid = true;
                            lock (lockObject)
                            {
                                barsFound = true;
                                if (ranges[index].Maximum > barMaximum)
                                {
                                    barMaximum = ranges[index].Maximum;
                                }
                                if (ranges[index].Minimum < barMinimum)
                                {
                                    barMinimum = ranges[index].Minimum;
                                }
                            }
                        }
                        return;
                    }
                    // With horizontal bars the X extents come from the bar values. They are
                    // recomputed after the loop from barSeriesList.
                    barMinimum = 0.0;
                    for (int i = 0; i < valueCount; i++)
                    {
                        ranges[index].Maximum = barSeries.m_dBaseLevel + barSeries.m_aValues[i].Value;
                        ranges[index].Minimum = barSeries.m_dBaseLevel + barSeries.m_aValues[i].Value;
                        ranges[index].IsValid = true;
                        lock (lockObject)
                        {
                            barsFound = true;
                        }
                    }
                    // ConcurrentBag collects these series safely from parallel iterations for the
                    // stacking pass below.
                    barSeriesList.Add(barSeries);
                }
                else if (series is StockSeries)
                {
                    StockSeries stockSeries = series as StockSeries;
                    if (thorough || !stockSeries.m_stat.StatDataValid)
                    {
                        double xMin, xMax;
                        if (stockSeries.GetXMinMax(out xMin, out xMax))
                        {
                            ranges[index].Maximum = xMax;
                            ranges[index].Minimum = xMin;
                            ranges[index].IsValid = true;
                        }
                    }
                    else
                    {
                        ranges[index].Maximum = stockSeries.m_stat.XMax;
                        ranges[index].Minimum = stockSeries.m_stat.XMin;
                        ranges[index].IsValid = true;
                    }
                }
                else if (series is HighLowSeriesBase)
                {
                    HighLowSeriesBase highLowSeries = series as HighLowSeriesBase;
                    if (thorough || !highLowSeries.m_stat.StatDataValid)
                    {
                        double xMin, xMax;
                        if (highLowSeries.GetXMinMax(out xMin, out xMax))
                        {
                            ranges[index].Maximum = xMax;
                            ranges[index].Minimum = xMin;
                            ranges[index].IsValid = true;
                        }
                    }
                    else
                    {
                        ranges[index].Maximum = highLowSeries.m_stat.XMax;
                        ranges[index].Minimum = highLowSeries.m_stat.XMin;
                        ranges[index].IsValid = true;
                    }
                }
                else if (series is IntensityGridSeries)
                {
                    IntensityGridSeries gridSeries = (IntensityGridSeries)series;
                    // Intensity grids report their X limits directly from m_dXMin and m_dXMax.
                    ranges[index].Maximum = gridSeries.m_dXMax;
                    ranges[index].Minimum = gridSeries.m_dXMin;
                    ranges[index].IsValid = true;
                }
                else if (series is IntensityMeshSeries)
                {
                    double xMin, xMax, yMin, yMax, valueMin, valueMax;
                    // Meshes supply their extent only when GetMinimumsAndMaximums succeeds.
                    if ((series as IntensityMeshSeries).GetMinimumsAndMaximums(out xMin, out xMax, out yMin, out yMax, out valueMin, out valueMax))
                    {
                        ranges[index].Maximum = xMax;
                        ranges[index].Minimum = xMin;
                        ranges[index].IsValid = true;
                    }
                }
                else if (series is PolygonSeries)
                {
                    PolygonSeries polygonSeries = series as PolygonSeries;
                    // Polygons follow the same cache-or-recompute rule as the other series.
                    if (thorough || !polygonSeries.xmirf.StatDataValid)
                    {
                        double xMin, xMax, yMin, yMax;
                        if (polygonSeries.GetMinMaxValues(out xMin, out xMax, out yMin, out yMax))
                        {
                            ranges[index].Maximum = xMax;
                            ranges[index].Minimum = xMin;
                            ranges[index].IsValid = true;
                        }
                    }
                    else
                    {
                        ranges[index].Maximum = polygonSeries.xmirf.XMax;
                        ranges[index].Minimum = polygonSeries.xmirf.XMin;
                        ranges[index].IsValid = true;
                    }
                }
                else if (series is LineCollection)
                {
                    LineCollection lineCollection = series as LineCollection;
                    // LineCollection refreshes its statistics with mvjic when they are invalid and
                    // then reads them, ignoring the thorough flag.
                    if (!lineCollection.m_stat.StatDataValid)
                    {
                        lineCollection.mvjic();
                    }
                    ranges[index].Maximum = lineCollection.m_stat.XMax;
                    ranges[index].Minimum = lineCollection.m_stat.XMin;
                    ranges[index].IsValid = true;
                }
            });

            // Bar extents are merged only when at least one bar series contributed.
            if (barsFound)
            {
                BarViewOptions options = xmhzi.m_viewXY.m_barViewOptions;
                // Vertical bars grouped by location get extra room so the outermost bars are not
                // cut at the plot edges.
                if (xmhzi.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation && options.m_orientation == BarsOrientation.Vertical)
                {
                    int leftSpace = 0;
                    int rightSpace = 0;
                    if (xmhzi.m_viewXY.m_listYAxes != null)
                    {
                        foreach (AxisY axisY in xmhzi.m_viewXY.m_listYAxes)
                        {
                            bool hasBars = false;
                            // Only Y axes with at least one visible bar series widen the range.
                            foreach (SeriesBaseXY series in xmhzi.m_viewXY.GetSeriesOfAxisY(axisY))
                            {
                                if (series is BarSeries && series.m_bVisible)
                                {
                                    hasBars = true;
                                    break;
                                }
                            }
                            if (hasBars)
                            {
                                if (axisY.xmjoh != null)
                                {
                                    int width = 0;
                                    if (options.m_enumStacking == BarsStacking.None)
                                    {
                                        // Without stacking, the width is daptj plus one bar
                                        // spacing for each gap between daptf entries. With daptj
                                        // 30, three entries and spacing 4 it is 38 px.
                                        width = axisY.xmjoh.daptj + (axisY.xmjoh.daptf.Count - 1) * options.m_iBarSpacing;
                                    }
                                    else
                                    {
                                        width = axisY.xmjoh.daptj;
                                    }
                                    // leftSpace and rightSpace keep the largest widths found
                                    // across the Y axes.
                                    if (width > leftSpace)
                                    {
                                        leftSpace = width;
                                    }
                                }
                                if (axisY.xmjoi != null)
                                {
                                    int width = 0;
                                    if (options.m_enumStacking == BarsStacking.None)
                                    {
                                        width = axisY.xmjoi.daptj + (axisY.xmjoi.daptf.Count - 1) * options.m_iBarSpacing;
                                    }
                                    else
                                    {
                                        width = axisY.xmjoi.daptj;
                                    }
                                    if (width > rightSpace)
                                    {
                                        rightSpace = width;
                                    }
                                }
                                // A temporary axis without a view holds the bar range. The bkiyv
                                // results for leftSpace and rightSpace are subtracted from the
                                // minimum and added to the maximum, and the axis is then disposed.
                                AxisX tempAxis = new AxisX((Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY)null);
                                tempAxis.m_dMinimum = barMinimum;
                                tempAxis.m_dMaximum = barMaximum;
                                barMinimum = barMinimum - xmhzi.m_viewXY.bkiyv(tempAxis, leftSpace, 0, -1, -1.0);
                                barMaximum = barMaximum + xmhzi.m_viewXY.bkiyv(tempAxis, rightSpace, 0, -1, -1.0);
                                tempAxis.Dispose();
                            }
                        }
                    }
                }
                else if (options.m_orientation == BarsOrientation.Horizontal)
                {
                    // Horizontal bars recompute the minimum from scratch.
                    barMinimum = double.MaxValue;
                    // Stacked bars: positive and negative parts are summed per value index across
                    // series, relative to each base level. Values 5, -2 and 3 at index 0 give +8
                    // and -2.
                    if (options.m_enumStacking == BarsStacking.Stack)
                    {
                        int maxValueCount = 0;
                        foreach (BarSeries barSeries in barSeriesList)
                        {
                            int valueCount = barSeries.m_aValues.Length;
                            if (valueCount > maxValueCount)
                            {
                                maxValueCount = valueCount;
                            }
                        }
                        // The sum arrays are sized to the longest series, so shorter series add
                        // nothing at the higher indices.
                        double[] positiveSums = new double[maxValueCount];
                        double[] negativeSums = new double[maxValueCount];
                        foreach (BarSeries barSeries in barSeriesList)
                        {
                            int valueCount = barSeries.m_aValues.Length;
                            for (int i = 0; i < valueCount; i++)
                            {
                                double value = barSeries.m_aValues[i].Value - barSeries.m_dBaseLevel;
                                if (0.0 <= value)
                                {
                                    positiveSums[i] += value;
                                }
                                else
                                {
                                    negativeSums[i] += value;
                                }
                            }
                        }
                        // The extent spans the largest positive stack and the most negative stack.
                        barMaximum = double.MinValue;
                        for (int i = 0; i < maxValueCount; i++)
                        {
                            if (positiveSums[i] > barMaximum)
                            {
                                barMaximum = positiveSums[i];
                            }
                            if (negativeSums[i] < barMinimum)
                            {
                                barMinimum = negativeSums[i];
                            }
                        }
                    }
                    else if (options.m_enumStacking == BarsStacking.StackStretchToSum)
                    {
                        // Stretch-to-sum uses the configured total as the maximum. barMinimum
                        // stays at double.MaxValue, so bars do not lower the minimum.
                        barMaximum = options.m_dStackSum;
                    }
                    else
                    {
                        // Unstacked horizontal bars span from 0 or the lowest base level or value
                        // up to the highest value.
                        barMaximum = 0.0;
                        foreach (BarSeries barSeries in barSeriesList)
                        {
                            int valueCount = barSeries.m_aValues.Length;
                            for (int i = 0; i < valueCount; i++)
                            {
                                double value = barSeries.m_dBaseLevel + barSeries.m_aValues[i].Value;
                                if (value > barMaximum)
                                {
                                    barMaximum = value;
                                }
                                if (value < barMinimum)
                                {
                                    barMinimum = value;
                                }
                                if (barSeries.m_dBaseLevel < barMinimum)
                                {
                                    barMinimum = barSeries.m_dBaseLevel;
                                }
                            }
                        }
                    }
                }
            }

            // Union of all valid series extents. The sentinels remain when nothing was valid.
            double minimum = double.MaxValue;
            double maximum = double.MinValue;
            bool rangeFound = false;
            for (int i = 0; i < seriesCount; i++)
            {
                if (ranges[i].IsValid)
                {
                    if (ranges[i].Maximum > maximum)
                    {
                        maximum = ranges[i].Maximum;
                    }
                    if (ranges[i].Minimum < minimum)
                    {
                        minimum = ranges[i].Minimum;
                    }
                    rangeFound = true;
                }
            }
            // Bar extents extend the union when they reach further.
            if (barsFound)
            {
                if (barMaximum > maximum)
                {
                    maximum = barMaximum;
                }
                if (barMinimum < minimum)
                {
                    minimum = barMinimum;
                }
            }
            // The range changes only when some extent was found. With nothing found the limits
            // stay and scaleChanged stays false.
            if (barsFound || rangeFound)
            {
                // A zero-width result is widened symmetrically by the previous range. All data at
                // 5 with an old range of 10 gives 0..10.
                if (minimum == maximum)
                {
                    double oldRange = Math.Abs(oldMaximum - oldMinimum);
                    minimum -= oldRange / 2.0;
                    maximum += oldRange / 2.0;
                }
                // A leftover sentinel, for example when bars supplied only a maximum, falls back
                // to the current limit on that side.
                if (double.MaxValue == minimum)
                {
                    minimum = m_dMinimum;
                }
                if (double.MinValue == maximum)
                {
                    maximum = m_dMaximum;
                }
                SetRange(minimum, maximum);
            }
            // Change is reported when either end moved by m_cdDIT or more. Written with negations,
            // the test also reports NaN limits as changed.
            if (!(oldMaximum - m_cdDIT < m_dMaximum) || !(m_dMaximum < oldMaximum + m_cdDIT) || !(oldMinimum - m_cdDIT < m_dMinimum) || !(m_dMinimum < oldMinimum + m_cdDIT))
            {
                scaleChanged = true;
            }
        }

        /// <summary>
        /// Drops series data and event markers that have scrolled out of the view.
        /// </summary>
        internal void DropOldData()
        {
            // Without xmhzi nothing is dropped.
            if (xmhzi == null)
            {
                return;
            }
            IList<SeriesBaseXY> seriesList = xmhzi.m_viewXY.GetSeriesOfAxisX(this);
            // The current Minimum is the cut-off. The ScrollPosition callback calls this after
            // moving the window.
            double minimum = m_dMinimum;
            DropOldSeriesData(seriesList, minimum);
            // Chart event markers bound to this axis are dropped only when m_bDropOldEventMarkers
            // is set.
            if (xmhzi.m_viewXY.m_bDropOldEventMarkers)
            {
                int markerCount = xmhzi.m_viewXY.m_listChartEventMarkers != null ? xmhzi.m_viewXY.m_listChartEventMarkers.Count : 0;
                // Walks backwards so RemoveAt does not shift markers that have not been visited
                // yet. Each removed marker is disposed first.
                for (int i = markerCount - 1; i >= 0; i--)
                {
                    ChartEventMarker marker = xmhzi.m_viewXY.m_listChartEventMarkers[i];
                    if ((object)marker.xmiaq == this && marker.m_dXValue < minimum)
                    {
                        xmhzi.m_viewXY.m_listChartEventMarkers[i].Dispose();
                        xmhzi.m_viewXY.m_listChartEventMarkers.RemoveAt(i);
                    }
                }
            }
            if (xmhzi.m_viewXY.m_listBarSeries != null)
            {
                foreach (BarSeries barSeries in xmhzi.m_viewXY.m_listBarSeries)
                {
                    // Bar values are dropped only when old series data may be dropped and bars are
                    // grouped by location.
                    if (xmhzi.m_viewXY.m_bDropOldSeriesData && xmhzi.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
                    {
                        bool drop = true;
                        // In Scrolling mode bars are dropped only once their first location lies
                        // more than a third of the range before Minimum. With window 300..600 that
                        // means before 200.
                        if (m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            drop = false;
                            if (barSeries.m_aValues.Length != 0 && barSeries.m_aValues[0].Location < m_dMinimum - (m_dMaximum - m_dMinimum) / 3.0)
                            {
                                drop = true;
                            }
                        }
                        if (drop)
                        {
                            // The first location is captured before deletion and passed to hfykb
                            // together with the cut-off.
                            double firstLocation = 0.0;
                            if (barSeries.m_aValues.Length != 0)
                            {
                                firstLocation = barSeries.m_aValues[0].Location;
                            }
                            barSeries.DeleteValuesBeforeX(minimum);
                            barSeries.hfykb(firstLocation, minimum);
                        }
                    }
                }
            }
        }

        private void DropOldSeriesData(IList<SeriesBaseXY> seriesList, double minimum)
        {
            // A null or empty list returns early, before the view width is read.
            if (seriesList == null)
            {
                return;
            }
            int count = seriesList.Count;
            if (count <= 0)
            {
                return;
            }
            // Pixel limit for the outdated test: half a view width left of the view, or 1.5 widths
            // for a reversed axis, where old data moves right. A width of 800 gives -400 or 1200.
            float coordLimit = -(float)xmhzi.rdxkc / 2f;
            if (m_bReversed)
            {
                coordLimit = 1.5f * xmhzi.rdxkc;
            }
            // Every series is trimmed first. tsvjy is then called on each in a second pass.
            for (int i = 0; i < count; i++)
            {
                DropOldDataOfSeries(seriesList[i], minimum, coordLimit);
            }
            for (int i = 0; i < count; i++)
            {
                seriesList[i].tsvjy();
            }
        }

        private void DropOldDataOfSeries(SeriesBaseXY series, double xLimit, float coordLimit)
        {
            bool drop = false;
            bool outdated = false;
            // Scrolling mode drops a series only when its first X lies more than
            // m_iScrollModePointsKeepLevel tenths of the range before Minimum. With window
            // 1000..2000 and level 10, that means before 0.
            if (m_enumScrollMode == XAxisScrollMode.Scrolling)
            {
                if (xmhzi.m_viewXY.m_bDropOldSeriesData)
                {
                    if (series is PointLineSeries)
                    {
                        PointLineSeries pointLineSeries = series as PointLineSeries;
                        if (pointLineSeries.xmilq > 0)
                        {
                            // Point-line series test either plain points or points with errors,
                            // depending on m_pointsType.
                            if (pointLineSeries.m_pointsType == PointsType.Points)
                            {
                                if (pointLineSeries.m_points[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * (pointLineSeries.m_iScrollModePointsKeepLevel / 10.0))
                                {
                                    drop = true;
                                    outdated = true;
                                }
                            }
                            else if (pointLineSeries.m_pointsWithErrors[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * (pointLineSeries.m_iScrollModePointsKeepLevel / 10.0))
                            {
                                drop = true;
                                outdated = true;
                            }
                        }
                    }
                    else if (series is SampleDataSeries)
                    {
                        SampleDataSeries sampleSeries = series as SampleDataSeries;
                        if (sampleSeries.m_dFirstSampleTimeStamp < m_dMinimum - (m_dMaximum - m_dMinimum) * (sampleSeries.m_iScrollModePointsKeepLevel / 10.0))
                        {
                            drop = true;
                            outdated = true;
                        }
                    }
                    else if (series is BlockSeriesBase)
                    {
                        BlockSeriesBase blockSeries = series as BlockSeriesBase;
                        PointDouble2D firstPoint;
                        // Block series drop only when rcgxu returns a first point. The drop flag
                        // is tested again inside this condition.
                        if (blockSeries.rcgxu(0, out firstPoint) && xmhzi.m_viewXY.m_bDropOldSeriesData && firstPoint.X < m_dMinimum - (m_dMaximum - m_dMinimum) * (blockSeries.m_iScrollModePointsKeepLevel / 10.0))
                        {
                            drop = true;
                            outdated = true;
                        }
                    }
                    else if (series is HighLowSeriesBase)
                    {
                        HighLowSeriesBase highLowSeries = series as HighLowSeriesBase;
                        if (highLowSeries.xmilq > 0 && highLowSeries.m_points[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * (highLowSeries.m_iScrollModePointsKeepLevel / 10.0))
                        {
                            drop = true;
                            outdated = true;
                        }
                    }
                    else if (series is StockSeries)
                    {
                        StockSeries stockSeries = series as StockSeries;
                        // Stock series use the first entry of xmiyt. The keep level is applied
                        // after the multiplication, which gives the same result.
                        if (0 < stockSeries.xmiyx && stockSeries.xmiyt[0] < m_dMinimum - (m_dMaximum - m_dMinimum) * stockSeries.m_iScrollModePointsKeepLevel / 10.0)
                        {
                            drop = true;
                            outdated = true;
                        }
                    }
                }
                // When old data may not be deleted, a series can still be marked outdated by the
                // pixel position of its first point against coordLimit. jsgbl, ayqgf or velct then
                // receive the X limit.
                if (!outdated && !xmhzi.m_viewXY.m_bDropOldSeriesData)
                {
                    float firstCoord = 0f;
                    bool found = false;
                    if (series is PointLineSeries)
                    {
                        found = ((PointLineSeries)series).jsgbp(this, out firstCoord);
                    }
                    else if (series is SampleDataSeries)
                    {
                        found = ((SampleDataSeries)series).ayqge(this, out firstCoord);
                    }
                    else if (series is BlockSeriesBase)
                    {
                        // Block series have no first-coordinate test, so they are not marked
                        // outdated here.
                        found = false;
                    }
                    else if (series is HighLowSeriesBase)
                    {
                        found = ((HighLowSeriesBase)series).velcs(this, out firstCoord);
                    }
                    if (found)
                    {
                        // Outdated means the first point lies beyond the pixel limit on the side
                        // where old data goes.
                        if (m_bReversed && firstCoord > coordLimit)
                        {
                            outdated = true;
                        }
                        else if (!m_bReversed && firstCoord < coordLimit)
                        {
                            outdated = true;
                        }
                    }
                }
                if (outdated)
                {
                    if (series is PointLineSeries)
                    {
                        ((PointLineSeries)series).jsgbl(this, xLimit);
                    }
                    else if (series is SampleDataSeries)
                    {
                        ((SampleDataSeries)series).ayqgf(this, xLimit);
                    }
                    else if (series is HighLowSeriesBase)
                    {
                        ((HighLowSeriesBase)series).velct(this, xLimit);
                    }
                }
            }
            else if (m_enumScrollMode == XAxisScrollMode.Triggering)
            {
                // Triggering keeps three ranges of history before Minimum.
                drop = false;
                if (series is PointLineSeries)
                {
                    PointLineSeries pointLineSeries = series as PointLineSeries;
                    if (pointLineSeries.xmilq > 0)
                    {
                        if (pointLineSeries.m_pointsType == PointsType.Points)
                        {
                            // With window 100..200 a series drops once its first point lies before
                            // -200.
                            if (pointLineSeries.m_points[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * 3.0)
                            {
                                drop = true;
                            }
                        }
                        else if (pointLineSeries.m_pointsWithErrors[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * 3.0)
                        {
                            drop = true;
                        }
                    }
                }
                else if (series is SampleDataSeries)
                {
                    if ((series as SampleDataSeries).m_dFirstSampleTimeStamp < m_dMinimum - (m_dMaximum - m_dMinimum) * 3.0)
                    {
                        drop = true;
                    }
                }
                else if (series is BlockSeriesBase)
                {
                    if ((series as BlockSeriesBase).rcgyi(0) < m_dMinimum - (m_dMaximum - m_dMinimum) * 3.0)
                    {
                        drop = true;
                    }
                }
                else if (series is HighLowSeriesBase)
                {
                    HighLowSeriesBase highLowSeries = series as HighLowSeriesBase;
                    if (highLowSeries.xmilq > 0 && highLowSeries.m_points[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * 3.0)
                    {
                        drop = true;
                    }
                }
                // When dropping, the cut-off moves to the start of the kept history instead of
                // Minimum.
                if (drop)
                {
                    xLimit = m_dMinimum - (m_dMaximum - m_dMinimum) * 3.0;
                }
            }
            else
            {
                // In the other modes, such as None, Stepping and Sweeping, a drop is attempted on
                // every call. Deletion is still governed by m_bDropOldSeriesData below.
                drop = true;
            }
            if (drop)
            {
                // Each type records its first X before deleting and reports it, with the cut-off,
                // to its own follow-up method.
                if (xmhzi.m_viewXY.m_bDropOldSeriesData)
                {
                    if (series is PointLineSeries)
                    {
                        PointLineSeries pointLineSeries = (PointLineSeries)series;
                        double firstX = 0.0;
                        if (pointLineSeries.m_points.Length != 0)
                        {
                            firstX = pointLineSeries.m_points[0].X;
                        }
                        pointLineSeries.DeletePointsBeforeX(xLimit);
                        pointLineSeries.jsgbk(firstX, xLimit);
                    }
                    else if (series is SampleDataSeries)
                    {
                        SampleDataSeries sampleSeries = series as SampleDataSeries;
                        double firstX = sampleSeries.m_dFirstSampleTimeStamp;
                        sampleSeries.DeleteSamplesBeforeX(xLimit, false);
                        sampleSeries.ayqgg(firstX, xLimit);
                    }
                    else if (series is SampleDataBlockSeries)
                    {
                        SampleDataBlockSeries blockSeries = series as SampleDataBlockSeries;
                        double firstX = blockSeries.m_dFirstSampleTimeStamp;
                        blockSeries.DeleteSamplesBeforeX(xLimit, false);
                        blockSeries.ocpov(firstX, xLimit);
                    }
                    else if (series is LiteLineSeries)
                    {
                        LiteLineSeries liteSeries = series as LiteLineSeries;
                        double firstX = liteSeries.rcgyi(0);
                        liteSeries.DeletePointsBeforeX(xLimit, false);
                        liteSeries.rcgxq(firstX, xLimit);
                    }
                    else if (series is HighLowSeriesBase)
                    {
                        HighLowSeriesBase highLowSeries = series as HighLowSeriesBase;
                        double firstX = 0.0;
                        if (highLowSeries.m_points.Length != 0)
                        {
                            firstX = highLowSeries.m_points[0].X;
                        }
                        highLowSeries.DeletePointsBeforeX(xLimit);
                        highLowSeries.velda(firstX, xLimit);
                    }
                    else if (series is StockSeries)
                    {
                        StockSeries stockSeries = series as StockSeries;
                        double firstX = 0.0;
                        if (stockSeries.m_aDataPoints != null && stockSeries.m_aDataPoints.Length != 0)
                        {
                            // Stock dates are converted to axis values with DateTimeToAxisValue
                            // before being reported.
                            firstX = DateTimeToAxisValue(stockSeries.m_aDataPoints[0].Date);
                        }
                        stockSeries.DeletePointsBeforeX(xLimit, this, true);
                        stockSeries.qftrq(firstX, xLimit);
                    }
                }
                // Series event markers are dropped only when the view allows dropping markers.
                if (xmhzi.m_viewXY.m_bDropOldEventMarkers)
                {
                    IList<SeriesEventMarker> markers = null;
                    // The types listed with null keep their markers. Only sample block, stock and
                    // point-line types supply a marker list.
                    if (series is Band)
                    {
                        markers = null;
                    }
                    else if (series is ConstantLine)
                    {
                        markers = null;
                    }
                    else if (series is IntensityGridSeries)
                    {
                        markers = null;
                    }
                    else if (series is IntensityMeshSeries)
                    {
                        markers = null;
                    }
                    else if (series is LineCollection)
                    {
                        markers = null;
                    }
                    else if (series is PolygonSeries)
                    {
                        markers = null;
                    }
                    else if (series is SampleDataBlockSeries)
                    {
                        markers = (series as SampleDataBlockSeries).m_listSeriesEventMarkers;
                    }
                    else if (series is StockSeries)
                    {
                        markers = (series as StockSeries).m_listSeriesEventMarkers;
                    }
                    else if (series is PointLineSeriesBase)
                    {
                        markers = (series as PointLineSeriesBase).m_listSeriesEventMarkers;
                    }
                    // Backward walk so RemoveAt keeps the unvisited indices valid. Each marker is
                    // removed before it is disposed, and markers before the cut-off are the ones
                    // removed.
                    for (int i = (markers != null ? markers.Count : 0) - 1; i >= 0; i--)
                    {
                        if (markers[i].m_dXValue < xLimit)
                        {
                            SeriesEventMarker marker = markers[i];
                            markers.RemoveAt(i);
                            ((IDisposable)marker).Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calculates the axis size perpendicular to the axis, including labels, ticks and titles.
        /// </summary>
        internal float CalculateAxisSize(AxisLayout layout, int axisIndex, double minimum, double maximum, LightningChart.yvqdy measureText, int lengthInPixels, bool recalculateLabels = false)
        {
            // The cached thickness is returned while it is 0 or more. Callers set m_fAxisSize to
            // -1 to force a new measurement.
            if (0f <= m_fAxisSize)
            {
                return m_fAxisSize;
            }
            // Attaches the label font reference to this axis when it has no owner yet, before
            // m_labelsFont is read.
            if (m_labelsFontRef.xmhzh == null)
            {
                m_labelsFontRef.yspxo(this);
            }
            SharedFont font = m_labelsFont;
            float labelsSize = 0f;
            if (m_bLabelsVisible)
            {
                // Labels are measured when xmjmc is not positive, no widths are stored, or
                // recalculation is forced. Only a forced recalculation clears the stored widths;
                // other cases append to them.
                if ((xmjmc <= 0f || m_listLabelWidths.Count < 1) || recalculateLabels)
                {
                    if (recalculateLabels)
                    {
                        m_listLabelWidths.Clear();
                    }
                    // Tick values of segment 0 for the given range. The labels measured are those
                    // ticks.
                    double[] tickValues = CalculateTickValues(minimum, maximum, 0, lengthInPixels);
                    if (tickValues != null)
                    {
                        int count = tickValues.Length;
                        for (int i = 0; i < count; i++)
                        {
                            double value = tickValues[i];
                            string text = dcffe(value);
                            // An empty dcffe text falls back to FormatAxisValue with the time and
                            // number formats of segment 0.
                            if (text == null || text.Length == 0)
                            {
                                text = FormatAxisValue(value, m_calculation.ywtpm.uelrn, m_calculation.ywtpm.uelrm, true);
                            }
                            m_listLabelWidths.Add(MeasureLabelWidth(text, measureText, font));
                        }
                        // End-point labels are measured too. The minimum is inserted at the front
                        // and the maximum added at the end, so the widths follow the axis order.
                        if (m_bEndPointLabelsVisible)
                        {
                            string text = dcffe(minimum);
                            if (string.IsNullOrEmpty(text))
                            {
                                string format = dcfff(minimum);
                                text = FormatAxisValue(minimum, m_calculation.ywtpm.uelrn, format, true);
                            }
                            m_listLabelWidths.Insert(0, MeasureLabelWidth(text, measureText, font));
                            text = dcffe(maximum);
                            if (string.IsNullOrEmpty(text))
                            {
                                string format = dcfff(maximum);
                                text = FormatAxisValue(maximum, m_calculation.ywtpm.uelrn, format, true);
                            }
                            m_listLabelWidths.Add(MeasureLabelWidth(text, measureText, font));
                        }
                    }
                    else
                    {
                        // Without ticks the cross extent is 0, so no label band is reserved.
                        xmjmc = 0f;
                    }
                }
                labelsSize = xmjmc;
                // Custom ticks add the extra size dcffi reports.
                if (m_bCustomTicksEnabled)
                {
                    labelsSize += dcffi();
                }
            }
            if (m_title != null && m_title.m_bVisible)
            {
                // Title height is measured once and cached in xmiop. Five times the base-10
                // logarithm of the font size is added as padding, so size 10 adds 5.
                if (m_title.xmiop < 0f)
                {
                    m_title.xmiop = AxisBase.dcffj(m_title.m_strTitleText, m_title.xmhzl, m_title.m_dAngle, measureText).Height;
                    m_title.xmioq = (float)Math.Log((double)m_title.xmhzl.Size, 10.0) * 5f;
                    m_title.xmiop += m_title.xmioq;
                }
                m_fTitleSize = m_title.xmiop;
            }
            else
            {
                m_fTitleSize = 0f;
            }
            if (m_units != null && m_units.m_bVisible)
            {
                if (m_units.xmiop < 0f)
                {
                    // Units height is cached the same way, without padding.
                    m_units.xmiop = AxisBase.dcffj(m_units.m_strTitleText, m_units.xmhzl, m_units.m_dAngle, measureText).Height;
                }
                m_fUnitsSize = m_units.xmiop;
            }
            else
            {
                m_fUnitsSize = 0f;
            }
            int majorTickLength = 0;
            if (m_majorTickStyle != null && m_majorTickStyle.m_bVisible)
            {
                // Far ticks count at full length, Center ticks at half with integer division (7
                // gives 3), and other alignments add nothing.
                if (m_majorTickStyle.Alignment == Alignment.Far)
                {
                    majorTickLength = m_majorTickStyle.m_iLineLength;
                }
                else if (m_majorTickStyle.Alignment == Alignment.Center)
                {
                    majorTickLength = m_majorTickStyle.m_iLineLength / 2;
                }
                else
                {
                    majorTickLength = 0;
                }
            }
            int minorTickLength = 0;
            if (m_minorTickStyle != null && m_minorTickStyle.m_bVisible)
            {
                if (m_minorTickStyle.Alignment == Alignment.Far)
                {
                    minorTickLength = m_minorTickStyle.m_iLineLength;
                }
                else if (m_minorTickStyle.Alignment == Alignment.Center)
                {
                    minorTickLength = m_minorTickStyle.m_iLineLength / 2;
                }
                else
                {
                    minorTickLength = 0;
                }
            }
            // Longest tick part, plus the label gap and label extent when labels have size. Tick
            // 6, gap 3 and labels 14 give 23.
            double size = Math.Max(majorTickLength, minorTickLength);
            if (0f < labelsSize)
            {
                size += m_dLabelTickGap + labelsSize;
            }
            // With manual title placement and auto placement Off, the larger of the title and
            // units heights is added. With auto placement on, the title's alignment and the axis
            // position decide.
            if (layout != null && !layout.m_bXAxisTitleAutoplacement)
            {
                float titleSize = Math.Max(m_fTitleSize, m_fUnitsSize);
                if (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.Off)
                {
                    size += titleSize;
                }
                else if (m_title != null)
                {
                    // onTop is true for AllTop, for even indices under TopThenBottom and for odd
                    // indices under BottomThenTop.
                    bool onTop = layout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllTop
                        || (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.TopThenBottom && axisIndex % 2 == 0)
                        || (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.BottomThenTop && axisIndex % 2 == 1);
                    if (onTop)
                    {
                        // outermost marks index 0 for AllTop or AllBottom, and the first axis on
                        // the top side for the alternating modes.
                        bool outermost = (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllTop || layout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllBottom) && axisIndex == 0 || (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.TopThenBottom && axisIndex == 0 || layout.m_XAxisAutoPlacement == XAxisAutoPlacement.BottomThenTop && axisIndex == 1);
                        if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                        {
                            // A top-aligned title on a top axis needs at least its distance plus
                            // its height.
                            size = Math.Max(size, (double)(m_title.m_iDistanceFromAxis + m_title.xmiop));
                        }
                        else if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Center)
                        {
                            if (outermost)
                            {
                                // Centered titles reserve tick, gap and half the title height on
                                // the outermost axis, and the full height otherwise.
                                size = Math.Max(size, majorTickLength + m_dLabelTickGap + m_title.xmiop / 2f);
                            }
                            else
                            {
                                size = Math.Max(size, majorTickLength + m_dLabelTickGap + m_title.xmiop);
                            }
                        }
                        else if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom && !outermost)
                        {
                            size = Math.Max(size, (double)(m_title.m_iDistanceFromAxis + m_title.xmiop));
                        }
                    }
                    else
                    {
                        // On the bottom side the outermost axis is index 0 for BottomThenTop and
                        // index 1 for TopThenBottom.
                        bool outermost = (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllTop || layout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllBottom) && axisIndex == 0 || (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.BottomThenTop && axisIndex == 0 || layout.m_XAxisAutoPlacement == XAxisAutoPlacement.TopThenBottom && axisIndex == 1);
                        if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                        {
                            if (!outermost)
                            {
                                size = Math.Max(size, (double)(m_title.m_iDistanceFromAxis + m_title.xmiop));
                            }
                        }
                        else if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Center)
                        {
                            if (outermost)
                            {
                                size = Math.Max(size, majorTickLength + m_dLabelTickGap + m_title.xmiop / 2f);
                            }
                            else
                            {
                                size = Math.Max(size, majorTickLength + m_dLabelTickGap + m_title.xmiop);
                            }
                        }
                        else if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
                        {
                            // A bottom-aligned title on a bottom axis always reserves its distance
                            // plus its height.
                            size = Math.Max(size, (double)(m_title.m_iDistanceFromAxis + m_title.xmiop));
                        }
                    }
                }
            }
            else
            {
                // Without a layout, or with title auto placement, the larger of the title and
                // units heights is added.
                size += Math.Max(m_fTitleSize, m_fUnitsSize);
            }
            // The larger of the axis line thickness and the nib height is added. Thickness 2, nib
            // 3 and size 23 give 26, which is cached.
            double thickness = (float)m_dAxisThickness;
            thickness = Math.Max(thickness, m_scaleNib.m_size.m_dHeight);
            thickness += size;
            m_fAxisSize = (float)thickness;
            return m_fAxisSize;
        }

        /// <summary>
        /// Calculates the horizontal extent of a rotated label.
        /// </summary>
        internal static float CalculateRotatedLabelWidth(string text, SharedFont font, double angle, LightningChart.yvqdy measureText)
        {
            // A null measureText leaves the rectangle empty.
            RectangleRD rect = RectangleRD.Empty;
            if (measureText != null)
            {
                rect = measureText(text, font);
            }
            float height = rect.Height;
            float width = rect.Width;
            // Folds any angle into 0..360. -30 becomes 330.
            double normalizedAngle = angle % 360.0;
            if (normalizedAngle < 0.0)
            {
                normalizedAngle += 360.0;
            }
            // Angles in the second and fourth quarters swap width and height, and every quarter is
            // shifted down to 0..90. 330 becomes 60 with the sides swapped.
            if (!(normalizedAngle <= 90.0))
            {
                if (normalizedAngle <= 180.0)
                {
                    float swap = height;
                    height = width;
                    width = swap;
                    normalizedAngle -= 90.0;
                }
                else if (normalizedAngle <= 270.0)
                {
                    normalizedAngle -= 180.0;
                }
                else
                {
                    float swap = height;
                    height = width;
                    width = swap;
                    normalizedAngle -= 270.0;
                }
            }
            normalizedAngle = MathRoutines.DegreesAsRadians(normalizedAngle);
            double sin = Math.Sin(normalizedAngle);
            double cos = Math.Cos(normalizedAngle);
            // Horizontal extent of the rotated box, rounded up. A 40 by 10 label at 30 degrees
            // gives 34.64 + 5 = 39.64, so 40.
            return (float)Math.Ceiling(width * cos + height * sin);
        }

        /// <summary>
        /// Calculates the tick values and label formats of the given segment.
        /// </summary>
        internal double[] CalculateTickValues(double minimum, double maximum, int segmentIndex, int lengthInPixels)
        {
            bool logarithmic = m_scaleType == ScaleType.Logarithmic;
            double[] ticks = null;
            // Refreshes the label-length estimate first, because CalculateAutoDivisionInterval
            // divides by xmjln.
            xmjln = EstimateLabelLength(xmhzi.rdxpe);
            ryecq calc = null;
            // Segment 0 writes into ywtpm. Any other index writes into ywtpn.
            if (segmentIndex == 0)
            {
                calc = m_calculation.ywtpm;
            }
            else
            {
                calc = m_calculation.ywtpn;
            }
            // Formats are reset to the configured strings before automatic formatting may replace
            // them.
            calc.uelrm = m_strLabelsNumberFormat;
            calc.uelrn = m_strLabelsTimeFormat;
            // Automatic spacing applies only to linear scales without custom ticks.
            if (m_bAutoDivSpacing && !logarithmic && !m_bCustomTicksEnabled)
            {
                ticks = CalculateDivisions(lengthInPixels, segmentIndex, out calc.uelrl, minimum, maximum);
                // The format from CalculateDivisions replaces the time or number format, depending
                // on the value type.
                if (m_bAutoFormatLabels)
                {
                    if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
                    {
                        calc.uelrn = calc.uelrl;
                    }
                    else
                    {
                        calc.uelrm = calc.uelrl;
                    }
                }
                else
                {
                    calc.uelrm = m_strLabelsNumberFormat;
                    calc.uelrn = m_strLabelsTimeFormat;
                }
            }
            else
            {
                // Custom tick values within [minimum, maximum] are collected in sorted order and
                // the array is trimmed. None in range leaves ticks null.
                if (m_bCustomTicksEnabled && 0 < xmjlw.Count)
                {
                    CustomAxisTickCollection customTicks = m_listSortedCustomTicks;
                    int count = customTicks.Count;
                    double[] values = new double[count];
                    int valueCount = 0;
                    for (int i = 0; i < count; i++)
                    {
                        double value = customTicks[i].m_dValue;
                        if (minimum <= value && value <= maximum)
                        {
                            values[valueCount++] = value;
                        }
                    }
                    if (0 < valueCount)
                    {
                        if (valueCount != count)
                        {
                            Array.Resize<double>(ref values, valueCount);
                        }
                        ticks = values;
                    }
                }
                else if (logarithmic)
                {
                    // Logarithmic axes take their ticks from dcfes.
                    ticks = dcfes();
                }
                else
                {
                    // Linear axes without automatic spacing take their ticks from dcfer.
                    ticks = dcfer(minimum, maximum, lengthInPixels);
                }
                if (m_bAutoFormatLabels)
                {
                    if (m_scaleType == ScaleType.Logarithmic)
                    {
                        if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
                        {
                            // Logarithmic formats come from dcfey.
                            calc.uelrn = dcfey();
                        }
                        else
                        {
                            calc.uelrm = dcfey();
                        }
                    }
                    else
                    {
                        // The average step between ticks is used, with at least two ticks assumed.
                        // Range 0..100 with 6 ticks gives 20, which dcfew turns into a format in
                        // calc.uelrl.
                        int tickCount = 2;
                        if (ticks != null)
                        {
                            tickCount = ticks.Length;
                        }
                        if (tickCount < 2)
                        {
                            tickCount = 2;
                        }
                        double magnitude = 0.0;
                        dcfew((maximum - minimum) / (tickCount - 1), ref calc.uelrl, ref magnitude, double.NaN);
                        if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
                        {
                            calc.uelrn = calc.uelrl;
                        }
                        else
                        {
                            calc.uelrm = calc.uelrl;
                        }
                    }
                }
            }
            return ticks;
        }

        /// <summary>
        /// Stores the start state of a two-point zoom.
        /// </summary>
        internal void StartTouchZoom(PointFloat point1, PointFloat point2)
        {
            // Only when zooming is enabled: kqjws runs, xmjps records whether the second touch is
            // nearer the coordinate of xmjpp, and xmjpt and xmjpu store the values under each
            // touch.
            if (m_bZoomingEnabled)
            {
                kqjws();
                // With enabled breaks, the touch values come from the break-aware
                // CoordToValueWithBreaks.
                if (HasEnabledScaleBreaks())
                {
                    float coord = ValueToCoordInternal(xmjpp, true, null);
                    xmjps = Math.Abs(coord - point2.X) < Math.Abs(coord - point1.X);
                    xmjpt = CoordToValueWithBreaks((int)point1.X);
                    xmjpu = CoordToValueWithBreaks((int)point2.X);
                    return;
                }
                float coord2 = ValueToCoordInternal(xmjpp, false, null);
                xmjps = Math.Abs(coord2 - point2.X) < Math.Abs(coord2 - point1.X);
                // Without breaks, the physical-pixel conversion is used, without range validation,
                // so touches outside the plot still get values.
                CoordToValuePhysical((int)point1.X, out xmjpt, false);
                CoordToValuePhysical((int)point2.X, out xmjpu, false);
            }
        }

        /// <summary>
        /// Calculates the new range of a two-point zoom.
        /// </summary>
        internal void UpdateTouchZoom(PointFloat start1, PointFloat start2, PointFloat current1, PointFloat current2)
        {
            // Recomputes xmjmd and xmjme from the start and current touch pairs. It does nothing
            // when zooming is disabled.
            if (m_bZoomingEnabled)
            {
                Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY view = (object)xmhzh as Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY;
                double range;
                if (m_scaleType == ScaleType.Linear)
                {
                    // Start range, taken in logarithms of m_dLogBase for logarithmic axes.
                    range = xmjpq - xmjpp;
                }
                else
                {
                    range = Math.Log(xmjpq, m_dLogBase) - Math.Log(xmjpp, m_dLogBase);
                }
                double startDistance = Math.Abs(start1.X - start2.X);
                double currentDistance = Math.Abs(current1.X - current2.X);
                // Distances below one pixel count as one, which keeps the ratio finite.
                if (startDistance < 1.0)
                {
                    startDistance = 1.0;
                }
                if (currentDistance < 1.0)
                {
                    currentDistance = 1.0;
                }
                // The range shrinks as fingers spread. Moving from 100 to 200 px apart halves it.
                double newRange = range * (startDistance / currentDistance);
                // Plot width less both margins and two pixels.
                double graphWidth = xmhzi.rdxkc - view.m_iMarginRight - view.m_iMarginLeft - 2.0;
                if (m_scaleType == ScaleType.Linear)
                {
                    double pixelsPerValue = graphWidth / newRange;
                    if (m_bReversed)
                    {
                        double rightEdge = xmhzi.rdxkc - view.m_iMarginRight - 1.0;
                        if (xmjps)
                        {
                            // Reversed: solves for the minimum so the anchored value stays under
                            // its finger, measured from the right edge.
                            xmjmd = (current2.X - rightEdge + pixelsPerValue * xmjpu) / pixelsPerValue;
                        }
                        else
                        {
                            xmjmd = (current1.X - rightEdge + pixelsPerValue * xmjpt) / pixelsPerValue;
                        }
                    }
                    else
                    {
                        double leftEdge = view.m_iMarginLeft + 1.0;
                        if (xmjps)
                        {
                            // The anchor value stays under its finger: min = (leftEdge + ppv·value
                            // - x) / ppv. With left edge 51, ppv 2 and value 100 at x 151 this
                            // gives 50.
                            xmjmd = (leftEdge + pixelsPerValue * xmjpu - current2.X) / pixelsPerValue;
                        }
                        else
                        {
                            xmjmd = (leftEdge + pixelsPerValue * xmjpt - current1.X) / pixelsPerValue;
                        }
                    }
                    // The maximum follows as the minimum plus the new range.
                    xmjme = xmjmd + newRange;
                }
                else
                {
                    double logMinimum;
                    if (m_bReversed)
                    {
                        double rightEdge = xmhzi.rdxkc - view.m_iMarginRight - 1.0;
                        if (xmjps)
                        {
                            // Logarithmic anchoring uses the same relation in logarithmic units.
                            logMinimum = newRange * (current2.X - rightEdge + graphWidth * Math.Log(xmjpu, m_dLogBase) / newRange) / graphWidth;
                        }
                        else
                        {
                            logMinimum = newRange * (current1.X - rightEdge + graphWidth * Math.Log(xmjpt, m_dLogBase) / newRange) / graphWidth;
                        }
                    }
                    else
                    {
                        double leftEdge = view.m_iMarginLeft + 1.0;
                        if (xmjps)
                        {
                            logMinimum = newRange * (current2.X - leftEdge - graphWidth * Math.Log(xmjpu, m_dLogBase) / newRange) / -graphWidth;
                        }
                        else
                        {
                            logMinimum = newRange * (current1.X - leftEdge - graphWidth * Math.Log(xmjpt, m_dLogBase) / newRange) / -graphWidth;
                        }
                    }
                    // Logarithmic limits are turned back into axis values with Math.Pow.
                    xmjmd = Math.Pow(m_dLogBase, logMinimum);
                    // The log maximum is measured from the new log minimum just computed.
                    xmjme = Math.Pow(m_dLogBase, logMinimum + newRange);
                }
                // A limit pair that is not increasing is widened to cdMinRange. If the two are
                // still equal after that, AxisBase.dcfec adjusts both.
                if (xmjme <= xmjmd)
                {
                    xmjme = xmjmd + cdMinRange;
                }
                if (xmjme == xmjmd)
                {
                    AxisBase.dcfec(ref xmjmd, ref xmjme, true);
                }
            }
        }

        /// <summary>
        /// Collects the values, lengths and colors of the visible custom ticks or grid lines.
        /// </summary>
        internal double[] GetCustomTickValues(double minimum, double maximum, ref bool[] visible, ref double[] lengths, ref int[] colors, bool unused, bool ticks, ref double maxLength)
        {
            double[] result = null;
            // Returns null, with the ref arrays untouched, when custom ticks are disabled.
            if (m_bCustomTicksEnabled)
            {
                colors = null;
                double value;
                int valueCount = 0;
                int colorIndex = 0;
                // ticks selects custom ticks with Tick or TickAndGrid style. Otherwise custom
                // grids with Grid or TickAndGrid style are used.
                if (ticks)
                {
                    CustomAxisTickCollection customTicks = m_listSortedCustomTicks;
                    int count = customTicks.Count;
                    double[] values = new double[count];
                    visible = new bool[count];
                    lengths = new double[count];
                    // Colors are stored twice per tick, one pair per tick value.
                    colors = new int[count * 2];
                    for (int i = 0; i < count; i++)
                    {
                        visible[i] = customTicks[i].m_bVisible;
                        if (visible[i])
                        {
                            if (customTicks[i].m_style == CustomTickStyle.TickAndGrid || customTicks[i].m_style == CustomTickStyle.Tick)
                            {
                                // lengths and maxLength are written for every visible tick-styled
                                // entry, but valueCount advances only for values in range, so the
                                // next entry reuses that slot.
                                lengths[valueCount] = customTicks[i].m_iLength;
                                maxLength = Math.Max(lengths[valueCount], maxLength);
                                value = customTicks[i].m_dValue;
                                if (minimum <= value && value <= maximum)
                                {
                                    values[valueCount++] = value;
                                    colors[colorIndex] = customTicks[i].xmhzk.ToArgb();
                                    colors[colorIndex + 1] = colors[colorIndex];
                                    colorIndex += 2;
                                }
                            }
                        }
                    }
                    // Values, lengths and colors are trimmed to the in-range count. visible keeps
                    // one entry per collection item.
                    if (valueCount != count)
                    {
                        Array.Resize<double>(ref values, valueCount);
                        Array.Resize<double>(ref lengths, valueCount);
                        Array.Resize<int>(ref colors, valueCount * 2);
                    }
                    result = values;
                }
                else
                {
                    CustomAxisTickCollection customGrids = m_listSortedCustomGrids;
                    int count = customGrids.Count;
                    lengths = new double[count];
                    double[] values = new double[count];
                    visible = new bool[count];
                    colors = new int[count];
                    for (int i = 0; i < count; i++)
                    {
                        visible[i] = customGrids[i].m_bVisible;
                        if (visible[i])
                        {
                            if (customGrids[i].m_style == CustomTickStyle.TickAndGrid || customGrids[i].m_style == CustomTickStyle.Grid)
                            {
                                // Grid colors are stored one per line, at the index of the value
                                // count.
                                colors[valueCount] = customGrids[i].xmhzk.ToArgb();
                                value = customGrids[i].m_dValue;
                                if (minimum <= value && value <= maximum)
                                {
                                    values[valueCount++] = value;
                                }
                            }
                        }
                    }
                    // Grid values and colors are trimmed to the in-range count.
                    if (valueCount != count)
                    {
                        Array.Resize<double>(ref values, valueCount);
                        Array.Resize<int>(ref colors, valueCount);
                    }
                    result = values;
                }
            }
            return result;
        }

        /// <summary>
        /// Creates the vertex colors of the grid lines, according to the line pattern.
        /// </summary>
        internal int[] CreateGridLineColors(PointFloat[] points, int[] colors, bool[] visible, Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY view, int height, int width, GridOptions gridOptions)
        {
            int[] result = null;
            // A null point array or a non-positive size gives null.
            if (points == null || width <= 0 || height <= 0)
            {
                return null;
            }
            int pointCount = points.Length;
            int index = 0;
            float top = view.m_iMarginTop;
            // Vertical extent of the plot between the top and bottom margins, over which the
            // pattern repeats.
            float bottom = height - view.m_iMarginBottom;
            int partCount = 1;
            int patternLength = 5;
            int repeatCount = 1;
            // Dash uses a base length of 5 times the pattern scale and repeats over the plot
            // height. A 400 px plot at scale 2 gives 40 repeats.
            if (gridOptions.m_enumPattern == LinePattern.Dash)
            {
                partCount = 1;
                patternLength *= gridOptions.m_iPatternScale;
                repeatCount = (int)Math.Ceiling((double)((bottom - top) / patternLength));
            }
            else if (gridOptions.m_enumPattern == LinePattern.Dot)
            {
                partCount = 1;
                // Dot uses a base length of 4 times the scale.
                patternLength = 4;
                patternLength *= gridOptions.m_iPatternScale;
                repeatCount = (int)Math.Ceiling((double)((bottom - top) / patternLength));
            }
            else if (gridOptions.m_enumPattern == LinePattern.DashDot)
            {
                // DashDot has two parts per pattern with a base length of 5.
                partCount = 2;
                patternLength *= gridOptions.m_iPatternScale;
                repeatCount = (int)Math.Ceiling((double)((bottom - top) / patternLength));
            }
            else if (gridOptions.m_enumPattern == LinePattern.SmallDot)
            {
                partCount = 1;
                // SmallDot uses a base length of 2 times the scale.
                patternLength = 2;
                patternLength *= gridOptions.m_iPatternScale;
                repeatCount = (int)Math.Ceiling((double)((bottom - top) / patternLength));
            }
            else
            {
                // A solid line is one segment per line.
                partCount = 1;
                repeatCount = 1;
            }
            int segmentCount = repeatCount * partCount;
            // Two points make one line.
            int lineCount = pointCount / 2;
            if (lineCount != 0 && lineCount * segmentCount * 2 > 0)
            {
                // Each line gets segmentCount · 2 color entries, one per vertex. Dash over 400 px
                // at scale 2 gives 80 entries per line.
                result = new int[lineCount * segmentCount * 2];
                int color = 0;
                // Lines past the end of colors keep the value 0.
                for (int line = 0; line < lineCount && line < colors.Length; line++)
                {
                    color = colors[line];
                    for (int i = 0; i < segmentCount * 2; i++)
                    {
                        result[index] = color;
                        index++;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Calculates the axis segments, their bounds and tick values.
        /// </summary>
        internal void CalculateSegments(int width, int height, int marginLeft, int marginTop, int marginRight, int marginBottom)
        {
            if (m_calculation == null)
            {
                m_calculation = new ryecp();
            }
            // Clears the previous layout before anything else, so an early return leaves no stale
            // segments.
            m_calculation.nkean();
            m_listSegmentRects.Clear();
            m_listLabelWidths.Clear();
            m_iSegmentState1 = -1;
            double range = m_dMaximum - m_dMinimum;
            // A non-positive range leaves the layout empty with state -1.
            if (range <= 0.0)
            {
                return;
            }
            int segmentCount = 1;
            m_iSegmentState1 = 0;
            // Without breaks, or while any scrolling mode is active, a single segment covers the
            // plot. Sweeping adds a second once the position passes Maximum less the SweepingGap
            // share; with 0..100 and 5 percent that means past 95.
            if (m_listScaleBreaks == null || m_listScaleBreaks.Count < 1 || m_enumScrollMode != XAxisScrollMode.None)
            {
                if (m_enumScrollMode == XAxisScrollMode.Sweeping)
                {
                    double gap = m_dSweepingGapPercents * range / 100.0;
                    if (m_dScrollPos > m_dMaximum - gap)
                    {
                        segmentCount = 2;
                    }
                }
                m_calculation.ywtpk.Clear();
                ryecr segment = new ryecr();
                segment.cunxb = m_dMinimum;
                segment.cunxc = m_dMaximum;
                // The segment rectangle spans the plot between the margins.
                segment.cunxg = new RectangleRD((float)marginLeft, (float)marginTop, (float)(width - marginLeft - marginRight), (float)(height - marginTop - marginBottom));
                // Both ends are also stored through dcfeu for the logarithmic mapping.
                segment.cunxd = dcfeu(segment.cunxb);
                segment.cunxe = dcfeu(segment.cunxc);
                m_calculation.ywtpk.Add(segment);
                m_listSegmentRects.Add(segment.cunxg);
                m_calculation.ywtpm.uelrm = m_strLabelsNumberFormat;
                m_calculation.ywtpm.uelrn = m_strLabelsTimeFormat;
                // Ticks of the main segment are computed over its pixel width.
                segment.cunxi = CalculateTickValues(m_dMinimum, m_dMaximum, 0, (int)segment.cunxg.Width);
                // The thickness is measured with a forced label recalculation. The index in the
                // view's X-axis list decides top or bottom placement.
                CalculateAxisSize(xmhzi.m_viewXY.m_axisLayout, xmhzi.m_viewXY.m_listXAxes.IndexOf(this), segment.cunxb, segment.cunxc, xmhzi.rdxnq, (int)segment.cunxg.Width, true);
                // Pixels per value over the whole plot. Width 600, margins 50 and range 1000 give
                // 499 / 1000 = 0.499.
                m_calculation.ywtpm.uelrp = (width - 1 - marginLeft - marginRight) / range;
                if (segmentCount == 2)
                {
                    // The second segment uses the same pixel rectangle and shows the next page,
                    // Minimum + range to Maximum + range.
                    ryecr second = new ryecr();
                    second.cunxb = m_dMinimum + range;
                    second.cunxc = m_dMaximum + range;
                    second.cunxg = segment.cunxg;
                    second.cunxd = dcfeu(second.cunxb);
                    second.cunxe = dcfeu(second.cunxc);
                    second.cunxh = true;
                    m_calculation.ywtpl.Add(second);
                    m_listSegmentRects.Add(segment.cunxg);
                    second.cunxi = CalculateTickValues(second.cunxb, second.cunxc, 1, (int)second.cunxg.Width);
                    // Resets both size caches, then measures again with the main segment's range
                    // without forcing a label recalculation.
                    m_fAxisSize = -1f;
                    xmjmc = -1f;
                    CalculateAxisSize(xmhzi.m_viewXY.m_axisLayout, xmhzi.m_viewXY.m_listXAxes.IndexOf(this), segment.cunxb, segment.cunxc, xmhzi.rdxnq, (int)segment.cunxg.Width, false);
                    // The second segment's settings copy the main segment's formats and scale.
                    m_calculation.ywtpn.uelrm = m_calculation.ywtpm.uelrm;
                    m_calculation.ywtpn.uelrn = m_calculation.ywtpm.uelrn;
                    m_calculation.ywtpn.uelrp = m_calculation.ywtpm.uelrp;
                }
                else
                {
                    // cunxh marks the final segment in the list, as SplitRangeBySegments also
                    // does.
                    segment.cunxh = true;
                }
                // These references are kept for IsValueInMainSegment.
                m_mainCalculationSettings = m_calculation.ywtpm;
                m_mainSegment = segment;
                return;
            }
            if (m_listScaleBreaks != null)
            {
                // Each working break is attached to this axis before the split.
                foreach (ScaleBreak scaleBreak in m_listScaleBreaks)
                {
                    if (scaleBreak != null)
                    {
                        scaleBreak.yspxo(this);
                    }
                }
            }
            List<ScaleBreak> activeBreaks;
            double valueRange;
            double gapSize;
            // Splits the range at the active breaks into value segments and sums their value range
            // and gap pixels.
            m_calculation.ywtpk = SplitRangeBySegments(m_dMinimum, m_dMaximum, out activeBreaks, out valueRange, out gapSize);
            if (m_calculation.ywtpk == null || m_calculation.ywtpk.Count < 1)
            {
                // Break copies from GetActiveScaleBreaks are passed to jdpbf on each return.
                if (activeBreaks != null)
                {
                    ExtensionsClass.jdpbf<ScaleBreak>(activeBreaks);
                }
                return;
            }
            if (valueRange != 0.0)
            {
                // Pixels per value after subtracting the gap pixels from the plot width.
                m_calculation.ywtpm.uelrp = (width - 1 - gapSize - marginLeft - marginRight) / valueRange;
            }
            else
            {
                // A zero segment span falls back to the full range and returns without laying out
                // any rectangles.
                valueRange = m_dMaximum - m_dMinimum;
                if (valueRange != 0.0)
                {
                    m_calculation.ywtpm.uelrp = (width - 1 - marginLeft - marginRight) / valueRange;
                }
                if (activeBreaks != null)
                {
                    ExtensionsClass.jdpbf<ScaleBreak>(activeBreaks);
                }
                return;
            }
            if (activeBreaks != null && m_calculation.ywtpk != null)
            {
                float leftGap;
                float rightGap;
                // The gaps are recomputed, including partial gaps cut at either end, and the scale
                // is updated. Width 600, margins 50, gaps 40 and value range 800 give 459 / 800,
                // about 0.574.
                float totalGap = CalculateScaleBreakGaps(m_dMinimum, m_dMaximum, activeBreaks, out leftGap, out rightGap);
                m_calculation.ywtpm.uelro = double.MinValue;
                m_calculation.ywtpm.uelrp = 0.0;
                if (valueRange != 0.0)
                {
                    m_calculation.ywtpm.uelrp = (width - 1 - totalGap - marginLeft - marginRight) / valueRange;
                }
                // Edge gaps shrink the room available for segments on both sides.
                float left = leftGap + marginLeft;
                float right = width - rightGap - marginRight;
                float segmentHeight = height;
                float top = 0f;
                double segmentStart = m_dMinimum;
                // xmjlr and xmjlq store the dcfeu ends of the whole range for
                // ValueToCoordInternal's fallback.
                double logStart = xmjlr = dcfeu(m_dMinimum);
                double logEnd = xmjlq = dcfeu(m_dMaximum);
                int firstIndex = 0;
                // The first segment is laid out separately when the range starts before it. The
                // remaining segments then continue from the updated edges.
                LayoutFirstSegment(width, ref left, ref right, segmentHeight, top, ref segmentStart, ref logStart, logEnd, ref firstIndex, m_calculation.ywtpm.uelrp, m_calculation.ywtpk);
                width = (int)(right - left);
                LayoutRemainingSegments(ref width, ref left, ref right, segmentHeight, top, ref segmentStart, logStart, logEnd, firstIndex, m_calculation.ywtpm.uelrp, m_calculation.ywtpk);
                ryecq settings = m_calculation.ywtpm;
                ryecr widest = null;
                // Without custom ticks, ticks are first computed on the widest segment, the later
                // one on ties, with a forced label recalculation.
                if (!m_bCustomTicksEnabled)
                {
                    settings.uelro = double.MinValue;
                    foreach (ryecr segment in m_calculation.ywtpk)
                    {
                        if (widest == null || widest.cunxg.Width <= segment.cunxg.Width)
                        {
                            widest = segment;
                        }
                    }
                    widest.cunxi = CalculateTickValues(widest.cunxb, widest.cunxc, 0, (int)widest.cunxg.Width);
                    m_fAxisSize = -1f;
                    xmjmc = -1f;
                    CalculateAxisSize(xmhzi.m_viewXY.m_axisLayout, xmhzi.m_viewXY.m_listXAxes.IndexOf(this), widest.cunxb, widest.cunxc, xmhzi.rdxnq, (int)widest.cunxg.Width, true);
                }
                foreach (ryecr segment in m_calculation.ywtpk)
                {
                    m_listSegmentRects.Add(segment.cunxg);
                    // Every other segment resets the size caches and measures again. m_fAxisSize
                    // ends up as measured for the last such segment.
                    if (!(segment == widest))
                    {
                        m_fAxisSize = -1f;
                        xmjmc = -1f;
                        CalculateAxisSize(xmhzi.m_viewXY.m_axisLayout, xmhzi.m_viewXY.m_listXAxes.IndexOf(this), segment.cunxb, segment.cunxc, xmhzi.rdxnq, (int)segment.cunxg.Width, false);
                        if (!m_bCustomTicksEnabled)
                        {
                            segment.cunxi = CalculateTickValues(segment.cunxb, segment.cunxc, 0, (int)segment.cunxg.Width);
                        }
                        else
                        {
                            // With custom ticks the non-widest segments carry no tick values.
                            segment.cunxi = null;
                        }
                    }
                }
            }
            else
            {
                // Without active breaks a single segment is used, with its rectangle starting one
                // pixel inside the margins.
                m_calculation.ywtpk.Clear();
                ryecr segment = new ryecr();
                segment.cunxb = m_dMinimum;
                segment.cunxc = m_dMaximum;
                segment.cunxd = dcfeu(segment.cunxb);
                segment.cunxe = dcfeu(segment.cunxc);
                segment.cunxg = new RectangleRD((float)(marginLeft + 1), (float)(marginTop + 1), (float)(width - marginRight - marginLeft), (float)(height - marginTop - marginBottom));
                m_listSegmentRects.Add(segment.cunxg);
                // Ticks are computed over the plot width between the margins.
                double[] ticks = CalculateTickValues(m_dMinimum, m_dMaximum, 0, width - marginLeft - marginRight);
                if (ticks != null && ticks.Length != 0)
                {
                    segment.cunxi = ticks;
                }
                else
                {
                    segment.cunxi = null;
                }
                m_fAxisSize = -1f;
                xmjmc = -1f;
                CalculateAxisSize(xmhzi.m_viewXY.m_axisLayout, xmhzi.m_viewXY.m_listXAxes.IndexOf(this), m_dMinimum, m_dMaximum, xmhzi.rdxnq, (int)segment.cunxg.Width, true);
                m_calculation.ywtpk.Add(segment);
            }
            if (activeBreaks != null)
            {
                ExtensionsClass.jdpbf<ScaleBreak>(activeBreaks);
            }
        }

        private void LayoutRemainingSegments(ref int width, ref float left, ref float right, float height, float top, ref double segmentStart, double logStart, double logEnd, int startIndex, double pixelsPerValue, List<ryecr> segments)
        {
            // Each segment's width is (end - segmentStart) · ppv, rounded. Without reversal the
            // last segment takes the remaining width up to right.
            for (int i = startIndex; i < segments.Count; i++)
            {
                RectangleRD rect = default(RectangleRD);
                rect.Y = top;
                rect.Height = height;
                rect.Width = (float)Math.Floor((segments[i].cunxc - segmentStart) * pixelsPerValue + 0.5);
                if (m_bReversed)
                {
                    // Reversed segments are placed from the right edge going left.
                    rect.X = right - rect.Width;
                    right = rect.X;
                }
                else
                {
                    rect.X = left;
                    if (i == segments.Count - 1)
                    {
                        rect.Width = right - rect.X;
                    }
                }
                segments[i].cunxg = rect;
                // A segment without a break index ends the loop.
                if (0 > segments[i].cunxf)
                {
                    break;
                }
                if (m_bReversed)
                {
                    right = right - (float)m_listScaleBreaks[segments[i].cunxf].m_dGap;
                }
                else
                {
                    // Without reversal, the left edge moves past the segment and the break gap. At
                    // ppv 2, a 0..100 segment at left 50 with gap 20 puts the next segment at 270.
                    left = left + ((float)m_listScaleBreaks[segments[i].cunxf].m_dGap + rect.Width);
                }
                // The next segment starts at the end of the break.
                segmentStart = m_listScaleBreaks[segments[i].cunxf].m_dEnd;
                width = (int)(right - left);
            }
        }

        private void LayoutFirstSegment(int width, ref float left, ref float right, float height, float top, ref double segmentStart, ref double logStart, double logEnd, ref int firstIndex, double pixelsPerValue, List<ryecr> segments)
        {
            // Applies when the range starts before the first segment, for example when Minimum
            // lies inside a break and the first segment begins at the break's end.
            if (segmentStart < segments[0].cunxb)
            {
                firstIndex = 1;
                RectangleRD rect = default(RectangleRD);
                rect.Y = top;
                rect.Height = height;
                // This width is not rounded, unlike the widths in LayoutRemainingSegments.
                rect.Width = (float)((segments[0].cunxc - segments[0].cunxb) * pixelsPerValue);
                if (m_bReversed)
                {
                    rect.X = right - rect.Width;
                    right = rect.X;
                }
                else
                {
                    rect.X = left;
                    left = rect.Right;
                }
                segments[0].cunxg = rect;
                // When the first segment borders a break, its gap is skipped and segmentStart
                // moves to the break's end.
                if (0 <= segments[0].cunxf)
                {
                    if (m_bReversed)
                    {
                        right = right - (float)m_listScaleBreaks[segments[0].cunxf].m_dGap;
                    }
                    else
                    {
                        left = left + (float)m_listScaleBreaks[segments[0].cunxf].m_dGap;
                    }
                    segmentStart = m_listScaleBreaks[segments[0].cunxf].m_dEnd;
                    logStart = dcfeu(segmentStart);
                    return;
                }
                // Without a bordering break, segmentStart moves to Maximum.
                segmentStart = m_dMaximum;
            }
        }

        private float CalculateScaleBreakGaps(double minimum, double maximum, List<ScaleBreak> breaks, out float leftGap, out float rightGap)
        {
            float gapSum = 0f;
            leftGap = 0f;
            rightGap = 0f;
            for (int i = 0; i < breaks.Count; i++)
            {
                bool cutAtStart = false;
                bool cutAtEnd = false;
                // ioyun with minimum and ioyuo with maximum return the gap pixels cut at each end,
                // together with cut flags.
                float startGap = breaks[i].ioyun(minimum, out cutAtStart);
                float endGap = breaks[i].ioyuo(maximum, out cutAtEnd);
                // The edge gaps keep the largest values found. A reversed axis swaps which side
                // each goes to.
                if (m_bReversed)
                {
                    if (rightGap < startGap)
                    {
                        rightGap = startGap;
                    }
                    if (leftGap < endGap)
                    {
                        leftGap = endGap;
                    }
                }
                else
                {
                    if (leftGap < startGap)
                    {
                        leftGap = startGap;
                    }
                    if (rightGap < endGap)
                    {
                        rightGap = endGap;
                    }
                }
                // A full gap counts only for breaks that ioyum reports for the range and that are
                // cut at neither end.
                if (breaks[i].ioyum(minimum, maximum) && !cutAtStart && !cutAtEnd)
                {
                    gapSum += (float)breaks[i].m_dGap;
                }
            }
            // Total gap pixels, including both edge gaps.
            return gapSum + leftGap + rightGap;
        }

        private List<ryecr> SplitRangeBySegments(double minimum, double maximum, out List<ScaleBreak> breaks, out double valueRange, out double gapSize)
        {
            double coveredMinimum, coveredMaximum;
            // The breaks returned are the sorted and merged copies, which the caller has to pass
            // to jdpbf.
            breaks = GetActiveScaleBreaks(minimum, maximum, out coveredMinimum, out coveredMaximum, false);
            valueRange = 0.0;
            gapSize = 0.0;
            List<ryecr> segments = new List<ryecr>();
            // When the coverage reported by GetActiveScaleBreaks spans the whole range, one
            // segment covers it.
            if (coveredMinimum <= minimum && maximum <= coveredMaximum)
            {
                valueRange = maximum - minimum;
                ryecr segment = new ryecr();
                segment.cunxb = minimum;
                segment.cunxc = maximum;
                segment.cunxd = dcfeu(segment.cunxb);
                segment.cunxe = dcfeu(segment.cunxc);
                segment.cunxh = true;
                segments.Add(segment);
                return segments;
            }
            if (breaks != null)
            {
                double start = minimum;
                ScaleBreak scaleBreak = breaks[0];
                double begin = scaleBreak.m_dBegin;
                ryecr segment = new ryecr();
                // A range starting before the first break gets a segment up to the break's start,
                // carrying the break's index. The gap counts fully if the break ends inside the
                // range, and in proportion if Maximum cuts it.
                if (start < begin)
                {
                    segment.cunxf = scaleBreak.xmjqt;
                    segment.cunxb = start;
                    segment.cunxc = begin;
                    segment.cunxd = dcfeu(segment.cunxb);
                    segment.cunxe = dcfeu(segment.cunxc);
                    valueRange = valueRange + (begin - start);
                    if (scaleBreak.m_dEnd < maximum)
                    {
                        gapSize = gapSize + scaleBreak.m_dGap;
                    }
                    else
                    {
                        gapSize = gapSize + (maximum - scaleBreak.m_dBegin) / scaleBreak.xmjqu * scaleBreak.m_dGap;
                    }
                    segments.Add(segment);
                }
                else
                {
                    // A range starting inside the first break counts only the part of the gap from
                    // Minimum to the break's end.
                    gapSize = gapSize + (scaleBreak.m_dEnd - minimum) / scaleBreak.xmjqu * scaleBreak.m_dGap;
                }
                start = scaleBreak.m_dEnd;
                // Each later break closes the segment that began at the previous break's end.
                for (int i = 1; i < breaks.Count; i++)
                {
                    scaleBreak = breaks[i];
                    begin = scaleBreak.m_dBegin;
                    double end = scaleBreak.m_dEnd;
                    segment = new ryecr();
                    segment.cunxf = scaleBreak.xmjqt;
                    segment.cunxb = start;
                    segment.cunxd = dcfeu(segment.cunxb);
                    if (end <= maximum)
                    {
                        segment.cunxc = begin;
                        segment.cunxe = dcfeu(segment.cunxc);
                        valueRange = valueRange + (begin - start);
                        gapSize = gapSize + m_listScaleBreaks[scaleBreak.xmjqt].m_dGap;
                    }
                    else
                    {
                        segment.cunxc = begin;
                        segment.cunxe = dcfeu(segment.cunxc);
                        valueRange = valueRange + (begin - start);
                        // A break cut by Maximum contributes its share of the gap and ends the
                        // loop. Break 80..120 with gap 30 and Maximum 100 gives 20 / 40 · 30 = 15.
                        gapSize = gapSize + (maximum - begin) / (end - begin) * scaleBreak.m_dGap;
                        segments.Add(segment);
                        start = scaleBreak.m_dEnd;
                        break;
                    }
                    segments.Add(segment);
                    start = scaleBreak.m_dEnd;
                }
                // What lies after the last break up to Maximum forms a final segment.
                if (start < maximum)
                {
                    segment = new ryecr();
                    segment.cunxb = start;
                    segment.cunxc = maximum;
                    segment.cunxd = dcfeu(segment.cunxb);
                    segment.cunxe = dcfeu(segment.cunxc);
                    valueRange = valueRange + (maximum - start);
                    segments.Add(segment);
                }
            }
            else
            {
                valueRange = maximum - minimum;
                ryecr segment = new ryecr();
                segment.cunxb = minimum;
                segment.cunxc = maximum;
                segment.cunxd = dcfeu(segment.cunxb);
                segment.cunxe = dcfeu(segment.cunxc);
                segments.Add(segment);
            }
            if (segments != null && 0 < segments.Count)
            {
                // The last segment is marked with cunxh.
                segments[segments.Count - 1].cunxh = true;
            }
            return segments;
        }

        /// <summary>
        /// Returns sorted and merged copies of the enabled scale breaks that hit the given range.
        /// </summary>
        internal List<ScaleBreak> GetActiveScaleBreaks(double minimum, double maximum, out double coveredMinimum, out double coveredMaximum, bool assignIndices = false)
        {
            coveredMinimum = double.MaxValue;
            coveredMaximum = double.MinValue;
            // Null is returned when there is no user collection or it is empty.
            if (m_listScaleBreaksFromUser != null && 0 < m_listScaleBreaksFromUser.Count)
            {
                List<ScaleBreak> breaks = new List<ScaleBreak>();
                for (int i = 0; i < m_listScaleBreaksFromUser.Count; i++)
                {
                    ScaleBreak scaleBreak = m_listScaleBreaksFromUser[i];
                    if (scaleBreak != null)
                    {
                        scaleBreak.yspxo(this);
                    }
                    // Copies are made, with ioyul, only for enabled breaks with begin < end, a
                    // positive gap and an overlap with the open range (minimum, maximum).
                    if (scaleBreak.m_bEnabled && scaleBreak.m_dBegin < scaleBreak.m_dEnd && 0.0 < scaleBreak.m_dGap && !(scaleBreak.m_dEnd <= minimum) && !(maximum <= scaleBreak.m_dBegin))
                    {
                        if (double.MinValue != minimum && double.MaxValue != maximum && coveredMinimum <= minimum && maximum <= coveredMaximum)
                        {
                            if (scaleBreak.m_dBegin < coveredMinimum)
                            {
                                coveredMinimum = scaleBreak.m_dBegin;
                            }
                            if (coveredMaximum < scaleBreak.m_dEnd)
                            {
                                coveredMaximum = scaleBreak.m_dEnd;
                            }
                        }
                        breaks.Add(scaleBreak.ioyul());
                    }
                }
                if (0 < breaks.Count)
                {
                    // Sorted before merging, so only neighbours can overlap.
                    breaks.Sort();
                    for (int i = 0; i < breaks.Count; i++)
                    {
                        if (i < breaks.Count - 1 && breaks[i].Overlap(breaks[i + 1]))
                        {
                            // Overlapping neighbours merge into the one with the larger gap,
                            // spanning both.
                            if (breaks[i].m_dGap < breaks[i + 1].m_dGap)
                            {
                                breaks[i + 1].m_dBegin = Math.Min(breaks[i].m_dBegin, breaks[i + 1].m_dBegin);
                                breaks[i + 1].m_dEnd = Math.Max(breaks[i].m_dEnd, breaks[i + 1].m_dEnd);
                                breaks.RemoveAt(i);
                            }
                            else
                            {
                                breaks[i].m_dBegin = Math.Min(breaks[i].m_dBegin, breaks[i + 1].m_dBegin);
                                breaks[i].m_dEnd = Math.Max(breaks[i].m_dEnd, breaks[i + 1].m_dEnd);
                                breaks.RemoveAt(i + 1);
                            }
                            // Stepping back by one, when above zero, makes the loop check the
                            // position holding the merged break again.
                            if (0 < i)
                            {
                                i--;
                            }
                        }
                        // With assignIndices, the sorted position is written into the copy and
                        // into every matching user break (ioyup). Otherwise the copy takes the
                        // matching user break's existing xmjqt.
                        if (assignIndices)
                        {
                            breaks[i].xmjqt = i;
                            foreach (ScaleBreak userBreak in m_listScaleBreaksFromUser)
                            {
                                if (userBreak.ioyup(breaks[i]))
                                {
                                    userBreak.xmjqt = breaks[i].xmjqt;
                                }
                            }
                        }
                        else
                        {
                            foreach (ScaleBreak userBreak in m_listScaleBreaksFromUser)
                            {
                                if (userBreak.ioyup(breaks[i]))
                                {
                                    breaks[i].xmjqt = userBreak.xmjqt;
                                }
                            }
                        }
                    }
                    return breaks;
                }
            }
            return null;
        }

        /// <summary>
        /// Scans the working list. The last break with a positive edge gap at Minimum or Maximum
        /// becomes firstBreak or lastBreak.
        /// </summary>
        internal float CalculateVisibleGapSize(ref ScaleBreak firstBreak, ref ScaleBreak lastBreak, ref float leftGap, ref float rightGap)
        {
            if (m_listScaleBreaks == null)
            {
                return 0f;
            }
            float gapSum = 0f;
            for (int i = 0; i < m_listScaleBreaks.Count; i++)
            {
                ScaleBreak scaleBreak = m_listScaleBreaks[i];
                // Only enabled breaks with a positive gap and begin < end count.
                if (!(scaleBreak.m_dGap <= 0.0) && !(scaleBreak.m_dEnd <= scaleBreak.m_dBegin) && scaleBreak.m_bEnabled)
                {
                    bool cut = false;
                    float gap = scaleBreak.ioyun(m_dMinimum, out cut);
                    if (0f < gap)
                    {
                        firstBreak = scaleBreak;
                        leftGap = gap;
                    }
                    gap = scaleBreak.ioyuo(m_dMaximum, out cut);
                    if (0f < gap)
                    {
                        lastBreak = scaleBreak;
                        rightGap = gap;
                    }
                    // Full gaps are added only for breaks lying entirely within Minimum..Maximum.
                    if (m_dMinimum <= scaleBreak.m_dBegin && scaleBreak.m_dEnd <= m_dMaximum)
                    {
                        gapSum += (float)scaleBreak.m_dGap;
                    }
                }
            }
            return gapSum + leftGap + rightGap;
        }

        internal ryecr FindCalculationAt(int x, int y, int segmentIndex = 0, bool horizontalOnly = false)
        {
            if (m_calculation != null)
            {
                // Segment 0 searches ywtpk and any other index searches ywtpl.
                List<ryecr> calculations = segmentIndex == 0 ? m_calculation.ywtpk : m_calculation.ywtpl;
                if (calculations != null)
                {
                    foreach (ryecr calc in calculations)
                    {
                        if (horizontalOnly)
                        {
                            // horizontalOnly tests x against the segment's horizontal span and
                            // ignores y.
                            if (!(calc.cunxg.X <= x) || !(x <= calc.cunxg.Right))
                            {
                                continue;
                            }
                            return calc;
                        }
                        // Otherwise the point must lie inside the segment rectangle.
                        if (calc.cunxg.Contains((float)x, (float)y))
                        {
                            return calc;
                        }
                    }
                }
            }
            return null;
        }

        internal ScaleBreak FindScaleBreakAt(double value)
        {
            if (m_listScaleBreaks != null)
            {
                foreach (ScaleBreak scaleBreak in m_listScaleBreaks)
                {
                    // Returns the first working break containing the value, edges included.
                    if (scaleBreak.m_dBegin <= value && value <= scaleBreak.m_dEnd)
                    {
                        return scaleBreak;
                    }
                }
            }
            return null;
        }

        internal override void kqjxj(Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY view, int x, int y)
        {
            base.kqjxj(view, x, y);
            // Clears both end-break flags after the base handling, so the next kqjxk call starts
            // with neither end inside a break.
            m_calculation.ywtpo = false;
            m_calculation.ywtpp = false;
        }

        internal override void kqjxk(Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY view, int pixelDelta, ref int panStartX, int currentX, int currentY, ref double newMinimum, ref double newMaximum, double rangeWidth)
        {
            base.kqjxk(view, pixelDelta, ref panStartX, currentX, currentY, ref newMinimum, ref newMaximum, rangeWidth);
            int delta = pixelDelta;
            double valueDelta = 0.0;
            ScaleBreak firstBreak = null;
            ScaleBreak lastBreak = null;
            float gapSize = 0f;
            // With breaks, xmjph comes from bkiyv over invya less the visible gap pixels and the
            // value range of the split segments.
            if (m_listScaleBreaks != null && 0 < m_listScaleBreaks.Count)
            {
                float leftGap = 0f;
                float rightGap = 0f;
                gapSize = CalculateVisibleGapSize(ref firstBreak, ref lastBreak, ref leftGap, ref rightGap);
                List<ScaleBreak> breaks;
                double valueRange, gaps;
                SplitRangeBySegments(m_dMinimum, m_dMaximum, out breaks, out valueRange, out gaps);
                // The split is needed only for valueRange, so its break copies go to jdpbf right
                // away.
                ExtensionsClass.jdpbf<ScaleBreak>(breaks);
                xmjph = view.bkiyv(this, 100, 100, (int)(xmhzi.invya - gapSize), valueRange) / 100.0;
                valueDelta = xmjph * delta;
                bool minimumSet = false;
                if (firstBreak != null)
                {
                    // First step with a break at the minimum end: Minimum moves by the plain
                    // delta, the range is kept, and the pixel and value offset are recorded for
                    // later steps.
                    if (!m_calculation.ywtpo)
                    {
                        m_calculation.ywtpo = true;
                        newMinimum = xmjpi + valueDelta;
                        if (m_bMouseDragSnapToDiv)
                        {
                            newMinimum = ChartTools.RoundToNearestInterval(newMinimum, m_dMajorDivMagnitude);
                        }
                        newMaximum = newMinimum + (m_dMaximum - m_dMinimum);
                        m_calculation.ywtpq = currentX;
                        m_dPanStartOffset = valueDelta;
                        if (lastBreak != null)
                        {
                            m_calculation.ywtpp = true;
                            m_calculation.ywtpr = currentX;
                            m_dPanEndOffset = valueDelta;
                        }
                        return;
                    }
                    float offset = m_calculation.ywtpq - currentX;
                    if (m_bReversed)
                    {
                        offset = -offset;
                    }
                    // Inside the break, each pixel moves Minimum by xmjqu / m_dGap from the
                    // recorded offset, and ClampPanMinimum keeps it near the break.
                    double scaledOffset = m_dPanStartOffset + firstBreak.xmjqu / firstBreak.m_dGap * offset;
                    newMinimum = xmjpi + scaledOffset;
                    newMinimum = ClampPanMinimum(newMinimum, firstBreak, leftGap);
                    if (m_bMouseDragSnapToDiv)
                    {
                        newMinimum = ChartTools.RoundToNearestInterval(newMinimum, m_dMajorDivMagnitude);
                    }
                    minimumSet = true;
                    if (lastBreak == null)
                    {
                        newMaximum = xmjpj + valueDelta;
                        // Once Minimum leaves the break on either side, the current position
                        // becomes the new pan origin and the flag clears.
                        if (firstBreak.m_dEnd < newMinimum || newMaximum < firstBreak.m_dBegin)
                        {
                            xmjpi = newMinimum;
                            xmjpj = newMaximum;
                            m_dPanStartOffset = valueDelta;
                            view.m_pointPanStart.X = panStartX = currentX;
                            m_calculation.ywtpo = false;
                        }
                        return;
                    }
                }
                else if (m_calculation.ywtpo)
                {
                    // The break has left the minimum end: the origin resets to the current limits
                    // and the pan continues from here.
                    newMinimum = m_dMinimum;
                    newMaximum = m_dMaximum;
                    xmjpi = newMinimum;
                    xmjpj = newMaximum;
                    m_dPanStartOffset = valueDelta;
                    view.m_pointPanStart.X = panStartX = currentX;
                    m_calculation.ywtpo = false;
                    if (lastBreak == null)
                    {
                        return;
                    }
                }
                if (lastBreak != null)
                {
                    // First step with a break at the maximum end records its own pixel and offset.
                    if (!m_calculation.ywtpp)
                    {
                        m_calculation.ywtpp = true;
                        if (!minimumSet)
                        {
                            newMinimum = xmjpi + valueDelta;
                        }
                        newMaximum = newMinimum + (m_dMaximum - m_dMinimum);
                        if (m_bMouseDragSnapToDiv)
                        {
                            newMaximum = ChartTools.RoundToNearestInterval(newMaximum, m_dMajorDivMagnitude);
                        }
                        m_calculation.ywtpr = currentX;
                        m_dPanEndOffset = valueDelta;
                        return;
                    }
                    float endOffset = m_calculation.ywtpr - currentX;
                    if (m_bReversed)
                    {
                        endOffset = -endOffset;
                    }
                    // Maximum moves through the break in the same way, then ClampPanMaximum
                    // applies.
                    double scaledEndOffset = m_dPanEndOffset + lastBreak.xmjqu / lastBreak.m_dGap * endOffset;
                    newMaximum = xmjpj + scaledEndOffset;
                    newMaximum = ClampPanMaximum(newMaximum, lastBreak, rightGap);
                    if (m_bMouseDragSnapToDiv)
                    {
                        newMaximum = ChartTools.RoundToNearestInterval(newMaximum, m_dMajorDivMagnitude);
                    }
                    if (firstBreak == null)
                    {
                        if (!minimumSet)
                        {
                            newMinimum = xmjpi + valueDelta;
                        }
                        if (m_bMouseDragSnapToDiv)
                        {
                            newMinimum = ChartTools.RoundToNearestInterval(newMinimum, m_dMajorDivMagnitude);
                        }
                        // Leaving the break at the maximum end resets the origin and clears ywtpp.
                        if (lastBreak.m_dEnd < newMaximum || newMaximum < lastBreak.m_dBegin)
                        {
                            xmjpi = newMinimum;
                            xmjpj = newMaximum;
                            m_dPanEndOffset = valueDelta;
                            view.m_pointPanStart.X = panStartX = currentX;
                            m_calculation.ywtpp = false;
                        }
                        return;
                    }
                }
                else if (m_calculation.ywtpp)
                {
                    // The break has left the maximum end: the origin is reset to the current
                    // limits.
                    xmjpi = m_dMinimum;
                    xmjpj = m_dMaximum;
                    panStartX = currentX;
                    view.m_pointPanStart.X = currentX;
                    m_calculation.ywtpp = false;
                    if (firstBreak == null)
                    {
                        return;
                    }
                }
            }
            else
            {
                // Without breaks, xmjph comes from bkiyv over the plot width less rdxri and rdxrk.
                xmjph = view.bkiyv(this, 100, 100, xmhzi.rdxkc - 1 - xmhzi.rdxri - xmhzi.rdxrk, -1.0) / 100.0;
                valueDelta = xmjph * delta;
            }
            // With no break at either end, the pan is plain: Minimum is the origin plus delta,
            // optionally snapped to m_dMajorDivMagnitude, and Maximum is Minimum plus rangeWidth.
            // At 2 units per pixel, 10 px moves 20.
            if (firstBreak == null && lastBreak == null)
            {
                m_calculation.ywtpo = false;
                m_calculation.ywtpp = false;
                newMinimum = xmjpi + valueDelta;
                if (m_bMouseDragSnapToDiv)
                {
                    newMinimum = ChartTools.RoundToNearestInterval(newMinimum, m_dMajorDivMagnitude);
                }
                newMaximum = newMinimum + rangeWidth;
            }
        }

        internal double ClampPanMinimum(double value, ScaleBreak scaleBreak, float gap)
        {
            // A value past the break's end is pulled to the end, and one before its start to the
            // start, offset by (gap - visible gap) / gap of xmjph. A reversed axis flips the sign.
            if (m_bReversed)
            {
                if (scaleBreak.m_dEnd < value)
                {
                    value = scaleBreak.m_dEnd - (scaleBreak.m_dGap - gap) / scaleBreak.m_dGap * xmjph;
                }
                else if (value < scaleBreak.m_dBegin)
                {
                    value = scaleBreak.m_dBegin + (scaleBreak.m_dGap - gap) / scaleBreak.m_dGap * xmjph;
                }
            }
            else if (scaleBreak.m_dEnd < value)
            {
                value = scaleBreak.m_dEnd + (scaleBreak.m_dGap - gap) / scaleBreak.m_dGap * xmjph;
            }
            else if (value < scaleBreak.m_dBegin)
            {
                value = scaleBreak.m_dBegin - (scaleBreak.m_dGap - gap) / scaleBreak.m_dGap * xmjph;
            }
            return value;
        }

        internal double ClampPanMaximum(double value, ScaleBreak scaleBreak, float gap)
        {
            // Same rule as ClampPanMinimum, applied to the maximum end.
            if (m_bReversed)
            {
                if (scaleBreak.m_dEnd < value)
                {
                    value = scaleBreak.m_dEnd - (scaleBreak.m_dGap - gap) / scaleBreak.m_dGap * xmjph;
                }
                else if (value < scaleBreak.m_dBegin)
                {
                    value = scaleBreak.m_dBegin + (scaleBreak.m_dGap - gap) / scaleBreak.m_dGap * xmjph;
                }
            }
            else if (scaleBreak.m_dEnd < value)
            {
                value = scaleBreak.m_dEnd + (scaleBreak.m_dGap - gap) / scaleBreak.m_dGap * xmjph;
            }
            else if (value < scaleBreak.m_dBegin)
            {
                value = scaleBreak.m_dBegin - (scaleBreak.m_dGap - gap) / scaleBreak.m_dGap * xmjph;
            }
            return value;
        }

        internal double CoordToValueWithBreaks(int coord)
        {
            // Reversed axes run their segments right to left and need the mirrored walk.
            if (m_bReversed)
            {
                return CoordToValueWithBreaksReversed(coord);
            }
            return CoordToValueWithBreaksNormal(coord);
        }

        internal double CoordToValueWithBreaksNormal(int coord)
        {
            // graphLeft and graphRight bound the plot: rdxkf + 1 and rdxke - rdxkg - 1.
            int graphLeft = xmhzi.rdxkf + 1;
            int graphRight = xmhzi.rdxke - xmhzi.rdxkg - 1;
            int breakIndex = -1;
            if (graphLeft <= coord && coord <= graphRight)
            {
                ryecr previous = null;
                for (int i = 0; i < m_calculation.ywtpk.Count; i++)
                {
                    ryecr calc = m_calculation.ywtpk[i];
                    if (coord < calc.cunxg.X)
                    {
                        breakIndex = calc.cunxf - 1;
                        break;
                    }
                    // A coordinate inside a segment maps linearly from its left edge. A segment
                    // starting at 10 at x 100 with uelrp 2 gives 20 at x 120.
                    if (calc.cunxg.X <= coord && coord <= calc.cunxg.Right)
                    {
                        return calc.cunxb + (coord - calc.cunxg.X) / m_calculation.ywtpm.uelrp;
                    }
                    if (calc.cunxg.Right < coord)
                    {
                        // A coordinate in a gap after a segment records that segment's break.
                        if (i == m_calculation.ywtpk.Count - 1 || i < m_calculation.ywtpk.Count - 1 && coord < m_calculation.ywtpk[i + 1].cunxg.X)
                        {
                            breakIndex = calc.cunxf;
                            previous = calc;
                            break;
                        }
                    }
                }
                if (breakIndex < 0)
                {
                    return double.NaN;
                }
                ScaleBreak scaleBreak = m_listScaleBreaks[breakIndex];
                if (previous != null)
                {
                    // Inside a gap each pixel stands for xmjqu / m_dGap value units from the
                    // break's start.
                    return scaleBreak.m_dBegin + (coord - previous.cunxg.Right) * scaleBreak.xmjqu / scaleBreak.m_dGap;
                }
                // Before the first segment, the break index comes from cunxf - 1 and the position
                // is measured back from the first segment's left edge.
                return m_calculation.ywtpk[0].cunxb - (m_calculation.ywtpk[0].cunxg.X - coord) * scaleBreak.xmjqu / scaleBreak.m_dGap;
            }
            double pixelsPerValue = m_calculation.ywtpm.uelrp;
            ryecr edgeSegment = null;
            // Left of the plot: the walk goes leftward from the first segment, alternating plain
            // spans at uelrp and break gaps.
            if (coord < graphLeft)
            {
                edgeSegment = m_calculation.ywtpk[0];
                breakIndex = edgeSegment.cunxf - 1;
                if (breakIndex < 0)
                {
                    // Without a break index, the last break ending at or before the segment start
                    // is used. Without any such break the mapping stays linear.
                    for (int i = m_listScaleBreaks.Count - 1; 0 <= i; i--)
                    {
                        if (m_listScaleBreaks[i].m_dEnd <= edgeSegment.cunxb)
                        {
                            breakIndex = i;
                            break;
                        }
                    }
                    if (breakIndex < 0)
                    {
                        return edgeSegment.cunxb - (edgeSegment.cunxg.X - coord) / pixelsPerValue;
                    }
                }
                ScaleBreak scaleBreak = m_listScaleBreaks[breakIndex];
                double position = edgeSegment.cunxg.X;
                position -= (edgeSegment.cunxb - scaleBreak.m_dEnd) * pixelsPerValue;
                if (position <= coord)
                {
                    return scaleBreak.m_dEnd + (coord - position) / pixelsPerValue;
                }
                // Each loop step crosses one gap and one plain span, stopping at the coordinate.
                while (coord < position && 0 < breakIndex)
                {
                    position -= scaleBreak.m_dGap;
                    if (position <= coord)
                    {
                        return scaleBreak.m_dBegin + (coord - position) * scaleBreak.xmjqu / scaleBreak.m_dGap;
                    }
                    breakIndex--;
                    position -= (scaleBreak.m_dBegin - m_listScaleBreaks[breakIndex].m_dEnd) * pixelsPerValue;
                    if (position <= coord)
                    {
                        return m_listScaleBreaks[breakIndex].m_dEnd + (coord - position) / pixelsPerValue;
                    }
                    scaleBreak = m_listScaleBreaks[breakIndex];
                }
                position -= scaleBreak.m_dGap;
                if (position <= coord)
                {
                    return scaleBreak.m_dBegin + (coord - position) * scaleBreak.xmjqu / scaleBreak.m_dGap;
                }
                // Beyond the leftmost break the mapping continues linearly.
                return scaleBreak.m_dBegin - (position - coord) / pixelsPerValue;
            }
            // Right of the plot: the walk goes rightward from the last segment.
            edgeSegment = m_calculation.ywtpk[m_calculation.ywtpk.Count - 1];
            breakIndex = edgeSegment.cunxf;
            if (breakIndex < 0)
            {
                // Without a break index, the first break starting at or after the segment end is
                // used.
                for (int i = 0; i < m_listScaleBreaks.Count; i++)
                {
                    ScaleBreak candidate = m_listScaleBreaks[i];
                    if (edgeSegment.cunxc <= candidate.m_dBegin)
                    {
                        breakIndex = i;
                        break;
                    }
                }
            }
            if (breakIndex < 0)
            {
                return edgeSegment.cunxc + (coord - edgeSegment.cunxg.Right) / pixelsPerValue;
            }
            ScaleBreak rightBreak = m_listScaleBreaks[breakIndex];
            double rightPosition = edgeSegment.cunxg.Right;
            rightPosition += (rightBreak.m_dBegin - edgeSegment.cunxc) * pixelsPerValue;
            if (coord < rightPosition)
            {
                return edgeSegment.cunxc + (coord - edgeSegment.cunxg.Right) / pixelsPerValue;
            }
            // Each loop step crosses one gap and the plain span to the next break.
            while (rightPosition < coord && breakIndex < m_listScaleBreaks.Count - 1)
            {
                if (coord <= rightPosition + rightBreak.m_dGap)
                {
                    return rightBreak.m_dBegin + (coord - rightPosition) * rightBreak.xmjqu / rightBreak.m_dGap;
                }
                rightPosition += rightBreak.m_dGap;
                breakIndex++;
                rightPosition += (m_listScaleBreaks[breakIndex].m_dBegin - rightBreak.m_dEnd) * pixelsPerValue;
                if (coord < rightPosition)
                {
                    return m_listScaleBreaks[breakIndex].m_dBegin - (rightPosition - coord) / pixelsPerValue;
                }
                rightBreak = m_listScaleBreaks[breakIndex];
            }
            if (coord < rightPosition + rightBreak.m_dGap)
            {
                return rightBreak.m_dBegin + (coord - rightPosition) * rightBreak.xmjqu / rightBreak.m_dGap;
            }
            rightPosition += rightBreak.m_dGap;
            // Past the last break the mapping continues linearly from its end.
            return rightBreak.m_dEnd + (coord - rightPosition) / pixelsPerValue;
        }

        internal double CoordToValueWithBreaksReversed(int coord)
        {
            int graphLeft = xmhzi.rdxkf + 1;
            int graphRight = xmhzi.rdxke - xmhzi.rdxkg - 1;
            double pixelsPerValue = m_calculation.ywtpm.uelrp;
            int breakIndex = -1;
            // On a reversed axis, values inside a segment grow leftward from its right edge.
            if (graphLeft <= coord && coord <= graphRight)
            {
                ScaleBreak scaleBreak = null;
                for (int i = 0; i < m_calculation.ywtpk.Count; i++)
                {
                    ryecr calc = m_calculation.ywtpk[i];
                    if (calc.cunxg.X <= coord && coord <= calc.cunxg.Right)
                    {
                        return calc.cunxb + (calc.cunxg.Right - coord) / pixelsPerValue;
                    }
                    if (calc.cunxg.Right < coord)
                    {
                        // A coordinate right of a segment lies in the gap of the break before it.
                        // Without a break index, the last break ending at or before the segment
                        // start is used.
                        breakIndex = calc.cunxf - 1;
                        if (breakIndex < 0)
                        {
                            for (int j = m_listScaleBreaks.Count - 1; 0 <= j; j--)
                            {
                                if (m_listScaleBreaks[j].m_dEnd <= calc.cunxb)
                                {
                                    breakIndex = j;
                                    break;
                                }
                            }
                        }
                        scaleBreak = m_listScaleBreaks[breakIndex];
                        return scaleBreak.m_dEnd - (coord - calc.cunxg.Right) * scaleBreak.xmjqu / scaleBreak.m_dGap;
                    }
                }
                // Otherwise the coordinate lies left of the last segment, inside that segment's
                // break or beyond.
                ryecr last = m_calculation.ywtpk[m_calculation.ywtpk.Count - 1];
                breakIndex = last.cunxf;
                if (breakIndex < 0)
                {
                    return last.cunxc + (coord - last.cunxg.X) / m_calculation.ywtpm.uelrp;
                }
                scaleBreak = m_listScaleBreaks[breakIndex];
                return scaleBreak.m_dBegin + (last.cunxg.Left - coord) * scaleBreak.xmjqu / scaleBreak.m_dGap;
            }
            ryecr edgeSegment = null;
            if (coord < graphLeft)
            {
                // Left of the plot on a reversed axis lie higher values, so the walk starts from
                // the last segment and goes through the following breaks.
                edgeSegment = m_calculation.ywtpk[m_calculation.ywtpk.Count - 1];
                breakIndex = edgeSegment.cunxf;
                ScaleBreak scaleBreak = null;
                double position = edgeSegment.cunxg.X;
                if (breakIndex < 0)
                {
                    for (int i = 0; i < m_listScaleBreaks.Count; i++)
                    {
                        if (edgeSegment.cunxc <= m_listScaleBreaks[i].m_dBegin)
                        {
                            breakIndex = i;
                            break;
                        }
                    }
                }
                if (breakIndex < 0)
                {
                    return edgeSegment.cunxc + (edgeSegment.cunxg.X - coord) / pixelsPerValue;
                }
                scaleBreak = m_listScaleBreaks[breakIndex];
                position -= (scaleBreak.m_dBegin - edgeSegment.cunxc) * pixelsPerValue;
                if (position <= coord)
                {
                    return edgeSegment.cunxc + (edgeSegment.cunxg.X - coord) / pixelsPerValue;
                }
                // Each step crosses one gap and the plain span to the next break.
                while (coord < position && breakIndex < m_listScaleBreaks.Count - 1)
                {
                    position -= scaleBreak.m_dGap;
                    if (position <= coord)
                    {
                        return scaleBreak.m_dEnd - (coord - position) * scaleBreak.xmjqu / scaleBreak.m_dGap;
                    }
                    breakIndex++;
                    position -= (m_listScaleBreaks[breakIndex].m_dBegin - scaleBreak.m_dEnd) * pixelsPerValue;
                    scaleBreak = m_listScaleBreaks[breakIndex];
                    if (position <= coord)
                    {
                        return scaleBreak.m_dBegin - (coord - position) / pixelsPerValue;
                    }
                }
                position -= scaleBreak.m_dGap;
                if (position <= coord)
                {
                    return scaleBreak.m_dEnd - (coord - position) * scaleBreak.xmjqu / scaleBreak.m_dGap;
                }
                return scaleBreak.m_dEnd + (position - coord) / pixelsPerValue;
            }
            // Right of the plot on a reversed axis lie lower values, so the walk starts from the
            // first segment and goes through earlier breaks.
            edgeSegment = m_calculation.ywtpk[0];
            breakIndex = -1;
            if (0 <= edgeSegment.cunxf)
            {
                breakIndex = edgeSegment.cunxf - 1;
            }
            if (breakIndex < 0)
            {
                for (int i = m_listScaleBreaks.Count - 1; 0 <= i; i--)
                {
                    if (m_listScaleBreaks[i].m_dEnd <= edgeSegment.cunxb)
                    {
                        breakIndex = i;
                        break;
                    }
                }
            }
            if (breakIndex < 0)
            {
                return edgeSegment.cunxb - (coord - edgeSegment.cunxg.Right) / pixelsPerValue;
            }
            ScaleBreak rightBreak = m_listScaleBreaks[breakIndex];
            double rightPosition = edgeSegment.cunxg.Right;
            rightPosition += (edgeSegment.cunxb - rightBreak.m_dEnd) * pixelsPerValue;
            if (coord < rightPosition)
            {
                return edgeSegment.cunxb - (coord - edgeSegment.cunxg.Right) / pixelsPerValue;
            }
            // Each step crosses one gap and the plain span to the previous break.
            while (rightPosition < coord && 0 < breakIndex)
            {
                rightPosition += rightBreak.m_dGap;
                if (coord <= rightPosition)
                {
                    return rightBreak.m_dBegin + (rightPosition - coord) * rightBreak.xmjqu / rightBreak.m_dGap;
                }
                breakIndex--;
                rightPosition += (rightBreak.m_dBegin - m_listScaleBreaks[breakIndex].m_dEnd) * pixelsPerValue;
                rightBreak = m_listScaleBreaks[breakIndex];
                if (coord < rightPosition)
                {
                    return rightBreak.m_dEnd + (rightPosition - coord) / pixelsPerValue;
                }
            }
            rightPosition += rightBreak.m_dGap;
            if (coord < rightPosition)
            {
                return rightBreak.m_dBegin + (rightPosition - coord) * rightBreak.xmjqu / rightBreak.m_dGap;
            }
            // Beyond the last break crossed, the value keeps falling linearly.
            return rightBreak.m_dBegin - (coord - rightPosition) / pixelsPerValue;
        }

        #endregion
        #endregion

        #region Axis methods
        #region Where value is situated

        /// <summary>
        /// Checks if value is withing specified division segment.
        /// </summary>
        /// <param name="axisX">Axis.</param>
        /// <param name="iCalculationIndex">Division segment index.</param>
        /// <param name="value">Validated value.</param>
        /// <param name="bIncludeBreaks">If true, the value must also be inside the main segment range.</param>
        /// <returns>Returns false if the value is inside another segment.</returns>
        internal static bool IsValueInMainSegment(Axes.AxisX axisX, int iCalculationIndex, double value, bool bIncludeBreaks = false)
        {
            // With breaks on the segment, a value inside any segment other than m_mainSegment
            // gives false.
            if (axisX.HasScaleBreaksInSegment(iCalculationIndex))
            {
                foreach (ryecr calc in axisX.m_calculation.ywtpk)
                {
                    if (calc != axisX.m_mainSegment && calc.cunxb <= value && value <= calc.cunxc)
                        return false;
                }
            }

            // Return state.
            if (bIncludeBreaks)
            {
                // Validate if within main scale space.
                if (axisX.m_mainSegment.cunxb <= value && value <= axisX.m_mainSegment.cunxc)
                    return true;
                return false;
            }

            return true;
        }
        #endregion
        #endregion

        #region Constructor internal.

        /// <summary>
        /// Unlike the public constructors, this one does not call ConfigureFormats.
        /// </summary>
        internal AxisX(Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY owner, bool ircfg)
            : base(owner, ircfg)
        {
            Construct();
        }
        #endregion

        #endregion

        #region Protected members    

        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // Freezable cloning creates an axis through the parameterless constructor, not bound
            // to any view.
            return new AxisX();
        }

        /// <summary>
        /// Initializes the default settings of the axis.
        /// </summary>
        protected override void Construct()
        {
            // X-axis defaults are set after the base defaults: Number values, horizontal resize
            // cursor and no fixed division count.
            base.Construct();
            ChartTools.xjast(ref m_axisColorUI, DefaultColors.srgio, ref xmjlz);
            m_valueType = AxisValueType.Number;
            m_cursorNibScaleDrag = MouseCursors.SizeWE;
            m_bKeepDivCount = false;
            if (m_enumScrollMode == XAxisScrollMode.Sweeping)
            {
                m_bAllowMouseScaling = false;
            }
            // New working and user break lists. The user list is published below, and the
            // ScaleBreaks callback attaches it to this axis.
            m_listScaleBreaks = new List<ScaleBreak>();
            m_listScaleBreaksFromUser = new ScaleBreaksCollection();
            // Triggering, title and units are created before the SetCurrentValue calls, so each
            // property callback finds its field already set.
            CreateTriggering();
            CreateTitle();
            CreateUnits();
            SetCurrentValue(AxisBase.AxisColorProperty, ExtensionsClass.jdozb(xmjlz));
            SetCurrentValue(AxisBase.ValueTypeProperty, m_valueType);
            SetCurrentValue(AxisBase.KeepDivCountOnRangeChangeProperty, m_bKeepDivCount);
            // Publishes the effective scaling flag, which may have been turned off above for
            // Sweeping.
            SetCurrentValue(AllowScalingProperty, m_bAllowMouseScaling);
            SetCurrentValue(ScaleBreaksProperty, m_listScaleBreaksFromUser);
        }

        public override string ToString()
        {
            return ryehn.relyo(86559);
        }

        internal override bool yspxo(IChartNodeInt node)
        {
            // Attaches the title, units, triggering and each working break to this axis, and
            // returns true when any of the calls returned true.
            bool changed = base.yspxo(node);
            if (m_title != null)
            {
                changed |= m_title.yspxo(this);
            }
            if (m_units != null)
            {
                changed |= m_units.yspxo(this);
            }
            if (m_triggering != null)
            {
                changed |= m_triggering.yspxo(this);
            }
            if (m_listScaleBreaks != null)
            {
                foreach (ScaleBreak scaleBreak in m_listScaleBreaks)
                {
                    if (scaleBreak != null)
                    {
                        changed |= scaleBreak.yspxo(this);
                    }
                }
            }
            return changed;
        }
        #endregion

        #region private

        /// <summary>
        /// Per-series X extent filled by Fit. IsValid stays false for series that are hidden,
        /// excluded or report no extent, and the union skips those.
        /// </summary>
        internal struct SeriesXRange
        {
            internal double Minimum;
            internal double Maximum;
            internal bool IsValid;
        }
		#endregion
	}
}
