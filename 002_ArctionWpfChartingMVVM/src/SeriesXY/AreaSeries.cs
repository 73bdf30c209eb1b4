namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.IO;
    using Arction.Wpf.ChartingMVVM.BaseClasses;
    using Arction.Wpf.ChartingMVVM.RenderingEngine;
    using Arction.Wpf.ChartingMVVM.Axes;
    using Arction.Wpf.ChartingMVVM.Strings;
    using Arction.Wpf.ChartingMVVM.Views.ViewXY;

    /// <summary>
    /// Area series.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Area series.")]
    [System.ComponentModel.TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
    public partial class AreaSeries : HighLowSeriesBase
    {
        #region Constructors and fields

        #region Constructors
        /// <summary>
        /// Default constructor. Automatically adds series to default pair of axises.
        /// </summary>
        public AreaSeries()
            : base()
        {
			// Both constructors end in Construct so the title, the default point style and the
			// hidden low-side points and line are set the same way whichever base constructor ran.
			Construct();
        }

        /// <summary>
        /// Constructor that automatically adds series to basic pair of axises. 
        /// </summary>
        /// <param name="owner"> Parent for the series.</param>
        /// <param name="axisX"> X axis.</param>
        /// <param name="axisY"> Y axis.</param>
        public AreaSeries(ViewXY owner, AxisX axisX, AxisY axisY)
            : base(owner, axisX, axisY)
        {
			Construct();
        }
        #endregion

        #region Fields
        // Base value for the area.
        internal double m_dBaseValue = 0.0;

        // Is property used internally.
		internal bool m_internalCall;

		#endregion

		#endregion

        /// <summary>
        /// Common internal constructor for all constructors.
        /// </summary>
        protected override void Construct()
        {
            // The base setup runs first so that the settings below overwrite its defaults rather
            // than being overwritten by them.
            base.Construct();

            m_title.m_strTitleText = "Area series";

	        // Create points style graph.
            CreatePointStyleHigh();
			// An area series has only one line, so the low-side points and line of the high/low
			// base are turned off.
			m_bPointsVisibleLow = false;
			m_bLineVisibleLow = false;
        }

        #region Series color of components functions

        /// <summary>
        /// Create default point style. If there is previous, it will be freed. Called by constructor.
        /// </summary>
        protected virtual void CreatePointStyleHigh()
        {
            // The previous style is disposed before it is replaced, so only one style is ever
            // attached to this series.
            if (m_pointStyleHigh != null)
            {
                m_pointStyleHigh.Dispose();
                m_pointStyleHigh = null;
            }
            m_pointStyleHigh = new PointShapeStyle(this);
            // SetCurrentValue keeps any binding on PointStyle in place while the visible value
            // matches the style just created.
            SetCurrentValue(PointStyleProperty, m_pointStyleHigh);
        }

        /// <summary>
        /// Free memory for minimum amount of memory to be used. Called by minimizing memory function and destructor.
        /// </summary>
        /// <param name="disposing">false - came from destructor and don't free memory.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Draw data is freed only on an explicit dispose; from the finalizer, managed
                // objects may already have been collected.
                FreeDrawData(false);
            }

            
            base.Dispose(disposing);
        }

        #endregion Series color of components functions

        #region Option change functions

        void ApplyPointStyleHigh(PointShapeStyle oPointsStyle)
        {
            // A style is never disposed when the same instance is applied again, because it would
            // then be in use after disposal.
            if (m_pointStyleHigh != null && m_pointStyleHigh != oPointsStyle)
            {
                m_pointStyleHigh.Dispose();
            }

            m_pointStyleHigh = oPointsStyle;

            if (m_pointStyleHigh != null)
            {
                // A null style is never stored; it falls back to a fresh default style, so drawing
                // can always assume there is one.
                m_pointStyleHigh.SetOwner(this);
            }
            else
            {
                //  create default
                CreatePointStyleHigh();
            }
        }

        #endregion Option change functions

        /// <summary>Removes points in the series and resets axises. Use just for recurring signal.</summary>
        public override void Clear()
        {
            base.Clear();
            // An empty array replaces Points so the property and the internal buffer agree after
            // the base clear.
            AreaSeriesPoint[] points = new AreaSeriesPoint[0];
            SetCurrentValue(PointsProperty, points);
            SetCurrentValue(PointCountProperty, m_nPointCount);
        }

        /// <summary>Adds values appropriate by series type.</summary>
        /// <param name="values">Array of supplied values.</param>
        /// <returns>Amount of points in the series.</returns>
        public int AddValues(AreaSeriesPoint[] values)
        {
            // A null or empty input changes nothing and returns the current count without raising
            // an invalidation.
            if (values == null || values.Length == 0)
            {
                return m_nPointCount;
            }

            // Public appends are always allowed to grow the buffer; the Points change callback
            // passes false because it has already sized the buffer exactly.
            AddValuesInternal(values, true);

            return m_nPointCount;
        }

        internal int AddValuesInternal(AreaSeriesPoint[] values, bool bAllocateMemoryWhenNeeded)
        {
            if (values == null || values.Length == 0)
            {
                return m_nPointCount;
            }

            lock (m_lockData)
            {
                // When growth is not allowed, the caller must have made the buffer large enough,
                // otherwise the copy loop below indexes past its end.
                if (bAllocateMemoryWhenNeeded && m_nPointCount + values.Length > m_points.Length)
                {
                    // The buffer grows to 1.5 times the needed count to leave room for later
                    // appends, e.g. 100 existing + 20 new gives 6 * 120 / 4 = 180 slots.
                    int nNewSize = 6 * (m_nPointCount + values.Length) / 4;

                    HighLowSeriesPoint[] points = null;
                    try
                    {
                        points = new HighLowSeriesPoint[nNewSize];
                    }
                    catch (OutOfMemoryException)
                    {
                        // One forced collection is tried before giving up, since the failed
                        // allocation may succeed once unreachable arrays are freed.
                        System.GC.Collect();

                        try
                        {
                            points = new HighLowSeriesPoint[nNewSize];
                        }
                        catch (OutOfMemoryException e)
                        {
                            if (m_owner != null)
                            {
                                m_owner.AddMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Out of memory.", e.StackTrace, false, e);
                            }

                            // On a second failure no points are added and the count is returned
                            // unchanged; the error is reported only if the series has an owner.
                            return m_nPointCount;
                        }
                    }

                    // Only the used part of the old buffer is copied; slots past m_nPointCount
                    // hold nothing that counts.
                    Array.Copy(m_points, points, m_nPointCount);

                    m_points = points;
                }


                //  convert points
                int old_nPointCount = m_nPointCount;
                int length = values.Length;

                for (int i = 0; i < length; i++)
                {
                    AreaSeriesPoint point = values[i];

                    // Each area point is stored as a high/low point whose low value is 0.0;
                    // GetPoint and SaveToCSV read the Y value back from YHigh.
                    m_points[i + m_nPointCount] = HighLowSeriesPoint.FromAreaSeriesPoint(point, 0.0);
                }

                m_nPointCount += values.Length;
                SetCurrentValue(PointCountProperty, m_nPointCount);


                //
                //  SYNCHRONIZE POINTS PROPERTY
                //
                //  get copy
                AreaSeriesPoint[] pnts = GetValue(PointsProperty) as AreaSeriesPoint[];
                // Only the newly added values are written into the enlarged array; the existing
                // entries keep their earlier values.
                if (pnts != null)
                {
                    //  resize
                    Array.Resize(ref pnts, m_nPointCount);
                }
                else
                {
                    pnts = new AreaSeriesPoint[m_nPointCount];
                }

                for (int i = 0; i < length; i++)
                {
                    pnts[i + old_nPointCount] = values[i];
                }

                // The flag makes OnPointsChanged return at once, so writing Points here does not
                // rebuild the buffer and call back into this method.
                m_internalCall = true;
                SetCurrentValue(PointsProperty, pnts);
                m_internalCall = false;


                //  Update statistics
                m_stat.PointCount = m_nPointCount;

                if (m_nPointCount > 0)
                {
                    // XMin and XMax are taken from the first and last points, which holds only
                    // while the points are in ascending X order.
                    m_stat.XMin = m_points[0].X;
                    m_stat.XMax = m_points[m_nPointCount - 1].X;
                }

                //  Check if even needed to update draw data
                bool bEvenNeeded = false;
                if (m_owner != null && m_axisX != null)
                {
                    // Untransformed draw data is left unchanged only in sweeping mode once the
                    // scroll position is past the axis maximum.
                    bEvenNeeded = m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping && m_axisX.m_dScrollPos > m_axisX.m_dMaximum;
                }

                m_aHasPointsChangedSinceLastDrawdataUpdate[DrawDataKind.NotTransformed] = !bEvenNeeded;
                m_aHasPointsChangedSinceLastDrawdataUpdate[DrawDataKind.Normal] = true;
                m_bPointsAdded = true;
            }
            //invalidate 
            RaiseInvalidated(this, this, ChartInvalidateType.NeedsDataHardUpdate, "");

            return m_nPointCount;
        }

        /// <summary>Obtains point from the series.</summary>
        /// <param name="index">Point index.</param>
        /// <param name="point">Destination.</param>
        /// <returns>true in case of success or false in case index doesn't exist.</returns>
        public bool GetPoint(int index, out AreaSeriesPoint point)
        {
            if (index >= 0 && index < m_nPointCount)
            {
                // The index is checked against m_nPointCount rather than the buffer length,
                // because the spare capacity holds no valid points.
                point = AreaSeriesPoint.FromHighLowSeriesPoint(m_points[index]);

                return true;
            }

            // A failed lookup still assigns a default point and zeros, as out parameters need.
            point = new AreaSeriesPoint();

            return false;
        }

        /// <summary>Obtains point from the series.</summary>
        /// <param name="index">Point index.</param>
        /// <param name="xValue">X value destination.</param>
        /// <param name="yValue">Y value destination.</param>
        /// <returns>true in case of success or false in case index doesn't exist.</returns>
        public bool GetPoint(int index, out double xValue, out double yValue)
        {
            if (index >= 0 && index < m_nPointCount)
            {
                xValue = m_points[index].X;
                yValue = m_points[index].YHigh;

                return true;
            }

            xValue = 0;
            yValue = 0;

            return false;
        }

        /// <summary>
        /// Loads data from a CSV file
        /// </summary>
        /// <param name="file">Source file.</param>
        /// <param name="separator">Separator used in the file.</param>
        /// <returns>false if the file doesn't exist or reading fails.</returns>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            bool bSucceeded = false;

            bool bFileExists = ChartTools.FileExists(file);

            if (!bFileExists)
            {
                return false;
            }

            var pointsList = new List<AreaSeriesPoint>();

            char seperatorChar;
            char decimalSeparator;

            ChartTools.GetSeparators(separator, out seperatorChar, out decimalSeparator);

            try
            {
                ChartTools.LineHandler handler = line =>
                {

                    string[] values = line.Split(seperatorChar);

                    // Any line that does not split into exactly two fields makes the handler
                    // return false.
                    if (values.Length != 2)
                    {
                        return false;
                    }

                    AreaSeriesPoint point = new AreaSeriesPoint();

                    point.X = ParseValue(values[0]);
                    point.Y = ParseValue(values[1]);

                    pointsList.Add(point);

                    return true;
                };

                var readResult = ChartTools.ReadCSV(file, separator, handler);

                if (readResult.Item1)
                {
                    // Loaded points replace all existing data through the Points property, and
                    // only after the whole file has been read.
                    Points = pointsList.ToArray();

                    return true;
                }
            }
            catch
            {
                bSucceeded = false;
            }

            // A read that reports failure without throwing reaches this line and returns
            // false, since bSucceeded starts as false.
            return bSucceeded;
        }

        /// <summary>
        /// Saves data to a CSV file
        /// </summary>
        /// <param name="file">Destination file.</param>
        /// <param name="separator">Separator to use in the file.</param>
        /// <returns>true when the file was written.</returns>
        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            bool bSucceeded = false;


            //  Create file
            ChartTools.CreateFile(file);

            //  Create file.
            using (StreamWriter trans = File.CreateText(file))
            {
                //  Save the file

                if (m_points != null)
                {
                    char cSeparator;
                    char cDecimalSeparator;
                    ChartTools.GetSeparators(separator, out cSeparator, out cDecimalSeparator);

                    // A header row goes first, so a file written here has one line before the data
                    // rows.
                    trans.WriteLine($"X{cSeparator}Y");

                    for (int i = 0; i < m_nPointCount; i++)
                    {
                        HighLowSeriesPoint point = m_points[i];

                        // Only X and YHigh are written, which matches the two fields that
                        // LoadFromCSV reads.
                        string line = string.Format("{0}{1}{2}", (ChartTools.ValueToString(point.X, cDecimalSeparator)), cSeparator, (ChartTools.ValueToString(point.YHigh, cDecimalSeparator)));

                        trans.WriteLine(line);
                    }
                }

                // This is reached even when m_points is null, in which case the file is left empty
                // and the method still returns true.
                bSucceeded = true;
            }

            return bSucceeded;
        }

        /// <summary>
        /// Creates a new instance of the series.
        /// </summary>
        /// <returns>New area series.</returns>
        protected override Freezable CreateInstanceCore()
        {
            return new AreaSeries();
        }
    }
}
