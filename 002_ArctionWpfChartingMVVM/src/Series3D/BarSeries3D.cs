/*
 * Keeps an array of 3D bar values for a WPF chart and turns each one into draw items: a bar mesh,
 * plus optional value labels and series titles, placed according to the view's bar grouping mode.
 * Data arrives through AddValues and AddValue, the Values dependency property or LoadFromCSV. Each
 * of these paths marks data changed or frees draw data, and BarSeries3DCalculateAll later rebuilds
 * m_drawItems from scratch. IsPositionOver and the data cursor hit-test the bounding boxes stored
 * on those draw items, and the cursor reruns CalculateForOne for the hit index to find that bar's
 * top. Most public dependency properties have a change callback that copies the new value into an
 * internal field read by the geometry code and then invalidates the series.
 */
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.DataCursor;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using SharpDX;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;

namespace Arction.Wpf.ChartingMVVM.Series3D
{
    #region BarSeries3D

    /// <summary>
    /// Class that encloses all Bar Series related functionality
    /// </summary>
    [Serializable]
    [Description("3D Bar series.")]
    public class BarSeries3D : SeriesBase3D, IDataCursor<PointDouble3D>
    {


        /// <summary>
        /// Draw items built by BarSeries3DCalculateAll: one Bar item per non-null value, plus Title
        /// and Value label items when those are visible. IsPositionOver walks this list, so hit
        /// testing reflects the last build. The list is not serialized and is recreated in
        /// OnDeserialized.
        /// </summary>
        [NonSerialized]
        internal List<DrawItemData3D> m_drawItems;

        /// <summary>
        /// Initial value count
        /// </summary>
        protected const int ciValueInitialCount = 0;

        /// <summary>
        /// Guards the array, count and running-sum updates in AddValues and Clear. As a
        /// non-serialized field it would be null after deserialization, so OnDeserialized creates a
        /// new one.
        /// </summary>
        [NonSerialized]
        private object m_lockObject = new object();

        /// <summary>
        /// Slot of this series along the Z axis in Manhattan grouping. CalculateForOne and the
        /// Manhattan title both place the series at Z minimum + step / 2 + slot * step. With a Z
        /// range of 0 to 30 and three visible series the step is 10, so slot 1 lands at Z = 15.
        /// </summary>
        [NonSerialized]
        internal int m_iManhattanIndex;

        [NonSerialized]
        internal double m_yMinSum;

        [NonSerialized]
        internal double m_ySum;

        /// <summary>
        /// Index of the bar last found by GetNearestDataPoint, or -1 when the cursor is over no
        /// bar. GetDataPointColor returns a transparent color while it is negative.
        /// </summary>
        [NonSerialized]
        private int m_cursorValueIndex = -1;


        #region Public Properties

        /// <summary>
        /// Backing store for the values. AddValues grows it with headroom, so it can be longer than
        /// m_iActualPointCount. Only the first m_iActualPointCount slots hold data, and any of them
        /// may be null, which the getters and the build loop skip.
        /// </summary>
        internal BarSeriesValue3D[] m_aValues;

        /// <summary>
        /// Number of filled slots at the front of m_aValues. The getters, the build loop and the
        /// data cursor use it as their bound rather than the array length.
        /// </summary>
        internal int m_iActualPointCount = 0;

        /// <summary>
        /// Internal copy of ValueLabelSettings that the build loop reads;
        /// OnValueLabelSettingsChanged and SetValueLabelStyle keep it in step.
        /// </summary>
        internal ValueTitle3DBar m_valueLabelStyle;

        /// <summary>
        /// Gets or sets values array. This is a dependency property.
        /// </summary>
        [Description("Gets or sets values array. This is a dependency property.")]
        public BarSeriesValue3D[] Values
        {
            get
            {
                // AddValues pushes its own backing array into this property, so the array read
                // here can be longer than ValueCount, with unused trailing slots set to null.
                return (BarSeriesValue3D[])GetValue(ValuesProperty);
            }
            set
            {
                SetValue(ValuesProperty, value);
            }
        }

        /// <summary>
        /// Gets value count stored in the Values array. This is a dependency property.
        /// </summary>
        [Description("Gets value count stored in the Values array. This is a dependency property.")]
        public int ValueCount
        {
            // Written only from inside the series through SetCurrentValue, set to
            // m_iActualPointCount after each add, clear or Values change. Its change callback does
            // nothing.
            get { return (int)GetValue(ValueCountProperty); }
        }


        /// <summary>
        /// Gets or sets series value text display properties. This is a dependency property.
        /// </summary>
        [Description("Gets or sets series value text display properties. This is a dependency property.")]
        public ValueTitle3DBar ValueLabelSettings
        {
            get { return (ValueTitle3DBar)GetValue(ValueLabelSettingsProperty); }
            set { SetValue(ValueLabelSettingsProperty, value); }
        }



        /// <summary>
        /// Internal copy of Title, read by the build and the data cursor; OnTitleChanged keeps it
        /// in step, and Dispose sets it to null.
        /// </summary>
        internal SeriesTitle3DBar m_title;

