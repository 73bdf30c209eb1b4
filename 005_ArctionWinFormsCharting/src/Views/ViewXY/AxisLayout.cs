/*
 * Holds the XY view's axis layout settings and the list of Y-axis segments, and turns the
 * segments' relative heights into pixel tops and heights. Most property setters store a value and
 * raise OnPropertyChanged. Setters that affect drawing also clear the view's render cache or
 * invalidate its layout, but only when the chart is alive. DoSegmentLayout reads the chart render
 * height, the view margins, the segment gap and, when enabled, the legend box spacing. It writes
 * m_iTop and m_iPixelHeight into each segment and reports whether anything changed. It needs
 * m_chart to be resolved, and it runs CheckOwners itself when m_chart is still unset.
 */
using System;
using System.ComponentModel;
using Arction.WinForms.Charting.Fonts;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Security.Permissions;
using System.Windows.Forms;
using Arction.Collections.Specialized;
using System.Collections.Generic;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Axes;

namespace Arction.WinForms.Charting.Views.ViewXY
{
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Axis layout.")]
    public class AxisLayout : ChartNode, IChartNodeInt
    {
        /// <summary>
        /// The two rectangle fields are marked NonSerialized and so are missing after
        /// deserialization; fresh instances are created here so later code finds them set.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_rectArea = new Arction.RenderingDefinitions.RectangleRD();
            m_rectAreaPrevious = new Arction.RenderingDefinitions.RectangleRD();
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public AxisLayout()
        {
            // Both constructors go through Init, so a constructed layout always starts with
            // exactly one Y-axis segment.
            Init();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public AxisLayout(ViewXY owner) :
            base(owner)
        {
            Init();
        }

        /// <summary>
        /// Common constructor code.
        /// </summary>
        private void Init()
        {
            //Add default segments.
            YAxisSegment seg1 = new YAxisSegment(this);
            // The default segment keeps the list non-empty; with an empty list DoSegmentLayout
            // returns false without laying anything out.
            m_listYAxisSegments.Add(seg1);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_listYAxisSegments != null)
                {
                    // Segments in the list are disposed together with the layout, only on the
                    // disposing path; the base disposal runs in both cases.
                    ExtensionsClass.DisposeItems(m_listYAxisSegments);
                }
            }

            base.Dispose(disposing);
        }

        public override string ToString()
        {
            return "";
        }

        #region Internal

