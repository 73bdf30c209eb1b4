/*
 * Holds polar data points in a growable array with a separate count, and rebuilds line, area and
 * point draw data from them through the assigned polar axis. UpdateDataDraw turns each point into
 * screen coordinates and caches them in m_PreCalculatedPF. GetNearestDataPoint reads that cache,
 * so cursor results follow the last draw rather than the current data. Points, AddPoints and Clear
 * change the data under m_lockDataPoints and mark it dirty; LoadFromCSV goes through Points, and
 * UpdateDataDraw clears the dirty flag. The axis is found by index in the view's polar axis list,
 * in the constructor, in SetAssignsInternal when the series gets a new parent, or in the
 * AssignPolarAxisIndex setter.
 */
namespace Arction.WinForms.Charting.SeriesPolar {
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.IO;

    using PointFloat = Arction.RenderingDefinitions.PointFloat;

    /// <summary>
    /// PolarSeries base.
    /// </summary>
    [Serializable]
    [Description("PolarSeries base class.")]
    public abstract class SeriesBasePolar : Arction.WinForms.Charting.SeriesRound.SeriesBaseRound, IDisposable, Arction.WinForms.Charting.DataCursor.IDataCursor<PointDouble3D> {
        
        #region Elements

        /// <summary>
        /// Series points.
        /// </summary>
        internal PolarSeriesPoint[] m_aPoints = new PolarSeriesPoint[0];
        /// <summary>
        /// Screen coordinates of each point from the last draw, same index as m_aPoints. The cursor
        /// search reads this cache rather than transforming again. A point clipped at the center
        /// stores its clipped position.
        /// </summary>
        internal PointFloat[] m_PreCalculatedPF = new PointFloat[0];

        /// <summary>
        /// Any value other than CenterClipping.None turns on amplitude clamping in UpdateDataDraw.
        /// It changes only through SetCenterClipping, which marks the data dirty so the next draw
        /// applies it.
        /// </summary>
        CenterClipping m_CenterClipping = Arction.WinForms.Charting.CenterClipping.Center;

        #endregion Elements