        /// <summary>
        /// Gets or sets series title. This is a dependency property.
        /// </summary>
        [Description("Gets or sets series title. This is a dependency property.")]
        public SeriesTitle3DBar Title
        {
            get { return (SeriesTitle3DBar)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }


        /// <summary>
        /// Bottom of every bar in the Manhattan and grouped modes, and the height the Manhattan and
        /// stacked titles start from. Stacked bars instead start from 0 (1 on a logarithmic Y
        /// axis), raised by their m_indexY.
        /// </summary>
        internal double m_dBaseLevel = 0;

        /// <summary>
        /// Gets or sets base level. This is a dependency property.
        /// </summary>
        [Description("Gets or sets base level. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double BaseLevel
        {
            get { return (double)GetValue(BaseLevelProperty); }
            set { SetValue(BaseLevelProperty, value); }
        }

        /// <summary>
        /// Internal copy of Shape. The build picks each bar's mesh builder from it, and Ellipsoid
        /// takes a separate path with its own sphere per bar.
        /// </summary>
        internal BarShape3D m_shape = BarShape3D.Simple;

        /// <summary>
        /// Gets or sets bar shape. This is a dependency property.
        /// </summary>
        [Description("Gets or sets bar shape. This is a dependency property.")]
        [DefaultValue(BarShape3D.Simple)]
        public BarShape3D Shape
        {
            get { return (BarShape3D)GetValue(ShapeProperty); }
            set { SetValue(ShapeProperty, value); }
        }


        /// <summary>
        /// Internal copy of BarWidth in view units. The grouped layouts measure bar and group
        /// widths with it, except GroupedIndexedFitWidth, which derives its own width.
        /// </summary>
        internal double m_dBarWidth = 2;

        /// <summary>
        /// Gets or sets bar width. This is a dependency property.
        /// </summary>
        [Description("Gets or sets bar width. This is a dependency property.")]
        [DefaultValue(typeof(double), "2")]
        public double BarWidth
        {
            get { return (double)GetValue(BarWidthProperty); }
            set { SetValue(BarWidthProperty, value); }
        }


        /// <summary>
        /// Internal copy of BarDepth in view units. It sets the depth of box-like meshes, the
        /// ellipsoid scale and every bar's bounding box.
        /// </summary>
        private double m_dBarDepth = 2;

        /// <summary>
        /// Gets or sets bar depth. This is a dependency property.
        /// </summary>
        [Description("Gets or sets bar depth. This is a dependency property.")]
        [DefaultValue(typeof(double), "2")]
        public double BarDepth
        {
            get { return (double)GetValue(BarDepthProperty); }
            set { SetValue(BarDepthProperty, value); }
        }


        /// <summary>
        /// Internal copy of CornerPercentage. Beveled and rounded-cylinder bars turn it into a
        /// corner size of percentage * bar width / 100, so 25 with a width of 2 gives 0.5.
        /// </summary>
        private double m_dCornerPercentage = 25;

        /// <summary>
        /// Gets or sets corner percentage on roudend cylinder and beveled styles. This is a dependency property.
        /// </summary>
        [Description("Gets or sets corner percentage on roudend cylinder and beveled styles. This is a dependency property.")]
        [DefaultValue(typeof(double), "25")]
        public double CornerPercentage
        {
            get { return (double)GetValue(CornerPercentageProperty); }
            set { SetValue(CornerPercentageProperty, value); }
        }

        /// <summary>
        /// Internal copy of DetailLevel, passed to the round meshes as their segment count.
        /// Ellipsoid spheres use half of it in each direction and rounded cylinders use a quarter
        /// for corner segments, so the default of 60 gives 30 and 15.
        /// </summary>
        private int m_iDetailLevel = 60;

        /// <summary>
        /// Gets or sets detail level on some draw styles. This is a dependency property.
        /// </summary>
        [Description("Gets or sets detail level on some draw styles. This is a dependency property.")]
        [DefaultValue(60)]
        public int DetailLevel
        {
            get { return (int)GetValue(DetailLevelProperty); }
            set { SetValue(DetailLevelProperty, value); }
        }


        #endregion

        #region Contructor


        /// <summary>
        /// Initializes a new instance of the <see cref="BarSeries3D"/> class
        /// </summary>
        public BarSeries3D()
            : base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
        {
            // The parameterless form passes no owner view and binds all three axes to the primary
            // ones, then shares its setup with the other constructor.
            Construct();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BarSeries3D"/> class
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="xAxis"></param>
        /// <param name="yAxis"></param>
        /// <param name="zAxis"></param>
        public BarSeries3D(Views.View3D.View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner, xAxis, yAxis, zAxis)
        {
            // Both constructors end in Construct, so the draw item list, value label and title
            // exist before any data is added.
            Construct();
        }


        /// <summary>
        /// Reads the title's render color directly. m_title is set by Construct, is never left null
        /// by SetTitleStyle, and is set to null by Dispose.
        /// </summary>
        internal override ColorRD GetTitleColor()
        {
            return m_title.m_color;
        }


        /// <summary>
        /// Constructor code
        /// </summary>
        void Construct()
        {
            // Creates the empty draw item list first, then the default value label and title
            // objects, each pushed into its dependency property.
            m_drawItems = new List<DrawItemData3D>();

            SetDefaultValueStyle();
            SetDefaultTitle();

        }

        /// <summary>
        /// Builds a hidden value label: black text, an outer border of width 2, a light gray
        /// color-only fill with a radial gradient setting, and no shadow. The internal fields are
        /// written first and then copied into the label's dependency properties so both agree. If
        /// OnValueLabelSettingsChanged runs for the final SetCurrentValue, it finds
        /// m_valueLabelStyle already holding the same object and returns at its equality check, so
        /// it does not call SetValueLabelStyle again.
        /// </summary>
        void SetDefaultValueStyle()
        {
            // valueLabelStyle
            m_valueLabelStyle = new ValueTitle3DBar(this, ChartPropertyType.SeriesValueStyle);
            m_valueLabelStyle.m_shadow.InheritChartFromYNode(m_title);
            m_valueLabelStyle.m_bVisible = false;
            // The number shown on each bar does not come from this text; BarSeries3DCalculateAll
            // formats the bar's Y value through ValueToString.
            m_valueLabelStyle.m_strTitleText = "0.00";
            m_valueLabelStyle.m_dAngle = 0;
            ChartTools.SetColorRD(ref m_valueLabelStyle.m_color, ColorRD.Black, ref m_valueLabelStyle.m_colorUI);
            m_valueLabelStyle.m_border.m_style = BorderType.Outer;
            m_valueLabelStyle.m_border.m_dWidth = 2;
            m_valueLabelStyle.m_fill.m_enumStyle = RectFillStyle.ColorOnly;
            m_valueLabelStyle.m_fill.m_enumGradientFillType = GradientFill.Radial;
            ChartTools.SetColorRD(ref m_valueLabelStyle.m_fill.m_color, ColorRD.LightGray, ref m_valueLabelStyle.m_fill.m_colorUI);
            ChartTools.SetColorRD(ref m_valueLabelStyle.m_fill.m_colorGradient, ColorRD.DarkGray, ref m_valueLabelStyle.m_fill.m_colorGradientUI);
            m_valueLabelStyle.m_shadow.m_style = TextShadowStyle.Off;

            //Dependency props
            m_valueLabelStyle.SetCurrentValue(TitleBase.VisibleProperty, m_valueLabelStyle.m_bVisible);
            // Copies the field values above into the matching dependency properties; without this,
            // the properties would keep their registered defaults rather than the values set in
            // the fields.
            m_valueLabelStyle.SetCurrentValue(TitleBase.TextProperty, m_valueLabelStyle.m_strTitleText);
            m_valueLabelStyle.SetCurrentValue(TitleBase.AngleProperty, m_valueLabelStyle.m_dAngle);
            m_valueLabelStyle.SetCurrentValue(TitleBase.ColorProperty, m_valueLabelStyle.m_color.CreateSolidColorBrush());
            //Border stuff
            m_valueLabelStyle.m_border.SetCurrentValue(Border.StyleProperty, m_valueLabelStyle.m_border.m_style);
            m_valueLabelStyle.m_border.SetCurrentValue(Border.WidthProperty, m_valueLabelStyle.m_border.m_dWidth);
            m_valueLabelStyle.m_fill.SetCurrentValue(Fill.StyleProperty, m_valueLabelStyle.m_fill.m_enumStyle);
            m_valueLabelStyle.m_fill.SetCurrentValue(Fill.GradientFillProperty, m_valueLabelStyle.m_fill.m_enumGradientFillType);
            m_valueLabelStyle.m_fill.SetCurrentValue(Fill.ColorProperty, m_valueLabelStyle.m_fill.m_color.CreateSolidColorBrush());
            m_valueLabelStyle.m_fill.SetCurrentValue(Fill.GradientColorProperty, m_valueLabelStyle.m_fill.m_colorGradient.CreateSolidColorBrush());
            m_valueLabelStyle.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_valueLabelStyle.m_shadow.m_style);

            //Dependency props
            SetCurrentValue(ValueLabelSettingsProperty, m_valueLabelStyle);
        }

        /// <summary>
        /// Builds a hidden red series title with the text "Bar Series 3D". It has a
        /// semi-transparent black shadow offset by one in each direction but switched off. Each
        /// field is copied into its dependency property the same way as in SetDefaultValueStyle.
        /// The title text also serves as the series name returned by GetNameAtDataPointIndex.
        /// </summary>
        internal void SetDefaultTitle()
        {
            // title
            m_title = new SeriesTitle3DBar(this, ChartPropertyType.SeriesStyle);
            m_title.m_bVisible = false;
            m_title.m_dAngle = 0;
            ChartTools.SetColorRD(ref m_title.m_color, ColorRD.Red, ref m_title.m_colorUI);
            ChartTools.SetColorRD(ref m_title.m_shadow.m_color, ColorRD.FromArgb(200, ColorRD.Black), ref m_title.m_shadow.m_colorUI);
            m_title.m_shadow.m_offset.m_iX = 1;
            m_title.m_shadow.m_offset.m_iY = 1;
            m_title.m_shadow.m_style = TextShadowStyle.Off;
            m_title.m_strTitleText = "Bar Series 3D";

            //Dependency props
            m_title.SetCurrentValue(TitleBase.VisibleProperty, m_title.m_bVisible);
            m_title.SetCurrentValue(TitleBase.AngleProperty, m_title.m_dAngle);
            m_title.SetCurrentValue(TitleBase.ColorProperty, m_title.m_color.CreateSolidColorBrush());
            m_title.m_shadow.SetCurrentValue(TextShadow.DropColorProperty, m_title.m_shadow.m_color.CreateSolidColorBrush());
            m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.XProperty, m_title.m_shadow.m_offset.m_iX);
            m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.YProperty, m_title.m_shadow.m_offset.m_iY);
            m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
            m_title.SetCurrentValue(TitleBase.TextProperty, m_title.m_strTitleText);

            //Dependency props
            SetCurrentValue(TitleProperty, m_title);
        }

        /// <summary>
        /// Swaps in a new value label. The old one is disposed only when it is a different object,
        /// so setting the same label again keeps it alive. A non-null label is attached to this
        /// series through InheritChartFromYNode. Null is replaced by a fresh default from
        /// SetDefaultValueStyle, so this method never leaves m_valueLabelStyle null.
        /// </summary>
        void SetValueLabelStyle(ValueTitle3DBar valueLabelStyle)
        {
            if (m_valueLabelStyle != null && m_valueLabelStyle != valueLabelStyle)
                m_valueLabelStyle.Dispose();

            m_valueLabelStyle = valueLabelStyle;
            if (m_valueLabelStyle != null)
                m_valueLabelStyle.InheritChartFromYNode(this);
            else
                SetDefaultValueStyle();

        }

        /// <summary>
        /// Same rules as SetValueLabelStyle, for the series title: a different old title is
        /// disposed, a new one is attached to the series, and null brings back the default from
        /// SetDefaultTitle.
        /// </summary>
        void SetTitleStyle(SeriesTitle3DBar seriesTitleStyle)
        {
            if (m_title != null && m_title != seriesTitleStyle)
                m_title.Dispose();

            m_title = seriesTitleStyle;
            if (m_title != null)
                m_title.InheritChartFromYNode(this);
            else
                SetDefaultTitle();

        }

        #endregion

        #region Setting Series Data

        /// <summary>
        /// Running sum of |Y| over the values added by AddValues; adding Y = 3 and Y = -2 raises it
        /// by 5. Clear and FreeDrawData reset it to 0.
        /// </summary>
        [NonSerialized]
        internal double m_yMaxSum = 0;

        /// <summary>
        /// Adds values to the current series
        /// </summary>
        /// <param name="values"></param>
        /// <param name="invalidateChart"></param>
        /// <returns>New point count</returns>
        public int AddValues(BarSeriesValue3D[] values, bool invalidateChart)
        {
            // Appends under the lock, then publishes the array and count through dependency
            // properties outside it, and optionally invalidates. There are three storage cases:
            // the first add copies into an exact-size array, exceeding capacity reallocates at 1.5
            // times the needed size, and otherwise values go into the free slots in place. A null
            // values array throws when its Length is read; null entries inside it are stored as
            // they are. Returns the new count, or the old count when allocation fails twice.
            var dummyPointCount = 0;

            lock (m_lockObject)
            {

                var newPointCount = values.Length;

                // Each value records this series as its owner before it is stored.
                for (int i = 0; i < newPointCount; i++)
                {
                    if (values[i] != null)
                        values[i].m_owner = this;
                }

                // Flags a rebuild of the draw items and marks min/max as stale so they are
                // recalculated; both flags stay set even if allocation fails below.
                m_bDataChanged = true;

                m_bMinMaxCalculated = false;

                if (m_aValues == null)
                {
                    m_aValues = new BarSeriesValue3D[values.Length];
                    // The caller's array is copied, so later changes to its slots do not touch the
                    // series; the value objects themselves are shared.
                    Array.Copy(values, 0, m_aValues, 0, values.Length);

                    m_iActualPointCount = values.Length;
                }
                else if (m_iActualPointCount + values.Length > m_aValues.Length)
                {
                    // Grows to 1.5 times the required count using integer division. With 10 stored
                    // and 4 new, 6 * 14 / 4 = 21 slots, which leaves 7 free for later appends.
                    var newSize = 6 * (m_iActualPointCount + values.Length) / 4;

                    BarSeriesValue3D[] m_aValuesNew = null;

                    try
                    {
                        m_aValuesNew = new BarSeriesValue3D[newSize];
                    }
                    catch (OutOfMemoryException)
                    {
                        // After a first OutOfMemoryException, a full collection is forced and the
                        // allocation is retried once. A second failure logs a recoverable error,
                        // only when IsChartPropertyError returns true for the chart. It then
                        // returns the old count with nothing added, leaving Values and ValueCount
                        // as they were.
                        GC.Collect();
                        try
                        {
                            m_aValuesNew = new BarSeriesValue3D[newSize];
                        }
                        catch (OutOfMemoryException ecx)
                        {
                            if (ExtensionsClass.IsChartPropertyError(m_chart, false))
                                m_chart.LogMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "The current point count exceeds the memory limitation of the system!", ecx.StackTrace, false, ecx);
                            // Returning here releases the lock; the data-changed and min/max flags
                            // set above stay set.
                            return m_iActualPointCount;
                        }
                    }

                    // Only the filled prefix is copied, so old trailing null slots are dropped and
                    // the new values follow directly after the last filled one.
                    System.Array.Copy(m_aValues, m_aValuesNew, m_iActualPointCount);

                    for (int i = m_iActualPointCount; i < m_iActualPointCount + newPointCount; i++)
                    {
                        m_aValuesNew[i] = values[i - m_iActualPointCount];
                    }

                    m_aValues = m_aValuesNew;
                    m_iActualPointCount += newPointCount;
                }
                else
                {
                    // There is enough free capacity, so the new values are written into the slots
                    // after the last filled one without reallocating.
                    for (int i = m_iActualPointCount; i < m_iActualPointCount + newPointCount; i++)
                    {
                        m_aValues[i] = values[i - m_iActualPointCount];
                    }
                    m_iActualPointCount += newPointCount;
                }


                // Null entries are skipped; each other value adds its absolute Y.
                foreach (var v in values)
                {
                    if (v != null)
                    {
                        m_yMaxSum += Math.Abs(v.Y);
                    }
                }
            }

            // OnValuesChanged resets m_iActualPointCount to the array length whenever it takes a
            // new array, which would count the empty trailing slots. Here the array is already
            // m_aValues, so that callback returns at its equality check. Saving and restoring the
            // count keeps it at the number of filled slots either way.
            dummyPointCount = m_iActualPointCount;
            SetCurrentValue(ValuesProperty, m_aValues);
            m_iActualPointCount = dummyPointCount;

            // Published after Values, so ValueCount carries the restored count of filled slots.
            SetCurrentValue(ValueCountProperty, m_iActualPointCount);

            // When invalidateChart is false, no invalidation is requested here and the draw items
            // from the previous build are left as they are.
            if (invalidateChart)
                InternalInvalidate(this, this, 0, "");

            return m_iActualPointCount;
        }