        /// <summary>
        /// Do layout when Y axis layout is stacked or segmented.
        /// Returns true if internal variables changed.
        /// </summary>
        internal bool DoSegmentLayout(ViewXY view)
        {
            //Nothing to do.
            if (view == null)
            {
                // A null view gives no margins or flags to work from, so nothing is laid out and
                // no change is reported.
                return false;
            }

            //Check that owner chain is resolved.
            if (m_chart == null)
            {
                //Resolve owner references.
                CheckOwners(view);
            }
            // CheckOwners may still leave m_chart unset; without the chart there is no render
            // height or legend spacing to use.
            if (m_chart == null)
            {
                return false;
            }

            //Check that Y axes exist.
            int ySegments = m_listYAxisSegments.Count - 1;
            // ySegments is the index of the last segment, not a count: one segment gives 0, and an
            // empty list gives -1 and stops here.
            if (ySegments < 0)
            {
                return false;
            }

            #region Calculate visible segments total height

            //Sum visible segments Height values.
            double perSum = 0;
            // Only segments with a positive relative height count as visible, and gaps are
            // reserved only between visible ones. Example: render height 600, top margin 40,
            // bottom margin 60, gap 20 and heights 1, 1, 2 give three visible segments, perSum 4
            // and 600 - 40 - 60 - 2*20 - 2 = 458 pixels to share.
            int visibleSegments = 0;
            for (int i = 0; i <= ySegments; i++)
            {
                double segHeight = m_listYAxisSegments[i].m_dHeight;
                perSum += segHeight;
                if (segHeight > 0)
                {
                    visibleSegments++;
                }
            }

            #endregion


            //Calculate total height available for segments. 
            double iSegmentsHeight = (double)(m_chart.m_iRenderHeight - view.m_iMarginTop - view.m_iMarginBottom - ((visibleSegments - 1) * m_iSegmentsGap) - 2);

            // Count space for legend boxes.
            if (view.m_bAutoSpaceLegendBoxes)
            {
                // With legend box spacing enabled, the space above and below every segment is
                // taken out of the shared height. The spacing arrays must have an entry for each
                // segment index up to ySegments.
                for (int i = 0; i <= ySegments; i++)
                {
                    iSegmentsHeight -= m_chart.m_legendBoxSpacing.m_adSpaceAbove[i];
                    iSegmentsHeight -= m_chart.m_legendBoxSpacing.m_adSpaceBelow[i];
                }
            }

            // Clamped so that a lack of space never yields negative proportional heights for the
            // upper segments.
            if (iSegmentsHeight < 0)
                iSegmentsHeight = 0;

            #region Margins and heights

            // Margins are adjusted to match heights.

            // first segment
            int top = view.m_iMarginTop + 1;
            // are segment margins altered
            bool bAltered = false;

            int height = 0;

            // Every segment except the last gets a height proportional to its share of perSum,
            // rounded to the nearest pixel. The last segment is handled after the loop and absorbs
            // the rounding error.
            for (int i = 0; i < ySegments; i++)
            {
                // space for legend box
                if (view.m_bAutoSpaceLegendBoxes)
                    top += (int)m_chart.m_legendBoxSpacing.m_adSpaceAbove[i];

                // determine changes
                bAltered |= m_listYAxisSegments[i].m_iTop != top;
                // top starts one pixel below the top margin and moves down segment by segment.
                // Each stored value is compared before it is overwritten, so bAltered records any
                // change. In the example, segment 0 gets top 41 and height (int)(1 / 4 * 458 +
                // 0.5) = 115.
                m_listYAxisSegments[i].m_iTop = top;

                // height of upper segments
                height = perSum > 0 ? (int)(m_listYAxisSegments[i].m_dHeight / perSum * iSegmentsHeight + 0.5) : 0;


                // determine changes
                bAltered |= m_listYAxisSegments[i].m_iPixelHeight != height;
                m_listYAxisSegments[i].m_iPixelHeight = height;

                // top of next segment
                // NOTE: Because of individual board bounds, the real distribution
                //       shall be calculated during precompilation.
                if (0 < m_listYAxisSegments[i].m_iPixelHeight)
                {
                    // A segment with zero pixel height takes neither space nor a gap, so the next
                    // segment starts at the same top. In the example top becomes 41 + 115 + 20 =
                    // 176 for segment 1, and then 311 for the last segment.
                    top += m_listYAxisSegments[i].m_iPixelHeight;
                    top += m_iSegmentsGap;
                }

                // extra segment for legend box
                if (view.m_bAutoSpaceLegendBoxes)
                    top += (int)m_chart.m_legendBoxSpacing.m_adSpaceBelow[i];
            }

            // final segment
            if (view.m_bAutoSpaceLegendBoxes)
                top += (int)m_chart.m_legendBoxSpacing.m_adSpaceAbove[ySegments];

            // determine changes
            bAltered |= m_listYAxisSegments[ySegments].m_iTop != top;
            // The last segment's height is measured from its top down to the bottom margin instead
            // of from its share. In the example this is 600 - 60 - 311 - 1 = 228, one pixel under
            // its 229 share because the upper segments rounded up. It is 0 when the segment's
            // Height property is not positive.
            m_listYAxisSegments[ySegments].m_iTop = top;

            // final graph height
            height = m_listYAxisSegments[ySegments].Height > 0 ? m_chart.m_iRenderHeight - view.m_iMarginBottom - top - 1 : 0;

            // extra segment for legend box
            if (view.m_bAutoSpaceLegendBoxes)
                height -= (int)m_chart.m_legendBoxSpacing.m_adSpaceBelow[ySegments];

            // determine changes
            bAltered |= m_listYAxisSegments[ySegments].m_iPixelHeight != height;
            // Subtracting the legend spacing below can make the height negative; it is clamped to
            // zero after the change check.
            m_listYAxisSegments[ySegments].m_iPixelHeight = height;

            // minimum height is zero
            if (m_listYAxisSegments[ySegments].m_iPixelHeight < 0)
                m_listYAxisSegments[ySegments].m_iPixelHeight = 0;

            #endregion

            // True when any segment's top or pixel height differs from the value stored by the
            // previous call.
            return bAltered;
        }

