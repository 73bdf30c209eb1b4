/*
 * Tracks the point of a Smith chart's line series that lies nearest to the mouse, and draws an
 * indicator for it. On each mouse update vqkyg gathers the series that have cursor tracking on and
 * picks the nearest point. It stores that point and its series in m_cursorManager and adds
 * result-table rows. It then calls UpdateSmithAxisIndicator, which builds draw data and label
 * items into fields. nrmhc later draws from those fields, so it relies on an update having run
 * first. FreeDrawData, vqkyh and Dispose release the draw data and the helper objects.
 */
namespace Arction.WinForms.Charting.DataCursor
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Collections;
    using System.ComponentModel;

    using Arction.WinForms.Charting;
    using Arction.WinForms.Charting.Fx;
    using Arction.WinForms.Charting.Views;
    using Arction.WinForms.Charting.ViewXY;
    using Arction.WinForms.Charting.Axes;
    using Arction.WinForms.Charting.Result;
    using Arction.WinForms.Charting.Annotations;
    using Arction.WinForms.Charting.SeriesXY;
    using Arction.WinForms.Charting.Markers;
    using Arction.WinForms.Charting.LineStyles;
    using Arction.WinForms.Charting.Fonts;
    using Arction.WinForms.Charting.SeriesSmith;
    using Arction.WinForms.Charting.ViewPolar;
    using Arction.WinForms.Charting.ViewSmith;
    using Arction.WinForms.Charting.Extensions;

    using Arction.RenderingEngine;
    using Arction.RenderingEngine11;
    using Arction.RenderingDefinitions;
    using DChartNode = Arction.RenderingDefinitions.DChartNode;
    using DChartGrid = Arction.RenderingDefinitions.DChartGrid;
    using DColorBand = Arction.RenderingDefinitions.DColorBand;
    using DAxis = Arction.RenderingDefinitions.DAxis;
    using AxisSmith = Arction.WinForms.Charting.Axes.AxisSmith;

    using CAlign = Arction.RenderingDefinitions.Alignment;
    using COrientation = Arction.RenderingDefinitions.Orientation;
    using DRectangle = Arction.RenderingDefinitions.RectangleRD;
    using DColor = Arction.RenderingDefinitions.ColorRD;
    using DSize = Arction.RenderingDefinitions.SizeFloat;
    using DPoint = Arction.RenderingDefinitions.PointFloat;
    using DButton = Arction.RenderingDefinitions.Button;
    using DLine = Arction.RenderingDefinitions.DLine;
    using DPatternData = Arction.RenderingDefinitions.DPatternData;
    using Vector2 = SharpDX.Vector2;
    using Matrix = SharpDX.Matrix;

    /// <summary>
    /// DataCursor shows information about the closest data point
    /// to the mouse cursor.
    /// </summary>
    [Serializable, TypeConverterAttribute(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("DataCursor shows information about the closest data value to the mouse cursor.")]
    public class DataCursorSmith : DataCursor
    {
        /// <summary>
        /// Holds the state shared by the search and the drawing: chsvk is the series of the nearest
        /// point, or null when none was found, and chsvz holds that point's X, Y, Z and Tag.
        /// </summary>
        [NonSerialized]
        internal CursorManagerSmith m_cursorManager;

        /// <summary>
        /// Has no NonSerialized attribute, so unlike the draw data fields it is kept when the
        /// cursor is serialized.
        /// </summary>
        internal bool m_bShowSmithAxisIndicator;
        [NonSerialized]
        private DrawData m_axisDrawData;
        [NonSerialized]
        private DrawData m_imgArrowDrawData;
        [NonSerialized]
        private DrawData m_realLineDrawData;
        [NonSerialized]
        private DrawData m_imgLineDrawData;
        [NonSerialized]
        internal BatchTextDrawItem m_realLabelText;
        [NonSerialized]
        internal BatchTextDrawItem m_imgLabelText;
        [NonSerialized]
        private PointFloat m_imgLabelPosition;
        [NonSerialized]
        private PointFloat m_realLabelPosition;
        [NonSerialized]
        private double m_realLabelAngle;
        [NonSerialized]
        private double m_imgLabelAngle;
        [NonSerialized]
        private SizeFloat m_realLabelSize;
        [NonSerialized]
        private SizeFloat m_imgLabelSize;
        [NonSerialized]
        private DColor m_seriesColor;
        /// <summary>
        /// Supplies the visibility flags, colors, borders and line styles for the real and
        /// imaginary labels and lines; a null value makes UpdateSmithAxisIndicator release its draw
        /// data and return.
        /// </summary>
        internal ConfigureSmith m_Configure;

        /// <summary>
        /// Builds a new font on each call, taking family and size from qqgmp and bold and italic
        /// from m_labelFont. One update asks for it several times, and each call gets its own
        /// instance.
        /// </summary>
        internal SharedFont CreateLabelFont()
        {
            return new SharedFont(qqgmp.Family, qqgmp.Size, m_labelFont.Bold, m_labelFont.Italic);
        }

        /// <summary>
        /// Chains to the owner constructor with a null owner.
        /// </summary>
        public DataCursorSmith()
            : this(null)
        {
        }

        public DataCursorSmith(IChartNode owner)
            : base(owner)
        {
            InitializeCursor();
        }

        /// <summary>
        /// Shows the Smith axis indicator and hides the result table by default, and binds a new
        /// ConfigureSmith to this cursor.
        /// </summary>
        private void InitializeCursor()
        {
            this.m_cursorManager = new CursorManagerSmith();
            this.m_bShowSmithAxisIndicator = true;
            this.m_Configure = new ConfigureSmith(this);
            this.m_bShowResultTable = false;

            InitializeExtras();
        }

        /// <summary>
        /// Uses |= rather than ||, so the right side is always evaluated. Each non-null child
        /// (results, configuration, tracking point style) is therefore called even after an earlier
        /// one returned true, and the result is true if any call returned true.
        /// </summary>
        internal override bool ylogk(IChartNodeInt node)
        {
            bool flag = base.ylogk(node);
            if (this.m_results != null)
                flag |= this.m_results.ylogk(this);
            if (this.m_Configure != null)
                flag |= this.m_Configure.ylogk(this);
            if (this.m_trackingPointStyle != null)
                flag |= this.m_trackingPointStyle.ylogk(this);
            return flag;
        }

        private void InitializeExtras()
        {
        }
        /// <summary>
        /// Only when disposing are the cursor manager and the configuration released and dropped;
        /// the draw data is handled by Dispose.
        /// </summary>
        internal override void vqkyh(bool disposing)
        {
            if (disposing)
            {
                if (m_cursorManager != null)
                    m_cursorManager.asdio();

                if (m_Configure != null)
                    m_Configure.Dispose();
                m_Configure = null;
                m_cursorManager = null;
            }
        }

        /// <summary>
        /// The base class frees its own data at every level, while the four Smith indicator draw
        /// data objects are released and nulled only at level mpmeg.
        /// </summary>
        internal override void FreeDrawData(eexep level)
        {
            base.FreeDrawData(level);

            if (level == eexep.mpmeg)
            {
                m_axisDrawData.xcxec();
                m_imgArrowDrawData.xcxec();
                m_imgLineDrawData.xcxec();
                m_realLineDrawData.xcxec();
                m_axisDrawData = null;
                m_imgArrowDrawData = null;
                m_imgLineDrawData = null;
                m_realLineDrawData = null;
            }
        }

        /// <summary>
        /// Turns the stored nearest point into draw data: a real-value label with its circle, and
        /// an imaginary-value label with an arrow and a circle. nrmhc draws these later. The
        /// position argument is not read.
        /// </summary>
        internal void UpdateSmithAxisIndicator(IRenderingEngine engine, DPoint position)
        {
            // With the indicator off, no nearest series or no configuration, all draw data is
            // released and nulled so nothing stale remains for nrmhc.
            if (!m_bShowSmithAxisIndicator || m_cursorManager.chsvk == null || m_Configure == null)
            {
                m_axisDrawData.xcxec();
                m_imgArrowDrawData.xcxec();
                m_imgLineDrawData.xcxec();
                m_realLineDrawData.xcxec();
                m_axisDrawData = null;
                m_imgArrowDrawData = null;
                m_imgLineDrawData = null;
                m_realLineDrawData = null;
                return;
            }

            _ = this.qqfed.m_viewSmith.qqfmi;

            AxisSmith axis = m_cursorManager.chsvk.qqffo;

            double axisRadius = m_cursorManager.chsvk.qqffo.qqgsh / 2;

            double realValue;
            double imgValue;
            // A Z of -1 means the stored X and Y are the values themselves; any other Z is used as
            // an index into the series' Points.
            if (m_cursorManager.chsvz.Z == -1)
            {
                realValue = m_cursorManager.chsvz.X;
                imgValue = m_cursorManager.chsvz.Y;
            }
            else
            {
                realValue = m_cursorManager.chsvk.Points[(int)m_cursorManager.chsvz.Z].m_Real;
                imgValue = m_cursorManager.chsvk.Points[(int)m_cursorManager.chsvz.Z].m_Img;
            }


            // Set polar colors
            if (m_cursorManager.chsvk.ColorStyle == PolarColorStyle.PalettedByAmplitude)
            {
                System.Drawing.Color paletteColor;
                m_cursorManager.chsvk.ValueRangePalette.GetColorByValue(m_cursorManager.chsvz.Y, out paletteColor);
                m_seriesColor = (DColor)paletteColor;
            }
            else if (m_cursorManager.chsvk.ColorStyle == PolarColorStyle.Solid)
            {
                m_seriesColor = ExtensionsClass.xcxbf(m_cursorManager.chsvk.LineStyle.Color);
            }
            else if (m_cursorManager.chsvk.ColorStyle == PolarColorStyle.PalettedByAngle)
            {
                System.Drawing.Color paletteColor;
                m_cursorManager.chsvk.ValueRangePalette.GetColorByValue(m_cursorManager.chsvz.X, out paletteColor);
                m_seriesColor = (DColor)paletteColor;
            }
            else if (m_cursorManager.chsvk.ColorStyle == PolarColorStyle.PalettedByValue)
            {
                System.Drawing.Color paletteColor;
                m_cursorManager.chsvk.ValueRangePalette.GetColorByValue(m_cursorManager.chsvz.Z, out paletteColor);
                m_seriesColor = (DColor)paletteColor;
            }

            string realText = "";

            // The "0.######" format gives at most six decimals and drops trailing zeros: 0.25
            // gives "0.25", 1/3 gives "0.333333" and 2 gives "2". With ShowAbsoluteValues off, the
            // value is passed through AbsToNorm first.
            if (qqfed.ViewSmith.m_Axis.ShowAbsoluteValues)
            {
                 realText = realValue.ToString("0.######");
            }
            else
            {
                var normVal = qqfed.ViewSmith.m_Axis.AbsToNorm(realValue);
                realText = normVal.ToString("0.######");

            }
                

            var realTextRect = qqfed.dsvcm(realText, CreateLabelFont());
            m_realLabelSize = realTextRect.Size;

            // The real label sits at the axis coordinate of (realValue, 0). If that coordinate is
            // NaN, the method returns before any draw data for this update is built.
            m_realLabelPosition = ExtensionsClass.xcxbp(axis.ValueToCoord(new PointSmith(realValue, 0), false));
            if (m_realLabelPosition.IsNaN)
                return;

            PointSmith centerValue = m_cursorManager.chsvk.qqffo.CoordToValue(new PointFloat(axis.qqgsm.X, axis.qqgsm.Y), false);

            axis.m_bDiamAxisLineVisible = true;
            // The measured text size is padded by 10 px in width and 4 px in height, so the
            // background rectangle drawn in nrmhc has a margin around the text.
            m_realLabelSize.Width += 10;
            m_realLabelSize.Height += 4;
            // The real label is drawn vertically: at 90 degrees, or at 270 when the axis is
            // reversed.
            m_realLabelAngle = axis.m_bReversed ? 270 : 90;

            m_realLabelText = new BatchTextDrawItem(this, null, realText, m_realLabelPosition, CreateLabelFont(),
                m_Configure.m_bRealLabelDynamicColor ? m_seriesColor : m_Configure.m_RealLabelForeground,
                CAlign.Center, CAlign.Center, m_realLabelAngle, ref realTextRect);

            #region IMG line

            // edgePoint is the coordinate of (realValue, buubr of the value at axis.qqgsm).
            // rightEdge lies half of qqgsh to the right of qqgsm on the same row.
            PointFloat edgePoint = ExtensionsClass.xcxbp(axis.ValueToCoord(new PointSmith(realValue, centerValue.buubr), false));
            PointFloat rightEdge = new PointFloat((float)(axis.qqgsm.X + axis.qqgsh / 2), (float)axis.qqgsm.Y);

            double circleDiameter = GetDistance(edgePoint, rightEdge);

            DPoint[] arcPoints = null;
            DRectangle arcBounds = new DRectangle();

            var mirroredValue = axis.CoordToValue(new PointFloat(edgePoint.X, axis.qqgsm.X - (axis.qqgsm.X - edgePoint.X)), false);
            var mirroredCoord = axis.ValueToCoord(mirroredValue, false);

            // Takes the X halfway between the real label and rightEdge; for example, a label at
            // x=300 and an edge at x=500 give a centre X of 400 on the row of qqgsm.
            var circleCenterX = m_realLabelPosition.X - (m_realLabelPosition.X - rightEdge.X) / 2;
            PointFloat circleCenter = new PointFloat((float)circleCenterX, (float)axis.qqgsm.Y);

            // Builds a full circle, from 0 to 2π, whose radius is half the edgePoint-to-rightEdge
            // distance, using the real line style, into m_realLineDrawData.
            engine.MakeArcSectorDrawData(circleCenter, 0,
                2 * Math.PI,
                0,
                0,
                circleDiameter / 2,
                m_Configure.m_RealLineStyle.qqfef,
                m_Configure.m_RealLineStyle.qqfef,
                m_Configure.m_RealLineStyle.m_dWidth,
                false, m_Configure.m_RealLineStyle.m_enumPattern,
                m_Configure.m_RealLineStyle.m_iPatternScale,
                ref arcPoints,
                ref arcBounds,
                ref m_realLineDrawData);

            #endregion

            #region REAL Axis value

            // Takes buubr of the value 400 px plus half of m_imgLabelSize beyond the circle's
            // right side, on the row of qqgsm, and pairs it with imgValue. The label starts at
            // that pair's coordinate, and the arrow tip is imgPointCoord, the same coordinate.
            PointSmith outerValue = axis.CoordToValue(new PointFloat((float)(axis.qqgsm.X + axisRadius + 400 + m_imgLabelSize.Width / 2), (float)axis.qqgsm.Y), false);
            PointSmith imgPointValue = new PointSmith(outerValue.buubr, imgValue);
            m_imgLabelPosition = ExtensionsClass.xcxbp(axis.ValueToCoord(imgPointValue, false));

            PointFloat imgPointCoord = ExtensionsClass.xcxbp(axis.ValueToCoord(imgPointValue, false));
            PointPolar polarPoint = new PointPolar(0, realValue);
            string imgText = "";
            if (qqfed.ViewSmith.m_Axis.ShowAbsoluteValues)
            {
                imgText = imgValue.ToString("0.######");

            }
            else
            {
                var normVal = qqfed.ViewSmith.m_Axis.AbsToNorm(imgValue);
                imgText = normVal.ToString("0.######");

            }
            var imgTextRect = qqfed.dsvcm(imgText, CreateLabelFont());

            m_imgLabelSize = imgTextRect.Size;

            // vstca is applied with the axis reference value after the label position and arrow
            // tip coordinates are taken, so only the later eowmn call sees the changed value.
            imgPointValue.vstca(qqfed.ViewSmith.m_Axis.m_dRefValue);

            // The angle is measured from axis.qqgsm to the label, with Y negated so it follows the
            // y-up math convention, giving degrees in (-180, 180]. A label 100 px straight above
            // qqgsm gives atan2(100, 0) = 90 degrees.
            m_imgLabelAngle = Arction.WinForms.Charting.Extensions.Extensions.RadToDeg(Math.Atan2(-1 * (m_imgLabelPosition.Y - axis.qqgsm.Y), m_imgLabelPosition.X - axis.qqgsm.X));

            // The label is pushed 40 px plus half its text width further out along that angle. Y
            // is subtracted because screen Y grows downward; for example, at 90 degrees with text
            // 50 px wide, Y moves up by 65 px and X does not change.
            double offset = 40 + imgTextRect.Size.Width / 2;
            m_imgLabelPosition.X += (float)(offset * Math.Cos(Arction.WinForms.Charting.Extensions.Extensions.DegToRad(m_imgLabelAngle)));
            m_imgLabelPosition.Y -= (float)(offset * Math.Sin(Arction.WinForms.Charting.Extensions.Extensions.DegToRad(m_imgLabelAngle)));

            // Angles in [90, 180] or [-180, -90] are turned by 180 degrees for the text only, so
            // it does not read upside down: 135 becomes -45. The rectangle and the arrow keep the
            // unturned angle.
            m_imgLabelText = new BatchTextDrawItem(this, null, imgText, m_imgLabelPosition, CreateLabelFont(),
                m_Configure.m_bImgLabelDynamicColor ? m_seriesColor : m_Configure.m_ImgLabelForeground,
               CAlign.Center, CAlign.Center,
                (m_imgLabelAngle <= 180 && m_imgLabelAngle >= 90) || (m_imgLabelAngle >= -180 && m_imgLabelAngle <= -90) ? m_imgLabelAngle - 180 : m_imgLabelAngle, ref imgTextRect);

            m_imgLabelSize.Width += 10;
            m_imgLabelSize.Height += 4;
            // The arrow base uses the padded label size plus another 4 px, so it extends slightly
            // past the label's border.
            SizeFloat arrowBaseSize = m_imgLabelSize;
            arrowBaseSize.Width += 4;
            arrowBaseSize.Height += 4;
            Vector2[] corners = GetRotatedRectangleCorners(arrowBaseSize, m_imgLabelAngle, m_imgLabelPosition);
            // Corners 0 and 3 form the label edge that faces back toward qqgsm under the unturned
            // angle. Together with the point's coordinate they form a filled triangle pointing
            // from the label to the point.
            engine.MakeTriangleDrawData(
                ref m_imgArrowDrawData,
                new PointFloat[]  { 
                                            new PointFloat() { X = corners[0].X, Y = corners[0].Y },
                                            new PointFloat() { X = corners[3].X, Y = corners[3].Y },
                                            new PointFloat() { X = imgPointCoord.X, Y = imgPointCoord.Y} 
                                        },
                        m_Configure.m_ImgBorderColor,
                        true);

            // Uses the same centre and radius as the real circle, but the imaginary line style,
            // and writes into m_imgLineDrawData.
            engine.MakeArcSectorDrawData(circleCenter, 0,
                2 * Math.PI,
                0,
                0,
                circleDiameter / 2,
                m_Configure.m_ImgLineStyle.qqfef,
                m_Configure.m_ImgLineStyle.qqfef,
                m_Configure.m_ImgLineStyle.m_dWidth,
                false, m_Configure.m_ImgLineStyle.m_enumPattern,
                m_Configure.m_ImgLineStyle.m_iPatternScale,
                ref arcPoints,
                ref arcBounds,
                ref m_imgLineDrawData);

            #endregion

            var plotArea = this.qqfed.m_viewSmith.qqfiq;

            BatchTextDrawItem axisLabel = null;
            double labelOffset = 0;
            PointFloat labelPosition = new PointFloat();

            DrawData axisLine;

            // The axis line made here is not drawn and is released at once, so the arc built
            // just above stays the imaginary line.
            axis.eowmn(imgPointValue.buubr, AxisSmith.hwvdz.jdbyo,
                this.m_Configure.m_ImgLineStyle,
                new SharedFont("Arial", 12),
                (DColor)System.Drawing.Color.FromArgb(255, 255, 255, 255),
                plotArea,
                axisRadius, out axisLine, out axisLabel, 
                ref labelOffset, out labelPosition);
            if (axisLine != null)
                axisLine.Dispose();
        }
        
        /// <summary>
        /// Finds the nearest tracked point to the mouse and updates the shared cursor state, result
        /// table, tracking point and indicator. It returns that point's screen coordinate, or NaN
        /// coordinates when no tracked series has a point.
        /// </summary>
        internal override DPoint vqkyg(IRenderingEngine engine, DPoint mousePosition, bool update)
        {
            if (m_cursorManager == null)
                m_cursorManager = new CursorManagerSmith();

            IList<IDataCursor<PointDouble3D>> trackedSeries = new List<IDataCursor<PointDouble3D>>();
            var seriesList = qqfed.ViewSmith.PointLineSeries;
            

            // Runs on m_results before any result rows for this pass are added by
            // AddResultTableValues.
            this.m_results.trwqm();

            // Only series that implement IDataCursor<PointDouble3D> and have cursor tracking on
            // take part in the search.
            foreach (PointLineSeriesSmith series in seriesList)
            {
                IDataCursor<PointDouble3D> cursorSource = series as IDataCursor<PointDouble3D>;
                if (cursorSource != null)
                    if (series.m_bEnableCursorTracking)
                        trackedSeries.Add(cursorSource);
            }

            float nearestDistance = float.MaxValue;
            PointFloat nearestCoord = new PointFloat(float.NaN, float.NaN);

            // Clears the nearest series before searching, so a search that finds nothing leads
            // UpdateSmithAxisIndicator to release the indicator. chsvz is not reset.
            m_cursorManager.chsvk = null;
            PointDouble3D nearestPoint = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            List<IDataCursor<PointDouble3D>> nearestSeries = new List<IDataCursor<PointDouble3D>>();
            nearestSeries.Clear();
            foreach (IDataCursor<PointDouble3D> cursorSource in trackedSeries)
            {
                PointDouble3D dataPoint;
                PointFloat dataCoord;
                float distance;
                dataPoint = cursorSource.GetNearestDataPoint(mousePosition, this, out dataCoord, out distance);

                if (!dataCoord.IsNaN)
                {
                    float pointIndex = float.NaN;

                    // The distance used for comparison is what sdaya gives for the point's screen
                    // coordinate and the mouse position. It replaces the distance that
                    // GetNearestDataPoint returned.
                    distance = MathRoutines.sdaya(dataCoord, mousePosition);
                    if (distance <= nearestDistance)
                    {
                        // On an equal distance, the series joins the nearest set when its point
                        // matches nearestPoint exactly, or within tolerance. nearestPoint itself
                        // is not updated in this case.
                        if (distance == nearestDistance)
                        {
                            if (dataPoint.X == nearestPoint.X && dataPoint.Y == nearestPoint.Y)
                            {
                                nearestSeries.Add(cursorSource);
                                nearestDistance = distance;
                                nearestCoord = dataCoord;
                                m_cursorManager.chsvz.X = dataPoint.X;
                                m_cursorManager.chsvz.Y = dataPoint.Y;
                                if (!float.IsNaN(pointIndex))
                                    m_cursorManager.chsvz.Z = pointIndex;
                                else
                                    m_cursorManager.chsvz.Z = -1;
                                m_cursorManager.chsvz.Tag = dataPoint.Tag;
                                m_cursorManager.chsvk = cursorSource as PointLineSeriesSmith;
                            }
                            else
                            {
                                double diffX = dataPoint.X - nearestPoint.X;
                                double diffY = dataPoint.Y - nearestPoint.Y;

                                if (diffX < 0)
                                    diffX = -diffX;
                                if (diffY < 0)
                                    diffY = -diffY;

                                // Comparing log10 of the differences with -6 accepts only
                                // differences below 1e-6. Diffs of 5e-7 and 2e-7 give about -6.3
                                // and -6.7, which is accepted. A diff of exactly 1e-6 gives -6,
                                // which is rejected. A zero diff gives negative infinity and is
                                // accepted.
                                diffX = Math.Log10(diffX);
                                diffY = Math.Log10(diffY);

                                if (diffX < -6 && diffY < -6)
                                {
                                    nearestSeries.Add(cursorSource);
                                    nearestDistance = distance;
                                    nearestCoord = dataCoord;
                                    m_cursorManager.chsvz.X = dataPoint.X;
                                    m_cursorManager.chsvz.Y = dataPoint.Y;
                                    if (!float.IsNaN(pointIndex))
                                        m_cursorManager.chsvz.Z = pointIndex;
                                    else
                                        m_cursorManager.chsvz.Z = -1;
                                    m_cursorManager.chsvz.Tag = dataPoint.Tag;
                                    m_cursorManager.chsvk = cursorSource as PointLineSeriesSmith;
                                }
                            }
                        }
                        else
                        {
                            // A strictly shorter distance starts a new nearest set that holds only
                            // this series, and records its point.
                            nearestSeries.Clear();
                            nearestCoord = dataCoord;
                            nearestDistance = distance;
                            nearestPoint = dataPoint;
                            nearestSeries.Add(cursorSource);
                            m_cursorManager.chsvz.X = nearestPoint.X;
                            m_cursorManager.chsvz.Y = nearestPoint.Y;
                            if (!float.IsNaN(pointIndex))
                                m_cursorManager.chsvz.Z = pointIndex;
                            else
                                m_cursorManager.chsvz.Z = -1;
                            m_cursorManager.chsvz.Tag = dataPoint.Tag;
                            m_cursorManager.chsvk = cursorSource as PointLineSeriesSmith;
                        }
                    }
                }
            }

            // Each series tied for the nearest point adds its rows to the result table.
            foreach (IDataCursor<PointDouble3D> cursorSource in nearestSeries)
            {
                PointLineSeriesSmith series = cursorSource as PointLineSeriesSmith;
                if (series != null)
                    AddResultTableValues(series);
            }

            // The tracking point and fyfbh run only when a nearest point was found. The indicator
            // update runs either way, so it can clear itself.
            if (!float.IsNaN(nearestCoord.X))
            {
                if (m_bShowTrackingPoint)
                    vqkym(engine, nearestCoord);
                fyfbh(engine, nearestCoord);
            }

            UpdateSmithAxisIndicator(engine, nearestCoord);

            return nearestCoord;
        }

        /// <summary>
        /// Adds two rows per series when the result table is shown and the series has visible
        /// points or lines. "Reflection real" holds X and "Reflection img" holds Y, either absolute
        /// or normalized by AbsToNorm. The values come from the shared cursor state, so every tied
        /// series reports the same numbers.
        /// </summary>
        private void AddResultTableValues(PointLineSeriesSmith series)
        {
            if (series == null)
                return;
            if (!m_bShowResultTable)
                return;

            List<string> values = new List<string>();
            string title = series.Title.Text;
            if (series.PointsVisible || series.LineVisible)
            {

                values.Clear();
                if (qqfed.ViewSmith.m_Axis.ShowAbsoluteValues)
                {
                    values.Add(m_cursorManager.chsvz.X.ToString());
                    fyfau(series, title, "Reflection real", values);
                    values.Clear();
                    values.Add(m_cursorManager.chsvz.Y.ToString());
                    fyfau(series, title, "Reflection img", values);
                }
                else
                {
                    values.Add(qqfed.ViewSmith.m_Axis.AbsToNorm(m_cursorManager.chsvz.X).ToString());
                    fyfau(series, title, "Reflection real", values);
                    values.Clear();
                    values.Add(qqfed.ViewSmith.m_Axis.AbsToNorm(m_cursorManager.chsvz.Y).ToString());
                    fyfau(series, title, "Reflection img", values);
                }
            }
        }
        
        /// <summary>
        /// Straight-line distance between two points; for example, (0,0) and (3,4) give 5.
        /// </summary>
        internal double GetDistance(DPoint first, DPoint second)
        {
            double dx = Math.Abs(first.X - second.X);
            double dy = Math.Abs(first.Y - second.Y);
            return Math.Sqrt(dx * dx + dy * dy);
        }
        /// <summary>
        /// Returns the four corners of a rectangle of the given size, rotated by the angle and
        /// centred on center. The order is top-left, top-right, bottom-right, bottom-left before
        /// rotation. The angle is negated because it is measured y-up while screen Y grows down. A
        /// 20×10 size at angle 0 and centre (100,50) gives (90,45), (110,45), (110,55) and (90,55).
        /// </summary>
        internal Vector2[] GetRotatedRectangleCorners(DSize size, double angleDegrees, DPoint center)
        {
            float width = size.Width;
            float height = size.Height;

            float angleRadians = -(float)(Math.PI / 180.0 * angleDegrees);

            Vector2 translation = new Vector2(center.X, center.Y);

            Vector2[] corners = new Vector2[4];
            corners[0].X = -0.5f * width;
            corners[0].Y = -0.5f * height;
            corners[1].X = 0.5f * width;
            corners[1].Y = -0.5f * height;
            corners[2].X = 0.5f * width;
            corners[2].Y = 0.5f * height;
            corners[3].X = -0.5f * width;
            corners[3].Y = 0.5f * height;

            Matrix r = Matrix.RotationZ(angleRadians) * Matrix.Translation(translation.X, translation.Y, 0);
            // Transforms the array in place: it is both the input and the output.
            Vector2.TransformCoordinate(corners, ref r, corners);
            return corners;
        }

        /// <summary>
        /// The color of a series is its line style color.
        /// </summary>
        internal override DColor vqkyi(ChartNode node)
        {
            return (node as PointLineSeriesSmith).m_lineStyle.qqfef;
        }

        /// <summary>
        /// The title color is also taken from the series.
        /// </summary>
        internal override DColor vqkyj(ChartNode node)
        {
            return (node as PointLineSeriesSmith).m_title.qqfef;
        }
        /// <summary>
        /// Draws from the fields that the last UpdateSmithAxisIndicator filled, after the base
        /// drawing. It needs a nearest series and the indicator flag to be on.
        /// </summary>
        internal override void nrmhc(IRenderingEngine engine)
        {
            base.nrmhc(engine);

            if (m_bShowSmithAxisIndicator && m_cursorManager.chsvk != null)
            {
                // With dynamic color on, the label background is the series color at alpha 100;
                // otherwise the configured background color is used.
                DColor realBackground;
                if (m_Configure.m_bRealLabelDynamicColor)
                    realBackground = ExtensionsClass.xcxbf(System.Drawing.Color.FromArgb(100, (int)m_seriesColor.R, (int)m_seriesColor.G, (int)m_seriesColor.B));
                else
                    realBackground = m_Configure.m_RealLabelBackground;

                DColor imgBackground;
                if (m_Configure.m_bImgLabelDynamicColor)
                    imgBackground = ExtensionsClass.xcxbf(System.Drawing.Color.FromArgb(100, (int)m_seriesColor.R, (int)m_seriesColor.G, (int)m_seriesColor.B));
                else
                    imgBackground = m_Configure.m_ImgLabelBackground;

                // Draw haircrosses
                if (ShowHaircrossLines)
                {

                    if (m_Configure.m_bImgLineVisible)
                        engine.DrawWithDrawData(m_imgLineDrawData);
                    if (m_Configure.m_bRealLineVisible)
                        engine.DrawWithDrawData(m_realLineDrawData);
                }

                if (ShowLabels)
                {
                    if (m_Configure.m_bRealLabelVisible)
                    {
                        // Each label draws a rectangle rotated about its centre, pivot (0.5, 0.5),
                        // with a 2 px border before its text, so the text lies on top. The
                        // imaginary label's arrow is drawn last.
                        engine.DrawRotatedRectBordered(
                    new DPoint() { X = 0.5f, Y = 0.5f },
                    m_realLabelPosition,
                    m_realLabelSize,
                    realBackground,
                    realBackground,
                    Direction.Center,
                    m_realLabelAngle,
                    BorderType.Rectangle,
                    2,
                    m_Configure.m_RealBorderColor,
                    m_Configure.m_RealBorderColor);

                        engine.DrawRotatedString(m_realLabelText);
                    }

                    if (m_Configure.m_bImgLabelVisible)
                    {
                        engine.DrawRotatedRectBordered(
                         new DPoint() { X = 0.5f, Y = 0.5f },
                         m_imgLabelPosition,
                         m_imgLabelSize,
                         imgBackground,
                         imgBackground,
                         Direction.Center,
                         m_imgLabelAngle,
                         BorderType.Rectangle,
                         2,
                         m_Configure.m_ImgBorderColor,
                         m_Configure.m_ImgBorderColor);

                        engine.DrawRotatedString(m_imgLabelText);
                        engine.DrawWithDrawData(m_imgArrowDrawData);
                    }
                }
            }
        }

        /// <summary>
        /// Dispose managed resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only disposing releases the draw data, but the fields are nulled in both cases
            // before the base class disposes.
            if (disposing)
            {
                if (m_axisDrawData != null)
                    m_axisDrawData.Dispose();
                if (m_imgArrowDrawData != null)
                    m_imgArrowDrawData.Dispose();
                if (m_imgLineDrawData != null)
                    m_imgLineDrawData.Dispose();
                if (m_realLineDrawData != null)
                    m_realLineDrawData.Dispose();
            }

            m_axisDrawData = null;
            m_imgArrowDrawData = null;
            m_imgLineDrawData = null;
            m_realLineDrawData = null;

            base.Dispose(disposing);

        }

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Returns the last stored point: X is the real part and Y the imaginary part, as in the
        /// result table rows, followed by Z and Tag.
        /// </summary>
        public PointDouble3D GetImgAndReal()
        {
            return new PointDouble3D(m_cursorManager.chsvz.X, m_cursorManager.chsvz.Y, m_cursorManager.chsvz.Z, m_cursorManager.chsvz.Tag);
        }

        [Description("Shows or hides the polar axis indicator.")]
        public bool ShowSmithAxisIndicator
        {
            get { return m_bShowSmithAxisIndicator; }
            // Raises the change notification through xvryd only when pmbvf returns true for the
            // new value.
            set { if (pmbvf<bool>(ref m_bShowSmithAxisIndicator, value)) xvryd(this, this, 0, ""); }
        }


        [Description("Polar configurations")]
        public ConfigureSmith Configure
        {
            get { return m_Configure; }
            // Notifies through xvryd on every assignment, even when the same object is set again.
            set { m_Configure = value; xvryd(this, this, 0, ""); }
        }

        [Description("Tracking point style.")]
        public PointShapeStyle TrackingPointStyle
        {
            get { return m_trackingPointStyle; }
            // Passes the style to fyfap and then always notifies through xvryd.
            set { fyfap(value); xvryd(this, this, 0, ""); }
        }
    }
}