        /// <summary>
        /// Adds a new value to the series
        /// </summary>
        /// <param name="xValue"></param>
        /// <param name="yValue"></param>
        /// <param name="zValue"></param>
        /// <param name="text"></param>
        /// <param name="invalidateChart"></param>
        /// <returns>New point count</returns>
        public int AddValue(double xValue, double yValue, double zValue, string text, bool invalidateChart)
        {
            // Wraps one value in a single-element array so it takes the same path as AddValues,
            // including growth and owner assignment.
            BarSeriesValue3D[] values = new BarSeriesValue3D[1];
            values[0] = new BarSeriesValue3D(xValue, yValue, zValue, text);

            return AddValues(values, invalidateChart);
        }

        #endregion

        #region Getting Series Data

        public double GetXValue(int valueIndex)
        {
            // An index outside the filled range, or a null slot, gives 0 rather than throwing, so
            // a 0 result cannot tell a missing value from a real zero. The Y, Z and text getters
            // below use the same check; GetText returns an empty string instead.
            if (valueIndex >= 0 && valueIndex < m_iActualPointCount && m_aValues[valueIndex] != null)
            {
                return m_aValues[valueIndex].X;
            }
            return 0;
        }
        public double GetYValue(int valueIndex)
        {
            if (valueIndex >= 0 && valueIndex < m_iActualPointCount && m_aValues[valueIndex] != null)
            {
                return m_aValues[valueIndex].Y;
            }
            return 0;
        }

        public double GetZValue(int valueIndex)
        {
            if (valueIndex >= 0 && valueIndex < m_iActualPointCount && m_aValues[valueIndex] != null)
            {
                return m_aValues[valueIndex].Z;
            }
            return 0;
        }

        public string GetText(int valueIndex)
        {
            if (valueIndex >= 0 && valueIndex < m_iActualPointCount && m_aValues[valueIndex] != null)
            {
                return m_aValues[valueIndex].Text;
            }
            return "";
        }

        internal override bool IsUserInteractiveDeviceOver(UserInteractiveDeviceEventArgs ev, UserInteractiveDeviceEventType evtType, Ray ray, MouseOverInfo3D mouseOverInfo)
        {
            return base.IsUserInteractiveDeviceOver(ev, evtType, ray, mouseOverInfo);
        }

        #endregion

        public bool GetBarInfoOnUserInteractiveDeviceLocation(out int barValueIndex, out double xValue, out double yValue, out double zValue)
        {
            // Reports the bar under the pointer as found by the last IsPositionOver call. The
            // index is checked again against the current array and count because the data may have
            // changed since that hit test. Any failure gives -1, zeros and false.
            if (m_mouseOverInfoValueIndex < 0 || m_aValues == null || m_mouseOverInfoValueIndex >= m_iActualPointCount || m_aValues[m_mouseOverInfoValueIndex] == null)
            {
                barValueIndex = -1;
                xValue = 0;
                yValue = 0;
                zValue = 0;
                return false;
            }
            else
            {
                barValueIndex = m_mouseOverInfoValueIndex;
                xValue = m_aValues[m_mouseOverInfoValueIndex].X;
                yValue = m_aValues[m_mouseOverInfoValueIndex].Y;
                zValue = m_aValues[m_mouseOverInfoValueIndex].Z;
                return true;
            }
        }

        internal override bool IsPositionOver(int evtX, int evtY, Ray ray, out float distance, bool forceOver = false)
        {
            // Stores the hit bar's index in m_mouseOverInfoValueIndex, which becomes -1 on a miss.
            // Every hover test therefore refreshes what GetBarInfoOnUserInteractiveDeviceLocation
            // reports.
            return IsPositionOver(evtX, evtY, ray, out distance, out m_mouseOverInfoValueIndex, forceOver);
        }


        /// <summary>
        /// Casts the ray against the axis-aligned bounding box of each draw item and keeps the
        /// nearest Bar hit, returning its distance from the ray origin and its value index. Title
        /// and value label items have zero-size boxes and are never chosen, even when the ray meets
        /// them. With user interaction off it returns false at once, with index and distance at -1;
        /// GetNearestDataPoint turns the flag on temporarily so it can still use this test.
        /// </summary>
        internal bool IsPositionOver(int evtX, int evtY, Ray ray, out float distance, out int valueIndex, bool forceOver = false)
        {
            valueIndex = -1;
            distance = -1;

            if (!m_bUserInteraction)
                return false;

            float minDist = float.MaxValue;
            int minDistDrawItemValueIndex = -1;

            for (int i = 0; i < m_drawItems.Count; i++)
            {
                var drawItem = m_drawItems[i];

                var tmpIntersectP = new Vector3();
                // SharpDX's Ray.Intersects gives the intersection point on the box, and the
                // point's distance to the ray position ranks the hits.
                if (ray.Intersects(ref drawItem.dimensions, out tmpIntersectP))
                {
                    var dist = Vector3.Distance(ray.Position, tmpIntersectP);
                    if (dist < minDist)
                    {
                        if (drawItem.type == BarDrawItemType3D.Bar)
                        {
                            minDist = dist;
                            minDistDrawItemValueIndex = drawItem.valueIndex;
                        }
                    }
                }
            }

            // minDist drops below float.MaxValue only when some Bar item was hit, so this check
            // separates a hit from a miss.
            if (minDist < float.MaxValue)
            {
                distance = minDist;
                valueIndex = minDistDrawItemValueIndex;
                return true;
            }

            return false;

        }