        /// <summary>
        /// for serialization.
        /// </summary>
        protected SeriesBasePolar() { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner view.</param>
        /// <param name="axisPolar">Assigned axis.</param>
        protected SeriesBasePolar(Views.ViewPolar.ViewPolar owner, Axes.AxisPolar axisPolar)
            : base(owner) {
            // The axis is kept as given, and its position is recorded as well so
            // SetAssignsInternal can resolve the axis again by index after the series moves to
            // another parent.
            m_axisPolar = axisPolar; 

            if (axisPolar != null && owner != null) {
                // IndexOf gives -1 when the axis is not in the owner's list. With a negative index
                // and an axis present, SetAssignsInternal does not replace the axis.
                m_iAssignPolarAxisIndex = owner.m_listAxesPolar.IndexOf(axisPolar);
            } else {
                // With no axis, the index 0 combined with a null m_axisPolar makes
                // SetAssignsInternal pick the view's first polar axis once the series is attached,
                // if the view has one.
                m_iAssignPolarAxisIndex = 0;
            }
        }

        /// <summary>
        /// Resolves m_axisPolar again from m_iAssignPolarAxisIndex. Because &amp;&amp; binds
        /// tighter than ||, this happens when the index is non-negative and the parent changed, or
        /// whenever no axis is set. It returns false when there is no view, true when an axis was
        /// found, and otherwise the base result.
        /// </summary>
        internal override bool SetAssignsInternal(IChartNodeInt owner) {
            // This captures m_owner before the base call, so it still holds the previous parent.
            IChartNodeInt childSetsNewParent = m_owner;
            bool res = base.SetAssignsInternal(owner);
            
            if (m_iAssignPolarAxisIndex >= 0 && childSetsNewParent != m_owner || m_axisPolar == null) {
                if (m_viewBase == null) {
                    // With no view the method reports failure even when the base call succeeded.
                    return false;
                }
                // A negative index leaves the series without an axis.
                if (m_iAssignPolarAxisIndex >= 0 && m_viewBase.m_viewPolar.m_listAxesPolar != null && m_viewBase.m_viewPolar.m_listAxesPolar.Count > m_iAssignPolarAxisIndex) {
                    m_axisPolar = m_viewBase.m_viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
                    res = true;
                }
            }
            return res;
        }

        /// <summary>
        /// Implemented by derived classes. Tests if application has subscribed to using PolarSeries.LinesPointsCustomColors.
        /// Test this only once per draw and return the result to requesting methods.
        /// </summary>
        /// <returns>Is using the event.</returns>
        protected virtual bool IsCustomLinePointColorsAndShapingSubscribedTo() { return false; }

        /// <summary>
        /// Implemented by derived classes. Gets custom colors for line points and allows modifying the coordinates.
        /// </summary>
        /// <param name="coords">Point coordinates.</param>
        /// <param name="canModifyCoords">Coordinates may be modified.</param>
        /// <param name="canModifyColors">Colors may be modified.</param>
        /// <param name="dataPointIndices">Data point indices.</param>
        /// <returns>Custom colors, or null if not used.</returns>
        protected virtual int[] GetCustomLinePointColorsAndShaping(ref PointFloat[] coords, bool canModifyCoords, bool canModifyColors, ref int[] dataPointIndices) {
            // The base returns null, which UpdateDataDraw reads as "no custom colors". The line is
            // then drawn as one uniform polyline.
            return null;
        }

        /// <summary>
        /// Draw series points.
        /// </summary>
        internal override void UpdateDataDraw(double maxTextureSize = 0) {
            // Disposal of old draw data comes after this guard. A series that cannot draw (no
            // axis, no styles, no points) keeps its previous draw data, and m_bDirtyData keeps its
            // value.
            if (m_axisPolar == null || m_lineStyle == null || m_pointStyle == null || m_title == null || m_iPointCount < 1) {
                return;
            }

            // Old draw data is freed before rebuilding. If the line or points are hidden, the
            // matching field stays null after this call.
            Arction.RenderingEngine.DrawData.DisposeAndNull(ref m_gdLinesArea);
            Arction.RenderingEngine.DrawData.DisposeAndNull(ref m_gdLines);
            Arction.RenderingEngine.DrawData.DisposeAndNull(ref m_gdPoints);

            int nPointCount = m_iPointCount;
            PointFloat[] pointsPF = null;

            double centerX, angleToAmplitude;
            // centerX and angleToAmplitude are reused for every Transform call below and for the
            // center clipping limits.
            m_axisPolar.CalculateTransform(out centerX, out angleToAmplitude);

            // DupFirst adds one slot so the first point can be repeated at the end. A point-line
            // series closes only when m_bClosedLine is set, and an area series always closes.
            bool DupFirst = false;
            bool AreaStyle = false;

            if (this is PointLineSeriesPolar) {
                DupFirst = (this as PointLineSeriesPolar).m_bClosedLine;
            } else if (this is AreaSeriesPolar) {
                AreaStyle = true;
                DupFirst = true;
            }

            //We need to duplicate the first item if we close this line
            if (DupFirst) { nPointCount += 1; }

            //Reduce the source colorstyle used.
            PolarColorStyle sourceColorStyle = this.ColorStyle;
            // Without palette steps, a paletted color style cannot be honored, so drawing falls
            // back to the line color and no per-point index array is allocated.
            if (m_palette == null || m_palette.Steps.Count == 0) {
                sourceColorStyle = PolarColorStyle.LineStyle;
            }

            //Allocate space for the points
            pointsPF = new PointFloat[nPointCount];

            //Allocate space for color indices if using sample compare
            float[] pointIndices = null;
            if (sourceColorStyle != PolarColorStyle.LineStyle) {
                // One palette value per drawn point, including the duplicated closing slot.
                pointIndices = new float[nPointCount];
            }

            // jj is declared outside the loop so that it equals m_iPointCount afterwards. That is
            // the index of the extra closing slot used below.
            int jj = 0;
            float cx = 0;
            float cy = 0;

            // The cache is reallocated only when the point count changes. Otherwise every
            // slot is overwritten in place.
            if (m_PreCalculatedPF == null || m_PreCalculatedPF.Length != m_iPointCount) {
                m_PreCalculatedPF = new PointFloat[m_iPointCount];
            }
            for (; jj < m_iPointCount; jj++) {
                PolarSeriesPoint pnt = m_aPoints[jj];
                float px, py;

                // Non-reversed axis: the limit is m_dDiameter / 2 / -angleToAmplitude +
                // m_dMaxAmplitude, and any smaller amplitude is transformed at the limit instead.
                // For example, with diameter 200, angleToAmplitude 1 and max 100, the limit is
                // -100 + 100 = 0, so amplitude -5 is drawn as if it were 0.
                if (m_CenterClipping != CenterClipping.None &&
                    !m_axisPolar.AmplitudeReversed &&
                    pnt.Amplitude < m_axisPolar.m_dDiameter / 2.0 / -angleToAmplitude + m_axisPolar.m_dMaxAmplitude) {
                    m_axisPolar.Transform(pnt.Angle, m_axisPolar.m_dDiameter / 2.0 / -angleToAmplitude + m_axisPolar.m_dMaxAmplitude, centerX, angleToAmplitude, out px, out py, false);
                } else if (m_CenterClipping != CenterClipping.None &&
                    m_axisPolar.AmplitudeReversed &&
                 pnt.Amplitude > m_axisPolar.m_dDiameter / 2.0 / angleToAmplitude + m_axisPolar.m_dMinAmplitude) {
                    // Reversed axis: the same idea mirrored. The limit is built from
                    // m_dMinAmplitude with a positive factor, and amplitudes above it are clamped.
                    m_axisPolar.Transform(pnt.Angle, m_axisPolar.m_dDiameter / 2.0 / angleToAmplitude + m_axisPolar.m_dMinAmplitude, centerX, angleToAmplitude, out px, out py, false);
                } else {
                    m_axisPolar.Transform(pnt.Angle, pnt.Amplitude, centerX, angleToAmplitude, out px, out py, false);
                }

                // Running sums of screen positions, used for the title anchor after the loop.
                cx += px;
                cy += py;

                pointsPF[jj].X = px;
                pointsPF[jj].Y = py;
                // The cache stores positions before GetCustomLinePointColorsAndShaping can replace
                // pointsPF, so cursor tracking does not see custom shaping.
                m_PreCalculatedPF[jj].X = px;
                m_PreCalculatedPF[jj].Y = py;

                // The value chosen by the color style is stored as a float and later passed as
                // pointIndices to MakeLineDrawData, which colors the line from the palette.
                if (sourceColorStyle == PolarColorStyle.PalettedByAmplitude) {
                    pointIndices[jj] = (float)pnt.Amplitude;
                } else if (sourceColorStyle == PolarColorStyle.PalettedByAngle) {
                    pointIndices[jj] = (float)pnt.Angle;
                } else if (sourceColorStyle == PolarColorStyle.PalettedByValue) {
                    pointIndices[jj] = (float)pnt.Value;
                }
            }

            // The series is marked drawable once all point positions are computed, even if the
            // line and points are hidden.
            m_bDrawable = true;

            //Calculate the center of mass and store it.
            if (m_title.m_bVisible) {
                // m_ptZero is the mean screen position of the real points; the closing duplicate
                // is added later and is not counted. For example, points at (0,0), (30,0) and
                // (0,30) give (10,10). It is updated only while the title is visible.
                m_ptZero = new Arction.WinForms.Charting.PointFloat(cx / m_iPointCount, cy / m_iPointCount);
            }

            if (DupFirst) {
                // The first position is copied into the extra slot so the line and area outline
                // end where they start.
                pointsPF[jj] = pointsPF[0];
            }
            if (AreaStyle) {
                // The area fill is built from the closed point list before custom shaping runs, so
                // shaping callbacks change only the line and not the area.
                m_gdLinesArea = m_viewBase.m_rd.MakeCenteredTriangleDrawData(m_axisPolar.m_centerXCoord, pointsPF, (this as AreaSeriesPolar).m_areaStyle, m_axisPolar.m_bReversed);
            }

            // The line grows 2 pixels wider while highlighted.
            float highlight = 0;

            // If the mouse hightlight is used, add extra width so the uniform line is clearly visible.
            if (IsHighlighted()) {
                highlight = 2.0f;
            }

            if (sourceColorStyle == PolarColorStyle.LineStyle) {

                bool coordinateChangesAllowed = true;
                bool colorChangesAllowed = true;

                //Compile a list of indices for required custom attribute determination.
                int[] dataPointIndices = null;

                // An identity index list (0, 1, 2 … including the closing slot) is built only when
                // a handler is subscribed. Otherwise it stays null.
                if (IsCustomLinePointColorsAndShapingSubscribedTo()) {
                    dataPointIndices = new int[pointsPF.Length];
                    for (int gi = 0; gi < dataPointIndices.Length; gi++) {
                        dataPointIndices[gi] = gi;
                    }
                }

                //Step 1: Call determination methods.
                int[] attribs = GetCustomLinePointColorsAndShaping(ref pointsPF, coordinateChangesAllowed, colorChangesAllowed, ref dataPointIndices);
                // Per-point colors on a line wider than 1 pixel switch to segment-by-segment
                // drawing, passing true as the ninth argument.
                bool canRenderAsPolyLine = true;

                if (attribs != null && m_lineStyle.m_dWidth > 1.0) {
                    canRenderAsPolyLine = false;
                }


                if (this.m_bLineVisible) {
                    Arction.RenderingEngine.DrawData drawTemp = null;

                    // The single polyline takes attribs directly: null for a uniform color, or
                    // per-point colors when the width is 1 pixel or less.
                    if (canRenderAsPolyLine) {
                        m_viewBase.m_rd.MakeLineDrawData(
                            pointsPF,
                            false,
                            (float)m_lineStyle.m_dWidth + highlight,
                            m_lineStyle.m_enumPattern,
                            m_lineStyle.m_iPatternScale,
                            m_lineStyle.m_enumAntiAliasing,
                            m_lineStyle.m_color.ToArgb(),
                            m_lineStyle.m_colorET,
                            false,
                            false,
                            attribs,
                            ref drawTemp);
                    } else {
                        //convert points to PointFloat:

                        PointFloat[] finalPositions = RenderingExtensions.ToRd(pointsPF);

                        // Both the positions and the custom colors are converted to
                        // rendering-engine forms before building segment draw data.
                        int[] argbArray = RenderingExtensions.ToRdArgb(attribs);

                        //Draw segment by segment to allow coloring of indivual points
                        m_viewBase.m_rd.MakeLineDrawData(
                            finalPositions,
                            false,
                            (float)m_lineStyle.m_dWidth + highlight,
                            m_lineStyle.m_enumPattern,
                            m_lineStyle.m_iPatternScale,
                            m_lineStyle.m_enumAntiAliasing,
                            m_lineStyle.m_color.ToArgb(),
                            m_lineStyle.m_colorET,
                            true,
                            false,
                            argbArray,
                            ref drawTemp);
                    }

                    // m_gdLines is assigned only when the line is visible. Otherwise it stays null
                    // after the disposal above.
                    m_gdLines = drawTemp;
                }
            } else {
                if (m_bLineVisible) {
                    // Paletted styles always use the segment form, so each vertex can take its own
                    // palette color from pointIndices.
                    m_viewBase.m_rd.MakeLineDrawData(
                        ref m_gdLines,
                        pointsPF,
                        false,
                        (float)m_lineStyle.m_dWidth + highlight,
                        m_lineStyle.m_enumPattern,
                        m_lineStyle.m_iPatternScale,
                        m_lineStyle.m_enumAntiAliasing,
                        m_lineStyle.m_color.ToArgb(),
                        m_lineStyle.m_colorET,
                        true,
                        false,
                        pointIndices);
                }
            }

            // Points are drawn at pointsPF, which may include custom shaping and the closing
            // duplicate.
            if (m_bPointsVisible) {
                //Setup bitmap if required
                if (m_pointStyle.m_enumShape == Shape.Bitmap) {
                    //Mamage the drawdata texture allocation
                    if (m_pointStyle.m_iTextureID < 0 || m_viewBase.m_rd.IsTextureDisposed(m_pointStyle.m_iTextureID)) {
                        // The texture ID is stored on the point style. A texture is created only
                        // when none exists yet or the renderer has disposed it, so later draws
                        // reuse it.
                        m_pointStyle.m_iTextureID = m_viewBase.m_rd.CreateTexture(m_pointStyle.m_bmpBitmap, m_pointStyle.m_iBitmapAlphaLevel);
                    }
                }

                Arction.RenderingDefinitions.PointShapeData pointShape = ExtensionsClass.ToRD(m_pointStyle); 
                // A second fallback: if the converted shape still carries no texture but a bitmap
                // exists, a texture is created for this draw. The image size then replaces the
                // shape size when m_bUseImageSize is set.
                if (m_pointStyle.m_enumShape == Shape.Bitmap && pointShape.textureID < 0 && m_pointStyle.m_bmpBitmap != null) {
                    pointShape.textureID = m_viewBase.m_rd.CreateTexture(m_pointStyle.m_bmpBitmap, m_pointStyle.m_iBitmapAlphaLevel);
                    if(m_pointStyle.m_bUseImageSize) {
                        pointShape.width = m_pointStyle.m_iImageWidth;
                        pointShape.height = m_pointStyle.m_iImageHeight;
                    }
                }

                if (IsHighlighted()) {
                    //Create highlighting effect by brighten the selected color alpha.
                    Arction.RenderingDefinitions.ColorRD highlightColor;
                    // In blink mode the view's blink counter advances once per draw of a
                    // highlighted series.
                    if (m_mouseHighlight == Highlight.Blink) {
                        m_viewBase.m_dBlinkCounter++;
                        highlightColor = m_viewBase.m_blinkColor;
                    } else {
                        highlightColor = ExtensionsClass.ToRd(DefaultColors.SimpleHighlightGradient);
                    }

                    // Each shape color is blended 50 toward the highlight color. The bitmap tint
                    // gets the same blend.
                    pointShape.color1 = m_pointStyle.m_color.CalculateGradient(highlightColor, 50.0).Color;
                    pointShape.color2 = m_pointStyle.m_color.CalculateGradient(highlightColor, 50.0).Color;
                    pointShape.color3 = m_pointStyle.m_color.CalculateGradient(highlightColor, 50.0).Color;
                    pointShape.colorBitmapTint = m_pointStyle.m_colorBitmapTint.CalculateGradient(highlightColor, 50.0).Color;

                    // Highlighted points are drawn 2 pixels larger in each dimension.
                    pointShape.width += 2f;
                    pointShape.height += 2f;
                }

                m_viewBase.m_rd.MakeShapeListDrawData(ref m_gdPoints, pointsPF, pointShape,
                    !m_bUserInteraction, false, null, default(Arction.RenderingDefinitions.PointColoringTarget));
            }

            //Mark cached data up to date
            m_bDirtyData = false;
        }

        /// <summary>
        /// Search nearest data point from series.
        /// </summary>
        /// <param name="xCoordinate">X coordinate</param>
        /// <param name="yCoordinate">Y coordinate</param>
        /// <param name="nearestAngleValue">Nearest angle value</param>
        /// <param name="nearestAmplitudeValue">Neares amplitude value</param>
        /// <returns>System.Boolean</returns>
        public bool SolveNearestDataPointByCoord(double xCoordinate, double yCoordinate, out double nearestAngleValue, out double nearestAmplitudeValue) {
            // Delegates to the view behind the polar axis. With no axis or view, both outputs are
            // NaN and the result is false.
            Axes.AxisPolar polarAxis = this.m_axisPolar;
            Views.ViewRound.ViewRoundBase viewElement = null;
            if (polarAxis != null) {
                viewElement = polarAxis.m_ViewBase;
            }
            bool returnValue = false;

            if (viewElement != null) {
                double nearestPointValue = 0.0;
                viewElement.InnerNearestDataPointByCoord(new PointFloat((float)xCoordinate, (float)yCoordinate), this, out nearestPointValue, out nearestAngleValue, out nearestAmplitudeValue);
                // Success means the view returned a nearest point value that is not NaN.
                return (!double.IsNaN(nearestPointValue));
            } else {
                nearestAngleValue = double.NaN;
                nearestAmplitudeValue = double.NaN;
                return returnValue;
            }
        }

        /// <summary>
        /// Gets the minumum and maximum value in the set angle range.
        /// </summary>
        /// <param name="minAmplitude">Minimum amplitude</param>
        /// <param name="maxAmplitude">Maximum amplitude</param>
        /// <param name="minAngle">Minimum angle in the range.</param>
        /// <param name="maxAngle">Maximum angle in the range.</param>
        public bool GetMinMaxFromAngleRange(out double minAmplitude, out double maxAmplitude, double minAngle, double maxAngle) {
            // Both scans walk one contiguous run: from the first point with angle >= minAngle to
            // the first point with angle > maxAngle. For example, angles 0, 10, 20, 30 with range
            // 5..25 cover indices 1 and 2, giving the amplitudes of those two points. The result
            // matches the range only when points are in ascending angle order.
            int firstVisibleIndex = 0;
            for (; firstVisibleIndex < m_iPointCount; firstVisibleIndex++) {
                if (m_aPoints[firstVisibleIndex].Angle >= minAngle) {
                    break;
                }
            }

            // If no point falls in range, the outputs stay at double.MaxValue and double.MinValue,
            // and the method returns false.
            double minAmp = double.MaxValue;
            double maxAmp = double.MinValue;
            double amp;
            bool anyValueFound = false;
            for (int n = firstVisibleIndex; n < m_iPointCount; n++) {
                if (m_aPoints[n].Angle > maxAngle) {
                    break;
                }
                amp = m_aPoints[n].Amplitude;
                if (amp > maxAmp) {
                    maxAmp = amp;
                }
                if (amp < minAmp) {
                    minAmp = amp;
                }
                anyValueFound = true;
            }

            minAmplitude = minAmp;
            maxAmplitude = maxAmp;
            return anyValueFound;
        }

        /// <summary>
        /// Returns the range of Y values in series.
        /// </summary>
        /// <param name="yMin">Y coordinate minimum.</param>
        /// <param name="yMax">Y coordinate maximum.</param>
        /// <param name="xRangeMin">X range minimum.</param>
        /// <param name="xRangeMax">X range maximum.</param>
        /// <returns>True if any values found.</returns>
        public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax) {
            // X is read as angle and Y as amplitude, so the generic range query maps directly onto
            // the angle scan.
            return GetMinMaxFromAngleRange(out yMin, out yMax, xRangeMin, xRangeMax);
        }

