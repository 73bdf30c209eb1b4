/*
 * Holds a chart series whose points each carry one X value with a high and a low Y value, and
 * publishes its styles, visibility flags and point array as WPF dependency properties. Each
 * property-change callback copies the new value into a backing field and then requests a redraw
 * through Update. Construct builds default styles and a title and pushes them into those
 * properties with SetCurrentValue, which re-enters the callbacks; the callbacks return early
 * because the field already matches. Point data goes into an internal buffer through AddValues or
 * the Points setter, and both paths end in InternalAddValues, which refreshes statistics and
 * change flags. The series can also be loaded from or saved to a three-column CSV file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.CustomObjects;


namespace Arction.Wpf.ChartingMVVM.SeriesXY {

	/// <summary>
	/// The high edge reuses the base class line style field m_lineStyle, while the low edge, the
	/// high and low point styles and the low visibility flags have their own fields in this class.
	/// </summary>
	[Serializable()]
	[Description("HighLow series.")]
	[TypeConverter(typeof(GeneralTypeConverter))]
    public class HighLowSeries : HighLowSeriesBase {


		#region Dependency properties.

        /// <summary>
        /// Reverse fill of area.
        /// </summary>        
        public static readonly DependencyProperty ReverseFillProperty =
                   DependencyProperty.Register("ReverseFill", typeof(Fill), typeof(HighLowSeries),
                   new PropertyMetadata(null, new PropertyChangedCallback(OnPropertyChanged_ReverseFill)));


        /// <summary>
        /// Line style of the high edge.
        /// </summary>
        public static readonly DependencyProperty LineStyleHighProperty =
                   DependencyProperty.Register("LineStyleHigh", typeof(LineStyle), typeof(HighLowSeries),
                   new PropertyMetadata(null, new PropertyChangedCallback(OnPropertyChanged_LineStyleHigh)));


        /// <summary>
        /// Line style of the low edge.
        /// </summary>
        public static readonly DependencyProperty LineStyleLowProperty =
                   DependencyProperty.Register("LineStyleLow", typeof(LineStyle), typeof(HighLowSeries),
                   new PropertyMetadata(null, new PropertyChangedCallback(OnPropertyChanged_LineStyleLow)));


        /// <summary>
        /// Point style of low edge.
        /// </summary>
        public static readonly DependencyProperty PointStyleLowProperty =
                   DependencyProperty.Register("PointStyleLow", typeof(PointShapeStyle), typeof(HighLowSeries),
                   new PropertyMetadata(null, new PropertyChangedCallback(OnPropertyChanged_PointStyleLow)));


        /// <summary>
        /// Point style of high edge.
        /// </summary>
        public static readonly DependencyProperty PointStyleHighProperty =
                   DependencyProperty.Register("PointStyleHigh", typeof(PointShapeStyle), typeof(HighLowSeries),
                   new PropertyMetadata(null, new PropertyChangedCallback(OnPropertyChanged_PointStyleHigh)));


        /// <summary>
        /// High line visibility.
        /// </summary>
        public static readonly DependencyProperty LineVisibleHighProperty =
                   DependencyProperty.Register("LineVisibleHigh", typeof(bool), typeof(HighLowSeries),
                   new PropertyMetadata(true, new PropertyChangedCallback(OnPropertyChanged_LineVisibleHigh)));


        /// <summary>
        /// Low line visibility.
        /// </summary>
        public static readonly DependencyProperty LineVisibleLowProperty =
                   DependencyProperty.Register("LineVisibleLow", typeof(bool), typeof(HighLowSeries),
                   new PropertyMetadata(true, new PropertyChangedCallback(OnPropertyChanged_LineVisibleLow)));


        /// <summary>
        /// Low points visibility.
        /// </summary>
        public static readonly DependencyProperty PointsVisibleLowProperty =
                   DependencyProperty.Register("PointsVisibleLow", typeof(bool), typeof(HighLowSeries),
                   new PropertyMetadata((bool)false, new PropertyChangedCallback(OnPropertyChanged_PointsVisibleLow)));


        /// <summary>
        /// High points visibility.
        /// </summary>
        public static readonly DependencyProperty PointsVisibleHighProperty =
                   DependencyProperty.Register("PointsVisibleHigh", typeof(bool), typeof(HighLowSeries),
                   new PropertyMetadata((bool)false, new PropertyChangedCallback(OnPropertyChanged_PointsVisibleHigh)));


        /// <summary>
        /// High low points.
        /// </summary>
        public static readonly DependencyProperty PointsProperty =
                   DependencyProperty.Register("Points", typeof(HighLowSeriesPoint[]), typeof(HighLowSeries),
                   new PropertyMetadata(null, new PropertyChangedCallback(OnPropertyChanged_Points)));

        #endregion

		#region Public properties and events.

        /// <summary>
        /// Gets or sets reverse fill. This is a dependency property.
        /// </summary>
        [Description("Gets or sets reverse fill. This is a dependency property.")]
        public Fill ReverseFill
        {
            get
            {
                // The as cast gives null rather than throwing if the stored value is not a Fill.
                return GetValue(HighLowSeries.ReverseFillProperty) as Fill;
            }

            set
            {
                SetValue(HighLowSeries.ReverseFillProperty, value);
            }
        }


        /// <summary>
        /// Gets or sets line style for high edge. This is a dependency property.
        /// </summary>
        [Description("Gets or sets line style for high edge. This is a dependency property.")]
        public LineStyle LineStyleHigh
        {
            get
            {
                return GetValue(HighLowSeries.LineStyleHighProperty) as LineStyle;
            }

            set
            {
                SetValue(HighLowSeries.LineStyleHighProperty, value);
            }
        }


        /// <summary>
        /// Gets or sets line style for low edge. This is a dependency property.
        /// </summary>
        [Description("Gets or sets line style for low edge. This is a dependency property.")]
        public LineStyle LineStyleLow
        {
            get
            {
                return GetValue(HighLowSeries.LineStyleLowProperty) as LineStyle;
            }

            set
            {
                SetValue(HighLowSeries.LineStyleLowProperty, value);
            }
        }

        
        /// <summary>
        /// Gets or sets point style low. This is a dependency property.
        /// </summary>
        [Description("Gets or sets point style low. This is a dependency property.")]
        public PointShapeStyle PointStyleLow
        {
            get
            {
                return GetValue(HighLowSeries.PointStyleLowProperty) as PointShapeStyle;
            }

            set
            {
                SetValue(HighLowSeries.PointStyleLowProperty, value);
            }
        }


        /// <summary>
        /// Gets or sets point style high. This is a dependency property.
        /// </summary>
        [Description("Gets or sets point style high. This is a dependency property.")]
        public PointShapeStyle PointStyleHigh
        {
            get
            {
                return GetValue(HighLowSeries.PointStyleHighProperty) as PointShapeStyle;
            }

            set
            {
                SetValue(HighLowSeries.PointStyleHighProperty, value);
            }
        }


        /// <summary>
        /// Gets or sets high line visibility. This is a dependency property.
        /// </summary>
        [Description("Gets or sets high line visibility. This is a dependency property.")]
        [DefaultValue(true)]
        public bool LineVisibleHigh
        {
            get
            {
                // Unboxing is safe here because the metadata default is a bool, true for both line
                // flags and false for both point flags.
                return (bool)GetValue(HighLowSeries.LineVisibleHighProperty);
            }

            set
            {
                SetValue(HighLowSeries.LineVisibleHighProperty, value);
            }
        }


        /// <summary>
        /// Gets or sets low line visibility. This is a dependency property.
        /// </summary>
        [Description("Gets or sets low line visibility. This is a dependency property.")]
        [DefaultValue(true)]
        public bool LineVisibleLow
        {
            get
            {
                return (bool)GetValue(HighLowSeries.LineVisibleLowProperty);
            }

            set
            {
                SetValue(HighLowSeries.LineVisibleLowProperty, value);
            }
        }


        /// <summary>
        /// Gets or sets low points visibility. This is a dependency property.
        /// </summary>
        [Description("Gets or sets low points visibility. This is a dependency property.")]
        [DefaultValue(false)]
        public bool PointsVisibleLow
        {
            get
            {
                return (bool)GetValue(HighLowSeries.PointsVisibleLowProperty);
            }

            set
            {
                SetValue(HighLowSeries.PointsVisibleLowProperty, value);
            }
        }


        /// <summary>
        /// Gets or sets high points visibility. This is a dependency property.
        /// </summary>
        [Description("Gets or sets high points visibility. This is a dependency property.")]
        [DefaultValue(false)]
        public bool PointsVisibleHigh
        {
            get
            {
                return (bool)GetValue(HighLowSeries.PointsVisibleHighProperty);
            }

            set
            {
                SetValue(HighLowSeries.PointsVisibleHighProperty, value);
            }
        }


		/// <summary>
		/// Gets or sets points collection. This is a dependency property.
		/// </summary>
		[Description("Gets or sets points collection. This is a dependency property.")]
		public HighLowSeriesPoint[] Points
		{
			get
			{
                // After AddValues this returns the internal buffer, which can be longer than the
                // point count. For example, with 10 points set and 6 more added, the buffer grows
                // to 24, so Points.Length is 24 and the last 8 entries are default values.
                return GetValue(HighLowSeries.PointsProperty) as HighLowSeriesPoint[];
			}

			set
			{
				// The callback copies the assigned array into a new buffer of the same length, so
				// the property ends up holding that copy instead of the caller's array.
				SetValue(HighLowSeries.PointsProperty, value);
			}
		}


		#endregion


                /// <summary>
                /// CreateInstanceCore uses this constructor, so freezable copies get the same
                /// default styles and title.
                /// </summary>
                public HighLowSeries()
        {            
            Construct();
        }


        /// <summary>
        /// Passes the owner view and axes to the base, then applies the same defaults as the
        /// parameterless constructor.
        /// </summary>
        public HighLowSeries(ViewXY owner, AxisX axisX, AxisY axisY)
            : base(owner, axisX, axisY)
        {
            Construct();
        }

        /// <summary>
        /// The base setup must run first, because the styles created below and the ReverseFill
        /// binding read fields that the base prepares, such as m_lineStyle and m_fillReverse.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();

            // Each Create method ends with SetCurrentValue on its own property. The callback then
            // finds the field already equal to the new value and returns without a second Update.
            CreateLineStyleLow();
            CreateLineStyleHigh();

            CreatePointStyleHigh();
            CreatePointStyleLow();

            // Runs the override below, so the title gets this series' text, alignment, font and
            // colour, not only the base defaults.
            CreateTitle();

            //
            // Bind
            //
            SetCurrentValue(ReverseFillProperty, m_fillReverse);
        }


        /// <summary>
        /// Sets the fields first and then pushes each one into the title's dependency properties,
        /// so field and property agree. It finishes by assigning the title to the series' Title
        /// property.
        /// </summary>
        protected override void CreateTitle()
        {
            base.CreateTitle();
            m_title.m_shadow.m_style = TextShadowStyle.Off;

            m_title.m_strTitleText = "FillHLtext";
            m_title.m_enumHorizAlign = AlignmentHorizontal.Right;
            m_title.m_enumVertAlign = AlignmentVertical.Top;

            //
            // Font
            //
            if (m_title.m_fontRef != null)
            {
                // Releases the existing font object before a new one is created from fresh Arial
                // settings, because the reference is overwritten below.
                m_title.m_fontRef.Dispose();
            }
            m_title.m_fontSettings = ChartTools.CreateFontSettings(FontFamilyFallback.Arial);
            m_title.m_fontRef = Font.FromFontSettings(m_title.m_fontSettings, m_title);

            //
            // Color
            //
            ChartTools.CreateSolidFill(ref m_title.m_colorRD, ColorRD.Black, ref m_title.m_colorUI);


            //
            // Bind
            //
            m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
            // These SetCurrentValue calls copy the field values set above into the title's
            // dependency properties, so the two stay in step.
            m_title.SetCurrentValue(TitleBase.TextProperty, m_title.m_strTitleText);
            m_title.SetCurrentValue(SeriesTitle.HorizontalAlignProperty, m_title.m_enumHorizAlign);
            m_title.SetCurrentValue(SeriesTitle.VerticalAlignProperty, m_title.m_enumVertAlign);
            m_title.SetCurrentValue(TitleBase.FontProperty, m_title.m_fontRef);
            m_title.SetCurrentValue(TitleBase.ColorProperty, m_title.m_colorRD.GetBrush());
            SetCurrentValue(PointLineSeriesBase.TitleProperty, m_title);
        }


        /// <summary>
        /// Builds a rectangle-shaped point style for the high edge. It also serves as the fallback
        /// when PointStyleHigh is set to null.
        /// </summary>
        protected virtual void CreatePointStyleHigh()
        {
            m_pointStyleHigh = new PointShapeStyle(this);
            m_pointStyleHigh.m_enumShape = Shape.Rectangle;

            //
            // Bind
            //
            m_pointStyleHigh.SetCurrentValue(PointShapeStyleBase<Shape>.ShapeProperty, m_pointStyleHigh.m_enumShape);
            SetCurrentValue(PointStyleHighProperty, m_pointStyleHigh);
        }


        /// <summary>
        /// Builds a triangle-shaped point style for the low edge, which keeps it visually distinct
        /// from the rectangle used on the high edge.
        /// </summary>
        protected virtual void CreatePointStyleLow()
        {
            m_pointStyleLow = new PointShapeStyle(this);
            m_pointStyleLow.m_enumShape = Shape.Triangle;

            //
            // Bind
            //
            m_pointStyleLow.SetCurrentValue(PointShapeStyleBase<Shape>.ShapeProperty, m_pointStyleLow.m_enumShape);
            SetCurrentValue(PointStyleLowProperty, m_pointStyleLow);
        }


        /// <summary>
        /// Builds the low edge line as a 2-pixel red line with normal antialiasing, then binds it
        /// to LineStyleLow.
        /// </summary>
        protected virtual void CreateLineStyleLow()
        {
            m_lineStyleLow = new LineStyle(this);
            m_lineStyleLow.m_dWidth = 2.0;
            m_lineStyleLow.m_enumAntiAliasing = LineAntialias.Normal;

            ChartTools.CreateSolidFill(ref m_lineStyleLow.m_colorRD, ColorRD.Red, ref m_lineStyleLow.m_colorUI);

            //
            // Bind
            //
            m_lineStyleLow.SetCurrentValue(LineStyle.WidthProperty,m_lineStyleLow.m_dWidth);
            m_lineStyleLow.SetCurrentValue(LineStyle.AntiAliasingProperty,m_lineStyleLow.m_enumAntiAliasing);
            m_lineStyleLow.SetCurrentValue(LineStyle.ColorProperty,m_lineStyleLow.m_colorRD.GetBrush());


            SetCurrentValue(LineStyleLowProperty, m_lineStyleLow);
        }
        /// <summary>
        /// The high edge line is built by the base class into m_lineStyle. This method only
        /// publishes that object through LineStyleHigh, so LineStyleHigh and the LineStyle property
        /// below return the same instance.
        /// </summary>
        private void CreateLineStyleHigh()
        {
            base.CreateLineStyle();
            //
            // Bind
            //
            SetCurrentValue(LineStyleHighProperty, m_lineStyle);
        }

        /// <summary>
        /// Adds no cleanup of its own and only forwards to the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }


        #region Overridden properties.

        /// <summary>
        /// Gets highside line style.
        /// </summary>		
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LineStyle LineStyle
        {
            // Read-only and hidden from designers. It returns the same object as LineStyleHigh, so
            // style changes should go through LineStyleHigh.
            get
            {
                return m_lineStyle;
            }
        }


        /// <summary>
        /// Gets high side point style.
        /// </summary>		
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override PointShapeStyle PointStyle
        {
            // Returns the base field m_pointStyle, which is a separate field from
            // m_pointStyleHigh.
            get
            {
                return m_pointStyle;
            }
        }


        /// <summary>
        /// Gets high side points visibility.
        /// </summary>		
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool PointsVisible
        {
            // Returns the base field m_bPointsVisible, which is a separate field from
            // m_bPointsVisibleHigh.
            get
            {
                return m_bPointsVisible;
            }
        }


        /// <summary>
        /// Gets high side line visibility.
        /// </summary>		
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool LineVisible
        {
            // Mirrors LineVisibleHigh, because that property's callback writes m_bLineVisible.
            get
            {
                return m_bLineVisible;
            }
        }



        #endregion



        #region Point binded properties.

		/// <summary>
		/// When given a fill, makes this series its owner. When given null, calls
		/// CreateReversedFill, so the series always has a reverse fill object afterwards.
		/// </summary>
		private void custom_fillReverse(Fill value)
		{
			m_fillReverse = value;
            if (m_fillReverse != null)
				m_fillReverse.Owner = this;
            else
				CreateReversedFill();
		}

		/// <summary>
		/// Any call to CreateLineStyleLow ends by setting LineStyleLowProperty, which re-enters the
		/// callback. The callback then returns early because the field already matches.
		/// </summary>
		private void custom_lineStyleLow(LineStyle value)
		{
			ChartNode.ValueChangedHelper(ref m_lineStyleLow, value, this, CreateLineStyleLow);
		}

		/// <summary>
		/// Follows the same pattern for the low point style, with CreatePointStyleLow passed as the
		/// creator.
		/// </summary>
		private void custom_pointStyleLow(PointShapeStyle value)
		{
			ChartNode.ValueChangedHelper(ref m_pointStyleLow, value, this, CreatePointStyleLow);
		}

		/// <summary>
		/// On null, CreatePointStyleHigh builds a new rectangle style and writes it back to
		/// PointStyleHighProperty, so the property never stays null.
		/// </summary>
		private void custom_pointStyleHigh(PointShapeStyle value)
		{
			m_pointStyleHigh = value;
            if (m_pointStyleHigh != null)
				m_pointStyleHigh.Owner = this;
            else
				CreatePointStyleHigh();
		}

        #endregion



        #region Public Functions.

        /// <summary>
        /// Clears all series points.
        /// </summary>
        public override void Clear()
		{
			// Setting Points to an empty array runs OnPropertyChanged_Points, which resets the
			// buffer, m_nPointCount and the statistics count to zero.
			base.Clear();

            //
            // Bind
            //			
            SetCurrentValue(PointsProperty, new HighLowSeriesPoint[0]);
			SetCurrentValue(PointLineSeriesBase.PointCountProperty, m_nPointCount); //Extra, because we haven't changed the array itself.
		}


        /// <summary>
        /// Gets high low point from provided index. Index range is defined by Series.GetPointCount() result.
        /// </summary>		
        public bool GetPoint(int index, out HighLowSeriesPoint point)
        {
            // The out value is always assigned, so callers get a default point even when the
            // method returns false.
            point = new HighLowSeriesPoint();
            // Valid indices run from 0 to m_nPointCount - 1, not to the buffer length, because the
            // buffer can hold unused slack.
            if (index < 0 || index >= m_nPointCount)
                return false;

            point.X = m_points[index].X;
            point.YHigh = m_points[index].YHigh;
            point.YLow = m_points[index].YLow;
            return true;
        }


        /// <summary>
        /// Adds values to HighLowSeries
        /// </summary>        
        public int AddValues(HighLowSeriesPoint[] values)
        {
            // Null or empty input returns the current count without touching the buffer and
            // without raising any notification.
            if(values == null || values.Length == 0)
            {
                return m_nPointCount;
            }

            // Passing true lets the buffer grow when the new values do not fit.
            InternalAddValues(values, true);
            return m_nPointCount;
        }


        /// <summary>
        /// Appends values after the existing m_nPointCount points. If bNotify is false, the buffer
        /// is never grown, so the caller must size m_points beforehand, as OnPropertyChanged_Points
        /// does. Statistics, change flags and the Points binding are all updated inside the lock,
        /// and the Notify call runs after the lock is released.
        /// </summary>
        internal void InternalAddValues(HighLowSeriesPoint[] values, bool bNotify)
        {
            if (values == null || values.Length == 0)
                return;

            // When called from OnPropertyChanged_Points, this lock is taken while
            // m_lockPointsChanged is already held, so any code that takes both locks must take
            // them in that order.
            lock (m_lockAddValues)
            {
                //Copy array if needed.
                if (bNotify)
                {
                    // Grows the buffer to one and a half times the required size. For example, 10
                    // stored points plus 6 new ones need 16 slots, and 6 * 16 / 4 gives 24.
                    if (m_nPointCount + values.Length > m_points.Length)
                    {
                        int newSize = 6 * (m_nPointCount + values.Length) / 4;
                        HighLowSeriesPoint[] newArray = null;
                        try
                        {
                                newArray = new HighLowSeriesPoint[newSize];
                        } catch(OutOfMemoryException)
                        {
                            // Forces a garbage collection and then retries the allocation once, in
                            // case the memory is held by objects that can be reclaimed.
                            GC.Collect();
                            try
                            {
                                newArray = new HighLowSeriesPoint[newSize];
                            } catch(OutOfMemoryException ex)
                            {
                                // A second failure is reported to the owner view as a recoverable
                                // memory allocation error, together with the exception.
                                m_owner.NotifyEvent(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "HighLowSeries.AddValues failed. Maybe not enough memory.", ex.StackTrace, false, ex);
                            }
                        }
                        
                        // Only the used part of the old buffer is copied, because any slack beyond
                        // m_nPointCount holds no data.
                        Array.Copy(m_points, newArray, m_nPointCount);
                        m_points = newArray;
                    }
                }

                // Writes the new values into the slots just after the last stored point.
                Array.Copy(values, 0, m_points, m_nPointCount, values.Length);
                m_nPointCount += values.Length;


                // Republishes m_points through the Points property. Because the field and the new
                // value are the same array, the Points callback returns at once.
                BindedPropertyUpdate();

                m_stat.PointCount = m_nPointCount;
                if (m_nPointCount > 0)
                {
                    // Takes the X of the first and last stored points. These match the X range
                    // when points are stored in ascending X order.
                    m_stat.XMin = m_points[0].X;
                    m_stat.XMax = m_points[m_nPointCount - 1].X;
                }

                bool sweeping = false;
                // In sweeping scroll mode, when the scroll position is past the axis maximum, the
                // primary view's draw data is not marked as changed. The brute view and the render
                // frame flag are always marked as changed.
                if (Tools.IsViewReference(m_owner))
                {
                    if (m_axisX != null)
                        sweeping = m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping && m_axisX.m_dScrollPos > m_axisX.m_dMaximum;
                }

                m_aHasPointsChangedSinceLastDrawdataUpdate[(int)SeriesBase.ViewType.PrimaryView] = !sweeping;
                m_aHasPointsChangedSinceLastDrawdataUpdate[(int)SeriesBase.ViewType.BruteView] = true;
                m_bHasPointsChangedSinceLastRenderFrame = true;
            }

            // Signals a change of the Points series property after the lock has been released.
            Notify((uint)SeriesProperty.Points, "");
        }


        #endregion
	
		/// <summary>
		/// Loads series from csv file.
		/// </summary>
		/// <param name="file">File.</param>
		/// <param name="separator">Separator in csv file.</param>
		/// <returns>True if operation has been successful.</returns>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
			char chVal, chDecimal;
			// Returns false straight away if ChartTools.IsFileValid rejects the path.
			if(!ChartTools.IsFileValid(file))
				return false;

            List<HighLowSeriesPoint> values = new List<HighLowSeriesPoint>();
            // Splits the separator setting into a value delimiter and a decimal character. Only
            // the delimiter is used when parsing below.
            ChartTools.SplitValueToChars(separator, out chVal, out chDecimal);
            // Runs once per line handed over by DoPopulateList. Each accepted line adds one point
            // built from its X, YHigh and YLow columns, in that order.
            ChartTools.PopulateList_Callback addFunc = delegate (string line)
            {
                string[] parts = line.Split(new char[] { chVal });
                // Rejects any line that does not split into exactly three fields, for example a
                // line with two values or with a trailing delimiter.
                if (parts.Length != 3)
                    return false;

                HighLowSeriesPoint p = new HighLowSeriesPoint();
                p.X = ParseValueToDouble(parts[0]);
                p.YHigh = ParseValueToDouble(parts[1]);
                p.YLow = ParseValueToDouble(parts[2]);
                values.Add(p);
                return true;
            };
            var ret = ChartTools.DoPopulateList(file, separator, addFunc);
            // If population reports failure, the method returns false and the existing points are
            // left as they were.
            if (ret.Item1 == false)
                return false;
            // Replaces all points at once, so the Points callback copies the list into a new
            // buffer sized to fit.
            SetCurrentValue(PointsProperty, values.ToArray());
            return true;
        }


		/// <summary>
		/// Saves series to csv file.
		/// </summary>
		/// <param name="file">File.</param>
		/// <param name="separator">Separator in csv file.</param>
		/// <returns>True if operation has been successful.</returns>
        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
			bool success = false;
            // Makes sure the target directory exists before the file is created. A file that
            // already exists is overwritten.
            ChartTools.CreateDir(file);
            using (StreamWriter tw = File.CreateText(file))
            {
                // When m_points is null, nothing is written, not even the header, but the method
                // still reports success.
                if (m_points != null)
                {
                    HighLowSeriesPoint point;
					char chVal, chDecimal;
					ChartTools.SplitValueToChars(separator, out chVal, out chDecimal);
					
					// Writes a header with three columns, for example "Data,Data,Data" when the
					// delimiter is a comma.
					tw.WriteLine("Data" + chVal.ToString() + "Data" + chVal.ToString() + "Data");

                    // Writes only the m_nPointCount used entries, never the unused slack in the
                    // buffer. Columns are written in the order X, YHigh, YLow, the same order
                    // LoadFromCSV reads them.
                    for (int i = 0; i < m_nPointCount; i++)
                    {
                        point = m_points[i];
                        string line = string.Format("{0}" + chVal.ToString() + "{1}" + chVal.ToString() + "{2}", ChartTools.ToStringExt(point.X, chDecimal), ChartTools.ToStringExt(point.YHigh, chDecimal), ChartTools.ToStringExt(point.YLow, chDecimal));
                        tw.WriteLine(line);
                    }

                }
				// Success is set once the writer has been created. Exceptions from creating or
				// writing the file are not caught and reach the caller.
				success = true;
            }
            return success;
        }


        #region Property change callbacks.

		/// <summary>
		/// All of these callbacks follow one pattern: cast, compare with the backing field, store,
		/// then call Update. The equality check is what stops SetCurrentValue calls made from
		/// inside Create methods from causing repeated updates.
		/// </summary>
		static void OnPropertyChanged_ReverseFill(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
		{
            HighLowSeries series = (HighLowSeries)dependencyObject;
            Fill val = (Fill)args.NewValue;
            // Compares by reference, so assigning the same Fill instance again does nothing.
            if (series.m_fillReverse == val)
				return;
            series.custom_fillReverse(val);
			series.Update(32u, null);
		}


		static void OnPropertyChanged_LineStyleHigh(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
		{
            HighLowSeries series = (HighLowSeries)dependencyObject;
            LineStyle val = (LineStyle)args.NewValue;
            if (series.m_lineStyle == val)
				return;
			// Passes CreateLineStyleHigh so the base line style can be rebuilt and rebound, and
			// that rebinding sets LineStyleHigh again.
			ChartNode.ValueChangedHelper(ref series.m_lineStyle, val, series, series.CreateLineStyleHigh);
			series.Update(32u, null);
		}

        static void OnPropertyChanged_LineStyleLow(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            HighLowSeries series = (HighLowSeries)dependencyObject;
            LineStyle val = (LineStyle)args.NewValue;
           if (series.m_lineStyleLow == val)
                return;
            series.custom_lineStyleLow(val);
            series.Update(32u, null);
        }


        static void OnPropertyChanged_PointStyleLow(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
			HighLowSeries series = (HighLowSeries)dependencyObject;
            PointShapeStyle val = (PointShapeStyle)args.NewValue;
            if (series.m_pointStyleLow == val)
                return;
            series.custom_pointStyleLow(val);
            series.Update(32u, null);
        }


        static void OnPropertyChanged_PointStyleHigh(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            HighLowSeries series = (HighLowSeries)dependencyObject;
            PointShapeStyle val = (PointShapeStyle)args.NewValue;
            if (series.m_pointStyleHigh == val)
                return;
            series.custom_pointStyleHigh(val);
            series.Update(32u, null);
        }


        static void OnPropertyChanged_LineVisibleHigh(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            HighLowSeries series = (HighLowSeries)dependencyObject;
            bool val = (bool)args.NewValue;
            // Writes the base field m_bLineVisible, which the overridden LineVisible property
            // reads.
            if (series.m_bLineVisible == val)
                return;
            series.m_bLineVisible = val;
            series.Update(32u, null);
        }


        static void OnPropertyChanged_LineVisibleLow(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            HighLowSeries series = (HighLowSeries)dependencyObject;
            bool val = (bool)args.NewValue;
            if (series.m_bLineVisibleLow == val)
                return;
            series.m_bLineVisibleLow = val;
            series.Update(32u, null);
        }


        static void OnPropertyChanged_PointsVisibleLow(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            HighLowSeries series = (HighLowSeries)dependencyObject;
            bool val = (bool)args.NewValue;
            if (series.m_bPointsVisibleLow == val)
                return;
            series.m_bPointsVisibleLow = val;
            series.Update(32u, null);
        }


        static void OnPropertyChanged_PointsVisibleHigh(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            HighLowSeries series = (HighLowSeries)dependencyObject;
            bool val = (bool)args.NewValue;
            if (series.m_bPointsVisibleHigh == val)
                return;
            series.m_bPointsVisibleHigh = val;
            series.Update(32u, null);
        }


        /// <summary>
        /// Replaces the whole point set. The buffer is allocated to exactly the incoming length, so
        /// InternalAddValues can copy without growing it.
        /// </summary>
        static void OnPropertyChanged_Points(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            HighLowSeries series = (HighLowSeries)dependencyObject;
            HighLowSeriesPoint[] val = (HighLowSeriesPoint[])args.NewValue;
            if (series.m_points == val)
                return;

            // Holds m_lockPointsChanged across the reset and the copy, so the buffer, point count
            // and statistics change together.
            lock (series.m_lockPointsChanged)
            {
                // A null value becomes an empty buffer, so m_points is never null after this
                // callback runs.
                if (val != null)
                    series.m_points = new HighLowSeriesPoint[val.Length];
                else
                    series.m_points = new HighLowSeriesPoint[0];
                // The count must be zero before InternalAddValues, which writes starting at index
                // m_nPointCount.
                series.m_nPointCount = 0;
                series.m_stat.PointCount = 0;

                // Copies the values, sets the statistics, and rebinds Points to the new internal
                // buffer. The nested callback from that rebinding returns early because the field
                // equals its value.
                series.InternalAddValues(val, false);
            }
            // Update runs after the lock has been released.
            series.Update(32u, null);

        }


        #endregion

        #region Binded property updates.

        /// <summary>
        /// Besides what the base refreshes, this publishes the current internal buffer through
        /// Points, so the property reflects points appended with AddValues.
        /// </summary>
        internal override void BindedPropertyUpdate()
		{
			base.BindedPropertyUpdate();
			SetCurrentValue(PointsProperty, m_points);
		}


        #endregion

        #region DependencyObject overrides.

        /// <summary>
        /// Freezable copy operations call CreateInstanceCore to get a new instance. The
        /// parameterless constructor gives that instance default styles and a title.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new HighLowSeries();
        }

        #endregion


    }
}