        /// <summary>
        /// Calculates the position, size and base level of one bar
        /// </summary>
        private void CalculateForOne(
            int i,
            Views.View3D.View3D v,
            double maxVisibleBarCount,
            double maxPossibleBarCount,
            double stepZ,
            double xOneOverWidth,
            double barSpacing,
            ref float barWidth,
            ref double minusWidth,
            ref double minusDepth,
            ref double vIndex,
            ref double orX, out double x, out double y, out double z, out double orY)
        {
            // Starts from the stored coordinates. The grouping mode below may replace X, Z or Y
            // and picks the base height orY, so the bar spans orY to orY + y in Y axis values.
            x = m_aValues[i].X;
            y = m_aValues[i].Y;
            z = m_aValues[i].Z;

            orY = 0.0;

            // A logarithmic Y axis cannot show 0, so the default base becomes 1. This default
            // survives only in the stacked modes and in modes not listed below; every other case
            // sets orY to m_dBaseLevel.
            if (v.m_YAxisPrimary3D.m_scaleType == ScaleType.Logarithmic)
            {
                orY = 1d;
            }
            switch (v.m_barViewOptions.m_enumViewGrouping)
            {
                case BarViewGrouping3D.Manhattan:
                    // Manhattan keeps X and Y and moves the bar to this series' Z slot, one step
                    // per visible series; stepZ is the Z range divided by the visible series
                    // count.
                    z = m_axisZ.m_dMinimum + stepZ / 2 + m_iManhattanIndex * stepZ;
                    orY = m_dBaseLevel;
                    break;
                case BarViewGrouping3D.GroupedIndexed:
                    {
                        // One bar plus its spacing, with the spacing counted only when any series
                        // is visible, converted to X axis units by xOneOverWidth. With bar width
                        // 2, spacing 1 and half an axis unit per view unit, minusDepth is 1.5.
                        var totalBarWidth = m_dBarWidth + (maxVisibleBarCount > 0 ? barSpacing : 0.0);
                        minusDepth = totalBarWidth * xOneOverWidth;

                        // The leftover width of the view, after subtracting the total width of all
                        // bars, is split evenly into the gaps between the maxPossibleBarCount
                        // groups. With a single group the whole leftover width is used.
                        minusWidth = (v.m_dimensions.m_dWidth - v.m_barViewOptions.m_dBarSeriesTotalWidth) / (maxPossibleBarCount > 1 ? maxPossibleBarCount - 1 : 1);

                        // Width of one group in view units: the group's total bar width, the
                        // spacings between its maxVisibleBarCount bars, and one gap between
                        // groups. vIndex below holds the same width in axis units.
                        var fmX = m_aValues[i].indexData.m_totalWidth + (maxVisibleBarCount - 1) * barSpacing + (maxVisibleBarCount > 0 ? minusWidth : 0);
                        // Left edge of this value's group: the group index times an equal share of
                        // the view width. Group 2 of 10 in a view 200 wide starts at 40.
                        var halfV = m_aValues[i].indexData.m_indexOfRange * v.m_dimensions.m_dWidth / maxPossibleBarCount;

                        vIndex = fmX * xOneOverWidth;
                        // Offset inside the group: half a gap, plus half a bar so that X marks the
                        // bar's centre, plus the value's m_indexV and m_indexOf spacings.
                        orX = (minusWidth / 2 + m_dBarWidth / 2 + m_aValues[i].m_indexV + m_aValues[i].m_indexOf * barSpacing) * xOneOverWidth;
                        // Axis minimum plus the in-group offset plus the group start, both
                        // converted from view units to axis units.
                        x = m_axisX.m_dMinimum + orX + halfV * xOneOverWidth;
                        barWidth = (float)m_dBarWidth;
                        orY = m_dBaseLevel;
                    }
                    break;
                case BarViewGrouping3D.GroupedIndexedFitWidth:
                    {
                        // The gap between groups and the side margins are fixed by the view
                        // options; the bar width is then derived so that all bars exactly fill the
                        // space left.
                        minusWidth = v.m_barViewOptions.m_dIndexGroupingFitGroupDistance;
                        var leftPlusRightsSideMargin = v.m_barViewOptions.m_dIndexGroupingFitGroupSideMargins;

                        // Bar width in view units: the view width minus both margins, the gaps
                        // between groups and all bar spacings, shared over every bar of every
                        // series. Width 200, margins of 10, 5 groups with gap 8, 10 spacings of 1
                        // and 30 bars give (200 - 20 - 32 - 10) / 30 = 4.6.
                        var minusX = (v.m_dimensions.m_dWidth - 2 * leftPlusRightsSideMargin - (maxPossibleBarCount - 1) * minusWidth - v.m_barViewOptions.m_dBarSeriesTotalBarGapCount * barSpacing) / v.m_barViewOptions.m_dBarSeriesTotalBarCount;

                        var diffX = minusX * xOneOverWidth;
                        // Step from one series' bar to the next inside a group, in axis units: one
                        // bar plus a spacing.
                        minusDepth = diffX + (maxVisibleBarCount > 0 ? barSpacing * xOneOverWidth : 0.0);
                        var lPlusR = leftPlusRightsSideMargin * xOneOverWidth;

                        // Step from one group to the next, in axis units: the visible series'
                        // bars, the spacings between them, and one group gap.
                        vIndex = maxVisibleBarCount * diffX + ((maxVisibleBarCount - 1) * barSpacing + minusWidth) * xOneOverWidth;

                        orX = lPlusR + diffX / 2;

                        // The array index i serves as the group number: the start margin and half
                        // a bar, then i group steps, then m_indexOf bar steps inside the group.
                        x = m_axisX.m_dMinimum + orX + i * vIndex + minusDepth * m_aValues[i].m_indexOf;

                        // The derived width replaces BarWidth for this bar's mesh and bounding
                        // box.
                        barWidth = (float)minusX;
                        orY = m_dBaseLevel;
                    }

                    break;
                case BarViewGrouping3D.GroupedByXValue:
                    {
                        // Centres the group of bars on the value's own X. It subtracts half the
                        // group width, adds this bar's offset and half a bar, and converts the
                        // result to axis units. With three visible bars of width 2 (total 6),
                        // spacing 1, m_indexV 2 and m_indexOf 1, the shift is -(6 + 2) / 2 + 2 + 1
                        // + 1 = 0, so the middle bar sits exactly on X.
                        var adjustVariable = (-(m_aValues[i].indexData.m_totalWidth + (maxVisibleBarCount - 1) * barSpacing) / 2 +
                        m_aValues[i].m_indexV + m_aValues[i].m_indexOf * barSpacing + m_dBarWidth / 2) * xOneOverWidth;

                        x += adjustVariable;

                        barWidth = (float)m_dBarWidth;
                        orY = m_dBaseLevel;

                    }
                    break;

                case BarViewGrouping3D.StackedIndexed:
                case BarViewGrouping3D.StackedByXValue:
                    // Stacked modes raise the base by the value's m_indexY and keep the raw Y as
                    // the height.
                    orY += m_aValues[i].m_indexY;
                    break;
                case BarViewGrouping3D.StackedStretchedToSum:
                    // Base and height are both scaled by m_dStackSum / m_maxSum, so each stack
                    // reaches the same total. With a stack sum of 100, m_maxSum 50, m_indexY 10
                    // and Y 20, the bar spans 20 to 60 on a linear axis.
                    orY += m_aValues[i].m_indexY * v.m_barViewOptions.m_dStackSum / m_aValues[i].indexData.m_maxSum;
                    y = m_aValues[i].Y * v.m_barViewOptions.m_dStackSum / m_aValues[i].indexData.m_maxSum;
                    break;
            }
        }

