/*
 * PieSlice models one slice of a 3D pie view: its value, color, explode flag, title and legend
 * entry, plus the geometry and pointer hit testing built from them. CreateBox takes the slice's
 * start and end angles in radians and box dimensions. It rebuilds the mesh through the view's
 * renderer and computes anchor points rotated to the slice's mid-angle. m_bRecalculate is set by
 * value changes, owner initialization and deserialization, and is cleared when CreateBox runs.
 * IsPositionOver casts a screen ray against the mesh that CreateBox built. Draw data, the mesh
 * holder and the anchor vectors are non-serialized and are recreated in OnDeserialized.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.Serialization;

using Arction.WinForms.Charting.SeriesBase;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views.View3D;
using Arction.WinForms.Charting.Views.ViewPie3D;

using SharpDX;
using Arction.RenderingEngine;


namespace Arction.WinForms.Charting.Views.ViewPie3D
{
#region --- PieSlice ---

    /// <summary>Pie slice.</summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Pie slice.")]
    public class PieSlice : HighlightingItemBase, ILegendBoxObjectContainer
    {
        #region --- variables ---

        /// <summary>Series title.</summary>
        internal Titles.SeriesTitle3D m_title = null;

        /// <summary>Slice title alignment (anchor etc).</summary>
        internal Arction.WinForms.Charting.Views.ViewPie3D.AlignmentPie3DTitle m_titleAlign;

        /// <summary>Slice color.</summary>
        internal System.Drawing.Color m_colorPieUI;

        /// <summary>Slice value.</summary>
        internal double m_dValue;

        /// <summary>Make it a bit stand out.</summary>
        internal bool m_bExplode = false;

        /// <summary>Blink on mouse over event.</summary>
        internal bool m_bBlinkOnMouseOver = false;
        #endregion

        #region --- private variables ---
        /// <summary>Owner view.</summary>
        [NonSerialized]
        private ViewPie3D m_owner;

        /// <summary>Pie Slice's legend box object.</summary>
        [NonSerialized]
        internal LegendBoxObject m_legendBoxObject;

        /// <summary>Draw data.</summary>
        [NonSerialized]
        internal Arction.RenderingEngine.DrawData m_pDrawData;

        /// <summary>
        /// The renderer fills this with the ray hit point in IsPositionOver.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Vector3 m_vRayHitPosition;

        /// <summary>
        /// Set to CreateBox's start argument.
        /// </summary>
        [NonSerialized]
        internal double m_dOffsetX;

        /// <summary>
        /// Set to CreateBox's end argument.
        /// </summary>
        [NonSerialized]
        internal double m_dOffsetZ;

        #endregion

        #region --- internal variables ---

        /// <summary>
        /// Serialized, unlike the render-side state below, so it survives a save and load.
        /// </summary>
        internal bool m_bShowInLegendBox = true;

        /// <summary>
        /// Render-side color. It is non-serialized, so OnDeserialized derives it again from
        /// m_colorPieUI.
        /// </summary>
        [NonSerialized]
        internal RenderingDefinitions.ColorRD m_colorPie = Arction.RenderingDefinitions.ColorRD.Green;

        /// <summary>
        /// Created in Constructor, in OnDeserialized, or on demand in InitOwner if it is still
        /// null.
        /// </summary>
        [NonSerialized]
        internal PieSlice3DDrawData m_pMesh;

        /// <summary>
        /// Stays at the origin unless the slice is exploded. CreateBox then sets it to the rotated
        /// explode offset, and the hit test receives it.
        /// </summary>
        [NonSerialized]
        internal Vector3 m_vForCenterSlicePart = new Vector3(0.0f, 0.0f, 0.0f);

        [NonSerialized]
        internal Vector3 m_vForCenterSliceCenter = new Vector3(0.0f, 0.0f, 0.0f);

        [NonSerialized]
        internal Vector3 m_vForCenterLegendBoxObject = new Vector3(0.0f, 0.0f, 0.0f);

        /// <summary>
        /// -1 means no hit. IsPositionOver resets it and the renderer overwrites it.
        /// </summary>
        internal float m_fMouseCollisionDistance = -1.0f;

        /// <summary>
        /// Starts true so the first pass builds geometry.
        /// </summary>
        [NonSerialized]
        internal bool m_bRecalculate = true;
        #endregion

        #region ---  private variables ---
        /// <summary>
        /// Stored by DoMouseOverTests from the ray it is given.
        /// </summary>
        [NonSerialized]
        private SharpDX.Ray m_ray;
        #endregion

        #region --- Constructor ---

        /// <summary>Constructor.</summary>
        public PieSlice()
        {
            Constructor();
            // The parameterless path derives the UI color from the default green render color.
            m_colorPieUI = m_colorPie.ColorRD2Color();
        }

        /// <summary>Slice values are not relative but always values.</summary>
        public PieSlice(string title, System.Drawing.Color color, double value, ViewPie3D owner, bool addToOwner)
            : base(owner)
        {
            Constructor();

            // m_title is non-null here because Constructor has just created it.
            m_title.m_strTitleText = title;
            m_dValue = value;
            this.m_owner = owner;
            // A null owner or addToOwner false leaves the slice out of the view's Values, although
            // the owner reference is still stored.
            if (addToOwner && m_owner != null)
                m_owner.Values.Add(this);
            // One call updates both the UI color and the render color from the given color.
            ChartTools.Color2ColorRD(ref this.m_colorPieUI, color, ref this.m_colorPie);
        }

        /// <summary>Release resources.</summary>
        protected override void Dispose(bool disposing)
        {
            // Child objects and draw data are disposed only on the disposing path. The references
            // below are cleared on both paths.
            if (disposing)
            {
                if (m_legendBoxObject != null)
                    m_legendBoxObject.Dispose();

                if (m_title != null)
                    m_title.Dispose();

                RenderingEngine.DrawData.DisposeAndNull(ref m_pDrawData);
                // Releases the mesh holder's draw data through PieSlice3DDrawData.Dispose.
                m_pMesh.Dispose();
            }
            m_owner = null;
            m_title = null;
            m_legendBoxObject = null;

            base.Dispose(disposing);
        }
        #endregion

        /// <summary>Constructor.</summary>
        private void Constructor()
        {
            // The title is created first. The mesh holder and legend object both keep a reference
            // to this slice.
            CreateTitle();

            m_pMesh = new PieSlice3DDrawData(this);
            m_legendBoxObject = new LegendBoxObject(this);
        }

        #region --- Legend box object container ---

        /// <summary>
        /// Lets a PieSlice be used wherever a LegendBoxObject is expected, returning its own legend
        /// entry.
        /// </summary>
        public static implicit operator LegendBoxObject(Views.ViewPie3D.PieSlice s)
        {
            return s.m_legendBoxObject;
        }

        LegendBoxObject ILegendBoxObjectContainer._LegendBoxObject()
        {
            return m_legendBoxObject;
        }
        #endregion

        #region --- series title ---

        /// <summary>Create default title.</summary>
        private void CreateTitle()
        {
            // The default title uses the screen reference frame, the localized typical series
            // text, white color and visible state.
            m_title = new SeriesTitle3D(this, EditorTypes.TitleReferenceFrame.Screen);
            m_title.m_strTitleText = Arction.LocalizedStrings.Translations.TypicalSeriesTitle;
            ChartTools.ColorRD2Color(ref m_title.m_colorRD, Arction.RenderingDefinitions.ColorRD.White, ref m_title.m_colorUI);
            m_title.m_bVisible = true;
        }

        /// <summary>Recreates the pie slices.</summary>
        internal void CreateBox(double start, double end, double width, double height, double depth)
        {
            // Stores the angles and clears the rebuild flag before any geometry work.
            m_dOffsetX = start;
            m_dOffsetZ = end;
            m_bRecalculate = false;

            // The slice's own draw data is freed here. This method builds only
            // m_pMesh.m_pDrawData.
            RenderingEngine.DrawData.DisposeAndNull(ref m_pDrawData);

            ViewPie3D view = m_owner;

            // The radius is the smaller of the half width and the half depth. For example, width
            // 10 and depth 8 give r = 4.
            float r = (float)width / 2.0f;
            r = Math.Min(r, (float)depth / 2.0f);
            float h = (float)height;
            // Buckets equal the slice span in whole degrees. For example, start 0 and end π/2 give
            // 90. A span under one degree truncates to 0 and is raised to 1.
            int buckets = (int)((end - start) / Math.PI / 2.0 * 360);
            if (buckets < 1)
                buckets = 1;
            // Edge rounding is height × percentage / 200. For example, h = 2 at 10 gives 0.1.
            float f = (float)(h * view.m_dRoundingPercentage / 200.0);

            // Rotation about Y by the mid-angle. Points laid out along +X are turned onto the
            // slice bisector.
            SharpDX.Matrix ryMat = SharpDX.Matrix.RotationY((float)((start + end) / 2.0));

            // n is the donut hole radius and t is half the ring width. For example, r = 4 at 50
            // percent gives n = 2 and t = 1, so the ring midpoint n + t is 3.
            float n = (float)(r * view.m_dDonutInnerPercent / 100.0);
            float t = (r - n) / 2.0f;
            if (m_bExplode)
            {
                // The explode distance is r × percent / 100. For example, r = 4 at 10 percent
                // moves the slice 0.4 along its bisector.
                float e = (float)(r * view.m_dExplodePercent / 100.0);

                //translation
                m_vForCenterSlicePart = new Vector3(e, 0.0f, 0.0f);
                SharpDX.Vector3.TransformCoordinate(ref m_vForCenterSlicePart, ref ryMat, out m_vForCenterSlicePart);

                // The legend anchor sits 1.2 r outward, beyond the explode offset.
                m_vForCenterLegendBoxObject = new Vector3(e + r * 1.2F, 0.0f, 0.0f);
                SharpDX.Vector3.TransformCoordinate(ref m_vForCenterLegendBoxObject, ref ryMat, out m_vForCenterLegendBoxObject);

                //slice
                if (view.m_enumPieStyle == PieStyle3D.Donut)
                {
                    // For a donut, the center lies at the ring midpoint, pushed out by the explode
                    // distance.
                    m_vForCenterSliceCenter = new Vector3(e + n + t, 0.0f, 0.0f);
                    SharpDX.Vector3.TransformCoordinate(ref m_vForCenterSliceCenter, ref ryMat, out m_vForCenterSliceCenter);
                }
                else
                {
                    // For a normal pie, the center lies at half the radius, plus the explode
                    // distance.
                    m_vForCenterSliceCenter = new Vector3(e + (r / 2.0f), 0.0f, 0.0f);
                    SharpDX.Vector3.TransformCoordinate(ref m_vForCenterSliceCenter, ref ryMat, out m_vForCenterSliceCenter);
                }
            }
            else
            {
                //translation
                m_vForCenterLegendBoxObject = new Vector3(r * 1.2F, 0.0f, 0.0f);
                // Without explode the legend anchor is 1.2 r out, and m_vForCenterSlicePart is
                // left unchanged.
                SharpDX.Vector3.TransformCoordinate(ref m_vForCenterLegendBoxObject, ref ryMat, out m_vForCenterLegendBoxObject);

                //slice
                if (view.m_enumPieStyle == PieStyle3D.Donut)
                {
                    m_vForCenterSliceCenter = new Vector3(n + t, 0.0f, 0.0f);
                    SharpDX.Vector3.TransformCoordinate(ref m_vForCenterSliceCenter, ref ryMat, out m_vForCenterSliceCenter);
                }
                else
                {
                    m_vForCenterSliceCenter = new Vector3(r / 2.0f, 0.0f, 0.0f);
                    SharpDX.Vector3.TransformCoordinate(ref m_vForCenterSliceCenter, ref ryMat, out m_vForCenterSliceCenter);
                }
            }

            //VertexBuffer mesh creation
            RenderingEngine.DrawData.DisposeAndNull(ref m_pMesh.m_pDrawData);

            // Only Normal and Donut build a mesh. Any other style leaves m_pMesh.m_pDrawData null
            // after the dispose above.
            PieStyle3D style = view.m_enumPieStyle;
            switch (style)
            {
                case Views.View3D.PieStyle3D.Normal:
                    {
                        // Segment count for the rounded edge. For example, f = 0.1 gives (int)0.4
                        // + 2 = 2.
                        int f2 = (int)(f * 4f) + 2;
                        m_pMesh.m_pDrawData = View.m_rd.MakePieSliceDrawData3D(r, h, f, buckets, f2,
                                                                                start, end,
                                                                                new Vector3(0f,0f,0f),
                                                                                m_colorPie,
                                                                                out m_pMesh.m_vForCenterSlicePart,
                                                                                out m_pMesh.m_vForCenterSliceCenter,
                                                                                out m_pMesh.m_vForMouseOverSlice);
                        break;
                    }
                case Views.View3D.PieStyle3D.Donut:
                    {
                        // Rounding is limited to half the ring width. For example, f = 0.5 with t
                        // = 0.3 becomes 0.3.
                        f = Math.Min(f, t);
                        int f2 = (int)(f * 4f) + 2;
                        m_pMesh.m_pDrawData = View.m_rd.MakePieSliceDrawData3DTorus(r, n, h, f, buckets, f2,
                                                                                     start, end,
                                                                                     new Vector3(0f, 0f, 0f),
                                                                                     m_colorPie,
                                                                                     out m_pMesh.m_vForCenterSlicePart,
                                                                                     out m_pMesh.m_vForCenterSliceCenter,
                                                                                     out m_pMesh.m_vForMouseOverSlice);
                        break;
                    }
            }
        }
        #endregion

        /// <summary>Restore internal state after deserialization.</summary>
        [OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Restores the non-serialized state and sets the rebuild flag, so CreateBox runs
            // before the geometry is used.
            m_legendBoxObject = new LegendBoxObject(this);
            m_bRecalculate = true;
            m_pMesh = new PieSlice3DDrawData(this);

            m_vForCenterSliceCenter = new Vector3(0.0f, 0.0f, 0.0f);
            m_vForCenterSlicePart = new Vector3(0.0f, 0.0f, 0.0f);
            m_vForCenterLegendBoxObject = new Vector3(0.0f, 0.0f, 0.0f);

            // The render colors are derived from the serialized UI colors of the slice and its
            // title.
            this.m_colorPie = m_colorPieUI.Color2ColorRD();
            this.m_title.m_colorRD = this.m_title.m_colorUI.Color2ColorRD();
        }

        /// <summary>Set subnode owners.</summary>
        [Description("Set subnode owners.")]
        internal override bool InitOwner(IChartNodeInt owner)
        {
            // Creates the mesh holder if an earlier path left it null.
            bool needsRedraw = base.InitOwner(owner);
            if (m_pMesh == null)
                m_pMesh = new PieSlice3DDrawData(this);

            // The first call with a different node stores it as the view and returns true at once.
            // That call skips the title initialization and the rebuild flag update. The cast
            // throws if the node is not a ViewPie3D.
            if (m_owner == null && owner != this)
            {
                m_owner = (ViewPie3D)owner;
                return true;
            }

            if (m_title != null)
                needsRedraw |= m_title.InitOwner(this);
            
            // Any redraw need also marks the geometry for a rebuild.
            m_bRecalculate |= needsRedraw;
            
            return needsRedraw;
        }

        /// <summary>Test do to mouse over tests.</summary>
        internal virtual bool DoMouseOverTests(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType type, SharpDX.Ray ray, BaseInteractiveDeviceProperties props)
        {
            // The ray is kept in a field because the base test signature does not carry it.
            m_ray = ray;
            return base.DoMouseOverTests(e, type, props, true, false, false);
        }

        /// <summary>Check does mouse overlap pie slice.</summary>
        /// <returns>True if the position is over the slice.</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Without a view or its devices, no ray can be built, so the result is false.
            if (View == null || View.m_devices == null)
                return false;

            float dist = 0.0f;
            // DIP coordinates are converted to pixels before the ray is built.
            if (useDIP)
                UserInteractiveObject.PixelsFromDIP(ref x, ref y);

            SharpDX.Ray ray = View.m_devices.GetMouseOverRayInScreenSpace(new SharpDX.Vector2(x, y));
            return IsPositionOver(x, y, ray, out dist);
        }

        /// <summary>Check does mouse overlap pie slice.</summary>
        /// <param name="x">Mouse screen x position in pixels.</param>
        /// <param name="y">Mouse screen y position in pixels.</param>
        /// <param name="dist">Output distance to slice or -1.</param>
        internal virtual bool IsPositionOver(int x, int y, Ray ray, out float dist)
        {
            // The distance is reset to -1 first, so an early return or a miss leaves no stale
            // value.
            dist = -1.0f;
            m_fMouseCollisionDistance = dist;
            if (m_bUserInteraction == false || View == null || View.m_rd == null)
                return false;

            // The renderer tests the mesh draw data against the ray, taking the explode offset and
            // the camera rotation into account. float.MaxValue means a miss.
            float tmpDist = View.m_rd.IsMouseOver3DPieSlice(this.m_bExplode, m_vForCenterSlicePart, m_pMesh.m_pDrawData,
                                                            ref ray, m_owner.m_camera.m_rotMat,
                                                            out m_vRayHitPosition, out m_fMouseCollisionDistance);
            if (tmpDist < float.MaxValue)
            {
                dist = tmpDist;
                return true;
            }
            return false;
        }

        /// <summary>Set title.</summary>
        private void _Title(SeriesTitle3D value)
        {
            // Assigning null does not leave the slice without a title; a fresh default title is
            // created instead.
            m_title = value;
            if (m_title != null)
                m_title.InitOwner(this);
            else
                CreateTitle();
        }

        /// <summary>Set value.</summary>
        private void _Value(double value)
        {
            // Marks the geometry for a rebuild and, when the slice has an owner, calls its
            // AutoCalcPieSlices.
            m_dValue = value;
            m_bRecalculate = true;
            if (m_owner != null)
                m_owner.AutoCalcPieSlices();
        }

        /// <summary>Get all properties of object.</summary>
        public override string ToString()
        {
            return "";
        }

        #region ---  public properties ---

        /// <summary>Pie slice title.</summary>
        [Description("Pie slice title.")]
        public Arction.WinForms.Charting.Titles.SeriesTitle3D Title
        {
            get { return m_title; }
            // Title, alignment, color, value and explode changes notify with flag 1024.
            // BlinkOnOver uses 32 and ShowInLegendBox uses 16.
            set { this._Title(value); base.OnPropertyChanged(this, this, (uint)1024, ""); }
        }

        /// <summary>Name alignment.</summary>
        /// <remarks>Defines the aligment of the slice title.</remarks>
        [Description("Name alignment.")]
        [DefaultValue(typeof(Views.ViewPie3D.AlignmentPie3DTitle), "Center")]
        public Arction.WinForms.Charting.Views.ViewPie3D.AlignmentPie3DTitle TitleAlignment
        {
            get { return m_titleAlign; }
            set
            {
                this.m_titleAlign = value;

                base.OnPropertyChanged(this, this, (uint)1024, "");
            }
        }

        /// <summary>Pie slice color.</summary>
        [Description("Pie slice color.")]
        [DefaultValue(typeof(System.Drawing.Color), "Green")]
        public System.Drawing.Color Color
        {
            get { return m_colorPieUI; }
            set
            {
                ChartTools.Color2ColorRD(ref this.m_colorPieUI, value, ref this.m_colorPie);

                base.OnPropertyChanged(this, this, (uint)1024, "");
            }
        }

        /// <summary>Pie slice value.</summary>
        [Description("Pie slice value.")]
        [DefaultValue(typeof(double), "0")]
        public double Value
        {
            get { return m_dValue; }
            set { this._Value(value); base.OnPropertyChanged(this, this, (uint)1024, ""); }
        }

        /// <summary>Expand slice a bit further from center.</summary>
        [Description("Expand slice a bit further from center.")]
        [DefaultValue(false)]
        public bool Explode
        {
            get { return m_bExplode; }
            set
            {
                m_bExplode = value;

                base.OnPropertyChanged(this, this, (uint)1024, "");
            }
        }

        /// <summary>Blinks the series color when user interactive device is over it.</summary>
        [Description("Blinks the series color when user interactive device is over it.")]
        [DefaultValue(false)]
        public bool BlinkOnOver
        {
            get { return m_bBlinkOnMouseOver; }
            set { m_bBlinkOnMouseOver = value;
                    base.OnPropertyChanged(this, this, (uint)32, "");
            }
        }

        /// <summary>Enlists the series title text in Legend box of the chart.</summary>
        [Description("Enlists the series title text in Legend box of the chart.")]
        [DefaultValue(true)]
        public bool ShowInLegendBox
        {
            get { return m_bShowInLegendBox; }
            set { m_bShowInLegendBox = value;
                    base.OnPropertyChanged(this, this, (uint)16, "");
            }
        }
        #endregion
    }
#endregion
}
