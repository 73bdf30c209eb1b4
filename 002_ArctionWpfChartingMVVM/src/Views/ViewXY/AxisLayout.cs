using System;
using System.Windows;
using System.ComponentModel;
using System.Runtime.Serialization;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.LegendBoxes;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Tools;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.Licensing;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Axis layout.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Axis layout.")]
    public class AxisLayout : ChartNode, IChartNodeInt
    {
        /// <summary>
        /// Refresh flags used for layout related property changes.
        /// </summary>
        private const uint LayoutRefreshFlags = 1024;
        /// <summary>
        /// Minimum segments gap.
        /// </summary>
        private const int SegmentsGapMin = 0;
        /// <summary>
        /// Maximum segments gap.
        /// </summary>
        private const int SegmentsGapMax = 200;

        /// <summary>
        /// Index of axis which will fill y-grid and y-grid filling depends on Minor Grid display options.
        /// 
        /// Index must be between 0 and last y-axis index.
        /// </summary>
        internal int m_iYGridAxisIndex = 0;
        /// <summary>
        /// Index of axis which will fill x-grid and x-grid filling depends on Minor Grid display options.
        /// 
        /// Index must be between 0 and last x-axis index.
        /// </summary>
        internal int m_iXGridAxisIndex = 0;
        /// <summary>
        /// Defines if grid strips are filled for x-axes, y-axes or both.
        /// </summary>
        internal XYAxisGridStrips m_axisGridStrips;
        /// <summary>
        /// Gridstrip visibility order.
        /// </summary>
        internal GridVisibilityOrder m_gridVisibilityOrder;
        /// <summary>
        /// XAxis title rectangle check.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_tmp_rectTitleX;
        /// <summary>
        /// YAxis title rectangle check.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_tmp_rectTitleY;

        /// <summary>
        /// Sets automatic margins state and invalidates the chart when it changes.
        /// </summary>
        /// <param name="autoAdjustMargins">New state.</param>
        private void SetAutoAdjustMargins(bool autoAdjustMargins)
        {
            // The chart margins are invalidated only when the state really changes and the chart
            // is alive. The field is stored in every case.
            if (ExtensionsClass.IsAlive(m_chart, false) && m_bAutoAdjustMargins != autoAdjustMargins)
            {
                m_chart.InvalidateMargins(false);
            }
            m_bAutoAdjustMargins = autoAdjustMargins;
        }

        /// <summary>
        /// Resets non-serialized fields after deserialization.
        /// </summary>
        /// <param name="context">Streaming context.</param>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // The title check rectangles are not serialized, so they are reset to empty after
            // deserialization.
            m_tmp_rectTitleX = default(RectangleRD);
            m_tmp_rectTitleY = default(RectangleRD);
        }

        /// <summary>
        /// True if x-axis title has automatic placement.
        /// </summary>
        internal bool m_bXAxisTitleAutoplacement = true;
        /// <summary>
        /// True if y-axis title has automatic placement.
        /// </summary>
        internal bool m_bYAxisTitleAutoplacement = true;
        /// <summary>
        /// True if auto adjust margins.
        /// </summary>
        internal bool m_bAutoAdjustMargins = true;
        /// <summary>
        /// Gap between axes when auto adjust margins.
        /// </summary>
        internal double m_dAutoAdjustAxisGap = 5;
        /// <summary>
        /// Y axis auto place state.
        /// </summary>
        internal YAxisAutoPlacement m_YAxisAutoPlacement = YAxisAutoPlacement.AllLeft;
        /// <summary>
        /// X axis auto place state.
        /// </summary>
        internal XAxisAutoPlacement m_XAxisAutoPlacement = XAxisAutoPlacement.AllBottom;
        /// <summary>
        /// Layered or stacked Y axes.
        /// </summary>
        internal YAxesLayout m_YAxesLayout = YAxesLayout.Layered;
        /// <summary>
        /// Stacked axis gap.
        /// </summary>
        internal int m_iSegmentsGap = 20;
        /// <summary>
        /// True if shrink stacked axes so they will fit to graph.
        /// </summary>
        internal bool m_bAutoShrinkSegmentsGap = true;
        /// <summary>
        /// The Y axis segments
        /// </summary>
        internal SegmentCollection m_listYAxisSegments = new SegmentCollection();

        /// <summary>
        /// Constructor
        /// </summary>
        public AxisLayout()
        {
            _AxisLayout();
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">Chart node.</param>
        public AxisLayout(ViewXY owner)
            : base(owner)
        {
            _AxisLayout();
        }
        /// <summary>
        /// Constructor
        /// </summary>
        private void _AxisLayout()
        {
            // Creates one default segment, so a new layout always has at least one segment for
            // SetCanvasSizes to place.
            YAxisSegment segment = new YAxisSegment(this);
            // Assigning Segments runs OnSegmentsChanged, which replaces m_listYAxisSegments with
            // the new empty collection. The null check below therefore normally does not run, and
            // the default segment is added to the collection that is bound to the property.
            this.Segments = new SegmentCollection();
            if (m_listYAxisSegments == null)
            {
                m_listYAxisSegments = new SegmentCollection();
                SetCurrentValue(SegmentsProperty, m_listYAxisSegments);
            }
            this.m_listYAxisSegments.Add(segment);
        }
        /// <summary>
        /// Disposes this object
        /// </summary>
        /// <param name="disposing">Disposing flag</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.m_listYAxisSegments != null))
            {
                // Segments are owned by this layout and are disposed along with it.
                this.m_listYAxisSegments.DisposeElements();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns string.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            return "";
        }
        #region Methods

        /// <summary>
        /// This method sets all canvas sizes
        /// </summary>
        internal bool SetCanvasSizes(ViewXY owner)
        {
            if (owner == null)
            {
                return false;
            }
            // The chart reference can still be unset when layout is first requested. The method
            // tries to resolve it from the owner once, and gives up if that fails.
            if (this.m_chart == null)
            {
                UpdateM_Chart(owner);
            }
            if (this.m_chart == null)
            {
                return false;
            }
            // This is the index of the last segment. It is negative only when the collection is
            // empty, and then nothing is laid out and false is returned.
            int iYAxCount = this.m_listYAxisSegments.Count - 1;
            if (iYAxCount < 0)
            {
                return false;
            }

            bool bRetVal = false;

            double dTotalHeight = 0.0;
            int iSegmentsWithPositiveHeight = 0;
            for (int iaxis = 0; iaxis <= iYAxCount; iaxis++)
            {
                double dHeight = this.m_listYAxisSegments[iaxis].m_dHeight;
                dTotalHeight += dHeight;
                if (dHeight > 0)
                {
                    iSegmentsWithPositiveHeight++;
                }
            }

            // Space left for segment heights: chart height minus top and bottom margins, minus one
            // gap between each pair of segments with positive height, minus 2. Example: height
            // 600, margins 20 and 30, three positive segments, gap 20 gives 600 - 50 - 40 - 2 =
            // 508. Zero-height segments get no gap here, so they take no space.
            double dHeightWithoutSegmentGaps = (m_chart.m_iHeight - owner.m_iMarginTop - owner.m_iMarginBottom) - (iSegmentsWithPositiveHeight - 1) * this.m_iSegmentsGap - 2;

            // If Legend boxes should be spaced evenly over Y axes
            if (owner.m_bAutoSpaceLegendBoxes)
            {
                // With automatic legend spacing, the space reserved above and below each segment
                // for legend boxes is subtracted from the height shared by the segments. The
                // legend space arrays are indexed by segment, so they need at least one entry per
                // segment.
                for (int iLegendBox = 0; iLegendBox <= iYAxCount; iLegendBox++)
                {
                    dHeightWithoutSegmentGaps -= m_chart.m_PanelData.legendSpaceTop[iLegendBox];
                    dHeightWithoutSegmentGaps -= m_chart.m_PanelData.legendSpaceBottom[iLegendBox];
                }
            }
            // Legend space and gaps can exceed the chart height. Clamping to zero keeps the
            // proportional heights from going negative.
            if (dHeightWithoutSegmentGaps < 0)
            {
                dHeightWithoutSegmentGaps = 0;
            }

            int iActY = owner.m_iMarginTop + 1;
            // Only the segments before the last one are placed here. The last one is placed after
            // the loop and takes whatever height remains, so rounding in the earlier heights never
            // leaves a gap or an overflow at the bottom.
            for (int iaxis = 0; iaxis < iYAxCount; iaxis++)
            {
                // If Legend spacing is fixed, widen the plotting area by reducing segment gaps.
                if (owner.m_bAutoSpaceLegendBoxes)
                {
                    iActY += (int)m_chart.m_PanelData.legendSpaceTop[iaxis];
                }

                // Y.
                bRetVal |= !(this.m_listYAxisSegments[iaxis].m_iComputedMarginTop == iActY);
                this.m_listYAxisSegments[iaxis].m_iComputedMarginTop = iActY;

                // Height.
                int iHeight = (int)((this.m_listYAxisSegments[iaxis].m_dHeight / dTotalHeight * dHeightWithoutSegmentGaps) + 0.5);
                bRetVal |= !(this.m_listYAxisSegments[iaxis].m_iComputedHeight == iHeight);
                this.m_listYAxisSegments[iaxis].m_iComputedHeight = iHeight;

                // Only segments with a positive computed height move the cursor down and add a
                // gap. This matches the gap count used in the available-height formula, so
                // zero-height segments do not reserve any space.
                if (0 < this.m_listYAxisSegments[iaxis].m_iComputedHeight)
                {
                    iActY += this.m_listYAxisSegments[iaxis].m_iComputedHeight;
                    iActY += this.m_iSegmentsGap;
                }

                // If Legend spacing is fixed, widen the plotting area by reducing segment gaps.
                if (owner.m_bAutoSpaceLegendBoxes)
                {
                    iActY += (int)m_chart.m_PanelData.legendSpaceBottom[iaxis];
                }
            }

            // If Legend spacing is fixed, widen the plotting area by reducing segment gaps.
            if (owner.m_bAutoSpaceLegendBoxes)
            {
                iActY += (int)m_chart.m_PanelData.legendSpaceTop[iYAxCount];
            }

            // Y.
            bRetVal |= !(this.m_listYAxisSegments[iYAxCount].m_iComputedMarginTop == iActY);
            this.m_listYAxisSegments[iYAxCount].m_iComputedMarginTop = iActY;

            // Height.
            var lastComputedHeight = (this.m_listYAxisSegments[iYAxCount].Height > 0) ? m_chart.m_iHeight - owner.m_iMarginBottom - iActY - 1 : 0;

            // If Legend spacing is fixed, widen the plotting area by reducing segment gaps.
            if (owner.m_bAutoSpaceLegendBoxes)
            {
                lastComputedHeight -= (int)m_chart.m_PanelData.legendSpaceBottom[iYAxCount];
            }

            bRetVal |= !(this.m_listYAxisSegments[iYAxCount].m_iComputedHeight == lastComputedHeight);
            this.m_listYAxisSegments[iYAxCount].m_iComputedHeight = lastComputedHeight;
            // The remainder can be negative when rounding, legend spacing or the gaps use up more
            // than the chart height, so it is clamped to zero. The return flag has already been
            // computed from the unclamped value.
            if (this.m_listYAxisSegments[iYAxCount].m_iComputedHeight < 0)
            {
                this.m_listYAxisSegments[iYAxCount].m_iComputedHeight = 0;
            }

            return bRetVal;

        }

        /// <summary>
        /// Allocates resources.
        /// </summary>
        internal override bool UpdateM_Chart(IChartNodeInt node)
        {
            bool bRetVal = base.UpdateM_Chart(node);
            if (this.m_listYAxisSegments != null)
            {
                foreach (YAxisSegment segment in this.m_listYAxisSegments)
                {
                    if (segment != null)
                    {
                        // The chart reference is passed on to every segment. The result is true if
                        // this node or any segment changed.
                        bRetVal |= segment.UpdateM_Chart(this);
                    }
                }
            }
            return bRetVal;
        }

        #endregion
        #region Property handlers

        /// <summary>
        /// Set x-axis title automatic placement state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        internal static void OnXAxisTitleAutoplacementChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            AxisLayout s = (AxisLayout)sender;

            bool bXAxisTitleAutoplacement = (bool)args.NewValue;
            // Each handler ignores values that are unchanged, so setting the same value again
            // causes no refresh.
            if (s.m_bXAxisTitleAutoplacement == bXAxisTitleAutoplacement)
            {
                return;
            }
            s.m_bXAxisTitleAutoplacement = bXAxisTitleAutoplacement;
            s.Refresh(LayoutRefreshFlags);
        }

        /// <summary>
        /// Set y-axis title automatic placement state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        internal static void OnYAxisTitleAutoplacementChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            AxisLayout s = (AxisLayout)sender;

            bool bYAxisTitleAutoplacement = (bool)args.NewValue;
            if (s.m_bYAxisTitleAutoplacement == bYAxisTitleAutoplacement)
            {
                return;
            }
            s.m_bYAxisTitleAutoplacement = bYAxisTitleAutoplacement;
            s.Refresh(LayoutRefreshFlags);
        }

        /// <summary>
        /// Enable or disable margins automatic placement state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        internal static void OnAutoAdjustMarginsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            AxisLayout s = (AxisLayout)sender;

            bool bAutoAdjustMargins = (bool)args.NewValue;
            if (s.m_bAutoAdjustMargins == bAutoAdjustMargins)
            {
                return;
            }
            // This goes through SetAutoAdjustMargins, so the chart margins are invalidated before
            // the layout refresh.
            s.SetAutoAdjustMargins(bAutoAdjustMargins);
            s.Refresh(LayoutRefreshFlags);
        }

        /// <summary>
        /// Set y-axis auto adjust axis gap
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        internal static void OnAutoAdjustAxisGapChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            AxisLayout s = (AxisLayout)sender;

            double dAutoAdjustAxisGap = (double)args.NewValue;
            if (s.m_dAutoAdjustAxisGap == dAutoAdjustAxisGap)
            {
                return;
            }
            s.m_dAutoAdjustAxisGap = dAutoAdjustAxisGap;
            s.Refresh(LayoutRefreshFlags);
        }

        /// <summary>
        /// Set y-axis auto layout state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        internal static void OnYAxisAutoPlacementChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            AxisLayout s = (AxisLayout)sender;

            YAxisAutoPlacement yAxisAutoPlacement = (YAxisAutoPlacement)args.NewValue;
            if (s.m_YAxisAutoPlacement == yAxisAutoPlacement)
            {
                return;
            }
            s.m_YAxisAutoPlacement = yAxisAutoPlacement;
            s.Refresh(LayoutRefreshFlags);
        }

        /// <summary>
        /// Set x-axis auto layout state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        internal static void OnXAxisAutoPlacementChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            AxisLayout s = (AxisLayout)sender;

            XAxisAutoPlacement xAxisAutoPlacement = (XAxisAutoPlacement)args.NewValue;
            if (s.m_XAxisAutoPlacement == xAxisAutoPlacement)
            {
                return;
            }
            s.m_XAxisAutoPlacement = xAxisAutoPlacement;
            s.Refresh(LayoutRefreshFlags);
        }

        /// <summary>
        /// Set y-axis arrangement
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        internal static void OnYAxesLayoutChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            AxisLayout s = (AxisLayout)sender;

            YAxesLayout yAxesArrangement = (YAxesLayout)args.NewValue;
            if (s.m_YAxesLayout == yAxesArrangement)
            {
                return;
            }
            s.m_YAxesLayout = yAxesArrangement;
            ViewXY view = s.m_owner as ViewXY;
            // Stacked and segmented layouts cannot be used together with an aspect ratio lock. In
            // that case a warning is reported and the property is forced back to Layered with
            // SetCurrentValue, so any binding is kept. It returns before the title registrations
            // are reset and before the refresh.
            if (s.m_YAxesLayout == YAxesLayout.Stacked || s.m_YAxesLayout == YAxesLayout.Segmented)
            {
                if (view != null && view.m_zoomPanOptions != null && view.m_zoomPanOptions.m_aspectRatio != null && view.m_zoomPanOptions.m_aspectRatio.m_aspectRatio != AspectRatio.OFF)
                {
                    s.m_chart.AddError(MessageSeverity.Warning,
                                                             MessageType.InvalidPropertySetting,
                                                             s,
                                                             "Aspect ratio lock " + view.m_zoomPanOptions.m_aspectRatio.m_aspectRatio.ToString() + " can only be used with Layered y axes setting.",
                                                             "",
                                                             false,
                                                             null);
                    // The field is restored before the property value, because SetCurrentValue
                    // calls this handler again and the equality check then returns early.
                    s.m_YAxesLayout = YAxesLayout.Layered;
                    s.SetCurrentValue(AxisLayout.YAxesLayoutProperty, YAxesLayout.Layered);
                    return;
                }
            }

            if (view != null)
            {
                // Title change registrations are dropped and rebuilt, because the set of segment
                // titles to track depends on the layout mode.
                view.UnRegisterTitleDirties();
                view.RegisterTitleDirties(false);
            }

            s.Refresh();
        }

        /// <summary>
        /// Set segments gap
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        internal static void OnSegmentsGapChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            AxisLayout s = (AxisLayout)sender;

            int iSegmentsGap = (int)args.NewValue;
            if (s.m_iSegmentsGap == iSegmentsGap)
            {
                return;
            }
            s.m_iSegmentsGap = iSegmentsGap;
            // Title change registrations are dropped and rebuilt, as when the layout mode changes.
            if (s.m_owner != null)
            {
                ViewXY view = s.m_owner as ViewXY;
                view.UnRegisterTitleDirties();
                view.RegisterTitleDirties(false);
            }
            s.Refresh();
        }

        /// <summary>
        /// Set auto adjust segments gap
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        internal static void OnAutoShrinkSegmentsGapChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            AxisLayout s = (AxisLayout)sender;

            bool bAutoShrinkSegmentsGap = (bool)args.NewValue;
            if (s.m_bAutoShrinkSegmentsGap == bAutoShrinkSegmentsGap)
            {
                return;
            }
            s.m_bAutoShrinkSegmentsGap = bAutoShrinkSegmentsGap;
            s.Refresh(LayoutRefreshFlags);
        }

        /// <summary>
        /// Set y-axis index for y-grid strip filling
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        internal static void OnYGridYAxisIndexChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            AxisLayout s = (AxisLayout)sender;

            int iYAxisIndex = (int)args.NewValue;
            if (s.m_iYGridAxisIndex == iYAxisIndex)
            {
                return;
            }
            s.m_iYGridAxisIndex = iYAxisIndex;
            if (s.m_owner != null)
            {
                (s.m_owner as ViewXY).UnRegisterTitleDirties();
            }
            s.Refresh();
        }
        /// <summary>
        /// Set x-axis index for x-grid strip filling
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        internal static void OnXGridXAxisIndexChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            AxisLayout s = (AxisLayout)sender;

            int iXAxisIndex = (int)args.NewValue;
            if (s.m_iXGridAxisIndex == iXAxisIndex)
            {
                return;
            }
            s.m_iXGridAxisIndex = iXAxisIndex;
            if (s.m_owner != null)
            {
                (s.m_owner as ViewXY).UnRegisterTitleDirties();
            }
            s.Refresh();
        }
        /// <summary>
        /// Enable or disable grid strip filling
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        internal static void OnAxisGridStripsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            AxisLayout s = (AxisLayout)sender;

            XYAxisGridStrips enumGridStrips = (XYAxisGridStrips)args.NewValue;
            if (s.m_axisGridStrips == enumGridStrips)
            {
                return;
            }
            s.m_axisGridStrips = enumGridStrips;
            if (s.m_owner != null)
            {
                (s.m_owner as ViewXY).UnRegisterTitleDirties();
            }
            s.Refresh();
        }
        /// <summary>
        /// Set gridstrips visibility order
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        internal static void OnGridVisibilityOrderChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            AxisLayout s = (AxisLayout)sender;

            GridVisibilityOrder enumGridVisibilityOrder = (GridVisibilityOrder)args.NewValue;
            if (s.m_gridVisibilityOrder == enumGridVisibilityOrder)
            {
                return;
            }
            s.m_gridVisibilityOrder = enumGridVisibilityOrder;
            if (s.m_owner != null)
            {
                (s.m_owner as ViewXY).UnRegisterTitleDirties();
            }

            s.Refresh();
        }

        #endregion
        #region Chart SegmentsChanged

        /// <summary>
        /// Called when segments are changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private static void OnSegmentsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            AxisLayout layoutYAxes = sender as AxisLayout;
            SegmentCollection items_new = args.NewValue as SegmentCollection;
            SegmentCollection items_old = args.OldValue as SegmentCollection;

            if (items_old != items_new)
            {
                // The field is updated first so that code running from the registration calls
                // below already sees the new collection.
                layoutYAxes.m_listYAxisSegments = items_new;
                // Clean old items.
                if (items_old != null)
                {
                    // The old collection is detached from this layout and stops sending title
                    // change notifications, so it no longer triggers refreshes of this object.
                    items_old.m_ownerRef.Target = null;
                    items_old.DeRegisterTitleNotifyCollectionChanged();
                }
                if (items_new != null)
                {
                    items_new.m_ownerRef.Target = layoutYAxes;
                    items_new.RegisterTitleNotifyCollectionChanged();
                    foreach (var segment in items_new)
                    {
                        // Each segment in the new collection is linked to this layout so that it
                        // reaches the same chart.
                        segment.UpdateM_Chart(layoutYAxes);
                    }
                }
                if (layoutYAxes.m_owner != null)
                {
                    (layoutYAxes.m_owner as ViewXY).UnRegisterTitleDirties();
                }
                layoutYAxes.Refresh();
            }
        }

        #endregion
        #region Property coercion

        /// <summary>
        /// Method coercing value for the SegmentsGap property
        /// </summary>
        /// <param name="d">Source</param>
        /// <param name="newValue">New value</param>
        /// <returns>Value to actually be set</returns>
        internal static object OnSegmentsGapCoerceValue(DependencyObject d, object newValue)
        {
            // The segment gap is clamped to the range 0 to 200 before any change callback sees it.
            // For example, -5 becomes 0 and 500 becomes 200.
            int iGap = (int)newValue;
            if (iGap < SegmentsGapMin)
            { iGap = SegmentsGapMin; }
            else if (iGap > SegmentsGapMax)
            { iGap = SegmentsGapMax; }
            return iGap;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets if place x-axis title automatically.
        /// If enabled overwrites x-axis' Title and Units two properties: VerticalAlign and DistanceToAxis.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets or sets if place x-axis title automatically. If enabled overwrites x-axis' Title and Units two properties: VerticalAlign and DistanceToAxis. This is a dependency property.")]
        public bool XAxisTitleAutoPlacement
        {
            get
            {
                return (bool)this.GetValue(XAxisTitleAutoPlacementProperty);
            }
            set
            {
                this.SetValue(XAxisTitleAutoPlacementProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if place y-axis title automatically.
        /// If enabled overwrites y-axis' Title and Units two properties: HorizontalAlign and DistanceToAxis.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets or sets if place y-axis title automatically. If enabled overwrites y-axis' Title and Units two properties: HorizontalAlign and DistanceToAxis. This is a dependency property.")]
        public bool YAxisTitleAutoPlacement
        {
            get
            {
                return (bool)this.GetValue(YAxisTitleAutoPlacementProperty);
            }
            set
            {
                this.SetValue(YAxisTitleAutoPlacementProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if calculate margins automatically.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets or sets if calculate margins automatically. This is a dependency property.")]
        public bool AutoAdjustMargins
        {
            get
            {
                return (bool)this.GetValue(AutoAdjustMarginsProperty);
            }
            set
            {
                this.SetValue(AutoAdjustMarginsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets auto adjust axis gap.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(5.0)]
        [Description("Gets or sets auto adjust axis gap. This is a dependency property.")]
        public double AutoAdjustAxisGap
        {
            get
            {
                return (double)this.GetValue(AutoAdjustAxisGapProperty);
            }
            set
            {
                this.SetValue(AutoAdjustAxisGapProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets Y axes auto placement.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(YAxisAutoPlacement.AllLeft)]
        [Description("Gets or sets Y axes auto placement. This is a dependency property.")]
        public YAxisAutoPlacement YAxisAutoPlacement
        {
            get
            {
                return (YAxisAutoPlacement)this.GetValue(YAxisAutoPlacementProperty);
            }
            set
            {
                this.SetValue(YAxisAutoPlacementProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets X axes auto placement.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(XAxisAutoPlacement.AllBottom)]
        [Description("Gets or sets X axes auto placement. This is a dependency property.")]
        public XAxisAutoPlacement XAxisAutoPlacement
        {
            get
            {
                return (XAxisAutoPlacement)this.GetValue(XAxisAutoPlacementProperty);
            }
            set
            {
                this.SetValue(XAxisAutoPlacementProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets Y axis mode, when there's several Y axes defined.
        /// This is a dependency property. 
        /// </summary>
        [DefaultValue(YAxesLayout.Layered)]
        [Description("Gets or sets Y axis mode, when there's several Y axes defined. This is a dependency property. ")]
        public YAxesLayout YAxesLayout
        {
            get
            {
                return (YAxesLayout)this.GetValue(YAxesLayoutProperty);
            }
            set
            {
                this.SetValue(YAxesLayoutProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets gap between Y axes.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(20)]
        [Description("Gets or sets gap between Y axes. This is a dependency property.")]
        public int StackedYAxesGap
        {
            // This property shares SegmentsGapProperty with SegmentsGap, so both names read and
            // write the same value.
            get
            {
                return (int)this.GetValue(SegmentsGapProperty);
            }
            set
            {
                this.SetValue(SegmentsGapProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if automatically shrink stacked Y axes gap so that all Y axes can fit in graph.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets or sets if automatically shrink stacked Y axes gap so that all Y axes can fit in graph. This is a dependency property.")]
        public bool AutoShrinkYAxesGap
        {
            get
            {
                // This property shares AutoShrinkSegmentsGapProperty with AutoShrinkSegmentsGap.
                return (bool)this.GetValue(AutoShrinkSegmentsGapProperty);
            }
            set
            {
                this.SetValue(AutoShrinkSegmentsGapProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets Y-grid fill axis index.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(0)]
        [Description("Gets or sets Y-grid fill axis index. This is a dependency property.")]
        public int YGridStripAxisIndexLayered
        {
            get
            {
                return (int)this.GetValue(YGridStripAxisIndexLayeredProperty);
            }
            set
            {
                this.SetValue(YGridStripAxisIndexLayeredProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets X-grid fill axis index.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(0)]
        [Description("Gets or sets X-grid fill axis index. This is a dependency property.")]
        public int XGridStripAxisIndex
        {
            get
            {
                return (int)this.GetValue(XGridStripAxisIndexProperty);
            }
            set
            {
                this.SetValue(XGridStripAxisIndexProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets axis grid strip.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(XYAxisGridStrips.None)]
        [Description("Gets or sets axis grid strip. This is a dependency property.")]
        public XYAxisGridStrips AxisGridStrips
        {
            get
            {
                return (XYAxisGridStrips)this.GetValue(AxisGridStripsProperty);
            }
            set
            {
                this.SetValue(AxisGridStripsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets grid visibility order.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(GridVisibilityOrder.BehindSeries)]
        [Description("Gets or sets grid visibility order. This is a dependency property.")]
        public GridVisibilityOrder GridVisibilityOrder
        {
            get
            {
                return (GridVisibilityOrder)this.GetValue(GridVisibilityOrderProperty);
            }
            set
            {
                this.SetValue(GridVisibilityOrderProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets gap between segments.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(20)]
        [Description("Gets or sets gap between segments. This is a dependency property.")]
        public int SegmentsGap
        {
            get
            {
                return (int)this.GetValue(SegmentsGapProperty);
            }
            set
            {
                this.SetValue(SegmentsGapProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if automatically shrink stacked segments gap so that all Y axes can fit in graph.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets or sets if automatically shrink stacked segments gap so that all Y axes can fit in graph. This is a dependency property.")]
        public bool AutoShrinkSegmentsGap
        {
            get
            {
                return (bool)this.GetValue(AutoShrinkSegmentsGapProperty);
            }
            set
            {
                this.SetValue(AutoShrinkSegmentsGapProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets Segments list.
        /// This is a dependency property.
        /// </summary>
        [Category("Chart")]
        [Description("Gets or sets Segments list. This is a dependency property.")]
        public SegmentCollection Segments
        {
            get
            {
                return this.GetValue(SegmentsProperty) as SegmentCollection;
            }
            set
            {
                this.SetValue(SegmentsProperty, value);
            }
        }
        #endregion

        protected override Freezable CreateInstanceCore()
        {
            // A Freezable clone starts with a new AxisLayout, which has its own default segment.
            return new AxisLayout() as Freezable;
        }

        #region Dependency properties

        /// <summary>
        /// XAxisTitleAutoplacement dependency property.
        /// </summary>
        public static readonly DependencyProperty XAxisTitleAutoPlacementProperty = DependencyProperty.Register(
            "XAxisTitleAutoPlacement",
            typeof(bool),
            typeof(AxisLayout),
            new PropertyMetadata(true, OnXAxisTitleAutoplacementChanged));

        /// <summary>
        /// YAxisTitleAutoplacement dependency property.
        /// </summary>
        public static readonly DependencyProperty YAxisTitleAutoPlacementProperty = DependencyProperty.Register(
            "YAxisTitleAutoPlacement",
            typeof(bool),
            typeof(AxisLayout),
            new PropertyMetadata(true, OnYAxisTitleAutoplacementChanged));

        /// <summary>
        /// AutoAdjustMargins dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoAdjustMarginsProperty = DependencyProperty.Register(
            "AutoAdjustMargins",
            typeof(bool),
            typeof(AxisLayout),
            new PropertyMetadata(true, OnAutoAdjustMarginsChanged));

        /// <summary>
        /// YAxisAutoAdjustGap dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoAdjustAxisGapProperty = DependencyProperty.Register(
            "AutoAdjustAxisGap",
            typeof(double),
            typeof(AxisLayout),
            new PropertyMetadata(5.0, OnAutoAdjustAxisGapChanged));

        /// <summary>
        /// YAxisAutoPlacement dependency property.
        /// </summary>
        public static readonly DependencyProperty YAxisAutoPlacementProperty = DependencyProperty.Register(
            "YAxisAutoPlacement",
            typeof(YAxisAutoPlacement),
            typeof(AxisLayout),
            new PropertyMetadata(YAxisAutoPlacement.AllLeft, OnYAxisAutoPlacementChanged));

        /// <summary>
        /// XAxisAutoPlacement dependency property.
        /// </summary>
        public static readonly DependencyProperty XAxisAutoPlacementProperty = DependencyProperty.Register(
            "XAxisAutoPlacement",
            typeof(XAxisAutoPlacement),
            typeof(AxisLayout),
            new PropertyMetadata(XAxisAutoPlacement.AllBottom, OnXAxisAutoPlacementChanged));

        /// <summary>
        /// YAxesLayout dependency property.
        /// </summary>
        public static readonly DependencyProperty YAxesLayoutProperty = DependencyProperty.Register(
            "YAxesLayout",
            typeof(YAxesLayout),
            typeof(AxisLayout),
            new PropertyMetadata(YAxesLayout.Layered, OnYAxesLayoutChanged));

        /// <summary>
        /// SegmentsGap dependency property.
        /// </summary>
        public static readonly DependencyProperty SegmentsGapProperty = ChartNode.RegisterDependencyProperty<int, AxisLayout>(
            "SegmentsGap",
            20,
            new PropertyChangedCallback(OnSegmentsGapChanged),
            new ChartNode.CoerceValueHandler(OnSegmentsGapCoerceValue),
            null);

        /// <summary>
        /// AutoShrinkSegmentsGap dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoShrinkSegmentsGapProperty = DependencyProperty.Register(
            "AutoShrinkSegmentsGap",
            typeof(bool),
            typeof(AxisLayout),
            new PropertyMetadata(true, OnAutoShrinkSegmentsGapChanged));

        /// <summary>
        /// YGridStripAxisIndexLayered dependency property.
        /// </summary>
        public static readonly DependencyProperty YGridStripAxisIndexLayeredProperty = DependencyProperty.Register(
            "YGridStripAxisIndexLayered",
            typeof(int),
            typeof(AxisLayout),
            new PropertyMetadata(0, OnYGridYAxisIndexChanged));

        /// <summary>
        /// XGridStripAxisIndex dependency property.
        /// </summary>
        public static readonly DependencyProperty XGridStripAxisIndexProperty = DependencyProperty.Register(
            "XGridStripAxisIndex",
            typeof(int),
            typeof(AxisLayout),
            new PropertyMetadata(0, OnXGridXAxisIndexChanged));

        /// <summary>
        /// AxisGridStrips dependency property.
        /// </summary>
        public static readonly DependencyProperty AxisGridStripsProperty = DependencyProperty.Register(
            "AxisGridStrips",
            typeof(XYAxisGridStrips),
            typeof(AxisLayout),
            new PropertyMetadata(XYAxisGridStrips.None, OnAxisGridStripsChanged));

        /// <summary>
        /// GridVisibilityOrder dependency property.
        /// </summary>
        public static readonly DependencyProperty GridVisibilityOrderProperty = DependencyProperty.Register(
            "GridVisibilityOrder",
            typeof(GridVisibilityOrder),
            typeof(AxisLayout),
            new PropertyMetadata(GridVisibilityOrder.BehindSeries, OnGridVisibilityOrderChanged));

        /// <summary>
        /// Segments dependency property.
        /// </summary>
        public static readonly DependencyProperty SegmentsProperty = DependencyProperty.Register(
            "Segments",
            typeof(SegmentCollection),
            typeof(AxisLayout),
            new PropertyMetadata(null, new PropertyChangedCallback(OnSegmentsChanged)));

        #endregion
    }
}