        /// <summary>
        /// Calculates all the necessery values for the draw item data and titles
        /// </summary>
        internal void BarSeries3DCalculateAll()
        {
            // Without a chart or its renderer, nothing is freed or built and the previous draw
            // items stay.
            if (m_chart == null || m_chart.m_rd == null)
                return;

            (m_mesh as IDisposable).DisposeOrFree();
            // Rendering resources from the previous build are released before the list is cleared,
            // so each call starts empty and nothing from an earlier layout survives.
            m_mesh = null;

            foreach (var v in m_drawItems)
            {
                RenderingEngine.DrawData.Dispose(v.m_drawData);
            }
            m_drawItems.Clear();

            // Axes are resolved lazily, whenever any of the three is still missing.
            if (m_axisX == null || m_axisY == null || m_axisZ == null)
            {
                AssignAxes();
            }

            // A hidden series, or one without data, returns with an empty item list, so it draws
            // nothing and cannot be hit; m_bDataChanged is left as it was.
            if (m_bVisible == false || m_aValues == null)
                return;

            var view3D = m_view as Views.View3D.View3D;

            // Sphere meshes are built with unit diameter and later scaled per bar.
            var width = 1f;
            if (m_shape == BarShape3D.Ellipsoid)
            {
                m_mesh = m_chart.m_rd.CreateSphere(width / 2, m_iDetailLevel / 2, m_iDetailLevel / 2);
            }

            var xRange = m_axisX.m_dMaximum - m_axisX.m_dMinimum;

            float barWidth = (float)m_dBarWidth;
            var barDepth = (float)m_dBarDepth;

            // Both counts are read as doubles so the spacing divisions below use floating-point
            // arithmetic.
            double maxVisibleBarCount = view3D.m_barViewOptions.m_iBarSeriesVisibleCount;
            double maxPossibleBarCount = view3D.m_barViewOptions.m_iBarSeriesMaxValueCount;

            // Z step per visible series for Manhattan placement, passed to CalculateForOne as
            // stepZ.
            double lX = (m_axisZ.m_dMaximum - m_axisZ.m_dMinimum) / maxVisibleBarCount;

            // Converts view width units to X axis units; an axis from 0 to 100 over a view 200
            // wide gives 0.5.
            var xOneOverWidth = xRange / view3D.m_dimensions.m_dWidth;
            var stepXOfPane = view3D.m_barViewOptions.m_dBarSpacing;


            // Manhattan and stacked modes get a single title per series, added before the bars;
            // grouped modes add one title per bar inside the loop below.
            if (m_title.m_bVisible == true)
            {
                var _group = view3D.m_barViewOptions.m_enumViewGrouping;

                switch (_group)
                {
                    case BarViewGrouping3D.Manhattan:
                        {
                            var titleDrw = new DrawItemData3D(this, BarDrawItemType3D.Title);

                            // The Manhattan title sits at the X axis maximum, at base level, in
                            // the middle of this series' Z slot, shifted by the title's world
                            // offset.
                            var posM = view3D.TransformPointRelativeToView3DOrigin(m_axisX.m_dMaximum, m_dBaseLevel, m_axisZ.m_dMinimum + lX / 2 + m_iManhattanIndex * lX, this);
                            var posT = new Vector3((float)(posM.X + m_title.m_worldOffset.X), (float)(posM.Y + m_title.m_worldOffset.Y), (float)(posM.Z + m_title.m_worldOffset.Z));

                            titleDrw.dimensions.Minimum = posT;
                            titleDrw.dimensions.Maximum = posT;
                            titleDrw.title = m_title;

                            m_drawItems.Add(titleDrw);
                        }
                        break;
                    case BarViewGrouping3D.StackedIndexed:
                    case BarViewGrouping3D.StackedByXValue:
                        {
                            //For stacked bar title is set to center of the all stacked values
                            var titleDrw = new DrawItemData3D(this, BarDrawItemType3D.Title);

                            // The stacked title sits at the X and Z minima, halfway up the first
                            // value's segment: base level plus its m_indexY plus half its Y.
                            var posM = view3D.TransformPointRelativeToView3DOrigin(m_axisX.m_dMinimum, m_dBaseLevel + m_aValues[0].m_indexY + m_aValues[0].Y / 2, m_axisZ.m_dMinimum, this);
                            var posT = new Vector3((float)(posM.X + m_title.m_worldOffset.X), (float)(posM.Y + m_title.m_worldOffset.Y), (float)(posM.Z + m_title.m_worldOffset.Z));

                            titleDrw.dimensions.Minimum = posT;
                            titleDrw.dimensions.Maximum = posT;
                            titleDrw.title = m_title;

                            m_drawItems.Add(titleDrw);
                        }
                        break;
                    case BarViewGrouping3D.StackedStretchedToSum:
                        {
                            //For stacked bar title is set to center of the all stacked values
                            var titleDrw = new DrawItemData3D(this, BarDrawItemType3D.Title);

                            // Same placement, with both the stack offset and the half height
                            // scaled by m_dStackSum / m_maxSum, as CalculateForOne scales the
                            // bars. Base 0, m_indexY 10, Y 20, a sum of 100 and a maximum of 50
                            // give 20 + 20 = 40.
                            var height = m_dBaseLevel + m_aValues[0].m_indexY * view3D.m_barViewOptions.m_dStackSum / m_aValues[0].indexData.m_maxSum;
                            height += m_aValues[0].Y * view3D.m_barViewOptions.m_dStackSum / m_aValues[0].indexData.m_maxSum / 2;

                            var posM = view3D.TransformPointRelativeToView3DOrigin(m_axisX.m_dMinimum, height, m_axisZ.m_dMinimum, this);
                            var posT = new Vector3((float)(posM.X + m_title.m_worldOffset.X), (float)(posM.Y + m_title.m_worldOffset.Y), (float)(posM.Z + m_title.m_worldOffset.Z));

                            titleDrw.dimensions.Minimum = posT;
                            titleDrw.dimensions.Maximum = posT;
                            titleDrw.title = m_title;

                            m_drawItems.Add(titleDrw);
                        }
                        break;
                }
            }


            // Shared across iterations; CalculateForOne overwrites them in the grouped modes and
            // leaves them unchanged in the others.
            double minusWidth = 0;
            double minusDepth = 0;
            double vIndex = 0;
            double orX = 0;

            double x, y, z, orY;

            // Walks only the filled slots and skips nulls. Draw items keep the array index i, so
            // hits map back to m_aValues.
            for (int i = 0; i < m_iActualPointCount; i++)
            {
                if (m_aValues[i] == null)
                    continue;

                // Gets the same inputs as GetNearestDataPoint passes, so both compute identical
                // bar positions.
                CalculateForOne(i, view3D, maxVisibleBarCount, maxPossibleBarCount, lX, xOneOverWidth,
                    stepXOfPane,
                    ref barWidth,
                    ref minusWidth,
                    ref minusDepth,
                    ref vIndex,
                    ref orX,
                    out x, out y, out z, out orY);

                //title
                if (m_title.m_bVisible == true)
                {
                    // Grouped modes label each bar with the series title at the bar's X, on the Y
                    // and Z axis minima.
                    var _group = view3D.m_barViewOptions.m_enumViewGrouping;
                    switch (_group)
                    {
                        case BarViewGrouping3D.GroupedIndexed:
                        case BarViewGrouping3D.GroupedIndexedFitWidth:
                        case BarViewGrouping3D.GroupedByXValue:
                            {
                                var titleDrw = new DrawItemData3D(this, BarDrawItemType3D.Title, i);
                                var posM = view3D.TransformPointRelativeToView3DOrigin(x, m_axisY.m_dMinimum, m_axisZ.m_dMinimum, this);
                                var posT = new Vector3((float)(posM.X + m_title.m_worldOffset.X), (float)(posM.Y + m_title.m_worldOffset.Y), (float)(posM.Z + m_title.m_worldOffset.Z));

                                titleDrw.dimensions.Minimum = posT;
                                titleDrw.dimensions.Maximum = posT;
                                titleDrw.title = m_title;

                                m_drawItems.Add(titleDrw);
                            }
                            break;
                    }
                }

                // IsPositionOver looks for the Bar type, and i is the index it reports.
                var drawItem = new DrawItemData3D(this, BarDrawItemType3D.Bar, i);

                // Each builder receives a zero position; the translation stored in
                // m_matrixTransform further down moves the mesh into place.
                switch (m_shape)
                {
                    case BarShape3D.Simple:
                        drawItem.m_drawData = MakeSimpleBarDrawData(orY, y, barWidth, barDepth);
                        break;
                    case BarShape3D.Cone:
                        drawItem.m_drawData = MakeConeDrawData(orY, y, barWidth, barDepth, m_iDetailLevel, false);
                        break;
                    case BarShape3D.ReversedCone:
                        drawItem.m_drawData = MakeConeDrawData(orY, y, barWidth, barDepth, m_iDetailLevel, true);
                        break;
                    case BarShape3D.Cylinder:
                        drawItem.m_drawData = MakeCylinderDrawData(orY, y, barWidth, barDepth, m_iDetailLevel);
                        break;
                    case BarShape3D.Beveled:
                        drawItem.m_drawData = MakeBeveledDrawData(orY, y, barWidth, barDepth);
                        break;
                    case BarShape3D.Pyramid:
                        drawItem.m_drawData = MakePyramidDrawData(orY, y, barWidth, barDepth, false);
                        break;
                    case BarShape3D.ReversedPyramid:
                        drawItem.m_drawData = MakePyramidDrawData(orY, y, barWidth, barDepth, true);
                        break;
                    case BarShape3D.RoundedCylinder:
                        // Rounded cylinders use a quarter of DetailLevel as corner segments, which
                        // is 15 at the default of 60.
                        drawItem.m_drawData = MakeRoundedCylinderDrawData(orY, y, barWidth, barDepth, m_iDetailLevel, m_iDetailLevel / 4);
                        break;
                    case BarShape3D.Ellipsoid:
                        {
                            // u1 and u2 are the base and top in view coordinates, and the sphere
                            // is centred between them. A base of 10 and a top of 30 give a centre
                            // of 20 and a height of 20.
                            var u1 = m_axisY.TransformActualCurveValueToView3DCoordinate(orY, view3D.m_dimensions.m_dHeight);
                            var u2 = m_axisY.TransformActualCurveValueToView3DCoordinate(y + orY, view3D.m_dimensions.m_dHeight);

                            var ellipsoidHeight = (float)((u1) + (u2 - u1) / 2);
                            var ellipsoidWidth = m_axisX.TransformActualCurveValueToView3DCoordinate(x, view3D.m_dimensions.m_dWidth);
                            var ellipsoidDepth = m_axisZ.TransformActualCurveValueToView3DCoordinate(z, view3D.m_dimensions.m_dDepth);

                            var tr = new Vector3(ellipsoidWidth, (float)ellipsoidHeight, ellipsoidDepth);

                            drawItem.dimensions.Minimum = view3D.TransformPointRelativeToView3DOrigin(x, orY, z, this) - new Vector3(barWidth / 2, 0, barDepth / 2);

                            drawItem.dimensions.Maximum = view3D.TransformPointRelativeToView3DOrigin(x, y + orY, z, this) + new Vector3(barWidth / 2, 0, barDepth / 2);

                            // Each ellipsoid bar gets its own sphere, tinted with the material's
                            // diffuse color.
                            drawItem.m_drawData = m_chart.m_rd.CreateSphere(width / 2, m_iDetailLevel / 2, m_iDetailLevel / 2);
                            m_chart.m_rd.ChangeVerticeColors3D(drawItem.m_drawData, m_material.DiffuseColor.ToColorRD());


                            var hh = (float)Math.Abs(u1 - u2);
                            // The scale is baked into the vertex positions once. After that,
                            // m_matrix is reset to identity and only the translation to the centre
                            // is kept in m_matrixTransform.
                            drawItem.m_matrix = Matrix.Scaling(barWidth, hh, barDepth);
                            m_chart.m_rd.Transform3DDrawDataPositions(drawItem.m_drawData, ref drawItem.m_matrix);

                            drawItem.m_matrixTransform = Matrix.Translation(tr);
                            drawItem.m_matrix = Matrix.Identity;

                        }
                        break;
                    default:
                        break;
                }

                // Other shapes get the same bounding box as the ellipsoid and the same translation
                // to the point halfway between base and top, with an identity m_matrix.
                if (m_shape != BarShape3D.Ellipsoid)
                {
                    // The box spans from the base point minus half the width and depth to the top
                    // point plus half of them, in view coordinates. IsPositionOver tests rays
                    // against it.
                    drawItem.dimensions.Minimum = view3D.TransformPointRelativeToView3DOrigin(x, orY, z, this) - new Vector3(barWidth / 2, 0, barDepth / 2);

                    drawItem.dimensions.Maximum = view3D.TransformPointRelativeToView3DOrigin(x, y + orY, z, this) + new Vector3(barWidth / 2, 0, barDepth / 2);

                    var u1 = m_axisY.TransformActualCurveValueToView3DCoordinate(orY, view3D.m_dimensions.m_dHeight);
                    var u2 = m_axisY.TransformActualCurveValueToView3DCoordinate(y + orY, view3D.m_dimensions.m_dHeight);

                    var ellipsoidHeight = (float)((u1) + (u2 - u1) / 2);
                    var ellipsoidWidth = m_axisX.TransformActualCurveValueToView3DCoordinate(x, view3D.m_dimensions.m_dWidth);
                    var ellipsoidDepth = m_axisZ.TransformActualCurveValueToView3DCoordinate(z, view3D.m_dimensions.m_dDepth);

                    var tr = new Vector3(ellipsoidWidth, (float)ellipsoidHeight, ellipsoidDepth);

                    drawItem.m_matrixTransform = Matrix.Translation(tr);
                    drawItem.m_matrix = Matrix.Identity;
                }

                m_drawItems.Add(drawItem);


                //value text
                if (m_valueLabelStyle.m_bVisible == true)
                {
                    // Places the value label at the bar's top, shifted by the label's world
                    // offset. Its text comes from ValueToString, so a SupplyCustomValueString
                    // handler can format it.
                    var drawItemVal = new DrawItemData3D(this, BarDrawItemType3D.Value, i);

                    var valPos = view3D.TransformPointRelativeToView3DOrigin(x, y + orY, z, this);
                    var valPosM = new Vector3((float)(valPos.X + m_valueLabelStyle.m_worldOffset.X), (float)(valPos.Y + m_valueLabelStyle.m_worldOffset.Y), (float)(valPos.Z + m_valueLabelStyle.m_worldOffset.Z));

                    drawItemVal.dimensions.Minimum = valPosM;
                    drawItemVal.dimensions.Maximum = valPosM;

                    drawItemVal.hasShadow = m_valueLabelStyle.m_shadow.m_style != TextShadowStyle.Off;

                    m_valueLabelStyle.m_boundsRD = RectangleRD.Empty;

                    var eventArgs = new SupplyCustomValueStringEventArgs();
                    eventArgs.Series = this;
                    eventArgs.Value = m_aValues[i].Y;
                    this.ValueToString(this, eventArgs);

                    drawItemVal.text = eventArgs.ValueAsString;

                    m_drawItems.Add(drawItemVal);
                }
            }

            // Cleared only after a complete build; the early returns above leave it as it was.
            m_bDataChanged = false;
        }