        /// <summary>
        /// Check memory leakage of each object in element list: Find if there are same objects, that are pointing to different parents.
        /// </summary>
        internal override bool CheckOwners(IChartNodeInt node)
        {
            // The layout's own owners are checked first, then each non-null segment is checked
            // against this layout; the results are OR-ed so that a change anywhere is reported.
            bool altered = base.CheckOwners(node);
            if (m_listYAxisSegments != null)
            {
                foreach (YAxisSegment seg in m_listYAxisSegments)
                {
                    if (seg != null)
                    {
                        altered |= seg.CheckOwners(this);
                    }
                }
            }

            return altered;
        }

        #endregion


        #region Public properties

        /// <summary>
        /// Place X-axis title automatically.
        /// If enabled overwrites X-axis' Title and Units two properties: VerticalAlign and DistanceToAxis.
        /// </summary>
        [DefaultValue(true)]
        [Description("Place X-axis title automatically. If enabled overwrites X-axis' Title and Units two properties: VerticalAlign and DistanceToAxis.")]
        public bool XAxisTitleAutoPlacement
        {
            get
            {
                return m_bXAxisTitleAutoplacement;
            }
            set
            {
                m_bXAxisTitleAutoplacement = value;

                // The title placement, margin, axis gap and auto placement setters notify with
                // code 1024, while the grid, layout, segment and gap setters pass 0.
                OnPropertyChanged(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Place Y-axis title automatically.
        /// If enabled overwrites Y-axis' Title and Units two properties: HorizontalAlign and DistanceToAxis.
        /// </summary>
        [DefaultValue(true)]
        [Description("Place Y-axis title automatically. If enabled overwrites Y-axis' Title and Units two properties: HorizontalAlign and DistanceToAxis.")]
        public bool YAxisTitleAutoPlacement
        {
            get
            {
                return m_bYAxisTitleAutoplacement;
            }
            set
            {
                m_bYAxisTitleAutoplacement = value;

                OnPropertyChanged(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Calculate margins automatically.
        /// </summary>
        [DefaultValue(true)]
        [Description("Calculate margins automatically.")]
        public bool AutoAdjustMargins
        {
            get
            {
                return m_bAutoAdjustMargins;
            }
            set
            {
                SetAutoAdjustMargins(value);
            
                OnPropertyChanged(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Auto adjust axis gap
        /// </summary>
        [DefaultValue(5.0)]
        [Description("Auto adjust axis gap")]
        public double AutoAdjustAxisGap
        {
            get
            {
                return m_dAutoAdjustAxisGap;
            }
            set
            {
                m_dAutoAdjustAxisGap = value;

                OnPropertyChanged(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Y-axes auto placement.
        /// </summary>
        [DefaultValue(YAxisAutoPlacement.AllLeft)]
        [Description("Y-axes auto placement.")]
        public YAxisAutoPlacement YAxisAutoPlacement
        {
            get
            {
                return m_YAxisAutoPlacement;
            }
            set
            {
                m_YAxisAutoPlacement = value;

                OnPropertyChanged(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// X-axes auto placement.
        /// </summary>
        [DefaultValue(XAxisAutoPlacement.AllBottom)]
        [Description("X-axes auto placement.")]
        public XAxisAutoPlacement XAxisAutoPlacement
        {
            get
            {
                return m_XAxisAutoPlacement;
            }
            set
            {
                m_XAxisAutoPlacement = value;

                OnPropertyChanged(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Y-Axes layout.
        /// </summary>
        [DefaultValue(YAxesLayout.Layered)]
        [Description("Y-Axes layout.")]
        public YAxesLayout YAxesLayout
        {
            get
            {
                return m_YAxesLayout;
            }
            set
            {
                m_YAxesLayout = value;

                if (m_YAxesLayout == YAxesLayout.Stacked || m_YAxesLayout == YAxesLayout.Segmented)
                {
                    // Stacked and Segmented are rejected while the zoom and pan aspect ratio is
                    // anything but Flexible. In that case a warning is reported, the value falls
                    // back to Layered, and the setter returns without clearing caches or raising a
                    // notification.
                    if (ExtensionsClass.IsAlive(m_chart, false) && m_chart.m_viewXY != null && m_chart.m_viewXY.m_zoomPanOptions != null && m_chart.m_viewXY.m_zoomPanOptions.m_aspectRatio != null &&
                        m_chart.m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ZoomPanOptions.AspectRatioOptions.Flexible)
                    {
                        //Invalid
                        m_chart.ReportMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, "YAxesLayout Stacked or Segmented cannot be used when Zooming & panning options AspectRatio is set '" + m_chart.m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio.ToString() + "'", "", false, null);
                        m_YAxesLayout = YAxesLayout.Layered;
                        return;
                    }
                }

                #region Avoid flicker
                // For an accepted value, the render cache is cleared and the layout is invalidated
                // before listeners are notified.
                if (ExtensionsClass.IsAlive(m_chart, false) && m_chart.m_viewXY != null)
                {
                    //Avoid flicker.
                    m_chart.m_viewXY.ClearRenderCache();
                    m_chart.m_viewXY.InvalidateLayout(false);
                }
                #endregion

                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Vertical gap between graph segments, when stacked or segmented view is used. 
        /// </summary>
        [DefaultValue(20)]
        [Description("Vertical gap between graph segments, when stacked or segmented view is used.")]
        public int SegmentsGap
        {
            get
            {
                return m_iSegmentsGap;
            }

            set
            {
                m_iSegmentsGap = value;

                // The gap is clamped to 0..200 pixels: -5 becomes 0 and 500 becomes 200.
                // DoSegmentLayout subtracts it once for each pair of adjacent visible segments.
                if (m_iSegmentsGap < 0)
                {
                    m_iSegmentsGap = 0;
                }
                else if (m_iSegmentsGap > 200)
                {
                    m_iSegmentsGap = 200;
                }

                #region Avoid flicker
                if (ExtensionsClass.IsAlive(m_chart, false) && m_chart.m_viewXY != null)
                {
                    //Avoid flicker.
                    m_chart.m_viewXY.InvalidateLayout(false);
                    m_chart.m_viewXY.ClearRenderCache();
                }
                #endregion

                //Notify parent views etc.
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Automatically shrink segments gap so that all segments can fit in graph.
        /// </summary>
        [DefaultValue(true)]
        [Description("Automatically shrink segments gap so that all segments can fit in graph.")]
        public bool AutoShrinkSegmentsGap
        {
            get
            {
                return m_bAutoShrinkSegmentsGap;
            }

            set
            {
                m_bAutoShrinkSegmentsGap = value;

                OnPropertyChanged(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Grid visibility order.
        /// Note each axis has individual controls for major and minor grid visibility, color, line style etc.
        /// </summary>
        [DefaultValue(GridVisibilityOrder.BehindSeries)]
        [Description("Grid visibility order. Note each axis has individual controls for major and minor grid visibility, color, line style etc. ")]
        public GridVisibilityOrder GridVisibilityOrder
        {
            get
            {
                return m_gridVisibilityOrder;
            }
            set
            {
                m_gridVisibilityOrder = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Y-grid strip fill axis index.
        /// </summary>
        [DefaultValue(0)]
        [Description("Y-grid strip fill axis index.")]
        public int YGridStripAxisIndexLayered
        {
            get
            {
                return m_iYGridAxisIndex;
            }
            set
            {
                m_iYGridAxisIndex = value;

                #region Avoid flicker
                // A new strip axis index only clears the render cache; unlike the YAxesLayout and
                // SegmentsGap setters, it does not invalidate the layout.
                if (ExtensionsClass.IsAlive(m_chart, false) && m_chart.m_viewXY != null)
                {
                    //Avoid flicker.
                    m_chart.m_viewXY.ClearRenderCache();
                }
                #endregion

                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// X-grid strip fill axis index.
        /// </summary>
        [DefaultValue(0)]
        [Description("X-grid strip fill axis index.")]
        public int XGridStripAxisIndex
        {
            get
            {
                return m_iXGridAxisIndex;
            }
            set
            {
                m_iXGridAxisIndex = value;

                #region Avoid flicker
                if (ExtensionsClass.IsAlive(m_chart, false) && m_chart.m_viewXY != null)
                {
                    //Avoid flicker.
                    m_chart.m_viewXY.ClearRenderCache();
                }
                #endregion

                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Axis grid strips.
        /// </summary>
        [DefaultValue(XYAxisGridStrips.None)]
        [Description("Axis grid strips.")]
        public XYAxisGridStrips AxisGridStrips
        {
            get
            {
                return m_axisGridStrips;
            }
            set
            {
                m_axisGridStrips = value;

                #region Avoid flicker
                if (ExtensionsClass.IsAlive(m_chart, false) && m_chart.m_viewXY != null)
                {
                    //Avoid flicker.
                    m_chart.m_viewXY.ClearRenderCache();
                }
                #endregion

                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Y-axis segments list.
        /// </summary>
        public List<YAxisSegment> Segments
        {
            get
            {
                return m_listYAxisSegments;
            }
            set
            {
                m_listYAxisSegments = value;
                // The whole list is replaced; the previous segments are not disposed here, and the
                // next DoSegmentLayout works on the new list.
                OnPropertyChanged(this, this, 0u, "");
            }
        }
        #endregion


        #region Internal variables

        internal int m_iYGridAxisIndex = 0;
        internal int m_iXGridAxisIndex = 0;
        internal XYAxisGridStrips m_axisGridStrips = XYAxisGridStrips.None;
        internal GridVisibilityOrder m_gridVisibilityOrder = GridVisibilityOrder.BehindSeries;

        internal bool m_bXAxisTitleAutoplacement = true;
        internal bool m_bYAxisTitleAutoplacement = true;
        internal bool m_bAutoAdjustMargins = true;
        internal double m_dAutoAdjustAxisGap = 5;
        internal YAxisAutoPlacement m_YAxisAutoPlacement = YAxisAutoPlacement.AllLeft;
        internal XAxisAutoPlacement m_XAxisAutoPlacement = XAxisAutoPlacement.AllBottom;
        internal YAxesLayout m_YAxesLayout = YAxesLayout.Layered;
        /// <summary>
        /// Pixel gap between visible segments, kept within 0..200 by the SegmentsGap setter.
        /// </summary>
        internal int m_iSegmentsGap = 20;
        internal bool m_bAutoShrinkSegmentsGap = true;

        /// <summary>
        /// List of available axis segments.
        /// </summary>
        internal List<YAxisSegment> m_listYAxisSegments = new List<YAxisSegment>();

        /// <summary>
        /// Excluded from serialization and recreated in OnDeserialized.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingDefinitions.RectangleRD m_rectArea;
        [NonSerialized]
        internal Arction.RenderingDefinitions.RectangleRD m_rectAreaPrevious;

        #endregion

        #region private
        private void SetAutoAdjustMargins(bool value)
        {
            // Margins are invalidated only when the chart is alive and the value really changes.
            // The comparison has to run before the field is overwritten, or a change could never
            // be detected.
            if (ExtensionsClass.IsAlive(m_chart, false) &&
                m_bAutoAdjustMargins != value)
            {
                m_chart.InvalidateMargins(false);
            }

            // The value is stored even when the chart is not alive, so it takes effect once the
            // chart exists.
            m_bAutoAdjustMargins = value;
        }

        #endregion
    }    
}