        internal bool GetTitleSerializationElements(out String titleText) {
            if (m_title != null) { titleText = m_title.m_strTitleText; } else { titleText = null; }
            // The title text goes out through the parameter, and the return value is the legend
            // box visibility flag.
            return m_bShowInLegendBox;
        }

        /// <summary>
        /// Returns true only on a real change, so the CenterClipping property raises OnDataChanged
        /// only then.
        /// </summary>
        bool SetCenterClipping(CenterClipping newValue) {
            if (newValue == m_CenterClipping) {
                return false;
            }

            m_CenterClipping = newValue;

            this.m_bDirtyData = true;
            return true;
        }

        /// <summary>
        /// Save series points to CSV file.
        /// </summary>
        /// <param name="file">File</param>
        /// <param name="separator">Separator</param>
        /// <returns>true if successful</returns>
        public virtual bool SaveToCSV(string file, SeparatorCSV separator) {
            bool ret = false;

            // The directory is prepared first because File.CreateText throws when the target
            // directory does not exist.
            ChartTools.CreateDirectory(file);
            // File.CreateText overwrites an existing file. With a null point array, the file is
            // created empty and the method still returns true.
            using (StreamWriter sw = File.CreateText(file)) {
                if (m_aPoints != null) {
                    PolarSeriesPoint m_SP;
                    Char delimiter, decimalPoint;

                    ChartTools.GetSeparator(separator, out delimiter, out decimalPoint);
                    // A single header line precedes the data rows.
                    sw.WriteLine("Angle, Amplitude" + delimiter.ToString() + "Series Name: ");

                    string line;
                    // Only the first m_iPointCount entries are written. After AddPoints, the array
                    // can hold spare slots beyond the count.
                    for (int i = 0; i < m_iPointCount; i++) {
                        m_SP = m_aPoints[i];
                        // Each row is the angle, the delimiter, a space and the amplitude. Both
                        // numbers are formatted with the decimal point character that matches the
                        // chosen separator.
                        line = String.Format("{0}" + delimiter.ToString() + " {1}",
                            ChartTools.DoubleToString(m_SP.Angle, decimalPoint),
                            ChartTools.DoubleToString(m_SP.Amplitude, decimalPoint));

                        sw.WriteLine(line);
                    }
                }
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Load series points from CSV file.
        /// </summary>
        /// <param name="file">File</param>
        /// <param name="separator">Separator</param>
        /// <returns>true if successful</returns>
        public virtual bool LoadFromCSV(string file, SeparatorCSV separator) {
            // A missing file returns false before any existing points are touched.
            bool ret = ChartTools.FileExists(file);
            if (!ret) {
                return false; //nothing to read: file not found.
            }

            List<PolarSeriesPoint> loadedPoints = new List<PolarSeriesPoint>();

            Char delimiter;
            Char decimalPoint;
            ChartTools.GetSeparator(separator, out delimiter, out decimalPoint);

            try {
                // The callback splits each line on the delimiter and accepts only lines with
                // exactly two fields, parsed as angle then amplitude into a local list.
                if (ChartTools.LoadCSV(file, separator, delegate (string line) {
                    String[] lineAmplitudes = line.Split(new Char[] { delimiter });
                    if (lineAmplitudes.Length != 2) {
                        return false;
                    }

                    PolarSeriesPoint p = new PolarSeriesPoint();
                    p.Angle = this.ParseDouble(lineAmplitudes[0]);
                    p.Amplitude = this.ParseDouble(lineAmplitudes[1]);
                    loadedPoints.Add(p);
                    return true;
                }).Item1) {
                    // Points are replaced only after the whole load reports success. The Points
                    // setter updates the count and raises OnDataChanged.
                    this.Points = loadedPoints.ToArray();
                    MarkDataDirty();
                    return true;
                }
                ret = false;
            } catch {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Add series points.
        /// </summary>
        /// <param name="points">Data points to add.</param>
        /// <param name="invalidateChart">Refresh the chart after adding.</param>
        /// <returns>Index of the last point in the Series.</returns>
        public int AddPoints(PolarSeriesPoint[] points, bool invalidateChart) {
            // Capacity growth and the append happen under the same lock as the Points setter and
            // Clear, so the array and count change together.
            lock (m_lockDataPoints) {
                m_bDirtyData = true;
                if (m_iPointCount + points.Length > m_aPoints.Length) {
                    //Overpredict
                    int newSize = 6 * (m_iPointCount + points.Length) / 4;
                    //Allocate new memory
                    PolarSeriesPoint[] tmp = null;
                    try {
                        tmp = new PolarSeriesPoint[newSize];
                    } catch (OutOfMemoryException) {
                        // After an allocation failure, one retry follows a forced collection. If
                        // that also fails, the error goes to the view (when present) and nothing
                        // is appended.
                        GC.Collect();
                        try {
                            tmp = new PolarSeriesPoint[newSize];
                        } catch (OutOfMemoryException e) {
                            if (ExtensionsClass.IsNotNull(m_viewBase, false)) {
                                m_viewBase.SendMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Out of memory. After garbage collection, a new attempt still failed.", e.StackTrace, false, e);
                            }
                            // On this path the count is unchanged, so the return value equals the
                            // count before the call.
                            return m_iPointCount;
                        }
                    }
                    //Copy old values
                    System.Array.Copy(m_aPoints, tmp, m_iPointCount);
                    //Assign reference to the new larger array
                    m_aPoints = tmp;
                }
                //Copy new values
                System.Array.Copy(points, 0, m_aPoints, m_iPointCount, points.Length);
                // The return value is m_iPointCount after the append.
                m_iPointCount += points.Length;

                MarkDataDirty();
            }
            // The change event is raised outside the lock and only when invalidateChart is true.
            if (invalidateChart) { OnDataChanged(this, this, 0, ""); }
            return m_iPointCount;
        }

        #region Interface Implementations

        /// <summary>
        /// Without a view, the setter only stores the index, and SetAssignsInternal resolves it
        /// later. With a view, -1 removes the axis, a valid index picks that axis, and any other
        /// value throws.
        /// </summary>
        [DefaultValue(0)]
        [Description("Index of polar axis assigned to this series.")]
        public int AssignPolarAxisIndex {
            get {
                return m_iAssignPolarAxisIndex;
            }
            set {
                m_iAssignPolarAxisIndex = value;

                if (ExtensionsClass.IsNotNull(m_viewBase, false)) {
                    Axes.AxisPolar prevCoordAxis = m_axisPolar;
                    if (m_iAssignPolarAxisIndex == -1) {
                        m_axisPolar = null;
                    } else if (m_iAssignPolarAxisIndex >= 0 && m_iAssignPolarAxisIndex < m_viewBase.m_viewPolar.m_listAxesPolar.Count) {
                        m_axisPolar = m_viewBase.m_viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
                    } else {
                        throw new Exception("Assign value out of range.");
                    }

                    // OnDataChanged is raised only when the resolved axis actually differs from
                    // the previous one.
                    if (m_axisPolar != prevCoordAxis) {
                        OnDataChanged(this, this, 96, "");
                    }
                }
            }
        }

        /// <summary>
        /// Returns null without a view. Otherwise it gives one entry per polar axis, built from the
        /// axis title text and its units text.
        /// </summary>
        [Description("List of assignable axes.")]
        public String[] AssignablePolarAxes {
            get {
                if (m_viewBase == null) {
                    return null;
                }

                int polarAxisCount = m_viewBase.m_viewPolar.m_listAxesPolar.Count;
                String[] arr = new String[polarAxisCount];
                for (int i = 0; i < polarAxisCount; i++) {
                    arr[i] = m_viewBase.m_viewPolar.m_listAxesPolar[i].m_title.m_strTitleText + " [" + m_viewBase.m_viewPolar.m_listAxesPolar[i].m_units.m_strTitleText;
                }
                return arr;
            }
        }

        /// <summary>
        /// Setting a different value marks the data dirty through SetCenterClipping and raises
        /// OnDataChanged. Setting the same value does nothing.
        /// </summary>
        [DefaultValue(CenterClipping.Center)]
        [Description("Defines how the series should be clipped at the center of the graph.")]
        public CenterClipping CenterClipping { get => m_CenterClipping; set { if (SetCenterClipping(value)) { OnDataChanged(this, this, 32, ""); } } }

        #endregion Interface Implementations

        #region Data cursor

        ///<summary>
        ///Gets the nearest data point from series to given pixel coordinates.
        ///</summary>
        ///<param name="pos">Mouse position coordinates in screen space.</param>
        ///<param name="cursor">Cursor</param>
        ///<param name="screenCoordinates">Returns the exact location of cursor in screen coordinates.</param>
        ///<param name="distance">Returns the distance between the set coordinates and nearest point.</param>
        ///<returns>
        /// Returns the nearest point in value space.
        /// In case of Polar series: z is the index of the nearest data point.
        ///</returns>
        public PointDouble3D GetNearestDataPoint(PointFloat pos, Arction.WinForms.Charting.DataCursor.DataCursor cursor, out PointFloat screenCoordinates, out float distance) {
            // screenCoordinates starts as NaN and distance as 0. Distance is not changed later.
            screenCoordinates = new PointFloat(float.NaN, float.NaN);
            distance = 0;
            int nearestIndex = -1;

            // Disabled tracking or a hidden series returns an all-NaN point at once.
            if (m_bEnableCursorTracking == false || m_bVisible == false) {
                return new PointDouble3D(double.NaN, double.NaN, double.NaN);
            }

            PointDouble3D retPoint = new PointDouble3D(double.NaN, double.NaN, double.NaN);

            PolarSeriesPoint[] pointsInSeries = m_aPoints;

            retPoint = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            bool pointFound = false;
            float minDistance = float.MaxValue;
            // The loops run only over slots both arrays hold. After data changes and before the
            // next draw, the cache length can differ from the point count.
            int trackedCount = Math.Min(m_iPointCount, m_PreCalculatedPF.Length);

            if (m_bPointsVisible) {
                // In snap mode, the point search is delegated to SolveNearestDataPointByCoord and
                // returns at once with the axis screen position of the found value and a NaN Z. If
                // that fails, the line handling below still runs.
                if (m_viewBase.m_viewPolar.m_dataCursor.m_bSnapToNearestDataPoint) {
                    double angleValue;
                    double amplitudeValue;
                    if (this.SolveNearestDataPointByCoord(pos.X, pos.Y, out angleValue, out amplitudeValue)) {
                        Arction.WinForms.Charting.PointFloat valueCoord = m_axisPolar.ValueToCoordDouble(angleValue, amplitudeValue, false);
                        screenCoordinates = new PointFloat(valueCoord.X, valueCoord.Y);
                        retPoint = new PointDouble3D(angleValue, amplitudeValue, double.NaN);
                        return retPoint;
                    }
                } else { //Cursor tracking by pixels:

                    // The hit box is half the point width plus half the border width on each side
                    // of the cached position, plus 2 pixels when highlighting is on. For example,
                    // a point at x 100 with width 8, border 2 and no highlight is hit for 95 < x <
                    // 105.
                    int pointHighlightPixels = 0;
                    if (m_mouseHighlight != Highlight.None) {
                        pointHighlightPixels = 2;
                    }

                    // Every hit overwrites the previous one, so among overlapping points the
                    // highest index wins. The screen position becomes the mouse position, which
                    // makes minDistance 0.
                    for (int i = 0; i < trackedCount; i++) {
                        PointFloat p = this.m_PreCalculatedPF[i];
                        if ((int)p.X - (m_pointStyle.m_dWidth / 2.0 + m_pointStyle.m_dBorderWidth / 2.0 + pointHighlightPixels) < pos.X &&
                            (int)p.X + (m_pointStyle.m_dWidth / 2.0 + m_pointStyle.m_dBorderWidth / 2.0 + pointHighlightPixels) > pos.X &&
                            (int)p.Y - (m_pointStyle.m_dHeight / 2.0 + m_pointStyle.m_dBorderWidth / 2.0 + pointHighlightPixels) < pos.Y &&
                            (int)p.Y + (m_pointStyle.Height / 2.0 + m_pointStyle.m_dBorderWidth / 2.0 + pointHighlightPixels) > pos.Y) {
                            screenCoordinates = new PointFloat(pos.X, pos.Y);
                            retPoint = new PointDouble3D(pointsInSeries[i].m_Angle, pointsInSeries[i].m_Amplitude, double.NaN);
                            minDistance = MathRoutines.Distance(pos, screenCoordinates);
                            nearestIndex = i;
                            pointFound = true;
                        }
                    }
                }
            }

            if (m_bLineVisible) {
                if (m_viewBase.m_viewPolar.m_dataCursor.m_bSnapToNearestDataPoint) {
                    // Snap mode on the line picks the nearest cached vertex. Because p1 is
                    // compared with <=, a later vertex at an equal distance replaces an earlier
                    // one.
                    for (int i = 0; i < trackedCount - 1; i++) {
                        PointFloat p1 = this.m_PreCalculatedPF[i];
                        PointFloat p2 = this.m_PreCalculatedPF[i + 1];
                        float distance1 = MathRoutines.Distance(p1, pos);
                        float distance2 = MathRoutines.Distance(p2, pos);
                        if (distance1 <= minDistance) {
                            minDistance = distance1;
                            screenCoordinates = p1;
                            nearestIndex = i;
                        }
                        if (distance2 < minDistance) {
                            minDistance = distance2;
                            screenCoordinates = p2;
                            nearestIndex = i + 1;
                        }
                    }
                } else {

                    // Pixel tracking on the line runs only when no point box was hit. For each
                    // segment it prefers the projection from DistanceToSegment when that result is
                    // a number and closer. Otherwise it compares the two end vertices.
                    if (!pointFound) {
                        for (int i = 0; i < trackedCount - 1; i++) {
                            PointFloat p1 = this.m_PreCalculatedPF[i];
                            PointFloat p2 = this.m_PreCalculatedPF[i + 1];

                            float minLineDistance;
                            PointFloat inter;
                            float segmentDistance = MathRoutines.DistanceToSegment(p1, p2, pos, out inter, out minLineDistance);
                            if (!float.IsNaN(segmentDistance) && segmentDistance < minDistance) {
                                if (segmentDistance < minDistance) {
                                    minDistance = segmentDistance;
                                    screenCoordinates = new PointFloat(inter.X, inter.Y);
                                }
                            } else {
                                float distance1 = MathRoutines.Distance(p1, pos);
                                float distance2 = MathRoutines.Distance(p2, pos);
                                if (distance1 <= minDistance) {
                                    minDistance = distance1;
                                    screenCoordinates = p1;
                                    nearestIndex = i;
                                }
                                if (distance2 < minDistance) {
                                    minDistance = distance2;
                                    screenCoordinates = p2;
                                    nearestIndex = i + 1;
                                }
                            }
                        }
                    }
                }
            }

            //Convert to Angle and Amplitude values
            if (minDistance < float.MaxValue) {
                // Any found position is converted back through the axis. This replaces the values
                // set in the point-hit loop, so angle and amplitude come from screenCoordinates,
                // and Z carries nearestIndex.
                PointPolar pp = m_axisPolar.CoordToValue(ExtensionsClass.ToPointDouble(screenCoordinates), false);
                retPoint = new PointDouble3D(pp.Angle, pp.Amplitude, nearestIndex);
            }

            return retPoint;
        }
        #endregion


        #region Properties

        /// <summary>
        /// Series points.
        /// </summary>
        [Description("Series points.")]
        public PolarSeriesPoint[] Points {
            get {
                // The getter returns the internal array itself, which can be longer than the point
                // count after AddPoints.
                return m_aPoints;
            }
            set {
                // The count is taken from the array length, so every element of an assigned array
                // counts as data. No spare capacity is assumed.
                lock (m_lockDataPoints) {
                    m_aPoints = value;
                    m_iPointCount = m_aPoints.Length;
                    MarkDataDirty();
                }
                // The change event is raised after the lock is released.
                OnDataChanged(this, this, 32, "");
            }
        }

        /// <summary>
        ///  Method for creating new points after old points has been removed from plot.
        /// </summary>
        public virtual void Clear() {
            // The screen cache is reset together with the points, so the cursor finds nothing
            // until the next draw.
            lock (m_lockDataPoints) {
                m_aPoints = new PolarSeriesPoint[0];
                m_PreCalculatedPF = new PointFloat[0];
                m_iPointCount = 0;
            }
            OnDataChanged(this, this, 32, "");
        }

        #endregion

    }
}