        /// <summary>
        /// Converts the base and top from Y axis values to view coordinates and uses their absolute
        /// difference as the height, so a negative Y still gives a positive height. Width and depth
        /// are already in view units, and the box takes the material's diffuse color.
        /// </summary>
        private RenderingEngine.DrawData MakeSimpleBarDrawData(double orY, double y, float barWidth, float barDepth)
        {
            var view3D = m_view as Views.View3D.View3D;

            var yBottom = m_axisY.TransformActualCurveValueToView3DCoordinate(orY, view3D.m_dimensions.m_dHeight);
            var yTop = m_axisY.TransformActualCurveValueToView3DCoordinate(y + orY, view3D.m_dimensions.m_dHeight);

            var barHeight = (float)Math.Abs(yTop - yBottom);

            return m_chart.m_rd.MakeBoxDrawData3D(barWidth, barHeight, barDepth, new Vector3(0, 0, 0), m_material.m_material.m_diffuseColor);
        }

        private RenderingEngine.DrawData MakeBeveledDrawData(double orY, double y, float barWidth, float barDepth)
        {
            // Same height as the simple box, with corners sized at CornerPercentage of the bar
            // width.
            var cornerSize = (float)m_dCornerPercentage * barWidth / 100f;

            var view3D = m_view as Views.View3D.View3D;

            var yBottom = m_axisY.TransformActualCurveValueToView3DCoordinate(orY, view3D.m_dimensions.m_dHeight);
            var yTop = m_axisY.TransformActualCurveValueToView3DCoordinate(y + orY, view3D.m_dimensions.m_dHeight);

            var barHeight = (float)Math.Abs(yTop - yBottom);

            return m_chart.m_rd.MakeBeveledBoxDrawData3D(barWidth, barHeight, barDepth, cornerSize, new Vector3(0, 0, 0), m_material.m_material.m_diffuseColor);
        }

        private RenderingEngine.DrawData MakeCylinderDrawData(double orY, double y, float barWidth, float barDepth, int iDetailLevel)
        {
            var view3D = m_view as Views.View3D.View3D;

            var yBottom = m_axisY.TransformActualCurveValueToView3DCoordinate(orY, view3D.m_dimensions.m_dHeight);
            var yTop = m_axisY.TransformActualCurveValueToView3DCoordinate(y + orY, view3D.m_dimensions.m_dHeight);

            var barHeight = (float)Math.Abs(yTop - yBottom);

            // A radius of half the bar width and the same height as the simple box.
            return m_chart.m_rd.MakeCylinderDrawData3D(barWidth / 2, barHeight, iDetailLevel, new Vector3(0, 0, 0), m_material.m_material.m_diffuseColor);
        }

        private RenderingEngine.DrawData MakeConeDrawData(double orY, double y, float barWidth, float barDepth, int iDetailLevel, bool reversed)
        {
            var view3D = m_view as Views.View3D.View3D;

            var yBottom = m_axisY.TransformActualCurveValueToView3DCoordinate(orY, view3D.m_dimensions.m_dHeight);
            var yTop = m_axisY.TransformActualCurveValueToView3DCoordinate(y + orY, view3D.m_dimensions.m_dHeight);

            var barHeight = (float)Math.Abs(yTop - yBottom);

            // Radius of half the bar width; reversed is passed straight through for ReversedCone.
            return m_chart.m_rd.MakeConeDrawData3D(barWidth / 2, barHeight, iDetailLevel, new Vector3(0, 0, 0), m_material.m_material.m_diffuseColor, reversed);
        }

        private RenderingEngine.DrawData MakeRoundedCylinderDrawData(double orY, double y, float barWidth, float barDepth, int iDetailLevel, int cornerSegments)
        {
            var view3D = m_view as Views.View3D.View3D;

            // Corner size is taken from CornerPercentage of the bar width. The radius is half the
            // bar width, with DetailLevel segments around and cornerSegments for the rounding.
            var cornerSize = (float)m_dCornerPercentage * barWidth / 100f;

            var yBottom = m_axisY.TransformActualCurveValueToView3DCoordinate(orY, view3D.m_dimensions.m_dHeight);
            var yTop = m_axisY.TransformActualCurveValueToView3DCoordinate(y + orY, view3D.m_dimensions.m_dHeight);

            var barHeight = (float)Math.Abs(yTop - yBottom);

            return m_chart.m_rd.MakeRoundedCylinderDrawData3D(barWidth / 2, barHeight, cornerSize, iDetailLevel, cornerSegments, new Vector3(0, 0, 0), m_material.m_material.m_diffuseColor);
        }

        private RenderingEngine.DrawData MakePyramidDrawData(double orY, double y, float barWidth, float barDepth, bool reversed)
        {
            var view3D = m_view as Views.View3D.View3D;

            var yBottom = m_axisY.TransformActualCurveValueToView3DCoordinate(orY, view3D.m_dimensions.m_dHeight);
            var yTop = m_axisY.TransformActualCurveValueToView3DCoordinate(y + orY, view3D.m_dimensions.m_dHeight);

            var barHeight = (float)Math.Abs(yTop - yBottom);

            // The full bar width and depth form the pyramid's base; reversed selects
            // ReversedPyramid.
            return m_chart.m_rd.MakePyramidDrawData3D(barWidth, barHeight, barDepth, new Vector3(0, 0, 0), m_material.m_material.m_diffuseColor, reversed);
        }

        #region Serialization

        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Non-serialized fields come back as null or 0 because their initializers do not run
            // during deserialization, so the list and lock are recreated here. The mouse-over
            // index is set to -1 because 0 would point at the first bar.
            m_drawItems = new List<DrawItemData3D>();
            m_lockObject = new object();
            m_mouseOverInfoValueIndex = -1;
        }
        #endregion

        #region Override of SeriesBase methods

        /// <summary>
        /// Clears the data from the series
        /// </summary>
        public override void Clear()
        {
            // Drops the array rather than emptying it and resets the count and running sum under
            // the lock, then publishes null and 0. If OnValuesChanged runs, it returns at its
            // equality check because m_aValues is already null. Unlike AddValues, Clear always
            // invalidates.
            lock (m_lockObject)
            {
                m_bDataChanged = true;
                m_aValues = null;
                m_iActualPointCount = 0;
                m_yMaxSum = 0;

                m_bMinMaxCalculated = false;
                SetCurrentValue(ValuesProperty, m_aValues);
                SetCurrentValue(ValueCountProperty, m_iActualPointCount);
            }

            InternalInvalidate(this, this, 0, "");
        }

        /// <summary>
        /// Disposes each item's rendering data but leaves the items in m_drawItems, so their
        /// bounding boxes stay available to IsPositionOver until BarSeries3DCalculateAll clears the
        /// list. It also resets the data flags and the running |Y| sum, and frees the title, label
        /// and shared mesh data.
        /// </summary>
        internal override void FreeDrawData()
        {
            m_bDataChanged = true;
            m_yMaxSum = 0;
            m_bMinMaxCalculated = false;

            foreach (var v in m_drawItems)
            {
                RenderingEngine.DrawData.DisposeAndNull(ref v.m_drawData);
            }

            if (m_title != null)
                m_title.FreeDrawData();
            if (m_valueLabelStyle != null)
                m_valueLabelStyle.FreeDrawData();

            (m_mesh as IDisposable).DisposeOrFree();
            m_mesh = null;
        }

