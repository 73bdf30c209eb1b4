/*
 * Stores a bar series' data points in an array that add, delete, sort, load and clear replace with
 * a new array rather than resize, with m_lockValues held around most of those swaps and the Values
 * dependency property mirroring the current array. The visual parts (fill, shadow, label style and
 * title) are created in Construct and replaced through property-changed callbacks. Each callback
 * returns early when the incoming object equals the field, so the Create methods can assign the
 * field first and then push it into the property without it being disposed. Drawing results live
 * in xmipi. Its rectangle list gcdkn and index list gcdkq feed hit testing, GetBarRectangles and
 * the nearest-data-point search, while hfyjz copies clipped rectangles into m_visibleBarRectangles
 * for the simpler hit test. FreeDrawData and Dispose release these drawing structures and the
 * owned sub-objects.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Arction.Wpf.ChartingMVVM.DataCursor;
using Arction.Wpf.ChartingMVVM.Titles;

using Arction.RenderingEngine;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM.SeriesXY {


    //Custom Controls
    #region --- class BarSeries : SeriesBaseXY, IDataCursor<PointDouble2D> ---

	[Serializable]
	[System.ComponentModel.Description("Bars series present the data as vertical column(s).")]
    public class BarSeries : SeriesBaseXY, IDataCursor<PointDouble2D> {

        //Bar Properties


        #region -------- Private Fields --------

        //Values
        internal BarSeriesValue[] m_aValues = new BarSeriesValue[0];
        /// <summary>
        /// Guards the replacement of m_aValues in Clear, DeleteValue, DeleteValuesBeforeX,
        /// AddValue, SetValue and the Values property callback hfyki.
        /// </summary>
        protected object m_lockValues = new object();
        const int ciValuesInitialSize = 0;

        //Border
        internal double m_dBorderWidth = 1.0;
        /// <summary>
        /// WPF-side border colour; SetBorderColor derives the rendering colour xmiav from it, and
        /// OnDeserialized relies on it surviving serialization to rebuild xmiav.
        /// </summary>
        Color m_colorBorderUI;

        //Bar Properties
        internal int m_iBarThickness = 40;

        //Title
        internal SeriesTitle m_title;

        //Fill
        internal Fill m_fill;

        internal BarLabelsStyle m_labelStyle;

        //Shadow
        internal Shadow m_shadow;

        //base level
        internal double m_dBaseLevel = 0d;


        //DrawData
        [NonSerialized]
        internal DrawData xmiph;

        /// <summary>
        /// Disposed both in FreeDrawData and in wwikr, so it is released on a full draw-data reset
        /// and on a legend-only reset.
        /// </summary>
        [NonSerialized]
        internal DrawData xmiil;

        /// <summary>
        /// Holds the per-draw lists read here: gcdkn (rectangles), gcdkq (value index per
        /// rectangle), gcdko (bar end value per rectangle) and gcdkp (disposable items trimmed by
        /// hfyka).
        /// </summary>
        [NonSerialized]
        internal ryecs xmipi;

        /// <summary>
        /// Filled only by hfyjz, which appends, and emptied only in FreeDrawData; the first
        /// IsPositionOver overload reads it.
        /// </summary>
        [NonSerialized]
        private List<RectangleRD> m_visibleBarRectangles = new List<RectangleRD>();

        //Color for bar line
        [NonSerialized]
        internal ColorRD xmiav = ColorRD.FromArgb(128, ColorRD.Black);
        /// <summary>
        /// Disposed and set to null in wwikr and Dispose.
        /// </summary>
        internal Fill m_fillLegendIcon;

        /// <summary>
        /// Cleared whenever hfyki installs a new values array and after deserialization.
        /// </summary>
        internal bool m_bValuesCreatedByDesignerRandomizer;
        /// <summary>
        /// Backing delegate for OldDataDropped; the event accessors update it with a
        /// compare-exchange loop, and it is not serialized, so handlers are not restored after
        /// deserialization.
        /// </summary>
        [NonSerialized]
        OldDataDroppedEventHandler m_oldDataDropped;

		#endregion

		#region --- Construct ---

        //*Constructors*
        /// <summary>
        /// Standalone Constructor (cannot render, cannot have parent).
        /// </summary>
        public BarSeries() {
            // Without base(ownerView), no axes are assigned here, so only the sub-objects come
            // into existence.
            Construct();
        }

        /// <summary>
        /// Axes are stored before Construct runs. xmiaq takes the X axis and xmiar takes the Y
        /// axis, the pair GetNearestDataPoint later uses to turn cursor pixels into axis values.
        /// </summary>
        public BarSeries(Views.ViewXY.ViewXY ownerView, Axes.AxisX axisX, Axes.AxisY axisY)
            : base(ownerView) {

            this.xmiar = axisY;
            this.xmiaq = axisX;

            this.eyyjr(ownerView);

            this.Construct();
        }

		/// <summary>
		/// Order matters. xmipi is created before anything can read its lists, and each Create
		/// method assigns its field before calling SetCurrentValue. The matching callback (for
		/// example hfykd for Fill) then finds the field already equal to the new value and returns
		/// without disposing it.
		/// </summary>
		protected override void Construct() {
            base.Construct();

            xmipi = new ryecs(this);

            //Line
            this.m_colorBorderUI = ExtensionsClass.jdozb(xmiav);
            // m_colorBorderUI is set first, so hfykg sees an equal colour and returns instead of
            // running SetBorderColor and ckvgs.
            this.SetCurrentValue(BorderColorProperty, this.m_colorBorderUI);

            //*Others*
            this.CreateFill();
            this.CreateShadow();
            this.CreateLabelStyle();
            this.CreateTitle();
        }

        /// <summary>
        /// Disposes any previous fill before creating a new one. xjasu fills both the colour and
        /// the gradient colour from the same default, taking the render-side field and its UI twin
        /// by reference.
        /// </summary>
        private void CreateFill() {
            m_fill?.Dispose();
            m_fill = new Fill(this);

            //Set Color
            ChartTools.xjasu(ref m_fill.xmhzk, ExtensionsClass.jdoza(DefaultColors.srgjr), ref m_fill.m_colorUI);
            ChartTools.xjasu(ref m_fill.xmhzo, ExtensionsClass.jdoza(DefaultColors.srgjr), ref m_fill.m_colorGradientUI);
            // The UI colours are pushed into the Fill's own dependency properties so that reading
            // Color or GradientColor on it returns the defaults just written.
            m_fill.SetCurrentValue(Fill.ColorProperty, this.m_fill.m_colorUI);
            m_fill.SetCurrentValue(Fill.GradientColorProperty, this.m_fill.m_colorGradientUI);

            this.SetCurrentValue(FillProperty, m_fill);
        }

        private void CreateShadow() {
            m_shadow?.Dispose();

            m_shadow = new Shadow(this);

            this.SetCurrentValue(ShadowProperty, m_shadow);
        }

        private void CreateLabelStyle() {
            m_labelStyle?.Dispose();

            m_labelStyle = new BarLabelsStyle(this);

            this.SetCurrentValue(LabelStyleProperty, m_labelStyle);
        }

        /// <summary>
        /// The old title is not disposed here; SetTitle disposes it before a null argument leads to
        /// this call.
        /// </summary>
        private void CreateTitle() {
            this.m_title = new SeriesTitle(this);
            SetCurrentValue(TitleProperty, m_title);
        }

        /// <summary>
        /// Sub-objects are disposed only when disposing is true, but the fields are nulled either
        /// way. After Dispose, members that dereference them, such as ValuesCount reading
        /// m_aValues.Length, can no longer be called.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (xmiph != null)
                    DrawData.DisposeAndNull(ref xmiph);

                xmipi?.Dispose();


                m_shadow?.Dispose();
                m_title?.Dispose();
                m_fill?.Dispose();
                m_labelStyle?.Dispose();
                m_fillLegendIcon?.Dispose();
            }
            m_aValues = null;
            xmipi = null;
            m_shadow = null;
            m_title = null;
            m_fill = null;
            m_labelStyle = null;
            m_fillLegendIcon = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Fields marked NonSerialized come back unset after deserialization. xmipi and the
        /// visible-rectangle list are rebuilt here, and xmiav is recomputed from the serialized
        /// m_colorBorderUI through SetBorderColor.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized (System.Runtime.Serialization.StreamingContext context) {
            xmipi = new ryecs(this);
            m_visibleBarRectangles = new List<RectangleRD>();
            m_bValuesCreatedByDesignerRandomizer = false;

            this.SetBorderColor(this.m_colorBorderUI);
        }

        /// <summary>
        /// Hands the title text to the caller through the out parameter and returns
        /// m_bShowInLegendBox, so a false result means the series is left out of the legend box.
        /// </summary>
        internal override bool wwiko(out string text) {
            text = m_title.m_strTitleText;
            return m_bShowInLegendBox;
        }

        internal override ColorRD wwikp() {
            return m_title.xmhzk;
        }

        internal override SeriesTitle wwikq() {
            return m_title;
        }

		#endregion

		#region --- Methods ---

		/// <summary>
		/// Runs the base step first. When m_shadow is null, Construct creates all four sub-objects
		/// and only the base result is returned. Otherwise each existing sub-object gets the same
		/// call with this series as parent, and the results are ORed, so one true from any of them
		/// makes the whole call return true.
		/// </summary>
		internal override bool yspxo(IChartNodeInt parent) {
            var num = base.yspxo(parent);
            if (this.m_shadow == null)
                this.Construct();
            else {
                if (this.m_shadow != null)
                    num |= this.m_shadow.yspxo(this);
                if (this.m_fill != null)
                    num |= this.m_fill.yspxo(this);
                if (this.m_labelStyle != null)
                    num |= this.m_labelStyle.yspxo(this);
                if (this.m_title != null)
                    num |= this.m_title.yspxo(this);
            }
            return num;
        }

        /// <summary>
        /// Disposes the current title before taking the new one. A null argument is replaced by a
        /// fresh title through CreateTitle, so m_title is not left null by this path.
        /// </summary>
        private void SetTitle(SeriesTitle title) {
            if (this.m_title != null)
                this.m_title.Dispose();
            this.m_title = title;
            if (this.m_title != null)
                this.m_title.yspxo(this);
            else
                this.CreateTitle();
        }

        /// <summary>
        /// The identity check keeps a reassignment of the same fill from disposing the object that
        /// is about to be kept.
        /// </summary>
        private void SetFill(Fill fill) {
            if (this.m_fill == fill)
                return;
            if (this.m_fill != null)
                this.m_fill.Dispose();
            this.m_fill = fill;
            if (this.m_fill != null)
                this.m_fill.yspxo(this);
            else
                this.CreateFill();
        }

        /// <summary>
        /// A null argument is replaced by a new default through CreateLabelStyle; otherwise the
        /// given style is attached to this series with yspxo.
        /// </summary>
        private void SetLabelStyle(BarLabelsStyle labelStyle) {
            if (this.m_labelStyle != null)
                this.m_labelStyle.Dispose();

            this.m_labelStyle = labelStyle;
            if (this.m_labelStyle != null)
                this.m_labelStyle.yspxo(this);
            else
                this.CreateLabelStyle();
        }

        /// <summary>
        /// A null shadow is replaced with a new default through CreateShadow, so m_shadow is
        /// non-null after this call.
        /// </summary>
        private void SetShadow(Shadow shadow) {
            this.m_shadow = shadow;
            if (this.m_shadow != null)
                this.m_shadow.yspxo(this);
            else
                this.CreateShadow();
        }

        /// <summary>
        /// Keeps m_colorBorderUI and the rendering colour xmiav in step by deriving the second from
        /// the first with jdoza.
        /// </summary>
        private void SetBorderColor(Color color) {
            this.m_colorBorderUI = color;
            this.xmiav = ExtensionsClass.jdoza(this.m_colorBorderUI);
        }

        /// <summary>
        /// Clear all data in the series.
        /// </summary>
        public override void Clear () {
            // A new empty array replaces the old one under the lock rather than being cleared in
            // place, so a caller still holding the old array keeps its contents.
            lock (m_lockValues) {
                m_aValues = new BarSeriesValue[0];
            }
            // Passes flag 32U, the same flag hfyki gives ckvgs when the Values property changes.
            yspxn(this, this, 32U, "");
        }

        /// <summary>
        /// Comparison for List.Sort ordering by Value ascending: values 2 and 5 give -1, and equal
        /// values give 0.
        /// </summary>
        internal int hfyjx (BarSeriesValue first, BarSeriesValue second) {
            if (first.Value < second.Value)
                return -1;
            if (first.Value == second.Value)
                return 0;
            return 1;
        }

        /// <summary>
        /// Reverse of hfyjx for descending order: 2 against 5 gives 1, so 5 sorts first.
        /// </summary>
        internal int hfyjy(BarSeriesValue first, BarSeriesValue second) {
            if (first.Value < second.Value)
                return 1;
            if (first.Value == second.Value)
                return 0;
            return -1;
        }

        /// <summary>
        /// Releases state that the next draw rebuilds: the title's draw data, xmipi through gnffl,
        /// the clipped hit-test rectangles, both DrawData fields, and the fill's data through
        /// yidqo.
        /// </summary>
        internal override void FreeDrawData(bool freeAll = false) {
            base.FreeDrawData(freeAll);

            m_title?.FreeDrawData();

            xmipi?.gnffl();

            // Must be emptied here because hfyjz only appends; without it, rectangles from earlier
            // draws would keep registering in IsPositionOver.
            m_visibleBarRectangles?.Clear();

            
            DrawData.DisposeAndNull(ref xmiph);
            DrawData.DisposeAndNull(ref xmiil);

            m_fill?.yidqo();
        }

        /// <summary>
        /// Resets only legend-related resources: xmiil and the legend icon fill, which is nulled
        /// after disposal.
        /// </summary>
        internal override void wwikr() {
            base.wwikr();
            DrawData.DisposeAndNull(ref xmiil);
            m_fillLegendIcon?.Dispose();
            m_fillLegendIcon = null;
        }

        /// <summary>
        /// Copies the rectangles in xmipi.gcdkn into m_visibleBarRectangles after clipping each one
        /// to clipRectangle. A clip width of zero or less means no clipping, and rectangles whose
        /// width is not positive after clipping are skipped.
        /// </summary>
        internal void hfyjz(RectangleRD clipRectangle) {
            if (xmipi == null || xmipi.gcdkn == null)
                return;
            foreach (RectangleRD rectangle in xmipi.gcdkn) {
                if (0f < clipRectangle.Width)
                    rectangle.Intersect(clipRectangle);
                if (0f < rectangle.Width)
                    m_visibleBarRectangles.Add(rectangle);
            }
        }

        /// <summary>
        /// Tests against the clipped rectangles from hfyjz, with all four edges inclusive: a
        /// rectangle at X 10 with Right 30 accepts x 10 and x 30. Returns false whenever the base
        /// test fails or no rectangle has been collected.
        /// </summary>
        public override bool IsPositionOver (int x, int y, bool useDIP = false) {
            if (!base.IsPositionOver(x, y, useDIP))
                return false;
            // When useDIP is true, ssbrd adjusts x and y in place before any comparison.
            if (useDIP)
                UserInteractiveObject.ssbrd(ref x, ref y);

            if (m_visibleBarRectangles != null && 0 < m_visibleBarRectangles.Count) {
                foreach (RectangleRD rectangle in m_visibleBarRectangles) {
                    if (x >= rectangle.X && x <= rectangle.Right && y >= rectangle.Y && y <= rectangle.Bottom)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike the override above, this overload scans the unclipped rectangles in xmipi.gcdkn
        /// and maps the first hit through gcdkq to an index into the values. valueIndex stays -1 on
        /// a miss or when the base test fails.
        /// </summary>
        public bool IsPositionOver (int x, int y, out int valueIndex, bool useDIP = false) {
            valueIndex = -1;
            if (!base.IsPositionOver(x, y, useDIP))
                return false;
            if (useDIP)
                UserInteractiveObject.ssbrd(ref x, ref y);

            if (this.xmipi != null) {
                for (int i = 0; i < this.xmipi.gcdkn.Count; i++) {
                    RectangleRD rectangleD = this.xmipi.gcdkn[i];
                    if (x >= rectangleD.X && x <= rectangleD.Right && y >= rectangleD.Y && y <= rectangleD.Bottom) {
                        valueIndex = this.xmipi.gcdkq[i];
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns one RectangleXY per rectangle in xmipi.gcdkn, in list order, or null when xmipi
        /// is null, as after Dispose.
        /// </summary>
        public RectangleXY[] GetBarRectangles() {
            if (this.xmipi != null) {
                RectangleXY[] rectangleXYArray = new RectangleXY[this.xmipi.gcdkn.Count];
                for (int i = 0; i < rectangleXYArray.Length; i++) {
                    // The int casts truncate toward zero, so a rectangle at X 10.7 with width 20.6
                    // becomes X 10 with width 20.
                    rectangleXYArray[i] = new RectangleXY((int)this.xmipi.gcdkn[i].X, (int)this.xmipi.gcdkn[i].Y, (int)this.xmipi.gcdkn[i].Width, (int)this.xmipi.gcdkn[i].Height);
                }
                return rectangleXYArray;
            }
            return null;
        }


        /// <summary>
        /// Disposes and removes entries of xmipi.gcdkp starting at startIndex. count is capped at
        /// the list's total length: with 5 entries and count 8, num becomes 5, and all 5 are
        /// disposed before RemoveRange drops them.
        /// </summary>
        internal void hfyka (int startIndex, int count) {
            int num = count;
            if (this.xmipi.gcdkp.Count < count)
                num = this.xmipi.gcdkp.Count;
            int num2 = startIndex;
            for (int i = 0; i < num; i++) {
                this.xmipi.gcdkp[num2++].Dispose();
            }
            this.xmipi.gcdkp.RemoveRange(startIndex, num);
        }

        /// <summary>
        /// Load values from CSV-file. The file must have values in 'x;y;text' format on separate lines.
        /// This function will clear all previous values.
        /// </summary>
        /// <param name="file">File used to load values from.</param>
        /// <param name="separator">Value separator character used in the CSV-file.</param>
		public override bool LoadFromCSV (string file, SeparatorCSV separator) {
            // Returns false at once when the xjasb check on the file fails; the existing values
            // stay untouched in that case.
            if (!ChartTools.xjasb(file))
                return false;

            // xjarg yields two characters from the separator setting: c splits each line here,
            // while s is passed to xjarh when saving.
            ChartTools.xjarg(separator, out char c, out char s);
            var loadedValues = new List<BarSeriesValue>();

            ChartTools.asyie parseLine = raw => {
                string[] values = raw.Split(c);
                // Each line must split into exactly three fields, so a text field containing the
                // separator gives more parts and makes the lambda return false for that line.
                if (values.Length != 3)
                    return false;
                BarSeriesValue value = default(BarSeriesValue);
                value.Location = this.eyykc(values[0]);
                value.Value = this.eyykc(values[1]);
                value.Text = values[2];
                // hgjbw and hgjbx start as an empty rectangle and -1; SetValue applies the same
                // empty-rectangle reset to hgjbw.
                value.hgjbw = RectangleRD.Empty;
                value.hgjbx = -1f;
                loadedValues.Add(value);
                return true;
            };

            // Values are replaced only when xjase reports success in Item1. Assigning through the
            // Values setter runs hfyki, which swaps m_aValues under the lock and calls ckvgs,
            // because the loaded array is a new reference.
            if (ChartTools.xjase(file, separator, parseLine).Item1) {
                this.Values = loadedValues.ToArray();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Delete value with the given index.
        /// </summary>
        /// <param name="valueIndex">Index of the value to be deleted.</param>
        /// <param name="invalidateChart">When true, chart is redrawn.</param>
        /// <returns>True if value was successfully deleted; false if index out of range.</returns>
        public bool DeleteValue(int valueIndex, bool invalidateChart) {
            // On an out-of-range index nothing changes and false is returned, but the chart is
            // still invalidated when invalidateChart is true.
            bool result = false;
            lock (m_lockValues) {
                if (valueIndex >= 0 && valueIndex < m_aValues.Length) {
                    int newLength = m_aValues.Length - 1;
                    var newValues = new BarSeriesValue[newLength];
                    // Copies the values on either side of the removed index. With 5 values and
                    // valueIndex 2, newLength is 4: entries 0–1 land at 0–1, and 4 - 2 = 2
                    // trailing entries (3–4) land at 2–3.
                    Array.Copy(m_aValues, newValues, valueIndex);
                    Array.Copy(m_aValues, valueIndex + 1, newValues, valueIndex, newLength - valueIndex);

                    this.m_aValues = newValues;

                    // The field already holds newValues, so hfyki stops at its equality check
                    // without calling ckvgs; only the invalidateChart path below requests a
                    // redraw.
                    this.SetCurrentValue(ValuesProperty, m_aValues);
                    result = true;
                }
            }
            if (invalidateChart)
                yspxn(this, this, 32U, "");

            return result;
        }

        /// <summary>
        /// Values count stored in the Values array.
        /// </summary>
		[System.ComponentModel.Description("Values count stored in the Values array.")]
		public int ValuesCount { get { return m_aValues.Length; } }

        /// <summary>
        /// Gets x-value (or location) by value index.
        /// </summary>
        /// <param name="valueIndex">Value index in the values.</param>
		public double GetXValue (int valueIndex) {
            // Out-of-range indices return 0.0 instead of throwing, which looks the same as a
            // stored location of zero; GetYValue and GetText follow the same rule with 0.0 and "".
            if (valueIndex >= 0 && valueIndex < m_aValues.Length)
                return m_aValues[valueIndex].Location;
            return 0.0;
        }

        /// <summary>
        /// Gets y-value by value index.
        /// </summary>
        /// <param name="valueIndex">Value index in the values.</param>
        public double GetYValue (int valueIndex) {
            if (valueIndex >= 0 && valueIndex < m_aValues.Length)
                return m_aValues[valueIndex].Value;
            return 0.0;
        }

        /// <summary>
        /// Gets text by value index.
        /// </summary>
        /// <param name="valueIndex">Value index in the values.</param>
        public string GetText(int valueIndex) {
            if (valueIndex >= 0 && valueIndex < m_aValues.Length)
                return m_aValues[valueIndex].Text;
            return "";
        }

        /// <summary>
        /// Sorts data points by post height. The function does not rearange data series points, but does redefine their Values order.
        /// </summary>
        /// <param name="ascending">When true, data points are sorted from smallest to largest.</param>
        public void SortData (bool ascending) {
            if (m_aValues == null || m_aValues.Length < 1) return;

            int iPointCount = m_aValues.Length;
            List<BarSeriesValue> valuesPositive = new List<BarSeriesValue>(iPointCount);
            List<BarSeriesValue> valuesNegative = new List<BarSeriesValue>(iPointCount);
            for (int i = 0; i < iPointCount; i++) {
                var value = m_aValues[i];
                if (value.Value < 0d) valuesNegative.Add(m_aValues[i]);
                else valuesPositive.Add(m_aValues[i]); // 0d into positive
            }

            // Values of zero or more and negative values are sorted separately and then joined
            // with the non-negatives first. With ascending set to true, the input 3, -1, 5, -4
            // becomes 3, 5, -1, -4. The non-negatives take ascending comparer hfyjx and the
            // negatives take descending comparer hfyjy.
            if (ascending) {
                valuesPositive.Sort(hfyjx);
                valuesNegative.Sort(hfyjy);
            } else {
                valuesPositive.Sort(hfyjy);
                valuesNegative.Sort(hfyjx);
            }

            var allValues = new List<BarSeriesValue>(iPointCount);
            allValues.AddRange(valuesPositive);
            allValues.AddRange(valuesNegative);
            

            // The property is then set to the same array the field holds, so hfyki returns at its
            // equality check; there is no invalidateChart option here.
            m_aValues = allValues.ToArray();

            this.SetCurrentValue(ValuesProperty, m_aValues);
        }

		/// <summary>
		/// Drops the leading run of values whose Location is below xValue and stops at the first
		/// that is not, so only data in ascending Location order is fully trimmed. Later values
		/// with smaller locations stay.
		/// </summary>
		public void DeleteValuesBeforeX (double xValue) {
            lock (m_lockValues) {
                int iValueCount = m_aValues.Length;

                // Find the first non-matching point
                int iFirstIndex = 0;
                // With locations 1, 2, 5, 3 and xValue 4, the scan stops at 5, iFirstIndex becomes
                // 2, and the values at 5 and 3 remain.
                for (int i = 0; i < iValueCount; i++) {
                    if (!(m_aValues[i].Location < xValue))
                        break;
                    else
                        iFirstIndex++;
                }

                //Create new values array
                BarSeriesValue[] newValues = new BarSeriesValue[iValueCount - iFirstIndex];
                // When every location is below xValue, the new array is empty; when none is, an
                // equal-length copy is still made and assigned.
                Array.Copy(m_aValues, iFirstIndex, newValues, 0, iValueCount - iFirstIndex);
                m_aValues = newValues;

                this.SetCurrentValue(ValuesProperty, m_aValues);
            }
        }

        /// <summary>
        /// Save values into CSV-file. The saved data can be used as is in LoadFromCSV.
        /// </summary>
        /// <param name="file">CSV-file name to save the values to.</param>
        /// <param name="separator">Value separator character used in the CSV-file.</param>
		public override bool SaveToCSV (string file, SeparatorCSV separator) {

            // success becomes true once the writer block completes, even when m_aValues is null
            // and only an empty file is written; exceptions from File.CreateText propagate to the
            // caller.
            bool success = false;

            ChartTools.xjasc(file);
            using (var writer = System.IO.File.CreateText(file)) {
                if (m_aValues != null) {
                    BarSeriesValue value;
                    // The header row uses the same separator and names x, y and text in the order
                    // LoadFromCSV parses each line.
                    ChartTools.xjarg(separator, out char separatorCharValue, out char s);

                    //Write header
                    writer.WriteLine("x" + separatorCharValue + "y" + separatorCharValue + "text");

                    //Write values
                    int iValueCount = m_aValues.Length;
                    string line;
                    for (int i = 0; i < iValueCount; i++) {
                        value = m_aValues[i];
                        // Numbers are formatted by xjarh with the second character s from xjarg,
                        // fields are joined by separatorCharValue, and Text is written as is.
                        line = ChartTools.xjarh(value.Location, s) + separatorCharValue + ChartTools.xjarh(value.Value, s) + separatorCharValue + value.Text;
                        writer.WriteLine(line);
                    }
                }
                success = true;
            }

            return success;
        }

        public override string ToString() {
            return "";
        }

        /// <summary>
        /// Raises OldDataDropped only when a handler is attached, passing both X limits and this
        /// series in the arguments.
        /// </summary>
        internal void hfykb(double existingDataPointMinX, double droppedBeforeX) {
            if (m_oldDataDropped != null) {
                var args = new OldDataDroppedBarSeriesEventArgs();
                args.DroppedBeforeX = droppedBeforeX;
                args.ExistingDataPointMinX = existingDataPointMinX;
                args.Series = this;
                m_oldDataDropped.Invoke(this, args);
            }
        }

        /// <summary>
        /// Adds a value to the end of the values.
        /// </summary>
        /// <param name="xValue">X-value (location).</param>
        /// <param name="yValue">Y-value.</param>
        /// <param name="text">Text of the value.</param>
        /// <param name="invalidateChart">When true, chart is redrawn.</param>
        /// <returns>Index of the added value.</returns>
        public int AddValue(double xValue, double yValue, string text, bool invalidateChart) {
            // Grows by copying into a new array one element longer; the new slot's other fields
            // keep their defaults. With 3 values, newLength is 4, the value lands at index 3, and
            // 3 is returned.
            lock (m_lockValues) {
                int newLength = m_aValues.Length + 1;
                var newValues = new BarSeriesValue[newLength];
                Array.Copy(m_aValues, newValues, m_aValues.Length);
                newValues[newLength - 1].Location = xValue;
                newValues[newLength - 1].Value = yValue;
                newValues[newLength - 1].Text = text;
                m_aValues = newValues;
            }
            // As in DeleteValue, the field is set before the property, so hfyki returns at its
            // equality check and ckvgs is not called.
            this.SetCurrentValue(ValuesProperty, m_aValues);
            if (invalidateChart)
                yspxn(this, this, 32U, "");

            return m_aValues.Length - 1;
        }

        /// <summary>
        /// Sets value with the given index.
        /// </summary>
        /// <param name="valueIndex">Index of the value to be set.</param>
        /// <param name="xValue">X-value (location).</param>
        /// <param name="yValue">Y-value.</param>
        /// <param name="text">Text of the value.</param>
        /// <param name="invalidateChart">When true, chart is redrawn.</param>
        /// <returns>True if value was set; false if index out of range.</returns>
        public bool SetValue(int valueIndex, double xValue, double yValue, string text, bool invalidateChart) {
            // Edits the existing array in place, so its reference and ValuesProperty stay the same
            // and no property-changed callback runs. hgjbw is reset to an empty rectangle, while
            // hgjbx keeps its value.
            bool result = false;
            lock (m_lockValues) {
                if (valueIndex >= 0 && valueIndex < m_aValues.Length) {
                    m_aValues[valueIndex].Location = xValue;
                    m_aValues[valueIndex].Value = yValue;
                    m_aValues[valueIndex].Text = text;
                    m_aValues[valueIndex].hgjbw = RectangleRD.Empty;
                    result = true;
                }
            }
            if (invalidateChart)
                yspxn(this, this, 32U, "");

            return result;
        }


        /// <summary>
        /// Occurs when old data points have been dropped.
        /// </summary>
        [System.ComponentModel.Description("Occurs when old data points have been dropped.")]
		public event OldDataDroppedEventHandler OldDataDropped {
            // Lock-free add: combine the current delegate with the handler and publish it with
            // CompareExchange. If another thread changed m_oldDataDropped meanwhile, the returned
            // value differs from tempEvent and the loop retries from that value.
            add {
                OldDataDroppedEventHandler oldDataDroppedEvent = m_oldDataDropped;
                OldDataDroppedEventHandler tempEvent;
                do {
                    tempEvent = oldDataDroppedEvent;
                    OldDataDroppedEventHandler newEvent = (OldDataDroppedEventHandler)System.Delegate.Combine(tempEvent, value);
                    oldDataDroppedEvent = System.Threading.Interlocked.CompareExchange(ref m_oldDataDropped, newEvent, tempEvent);
                }
                while (oldDataDroppedEvent != tempEvent);
            }

            // Same retry loop as add, using Delegate.Remove; removing a handler that is not
            // attached leaves the invocation list unchanged.
            remove {
                OldDataDroppedEventHandler oldDataDroppedEvent = m_oldDataDropped;
                OldDataDroppedEventHandler tempEvent;
                do {
                    tempEvent = oldDataDroppedEvent;
                    OldDataDroppedEventHandler newEvent = (OldDataDroppedEventHandler)System.Delegate.Remove(tempEvent, value);
                    oldDataDroppedEvent = System.Threading.Interlocked.CompareExchange(ref m_oldDataDropped, newEvent, tempEvent);
                }
                while (oldDataDroppedEvent != tempEvent);
            }
        }
        /// <summary>
        /// The delegate to use for handlers that receive the OldDataDropped event.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        [System.ComponentModel.Description("The delegate to use for handlers that receive the OldDataDropped event.")]
		public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedBarSeriesEventArgs e);

        /// <summary>
        /// The callbacks below share one pattern: cast the sender, return when the new value
        /// already equals the field, apply it, then call ckvgs. The flag is 0 for title, label
        /// style, shadow and cursor tracking, 32 for values, thickness and base level, and 64|32
        /// for fill, border width and border colour.
        /// </summary>
        internal static void hfykc(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            BarSeries barSeries = (BarSeries)d;
            SeriesTitle title = (SeriesTitle)e.NewValue;
            if (barSeries.m_title == title)
                return;
            barSeries.SetTitle(title);
            barSeries.ckvgs(0U, null);
        }

        internal static void hfykd(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            BarSeries barSeries = (BarSeries)d;
            Fill fill = (Fill)e.NewValue;
            if (barSeries.m_fill == fill)
                return;
            barSeries.SetFill(fill);
            barSeries.ckvgs(64U | 32U, null);
        }

        internal static void hfyke(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            BarSeries barSeries = (BarSeries)d;
            BarLabelsStyle labelStyle = (BarLabelsStyle)e.NewValue;
            if (barSeries.m_labelStyle == labelStyle)
                return;
            barSeries.SetLabelStyle(labelStyle);
            barSeries.ckvgs(0U, null);
        }

        internal static void hfykf(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            BarSeries barSeries = (BarSeries)d;
            double borderWidth = (double)e.NewValue;
            if (barSeries.m_dBorderWidth == borderWidth)
                return;
            barSeries.m_dBorderWidth = borderWidth;
            barSeries.ckvgs(64U | 32U, null);
        }

        internal static void hfykg(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            BarSeries barSeries = (BarSeries)d;
            Color colorBorder = (Color)e.NewValue;
            if (barSeries.m_colorBorderUI == colorBorder)
                return;
            barSeries.SetBorderColor(colorBorder);
            barSeries.ckvgs(64U | 32U, null);
        }

        internal static void hfykh(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            BarSeries barSeries = (BarSeries)d;
            Shadow shadow = (Shadow)e.NewValue;
            if (barSeries.m_shadow == shadow)
                return;
            barSeries.SetShadow(shadow);
            barSeries.ckvgs(0U, null);
        }

        /// <summary>
        /// The array swap takes m_lockValues, like the editing methods that lock, and every new
        /// array clears the designer-randomizer flag.
        /// </summary>
        internal static void hfyki(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            BarSeries barSeries = (BarSeries)d;
            BarSeriesValue[] values = (BarSeriesValue[])e.NewValue;
            if (barSeries.m_aValues == values)
                return;
            lock (barSeries.m_lockValues) {
                barSeries.m_aValues = values;
            }
            barSeries.m_bValuesCreatedByDesignerRandomizer = false;
            barSeries.ckvgs(32U, null);
        }

        internal static void hfykj(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            BarSeries barSeries = (BarSeries)d;
            int barThickness = (int)e.NewValue;
            if (barSeries.m_iBarThickness == barThickness)
                return;
            barSeries.m_iBarThickness = barThickness;
            barSeries.ckvgs(32U, null);
        }

        internal static void hfykk(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            BarSeries barSeries = (BarSeries)d;
            double baseLevel = (double)e.NewValue;
            if (barSeries.m_dBaseLevel == baseLevel)
                return;
            barSeries.m_dBaseLevel = baseLevel;
            barSeries.ckvgs(32U, null);
        }

        internal static void hfykl(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            BarSeries barSeries = (BarSeries)d;
            bool cursorTrackEnabled = (bool)e.NewValue;
            if (barSeries.m_bEnableCursorTracking == cursorTrackEnabled)
                return;
            barSeries.m_bEnableCursorTracking = cursorTrackEnabled;
            barSeries.ckvgs(0U, null);
        }

        /// <summary>
        /// Coercion passed to ckvgk with BorderWidth; it clamps into 0..10, so -1 becomes 0, 12.5
        /// becomes 10, and 3 passes unchanged.
        /// </summary>
        internal static object hfykm(DependencyObject d, object baseValue) {
            double num = (double)baseValue;
            if (num < 0.0)
                num = 0.0;
            else if (10.0 < num)
                num = 10.0;
            return num;
        }

        /// <summary>
        /// Coercion passed to ckvgk with BarThickness; it raises anything below 1 to 1, so 0 or -5
        /// becomes 1, and there is no upper limit.
        /// </summary>
        internal static object hfykn(DependencyObject d, object baseValue) {
            int num = (int)baseValue;
            if (num < 1)
                num = 1;
            return num;
        }

        /// <summary>
        /// Gets or sets series title. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets series title. This is a dependency property.")]
		public SeriesTitle Title {
            get {
                return (SeriesTitle)GetValue(TitleProperty);
            }
            set {
                SetValue(TitleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets fill. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets fill. This is a dependency property.")]
		public Fill Fill {
            get {
                return (Fill)GetValue(FillProperty);
            }
            set {
                SetValue(FillProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets bar labels style. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets bar labels style. This is a dependency property.")]
		public BarLabelsStyle LabelStyle {
            get {
                return (BarLabelsStyle)GetValue(LabelStyleProperty);
            }
            set {
                SetValue(LabelStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets border width. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets border width. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(1.0)]
		public double BorderWidth {
            get {
                return (double)GetValue(BorderWidthProperty);
            }
            set {
                SetValue(BorderWidthProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets border color. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets border color. This is a dependency property.")]
		public Color BorderColor {
            get {
                return (Color)GetValue(BorderColorProperty);
            }
            set {
                SetValue(BorderColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets shadow below the bar. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets shadow below the bar. This is a dependency property.")]
		public Shadow Shadow {
            get {
                return (Shadow)GetValue(ShadowProperty);
            }
            set {
                SetValue(ShadowProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets series values. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets series values. This is a dependency property.")]
		public BarSeriesValue[] Values {
            get {
                return (BarSeriesValue[])GetValue(ValuesProperty);
            }
            set {
                SetValue(ValuesProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets bar width in pixels. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets bar width in pixels. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(40)]
		public int BarThickness {
            get {
                return (int)GetValue(BarThicknessProperty);
            }
            set {
                SetValue(BarThicknessProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets base level value. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets base level value. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(0)]
		public double BaseLevel {
            get {
                return (double)GetValue(BaseLevelProperty);
            }
            set {
                SetValue(BaseLevelProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if cursor tracking is enabled. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets if cursor tracking is enabled. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(true)]
		public bool CursorTrackEnabled {
            get {
                return (bool)GetValue(CursorTrackEnabledProperty);
            }
            set {
                SetValue(CursorTrackEnabledProperty, value);
            }
        }

        /// <summary>
        /// Freezable cloning needs a fresh instance; the parameterless constructor gives one
        /// without an owner view or axes.
        /// </summary>
        protected override Freezable CreateInstanceCore () {
            return new BarSeries();
        }

        /// <summary>
        /// Identifies the Title dependency property.
        /// </summary>
		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(SeriesTitle), typeof(BarSeries), new PropertyMetadata(null, hfykc));

        /// <summary>
        /// Identifies the Fill dependency property.
        /// </summary>
		public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Fill), typeof(BarSeries), new PropertyMetadata(null, hfykd));

        /// <summary>
        /// Identifies the LabelStyle dependency property.
        /// </summary>
		public static readonly DependencyProperty LabelStyleProperty = DependencyProperty.Register("LabelStyle", typeof(BarLabelsStyle), typeof(BarSeries), new PropertyMetadata(null, hfyke));

        /// <summary>
        /// Identifies the BorderWidth dependency property.
        /// </summary>
		public static readonly DependencyProperty BorderWidthProperty = ChartNode.ckvgk<double, BarSeries>("BorderWidth", 1.0, hfykf, hfykm, null);

        /// <summary>
        /// Identifies the BorderColor dependency property.
        /// </summary>
		public static readonly DependencyProperty BorderColorProperty = DependencyProperty.Register("BorderColor", typeof(Color), typeof(BarSeries), new PropertyMetadata(Color.FromArgb(128, Colors.Black.R, Colors.Black.G, Colors.Black.B), hfykg));

        /// <summary>
        /// Identifies the Shadow dependency property.
        /// </summary>
		public static readonly DependencyProperty ShadowProperty = DependencyProperty.Register("Shadow", typeof(Shadow), typeof(BarSeries), new PropertyMetadata(null, hfykh));

        /// <summary>
        /// Identifies the Values dependency property.
        /// </summary>
		public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register("Values", typeof(BarSeriesValue[]), typeof(BarSeries), new PropertyMetadata(null, hfyki));

        /// <summary>
        /// Identifies the BarThickness dependency property.
        /// </summary>
		public static readonly DependencyProperty BarThicknessProperty = ChartNode.ckvgk<int, BarSeries>("BarThickness", 40, hfykj, hfykn, null);

        /// <summary>
        /// Identifies the BaseLevel dependency property.
        /// </summary>
		public static readonly DependencyProperty BaseLevelProperty = DependencyProperty.Register("BaseLevel", typeof(double), typeof(BarSeries), new PropertyMetadata(0.0, hfykk));

        /// <summary>
        /// Identifies the CursorTrackEnabled dependency property.
        /// </summary>
		public static readonly DependencyProperty CursorTrackEnabledProperty = ChartNode.ckvgk<bool, BarSeries>("CursorTrackEnabled", true, hfykl, null, null);

        /// <summary>
        /// Returns an empty string when the title is null, otherwise its text.
        /// </summary>
        internal override string tyqkf() {
            if (this.m_title == null)
                return "";
            return this.m_title.m_strTitleText;
        }

        /// <summary>
        /// Reads the fill's colour field directly, so m_fill must be non-null, as it is after
        /// Construct and after SetFill.
        /// </summary>
        internal override ColorRD veldv() {
            return this.m_fill.xmhzk;
        }

        #endregion

        #region --- IDataCursor ---

        /// <summary>
        /// Finds the bar edge nearest the cursor and returns it in axis values, with the matching
        /// screen point in point. Every early exit returns NaN for both.
        /// </summary>
        PointDouble2D IDataCursor<PointDouble2D>.GetNearestDataPoint(PointFloat nodeCoordDIP, DataCursor.DataCursor dataCursor, out PointFloat point, out float distance) {
            point = new PointFloat(float.NaN, float.NaN);
            distance = float.MaxValue;

            // A null m_aValues gives a count of zero here and is caught by the following check.
            int iValueCount = this.m_aValues?.Length ?? 0;
            // fpfkq maps the cursor X to an index. A negative result, tracking turned off, a
            // hidden series or no values all end the search.
            int iValueIndexX = this.xmiaq.fpfkq(nodeCoordDIP.X);
            PointDouble2D dataPoint = new PointDouble2D(double.NaN, double.NaN);
            if (!m_bEnableCursorTracking || !m_bVisible || m_aValues == null || iValueCount < 1 || iValueIndexX < 0)
                return dataPoint;

            // fpfls supplies the segment under the cursor. Its boundary cunxg becomes
            // parentBoundary, whose Y range is replaced by the Y axis segment when
            // m_bLimitYToStackSegment is set.
            ryecr chartSegment = this.xmiaq.fpfls((int)nodeCoordDIP.X, 0, iValueIndexX, true);
            if (chartSegment == null)
                return dataPoint;

            //Limit Y to stack's segment
            RectangleRD parentBoundary = chartSegment.cunxg;
            if (m_bLimitYToStackSegment) {
                xmiar.GetGraphSegmentTopAndHeight(out float top, out float height);
                parentBoundary.Y = top;
                parentBoundary.Height = height;
            }

            //Start definitions
            float minDist = float.MaxValue;
            PointFloat pointMin = new PointFloat(float.NaN, float.NaN);
            // xUnits and yUnits are the cursor position run through the X and Y axes. One of them
            // is later compared with the base level and the bar end stored in gcdko.
            this.xmiaq.fpfky((int)nodeCoordDIP.X, out double xUnits, false);
            this.xmiar.kwhvm(nodeCoordDIP.Y, out double yUnits);
            // Orientation comes from the owning view's bar options: horizontal bars are measured
            // along X, vertical bars along Y.
            bool horizontal = ((Views.ViewXY.ViewXY)this.xmhzh).m_barViewOptions.m_orientation == BarsOrientation.Horizontal;
            double value = double.NaN;
            float valueDist = float.MaxValue;
            int valueIndex = -1;
            // valueDist carries the smallest squared distance across all bars, so a later bar wins
            // only when one of its edges is strictly closer.
            for (int i = 0; i < xmipi.gcdkn.Count; i++) {
                var bar = xmipi.gcdkn[i];
                if (horizontal) {
                    // Only bars whose vertical span contains the cursor Y count; their left and
                    // right edges are compared as squared pixel distances along X.
                    if (bar.Top <= nodeCoordDIP.Y && nodeCoordDIP.Y <= bar.Bottom) {
                        float dist1 = bar.Left - nodeCoordDIP.X;
                        dist1 *= dist1;
                        bool valueClosest = false;
                        if (dist1 < valueDist) {
                            valueDist = dist1;
                            valueClosest = true;
                        }
                        float dist2 = bar.Right - nodeCoordDIP.X;
                        dist2 *= dist2;
                        if (dist2 < valueDist) {
                            valueDist = dist2;
                            valueClosest = true;
                        }
                        if (valueClosest) {
                            valueIndex = i;
                            // The reported X is whichever end of the bar, base level or gcdko[i],
                            // lies nearer the cursor in X axis units; a tie picks gcdko[i].
                            if (Math.Abs(xUnits - this.m_dBaseLevel) < Math.Abs(xUnits - xmipi.gcdko[i]))
                                value = this.m_dBaseLevel;
                            else
                                value = xmipi.gcdko[i];
                            pointMin.X = this.xmiaq.fpfkv(value, false, null);
                        }
                    }

                } else {
                    // Only bars whose horizontal span contains the cursor X count. With top 100,
                    // bottom 200 and cursor Y 130, the squared distances are 900 and 4900, so the
                    // top edge sets valueDist to 900.
                    if (bar.Left <= nodeCoordDIP.X && nodeCoordDIP.X <= bar.Right) {
                        float top = bar.Top, bottom = bar.Bottom;
                        // With m_bLimitYToStackSegment set, the edges are clamped to the stack
                        // segment, so a bar reaching past it is measured at the segment's border.
                        if (m_bLimitYToStackSegment) {
                            if (top < parentBoundary.Y) top = parentBoundary.Y;
                            if (parentBoundary.Bottom < bottom) bottom = parentBoundary.Bottom;
                        }

                        float dist1 = top - nodeCoordDIP.Y;
                        dist1 *= dist1;
                        bool valueClosest = false;
                        if (dist1 < valueDist) {
                            valueDist = dist1;
                            valueClosest = true;
                        }
                        float dist2 = bottom - nodeCoordDIP.Y;
                        dist2 *= dist2;
                        if (dist2 < valueDist) {
                            valueDist = dist2;
                            valueClosest = true;
                        }
                        if (valueClosest) {
                            valueIndex = i;
                            // Same choice in Y units: base level 0, bar end 8 and cursor 6 give
                            // distances 6 and 2, so 8 is reported and converted back to a pixel Y
                            // with kwhvt.
                            if (Math.Abs(yUnits - this.m_dBaseLevel) < Math.Abs(yUnits - xmipi.gcdko[i]))
                                value = this.m_dBaseLevel;
                            else
                                value = xmipi.gcdko[i];
                            pointMin.Y = this.xmiar.kwhvt(value);
                        }
                    }
                }
            }
            // minDist is still float.MaxValue here, so this branch runs whenever any bar set
            // valueIndex.
            if (0 <= valueIndex && valueDist < minDist) {
                minDist = valueDist;

                // Horizontal bars report the chosen value as X and take Y from the cursor;
                // vertical bars take X from the cursor and report the value as Y, with the screen
                // point aligned the same way.
                if (horizontal) {
                    dataPoint.X = value;
                    pointMin.Y = nodeCoordDIP.Y;
                    double yMin;
                    this.xmiar.kwhvm(pointMin.Y, out yMin);
                    dataPoint.Y = yMin;
                } else {
                    pointMin.X = nodeCoordDIP.X;
                    dataPoint.X = xUnits;
                    dataPoint.Y = value;
                }
            }
            //Output
            point = pointMin;
            return dataPoint;
        }
		#endregion
	}
    #endregion
}
