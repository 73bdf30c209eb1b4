/*
 * Implements what the X, Y and Z axes of a 3D view share: default construction of title, units,
 * material and drag nibs, and mapping between axis values and world coordinates for linear and
 * logarithmic scales. It also places major ticks and handles mouse interaction, which rescales the
 * axis when an end nib is dragged and shifts the range when the body is dragged. World coordinates
 * along an axis are centered on zero, from -extent/2 to +extent/2 of the owner view's width,
 * height or depth. Interaction runs in order: IsRayOverAxis sets the mouse mark from bounding-box
 * hits, a button press in Process3D saves the range and mouse position, and later moves recompute
 * the range from that snapshot. Property setters go through DataChanged, which frees cached draw
 * data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views.View3D;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using SharpDX;
using Color = System.Drawing.Color;
namespace Arction.WinForms.Charting.Axes
{
    /// <summary>
    /// 3D axis base class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("3D axis base class.")]
    public partial class Axis3DBase : AxisBase
    {


        #region --- Axis drawing buffers.----
        // Axes
        [NonSerialized]
        internal DrawData m_drawDataAxis;

        // Titles
        [NonSerialized]
        internal DrawData m_drawDataAxisTitle;

        // Major ticks
        [NonSerialized]
        internal DrawData m_drawDataMajorTicks;

        // Major texts
        [NonSerialized]
        internal DrawData m_drawDataMajorTextsShadow;
        [NonSerialized]
        internal DrawData m_drawDataMajorTexts;

        /// <summary>
        /// Created in Construct, in OnDeserialized and, when missing, in SetParent; Dispose empties
        /// and drops it, while FreeDrawData leaves it in place.
        /// </summary>
        [NonSerialized]
        internal List<BatchTextDrawItem> m_listMajorTexts;

        /// <summary>
        /// Selects whether World3DCoordToValue, ValueTo3DWorldCoord, GetIntervalFromCoord2 and
        /// GetCoordFromWall use the view's width, height or depth; the drag and scroll code instead
        /// tests the runtime type AxisX3D, AxisY3D or AxisZ3D.
        /// </summary>
        internal AxisDimension3D m_dimension;

        #endregion

        #region --- AxisBase impl ---

        /// <summary>
        /// Creates a 3D axis.
        /// </summary>
        /// <param name="view3d">Owner view.</param>
        /// <param name="bX2Dor3D">Initial value of the mode flag.</param>
        /// <param name="dimension">Dimension of the axis.</param>
        internal Axis3DBase(View3DBase view3d, bool bX2Dor3D, AxisDimension3D dimension)
            : base(view3d)
        {
            // Dimension and value type are assigned before Construct, which then sets the 0..100
            // default range, creates the children and allocates the text list.
            m_bXor2D = bX2Dor3D;
            m_dimension = dimension;

            m_valueType = AxisValueType.Number;
            Construct();
        }

        protected override void Dispose(bool disposing)
        {
            // With disposing true the owned children, text batches, text lists and draw buffers
            // are disposed; the references below are cleared on both paths before the base class
            // disposes, so the axis keeps no child after this call.
            if (disposing)
            {
                if (m_title != null)
                    m_title.Dispose();

                if (m_units != null)
                    m_units.Dispose();

                if (m_axisDragNib != null)
                    m_axisDragNib.Dispose();

                if (m_minorTexts != null)
                    m_minorTexts.Dispose();

                if (m_majorTexts != null)
                    m_majorTexts.Dispose();

                if (m_listMajorTexts != null)
                    m_listMajorTexts.DisposeAndClearItems();

                if (m_listTextsMajorCollected != null)
                    m_listTextsMajorCollected.DisposeAndClearItems();

                if (m_listTextsMinorCollected != null)
                    m_listTextsMinorCollected.DisposeAndClearItems();

                if (m_material != null)
                    m_material.Dispose();

                m_drawDataAxis.DisposeAndNull();
                m_drawDataAxisTitle.DisposeAndNull();
                m_drawDataMajorTicks.DisposeAndNull();
                m_drawDataMajorTexts.DisposeAndNull();
                m_drawDataMajorTextsShadow.DisposeAndNull();
            }

            m_drawDataAxis = null;
            m_drawDataAxisTitle = null;
            m_drawDataMajorTicks = null;
            m_drawDataMajorTexts = null;
            m_drawDataMajorTextsShadow = null;

            m_aDivTexts = null;

            m_axisDragNib = null;

            m_minorTexts = null;
            m_majorTexts = null;

            m_listMajorTexts = null;
            m_listTextsMajorCollected = null;
            m_listTextsMinorCollected = null;

            m_material = null;
            m_title = null;
            m_units = null;

            base.Dispose(disposing);
        }

        private void CreateMaterial()
        {
            m_material = new Material3D(this);
        }

        /// <summary>
        /// Title defaults are text "Title", angle 0, visible and centered outside the axis. The
        /// shadow color is computed from the title's internal color with CalculateGradient toward a
        /// semi-transparent black at 50, but the shadow starts switched off with a 1,1 offset. The
        /// font is created last from the title's font definition.
        /// </summary>
        private void CreateTitle()
        {
            // Title
            m_title = new AxisTitle3D(this, LayerLevel.AxisTitle);
            m_title.m_strTitleText = "Title";
            m_title.m_dAngle = 0;

            // Gradient color for title
            ChartTools.ColorToUI(ref m_title.m_colorUI, DefaultColors.AxisTitle, ref m_title.m_colorInternal);

            // Title shadow
            ColorRD colorShadow = m_title.m_colorInternal.CalculateGradient(new ColorRD(200, 0, 0, 0), 50);
            ChartTools.ColorToUI(ref m_title.m_shadow.m_colorUI, colorShadow.ToSystemColor(), ref m_title.m_shadow.m_colorInternal);
            m_title.m_shadow.m_style = TextShadowStyle.Off;
            m_title.m_shadow.m_offset.m_iX = 1;
            m_title.m_shadow.m_offset.m_iY = 1;

            // Title visibility
            m_title.m_bVisible = true;

            // Title alignment
            m_title.m_alignment = AxisTitleAlignment3D.OutsideCenter;


            //Title font
            m_title.m_fontRef = m_title.m_fontRD.CreateFontForView(m_title);
        }

        /// <summary>
        /// Units start hidden, 8 away from the axis at its outer end, with the shadow off; unlike
        /// CreateTitle, no font is created here.
        /// </summary>
        private void CreateUnits()
        {
            // Units
            m_units = new AxisTitle3D(this, LayerLevel.AxisUnits);
            m_units.m_bVisible = false;
            m_units.m_dAngle = 0;
            m_units.m_dDistanceToAxis = 8;
            m_units.m_strTitleText = "Units";
            // Units alignment
            m_units.m_alignment = AxisTitleAlignment3D.OutsideEnd;

            // Gradient color for units
            ChartTools.ColorToUI(ref m_units.m_colorUI, DefaultColors.AxisUnits, ref m_units.m_colorInternal);

            // Unit shadow
            m_units.m_shadow.m_style = TextShadowStyle.Off;
        }

        /// <summary>
        /// Base defaults first, then black ticks of length 2 aligned Far; CreateMinorTickStyle
        /// below uses dark gray and length 1, so minor ticks draw shorter and lighter than major
        /// ones.
        /// </summary>
        protected override void CreateMajorTickStyle()
        {
            base.CreateMajorTickStyle();

            ChartTools.ColorToUI(ref m_majorTickStyle.m_colorUI, Color.Black, ref m_majorTickStyle.m_colorInternal);

            m_majorTickStyle.m_iLineLength = 2;
            m_majorTickStyle.m_enumAlignment = Alignment.Far;
        }

        protected override void CreateMinorTickStyle()
        {
            base.CreateMinorTickStyle();

            ChartTools.ColorToUI(ref m_minorTickStyle.m_colorUI, Color.DarkGray, ref m_minorTickStyle.m_colorInternal);

            m_minorTickStyle.m_iLineLength = 1;
            m_minorTickStyle.m_enumAlignment = Alignment.Far;
        }

  

        /// <summary>
        /// The major grid reuses the default major tick color with a quarter of its alpha, and
        /// CreateMinorGrid uses an eighth; with alpha 255, integer division gives 63 and 31.
        /// </summary>
        protected override void CreateMajorGrid()
        {
            base.CreateMajorGrid();

            m_majorGrid.m_bVisible = true;
            m_majorGrid.m_enumPattern = LinePattern.Solid;

            var col = ColorRD.FromArgb((int) (DefaultColors.AxisMajorDivTick3D.A / 4),(int)DefaultColors.AxisMajorDivTick3D.R, DefaultColors.AxisMajorDivTick3D.G, DefaultColors.AxisMajorDivTick3D.B).ToSystemColor();
            ChartTools.ColorToUI(ref m_majorGrid.m_colorUI, col, ref m_majorGrid.m_colorInternal);

        }

        protected override void CreateMinorGrid()
        {
            base.CreateMinorGrid();

            m_minorGrid.m_bVisible = true;
            m_minorGrid.m_enumPattern = LinePattern.Solid;
            var col = (Color)ColorRD.FromArgb((int)(DefaultColors.AxisMajorDivTick3D.A / 8),(int)DefaultColors.AxisMajorDivTick3D.R, DefaultColors.AxisMajorDivTick3D.G, DefaultColors.AxisMajorDivTick3D.B);
            ChartTools.ColorToUI(ref m_minorGrid.m_colorUI, col, ref m_minorGrid.m_colorInternal);
        }

        protected void CreateDragNib()
        {
            m_axisDragNib = new AxisDragNib3D(this);
        }

        /// <summary>
        /// Releases the axis, title, tick and text draw buffers and the text batches, then sets
        /// m_dataChanged; m_listMajorTexts is kept, unlike in Dispose. DataChanged calls this
        /// method, so every property setter that goes through DataChanged drops these caches.
        /// </summary>
        internal override void FreeDrawData()
        {
            base.FreeDrawData();
            m_drawDataAxis.DisposeAndNull();
            m_drawDataAxisTitle.DisposeAndNull();
            m_drawDataMajorTicks.DisposeAndNull();

            DrawData.DisposeAndNull(ref m_drawDataMajorTextsShadow);
            DrawData.DisposeAndNull(ref m_drawDataMajorTexts);

            m_drawDataAxis = null;
            m_drawDataAxisTitle = null;
            m_drawDataMajorTicks = null;
            // The text batches are disposed and released here. The next render rebuilds them.
            if (m_minorTexts != null)
                m_minorTexts.Dispose();
            if (m_majorTexts != null)
                m_majorTexts.Dispose();
            if (m_listTextsMajorCollected != null)
                m_listTextsMajorCollected.DisposeAndClearItems();
            if (m_listTextsMinorCollected != null)
                m_listTextsMinorCollected.DisposeAndClearItems();
            m_minorTexts = null;
            m_listTextsMajorCollected = null;
            m_majorTexts = null;
            m_listTextsMinorCollected = null;
            m_dataChanged = true;
        }

        /// <summary>
        /// Restores private data after serialization.
        /// </summary>
        /// <param name="context">
        /// serialisation context
        /// </param>
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            // NonSerialized fields come back at their type defaults, so this sets the interaction
            // state to idle and flags the data as changed. It also forces m_bXor2D to true
            // whatever the constructor was given and recreates the text list that Construct would
            // have made.
            this.m_UIPlane = default(Plane);
            this.m_meMouseSelectionMark = AxisMouseMark3D.MOUSEOVERMARK_UNDEFINED;
            this.m_mouseAction = AxisMouseAction.ACTION_NONE;
            this.m_dataChanged = true;
            this.m_bXor2D = true;
            m_listMajorTexts = new List<BatchTextDrawItem>();
        }

        #endregion

      

        #region --- Public methods (Get/Set) ---

        /// <summary>
        /// Null is stored as given, so Title can be cleared; SetMaterial and SetAxisDragNib instead
        /// replace null with a new default object.
        /// </summary>
        private void SetTitle(AxisTitle3D title)
        {
            this.m_title = title;
            if (m_title != null)
            {
                m_title.SetParent(this);
            }
        }
        private void SetUnits(AxisTitle3D units)
        {
            this.m_units = units;
            if (m_units != null)
            {
                m_units.SetParent(this);
            }
        }
        /// <summary>
        /// A non-null material is re-parented to this axis; null is replaced by a fresh Material3D,
        /// so this setter never leaves m_material null.
        /// </summary>
        private void SetMaterial(Material3D material)
        {
            this.m_material = material;
            if (m_material != null)
            {
                m_material.SetParent(this);
            }
            else
            {
                CreateMaterial();
            }
        }

        private void SetAxisDragNib(AxisDragNib3D axisDragNib)
        {
            this.m_axisDragNib = axisDragNib;
            if (m_axisDragNib != null)
            {
                m_axisDragNib.SetParent(this);
            }
            else
            {
                CreateDragNib();
            }
        }

        #endregion



        #region --- GetIntervalFromCoord ---

        /// <summary>
        /// Linear mapping from a centered world coordinate to a value, the inverse of
        /// GetCoordFromInterval. The distance from the low end (-intervalTotal/2), or from the high
        /// end when reversed, is multiplied by the value per world unit and added to the minimum.
        /// Example: range 0..100 over intervalTotal 200 gives 0.5 per unit, so coord -100 gives 0,
        /// coord 0 gives 50 and reversed coord -100 gives 100. An intervalTotal of 0 leaves the
        /// unit span at 0 and returns the minimum.
        /// </summary>
        internal double GetIntervalFromCoord(double coord, double intervalTotal)
        {
            double spanOneUnit = 0.0;
            if ((this.m_scaleType == AxisScale.Lin))
            {
                double spanTotal = this.m_dMaximum - this.m_dMinimum;
                if (intervalTotal != 0)
                    spanOneUnit = spanTotal / intervalTotal;
                if ((m_bReversed))
                {
                    return this.m_dMinimum + ((intervalTotal / 2) - coord) * spanOneUnit;
                }
                else
                {
                    return this.m_dMinimum + ((intervalTotal / 2) + coord) * spanOneUnit;
                }
            }
            else
                return GetIntervalFromCoordLog(coord, intervalTotal);
        }

        /// <summary>
        /// Converts a 3D world coordinate on this axis to an axis value.
        /// </summary>
        /// <param name="coord">World coordinate.</param>
        /// <returns>Axis value, or NaN if it cannot be resolved.</returns>
        public double World3DCoordToValue(float coord)
        {
            // NaN when the owner view is not a View3D, its dimensions are missing, or m_dimension
            // is none of X, Y and Z; otherwise the matching view extent is passed on as the
            // interval total.
            if (m_ownerView == null || !(m_ownerView is View3D))
            {
                return double.NaN;
            }
            View3D view = m_ownerView as View3D;
            if (view.m_dimensions == null)
            {
                return double.NaN;
            }
            if (m_dimension == AxisDimension3D.X)
            {
                return GetIntervalFromCoord(coord, view.m_dimensions.m_dWidth);
            }
            else if (m_dimension == AxisDimension3D.Y)
            {
                return GetIntervalFromCoord(coord, view.m_dimensions.m_dHeight);
            }
            else if (m_dimension == AxisDimension3D.Z)
            {
                return GetIntervalFromCoord(coord, view.m_dimensions.m_dDepth);
            }
            return double.NaN;
        }

        /// <summary>
        /// Converts an axis value to a 3D world coordinate on this axis.
        /// </summary>
        /// <param name="value">Axis value.</param>
        /// <returns>World coordinate, or NaN if it cannot be resolved.</returns>
        public float ValueTo3DWorldCoord(double value)
        {
            // Same checks and NaN cases as World3DCoordToValue, followed by the opposite
            // conversion.
            if (m_ownerView == null || !(m_ownerView is View3D))
            {
                return float.NaN;
            }
            View3D view = m_ownerView as View3D;
            if (view.m_dimensions == null)
            {
                return float.NaN;
            }
            if (m_dimension == AxisDimension3D.X)
            {
                return GetCoordFromInterval(value, view.m_dimensions.m_dWidth);
            }
            else if (m_dimension == AxisDimension3D.Y)
            {
                return GetCoordFromInterval(value, view.m_dimensions.m_dHeight);
            }
            else if (m_dimension == AxisDimension3D.Z)
            {
                return GetCoordFromInterval(value, view.m_dimensions.m_dDepth);
            }
            return float.NaN;
        }

        /// <summary>
        /// Works in the axis's log space, where the start is mathLogToNormal of the minimum and the
        /// span is m_dDrawEnd - m_dDrawStart. The coordinate's fraction of intervalTotal, measured
        /// from the low end (or from the high end when reversed), picks a point in that span.
        /// m_dLogBase raised to that point is the returned value.
        /// </summary>
        private double GetIntervalFromCoordLog(double coord, double intervalTotal)
        {
            // Compute in work coordinates for "linary correct" results
            double dStartWork = mathLogToNormal(this.m_dMinimum);
            double dEndWork = m_dDrawEnd - m_dDrawStart;
            double value;
            if ((m_bReversed))
            {
                value = dStartWork + dEndWork * ((intervalTotal / 2) - coord) / intervalTotal;
                return System.Math.Pow(this.m_dLogBase, value);
            }
            else
            {
                double value2 = dStartWork + dEndWork * ((intervalTotal / 2) + coord) / intervalTotal;
                return System.Math.Pow(this.m_dLogBase, value2);
            }
        }

        #endregion

        #region --- GetCoordFromInterval, used in grid drawing ---

        /// <summary>
        /// Centered linear mapping: the minimum sits at -intervalTotal/2, and each value unit
        /// covers intervalTotal/(max-min) world units; reversed axes start at +intervalTotal/2 and
        /// go down. Example: range 0..100 with intervalTotal 200 maps value 25 to -50, or to +50
        /// when reversed. With max equal to min the unit span stays 0 and every value maps to the
        /// starting end.
        /// </summary>
        internal float GetCoordFromInterval(double pos, double intervalTotal)
        {
            double spanOneUnit = 0.0;
            if ((this.m_scaleType == AxisScale.Lin))
            {
                // LINEAR axis
                // Calculate a parallel line after min, max value is set
                // "frame3d" line after calculating one on the min value
                if (this.m_dMaximum - this.m_dMinimum != 0)
                {
                    spanOneUnit = (double)intervalTotal / (double)(this.m_dMaximum - this.m_dMinimum);
                }
                if ((m_bReversed))
                {
                    return (float)((intervalTotal / 2) - (pos - this.m_dMinimum) * spanOneUnit);
                }
                else
                {
                    return (float)(-(intervalTotal / 2) + (pos - this.m_dMinimum) * spanOneUnit);
                }
            }
            else
            {
                // LOGARITHMIC axis
                return GetCoordFromIntervalLog(pos, (float)intervalTotal);
            }
        }

        /// <summary>
        /// Batch form of GetCoordFromInterval that fills the caller's array and allocates a new one
        /// only when it is null or a different length; null or empty input sets the output to null.
        /// </summary>
        internal void GetCoordFromIntervalArray(double[] pos, double intervalTotal, ref float[] coordinates)
        {
            if (pos == null || pos.Length < 1)
            {
                coordinates = null;
                return;
            }
            if (coordinates == null || coordinates.Length != pos.Length)
                coordinates = new float[pos.Length];

            if ((this.m_scaleType == AxisScale.Lin))
            {
                // LINEAR axis
                double spanOneUnit = 0.0;
                // Calculate a parallel line after min, max value is set
                // "frame3d" line after calculating one on the min value
                if (this.m_dMaximum - this.m_dMinimum != 0)
                {
                    spanOneUnit = (double)intervalTotal / (double)(this.m_dMaximum - this.m_dMinimum);
                }
                // Negating both the total and the unit span lets one formula serve both
                // directions: the start becomes +intervalTotal/2 and values move downward, which
                // matches the reversed branch of GetCoordFromInterval.
                if ((m_bReversed))
                {
                    intervalTotal = -intervalTotal;
                    spanOneUnit = -spanOneUnit;
                }
                intervalTotal = -intervalTotal / 2;

                double min = this.m_dMinimum;
                for (int i = 0; i < pos.Length; i++)
                {
                    coordinates[i] = (float)(intervalTotal + (pos[i] - min) * spanOneUnit);
                }
            }
            else
            {
                // LOGARITHMIC axis
                for (int i = 0; i < pos.Length; i++)
                {
                    coordinates[i] = GetCoordFromIntervalLog(pos[i], (float)intervalTotal);
                }
            }
        }

        /// <summary>
        /// Same mapping for a surface grid's point values, written into a reused or reallocated 2D
        /// array; null or empty input sets the output to null.
        /// </summary>
        internal void SetCoordFromIntervalSurfaceGridArray(SurfacePoint[,] pos, double intervalTotal, ref float[,] coordinates)
        {
            if (pos == null || pos.Length < 1)
            {
                coordinates = null;
                return;
            }
            int dim1 = pos.GetLength(0);
            int dim2 = pos.GetLength(1);
            if (coordinates == null || (coordinates.GetLength(0) != dim1) || (coordinates.GetLength(1) != dim2))
                coordinates = new float[dim1, dim2];
            float[,] result = coordinates;
            if ((this.m_scaleType == AxisScale.Lin))
            {
                double spanOneUnit = 0.0;
                // Calculate a parallel line after min, max value is set
                // "frame3d" line after calculating one on the min value
                if (this.m_dMaximum - this.m_dMinimum != 0)
                {
                    spanOneUnit = (double)intervalTotal / (double)(this.m_dMaximum - this.m_dMinimum);
                }
                if ((m_bReversed))
                {
                    intervalTotal = -intervalTotal;
                    spanOneUnit = -spanOneUnit;
                }
                // After the optional negation this holds half the signed total, so subtracting it
                // gives -T/2 + (v-min)*span normally and T/2 - (v-min)*span when reversed, the
                // same results as GetCoordFromInterval.
                float halfIntervalTotalNeg = (float)(intervalTotal / 2);
                double min = this.m_dMinimum;

                // The parallel loop runs over the shorter dimension and each task fills one whole
                // row or column, so no two tasks write the same cell of result.
                if (dim1 <= dim2)
                {
                    Parallel.For(0,
                         dim1,
                          (i) =>
                          {
                              for (int j = 0; j < dim2; j++)
                              {
                                  result[i,j] = (float)((pos[i, j].Value - min) * spanOneUnit) - halfIntervalTotalNeg;
                              }

                          });
                }
                else
                {
                    Parallel.For(0,
                        dim2,
                          (j) =>
                          {
                              for (int i = 0; i < dim1; i++)
                              {
                                  result[i, j] = (float)((pos[i, j].Value - min) * spanOneUnit) - halfIntervalTotalNeg;
                              }

                          });
                }
            }
            else
            {
                // LOGARITHMIC axis
                for (int i = 0; i < dim1; i++)
                {
                    for (int j = 0; j < dim2; j++)
                    {
                        result[i, j] = GetCoordFromIntervalLog(pos[i, j].Value , (float)intervalTotal);
                    }
                }
            }
        }

        /// <summary>
        /// Places a value by where its mathLogToNormal result falls between m_dDrawStart and
        /// m_dDrawEnd: at m_dDrawStart it lands at -intervalTotal/2 (+intervalTotal/2 when
        /// reversed), at m_dDrawEnd at the opposite end. Negative values are raised to 0 first.
        /// </summary>
        internal float GetCoordFromIntervalLog(double pos, double intervalTotal)
        {
            // See how to make label position at even intervals.           
            // Calculate a parallel line after min, max value is set
            // "frame3d" line after calculating on the min value
            float coord = 0.0f;
            if (pos < 0) pos = 0;

            if (m_bReversed)
            {
                coord = (float)(intervalTotal / 2 - (mathLogToNormal(pos) - m_dDrawStart) * intervalTotal / (m_dDrawEnd - m_dDrawStart));
            }
            else
            {
                coord = (float)(-intervalTotal / 2 + (mathLogToNormal(pos) - m_dDrawStart) * intervalTotal / (m_dDrawEnd - m_dDrawStart));
            }
            return coord;
        }

        /// <summary>
        /// Builds the label text for the maximum, which GetMajorTickValues measures to size the
        /// divisions. The first assignment is the fallback, and the dimension branches at the end
        /// only run when the value type is none of Number, Time and DateTime.
        /// </summary>
        internal string GetMajorTickMaxValueString()
        {
            string strMax = m_dMaximum.ToString(AxisValue.LabelFormatStrNum);

            if (m_valueType == AxisValueType.Number)
            {
                strMax = m_dMaximum.ToString(AxisValue.LabelFormatStrNum);
            }
            else if (m_valueType == AxisValueType.Time)
            {
                // Time values are seconds counted from DateTime's zero tick, formatted with a
                // format picked from the range width; a negative maximum is formatted from its
                // absolute value with a leading "-". Example: 3600 becomes 01:00 on 1 January of
                // year 1. If the conversion throws, dt keeps DateTime.MaxValue and that is
                // formatted instead.
                string strFormat = AxisBase.GetFormatStrNumberUnquantized(m_dMaximum - m_dMinimum);

                if (m_dMaximum >= 0)
                {
                    DateTime dt = DateTime.MaxValue;
                    try
                    {
                        TimeSpan ts = TimeSpan.FromSeconds(m_dMaximum);
                        dt = new DateTime(ts.Ticks);
                    }
                    catch
                    {
                    }
                    strMax = dt.ToString(strFormat);
                }
                else
                {
                    DateTime dt = DateTime.MaxValue;
                    try
                    {
                        TimeSpan ts = TimeSpan.FromSeconds(-m_dMaximum);
                        dt = new DateTime(ts.Ticks);
                    }
                    catch
                    {
                    }
                    strMax = "-" + dt.ToString(strFormat);
                }
            }
            else if (m_valueType == AxisValueType.DateTime)
            {
                // As for Time, but the date is then shifted by the origin year, month and day,
                // each minus 1, so an origin of year 1, month 1, day 1 adds nothing.
                string strFormat = AxisBase.GetFormatStrNumberUnquantized(m_dMaximum - m_dMinimum);

                if (m_dMaximum >= 0)
                {
                    DateTime dt = DateTime.MaxValue;
                    try
                    {
                        TimeSpan ts = TimeSpan.FromSeconds(m_dMaximum);
                        dt = new DateTime(ts.Ticks);
                        if ((m_iDateOriginYears - 1) != 0)
                            dt = dt.AddYears(m_iDateOriginYears - 1);
                        if ((m_iDateOriginMonths - 1) != 0)
                            dt = dt.AddMonths(m_iDateOriginMonths - 1);
                        if ((m_iDateOriginDay - 1) != 0)
                            dt = dt.AddDays(m_iDateOriginDay - 1);
                    }
                    catch
                    {
                    }
                    strMax = dt.ToString(strFormat);
                }
                else
                {
                    DateTime dt = DateTime.MaxValue; ;
                    try
                    {
                        TimeSpan ts = TimeSpan.FromSeconds(-m_dMaximum);
                        dt = new DateTime(ts.Ticks);
                        if ((m_iDateOriginYears - 1) != 0)
                            dt = dt.AddYears(m_iDateOriginYears - 1);
                        if ((m_iDateOriginMonths - 1) != 0)
                            dt = dt.AddMonths(m_iDateOriginMonths - 1);
                        if ((m_iDateOriginDay - 1) != 0)
                            dt = dt.AddDays(m_iDateOriginDay - 1);
                    }
                    catch
                    {
                    }
                    strMax = "-" + dt.ToString(strFormat);
                }
            }
            else if ((int)m_dimension == (int)AxisDimension3D.X)
            {
                strMax = FormatAxisValue(m_dMaximum, "", AxisValue.LabelFormatStrNum, true);
            }
            else if (m_dimension == AxisDimension3D.Y)
            {
                strMax = m_dMaximum.ToString(AxisValue.LabelFormatStrNum);
            }
            else if (m_dimension == AxisDimension3D.Z)
            {
                strMax = FormatAxisValue(m_dMaximum, "", AxisValue.LabelFormatStrNum, true);
            }

            return strMax;
        }

        /// <summary>
        /// This method determines where the major ticks are.
        /// </summary>
        internal double[] GetMajorTickValues(Vector2 posMax, Vector2 posMin, out string strErrorReason)
        {
            // Measures the maximum's label with the chart's text measurer and the major tick font,
            // then derives a spacing that fits such labels along the projected axis. That spacing
            // is expanded into tick values from minimum to maximum by mathMakeUnyComplicatedRange,
            // and a NaN spacing returns null with a reason string.
            int iDivCount = 1;
            string strMax = GetMajorTickMaxValueString();
            RectangleRD sizeMaxText = m_chart.MeasureText.Invoke(strMax, m_fontMajorTick);
            double spacing = CalcMajorDivSpacing(posMax, posMin, out iDivCount, sizeMaxText);
            if (double.IsNaN(spacing))
            {
                strErrorReason = "INVALID VIEW PARAMETERS?";
                return null;
            }
            // From min to max
            return mathMakeUnyComplicatedRange(spacing, m_dMinimum, m_dMaximum, out strErrorReason);
        }

        /// <summary>
        /// Calculates the major division spacing and the division count.
        /// </summary>
        /// <param name="posMaxInWorldOri"></param>
        /// <param name="posMinInWorldOri"></param>
        /// <param name="iDivCount"></param>
        /// <param name="sizeTextWorldOri"></param>
        /// <returns></returns>
        internal double CalcMajorDivSpacing(Vector2 posMaxInWorldOri, Vector2 posMinInWorldOri, out int iDivCount, RectangleRD sizeTextWorldOri)
        {
            iDivCount = 1;
            double spacing;

            // The axis length is the distance between its projected end points, capped by both
            // chart dimensions.
            float fPosDifferenceAbs = (posMaxInWorldOri - posMinInWorldOri).Length();

            // Cannot be longer than the full axis
            if (this.m_chart.DimensionX < fPosDifferenceAbs)
                fPosDifferenceAbs = this.m_chart.DimensionX;
            if (this.m_chart.DimensionY < fPosDifferenceAbs)
                fPosDifferenceAbs = this.m_chart.DimensionY;

            // The space one label needs is its extent along the rotated axis, but never less than
            // its own width or height.
            float labelBoundingBoxDiag_MAX = LabelTools.FindLabelsGreatestExtentOnRotatedAxis(sizeTextWorldOri, this.m_dLabelsAngle, posMaxInWorldOri - posMinInWorldOri);


            // Outside the text and a margin
            if (labelBoundingBoxDiag_MAX < sizeTextWorldOri.Width)
                labelBoundingBoxDiag_MAX = (float)sizeTextWorldOri.Width;
            if (labelBoundingBoxDiag_MAX < sizeTextWorldOri.Height)
                labelBoundingBoxDiag_MAX = (float)sizeTextWorldOri.Height;

            // Put a gap in between the labels
            iDivCount = (int)(fPosDifferenceAbs / (labelBoundingBoxDiag_MAX * (100.0f + m_dAutoDivSpacePercent) / 100.0f));

            // iDivCount is the axis length divided by the label size enlarged by
            // m_dAutoDivSpacePercent, truncated. Example: length 100, label 10 and 25 percent give
            // 100 / 12.5 = 8 divisions, so a 0..100 range gets spacing 12.5. One division or fewer
            // uses the whole range as the spacing.
            if (iDivCount <= 1)
            {
                spacing = m_dMaximum - m_dMinimum;
            }
            else
            {
                spacing = (m_dMaximum - m_dMinimum) / iDivCount;
            }

            // The spacing is made positive and held at no less than cdMinRange, so an empty range
            // falls back to cdMinRange.
            spacing = System.Math.Max(System.Math.Abs(spacing), cdMinRange);

            // When the maximum leaves a remainder below m_cdDIT against the spacing, it sits on a
            // division and the count is raised by one; in the example above, 100 % 12.5 is 0.
            if ((m_dMaximum % spacing < m_cdDIT))
            {
                iDivCount = iDivCount + 1;
            }

            return (spacing);
        }

        /// <summary>
        /// Gets the walls whose grid is drawn by this axis.
        /// </summary>
        /// <returns>List of walls, or null if the axis has no owner view.</returns>
        public List<WallBase> GetGridWalls()
        {
            if (m_ownerView == null)
            {
                return null;
            }
            // A wall is added when this axis is its first or its second grid axis, at most once
            // per wall; the object casts compare references, so only this exact instance matches.
            List<WallBase> walls = new List<WallBase>();
            foreach (WallBase wall in (m_ownerView as View3D).m_listWalls)
            {
                if ((object)wall.GetFirstGridAxis() == (object)this)
                {
                    walls.Add(wall);
                }
                else if ((object)wall.GetSecondGridAxis() == (object)this)
                {
                    walls.Add(wall);
                }
            }
            return walls;
        }

        
        #endregion

        #region --- User interaction ---

        internal bool Process3D(UserInteractiveDeviceEventArgs evtArgs, 
                                UserInteractiveDeviceEventType eventType, 
                                SharpDX.Ray rayUnproject, InteractionLayer layerLevel)
        {
            // Stored so IsPositionOver, which receives no ray, hit-tests against the latest one.
            m_ray = rayUnproject;
            // Mark, action and interaction state before this event; they are compared at the end
            // to report whether anything changed.
            AxisMouseMark3D axisMouseMarkOld = this.m_meMouseSelectionMark;
            AxisMouseAction mouseActionOld = this.m_mouseAction;

            UserInteractiveObject.InteractionState oldPressedState = m_ePreviousState;

            // Base processing runs first with the default layer, before the 3D-specific handling
            // reads the button state.
            base.ProcessImpl(evtArgs, eventType, InteractionLayer.Default, true, false, false);

            // Without a current 3D view no drag or scroll can be mapped, so the event ends here.
            if (m_chart.CurrentView3D == null)
            {
                return false;
            }
            View3DBase view = m_chart.CurrentView3D;
            bool bLeftPressed = evtArgs.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool bRightPressed = evtArgs.IsButtonPressed(UserInteractiveDeviceButton.Secondary);

            // Check if the mouse cursor is over a "handle"
            if (this.m_meMouseSelectionMark == AxisMouseMark3D.MOUSEOVERMARK_3D_STARTMIN && this.m_bAllowMouseScaling)
            {
                // A primary press over the minimum nib with scaling allowed starts a minimum drag.
                // The mouse position, range and draw span are saved, and the method returns at
                // once, so no drag step runs on the press itself. The maximum nib below works the
                // same way.
                if (eventType == UserInteractiveDeviceEventType.ButtonDown && bLeftPressed)
                {
                    // Setup for dragging
                    m_mouseAction = AxisMouseAction.ACTION_DRAG_MIN;
                    m_iMouseDownCoordX = this.m_iMouseX;
                    m_iMouseDownCoordY = this.m_iMouseY;
                    m_dMouseDownAxisIntervalSavedMin = this.m_dMinimum;
                    m_dMouseDownAxisIntervalSavedMax = this.m_dMaximum;
                    m_dMouseDownAxisDrawStartSaved = m_dDrawStart;
                    m_dMouseDownAxisDrawEndSaved = m_dDrawEnd;
                    return true;
                }
            }
            else if (this.m_meMouseSelectionMark == AxisMouseMark3D.MOUSEOVERMARK_3D_ENDMAX && this.m_bAllowMouseScaling)
            {
                if (eventType == UserInteractiveDeviceEventType.ButtonDown && bLeftPressed)
                {
                    // Setup for dragging
                    m_mouseAction = AxisMouseAction.ACTION_DRAG_MAX;
                    m_iMouseDownCoordX = this.m_iMouseX;
                    m_iMouseDownCoordY = this.m_iMouseY;
                    m_dMouseDownAxisIntervalSavedMin = this.m_dMinimum;
                    m_dMouseDownAxisIntervalSavedMax = this.m_dMaximum;
                    m_dMouseDownAxisDrawStartSaved = m_dDrawStart;
                    m_dMouseDownAxisDrawEndSaved = m_dDrawEnd;
                    return true;
                }
            }

            #region --- Drag ---

            // Every event while a minimum drag is active updates the minimum; the release that
            // ends the drag is handled further down.
            if (m_mouseAction == AxisMouseAction.ACTION_DRAG_MIN)
            {
                m_ePreviousState = UserInteractiveObject.InteractionState.Drag;

                // Linear scale
                if ((m_scaleType == AxisScale.Lin))
                {
                    double min, max;
                    // Both values are computed with the range saved at mouse down, so the
                    // difference is the distance dragged in value units and does not shift as
                    // SetMinimum changes the live range. Example: 20 at drag start and 25 at the
                    // cursor give 5, or -5 when the nibs are reversed.
                    if (GetMouseIntervalValueDifference(ref rayUnproject, view, out min, out max))
                    {
                        double dDiffLin = 0.0;
                        if (m_axisDragNib.m_bReversed)
                        {
                            dDiffLin = min - max;
                        }
                        else
                        {
                            dDiffLin = max - min;
                        }
                        // With snapping, the saved minimum plus the difference is rounded with the
                        // major division magnitude. Either way, the new minimum is applied only if
                        // it differs from the current one and stays below the maximum, so this
                        // drag never makes the minimum reach the maximum.
                        if (m_bMouseDragSnapToDiv)
                        {
                            // Snap to Ticks!!

                            double dDivMag = this.m_dMajorDivMagnitude;
                            double newMin = ChartTools.RoundToNearestInterval(m_dMouseDownAxisIntervalSavedMin + dDiffLin, dDivMag);

                            if (newMin != this.m_dMinimum && newMin < this.m_dMaximum)
                                this.SetMinimum(newMin);
                        }
                        else
                        {
                            double dTemp = m_dMouseDownAxisIntervalSavedMin + dDiffLin;

                            if (dTemp != this.m_dMinimum && dTemp < this.m_dMaximum)
                                this.SetMinimum(dTemp);
                        }
                    }
                }
                else
                {
                    // Logarithmic scale
                    double realCoordonate = GetIntervalFromCoordOnPlane(view, rayUnproject, m_dMouseDownAxisIntervalSavedMin);

                    // On a log scale the saved minimum is moved by the world distance dragged
                    // along m_UIPlane, and snapping picks the closest power of m_dLogBase.
                    double newMin = realCoordonate;
                    if (m_bMouseDragSnapToDiv)
                    {
                        newMin = ChartTools.PowerOf10ThatIsClosest(realCoordonate , m_dLogBase);
                    }

                    // Values under m_dZeroLogClamp are raised to it; if the minimum is already at
                    // or below the clamp, the update is skipped.
                    bool bSetUnwanted = false;
                    if (newMin < m_dZeroLogClamp)
                    {
                        newMin = m_dZeroLogClamp;
                        if (this.m_dMinimum <= m_dZeroLogClamp)
                        {
                            bSetUnwanted = true;
                        }
                    }

                    if (!bSetUnwanted && newMin != this.m_dMinimum && newMin < this.m_dMaximum)
                        this.SetMinimum(newMin);

                }
            }
            else if (m_mouseAction == AxisMouseAction.ACTION_DRAG_MAX)
            {
                // The maximum drag mirrors the minimum drag, except that the new maximum must stay
                // above the minimum and its log branch applies no lower clamp.
                m_ePreviousState = UserInteractiveObject.InteractionState.Drag;

                // Linear scale
                if ((m_scaleType == AxisScale.Lin))
                {
                    double min, max;
                    if (GetMouseIntervalValueDifference(ref rayUnproject, view, out min, out max))
                    {
                        double dDiffLin = 0.0;
                        if (m_axisDragNib.m_bReversed)
                        {
                            dDiffLin = min - max;
                        }
                        else
                        {
                            dDiffLin = max - min;
                        }
                        if (m_bMouseDragSnapToDiv)
                        {
                            // Snap to Ticks!!
                            double dDivMag = this.m_dMajorDivMagnitude;
                            double dTemp = ChartTools.RoundToNearestInterval(m_dMouseDownAxisIntervalSavedMax + dDiffLin, dDivMag);

                            if (dTemp != this.m_dMaximum && this.m_dMinimum < dTemp)
                                this.SetMaximum(dTemp);
                        }
                        else
                        {
                            double dTemp = m_dMouseDownAxisIntervalSavedMax + dDiffLin;

                            if (dTemp != this.m_dMaximum && this.m_dMinimum < dTemp)
                                this.SetMaximum(dTemp);
                        }
                    }
                }
                else
                {
                    // Logarithmic scale
                    double realCoordonate = this.GetIntervalFromCoordOnPlane(view, rayUnproject, m_dMouseDownAxisIntervalSavedMax);

                    double newMax = realCoordonate;
                    if (m_bMouseDragSnapToDiv)
                    {
                        // Snap to the closest power of 10
                        newMax = ChartTools.PowerOf10ThatIsClosest(realCoordonate, m_dLogBase);
                    }
                    if (newMax != this.m_dMaximum && this.m_dMinimum < newMax)
                        this.SetMaximum(newMax);
                }
            }

            // True while a nib drag is active or the cursor is over a nib; in that case any state
            // other than Drag becomes IdleOver.
            bool button = m_mouseAction == AxisMouseAction.ACTION_DRAG_MIN || m_mouseAction == AxisMouseAction.ACTION_DRAG_MAX
                || this.m_meMouseSelectionMark == AxisMouseMark3D.MOUSEOVERMARK_3D_STARTMIN || this.m_meMouseSelectionMark == AxisMouseMark3D.MOUSEOVERMARK_3D_ENDMAX;
            if (button && m_ePreviousState != UserInteractiveObject.InteractionState.Drag)
            {
                m_ePreviousState = UserInteractiveObject.InteractionState.IdleOver;
            }

            #endregion

            #region --- Scroll ---
            // A primary press on the axis body starts a scroll when scrolling is allowed and no
            // nib is involved. It saves the same snapshot as a nib drag and returns at once.
            if (this.m_meMouseSelectionMark == AxisMouseMark3D.MOUSEOVERMARK_3D && this.m_bAllowMouseScrolling)
            {
                if (!button)
                {
                    if (eventType == UserInteractiveDeviceEventType.ButtonDown && bLeftPressed)
                    {
                        // MOUSE BUTTON DOWN:
                        this.m_mouseAction = AxisMouseAction.ACTION_SCROLL;
                        this.m_iMouseDownCoordX = this.m_iMouseX;
                        this.m_iMouseDownCoordY = this.m_iMouseY;
                        this.m_dMouseDownAxisIntervalSavedMin = this.m_dMinimum;
                        this.m_dMouseDownAxisIntervalSavedMax = this.m_dMaximum;
                        this.m_dMouseDownAxisDrawStartSaved = m_dDrawStart;
                        this.m_dMouseDownAxisDrawEndSaved = m_dDrawEnd;
                        return true;
                    }
                }
            }
            // Scrolling only reacts to move events and shifts minimum and maximum together.
            if (m_mouseAction == AxisMouseAction.ACTION_SCROLL && eventType == UserInteractiveDeviceEventType.Moved)
            {
                m_ePreviousState = UserInteractiveObject.InteractionState.Drag;

                // MOUSE MOVED
                double newMin;
                double newMax;

                double oldnewMin = this.m_dMinimum;
                double oldnewMax = this.m_dMaximum;

                newMin = oldnewMin;
                newMax = oldnewMax;

                bool bSetUnwanted = false;
                // LINEAR SCALE
                if ((m_scaleType == AxisScale.Lin))
                {
                    double min, max;
                    // Here the difference is start value minus cursor value and the current width
                    // is kept, so the range follows the pointer. Example: saved 0..100, with 40 at
                    // drag start and 50 at the cursor, gives -10, so the range becomes -10..90.
                    if (GetMouseIntervalValueDifference(ref rayUnproject, view, out min, out max))
                    {
                        double dDiffLin = min - max;
                        if ((dDiffLin != 1.0))
                        {

                            double range = this.m_dMaximum - this.m_dMinimum;
                            newMin = m_dMouseDownAxisIntervalSavedMin + dDiffLin;

                            newMax = newMin + range;
                        }
                    }


                }
                else
                {
                    // LOGARITHMIC SCALE
                    // Don't scroll exactly the same distance but the Intervals linear approximation
                    // so that smooth movement is possible.

                    Ray ray = view.RayFromDIPs(new Vector2(m_iMouseDownCoordX, m_iMouseDownCoordY));
                    // On a log scale the mouse-down ray and the current ray are intersected with
                    // m_UIPlane. Their difference along this axis's direction shifts both saved
                    // ends in world coordinates, each converted to a coordinate and back, so both
                    // ends move by the same world distance.
                    Vector3 vecResultOne;
                    m_UIPlane.Intersects(ref ray, out vecResultOne);

                    Vector3 vecResultTwo;
                    m_UIPlane.Intersects(ref rayUnproject, out vecResultTwo);
                   

                    double dimension = 0;
                    float coordDif = 0f;

                    if (this is Axes.AxisX3D)
                    {
                        dimension = view.m_dimensions.m_dWidth;
                        coordDif = vecResultOne.X - vecResultTwo.X;
                    }
                    else if (this is Axes.AxisY3D)
                    {
                        dimension = view.m_dimensions.m_dHeight;
                        coordDif = vecResultOne.Y - vecResultTwo.Y;
                    }
                    else if (this is Axes.AxisZ3D)
                    {
                        dimension = view.m_dimensions.m_dDepth;
                        coordDif = vecResultOne.Z - vecResultTwo.Z;
                    }

                    newMin = GetIntervalFromCoord(GetCoordFromInterval(m_dMouseDownAxisIntervalSavedMin, dimension) + coordDif, dimension);
                    newMax = GetIntervalFromCoord(GetCoordFromInterval(m_dMouseDownAxisIntervalSavedMax, dimension) + coordDif, dimension);
                    // As in the minimum drag, a minimum below m_dZeroLogClamp is raised to it, and
                    // nothing is set while the minimum is already at or below the clamp.
                    if (newMin < m_dZeroLogClamp)
                    {
                        newMin = m_dZeroLogClamp;
                        if (this.m_dMinimum <= m_dZeroLogClamp)
                        {
                            bSetUnwanted = true;
                        }
                    }
                }

                if (!bSetUnwanted)
                {
                    // SetRange runs only when at least one end actually moved.
                    if (newMin != this.m_dMinimum || newMax != this.m_dMaximum)
                    {
                        SetRange(newMin, newMax);
                    }
                }

                // ComposeMouseWheelArgs receives the range from before this move, whether or not
                // the range changed.
                ComposeMouseWheelArgs(oldnewMin, oldnewMax);
            }
            #endregion

            // With no button held, any action ends; the cursor is reset only if an action was
            // running, and the state becomes IdleOver while hovering and Idle otherwise.
            if (bLeftPressed == false && bRightPressed == false)
            {
                if (m_mouseAction != AxisMouseAction.ACTION_NONE)
                {
                    SetChartCursor(MouseCursors.Default);
                }
                m_mouseAction = AxisMouseAction.ACTION_NONE;
                if (this.m_meMouseSelectionMark != AxisMouseMark3D.MOUSEOVERMARK_UNDEFINED)
                {
                    m_ePreviousState = UserInteractiveObject.InteractionState.IdleOver;
                }
                else
                {
                    m_ePreviousState = UserInteractiveObject.InteractionState.Idle;
                }
            }

            // Button up ends the action, and a non-idle state becomes Release with the data
            // flagged as changed.
            if (eventType == UserInteractiveDeviceEventType.ButtonUp)
            {
                m_mouseAction = AxisMouseAction.ACTION_NONE;
                if (m_ePreviousState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_ePreviousState = UserInteractiveObject.InteractionState.Release;
                    this.m_dataChanged = true;
                }
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonClicked)
            {
                // Clicks and double clicks over any part of the axis set the Selected and Open
                // states.
                if (this.m_meMouseSelectionMark != AxisMouseMark3D.MOUSEOVERMARK_UNDEFINED)
                    m_ePreviousState = UserInteractiveObject.InteractionState.Selected;
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
            {
                if (this.m_meMouseSelectionMark != AxisMouseMark3D.MOUSEOVERMARK_UNDEFINED)
                    m_ePreviousState = UserInteractiveObject.InteractionState.Open;
            }

            // A change of mark, action or state since the start of the call counts as a change.
            // m_dataChanged is set to exactly that result, so a true set earlier in this call
            // holds only if one of them also changed.
            m_bStateChanged = (axisMouseMarkOld != this.m_meMouseSelectionMark || mouseActionOld != this.m_mouseAction || oldPressedState != m_ePreviousState);

            this.m_dataChanged = m_bStateChanged;

            // m_ePreviousStateSaved is not written in this method, and a difference from it also
            // returns true.
            return m_bStateChanged || m_ePreviousState != m_ePreviousStateSaved;
        }

        /// <summary>
        /// Calculates the value that the mouse drag moves the given value to,
        /// using the axis range saved when the mouse button was pressed.
        /// </summary>
        /// <param name="view">3D view</param>
        /// <param name="ray">Ray coming from the current mouse position</param>
        /// <param name="value">Value at the mouse down moment</param>
        /// <returns>Moved value</returns>
        private double GetIntervalFromCoordOnPlane(View3DBase view, Ray ray, double value)
        {
            // Both the mouse-down ray and the current ray are intersected with m_UIPlane, and the
            // difference of the hits along this axis is the distance dragged.
            Ray rayMouseDown = view.RayFromDIPs(new Vector2(m_iMouseDownCoordX, m_iMouseDownCoordY));
            Vector3 vecMouseDown;
            m_UIPlane.Intersects(ref rayMouseDown, out vecMouseDown);
            Vector3 vecCurrent;
            m_UIPlane.Intersects(ref ray, out vecCurrent);

            double coord = 0;
            double dimension = 0;

            double min = m_dMinimum;
            double max = m_dMaximum;
            double drawEnd = m_dDrawEnd;
            double drawStart = m_dDrawStart;

            // The live range and draw span are swapped for the mouse-down values, so the
            // conversions below use the axis as it was when the drag began; they are restored
            // before returning.
            m_dMinimum = m_dMouseDownAxisIntervalSavedMin;
            m_dMaximum = m_dMouseDownAxisIntervalSavedMax;
            m_dDrawStart = m_dMouseDownAxisDrawStartSaved;
            m_dDrawEnd = m_dMouseDownAxisDrawEndSaved;

            if (this is Axes.AxisX3D)
            {
                float coordValue = GetCoordFromInterval(value, view.m_dimensions.m_dWidth);
                float coordDif;
                // The sign of the dragged distance flips when the drag nibs are reversed.
                if (m_axisDragNib.m_bReversed)
                    coordDif = vecMouseDown.X - vecCurrent.X;
                else
                    coordDif = vecCurrent.X - vecMouseDown.X;
                coord = coordValue + coordDif;
                dimension = view.m_dimensions.m_dWidth;
            }
            else if (this is Axes.AxisY3D)
            {
                float coordValue = GetCoordFromInterval(value, view.m_dimensions.m_dHeight);
                float coordDif;
                if (m_axisDragNib.m_bReversed)
                    coordDif = vecMouseDown.Y - vecCurrent.Y;
                else
                    coordDif = vecCurrent.Y - vecMouseDown.Y;
                coord = coordValue + coordDif;
                dimension = view.m_dimensions.m_dHeight;
            }
            else if (this is Axes.AxisZ3D)
            {
                float coordValue = GetCoordFromInterval(value, view.m_dimensions.m_dDepth);
                float coordDif;
                if (m_axisDragNib.m_bReversed)
                    coordDif = vecMouseDown.Z - vecCurrent.Z;
                else
                    coordDif = vecCurrent.Z - vecMouseDown.Z;
                coord = coordValue + coordDif;
                dimension = view.m_dimensions.m_dDepth;
            }

            // Example with the linear mapping: width 200 and saved range 0..100 map value 20 to
            // -60; a drag of 10 world units gives -50, which converts back to 25.
            double result = GetIntervalFromCoord(coord, dimension);

            m_dMinimum = min;
            m_dMaximum = max;
            m_dDrawStart = drawStart;
            m_dDrawEnd = drawEnd;
            return result;
        }
        
        /// <summary>
        /// Returns the axis values at the drag start position and at the given ray,
        /// using the axis range saved when the mouse button was pressed.
        /// </summary>
        /// <param name="ray">Ray coming from the mouse position</param>
        /// <param name="view">3D view</param>
        /// <param name="valueAtDragStart">Value at the drag start position</param>
        /// <param name="valueAtRay">Value at the given ray</param>
        /// <returns>True if success.</returns>
        internal bool GetMouseIntervalValueDifference(ref Ray ray, View3DBase view, out double valueAtDragStart, out double valueAtRay)
        {
            valueAtDragStart = 0;
            valueAtRay = 0;
            // The start ray is built from m_iDragStartX/Y, not from the mouse-down coordinates
            // saved in this class.
            Ray raymouseNew = view.RayFromDIPs(new Vector2(m_iDragStartX, m_iDragStartY));

            Vector3 vecResultOne = default(Vector3);
            Vector3 vecResultTwo = default(Vector3);

            m_UIPlane.Intersects(ref raymouseNew, out vecResultOne);
            m_UIPlane.Intersects(ref ray, out vecResultTwo);

            double coordConcernedOne = 0;
            double coordConcernedTwo = 0;
            double dimension;

            // Only the three concrete axis types are handled, and any other type returns false
            // with both values at 0. Extents come from the chart's m_view3D, while the view
            // parameter only builds the start ray.
            if (this is Axes.AxisX3D)
            {
                coordConcernedOne = vecResultOne.X;
                coordConcernedTwo = vecResultTwo.X;
                dimension = m_chart.m_view3D.m_dimensions.m_dWidth;
            }
            else if (this is Axes.AxisY3D)
            {
                coordConcernedOne = vecResultOne.Y;
                coordConcernedTwo = vecResultTwo.Y;
                dimension = m_chart.m_view3D.m_dimensions.m_dHeight;
            }
            else if (this is Axes.AxisZ3D)
            {
                coordConcernedOne = vecResultOne.Z;
                coordConcernedTwo = vecResultTwo.Z;
                dimension = m_chart.m_view3D.m_dimensions.m_dDepth;
            }
            else
            {
                return false;
            }

            double min1 = m_dMinimum;
            double max1 = m_dMaximum;

            // Only minimum and maximum are swapped for the saved ones, since the linear
            // GetIntervalFromCoord reads no other range state; they are restored right after.
            m_dMinimum = m_dMouseDownAxisIntervalSavedMin;
            m_dMaximum = m_dMouseDownAxisIntervalSavedMax;

            valueAtDragStart = GetIntervalFromCoord(coordConcernedOne, dimension);
            valueAtRay = GetIntervalFromCoord(coordConcernedTwo, dimension);

            m_dMinimum = min1;
            m_dMaximum = max1;
            return true;
        }

        /// <summary>
        /// Returns the axis values at the view's mouse down position and at the given position,
        /// for the given saved range.
        /// </summary>
        internal void GetMouseIntervalValues(int x, int y, double savedMin, double savedMax, out double valueAtDragStart, out double valueAtPosition)
        {
            // Temporarily sets the drag start to the current view's mouse-down point and restores
            // it afterwards. The mouse position and saved range written here stay in the fields
            // after return.
            int dragStartX = m_iDragStartX;
            int dragStartY = m_iDragStartY;
            m_iDragStartX = m_chart.CurrentView3D.m_pnMouseDownCoord.X;
            m_iDragStartY = m_chart.CurrentView3D.m_pnMouseDownCoord.Y;
            m_iMouseX = x;
            m_iMouseY = y;
            m_dMouseDownAxisIntervalSavedMin = savedMin;
            m_dMouseDownAxisIntervalSavedMax = savedMax;
            Ray ray = m_chart.CurrentView3D.RayFromDIPs(new Vector2(x, y));
            GetMouseIntervalValueDifference(ref ray, m_chart.CurrentView3D, out valueAtDragStart, out valueAtPosition);
            m_iDragStartX = dragStartX;
            m_iDragStartY = dragStartY;
        }

        /// <summary>
        /// Sets the chart cursor by the interaction state.
        /// </summary>
        public override void SetProperCursor()
        {
            // While selecting or hovering, the 3D scroll cursor shows when nib scaling applies or
            // scrolling is allowed, and the default cursor shows otherwise; Release, Drag and
            // Selected always show the scroll cursor.
            if (m_ePreviousState == UserInteractiveObject.InteractionState.Selecting)
            {
                if (m_bAllowMouseScaling
                    && (m_mouseAction == AxisMouseAction.ACTION_DRAG_MIN || m_mouseAction == AxisMouseAction.ACTION_DRAG_MAX))
                {
                    SetChartCursor(MouseCursors.Scroll3D);
                }
                else if (m_bAllowMouseScrolling)
                {
                    SetChartCursor(MouseCursors.Scroll3D);
                }
                else
                {
                    SetChartCursor(MouseCursors.Default);
                }
            }
            else if (m_ePreviousState == UserInteractiveObject.InteractionState.IdleOver)
            {
                if (m_bAllowMouseScaling
                    && (m_meMouseSelectionMark == AxisMouseMark3D.MOUSEOVERMARK_3D_STARTMIN || m_meMouseSelectionMark == AxisMouseMark3D.MOUSEOVERMARK_3D_ENDMAX))
                {
                    SetChartCursor(MouseCursors.Scroll3D);
                }
                else if (m_bAllowMouseScrolling)
                {
                    SetChartCursor(MouseCursors.Scroll3D);
                }
                else
                {
                    SetChartCursor(MouseCursors.Default);
                }
            }
            else if (m_ePreviousState == UserInteractiveObject.InteractionState.Release
                || m_ePreviousState == UserInteractiveObject.InteractionState.Drag
                || m_ePreviousState == UserInteractiveObject.InteractionState.Selected)
            {
                SetChartCursor(MouseCursors.Scroll3D);
            }
            else
            {
                SetChartCursor(MouseCursors.Default);
            }
        }

        /// <summary>
        /// Checks if the position is over the axis.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (m_chart == null || m_chart.m_rd == null)
            {
                return false;
            }
            // The position is converted from DIPs when asked, but IsRayOverAxis does not use x and
            // y. The hit test runs on the ray stored by the last Process3D or IsRayOverAxis call,
            // and its mark is written straight into m_meMouseSelectionMark.
            float distance = 0f;
            if (useDIP)
            {
                UserInteractiveObject.DipsToPixels(ref x, ref y);
            }
            return IsRayOverAxis(x, y, m_ray, out distance, out m_meMouseSelectionMark);
        }

        internal bool IsRayOverAxis(int x, int y, Ray ray, out float distance, out AxisMouseMark3D mark)
        {
            distance = float.MaxValue;
            mark = AxisMouseMark3D.MOUSEOVERMARK_UNDEFINED;
            m_ray = ray;
            if (!m_bUserInteraction)
            {
                return false;
            }
            // A zero-size axis box leaves the axis with no world bounds to test, so nothing is
            // hit.
            if ((m_thisWorldBoundingBox.Maximum - m_thisWorldBoundingBox.Minimum).LengthSquared() == 0f)
            {
                return false;
            }
            Vector3 hit = default(Vector3);
            // Tests run in a fixed order and the first hit wins: the minimum nib, the maximum nib,
            // then the axis body or its scroll area. A nib therefore takes precedence even when
            // the body is hit nearer the camera, and each hit records its distance and flags data
            // as changed.
            if (ray.Intersects(ref m_axisDragNibMinWorldBoundingBox, out hit))
            {
                distance = Vector3.Distance(ray.Position, hit);
                mark = AxisMouseMark3D.MOUSEOVERMARK_3D_STARTMIN;
                m_dataChanged = true;
                m_lastMouseIntersectionWithBoundingBoxDistance = distance;
                return true;
            }
            if (ray.Intersects(ref m_axisDragNibMaxWorldBoundingBox, out hit))
            {
                distance = Vector3.Distance(ray.Position, hit);
                mark = AxisMouseMark3D.MOUSEOVERMARK_3D_ENDMAX;
                m_dataChanged = true;
                m_lastMouseIntersectionWithBoundingBoxDistance = distance;
                return true;
            }
            bool bHit = ray.Intersects(ref m_thisWorldBoundingBox, out hit);
            if (!bHit)
            {
                bHit = ray.Intersects(ref m_axisDragNibScrollWorldBoundingBox, out hit);
            }
            if (bHit)
            {
                distance = Vector3.Distance(ray.Position, hit);
                mark = AxisMouseMark3D.MOUSEOVERMARK_3D;
                m_dataChanged = true;
                m_lastMouseIntersectionWithBoundingBoxDistance = distance;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tests only the scroll area and leaves the mouse mark untouched.
        /// </summary>
        internal bool IsRayOverScrollArea(Ray ray, out float distance)
        {
            distance = float.MaxValue;
            m_ray = ray;
            Vector3 hit;
            if (ray.Intersects(ref m_axisDragNibScrollWorldBoundingBox, out hit))
            {
                distance = Vector3.Distance(ray.Position, hit);
                return true;
            }
            return false;
        }

        #endregion

        #region --- GetMajorTicks ---

        /// <summary>
        /// Gets the major tick values.
        /// </summary>
        /// <returns></returns>
        public double[] GetMajorTicks()
        {
            // Special case
            if (this.m_majorDivisions != null)
            {
                // A set m_majorDivisions array is returned as is, before any scale is considered.
                return this.m_majorDivisions;
            }

            if ((m_scaleType == AxisScale.Lin))
            {
                // Linear ticks are m_iGridDivCount equal steps plus both ends. Example: 0..100
                // with 4 divisions gives 0, 25, 50, 75, 100. With a count of 0 the single element
                // is first the minimum and then overwritten with the maximum.
                double[] divTemp = new double[m_iGridDivCount + 1];

                // Offset
                double offset = (m_dMaximum - m_dMinimum) / m_iGridDivCount;

                divTemp[0] = m_dMinimum;
                for (int i = 1; i < m_iGridDivCount; i++)
                {
                    divTemp[i] = m_dMinimum + i * offset;
                }

                // Last item must be exactly m_dMaximum
                divTemp[m_iGridDivCount] = m_dMaximum;
                return divTemp;
            }
            else
            {
                return mathMakeUnyComplicatedRangeLog();
            }
        }

        #endregion

        #region --- GetIntervalFromCoord2, in interaction ---

        /// <summary>
        /// Calculates an interval position from the ray. Mouse interaction.
        /// </summary>
        /// <param name="ray"></param>
        /// <returns></returns>
        internal double GetIntervalFromCoord2(Ray ray)
        {
            // The ray is intersected with the scroll area box, and the hit's coordinate along
            // m_dimension is converted with the view's matching extent; a miss, or a dimension
            // outside X, Y and Z, gives NaN.
            Vector3 vecResult;
            if (ray.Intersects(ref m_axisDragNibScrollWorldBoundingBox, out vecResult))
            {
                if ((int)this.m_dimension == (int)AxisDimension3D.X)
                {
                    return GetIntervalFromCoord(vecResult.X, this.m_chart.CurrentView3D.m_dimensions.m_dWidth);
                }
                else if (this.m_dimension == AxisDimension3D.Y)
                {
                    return GetIntervalFromCoord(vecResult.Y, this.m_chart.CurrentView3D.m_dimensions.m_dHeight);
                }
                else if (this.m_dimension == AxisDimension3D.Z)
                {
                    return GetIntervalFromCoord(vecResult.Z, this.m_chart.CurrentView3D.m_dimensions.m_dDepth);
                }
            }

            return System.Double.NaN;
        }

        internal float GetCoordFromWall(Ray ray)
        {
            // Same intersection as GetIntervalFromCoord2, but the raw world coordinate is returned
            // without conversion.
            Vector3 vecResult;
            if (ray.Intersects(ref m_axisDragNibScrollWorldBoundingBox, out vecResult))
            {
                if ((int)this.m_dimension == (int)AxisDimension3D.X)
                {
                    return vecResult.X;
                }
                else if (this.m_dimension == AxisDimension3D.Y)
                {
                    return vecResult.Y;
                }
                else if (this.m_dimension == AxisDimension3D.Z)
                {
                    return vecResult.Z;
                }
            }

            return System.Single.NaN;
        }
        #endregion

        #region --- Misc -----


        /// <summary>
        /// Return major tick index in CustomTicks collection.
        /// </summary>
        /// <param name="dMajorTickValue"></param>
        /// <returns></returns>
        internal int GetMajorTickCustomIndex(double dMajorTickValue)
        {
            // Exact floating-point equality is used and the first match wins; no list, an empty
            // list or no match gives -1.
            if (this.m_listCustomAxisTicks != null && 0 < this.m_listCustomAxisTicks.Count)
            {
                for (int i = 0; i < this.m_listCustomAxisTicks.Count; i++)
                {
                    if (m_listCustomAxisTicks[i].m_dValue == dMajorTickValue)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Frees the draw data and notifies the change.
        /// </summary>
        /// <param name="o"></param>
        /// <param name="source"></param>
        /// <param name="dataModified"></param>
        /// <param name="description"></param>
        internal override void DataChanged(object o, object source, uint dataModified, string description)
        {
            // Draw data is freed before the change is forwarded, with this axis as the sender
            // whatever o was.
            FreeDrawData();
            base.DataChanged(this, source, dataModified, description);
        }

        /// <summary>
        /// Sets the parent and propagates this axis as the parent of its child objects.
        /// </summary>
        /// <param name="o"></param>
        internal override bool SetParent(IChartNodeInt o)
        {
            // The result is true if the base call or any child's SetParent returned true, and the
            // text list is created here when it is missing.
            bool bRet = base.SetParent(o);


            // Create plane change support lists
            if (this.m_listMajorTexts == null)
                m_listMajorTexts = new List<BatchTextDrawItem>();

            if (this.m_material != null)
                bRet |= m_material.SetParent(this);

            if (this.m_title != null)
                bRet |= this.m_title.SetParent(this);

            if (this.m_units != null)
                bRet |= this.m_units.SetParent(this);

            if (this.m_axisDragNib != null)
                bRet |= this.m_axisDragNib.SetParent(this);

            return bRet;
        }

        #endregion

        #region --- Public properties ---

        /// <summary>
        /// Owner view.
        /// </summary>
        [Browsable(false)]
        [Description("Owner view.")]
        public View3DBase OwnerView
        {
            get
            {
                // Null when the owner is not a View3DBase.
                return m_ownerView as View3DBase;
            }
        }

        /// <summary>
        /// Alignment in the corner of 3D chart space.
        /// </summary>
        [Description("Alignment in the corner of 3D chart space.")]
        [DefaultValue(AxisAlignment3D.Outside)]
        public AxisAlignment3D CornerAlignment
        {
            get
            {
                return m_alignment;
            }
            set
            {
                m_alignment = value;
                // DataChanged also frees the draw data, so the cached buffers are released before
                // the change is reported.
                FreeDrawData();
                DataChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Axis title.
        /// </summary>
        [Description("Axis title.")]
        public AxisTitle3D Title
        {
            get
            {
                return m_title;
            }
            set
            {
                SetTitle(value);
                DataChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Axis units.
        /// </summary>
        [Description("Axis units.")]
        public AxisTitle3D Units
        {
            get
            {
                return m_units;
            }
            set
            {
                SetUnits(value);
                DataChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Set true if you want to have low values higher and the high values lower on the graph.
        /// </summary>
        [Description("Set true if you want to have low values higher and the high values lower on the graph.")]
        [DefaultValue(false)]
        public bool Reversed
        {
            get
            {
                return m_bReversed;
            }
            // The change code 2048 is passed on to DataChanged; LabelTicksGap passes 2 and the
            // other setters 0.
            set
            {
                m_bReversed = value; 
                DataChanged(this, this, 2048u, "");
            }
        }

        /// <summary>
        /// Axis material.
        /// </summary>
        [Description("Axis material.")]
        public Material3D Material
        {
            get
            {
                return m_material;
            }
            set
            {
                SetMaterial(value);
                DataChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Scale nib appearance.
        /// </summary>
        [Description("Scale nib appearance.")]
        public AxisDragNib3D ScaleNibs
        {
            get
            {
                return m_axisDragNib;
            }
            set
            {
                SetAxisDragNib(value);
                DataChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Enable axis min and max values adjustment by user.
        /// </summary>
        [Description("Enable axis min and max values adjustment by user.")]
        [DefaultValue(true)]
        public bool AllowScaling
        {
            get
            {
                return m_bAllowMouseScaling;
            }
            set
            {
                m_bAllowMouseScaling = value;
                DataChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Enable axis scrolling by user.
        /// </summary>
        [Description("Enable axis scrolling by user.")]
        [DefaultValue(true)]
        public bool AllowScrolling
        {
            get
            {
                return m_bAllowMouseScrolling;
            }
            set
            {
                m_bAllowMouseScrolling = value;
                DataChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Gap between labels and ticks. Value is in world coordinate values.
        /// </summary>
        [Description("Gap between labels and ticks. Value is in world coordinate values.")]
        [DefaultValue(0.5f)]
        public double LabelTicksGap
        {
            get
            {
                return m_dLabelTickGap;
            }
            set
            {
                // Negative gaps are stored as 0.
                if (value >= 0)
                    m_dLabelTickGap = value;
                else
                    m_dLabelTickGap = 0;
                DataChanged(this, this, 2u, "");
            }
        }

        /// <summary>
        /// Enable axis scrolling or scaling snaps to divisions.
        /// </summary>
        [Description("Enable axis scrolling or scaling snaps to divisions.")]
        [DefaultValue(false)]
        public bool DragSnapToDiv
        {
            get
            {
                return m_bMouseDragSnapToDiv;
            }
            set
            {
                m_bMouseDragSnapToDiv = value;
                // Enabling snapping also turns KeepDivCountOnRangeChange off; disabling it leaves
                // that setting as it is.
                if (m_bMouseDragSnapToDiv == true)
                {
                    this.KeepDivCountOnRangeChange = false;
                }
                DataChanged(this, this, 0u, "");
            }
        }

        #endregion

        #region --- Constructor ---

        /// <summary>
        /// Sets up the axis defaults and child objects.
        /// </summary>
        protected override void Construct()
        {
            // Base defaults are applied first, then the 3D defaults: the default YAxis color as
            // axis color, thickness 0.5, range 0..100 and label gap 0.5. The material, title,
            // units and drag nib are created next, and the text list is allocated last.
            base.Construct();

            // Axis styles
            // Axis line style
            ChartTools.ColorToUI(ref m_axisColorUI, DefaultColors.YAxis, ref m_axisColorInternal);

            m_dAxisThickness = 0.5;
            m_alignment = AxisAlignment3D.Outside;

            m_dMinimum = 0;
            m_dMaximum = 100;
            m_dLabelTickGap = 0.5;

            // Axis
            CreateMaterial();
            CreateTitle();
            CreateUnits();
            CreateDragNib();

            m_listMajorTexts = new List<BatchTextDrawItem>();
        }

        #endregion
        }
}