        internal override void FreeMeshes()
        {
            base.FreeMeshes();

            // Adds the legend draw data to what the base class frees.
            RenderingEngine.DrawData.DisposeAndNull(ref m_legendDrawdata);

        }

        /// <summary>
        /// Called by Dispose to release all data that is disposable
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup runs only when disposing; the references are nulled in both cases
            // before the base class disposes.
            if (disposing)
            {
                foreach (var v in m_drawItems)
                {
                    RenderingEngine.DrawData.DisposeAndNull(ref v.m_drawData);
                }
                m_drawItems.Clear();

                (m_mesh as IDisposable).DisposeOrFree();

                if (m_title != null)
                    m_title.Dispose();
                if (m_valueLabelStyle != null)
                    m_valueLabelStyle.Dispose();
            }

            m_title = null;
            m_valueLabelStyle = null;
            m_mesh = null;

            base.Dispose(disposing);
        }



        #endregion

        #region IDataCursor

        internal override int GetDataPointCount()
        {
            return this.m_iActualPointCount;
        }

        internal override PointDouble3D GetDataPointAt(int index)
        {
            // Returns the stored coordinates, not the laid-out position that GetNearestDataPoint
            // returns. An index at or beyond the count, or a missing array, gives a point at
            // double.MinValue on all three axes.
            if (m_aValues != null && index < m_iActualPointCount)
            {
                var wp = m_aValues[index];
                return new PointDouble3D(wp.X, wp.Y, wp.Z);
            }
            else
                return new PointDouble3D(Double.MinValue, Double.MinValue, Double.MinValue);


        }

        internal override string GetNameAtDataPointIndex()
        {
            // The series name shown by the data cursor is the title text, or null when no title
            // exists.
            if (m_title == null)
                return null;
            return m_title.m_strTitleText;
        }


        internal override ColorRD GetDataPointColor()
        {
            // Uses the material's UI-side diffuse color while the cursor is on a bar of this
            // series, and transparent otherwise.
            if (0 <= m_cursorValueIndex)
            {
                return m_material.m_diffuseColorUI.ToColorRD();
            }
            return ColorRD.Transparent;
        }


        PointDouble3D IDataCursor<PointDouble3D>.GetNearestDataPoint(PointFloat evtXY, DataCursor.DataCursor dc, out PointFloat resultPointXY, out float resultDistance)
        {
            // Defaults for no point, maximal distance and no tracked bar; these are returned when
            // the series is hidden or cursor tracking is off.
            resultPointXY = PointFloat.NaN;
            resultDistance = float.MaxValue;
            m_cursorValueIndex = -1;

            //not intresting
            if (!m_bVisible || !m_bEnableCursorTracking)
                return PointDouble3D.Empty;

            // Turns the 2D pointer position into a pick ray through the chart's renderer.
            var ray = m_chart.m_rendererInternal.GetRayFrom2DPoint(new Vector2(evtXY.X, evtXY.Y));

            // IsPositionOver refuses to test while user interaction is off, so the flag is forced
            // on for this query and restored on both exit paths.
            var _overState = m_bUserInteraction;
            m_bUserInteraction = true;

            float distance;
            int valueIndex;

            if (IsPositionOver((int)evtXY.X, (int)evtXY.Y, ray, out distance, out valueIndex, false))
            {
                m_cursorValueIndex = valueIndex;

                m_bUserInteraction = _overState;

                resultPointXY = evtXY;
                // The distance along the ray is returned squared.
                resultDistance = distance * distance;

                var view3D = m_view as Views.View3D.View3D;

                var barWidth = (float)m_dBarWidth;
                double maxVisibleBarCount = view3D.m_barViewOptions.m_iBarSeriesVisibleCount;
                double maxPossibleBarCount = view3D.m_barViewOptions.m_iBarSeriesMaxValueCount;
                // Rebuilds the same layout inputs as BarSeries3DCalculateAll, so CalculateForOne
                // puts the hit bar where it was drawn.
                var stepZ = (m_axisZ.m_dMaximum - m_axisZ.m_dMinimum) / maxVisibleBarCount;
                var xOneOverWidth = (m_axisX.m_dMaximum - m_axisX.m_dMinimum) / view3D.m_dimensions.m_dWidth;
                var stepXOfPane = view3D.m_barViewOptions.m_dBarSpacing;

                var minusWidth = 0d;
                var minusDepth = 0d;
                var vIndex = 0d;
                var orX = 0d;

                double x, y, z, orY;
                CalculateForOne(valueIndex, view3D, maxVisibleBarCount, maxPossibleBarCount, stepZ, xOneOverWidth,
                    stepXOfPane,
                    ref barWidth,
                    ref minusWidth,
                    ref minusDepth,
                    ref vIndex,
                    ref orX,
                    out x,
                    out y,
                    out z,
                    out orY);

                // Returns the top of the hit bar in axis values, base plus height, after the
                // grouping mode has moved it.
                return new PointDouble3D(x, y + orY, z);
            }

            m_bUserInteraction = _overState;
            return PointDouble3D.Empty;
        }


        #endregion

        #region Override of ChartToolNode Methods

        /// <summary>
        /// Shared sphere created by BarSeries3DCalculateAll for the Ellipsoid shape; it is released
        /// there, in FreeDrawData and in Dispose.
        /// </summary>
        [NonSerialized]
        internal object m_mesh = null;

        internal override void InternalInvalidate(object sender, object obj, uint evtId, string paramStr)
        {
            // Every invalidation frees draw data and meshes first, so the next build starts from
            // nothing; the series passes itself on as the sender.
            FreeDrawData();
            FreeMeshes();

            base.InternalInvalidate(this, obj, evtId, paramStr);
        }

        internal override bool InheritChartFromYNode(IChartNodeInt parentChild)
        {
            var ret = base.InheritChartFromYNode(parentChild);

            // Reclaims ownership of every value across the full array length, not just the filled
            // count, skipping null slots. The material is attached too, and its result is ORed
            // into the return value.
            if (m_aValues != null)
            {
                var len = m_aValues.Length;
                for (int i = 0; i < len; i++)
                {
                    if (m_aValues[i] != null)
                        m_aValues[i].m_owner = this;
                }
            }

            if (m_material != null)
                ret |= m_material.InheritChartFromYNode(this);

            return ret;

        }



        /// <summary>
        /// Value index of the bar under the pointer from the last IsPositionOver call, or -1 when
        /// there is none. GetBarInfoOnUserInteractiveDeviceLocation reads it.
        /// </summary>
        [NonSerialized]
        internal int m_mouseOverInfoValueIndex = -1;


        #endregion

        #region Events

        /// <summary>
        /// The signature of the method that handles the SupplyCustomValueString event
        /// </summary>
        [Description("The delegate to use for handlers that receive the SupplyCustomValueString event.")]
        public delegate void SupplyCustomValueStringEventHandler(object sender, SupplyCustomValueStringEventArgs e);

        /// <summary>
        /// The event for formatting a value to a custom string.
        /// </summary>
        [Description("The event for formatting a value to a custom string.")]
        public event SupplyCustomValueStringEventHandler SupplyCustomValueString;


        protected void ValueToString(object sender, SupplyCustomValueStringEventArgs e)
        {
            // With any handler attached, only the handlers run and ValueAsString holds whatever
            // they leave in it. Otherwise the value's own ToString is used.
            if (this.SupplyCustomValueString != null)
                this.SupplyCustomValueString(sender, e);
            else
                e.ValueAsString = e.Value.ToString();
        }

        #endregion

        #region Import And Export To CSV

        /// <summary>
        /// Loads data to Series with csv file
        /// </summary>
        /// <param name="file">path to the file</param>
        /// <param name="separator">enum to choose the separator</param>
        /// <returns>returns true if successful</returns>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            // A missing file returns false before anything is read or changed.
            if (!ChartTools.FileExists(file))
            {
                return false;
            }
            char _separator;
            char _decimalSeparator;
            ChartTools.GetSeparators(separator, out _separator, out _decimalSeparator);

            var _barSeriesValues = new List<BarSeriesValue3D>();

            // Each row must split into exactly four fields: X, Y and Z through CifyString, then
            // the text, so a text containing the separator makes its row fail. Only when the
            // reader reports success in Item1 are the parsed values assigned to Values. That
            // assignment replaces the series data rather than appending, and counts every element.
            if (ChartTools.ReadFileInSingleThread(file, separator, (input) =>
            {
                var dataArray = input.Split(_separator);
                //condition of data array's length
                if (dataArray.Length != 4)
                {
                    return false;
                }
                var barSeriesValue = new BarSeriesValue3D();
                //Parse first data to X
                barSeriesValue.X = CifyString(dataArray[0]);
                //Parse second data to Y
                barSeriesValue.Y = CifyString(dataArray[1]);
                //Third data for Z
                barSeriesValue.Z = CifyString(dataArray[2]);
                //Fourth data for text
                barSeriesValue.Text = dataArray[3];
                _barSeriesValues.Add(barSeriesValue);

                return true;
            }).Item1 == true)
            {
                //All points are parsed then assign values back to itself
                Values = _barSeriesValues.ToArray();
                return true;
            }
            else
                return false;

        }

        /// <summary>
        /// Saves data of Series to csv file 
        /// </summary>
        /// <param name="file">path to the file</param>
        /// <param name="separator">enum to choose the separator</param>
        /// <returns></returns>
        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            bool success = false;

            ChartTools.CreateFilePath(file);

            // File.CreateText replaces any existing file at this path.
            using (var writer = File.CreateText(file))
            {
                //If there is valid datas in series
                if (this.m_aValues != null)
                {
                    BarSeriesValue3D _point;
                    char _separator;
                    char _decimalSeparator;

                    // The header row of x, y, z and text is joined by the chosen separator and
                    // written only when the series has an array.
                    ChartTools.GetSeparators(separator, out _separator, out _decimalSeparator);
                    //file's header
                    writer.WriteLine("x" + _separator + "y" + _separator + "z" + _separator + "text");

                    //write all data to file
                    var len = Math.Min(m_iActualPointCount, m_aValues.Length);
                    // Stops at the smaller of the filled count and the array length, and skips
                    // null slots. Each row is X, Y and Z formatted with the chosen decimal
                    // separator, followed by the raw text.
                    for (int i = 0; i < len; i++)
                    {
                        _point = m_aValues[i];
                        if (_point == null)
                            continue;
                        var data = string.Format("{0}{1}{2}{3}{4}{5}{6}", ChartTools.FormattedString(_point.X, _decimalSeparator), _separator, ChartTools.FormattedString(_point.Y, _decimalSeparator),
                            _separator, ChartTools.FormattedString(_point.Z, _decimalSeparator), _separator, _point.Text);
                        writer.WriteLine(data);
                    }
                }

                // With no array the file is left empty and true is still returned; I/O exceptions
                // are not caught and reach the caller.
                success = true;
            }
            return success;
        }

        #endregion

        /// <summary>
        /// Returns the display string for the bar series
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns an empty string for every series.
            return "";
        }

        #region Dependency Setters

        internal static void OnValuesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var series = (BarSeries3D)sender;

            var newValue = (BarSeriesValue3D[])e.NewValue;
            // Reference equality: when the property is set to the array the series already uses,
            // as AddValues and Clear do, the count and draw data stay untouched.
            if (series.m_aValues == newValue)
                return;

            series.m_aValues = newValue;

            // An array set from outside is taken as fully filled, so its length becomes the count;
            // null elements are counted but skipped when drawing.
            if (series.m_aValues != null)
                series.m_iActualPointCount = series.m_aValues.Length;
            else
                series.m_iActualPointCount = 0;

            series.SetCurrentValue(ValueCountProperty, series.m_iActualPointCount);

            series.FreeDrawData();
            series.InternalInvalidate(0, null);
        }

        /// <summary>
        /// ValueCount is written only from inside the series, and nothing reacts to its changes.
        /// </summary>
        internal static void OnValueCountChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        internal static void OnValueLabelSettingsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var series = (BarSeries3D)sender;
            var newValue = (ValueTitle3DBar)e.NewValue;
            // Setting the label object already in use does nothing. Otherwise SetValueLabelStyle
            // disposes the old label, and a null becomes the default label.
            if (series.m_valueLabelStyle == newValue)
                return;

            series.SetValueLabelStyle(newValue);
            series.InternalInvalidate(0, null);
        }

        internal static void OnTitleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var series = (BarSeries3D)sender;
            var newValue = (SeriesTitle3DBar)e.NewValue;
            // Same guard for the title; SetTitleStyle handles disposal and null.
            if (series.m_title == newValue)
                return;

            series.SetTitleStyle(newValue);
            series.InternalInvalidate(0, null);
        }

        internal static void OnBaseLevelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var series = (BarSeries3D)sender;
            var newValue = (double)e.NewValue;
            // An exact equality guard, then the internal copy is updated and the old draw data
            // freed before invalidating; the scalar callbacks below follow the same steps.
            if (series.m_dBaseLevel == newValue)
                return;

            series.m_dBaseLevel = newValue;

            series.FreeDrawData();
            series.InternalInvalidate(0, null);
        }

        internal static void OnShapeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var series = (BarSeries3D)sender;
            var newValue = (BarShape3D)e.NewValue;
            if (series.m_shape == newValue)
                return;

            series.m_shape = newValue;

            series.FreeDrawData();
            series.InternalInvalidate(0, null);
        }

        internal static void OnBarWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var series = (BarSeries3D)sender;
            var newValue = (double)e.NewValue;
            if (series.m_dBarWidth == newValue)
                return;

            series.m_dBarWidth = newValue;

            series.FreeDrawData();
            series.InternalInvalidate(0, null);
        }

        internal static void OnBarDepthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var series = (BarSeries3D)sender;
            var newValue = (double)e.NewValue;
            if (series.m_dBarDepth == newValue)
                return;

            series.m_dBarDepth = newValue;

            series.FreeDrawData();
            series.InternalInvalidate(0, null);
        }

        internal static void OnCornerPercentageChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var series = (BarSeries3D)sender;
            var newValue = (double)e.NewValue;
            if (series.m_dCornerPercentage == newValue)
                return;

            series.m_dCornerPercentage = newValue;

            series.FreeDrawData();
            series.InternalInvalidate(0, null);
        }

        internal static void OnDetailLevelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var series = (BarSeries3D)sender;
            var newValue = (int)e.NewValue;
            if (series.m_iDetailLevel == newValue)
                return;

            series.m_iDetailLevel = newValue;

            series.FreeDrawData();
            series.InternalInvalidate(0, null);
        }

        static bool CornerPercentage_ValidateValueCallback(Object value)
        {
            var val = (double)value;
            // Accepts corner percentages from 1 to 50 inclusive, so 0.5 and 51 are rejected.
            if (1 <= val && val <= 50)
                return true;
            else
                return false;
        }

        static bool DetailLevel_ValidateValueCallback(Object value)
        {
            var val = (int)value;
            // Rejects detail levels below 5.
            if (5 > val)
                return false;
            else
                return true;
        }

        static Object CornerPercentage_CoerceValueCallback(DependencyObject d, Object baseValue)
        {
            // Clamps a negative percentage to 1 and one above 50 to 50; values from 0 to 50 pass
            // unchanged.
            var val = (double)baseValue;
            if (val < 0)
                val = 1;
            else if (val > 50)
                val = 50;

            return val;
        }

        static Object DetailLevel_CoerceValueCallback(DependencyObject d, Object baseValue)
        {
            var val = (int)baseValue;
            // Raises any detail level below 4 to 4.
            if (val < 4)
                val = 4;

            return val;
        }

        #endregion Dependency Setters

        #region Dependency properties

        /// <summary>
        /// Value identifier of <see cref="ValuesProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register(nameof(Values), typeof(BarSeriesValue3D[]), typeof(BarSeries3D), new PropertyMetadata(null, OnValuesChanged));

        /// <summary>
        /// Value identifier of <see cref="ValueCountProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueCountProperty = DependencyProperty.Register(nameof(ValueCount), typeof(int), typeof(BarSeries3D), new PropertyMetadata(0, OnValueCountChanged));

        /// <summary>
        /// Value identifier of <see cref="ValueLabelSettingsProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueLabelSettingsProperty = DependencyProperty.Register(nameof(ValueLabelSettings), typeof(ValueTitle3DBar), typeof(BarSeries3D), new PropertyMetadata(null, OnValueLabelSettingsChanged));

        /// <summary>
        /// Value identifier of <see cref="TitleProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(SeriesTitle3DBar), typeof(BarSeries3D), new PropertyMetadata(null, OnTitleChanged));

        /// <summary>
        /// Value identifier of <see cref="BaseLevelProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BaseLevelProperty = DependencyProperty.Register(nameof(BaseLevel), typeof(double), typeof(BarSeries3D), new PropertyMetadata((double)(0), OnBaseLevelChanged));

        /// <summary>
        /// Value identifier of <see cref="ShapeProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShapeProperty = DependencyProperty.Register(nameof(Shape), typeof(BarShape3D), typeof(BarSeries3D), new PropertyMetadata(BarShape3D.Simple, OnShapeChanged));

        /// <summary>
        /// Value identifier of <see cref="BarWidthProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BarWidthProperty = DependencyProperty.Register(nameof(BarWidth), typeof(double), typeof(BarSeries3D), new PropertyMetadata((double)(2), OnBarWidthChanged));

        /// <summary>
        /// Value identifier of <see cref="BarDepthProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BarDepthProperty = DependencyProperty.Register(nameof(BarDepth), typeof(double), typeof(BarSeries3D), new PropertyMetadata((double)(2), OnBarDepthChanged));

        /// <summary>
        /// Value identifier of <see cref="CornerPercentageProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerPercentageProperty = ChartNode.RegisterDependencyProperty<double, BarSeries3D>(nameof(CornerPercentage), 25d, OnCornerPercentageChanged, CornerPercentage_CoerceValueCallback, CornerPercentage_ValidateValueCallback);

        /// <summary>
        /// Value identifier of <see cref="DetailLevelProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DetailLevelProperty = ChartNode.RegisterDependencyProperty<int, BarSeries3D>(nameof(DetailLevel), 60, OnDetailLevelChanged, DetailLevel_CoerceValueCallback, DetailLevel_ValidateValueCallback);

        #endregion

        #region FreezableSupport

        /// <summary>
        /// Actual creation of the <see cref="BarSeries3D"/> Freezable descendent
        /// </summary>
        /// <returns></returns>
        protected override Freezable CreateInstanceCore()
        {
            // Goes through the parameterless constructor, so the new instance has no owner view
            // and holds its own default title and value label before any property values are
            // copied.
            return new BarSeries3D(); // Create and return new empty version. DP props will clone themselves
        }

        #endregion
    }
    #endregion
}
