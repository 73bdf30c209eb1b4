/*
 * Implements a Smith-chart data cursor. It finds the point-line series point nearest the mouse and
 * builds real and imaginary indicator circles and rotated value labels for that point. TrackPoint
 * scans the tracked series and keeps the closest hit by squared screen distance in
 * UnionNearestRes. It then reports result-table rows and calls Format. Format derives colours,
 * label text, positions, angles and draw data from that hit and the series' AxisSmith, and caches
 * them in fields that Draw later renders according to Configure. Dependency-property callbacks
 * copy values into the backing fields that this rendering code reads, and FreeDrawData and Dispose
 * release the cached draw data.
 */
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Extensions;
using Arction.Wpf.ChartingMVVM.SeriesSmith;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Views;
using SharpDX;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Arction.Wpf.ChartingMVVM.DataCursor
{
    /// <summary>
    /// DataCursorSmith is a lightweight data point cursor. It shows information about the data point closest to the mouse cursor.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Serializable]
    [Description("DataCursor shows information about the closest data value to the mouse cursor.")]
    public class DataCursorSmith : DataCursor
    {
        /// <summary>
        /// Holds the winning series and its data point from the latest TrackPoint pass. Format and
        /// Draw read it, and Series is null when no point was found.
        /// </summary>
        [NonSerialized()]
        internal NearestPointResult
            UnionNearestRes;

        /// <summary>
        /// Packs the current nearest point's X, Y, Z and Tag into a new PointDouble3D, so callers
        /// get a snapshot rather than the shared result object.
        /// </summary>
        public PointDouble3D GetImgAndReal()
        {
            return new PointDouble3D(UnionNearestRes.Nearest.X, UnionNearestRes.Nearest.Y, UnionNearestRes.Nearest.Z, UnionNearestRes.Nearest.Tag);
        }

        internal SharedFont GetFont()
        {
            // Family and size come from the resolved label font, while bold and italic come from
            // the unresolved m_labelFont.
            return new SharedFont( this.m_resolvedLabelFont.Family,this.m_resolvedLabelFont.Size, this.m_labelFont.Bold, this.m_labelFont.Italic);
        }
        #region Constructors


        /// <summary>
        /// Constructor
        /// </summary>
        public DataCursorSmith() : this(null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">ChartNode that owns this data cursor</param>
        public DataCursorSmith(IChartNode owner) : base(owner)
        {
            InitValues();
        }

        // init values
        void InitValues()
        {
            // The fields must be set before InitDependencyProperties runs, because that method
            // pushes these field values into the dependency properties.
            UnionNearestRes = new NearestPointResult();
            // Starts as true even though the property's registered default is false, so a new
            // cursor shows the Smith axis indicator.
            m_bShowSmithAxisIndicator = true;

            m_Configure = new ConfigureSmith(this);

            // The result table is off by default for this cursor type; ReportPointResults adds
            // rows only when it is on.
            m_bShowResultTable  = false;

            InitDependencyProperties();
        }
        #endregion

        #region Callback
        internal override bool CallBack(IChartNodeInt callback)
        {
            // Each child reports whether it changed, and the flags are OR-ed so that any single
            // change makes the whole node need an update.
            bool bNeedToUpdate = base.CallBack(callback);
            if (this.m_results != null)
                bNeedToUpdate |= m_results.CallBack(this);

            if (this.m_Configure != null)
            {
                bNeedToUpdate |= m_Configure.CallBack(this);
            }
            if (this.m_trackingPointStyle != null)
            {
                bNeedToUpdate |= m_trackingPointStyle.CallBack(this);
            }

            return bNeedToUpdate;
        }
        #endregion

        #region Dependency properties

        /// <summary>ShowPolarAxisIndicator. This is a dependency property.</summary>        
        [Description("ShowPolarAxisIndicator. This is a dependency property.")]
        public bool ShowSmithAxisIndicator
        {
            // Reads the dependency property; the rendering code instead reads
            // m_bShowSmithAxisIndicator, which the change callback below keeps in step.
            get { return (bool)GetValue(ShowSmithAxisIndicatorProperty); }
            set { SetValue(ShowSmithAxisIndicatorProperty, value); }
        }

        /// <summary>
        /// When the value changes, the callback copies it into the backing field and requests an
        /// asynchronous render only if CreateInstanceOf reports that the field actually changed.
        /// </summary>
        public static readonly DependencyProperty ShowSmithAxisIndicatorProperty = ChartNode.Init<bool, DataCursorSmith>
           ("ShowSmithAxisIndicator", false, (owner, e) =>
           {
               var x = (DataCursorSmith)owner;

               bool bNeedUpdate = ChartNode.CreateInstanceOf<bool>
                   (ref x.m_bShowSmithAxisIndicator, (bool)e.NewValue);

               if (bNeedUpdate)
               {
                   // render
                   x.AsynchRender(RenderSource.PropertyChanged, null);
               }
           }, null, null);

        // Called by initialize method.
        void InitDependencyProperties()
        {
            // SetCurrentValue sets the value without replacing any binding, so values set by a
            // user later still take over from these initial ones.
            this.SetCurrentValue(ShowSmithAxisIndicatorProperty, m_bShowSmithAxisIndicator);
            

            this.SetCurrentValue(DataCursor.ShowResultTableProperty, m_bShowResultTable);
            this.SetCurrentValue(ConfigureProperty, m_Configure);
            this.SetCurrentValue(TrackingPointStyleProperty, m_trackingPointStyle);
        }


        /// <summary>Configure. This is a dependency property.</summary>        
        [Description("Configure. This is a dependency property.")]
        public ConfigureSmith Configure
        {
            get { return (ConfigureSmith)GetValue(ConfigureProperty); }
            set { SetValue(ConfigureProperty, value); }
        }

        public static readonly DependencyProperty ConfigureProperty = ChartNode.Init<ConfigureSmith, DataCursorSmith>
           ("Configure", null, (owner, e) =>
           {
               var instance = (DataCursorSmith)owner;

               // check if value is different
               if (e.NewValue != e.OldValue)
               {
                   // Format and Draw use m_Configure, not the property getter, so this assignment
                   // is what makes the new settings take effect.
                   instance.m_Configure = (ConfigureSmith)e.NewValue;


                   // render
                   instance.AsynchRender(RenderSource.PropertyChanged, null);
               }

           }, null, null);

        /// <summary>Gets and sets tracking point style. This is a dependency property.</summary>        
        [Description("Gets and sets tracking point style. This is a dependency property.")]
        public PointShapeStyle TrackingPointStyle
        {
            get { return (PointShapeStyle)GetValue(TrackingPointStyleProperty); }
            set { SetValue(TrackingPointStyleProperty, value); }
        }

        public static readonly DependencyProperty TrackingPointStyleProperty = ChartNode.Init<PointShapeStyle, DataCursorSmith>
           ("TrackingPointStyle", null, (owner, e) =>
           {
               // Uses the shared base-class handling so that all cursor types treat tracking point
               // style changes the same way.
               DataCursor.TrackingPointStyleInit(owner, e);
           }, null, null);


        #endregion

        #region Memory allocation related tasks

        internal override void FreeResources(bool disposing)
        {
            // Only managed owned objects are released, and only on an explicit dispose; both
            // references are then set to null so later calls skip them.
            if (disposing)
            {
                if (this.UnionNearestRes != null)
                    this.UnionNearestRes.Dispose();
                

                if (this.m_Configure != null)
                    this.m_Configure.Dispose();
              

                // members
                m_Configure = null;
                UnionNearestRes = null;
            }
        }

        /// <summary>
        /// Only a full draw-data release drops the four Smith indicator draw items; other
        /// localities leave them cached for the next Draw.
        /// </summary>
        internal override void FreeDrawData(DrawDataLocalityDispose locality)
        {
            base.FreeDrawData(locality);
            if (locality == DrawDataLocalityDispose.DisposingAllDrawData)
            {
                ExtensionsClass.DisposeDrawData(m_dDgi1);
                ExtensionsClass.DisposeDrawData(m_diam_AxieLines);
                ExtensionsClass.DisposeDrawData(m_ImiginaryDiam_Line);
                ExtensionsClass.DisposeDrawData(m_RealDiam_Line);
                m_dDgi1 = null;
                m_diam_AxieLines = null;
                m_ImiginaryDiam_Line = null;
                m_RealDiam_Line = null;
            }
        }
        #endregion

        #region Remodeling
        internal void Format(
          IRenderingEngine engine,
         PointFloat mouse
       )
        {
            // With the indicator off, no hit, or no configuration, all cached indicator draw data
            // is released so Draw has nothing left from an earlier point.
            if (!m_bShowSmithAxisIndicator || this.UnionNearestRes.Series == null || m_Configure == null)
            {
                ExtensionsClass.DisposeDrawData(m_dDgi1);
                ExtensionsClass.DisposeDrawData(m_diam_AxieLines);
                ExtensionsClass.DisposeDrawData(m_ImiginaryDiam_Line);
                ExtensionsClass.DisposeDrawData(m_RealDiam_Line);
                m_dDgi1 = null;
                m_diam_AxieLines = null;
                m_ImiginaryDiam_Line = null;
                m_RealDiam_Line = null;
                return;
            }

            AxisSmith axisSmith;

            double dPointSize;
            double dRealValue;
            double dImgValue;

            RectangleRD rdVertical;
            
            PointSmith ptTopVertValue;
            PointFloat pfTopVert;
          
            double dWidth;
            PointFloat pfBottomLineTranslate;
            PointFloat[] diamLinePoints;
            
            PointSmith ptBottomVertValue;

            PointSmith ptBottomLabelValue;
            SharpDX.Vector2[] corners;
            RectangleRD rdHorizontal;
            BatchTextDrawItem staticLabelimg;
            double dRotationAngleimg = 0;
            PointFloat pfTopLabelPosition;

            // Picks the pointer colour from the series colour style. Amplitude palettes use
            // Nearest.Y, angle palettes use Nearest.X, and value palettes use Nearest.Z. Any other
            // style keeps the colour from the previous call.
            if (UnionNearestRes.Series.ColorStyle == PolarColorStyle.PalettedByAmplitude)
            {
                this.UnionNearestRes.Series.ValueRangePalette.GetColorByValue(this.UnionNearestRes.Nearest.Y, out var myObjectValue);
                m_colorAxePointer = (ColorRD)myObjectValue;


            }

            else if(this.UnionNearestRes.Series.ColorStyle == PolarColorStyle.Single)
            {
                m_colorAxePointer = this.UnionNearestRes.Series.LineStyle.Color.RenderingColor();
            }

            else if(this.UnionNearestRes.Series.ColorStyle == PolarColorStyle.PalettedByAngle)
            {
                this.UnionNearestRes.Series.ValueRangePalette.GetColorByValue(this.UnionNearestRes.Nearest.X, out var myObjectValue);
                m_colorAxePointer = (ColorRD)myObjectValue;

            }


            else if (this.UnionNearestRes.Series.ColorStyle == PolarColorStyle.PalettedByValue)
            {
                this.UnionNearestRes.Series.ValueRangePalette.GetColorByValue(this.UnionNearestRes.Nearest.Z, out var myObjectValue);
                m_colorAxePointer = (ColorRD)myObjectValue;
            }



            axisSmith = (this.UnionNearestRes.Series as SeriesBaseSmith).m_axis;
            // Half of the axis diameter radius value is used below as the offset from the centre
            // to the right edge point.
            dPointSize =  ((this.UnionNearestRes.Series as SeriesBaseSmith).m_axis.m_dRadiusDiam / 2);

            // A Z of -1 marks a result without a point index, so X and Y are used directly.
            // Otherwise Z is taken as an index into the series' Points to get the stored real and
            // imaginary parts.
            if (this.UnionNearestRes.Nearest.Z == -1)
            {
                dRealValue = this.UnionNearestRes.Nearest.X;
                dImgValue = this.UnionNearestRes.Nearest.Y;
            }
            else
            {
                var pointIndex = (int)this.UnionNearestRes.Nearest.Z;
                dRealValue = (this.UnionNearestRes.Series as PointLineSeriesSmith).Points[pointIndex].m_Real;
                dImgValue = (this.UnionNearestRes.Series as PointLineSeriesSmith).Points[pointIndex].m_Img;
            }

            string sLabelText = "";
            // The "g9" format gives at most nine significant digits, so 0.1234567891 prints as
            // 0.123456789. In normalised mode the value first goes through AbsToNorm.
            if (this.m_chartHost.ViewSmith.m_Axis.ShowAbsoluteValues)
            {
                sLabelText = dRealValue.ToString("g9");
            }
            else
            {
                var normalValue = this.m_chartHost.ViewSmith.m_Axis.AbsToNorm(dRealValue);

                sLabelText = normalValue.ToString("g9");
            }
            
            // The measured text size becomes the label box size, and the box is enlarged below by
            // 10 in width and 4 in height as padding.
            rdVertical = m_chartHost.GetRealOrImgaginaryTextRectangle(sLabelText, GetFont());
            m_value = rdVertical.Size;
            // Maps the value (real, 0) to screen space, which places the real label on the
            // horizontal real axis. If the mapping gives NaN, the method stops and the earlier
            // cached items are kept.
            m_dPtRealLabelPosition = ExtensionsClass.ToPointFloat(axisSmith.ValueToCoord(new PointSmith(dRealValue, 0, null), false));
            if (m_dPtRealLabelPosition.IsNaN)
                return;
            // Gets the chart value at the axis centre; its real part is used as the second
            // coordinate of the anchor point computed below.
            ptTopVertValue = (this.UnionNearestRes.Series as SeriesBaseSmith).m_axis.CoordToValue(new PointFloat(){X = axisSmith.m_center.X, Y = axisSmith.m_center.Y}, false);
            axisSmith.m_bDiamAxisLineVisible = true;
            m_value.Width = m_value.Width + 10;
            m_value.Height = m_value.Height + 4;
            // The real label is drawn vertically, turned one way or the other depending on whether
            // the axis is reversed.
            m_dDegree = (axisSmith.m_bReversed ? 270 : 90); 
            lbl_real = new BatchTextDrawItem(this, null, sLabelText, m_dPtRealLabelPosition, GetFont(), (this.m_Configure.m_bRealLabelDynamicColor ? m_colorAxePointer : this.m_Configure.m_RealLabelForeground), Alignment.Middle, Alignment.Middle, m_dDegree, ref rdVertical);
            //Diam Line Start
            pfTopVert = ExtensionsClass.ToPointFloat(axisSmith.ValueToCoord(new PointSmith(dRealValue, ptTopVertValue.RealPart, null), false));
            // Takes the point half a diameter radius to the right of the centre as the fixed end;
            // the indicator circle passes between it and the real-value point.
            pfBottomLineTranslate = new PointFloat() {X = (float)(axisSmith.m_center.X + axisSmith.m_dRadiusDiam / 2), Y = axisSmith.m_center.Y};
            // The straight-line distance between the two points is used as the circle's diameter,
            // so dWidth/2 below is its radius.
            dWidth = MeasureLength(pfTopVert, pfBottomLineTranslate);
            diamLinePoints = null;
            rdVertical = new RectangleRD();
            ptBottomLabelValue = axisSmith.CoordToValue(new PointFloat(){X = pfTopVert.X, Y = axisSmith.m_center.X - (axisSmith.m_center.X - pfTopVert.X)}, false);
            ExtensionsClass.ToPointFloat(axisSmith.ValueToCoord(ptBottomLabelValue, false));
            // The circle centre X is midway between the real label X and the fixed end X, for
            // example 200 and 300 give 250, and it sits on the centre's Y.
            pfTopLabelPosition = new PointFloat((float)(m_dPtRealLabelPosition.X - (m_dPtRealLabelPosition.X - pfBottomLineTranslate.X) / 2f), axisSmith.m_center.Y);
            // Builds a full circle (0 to 2π) with the real line style into m_RealDiam_Line; Draw
            // shows it when haircross lines and the real line are enabled.
            engine.MakeArcSectorDrawData(
                pfTopLabelPosition, 
                  0, 
                Math.PI * 2, 
                0, 
                0, 
                dWidth/2, m_Configure.m_RealLineStyle.m_color, m_Configure.m_RealLineStyle.m_color, m_Configure.m_RealLineStyle.m_dWidth, false, 
                 m_Configure.m_RealLineStyle.m_enumPattern, 
                m_Configure.m_RealLineStyle.m_iPatternScale, 
                ref diamLinePoints, 
                ref rdVertical, 
                ref m_RealDiam_Line);
            //Diam Line End

            ptBottomVertValue = new PointSmith(axisSmith.CoordToValue(new PointFloat((float)(axisSmith.m_center.X + dPointSize + 400 + m_value_img.Width / 2f), axisSmith.m_center.Y), false).RealPart, dImgValue, null);
            m_dPtImaginaryLabelPosition = ExtensionsClass.ToPointFloat(axisSmith.ValueToCoord(ptBottomVertValue, false));
            // Keeps the unshifted screen point as the tip of the pointer triangle, while the label
            // position copy is moved outward below.
            pfTopVert = ExtensionsClass.ToPointFloat(axisSmith.ValueToCoord(ptBottomVertValue, false));
            new PointPolar(0, dRealValue, null);
            
            string imgValue = "";
            if (this.m_chartHost.ViewSmith.m_Axis.ShowAbsoluteValues)
            {
                imgValue = dImgValue.ToString("g9");
            }
            else
            {
                var normValue = this.m_chartHost.ViewSmith.m_Axis.AbsToNorm(dImgValue);

                imgValue = normValue.ToString("g9");
            }
            
            // Measures the imaginary label text with the same font so the box size matches what
            // DrawRotatedString will render.
            rdHorizontal = m_chartHost.GetRealOrImgaginaryTextRectangle(imgValue, GetFont());
            m_value_img = rdHorizontal.Size;
            ptBottomVertValue.ApplyReferenceValue(this.m_chartHost.ViewSmith.m_Axis.m_dRefValue);
            // Y is negated because screen Y grows downward, which gives a usual counter-clockwise
            // angle in degrees within -180 to 180. A point straight above the centre gives 90.
            m_dDegreeimg = Extensions.Extensions.RadToDeg(Math.Atan2(-1.0f * (m_dPtImaginaryLabelPosition.Y - axisSmith.m_center.Y), m_dPtImaginaryLabelPosition.X - axisSmith.m_center.X));
            
            // Pushes the label outward along that angle by 40 plus half the text width, so the
            // text clears the anchor point.
            var topTextOffset = 40.0f + rdHorizontal.Size.Width / 2f;
            m_dPtImaginaryLabelPosition.X = m_dPtImaginaryLabelPosition.X +(float)(topTextOffset * Math.Cos(Extensions.Extensions.DegToRad(m_dDegreeimg)));
            m_dPtImaginaryLabelPosition.Y = m_dPtImaginaryLabelPosition.Y -(float)(topTextOffset * Math.Sin(Extensions.Extensions.DegToRad(m_dDegreeimg)));

            // Angles in the left half-plane are turned by 180 so the text does not read upside
            // down; for example 135 becomes -45, while 45 stays 45.
            lbl_imaginary = new BatchTextDrawItem(this, null, imgValue, m_dPtImaginaryLabelPosition, GetFont(), (this.m_Configure.m_bImgLabelDynamicColor ? m_colorAxePointer: this.m_Configure.m_ImgLabelForeground), Alignment.Middle, Alignment.Middle,
                m_dDegreeimg <= 180 && m_dDegreeimg >= 90 || m_dDegreeimg >= -180 && m_dDegreeimg <= -90 ? m_dDegreeimg - 180 : m_dDegreeimg, ref rdHorizontal);
            m_value_img.Width += 10;
            m_value_img.Height += 4;
            var dimensions = m_value_img;
            // The triangle is based on a box 4 larger than the drawn label box, so the pointer
            // base sits slightly outside the label border.
            dimensions.Width += 4f;
            dimensions.Height += 4f;
            corners = GetCornerPoints(dimensions, m_dDegreeimg, m_dPtImaginaryLabelPosition);

            // Builds a filled triangle from two corners on one short side of the rotated label box
            // to the anchor point, forming the pointer from the label to the circle.
            engine.MakeTriangleDrawData(ref m_diam_AxieLines, new PointFloat[3]
            {
                new PointFloat(){X = corners[0].X, Y = corners[0].Y},
                new PointFloat(){X = corners[3].X, Y = corners[3].Y},
                new PointFloat(){X = pfTopVert.X, Y = pfTopVert.Y}
            }, m_Configure.m_ImgBorderColor, true);
            
            // Uses the same centre and radius as the real circle but the imaginary line style; the
            // ref outputs are reused as scratch buffers.
            engine.MakeArcSectorDrawData(
                pfTopLabelPosition,
                0,
                Math.PI * 2,
                0,
                0,
                dWidth/2, m_Configure.m_ImgLineStyle.m_color, m_Configure.m_ImgLineStyle.m_color, m_Configure.m_ImgLineStyle.m_dWidth, false,
                m_Configure.m_ImgLineStyle.m_enumPattern,
                m_Configure.m_ImgLineStyle.m_iPatternScale,
                ref diamLinePoints,
                ref rdVertical,
                ref m_ImiginaryDiam_Line);
            RectangleRD labelArea = this.m_chartHost.m_viewSmith.m_labelAreaRect;
            axisSmith.MakeDiamLabelDrawData(
                ptBottomVertValue.RealPart,
                AxisSmith.AngleUnit.Rad,
                this.m_Configure.m_ImgLineStyle,
                new SharedFont(StringTable.Get(82374), 12f),
                (ColorRD)System.Windows.Media.Color.FromArgb(255, 255, 255, 255),
                labelArea,
                dPointSize,
                out DrawData diamLabelLine,
                out staticLabelimg,
                ref dRotationAngleimg,
                out pfBottomLineTranslate);
            // diamLabelLine is created only inside this method and is disposed here, so it is
            // never kept in a field.
            ExtensionsClass.DisposeDrawData(diamLabelLine);
        }
        #region Measure
        /// <summary>
        /// Euclidean distance between the two screen points; for example (0,0) and (3,4) give 5.
        /// </summary>
        internal double MeasureLength(PointFloat one, PointFloat two)
        {
            double X = Math.Abs(one.X - two.X);
            double Y = Math.Abs(one.Y - two.Y);
            return Math.Sqrt(X * X + Y * Y);
        }

        /// <summary>
        /// Returns the four corners of a w by h box centred on position and rotated by the given
        /// angle in degrees. The corners run top-left, top-right, bottom-right, bottom-left before
        /// rotation.
        /// </summary>
        internal SharpDX.Vector2[] GetCornerPoints(SizeFloat rectangle, double rotation, PointFloat position)
        {
            var w = rectangle.Width;
            var h = rectangle.Height;
            // The angle is negated because positive rotation here is counter-clockwise on a screen
            // whose Y axis points down.
            var angle = -(float) (Math.PI / 180 * rotation);
            var p = new Vector2(position.X, position.Y);
            var corners = new Vector2[4] {
                new Vector2() {X = -0.5f * w, Y = -0.5f * h},
                new Vector2() {X = +0.5f * w, Y = -0.5f * h},
                new Vector2() {X = +0.5f * w, Y = +0.5f * h},
                new Vector2() {X = -0.5f * w, Y = +0.5f * h}
            };
            // With SharpDX's row-vector order, the corners are rotated about the origin first and
            // then moved to position. For example, 20 by 10 at (100,50) with no rotation gives
            // (90,45), (110,45), (110,55), (90,55).
            var mtx =
                SharpDX.Matrix.RotationZ(angle) *
                SharpDX.Matrix.Translation(p.X, p.Y, 0);
            // The transform is done in place, overwriting the local corner array before it is
            // returned.
            Vector2.TransformCoordinate(corners, ref mtx, corners);
            return corners;
        }
        #endregion Measure
        #endregion

        #region Results

        internal override PointFloat TrackPoint(
            IRenderingEngine engine,
            PointFloat Mouse,
            bool bForce
            )
        {
            // Recreates the result holder if FreeResources has set it to null, so tracking can run
            // again after resources were freed.
            if (this.UnionNearestRes == null)
                this.UnionNearestRes = new NearestPointResult();


            IList<IDataCursor<PointDouble3D>> seriesDataCursor = new List<IDataCursor<PointDouble3D>>();

            var seriesCollection = m_chartHost.ViewSmith.PointLineSeries;

            // Result rows are rebuilt on every pass, so only the series at the current nearest
            // point are listed.
            m_results.Clear();
            foreach (PointLineSeriesSmith series in seriesCollection)
            {
                IDataCursor<PointDouble3D> dataCursor = series;


                // Only series that have cursor tracking enabled take part in the nearest-point
                // search.
                if (dataCursor != null && series.m_bEnableCursorTracking)
                {
                    seriesDataCursor.Add(dataCursor);
                }

            }
            // distanceMin starts at float.MaxValue so the first valid hit always wins, and the NaN
            // coordinate marks "nothing found" for the caller and for the checks below.
            float distanceMin = float.MaxValue;
            var nearestPointCoordinate = new PointFloat(float.NaN, float.NaN);
           
            // Clearing the series lets Format and Draw hide the indicator when no series gives a
            // usable point.
            this.UnionNearestRes.Series = null;
            var dataPoint = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            var closestSeriesDataCusor = new List<IDataCursor<PointDouble3D>>();
            closestSeriesDataCusor.Clear();




            foreach (var dataCursor in seriesDataCursor)
            {

                float tempDistance;

                var nearestPoint = dataCursor.GetNearestDataPoint(Mouse, this,out var pfPoint, out tempDistance);
                if (pfPoint.IsNaN)
                    continue;
                var tag = float.NaN;
                // The distance from GetNearestDataPoint is replaced by the squared screen
                // distance, so all series are compared on the same measure without a square root.
                tempDistance = MathRoutines.DistanceSquared(pfPoint, Mouse);

                // Skips farther hits; a NaN distance also fails this test and is skipped.
                if (!(tempDistance <= distanceMin))
                {
                    continue;
                }


                // An equal distance counts as a shared hit only when the data point is the same or
                // both coordinate differences are below 1e-6. The stored dataPoint is not replaced
                // in that case.
                if (tempDistance == distanceMin)
                {
                    if (nearestPoint.X == dataPoint.X && nearestPoint.Y == dataPoint.Y)
                    {
                        closestSeriesDataCusor.Add(dataCursor);
                        distanceMin = tempDistance;
                        nearestPointCoordinate = pfPoint;
                        this.UnionNearestRes.Nearest.X = nearestPoint.X;
                        this.UnionNearestRes.Nearest.Y = nearestPoint.Y;
                        if (!float.IsNaN(tag))
                        {
                            this.UnionNearestRes.Nearest.Z = tag;
                        }
                        else
                        {
                            this.UnionNearestRes.Nearest.Z = -1;
                        }

                        this.UnionNearestRes.Nearest.Tag = nearestPoint.Tag;
                        this.UnionNearestRes.Series = dataCursor as PointLineSeriesSmith;
                    }
                    else
                    {

                        var tempX = nearestPoint.X - dataPoint.X;
                        var tempY = nearestPoint.Y - dataPoint.Y;

                        if (tempX < 0)
                            tempX = -tempX;
                        if (tempY < 0)
                            tempY = -tempY;
                        // The log10 test means a difference of 5e-7 (log about -6.3) passes and
                        // 2e-6 fails; an exact zero gives negative infinity, which also passes.
                        tempX = Math.Log10(tempX);
                        tempY = Math.Log10(tempY);

                        if (tempX < -6 && tempY < -6)
                        {
                            closestSeriesDataCusor.Add(dataCursor);
                            distanceMin = tempDistance;
                            nearestPointCoordinate = pfPoint;
                            this.UnionNearestRes.Nearest.X = nearestPoint.X;
                            this.UnionNearestRes.Nearest.Y = nearestPoint.Y;
                            if (!float.IsNaN(tag))
                            {
                                this.UnionNearestRes.Nearest.Z = tag;
                            }
                            else
                            {
                                this.UnionNearestRes.Nearest.Z = -1;
                            }

                            this.UnionNearestRes.Nearest.Tag = nearestPoint.Tag;
                            this.UnionNearestRes.Series = dataCursor as PointLineSeriesSmith;
                        }
                    }

                }
                else
                {

                    // A strictly closer hit starts a new set, so earlier ties are dropped and this
                    // series becomes both the result and the reference data point.
                    closestSeriesDataCusor.Clear();
                    nearestPointCoordinate = pfPoint;
                    distanceMin = tempDistance;
                    dataPoint = nearestPoint;
                    closestSeriesDataCusor.Add(dataCursor);
                    this.UnionNearestRes.Nearest.X = dataPoint.X;
                    this.UnionNearestRes.Nearest.Y = dataPoint.Y;
                    // tag is still NaN here, so Z is set to -1 and Format reads the real and
                    // imaginary values straight from X and Y.
                    if (!float.IsNaN(tag))
                    {
                        this.UnionNearestRes.Nearest.Z = tag;
                    }
                    else
                    {
                        this.UnionNearestRes.Nearest.Z = -1;
                    }
                    this.UnionNearestRes.Nearest.Tag = nearestPoint.Tag;
                    this.UnionNearestRes.Series = dataCursor as PointLineSeriesSmith;
                }
            }
            // Every series that shares the nearest point gets result-table rows, not only the one
            // stored in UnionNearestRes.
            foreach (var dataCursor in closestSeriesDataCusor)
            {


                var series = dataCursor as PointLineSeriesSmith;
                if (series != null)
                {
                    ReportPointResults(series);
                }
            }

            // The tracking marker and axis markings are drawn only when a hit exists, but Format
            // is still called so it can clear stale indicator data.
            if (!float.IsNaN(nearestPointCoordinate.X))
            {
                if (m_bShowTrackingPoint)
                {
                    this.DrawTrackingPointDiamond(engine, nearestPointCoordinate);
                }
                this.DrawPointMarkingAxes(engine, nearestPointCoordinate);
            }

            this.Format(engine, nearestPointCoordinate);
            return nearestPointCoordinate;
        }

        void ReportPointResults(PointLineSeriesSmith point)
        {
            if (point == null)
                return;

            // Adds two rows per series, one for Nearest.X and one for Nearest.Y. Both values use
            // the same absolute or AbsToNorm mode as the axis labels.
            if (m_bShowResultTable)
            {
                // Get data cursor series name.
                var tValues = new List<string>();
                var formattedTitle = point.Title.Text;
                // Series with neither points nor line visible get no rows, even if they were among
                // the closest.
                if (point.PointsVisible || point.LineVisible)
                {
                    
                    
                    tValues.Clear();
                    if (this.m_chartHost.ViewSmith.m_Axis.ShowAbsoluteValues)
                    {
                        tValues.Add(this.UnionNearestRes.Nearest.X.ToString());
                        this.AddResultValues(point, formattedTitle, StringTable.Get(82377), tValues);
                        tValues.Clear();
                        tValues.Add(this.UnionNearestRes.Nearest.Y.ToString());
                        this.AddResultValues(point, formattedTitle, StringTable.Get(82399), tValues);
                        
                    }

                    else
                    {
                        tValues.Add(this.m_chartHost.ViewSmith.m_Axis.AbsToNorm(this.UnionNearestRes.Nearest.X).ToString());
                        this.AddResultValues(point, formattedTitle, StringTable.Get(82377), tValues);


                        tValues.Clear();
                        tValues.Add(this.m_chartHost.ViewSmith.m_Axis.AbsToNorm(this.UnionNearestRes.Nearest.Y).ToString());
                        this.AddResultValues(point, formattedTitle, StringTable.Get(82399), tValues);
                    }
                }
            }
        }
        #endregion

        #region Rendering and images

        #region Color settiing
        internal override ColorRD GetColorPointLineMarker(ChartNode node)
        {
            // The marker takes its colour from the series line style and the label from the series
            // title colour; both assume the node is a PointLineSeriesSmith.
            return (node as PointLineSeriesSmith).m_lineStyle.m_color;
        }

        internal override ColorRD GetColorPointLineLabel(ChartNode node)
        {
            return (node as PointLineSeriesSmith).m_title.m_color;
        }
        #endregion Color settiing

        #region Drawing
        internal override void Draw(IRenderingEngine engine)
        {
            base.Draw(engine);

            // Draw only shows what Format last cached, so it needs the indicator flag and a
            // current hit before using any of the cached items.
            if (this.m_bShowSmithAxisIndicator && this.UnionNearestRes.Series != null)
            {

                ColorRD backColor_Label_national;

                if (m_Configure.m_bRealLabelDynamicColor)
                {
                    // A dynamic label background reuses the pointer colour at alpha 100 of 255,
                    // making it semi-transparent behind the label text.
                    backColor_Label_national = System.Windows.Media.Color.FromArgb(100, m_colorAxePointer.R, m_colorAxePointer.G, m_colorAxePointer.B).RenderingColor();
                }
                else
                {
                    backColor_Label_national = m_Configure.m_RealLabelBackground;
                }


                ColorRD backColor_Label_zone;

                if (m_Configure.m_bImgLabelDynamicColor)
                {
                    backColor_Label_zone = System.Windows.Media.Color.FromArgb(100, m_colorAxePointer.R, m_colorAxePointer.G, m_colorAxePointer.B).RenderingColor();
                }
                else
                {
                    backColor_Label_zone = m_Configure.m_ImgLabelBackground;
                }

                // The circles are drawn before the labels so the labels appear on top of them.
                if (this.ShowHaircrossLines)
                {

                    if (m_Configure.m_bImgLineVisible)
                    {
                        engine.DrawWithDrawData(m_ImiginaryDiam_Line);
                    }

                    if (m_Configure.m_bRealLineVisible)
                    {
                        engine.DrawWithDrawData(m_RealDiam_Line);
                    }



                }
                if (this.ShowLabels)
                {

                    if (m_Configure.m_bRealLabelVisible)
                    {
                        // The box is rotated about its centre (0.5, 0.5) by the same angle and at
                        // the same position as the text, so the text sits inside its box.
                        engine.DrawRotatedRectBordered(new PointFloat() {X = 0.5f, Y = 0.5f},
                            m_dPtRealLabelPosition,
                            m_value, backColor_Label_national, backColor_Label_national,
                            Direction.UpAndCenter, m_dDegree, BorderType.Rectangular, 2,
                            m_Configure.m_RealBorderColor, m_Configure.m_RealBorderColor);
                        engine.DrawRotatedString(lbl_real);
                    }



                    if (m_Configure.m_bImgLabelVisible)
                    {
                        engine.DrawRotatedRectBordered(new PointFloat() {X = 0.5f, Y = 0.5f},
                            m_dPtImaginaryLabelPosition,
                            m_value_img, backColor_Label_zone, backColor_Label_zone,
                            Direction.UpAndCenter, m_dDegreeimg, BorderType.Rectangular, 2,
                            m_Configure.m_ImgBorderColor, m_Configure.m_ImgBorderColor);
                        engine.DrawRotatedString(lbl_imaginary);
                        // The pointer triangle is drawn only together with the imaginary label,
                        // since it links that label to its anchor point.
                        engine.DrawWithDrawData(m_diam_AxieLines);
                    }


                }
            }

        }
        #endregion Drawing

        #region Init
        // called by Dispose() method
        protected override void Dispose(bool disposing)
        {


            if (disposing)
            {

                // Disposes the cached draw items only on an explicit dispose, but the references
                // are cleared in both cases so nothing is drawn after disposal.
                if (m_dDgi1 != null)
                    m_dDgi1.Dispose();
                if (m_diam_AxieLines != null)
                    m_diam_AxieLines.Dispose();
                if (m_ImiginaryDiam_Line != null)
                    m_ImiginaryDiam_Line.Dispose();

                if (this.m_RealDiam_Line != null)
                {
                    this.m_RealDiam_Line.Dispose();
                }

            }

            m_dDgi1 = null;


            m_diam_AxieLines = null;
            m_ImiginaryDiam_Line = null;
            m_RealDiam_Line = null;



            base.Dispose(disposing);
        }

        /// <summary>
        /// ToString.
        /// </summary>
        /// <returns>This always returns "".</returns>
        public override string ToString()
        {
            return "";
        }
        #endregion Init
        #endregion Rendering and images

        #region Date cursor variables and classes
        
        /// <summary>
        /// Backing field for ShowSmithAxisIndicator that is read by Format and Draw, and kept in
        /// step by the property's change callback.
        /// </summary>
        internal bool m_bShowSmithAxisIndicator;
        /// <summary>
        /// The draw items, labels, positions, angles, sizes and pointer colour below are render
        /// caches rebuilt by Format, so they are excluded from serialisation.
        /// </summary>
        [NonSerialized()] private DrawData m_dDgi1;
        [NonSerialized()] private DrawData m_ImiginaryDiam_Line;
        [NonSerialized()] private DrawData m_RealDiam_Line;
        [NonSerialized()] private DrawData m_diam_AxieLines;
        [NonSerialized()] internal BatchTextDrawItem lbl_imaginary;
        [NonSerialized()] internal BatchTextDrawItem lbl_real;
        [NonSerialized()] private PointFloat m_dPtImaginaryLabelPosition;
        [NonSerialized()] private PointFloat m_dPtRealLabelPosition;
        [NonSerialized()] private double m_dDegree;
        [NonSerialized()] private double m_dDegreeimg;
        /// <summary>
        /// Padded size of the real label box, also used as the rectangle size in Draw.
        /// </summary>
        [NonSerialized()] private SizeFloat m_value;
        [NonSerialized()] private SizeFloat m_value_img;
        [NonSerialized()] private ColorRD m_colorAxePointer;
        /// <summary>
        /// Backing field for Configure, read directly by the rendering and callback code; Format
        /// skips drawing when it is null.
        /// </summary>
        internal ConfigureSmith m_Configure;
        #endregion
    }
}
