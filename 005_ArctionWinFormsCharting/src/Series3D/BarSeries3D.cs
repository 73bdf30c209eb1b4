/*
 * Stores the values of a 3D bar series and turns them into draw items for the 3D view that owns
 * it. Values come in through AddValues or AddValue, the Values setter, or LoadFromCSV. Most
 * property setters call FreeDrawData and Invalidate, which mark the draw data as stale so that
 * CreateDrawData rebuilds m_barDrawItems. That list holds optional title items, one Bar item for
 * each non-null value, and optional value-label items. _ComputeBarWorldDimensions places each bar
 * according to the view's grouping mode, and the shape helpers build a mesh whose height comes
 * from the Y-axis projection. The bounding boxes built there are also used for hit testing in
 * _IsPositionOver, which feeds both the cursor tracking index and the data cursor's nearest-point
 * lookup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Arction.RenderingDefinitions;
using Arction.RenderingDefinitions.DirectX;
using Arction.RenderingEngine;
using SharpDX;
using Arction.RenderingDefinitions.Annotations;
using Arction.WinForms.Charting.DataCursor;
using Arction.WinForms.Charting.Model.Style;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.Views.View3D;

namespace Arction.WinForms.Charting.Series3D
{
    /// <summary>
    /// 3D Bar series.
    /// </summary>
    [Serializable, Description("3D Bar series.")]
    public class BarSeries3D : SeriesBase3D, IDataCursor<PointDouble3D>
    {
        /// <summary>
        /// The delegate to use for handlers that receive the SupplyCustomValueString event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the SupplyCustomValueString event.")]
        public delegate void SupplyCustomValueStringEventHandler ( object sender, SupplyCustomValueStringEventArgs e );

        #region Protected constants

        protected const int ciValueInitialCount = 0;                          //The initial size of the values array.

        #endregion

        #region Events

        /// <summary>
        /// The event for formatting a value to a custom string.
        /// </summary>
        [Description("The event for formatting a value to a custom string.")]
        public event SupplyCustomValueStringEventHandler SupplyCustomValueString;
        #endregion

        #region Events & delegates

        /// <summary>
        /// Formats a bar value for its label. When any handler is subscribed to
        /// SupplyCustomValueString, the handlers alone decide the text and the label gets whatever
        /// ValueAsString holds after they run. Otherwise the value's own ToString result is used.
        /// CreateDrawData calls this once for each visible value label and passes the bar's raw Y
        /// value.
        /// </summary>
        protected void ValueToString(object sender,
            SupplyCustomValueStringEventArgs e)
        {
            if (SupplyCustomValueString != null)
                SupplyCustomValueString(sender, e);
            else
                e.ValueAsString = e.Value.ToString();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Values array.
        /// </summary>
        [Description ( "Values array." )]
        public BarSeriesValue3D[] Values
        {
            get { return m_aValues; }
            set
            {
                // Replaces the array reference outright, so the value must be non-null because its
                // Length is read. Unlike AddValues, every slot is counted as a value, with no
                // spare capacity. Null slots are still skipped when drawing. This setter does not
                // assign m_series on the values; SetOwner does that pass over the array.
                m_aValues = value;
                m_iActualPointCount = m_aValues.Length;
                FreeDrawData ( );
                Invalidate ( this, this, 0, "" );
            }
        }

        /// <summary>
        /// Value count stored in the Values array.
        /// </summary>
        [Description ( "Value count stored in the Values array." )]
        public int ValueCount
        {
            // Returns the logical count, which can be smaller than Values.Length. After AddValues
            // grows the array, for example, Values.Length can be 21 while ValueCount is 14, and
            // the remaining slots are null.
            get { return m_iActualPointCount; }
        }

        /// <summary>
        /// Series value text display properties.
        /// </summary>
        [Description ( "Series value text display properties." )]
        public ValueTitle3DBar ValueLabelSettings
        {
            get { return m_valueLabelStyle; }
            set
            {
                // Disposes the previous label style when a different instance is assigned. A null
                // value installs a fresh default style, so the property never returns null
                // afterwards.
                _InitValueLabelStyle ( value );
                Invalidate ( this, this, 0, "" );
            }
        }

        /// <summary>
        /// Series title.
        /// </summary>
        [Description ( "Series title." )]
        public SeriesTitle3DBar Title
        {
            get { return m_title; }
            set
            {
                // Follows the same replace, dispose and null-fallback rules as ValueLabelSettings,
                // applied to the series title.
                _InitTitle ( value );
                Invalidate ( this, this, 0, "" );
            }
        }

        /// <summary>
        /// Base level.
        /// </summary>
        [Description ( "Base level." )]
        [DefaultValue ( typeof(double), "0" )]
        public double BaseLevel
        {
            get { return m_dBaseLevel; }
            set
            {
                // Used as the bar base in the Manhattan and grouped modes. The stacked modes build
                // their base from the axis default plus each value's stack offset instead, so this
                // property has no effect there.
                m_dBaseLevel = value;
                FreeDrawData ( );
                Invalidate ( this, this, 0, "" );
            }
        }

        /// <summary>
        /// Bar shape.
        /// </summary>
        [Description ( "Bar shape." )]
        [DefaultValue ( BarShape3D.Simple )]
        public BarShape3D Shape
        {
            get { return m_shape; }
            set
            {
                m_shape = value;
                FreeDrawData ( );
                Invalidate ( this, this, 0, "" );
            }
        }

        /// <summary>
        /// Bar width.
        /// </summary>
        [Description ( "Bar width." )]
        [DefaultValue ( typeof(double), "2" )]
        public double BarWidth
        {
            get { return m_dBarWidth; }
            set
            {
                // Any value that is not positive falls back to 1, not to a small positive number.
                // For example, -3 or 0 become 1, while 0.5 is kept. NaN also becomes 1 because the
                // comparison fails.
                m_dBarWidth = 0 < value ? value : 1;
                FreeDrawData ( );
                Invalidate ( this, this, 0, "" );
            }
        }

        /// <summary>
        /// Bar depth.
        /// </summary>
        [Description ( "Bar depth." )]
        [DefaultValue ( typeof(double), "2" )]
        public double BarDepth
        {
            get { return m_dBarDepth; }
            set
            {
                // Uses the same rule as BarWidth: any depth that is not positive becomes 1.
                m_dBarDepth = 0 < value ? value : 1;
                FreeDrawData ( );
                Invalidate ( this, this, 0, "" );
            }
        }

        /// <summary>
        /// Corner percentage on rounded cylinder and beveled styles.
        /// </summary>
        [Description ( "Corner percentage on rounded cylinder and beveled styles." )]
        [DefaultValue ( typeof(double), "25" )]
        public double CornerPercentage
        {
            get { return m_dCornerPercentage; }
            set
            {
                // Negative inputs become 1 rather than 0, and inputs above 50 are capped at 50.
                // The bevel helpers take this as a percentage of the bar width, so 25 with a width
                // of 2 gives a bevel of 0.5.
                if ( value < 0 )
                    m_dCornerPercentage = 1;
                else if ( 50 < value )
                    m_dCornerPercentage = 50;
                else
                    m_dCornerPercentage = value;

                FreeDrawData ( );
                Invalidate ( this, this, 0, "" );
            }
        }

        /// <summary>
        /// Detail level on some draw styles.
        /// </summary>
        [Description ( "Detail level on some draw styles." )]
        [DefaultValue ( typeof(int), "60" )]
        public int DetailLevel
        {
            get { return m_iDetailLevel; }
            set
            {
                // Values of 4 or less become 4. The ellipsoid shape uses detail/2 slices and
                // stacks, and the rounded cylinder uses detail/4 stacks, so the minimum of 4 still
                // gives 2 and 1. The default of 60 gives 30 and 15.
                m_iDetailLevel = 4 < value ? value : 4;

                FreeDrawData ( );
                Invalidate ( this, this, 0, "" );
            }
        }

        #endregion

        #region Members

        /// <summary>
        /// Bar draw items, bars, labels, title etc.
        /// </summary>
        [NonSerialized]
        internal List<BarDrawItem3D> m_barDrawItems = new List<BarDrawItem3D> ( );

        /// <summary>
        /// May hold spare capacity past m_iActualPointCount after AddValues grows it, and any slot
        /// may be null. Every reader bounds its indexes by m_iActualPointCount, not by Length.
        /// </summary>
        internal BarSeriesValue3D[] m_aValues;
        /// <summary>
        /// Number of used slots at the front of m_aValues. AddValues, Clear and the Values setter
        /// change it together with the array.
        /// </summary>
        internal int                m_iActualPointCount;

        /// <summary>
        /// Owned by this series: replacing it through ValueLabelSettings disposes the old instance,
        /// and Dispose releases it.
        /// </summary>
        internal ValueTitle3DBar m_valueLabelStyle;
        /// <summary>
        /// Owned by the series in the same way as the label style. Its color also serves as the
        /// series' designed color.
        /// </summary>
        internal SeriesTitle3DBar m_title;

        internal double m_dBaseLevel = 0; //The base level.

        internal BarShape3D m_shape; //The bar shape style.

        /// <summary>
        /// Assigned only for the Ellipsoid shape. It is released through UnloadUnmanaged in
        /// CreateDrawData, FreeDrawData and Dispose.
        /// </summary>
        [NonSerialized]
        internal object m_rdBarShape; //The bar shape factory.

        /// <summary>
        /// Set outside this class. In Manhattan mode it picks the Z slot: with a Z range of 0..30
        /// and 3 visible series, the pitch is 10, so index 1 centers the bar at 0 + 5 + 10 = 15.
        /// </summary>
        [NonSerialized]
        internal int m_iManhattanSeriesIndex; //The series index in the manhattan grouping.

        /// <summary>
        /// AddValues adds the absolute Y of each new non-null value. Clear and FreeDrawData reset
        /// it to 0.
        /// </summary>
        [NonSerialized]
        internal double m_dTotalSum; //The sum of all values.

        [NonSerialized]
        internal double m_dMinimumValue;

        [NonSerialized]
        internal double m_dMaximumValue;

        /// <summary>
        /// Written by IsPositionOver through its out parameter, so a miss stores -1.
        /// GetBarInfoOnUserInteractiveDeviceLocation reads it back. OnDeserialized resets it to -1.
        /// </summary>
        [NonSerialized]
        internal int m_iCursorTrackingIndex = -1; //The index of the bar on which cursor tracking is in effect.

        internal double m_dBarWidth = 2; //The bar width.
        private double m_dBarDepth = 2; //The bar depth.
        private double m_dCornerPercentage = 25; //The rounding corner percentage.
        private int m_iDetailLevel = 60; //The detail level.

        /// <summary>
        /// Lock object for the array and count updates in AddValues and Clear. It is recreated in
        /// OnDeserialized because non-serialized fields come back without it.
        /// </summary>
        [NonSerialized]
        private object m_oSync = new object ( );

        /// <summary>
        /// Index of the bar found by the most recent data-cursor lookup, or -1. GetItemColor uses
        /// it to decide whether to report a color.
        /// </summary>
        [NonSerialized]
        private int m_iHighLightItem = -1; //The persistent highlighted item.

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public BarSeries3D()
            : base ( null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary )
        {
            // Builds the default title and value-label styles, so neither reference is null after
            // construction.
            _InitDefaults ( );
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// 
        /// <param name="owner">Owner view.</param>
        /// <param name="xAxis">X-axis.</param>
        /// <param name="yAxis">Y-axis.</param>
        /// <param name="zAxis">Z-axis.</param>
        public BarSeries3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis )
            : base ( owner, xAxis, yAxis, zAxis )
        {
            // Same initialization as the parameterless constructor, but bound to the given view
            // and axes.
            _InitDefaults ( );
        }
        /// <summary>
        /// Gets the designed color of this series.
        /// </summary>
        /// <returns></returns>
        internal override ColorRD GetDesignedColor ( )
        {
            // Reports the title color, which _InitTitle sets to red by default.
            return m_title.m_color;
        }
        /// <summary>
        /// Creates a fresh draw item list and the default label and title objects. The Values array
        /// is left null until data is added.
        /// </summary>
        private void _InitDefaults()
        {
            m_barDrawItems = new List<BarDrawItem3D> ( ); //The bar draw items.

            _InitValueLabelStyle ( );                 //Init the value label style.
            _InitTitle ( );                           //Init the title.
        }

        /// <summary>
        /// Builds a hidden label style with black text, a 2-wide outer border, a light-gray
        /// color-only fill and the shadow turned off. The radial gradient and dark-gray gradient
        /// color are stored but not used while the fill style is ColorOnly.
        /// </summary>
        private void _InitValueLabelStyle()
        {
            m_valueLabelStyle = new ValueTitle3DBar ( this, eExistingOrNewDefaultAppearanceStyle.ExistingDefaultTextAppearanceStyle );
            m_valueLabelStyle.m_shadow.SetOwner ( m_title );
            m_valueLabelStyle.m_bVisible = false;
            m_valueLabelStyle.m_strTitleText = @"";
            m_valueLabelStyle.m_dAngle = 0;
            ChartTools.SetColor ( ref m_valueLabelStyle.m_color, ColorRD.Black, ref m_valueLabelStyle.m_colorUI );

            //Border.
            m_valueLabelStyle.m_border.m_style = BorderType.Outer;
            m_valueLabelStyle.m_border.m_dWidth = 2;

            //Fill.
            m_valueLabelStyle.m_fill.m_enumStyle = RectFillStyle.ColorOnly;
            m_valueLabelStyle.m_fill.m_enumGradientFillType = GradientFill.Radial;
            ChartTools.SetColor ( ref m_valueLabelStyle.m_fill.m_color, ColorRD.LightGray, ref m_valueLabelStyle.m_fill.m_colorUI );
            ChartTools.SetColor ( ref m_valueLabelStyle.m_fill.m_colorGradient, ColorRD.DarkGray, ref m_valueLabelStyle.m_fill.m_colorGradientUI );

            //Shadow.
            m_valueLabelStyle.m_shadow.m_style = TextShadowStyle.Off;
        }

        /// <summary>
        /// Builds a hidden red title with empty text. Its shadow has a 1,1 offset and a
        /// semi-transparent black color, but it stays off until the shadow style is changed.
        /// </summary>
        private void _InitTitle()
        {
            m_title = new SeriesTitle3DBar ( this, eExistingOrNewDefaultAppearanceStyle.ExistingDefaultTitleAppearanceStyle );
            m_title.m_bVisible = false;
            m_title.m_dAngle = 0;
            ChartTools.SetColor (ref m_title.m_color, ColorRD.Red, ref m_title.m_colorUI);
            
            // Alpha 200 out of 255 makes the shadow mostly opaque black.
            ChartTools.SetColor (ref m_title.m_shadow.m_color, ColorRD.FromArgb (200, ColorRD.Black), ref m_title.m_shadow.m_colorUI);
            m_title.m_shadow.m_offset.m_iX = 1;
            m_title.m_shadow.m_offset.m_iY = 1;
            m_title.m_shadow.m_style = TextShadowStyle.Off;
            m_title.m_strTitleText = @"";

        }

        /// <summary>
        /// Disposes the current style only when a different instance is passed in, so assigning the
        /// same object again keeps it alive. A null argument falls back to the parameterless
        /// overload, so m_valueLabelStyle is never left null by this path.
        /// </summary>
        private void _InitValueLabelStyle( ValueTitle3DBar _valueLabelStyle )
        {
            if ( m_valueLabelStyle != null && m_valueLabelStyle != _valueLabelStyle )
                m_valueLabelStyle.Dispose ( );

            m_valueLabelStyle = _valueLabelStyle;

            if ( m_valueLabelStyle != null )
                m_valueLabelStyle.SetOwner( this );
            else
                _InitValueLabelStyle ( );
        }

        /// <summary>
        /// Follows the same rules as the label-style overload: dispose the old title only when it
        /// is a different object, adopt the new one, or rebuild a default on null.
        /// </summary>
        private void _InitTitle( SeriesTitle3DBar _title )
        {
            if ( m_title != null && m_title != _title )
                m_title.Dispose ( );

            m_title = _title;

            if ( m_title != null )
                m_title.SetOwner( this );
            else
                _InitTitle ( );
        }

        #endregion

        #region AddValues

        /// <summary>
        /// Adds an array of values to a series.
        /// </summary>
        /// 
        /// <param name="values">The array of values to add.</param>
        /// <param name="invalidateChart">Allow chart to repack its values.</param>
        public int AddValues( BarSeriesValue3D[] values, bool invalidateChart )
        {
            // The lock covers only the array, count and sum updates. Invalidate runs after the
            // lock is released.
            lock ( m_oSync )
            {
                // values must be non-null because its Length is read. Null elements are accepted
                // and stored; drawing, hit-testing and SaveToCSV skip them later.
                int iCount = values.Length;

                for ( int i = 0; i < iCount; i++ )
                {
                    if (values[i] != null)
                    {
                        // Gives each incoming value a back-reference to this series before it is
                        // stored.
                        values[i].m_series = this;
                    }
                }

                // Forces a rebuild of the draw data and the min/max values on the next render,
                // even when invalidateChart is false.
                m_bRecreateDrawData = true;
                m_bMinMaxCalculated = false;
                if (m_aValues == null)
                {
                    // The first add copies into a new array of exactly the input length, so the
                    // caller's array is not kept. With no spare room left, the next add always
                    // goes through the growth branch.
                    m_aValues = new BarSeriesValue3D[values.Length];
                    Array.Copy(values, 0, m_aValues, 0, values.Length);
                    m_iActualPointCount = values.Length;
                }

                //Add a new value to an array which doesn't fit in the allocated array.
                else if (m_iActualPointCount + values.Length > m_aValues.Length)
                {
                    //Get a new array of extended size.
                    int iNewArraySize = 6 * (m_iActualPointCount + values.Length) / 4;
                    // The new array is 1.5 times the needed count, rounded down by integer
                    // division. For example, 10 stored plus 4 new gives 6*14/4 = 21 slots, leaving
                    // room for 7 more values before the array grows again.
                    BarSeriesValue3D[] aValuesNew = null;

                    // On OutOfMemoryException the code forces a garbage collection and retries
                    // once. If the retry also fails, it reports a recoverable error (when error
                    // handling is enabled) and returns the old count, leaving the stored values
                    // unchanged.
                    try
                    {
                        aValuesNew = new BarSeriesValue3D[iNewArraySize];
                    }
                    catch (OutOfMemoryException)
                    {
                        System.GC.Collect();

                        try
                        {
                            aValuesNew = new BarSeriesValue3D[iNewArraySize];
                        }
                        catch (OutOfMemoryException argEx2)
                        {
                            if (ExtensionsClass.IsErrorHandlingEnabled(m_chart, false))
                            {
                                m_chart.HandleError(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, StringTable.BarSeries3D_m003, argEx2.StackTrace, false, argEx2);
                            }

                            return m_iActualPointCount;
                        }
                    }

                    // Copies only the used part of the old array. The tail of the new array stays
                    // null until later adds fill it.
                    Array.Copy(m_aValues, aValuesNew, m_iActualPointCount);

                    // Appends the new values right after the old ones. A new value at position i
                    // comes from values[i - old count].
                    for (int i = m_iActualPointCount; i < m_iActualPointCount + iCount; i++)
                    {
                        aValuesNew[i] = values[i - m_iActualPointCount];
                    }

                    m_aValues = aValuesNew;
                    m_iActualPointCount += iCount;
                }

                //Add a new value to an array.
                else
                {
                    // Enough spare capacity is available, so the values are written in place and
                    // no allocation happens.
                    for (int i = m_iActualPointCount; i < m_iActualPointCount + iCount; i++)
                    {
                        m_aValues[i] = values[i - m_iActualPointCount];
                    }

                    m_iActualPointCount += iCount;
                }

                // Adds absolute values, so negative bars increase the sum as well. For example, Y
                // values of 3 and -2 add 5.
                foreach (BarSeriesValue3D value in values)
                    if (value != null)
                        m_dTotalSum += Math.Abs (value.Y);
            }

            // Passing false lets a caller batch several adds and invalidate once at the end. The
            // return value is the new count, or the unchanged count when allocation failed.
            if ( invalidateChart )
            {
                Invalidate ( this, this, 0, "" );
            }

            return m_iActualPointCount;
        }
        #endregion

        #region AddValue

        /// <summary>
        /// Adds one value to the series.
        /// </summary>
        /// 
        /// <param name="xValue">X value to add.</param>
        /// <param name="yValue">Y value to add.</param>
        /// <param name="zValue">Z value to add.</param>
        /// <param name="text">Text of the value.</param>
        /// <param name="invalidateChart">Allow chart to repack its values.</param>
        public int AddValue ( double xValue, double yValue, double zValue, string text, bool invalidateChart )
        {
            // Wraps one value in a one-element array so that all adding goes through AddValues.
            var values = new BarSeriesValue3D[] { new BarSeriesValue3D ( xValue, yValue, zValue, text ) };

            return AddValues ( values, invalidateChart );
        }

        #endregion

        #region GetXValue
        /// <summary>
        /// Gets the X value of the specified value index.
        /// </summary>
        /// 
        /// <remarks>
        /// The valid range for a valueIndex is between 0 and ValuesAmount.
        /// If valueIndex is bigger than ValuesAmount or smaller than zero, zero will be returned.
        /// </remarks>
        /// 
        /// <param name="valueIndex">The index of the X value to look for.</param>
        public double GetXValue(int valueIndex)
        {
            // The index is checked against the logical count, not the array length. An
            // out-of-range index or an empty series returns 0, which a caller cannot tell apart
            // from a stored 0.
            if (m_aValues != null && valueIndex >= 0 && valueIndex < m_iActualPointCount)
            {
                return m_aValues[valueIndex].X;
            }
            return 0;
        }
        #endregion

        #region GetYValue
        /// <summary>
        /// Gets the Y value of the specified value index.
        /// </summary>
        /// 
        /// <remarks>
        /// The valid range for a valueIndex is between 0 and ValuesAmount.
        /// If valueIndex is bigger than ValuesAmount or smaller than zero, zero will be returned.
        /// </remarks>
        /// 
        /// <param name="valueIndex">The index of the Y value to look for.</param>
        public double GetYValue(int valueIndex)
        {
            // Same bounds rule as GetXValue, applied to Y.
            if (m_aValues != null && valueIndex >= 0 && valueIndex < m_iActualPointCount)
            {
                return m_aValues[valueIndex].Y;
            }
            return 0;
        }
        #endregion

        #region GetZValue
        /// <summary>
        /// Gets the Z value of the specified value index.
        /// </summary>
        /// 
        /// <remarks>
        /// The valid range for a valueIndex is between 0 and ValuesAmount.
        /// If valueIndex is bigger than ValuesAmount or smaller than zero, zero will be returned.
        /// </remarks>
        /// 
        /// <param name="valueIndex">The index of the Z value to look for.</param>
        public double GetZValue(int valueIndex)
        {
            // Same bounds rule as GetXValue, applied to Z.
            if (m_aValues != null && valueIndex >= 0 && valueIndex < m_iActualPointCount)
            {
                return m_aValues[valueIndex].Z;
            }
            return 0;
        }
		#endregion

		#region GetText
		/// <summary>
		/// Gets the text value of the specified value index.
		/// </summary>
		/// 
		/// <remarks>
		/// The valid range for a valueIndex is between 0 and ValuesAmount.
		/// If valueIndex is bigger than ValuesAmount or smaller than zero, an empty string will be returned.
		/// </remarks>
		/// 
		/// <param name="valueIndex">The index of the text value to look for.</param>
		public string GetText(int valueIndex)
        {
            // Same bounds rule as GetXValue. Out-of-range or empty returns an empty string.
            if (m_aValues != null && valueIndex >= 0 && valueIndex < m_iActualPointCount)
            {
                return m_aValues [valueIndex].Text;
            }
            return "";
        }
        #endregion

        internal override bool OnUserInteractiveDeviceEvent( UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType deviceEventType, Ray deviceRay, DeviceCursor3D deviceCursor)
        {
            // Adds nothing of its own; device events are handled entirely by the base series.
            return base.OnUserInteractiveDeviceEvent ( e, deviceEventType, deviceRay, deviceCursor );
        }

        /// <summary>
        /// Gets the bar info on user location.
        /// 
        /// If the user has moved the mouse cursor over a bar earlier, the index of that bar is stored to a member variable.
        /// </summary>
        /// <param name="barValueIndex">Index of the corresponding BarSeriesValue3D structure in the Values array.</param>
        /// <param name="xValue">X value of the bar.</param>
        /// <param name="yValue">Y value of the bar.</param>
        /// <param name="zValue">Z value of the bar.</param>
        /// <returns><see cref="System.Boolean"/>.</returns>
        public bool GetBarInfoOnUserInteractiveDeviceLocation( out int barValueIndex, out double xValue, out double yValue, out double zValue )
        {
            // Reports the bar remembered by the last IsPositionOver call. A missing array, an
            // index outside the logical count or a null value all give the -1 and zero outputs
            // with false.
            if (m_iCursorTrackingIndex < 0 || m_aValues == null || m_iCursorTrackingIndex >= m_iActualPointCount || m_aValues[m_iCursorTrackingIndex] == null)
            {
                barValueIndex = -1;
                xValue = 0;
                yValue = 0;
                zValue = 0;
                return false;
            }

            barValueIndex = m_iCursorTrackingIndex;
            xValue = m_aValues[m_iCursorTrackingIndex].X;
            yValue = m_aValues[m_iCursorTrackingIndex].Y;
            zValue = m_aValues[m_iCursorTrackingIndex].Z;

            return true;
        }
        /// <summary>
        /// Is mouse point over any bar? Range test on mouse coordinates.
        /// </summary>
        /// <param name="xPixel">Mouse X index.</param>
        /// <param name="yPixel">Mouse Y index.</param>
        /// <param name="deviceRay">The Ray to intersect with this element.</param>
        /// <param name="distance">The distance.</param>
        /// <param name="getNotVisible">Not used by this series.</param>
        /// <returns><see cref="System.Boolean"/>.</returns>
        internal override bool IsPositionOver( int xPixel, int yPixel, Ray deviceRay, out float distance, bool getNotVisible = false)
        {
            // The hit index is written straight into m_iCursorTrackingIndex, so every hit test,
            // including a miss that stores -1, changes what
            // GetBarInfoOnUserInteractiveDeviceLocation reports.
            return _IsPositionOver(xPixel, yPixel, deviceRay, out distance, out m_iCursorTrackingIndex, getNotVisible);
        }

        /// <summary>
        /// Checks if User pointer device is 'over' this element.
        /// </summary>
        /// <param name="xPixel"></param>
        /// <param name="yPixel"></param>
        /// <param name="deviceRay"></param>
        /// <param name="distance"></param>
        /// <param name="index"></param>
        /// <param name="getNotVisible"></param>
        /// <returns></returns>
        internal bool _IsPositionOver(int xPixel, int yPixel, Ray deviceRay, out float distance, out int index, bool getNotVisible = false)
        {
            // The outputs are set to "no hit" first, so every early return leaves them consistent.
            index = -1;
            distance = -1;

            // With user interaction off, nothing is ever hit. GetNearestDataPoint switches the
            // flag on around its own call for this reason.
            if (!m_bUserInteraction)
                return false;

            // float.MaxValue works as a "nothing found yet" sentinel, so any real intersection
            // distance replaces it.
            float fMinimumDistance = float.MaxValue;
            int iMinimumDistanceIndex = -1;

            //Find the nearest intersected bar.
            foreach (BarDrawItem3D bdi in m_barDrawItems)
            {
                BoundingBox bbox = bdi.m_boundingBox;
                Vector3 vecMin;
                // Intersects the ray with the item's world-space box. vecMin is the hit point, and
                // its distance from the ray origin ranks the candidates.
                if (deviceRay.Intersects(ref bbox, out vecMin))
                {
                    float fDistance = Vector3.Distance(deviceRay.Position, vecMin);
                    // Only Bar items can win. Title and value items have zero-size boxes at their
                    // label points and are tested but ignored.
                    if (fDistance < fMinimumDistance && bdi.m_type == BarDrawItemType3D.Bar)
                    {
                        fMinimumDistance = fDistance;
                        // m_iIndex is the value index given to the Bar item in CreateDrawData, so
                        // the result indexes m_aValues directly.
                        iMinimumDistanceIndex = bdi.m_iIndex;
                    }
                }
            }

            // If two bars are hit at distances 12 and 8, the result is the index of the bar at 8.
            if (fMinimumDistance < float.MaxValue)
            {
                distance = fMinimumDistance;
                index = iMinimumDistanceIndex;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Computes, for value i, the bar position and height in axis value units (x, y, z,
        /// baseLevel) for the view's grouping mode. m_aValues[i] must be non-null. The ref layout
        /// values and barWidth are overwritten only by the grouped modes; the other modes leave the
        /// caller's values as they were.
        /// </summary>
        private void _ComputeBarWorldDimensions(int i,
            View3D view,
            double indexCount,
            double maxIndexCount,
            double barPitch,
            double unitsPerPixelWidth,
            double barSpacing,
            ref float barWidth,
            ref double groupDistance,
            ref double barSlotWidth,
            ref double groupPitch,
            ref double offsetX,
            out double x,
            out double y,
            out double z,
            out double baseLevel)
        {
            x = m_aValues[i].X;
            y = m_aValues[i].Y;
            z = m_aValues[i].Z;

            // The default base is 0, or 1 on a logarithmic Y axis because the logarithm of 0 is
            // undefined. The stacked modes add their offsets on top of this default.
            baseLevel = 0;
            if (view.m_YAxisPrimary3D.m_scaleType == ScaleType.Logarithmic)
                baseLevel = 1;

            // For any mode without a case below, the value's own X, Y and Z are used with the
            // default base.
            switch (view.m_barViewOptions.m_enumViewGrouping)
            {
                case BarViewGrouping3D.Manhattan:
                {
                    // Manhattan mode ignores the value's Z and puts every bar of the series into
                    // the series' own depth slot, centered half a pitch from the axis minimum.
                    z = m_zAxisPrimary3D.m_dMinimum + barPitch / 2 + m_iManhattanSeriesIndex * barPitch;
                    baseLevel = m_dBaseLevel;
                }
                break;

                case BarViewGrouping3D.GroupedIndexed:
                {
                    //Compute group bar dimensions.
                    double barGroupWidth = m_dBarWidth + (0 < indexCount ? barSpacing : 0);
                    // The slot is the bar width plus the spacing (spacing is added only when the
                    // series count is positive), converted to world units. For example, width 2,
                    // spacing 1 and 0.5 units per pixel give (2+1)*0.5 = 1.5.
                    barSlotWidth = barGroupWidth * unitsPerPixelWidth;

                    // Leftover width is spread between groups; with a single group the whole
                    // leftover width is used.
                    groupDistance = (view.m_dimensions.m_dWidth - view.m_barViewOptions.m_dBarSeriesTotalWidth) / (maxIndexCount > 1 ? maxIndexCount - 1 : 1);
                    // Total width of this value's group including the gaps between bars, plus one
                    // group gap. Scaled to world units, this becomes groupPitch.
                    double unitsToMoveBarZ = m_aValues[i].m_groupInfo.m_dTotalBarWidth + (indexCount - 1) * barSpacing + (0 < indexCount ? groupDistance : 0);
                    // Each group gets an equal share of the view width. With a width of 800 and 4
                    // groups, group index 2 starts 400 pixels in, before scaling.
                    double unitsToMoveIndexedSeries = m_aValues[i].m_groupInfo.m_iGroupIndex * view.m_dimensions.m_dWidth / maxIndexCount;

                    groupPitch = unitsToMoveBarZ * unitsPerPixelWidth;

                    // Offset inside the group in pixel units: half a group gap, half a bar, then
                    // the per-value draw offsets that are precomputed on the value. The sum is
                    // scaled to world units.
                    offsetX = (groupDistance / 2 + m_dBarWidth / 2 + m_aValues[i].m_dGroupDrawOffsetManhattanX + m_aValues[i].m_dGroupDrawOffsetIndexed * barSpacing) * unitsPerPixelWidth;

                    // The final X is the axis minimum plus the in-group offset plus the group's
                    // shifted start, all in world units.
                    x = m_xAxisPrimary3D.m_dMinimum + offsetX + unitsToMoveIndexedSeries * unitsPerPixelWidth;
                    barWidth = (float)m_dBarWidth;
                    baseLevel = m_dBaseLevel;
                }
                break;

                case BarViewGrouping3D.GroupedIndexedFitWidth:
                {
                    // The fit-width mode derives the bar width so that the groups fill the view.
                    // The width minus both side margins, minus the gaps between groups, minus the
                    // gaps between bars, is divided by the total bar count. For example, (1000 -
                    // 2*50 - 4*20 - 10*2) / 15 ≈ 53.3 pixels.
                    groupDistance = view.m_barViewOptions.m_dIndexGroupingFitGroupDistance;
                    var barGroupSideMargins = view.m_barViewOptions.m_dIndexGroupingFitGroupSideMargins;
                    var barGroupWidth = (view.m_dimensions.m_dWidth - barGroupSideMargins * 2 - (maxIndexCount - 1) * groupDistance - view.m_barViewOptions.m_dBarSeriesTotalBarGapCount * barSpacing) / view.m_barViewOptions.m_dBarSeriesTotalBarCount;
                    var barSize = barGroupWidth * unitsPerPixelWidth;

                    // One slot is a bar plus, when the series count is positive, one spacing, both
                    // in world units.
                    barSlotWidth = barSize + (0 < indexCount ? barSpacing * unitsPerPixelWidth : 0);
                    var groupInitialOffset = barGroupSideMargins * unitsPerPixelWidth;
                    groupPitch = indexCount * barSize + ((indexCount - 1) * barSpacing + groupDistance) * unitsPerPixelWidth;
                    offsetX = groupInitialOffset + barSize / 2;

                    // The value index i chooses the group, so each index is its own group. The
                    // value's indexed draw offset then moves the bar by whole slots inside that
                    // group.
                    x = m_xAxisPrimary3D.m_dMinimum + offsetX + i * groupPitch + barSlotWidth * m_aValues[i].m_dGroupDrawOffsetIndexed;
                    barWidth = (float)barGroupWidth;

                    baseLevel = m_dBaseLevel;
                }
                break;

                case BarViewGrouping3D.GroupedByXValue:
                {
                    //Center the bar group around the X value.
                    double addOffset = (-(m_aValues[i].m_groupInfo.m_dTotalBarWidth + (indexCount - 1) * barSpacing) / 2 + m_aValues[i].m_dGroupDrawOffsetManhattanX + barSpacing * m_aValues[i].m_dGroupDrawOffsetIndexed + m_dBarWidth / 2) * unitsPerPixelWidth;
                    // Centers the group on the value's X. With a total bar width of 6, 3 bars and
                    // spacing 1, the start is -(6+2)/2 = -4. For the first bar with zero offsets
                    // this gives -4 + 1 = -3 pixels, which is then scaled to world units.
                    x += addOffset;
                    barWidth = (float)m_dBarWidth;
                    baseLevel = m_dBaseLevel;
                }
                break;

                case BarViewGrouping3D.StackedIndexed:
                case BarViewGrouping3D.StackedByXValue:
                {
                    // The stacked modes keep the value's own height and raise its base by the
                    // stack offset that is precomputed on the value.
                    baseLevel += m_aValues[i].m_dStackOffset;
                }
                break;

                case BarViewGrouping3D.StackedStretchedToSum:
                {
                    // Stretched stacking scales both the offset and the height by stackSum / group
                    // total. With a stack sum of 100, a group total of 50, an offset of 10 and Y =
                    // 20, the bar spans from 20 to 60.
                    baseLevel += m_aValues[i].m_dStackOffset * view.m_barViewOptions.m_dStackSum / m_aValues[i].m_groupInfo.m_dTotalSum;
                    y = m_aValues[i].Y * view.m_barViewOptions.m_dStackSum / m_aValues[i].m_groupInfo.m_dTotalSum;
                }
                break;
            }
        }

        internal void CreateDrawData()
        {
            // Without a chart or a renderer, this returns before touching anything, so the
            // existing items are kept.
            if(m_chart == null ||  m_chart.m_rd == null)
                return;

			// Releases the ellipsoid shape and each item's mesh before the list is cleared, so
			// that a rebuild does not strand rendering resources.
			ExtensionsClass.UnloadUnmanaged(m_rdBarShape as IDisposable);

            m_rdBarShape = null;

            foreach (var barDrawItem in m_barDrawItems)
            {
                Arction.RenderingEngine.DrawData.Dispose(barDrawItem.m_rdItem);
            }
            m_barDrawItems.Clear ( );

			// The axes are bound lazily the first time any one of them is missing.
			if ( m_xAxisPrimary3D == null || m_yAxisPrimary3D == null || m_zAxisPrimary3D == null)
			{
				UpdateAxisBindings ( );
			}

			// A hidden series or one with no values ends with an empty list. m_bRecreateDrawData
			// stays true because it is cleared only at the end.
			if ( !m_bVisible || m_aValues == null)
                return;

            // The owner is used as a View3D throughout the rest of this method.
            View3D view = m_Owner as View3D;

            float sphereSize = 1;

            if (m_shape == BarShape3D.Ellipsoid)
            {
                // A sphere of radius 0.5, so its diameter is 1, with detail/2 slices and stacks.
                // For example, a detail level of 60 gives 30 of each.
                m_rdBarShape = m_chart.m_rd.CreateSphere(sphereSize / (2), m_iDetailLevel / 2, m_iDetailLevel / 2);
            }

            // The X-axis value span. Divided by the view width in pixels, it gives the world units
            // per pixel used by the grouped layouts.
            double xDimDistanceWorld = m_xAxisPrimary3D.m_dMaximum - m_xAxisPrimary3D.m_dMinimum;

            float barWidth = (float)m_dBarWidth;
            float barDepth = (float)m_dBarDepth;

            // The visible series count and the maximum value count are read from the view's bar
            // options, where they are computed.
            double seriesIndexCount = view.m_barViewOptions.m_iBarSeriesVisibleCount;
            double seriesMaxValueCount = view.m_barViewOptions.m_iBarSeriesMaxValueCount;

            // Depth per series slot. For example, a Z range of 0..30 with 3 visible series gives a
            // pitch of 10.
            var barDistWorldPitch = (m_zAxisPrimary3D.m_dMaximum - m_zAxisPrimary3D.m_dMinimum) / seriesIndexCount;

            // World units per pixel of view width.
            var unitsPerPixelWidth = xDimDistanceWorld / view.m_dimensions.m_dWidth;

            // The spacing is in pixel units; the layout code multiplies it by unitsPerPixelWidth.
            double barSpacing = ( view.m_barViewOptions.m_dBarSpacing);

            // In the Manhattan and stacked modes the title is placed once for the whole series
            // here. The grouped modes add one title per bar inside the loop below.
            if(m_title.m_bVisible )
            {
                var grouping = view.m_barViewOptions.m_enumViewGrouping;

                switch(grouping)
                {
                    case BarViewGrouping3D.Manhattan:
                        {
                            var drawItemTitle = new BarDrawItem3D(this, BarDrawItemType3D.Title);

                            // The Manhattan title sits at the X-axis maximum, at the base level,
                            // in the series' Z slot. It uses the same slot formula as
                            // _ComputeBarWorldDimensions.
                            var worldLoc = view.GetWorld3DLocation(m_xAxisPrimary3D.m_dMaximum, m_dBaseLevel, m_zAxisPrimary3D.m_dMinimum + barDistWorldPitch / 2 + m_iManhattanSeriesIndex * barDistWorldPitch, this);
                            // The title's world offset is added after projection, so the offset is
                            // measured in world units.
                            Vector3 vec = new Vector3((float)(worldLoc.X + m_title.m_worldOffset.X), (float)(worldLoc.Y + m_title.m_worldOffset.Y), (float)(worldLoc.Z + m_title.m_worldOffset.Z));

                            //BoundingBox doesnt have setter so lets do it this way.
                            drawItemTitle.m_boundingBox.Minimum = vec;
                            // A zero-size box marks only the label anchor point. Hit testing skips
                            // these items because of their type.
                            drawItemTitle.m_boundingBox.Maximum = vec;
                            drawItemTitle.m_titleOrValue = m_title;
                            m_barDrawItems.Add(drawItemTitle);
                        }
                        break;

                    case BarViewGrouping3D.StackedIndexed:
                    case BarViewGrouping3D.StackedByXValue:
                        {
                            var drawItemTitle = new BarDrawItem3D(this, BarDrawItemType3D.Title);

                            // The stacked title is placed at the middle of the first value's
                            // segment, so m_aValues[0] must be non-null. For example, a base of 0,
                            // an offset of 10 and Y = 6 put it at 13.
                            var worldLoc = view.GetWorld3DLocation(m_xAxisPrimary3D.m_dMinimum, m_dBaseLevel + m_aValues[0].m_dStackOffset + m_aValues[0].Y / 2, m_zAxisPrimary3D.m_dMinimum, this);
                            Vector3 vec = new Vector3((float)(worldLoc.X + m_title.m_worldOffset.X), (float)(worldLoc.Y + m_title.m_worldOffset.Y), (float)(worldLoc.Z + m_title.m_worldOffset.Z));

                            //BoundingBox doesnt have setter so lets do it this way.
                            drawItemTitle.m_boundingBox.Minimum = vec;
                            drawItemTitle.m_boundingBox.Maximum = vec;
                            drawItemTitle.m_titleOrValue = m_title;
                            m_barDrawItems.Add(drawItemTitle);
                        }
                        break;

                    case BarViewGrouping3D.StackedStretchedToSum:
                        {
                            var drawItemTitle = new BarDrawItem3D(this, BarDrawItemType3D.Title);

                            // Uses the same stretch scaling as _ComputeBarWorldDimensions, then
                            // adds half of the scaled height to reach the segment middle.
                            double baseLevel = m_dBaseLevel + m_aValues[0].m_dStackOffset * view.m_barViewOptions.m_dStackSum / m_aValues[0].m_groupInfo.m_dTotalSum;
                            baseLevel += m_aValues[0].Y * view.m_barViewOptions.m_dStackSum / m_aValues[0].m_groupInfo.m_dTotalSum / 2;

                            var worldLoc = view.GetWorld3DLocation(m_xAxisPrimary3D.m_dMinimum, baseLevel, m_zAxisPrimary3D.m_dMinimum, this);
                            Vector3 vec = new Vector3((float)(worldLoc.X + m_title.m_worldOffset.X), (float)(worldLoc.Y + m_title.m_worldOffset.Y), (float)(worldLoc.Z + m_title.m_worldOffset.Z));

                            //BoundingBox doesnt have setter so lets do it this way.
                            drawItemTitle.m_boundingBox.Minimum = vec;
                            drawItemTitle.m_boundingBox.Maximum = vec;
                            drawItemTitle.m_titleOrValue = m_title;
                            m_barDrawItems.Add(drawItemTitle);
                        }
                        break;
                }
            }

            // These layout values are passed by ref and are rewritten for each bar by the grouped
            // modes.
            double groupDistance = 0;
            double barSlotWidth = 0;
            double groupPitch = 0;
            double offsetX = 0;

            for (int i = 0; i < m_iActualPointCount; i++)
            {
                // A null slot produces no draw items of any kind.
                if (m_aValues[i] != null)
                {
                    double x, y, z, baseLevel;

                    _ComputeBarWorldDimensions(i,
                        view,
                        seriesIndexCount,
                        seriesMaxValueCount,
                        barDistWorldPitch,
                        unitsPerPixelWidth,
                        barSpacing,
                        ref barWidth,
                        ref groupDistance,
                        ref barSlotWidth,
                        ref groupPitch,
                        ref offsetX,
                        out x,
                        out y,
                        out z,
                        out baseLevel);

                    // In the grouped modes each bar gets its own title at the bar's X, on the Y
                    // and Z axis minimums, plus the title offset.
                    if (m_title.m_bVisible)
                    {
                        var grouping = view.m_barViewOptions.m_enumViewGrouping;

                        switch (grouping)
                        {
                            case BarViewGrouping3D.GroupedIndexedFitWidth:
                            case BarViewGrouping3D.GroupedIndexed:
                            case BarViewGrouping3D.GroupedByXValue:
                            {
                                var drawItemTitle = new BarDrawItem3D(this, BarDrawItemType3D.Title, i);

                                //Compute actual world coordinates with offsets applied.
                                var worldLoc = view.GetWorld3DLocation(x, m_yAxisPrimary3D.m_dMinimum, m_zAxisPrimary3D.m_dMinimum, this);
                                Vector3 vec = new Vector3((float)(worldLoc.X + m_title.m_worldOffset.X), (float)(worldLoc.Y + m_title.m_worldOffset.Y), (float)(worldLoc.Z + m_title.m_worldOffset.Z));

                                //BoundingBox doesnt have setter so lets do it this way.
                                drawItemTitle.m_boundingBox.Minimum = vec;
                                drawItemTitle.m_boundingBox.Maximum = vec;
                                drawItemTitle.m_titleOrValue = m_title;
                                m_barDrawItems.Add(drawItemTitle);
                                // Leaves the switch after adding the per-bar title.
                                break;
                            }
                        }
                    }

                    // Passing the value index lets hit testing map this bar back to m_aValues.
                    var barDrawItem = new BarDrawItem3D(this, BarDrawItemType3D.Bar, i);
                    
                    switch ( m_shape )
                    {
                        case BarShape3D.Simple:
                            // Each shape helper takes the bar height (y) and the base separately
                            // and builds its mesh from the projected height. Placement is done
                            // through the position matrix set further down.
                            barDrawItem.m_rdItem = _CreateSimpleBarDrawData ( y, baseLevel, barWidth, barDepth);
                            break;

                        case BarShape3D.Cone:
                            barDrawItem.m_rdItem = _CreateConeBarDrawData ( y, baseLevel, barWidth, barDepth, m_iDetailLevel, false );
                            break;

                        case BarShape3D.ReversedCone:
                            barDrawItem.m_rdItem = _CreateConeBarDrawData ( y, baseLevel, barWidth, barDepth, m_iDetailLevel, true );
                            break;

                        case BarShape3D.Cylinder:
                            barDrawItem.m_rdItem = _CreateCylinderBarDrawData ( y, baseLevel, barWidth, barDepth, m_iDetailLevel );
                            break;

                        case BarShape3D.Beveled:
                            barDrawItem.m_rdItem = _CreateBeveledBarDrawData ( y, baseLevel, barWidth, barDepth );
                            break;

                        case BarShape3D.Pyramid:
                            barDrawItem.m_rdItem = _CreatePyramidBarDrawData(y, baseLevel, barWidth, barDepth, false);
                            break;

                        case BarShape3D.ReversedPyramid:
                            barDrawItem.m_rdItem = _CreatePyramidBarDrawData(y, baseLevel, barWidth, barDepth, true);
                            break;

                        case BarShape3D.RoundedCylinder:
                            // A quarter of the detail level is used as the stack count, for
                            // example 15 for a detail level of 60.
                            barDrawItem.m_rdItem = _CreateRoundedCylinderBarDrawData(y, baseLevel, barWidth, barDepth, m_iDetailLevel, m_iDetailLevel / 4);
                            break;

                        case BarShape3D.Ellipsoid:
                            {
                                //Get the X.
                                var barBaseLevelStartX = m_xAxisPrimary3D.ValueToWorld(x, view.m_dimensions.m_dWidth);

                                //Get the Y.
                                double barBaseLevelStartY2 = m_yAxisPrimary3D.ValueToWorld(baseLevel, view.m_dimensions.m_dHeight);
                                double barBaseLevelEndY = m_yAxisPrimary3D.ValueToWorld(y + baseLevel, view.m_dimensions.m_dHeight);
                                // The vertical center lies halfway between the projected base and
                                // the projected top. For example, a base at 10 and a top at 30
                                // give 20.
                                var barCenterY = (float) (barBaseLevelStartY2 + (barBaseLevelEndY - barBaseLevelStartY2) / 2);

                                //Get the Z.
                                var barBaseLevelStartZ = m_zAxisPrimary3D.ValueToWorld(z, view.m_dimensions.m_dDepth);

                                var barDrawInfo = new Vector3(barBaseLevelStartX, barCenterY, barBaseLevelStartZ);

                                // The box runs from the projected base to the projected top,
                                // widened by half the width and half the depth in X and Z.
                                barDrawItem.m_boundingBox.Minimum = view.GetWorld3DLocation (x, baseLevel, z, this) - new Vector3(barWidth / 2, 0, barDepth / 2);
                                barDrawItem.m_boundingBox.Maximum = view.GetWorld3DLocation (x, y + baseLevel, z, this) + new Vector3(barWidth / 2, 0, barDepth / 2);

								// Each ellipsoid bar gets its own sphere, recolored to the
								// material's diffuse color.
								barDrawItem.m_rdItem = m_chart.m_rd.CreateSphere(sphereSize / (2), m_iDetailLevel / 2, m_iDetailLevel / 2);
								
								m_chart.m_rd.ChangeVerticeColors3D ( barDrawItem.m_rdItem, ExtensionsClass.ToColorRD ( m_material.DiffuseColor ) );

								var height = (float)System.Math.Abs( barBaseLevelStartY2 - barBaseLevelEndY );
								// The unit-diameter sphere is scaled to the bar width, the
								// projected height and the bar depth. The scaling is baked into
								// the vertices, which is why the world matrix goes back to
								// identity afterwards and only the translation remains.
								barDrawItem.m_rdItemWorldMat = Matrix.Scaling(barWidth, height, barDepth);
                                m_chart.m_rd.Transform3DDrawDataPositions(barDrawItem.m_rdItem, ref barDrawItem.m_rdItemWorldMat);
                                barDrawItem.m_rdItemPosMat = Matrix.Translation(barDrawInfo);
                                barDrawItem.m_rdItemWorldMat = Matrix.Identity;
                            }
                            break;
                    }

                    //The Ellipsoid style computes its bounding box above.
                    if(m_shape != BarShape3D.Ellipsoid)
                    {
                        //Compute actual world coordinates with offsets applied.
                        barDrawItem.m_boundingBox.Minimum = view.GetWorld3DLocation ( x, baseLevel, z, this) - new Vector3(barWidth / 2, 0, barDepth / 2);
                        // Uses the same box construction as the ellipsoid branch, so hit testing
                        // covers the full bar from its base to its top.
                        barDrawItem.m_boundingBox.Maximum = view.GetWorld3DLocation ( x, y + baseLevel, z, this) + new Vector3(barWidth / 2, 0, barDepth / 2);

                        //Get the X.
                        var barBaseLevelStartX = m_xAxisPrimary3D.ValueToWorld(x, view.m_dimensions.m_dWidth);

                        //Get the Y.
                        double barBaseLevelStartY2 = m_yAxisPrimary3D.ValueToWorld(baseLevel, view.m_dimensions.m_dHeight);
						double barBaseLevelEndY = m_yAxisPrimary3D.ValueToWorld(y + baseLevel, view.m_dimensions.m_dHeight);
						// The vertical center is halfway between the projected base and top,
						// matching the ellipsoid branch.
						var barCenterY = (float) (barBaseLevelStartY2 + (barBaseLevelEndY - barBaseLevelStartY2) / 2);

                        //Get the Z.
                        var barBaseLevelStartZ = m_zAxisPrimary3D.ValueToWorld(z, view.m_dimensions.m_dDepth);

                        var barDrawInfo = new Vector3(barBaseLevelStartX, barCenterY, barBaseLevelStartZ);

                        // The position matrix moves the mesh to the bar center computed above. The
                        // world matrix stays identity.
                        barDrawItem.m_rdItemPosMat = Matrix.Translation(barDrawInfo);
                        barDrawItem.m_rdItemWorldMat = Matrix.Identity;
                    }
                    
                    m_barDrawItems.Add(barDrawItem);

                    //Value label.
                    if (m_valueLabelStyle.m_bVisible)
                    {
                        // The value label is anchored at the bar top (y + baseLevel) plus the
                        // label's world offset.
                        var drawItemValue = new BarDrawItem3D(this, BarDrawItemType3D.Value, i);

                        var worldLocValueBase = view.GetWorld3DLocation(x, y + baseLevel, z, this);
                        Vector3 vecBase = new Vector3((float)(worldLocValueBase.X + m_valueLabelStyle.m_worldOffset.X), (float)(worldLocValueBase.Y + m_valueLabelStyle.m_worldOffset.Y), (float)(worldLocValueBase.Z + m_valueLabelStyle.m_worldOffset.Z));

                        //BoundingBox doesnt have setter so lets do it this way.
                        drawItemValue.m_boundingBox.Minimum = vecBase;
                        drawItemValue.m_boundingBox.Maximum = vecBase;

                        // A shadow is generated only when the label style's shadow is not turned
                        // off.
                        drawItemValue.m_bDoCreateTextShadow = m_valueLabelStyle.m_shadow.m_style != TextShadowStyle.Off;
                        // The text rectangle is reset for each item.
                        m_valueLabelStyle.m_rectText = RectangleRD.Empty;

                        SupplyCustomValueStringEventArgs supplyCustomValueStringEventArgs = new SupplyCustomValueStringEventArgs();
                        supplyCustomValueStringEventArgs.Series = this;
                        // The label shows the stored Y, not the scaled y, so stretched-stack
                        // labels keep the original values.
                        supplyCustomValueStringEventArgs.Value = m_aValues[i].Y;
                        ValueToString(this, supplyCustomValueStringEventArgs);

                        drawItemValue.m_strValue = supplyCustomValueStringEventArgs.ValueAsString;

                        m_barDrawItems.Add(drawItemValue);
                    }
                }   
            }

            // Cleared only after a complete build, so any early return above leaves the rebuild
            // request pending.
            m_bRecreateDrawData = false;
        }


        /// <summary>
        /// baseLocation carries the bar's Y value (its height) and barBaseLevelStart carries the
        /// base. The height is the absolute difference of the two projections, so a negative Y
        /// gives the same positive height. For example, base 0 projecting to 0 and 5 projecting to
        /// 25 give a height of 25.
        /// </summary>
        private RenderingEngine.DrawData _CreateSimpleBarDrawData(double baseLocation, double barBaseLevelStart, float barWidth, float barDepth)
        {
            View3D view = m_Owner as View3D;

            double barBaseLevelStartY = m_yAxisPrimary3D.ValueToWorld(barBaseLevelStart, view.m_dimensions.m_dHeight);

            //Compute bar height using double projection coordinates for higher precision.
            var barBaseLevelEndY = m_yAxisPrimary3D.ValueToWorld((baseLocation + barBaseLevelStart), view.m_dimensions.m_dHeight);
            var barHeight = (float)Math.Abs(barBaseLevelEndY - barBaseLevelStartY);
            return m_chart.m_rd.MakeBoxDrawData3D(barWidth, barHeight, barDepth, new Vector3(0, 0, 0), m_material.TempMaterial.m_diffuseColor);
        }

        private RenderingEngine.DrawData _CreateBeveledBarDrawData(double baseLocation, double barBaseLevelStart, float barWidth, float barDepth)
        {
            // The bevel is a percentage of the bar width: the default 25 with a width of 2 gives
            // 0.5.
            float bevelAmount = (float)m_dCornerPercentage * barWidth / 100;

            View3D view = m_Owner as View3D;

            double barBaseLevelStartY = m_yAxisPrimary3D.ValueToWorld(barBaseLevelStart, view.m_dimensions.m_dHeight);

            //Compute bar height using double precision.
            var barBaseLevelEndY = m_yAxisPrimary3D.ValueToWorld((baseLocation + barBaseLevelStart), view.m_dimensions.m_dHeight);
            var barHeight = (float)Math.Abs(barBaseLevelEndY - barBaseLevelStartY);

            return m_chart.m_rd.MakeBeveledBoxDrawData3D(barWidth, barHeight, barDepth, bevelAmount, new Vector3(0, 0, 0), m_material.TempMaterial.m_diffuseColor);
        }

        private RenderingEngine.DrawData _CreateCylinderBarDrawData(double baseLocation, double barBaseLevelStart, float barWidth, float barDepth, int detailLevel)
        {
            View3D view = m_Owner as View3D;
            double barBaseLevelStartY = m_yAxisPrimary3D.ValueToWorld(barBaseLevelStart, view.m_dimensions.m_dHeight);

            //Compute bar height using double precision.
            var barBaseLevelEndY = m_yAxisPrimary3D.ValueToWorld((baseLocation + barBaseLevelStart), view.m_dimensions.m_dHeight);
            var barHeight = (float)Math.Abs(barBaseLevelEndY - barBaseLevelStartY);

            // The radius is half the bar width. The depth is not passed, so the cross-section is
            // sized by the width alone.
            return m_chart.m_rd.MakeCylinderDrawData3D(barWidth / 2, barHeight, detailLevel, new Vector3(0, 0, 0), m_material.TempMaterial.m_diffuseColor);
        }

        private RenderingEngine.DrawData _CreateConeBarDrawData(double baseLocation, double barBaseLevelStart, float barWidth, float barDepth, int detailLevel, bool reversed)
        {
            View3D view = m_Owner as View3D;

            double barBaseLevelStartY = m_yAxisPrimary3D.ValueToWorld(barBaseLevelStart, view.m_dimensions.m_dHeight);
            var barBaseLevelEndY = m_yAxisPrimary3D.ValueToWorld((baseLocation + barBaseLevelStart), view.m_dimensions.m_dHeight);
            var barHeight = (float)Math.Abs(barBaseLevelEndY - barBaseLevelStartY);

            // Builds the cone with the same radius and height rules as the cylinder. reversed
            // selects the cone flagged as reversed.
            return m_chart.m_rd.MakeConeDrawData3D(barWidth / 2, barHeight, detailLevel, new Vector3(0, 0, 0), m_material.TempMaterial.m_diffuseColor, reversed);
        }

        private RenderingEngine.DrawData _CreateRoundedCylinderBarDrawData(double baseLocation, double barBaseLevelStart, float barWidth, float barDepth, int detailLevel, int stackCount)
        {
            View3D view = m_Owner as View3D;
            // Uses the same bevel-from-width rule as the beveled box.
            float bevelAmount = (float)m_dCornerPercentage * barWidth / 100;

            double barBaseLevelStartY = m_yAxisPrimary3D.ValueToWorld(barBaseLevelStart, view.m_dimensions.m_dHeight);

            //Compute bar height using double precision.
            var barBaseLevelEndY = m_yAxisPrimary3D.ValueToWorld((baseLocation + barBaseLevelStart), view.m_dimensions.m_dHeight);
            var barHeight = (float)Math.Abs(barBaseLevelEndY - barBaseLevelStartY);

            return m_chart.m_rd.MakeRoundedCylinderDrawData3D(barWidth / 2, barHeight, bevelAmount, detailLevel, stackCount, new Vector3(0, 0, 0), m_material.TempMaterial.m_diffuseColor);
        }

        private RenderingEngine.DrawData _CreatePyramidBarDrawData(double baseLocation, double barBaseLevelStart, float barWidth, float barDepth, bool reversed)
        {
            View3D view = m_Owner as View3D;

            double barBaseLevelStartY = m_yAxisPrimary3D.ValueToWorld(barBaseLevelStart, view.m_dimensions.m_dHeight);

            //Compute bar height.
            var barBaseLevelEndY = m_yAxisPrimary3D.ValueToWorld((baseLocation + barBaseLevelStart), view.m_dimensions.m_dHeight);
            var barHeight = (float)Math.Abs(barBaseLevelEndY - barBaseLevelStartY);

            // The pyramid uses both width and depth, like the simple box.
            return m_chart.m_rd.MakePyramidDrawData3D(barWidth, barHeight, barDepth, new Vector3(0, 0, 0), m_material.TempMaterial.m_diffuseColor, reversed);
        }

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Non-serialized fields do not get their initializers during deserialization, so the
            // list and lock are recreated and tracking is reset.
            m_barDrawItems = new List<BarDrawItem3D>();
            m_oSync = new object();
            m_iCursorTrackingIndex = -1;
        }

        /// <summary>
        /// Clears series data.
        /// </summary>
        public override void Clear()
        {
            // Drops the whole array rather than clearing it, so the next AddValues allocates a
            // fresh array of exactly the input size.
            lock (m_oSync)
            {
                m_bRecreateDrawData = true;
                m_aValues = null;
                m_iActualPointCount = 0;
                m_dTotalSum = 0;
                m_bMinMaxCalculated = false;
            }

            Invalidate ( this, this, 0, "" );
        }

        internal override void FreeDrawData()
        {
            // Disposes each mesh and nulls it, but keeps the items in the list. The list is
            // emptied when CreateDrawData runs next.
            m_bRecreateDrawData = true;
            m_dTotalSum = 0;
            m_bMinMaxCalculated = false;

            foreach (var barDrawItem in m_barDrawItems)
            {
                Arction.RenderingEngine.DrawData.DisposeAndNull(ref barDrawItem.m_rdItem);
            }

            // The title and label styles hold their own draw data, which is freed separately.
            if (m_title != null)
                m_title.FreeDrawData ( );

            if ( m_valueLabelStyle != null )
                m_valueLabelStyle.FreeDrawData ( );

			// Releases the ellipsoid shape the same way CreateDrawData does.
			ExtensionsClass.UnloadUnmanaged(m_rdBarShape as IDisposable);
            m_rdBarShape = null;
        }

        internal override void FreeDrawIndicationsDrawData()
        {
            base.FreeDrawIndicationsDrawData();
            // Besides the base indications, this also releases the cursor tracking target.
            RenderingEngine.DrawData.DisposeAndNull(ref m_rdCursorTrackingTarget);
        }
        
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose ( bool disposing )
        {
            // Meshes, the title and the label style are disposed only on the disposing path. The
            // references are nulled in either case.
            if ( disposing )
            {
                foreach (var barDrawItem in m_barDrawItems)
                {
                    Arction.RenderingEngine.DrawData.DisposeAndNull(ref barDrawItem.m_rdItem);
                }
                m_barDrawItems.Clear();

				ExtensionsClass.UnloadUnmanaged(m_rdBarShape as IDisposable);

                if (m_title != null)
                    m_title.Dispose ( );

                if ( m_valueLabelStyle != null )
                    m_valueLabelStyle.Dispose ( );
            }

            m_title  = (SeriesTitle3DBar)  null;
            m_valueLabelStyle = ( ValueTitle3DBar )      null;
            m_rdBarShape      = null;
            
            base.Dispose ( disposing );
        }

        internal override int GetSeriesValueCount()
        {
            // Returns the logical count, not the array length.
            return m_iActualPointCount;
        }

        internal override PointDouble3D GetSeriesValue(int i)
        {
            // Only the upper bound is checked. An index at or past the count, or a null array,
            // returns a triple of double.MinValue values as a "no value" marker.
            if (m_aValues != null && i < m_iActualPointCount)
            {
                var val = m_aValues[i];
                return new PointDouble3D(val.X, val.Y, val.Z);
            }

            return new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
        }

        internal override string GetStringTitle()
        {
            // A null title gives a null string, not an empty one.
            if (m_title == null)
                return null;

            return m_title.m_strTitleText;
        }

        internal override ColorRD GetItemColor()
        {
            // Transparent means nothing is highlighted. Otherwise the material's UI diffuse color
            // is reported.
            if (m_iHighLightItem < 0)
                return ColorRD.Transparent;

            else
                return ExtensionsClass.ToColorRD(m_material.m_diffuseColorUI);
        }

        /// <summary>
        /// Calculates nearest data position for crosshair.
        /// </summary>
        /// <param name="positionPixel">Pixel positions.</param>
        /// <param name="dataCursor">Data cursor to add pixel cursor.</param>
        /// <param name="markerLocation">Marker location.</param>
        /// <param name="distance">Distance to marker.</param>
        /// <returns>Actual nearest data point.</returns>
        PointDouble3D IDataCursor<PointDouble3D>.GetNearestDataPoint(PointFloat positionPixel, DataCursor.DataCursor dataCursor, out PointFloat markerLocation, out float distance)
        {
            // The outputs and the highlight are reset first, so every early return reports
            // "nothing found".
            markerLocation = PointFloat.NaN;
            distance = float.MaxValue;
            m_iHighLightItem = -1;

            //Bail out if not visible.
            if (!m_bVisible || !m_bEnableCursorTracking)
                return PointDouble3D.Undefined;

            // Builds a ray from the mouse position through the chart's device cursor.
            Ray ray = m_chart.m_DeviceCursor.GetRayByMouse(new Vector2(positionPixel.X, positionPixel.Y));

            //Force user interaction for tracking.
            bool bUserInteraction = m_bUserInteraction;
            // _IsPositionOver returns false while user interaction is off, so the flag is forced
            // on for the test and restored on both branches. Calling _IsPositionOver directly
            // leaves m_iCursorTrackingIndex unchanged.
            m_bUserInteraction = true;

            float deviceDistance;
			int barIndex;

			if (_IsPositionOver((int)positionPixel.X, (int)positionPixel.Y, ray, out deviceDistance, out barIndex))
            {
                m_iHighLightItem = barIndex;
                m_bUserInteraction = bUserInteraction;
                
                markerLocation = positionPixel;
                //The distance is returned squared.
                distance = deviceDistance * deviceDistance;

                View3D view = m_Owner as View3D;

                float barWidth = (float)m_dBarWidth;

                double seriesIndexCount = view.m_barViewOptions.m_iBarSeriesVisibleCount;
                double seriesMaxValueCount = view.m_barViewOptions.m_iBarSeriesMaxValueCount;

                // Recomputes the same layout inputs that CreateDrawData uses, so the returned
                // point matches the drawn bar.
                var barDistWorldPitch = (m_zAxisPrimary3D.m_dMaximum - m_zAxisPrimary3D.m_dMinimum) / seriesIndexCount;
                var barDistWorldPitchUnitsPerPixel = (m_xAxisPrimary3D.m_dMaximum - m_xAxisPrimary3D.m_dMinimum) / view.m_dimensions.m_dWidth;
                double barSpacing = view.m_barViewOptions.m_dBarSpacing;

                double groupDistance = 0;
                double barSlotWidth = 0;
                double groupPitch = 0;
                double offsetX = 0;
                double resultX;
                double resultY;
                double resultZ;
                double baseLevel;

                _ComputeBarWorldDimensions(barIndex,
                        view,
                        seriesIndexCount,
                        seriesMaxValueCount,
                        barDistWorldPitch,
                        barDistWorldPitchUnitsPerPixel,
                        barSpacing,
                        ref barWidth,
                        ref groupDistance,
                        ref barSlotWidth,
                        ref groupPitch,
                        ref offsetX,
                        out resultX,
                        out resultY,
                        out resultZ,
                        out baseLevel);
                
                
                // Returns the bar top in axis values. For example, a stacked bar with a base of 10
                // and a height of 6 gives Y = 16.
                return new PointDouble3D(resultX, baseLevel + resultY, resultZ);
            }
            else
                m_bUserInteraction = bUserInteraction;

            return PointDouble3D.Undefined;
        }

        internal override void Invalidate(object sender, object changedObject, uint changedProperty, string changedPropertyName)
        {
            // Every Invalidate frees the draw data first, so each setter that calls it also
            // schedules a full rebuild. This series is passed on as the sender.
            FreeDrawData();
            FreeDrawIndicationsDrawData();

            base.Invalidate(this, changedObject, changedProperty, changedPropertyName);
        }

        internal override bool SetOwner(IChartNodeInt newOwner)
        {
            // Re-points the back-reference of every non-null slot in the whole array, including
            // spare capacity, then re-owns the material. The result is true if either owner
            // changed.
            bool bOwnerChanged = base.SetOwner(newOwner);

            if (m_aValues != null)
            {
                int valueCount = m_aValues.Length;

                for (int i = 0; i < valueCount; i++)
                {
                    if (m_aValues[i] != null)
                        m_aValues[i].m_series = this;
                }
            }

            if (m_material != null)
                bOwnerChanged |= m_material.SetOwner(this);

        
            return bOwnerChanged;
        }

        public override bool LoadFromCSV ( string file, SeparatorCSV separator )
        {
            // Returns false without parsing when the file is missing.
            if ( !ChartTools.FileExists ( file ) )
                return false;

            char sep, sepDec;
            ChartTools.GetSeparatorCSVProps ( separator, out sep, out sepDec );

            var myValues = new List<BarSeriesValue3D>();


            // Each line is split by the separator and must have exactly four fields, so text that
            // contains the separator makes the line fail.
            ChartTools.ParseCSVLineHandler lambda = (s) =>
                {
                    var entries = s.Split(sep);

                    if (entries.Length != 4)
                        return false;

                    BarSeriesValue3D point = new BarSeriesValue3D();
                    point.X = ToDouble(entries[0]);
                    point.Y = ToDouble(entries[1]);
                    point.Z = ToDouble(entries[2]);
                    point.Text = entries[3];
                    myValues.Add(point);
                    return true;
                };

            var result = ChartTools.ParseCSVFile(file, separator, lambda );
            

            // Only a successful parse replaces the values, through the Values setter, which also
            // frees the draw data and invalidates. On failure the existing values stay.
            if ( result.Item1 )
            {
                Values = myValues.ToArray();
                return true;
            }

            return false;

        }

        public override bool SaveToCSV ( string file, SeparatorCSV separator )
        {
            bool ok = false;

            // The file is recreated before writing. An empty series produces a file with no lines
            // and still returns true.
            ChartTools.ReCreateFile ( file );

            using ( var sw = System.IO.File.CreateText ( file ) )
            {
                if ( m_aValues != null )
                {
                    char sep, sepDec;
                    ChartTools.GetSeparatorCSVProps ( separator, out sep, out sepDec );

                    //write header
                    sw.WriteLine ( @"X" + sep + @"Y" + sep + @"Z" + sep + @"Text" );

                    // Writes the used slots only and skips null ones. Numbers use the separator's
                    // decimal character, and the text is written as it is.
                    int count = m_iActualPointCount;

                    for ( int i = 0; i < count; i++ )
                    {
                        var val = m_aValues[i];
                        if ( val == null )
                            continue;

                        var newLine = string.Format(@"{0}" + sep + @"{1}" + sep + @"{2}" + sep + @"{3}",
                                                          ChartTools.ToStringCSV(val.X, sepDec), ChartTools.ToStringCSV(val.Y, sepDec), ChartTools.ToStringCSV(val.Z, sepDec), val.Text);
                        sw.WriteLine ( newLine );
                    }
                }

                ok = true;
            }

            // True only once the writer has been closed. Exceptions from file access propagate to
            // the caller.
            return ok;
        }

        public override string ToString()
        {
            // Always returns an empty string, whatever values or title the series holds.
            return "";
        }
    }
}
