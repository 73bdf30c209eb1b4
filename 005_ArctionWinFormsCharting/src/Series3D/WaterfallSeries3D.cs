/*
 * Holds a grid of SurfacePoint samples and turns it into waterfall strips that rise from a common
 * base level to each sample's Y. ukhll copies the grid twice: once with Y replaced by BaseLevel,
 * and once with per-point colors for the wireframe. It transforms the top and base grids into
 * chart space through the view and passes them, with style flags, to the renderer. The pchk
 * methods derive those flags from the wireframe and contour enums, and pchkq returns the same base
 * and top pair for one segment. Property setters store the value, then call xvryd with a code: 32,
 * 64 or 96.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Xml.Serialization;

using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.ViewsEventArgs;


using Arction.RenderingEngine;
using Arction.RenderingEngine9;
using Arction.RenderingEngine11;
using Arction.RenderingDefinitions;


using Arction.WinForms.Charting.Views.View3D;

namespace Arction.WinForms.Charting.Series3D
{
    /// <summary>
    /// Waterfall series. Shows multiple waterfall areas stacked Z direction. As a specialty, the strips can be freely bent, in X and Z directions.
    /// </summary>  
    [Serializable]
    [Description("Waterfall series. Shows multiple waterfall areas stacked Z direction. As a specialty, the strips can be freely bent, in X and Z directions.")]
    public class WaterfallSeries3D : SurfaceSeries3DBase
    {
        /// <summary>
        /// Y of the strip bottoms; ukhll and pchkq both read it in place of a fixed zero, so
        /// changing it moves every strip's lower edge.
        /// </summary>
        internal double m_dBaseLevel = 0;
        internal WaterfallContourLineType m_contourLineStyle = WaterfallContourLineType.FastColorZones;
        internal WaterfallWireframeType m_wireframeStyle = WaterfallWireframeType.WireframePalettedByY;

        public WaterfallSeries3D() : base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary) { }
        /// <summary>
        /// All LightningChart objects must be constructed within a component. 
        /// If you use a visual designer like the Microsoft Visual Studio designer, 
        /// you may want to drop LightningChart onto the form and then construct LightningChart objects in code. 
        /// </summary>
        public WaterfallSeries3D(Arction.WinForms.Charting.Views.View3D.View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis) : base(owner, xAxis, yAxis, zAxis) {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// The base setup runs first, so the gradient type set after it replaces whatever type the
        /// base chose.
        /// </summary>
        protected override void CreatePalette()
        {
            base.CreatePalette();

            m_palette.m_type = PaletteType.Gradient;
        }

        protected override void CreateTitle()
        {
            base.CreateTitle();

            m_title.m_strTitleText = eexkz.snhnm(15275);
        }

        /// <summary>
        /// The base call comes first so the values set after it replace its defaults; ukhll later
        /// packs them into a Vector3 for the renderer.
        /// </summary>
        protected override void CreateWireframeOffset()
        {
            base.CreateWireframeOffset(); //Must be run!

            //Offset towards camera
            m_wireframeOffset.SetValues(0, 0, -0.1f);
        }

        /// <summary>
        /// True for the four listed wireframe types and false for any other; ukhll passes the
        /// result to the renderer.
        /// </summary>
        internal override bool pchkj()
        {
            return m_wireframeStyle == WaterfallWireframeType.Wireframe ||
                m_wireframeStyle == WaterfallWireframeType.WireframePalettedByY ||
                m_wireframeStyle == WaterfallWireframeType.WireframeSourcePointColored ||
                m_wireframeStyle == WaterfallWireframeType.WireframePalettedByValue;
        }

        /// <summary>
        /// True only for WireframeSourcePointColored; ukhll passes it alongside pchkj.
        /// </summary>
        internal override bool pchkk()
        {
            return m_wireframeStyle == WaterfallWireframeType.WireframeSourcePointColored;
        }

        /// <summary>
        /// True for both fast contour types; pchkp narrows this to the paletted one alone.
        /// </summary>
        internal override bool pchkm()
        {
            return m_contourLineStyle == WaterfallContourLineType.FastColorZones || m_contourLineStyle == WaterfallContourLineType.FastPalettedZones;
        }

        internal override bool pchkp()
        {
            return m_contourLineStyle == WaterfallContourLineType.FastPalettedZones;
        }

        /// <summary>
        /// DisposeStaticBuffers runs before any check, so it is called even when a guard below
        /// returns early.
        /// </summary>
        internal override void ukhll()
        {
            DisposeStaticBuffers(true, true, true);

            //Check that view exists.
            if (qqfed == null)
            {
                return;
            }

            //Check.
            if (qqfpx == null || qqfpy == null || qqfpz == null)
            {
                ylogk(qqfed.m_view3D);
            }

            // A null grid or one with zero length in either dimension ends the build here.
            if (m_data == null || m_data.GetLength(0) == 0 || m_data.GetLength(1) == 0)
            {
                return;
            }

            //Take grid dimensions.
            int iAxis1Count = 0; int iAxis2Count = 0;
            iAxis1Count = m_data.GetLength(0);
            iAxis2Count = m_data.GetLength(1);

            m_bMinMaxCalculated = false; //This will force the grid to be looped!

            // Segments span neighbouring samples, so each count is one less than the sample count.
            // A 5 by 3 grid gives 4 and 2, while a grid with one sample along either axis gives 0
            // and returns below.
            int iPrimCount_X = iAxis1Count - 1;
            int iPrimCount_Y = iAxis2Count - 1;

            if (iPrimCount_X < 1 || iPrimCount_Y < 1)
            {
                return;
            }

            // qqfec is used when it is a View3D; otherwise the view is taken from qqfed.
            Arction.WinForms.Charting.Views.View3D.View3D viewParent = qqfec as Arction.WinForms.Charting.Views.View3D.View3D;
            if (viewParent == null)
            {
                viewParent = qqfed.m_view3D;
            }

            //Transform coordinates to chart coordinate space.
            SharpDX.Vector3[][] aTopCoordsTransToSpace = viewParent.jluku(m_data, this);

            //Make base data
            SurfacePoint[,] aDataForBase = new SurfacePoint[iAxis1Count, iAxis2Count];
            PointDouble3DColored[,] aDataForWire = new PointDouble3DColored[iAxis1Count, iAxis2Count];
            // Each sample yields two points. The base point keeps X and Z but takes BaseLevel as
            // Y. The wire point keeps X, Y and Z and stores the color as an ARGB int. With
            // BaseLevel 0, a sample at (2, 7, 3) gives base (2, 0, 3).
            for (int iAxis2 = 0; iAxis2 < iAxis2Count; iAxis2++)
            {
                for (int iAxis1 = 0; iAxis1 < iAxis1Count; iAxis1++)
                {
                    SurfacePoint sp = m_data[iAxis1, iAxis2];

                    aDataForBase[iAxis1, iAxis2].X = sp.X;
                    aDataForBase[iAxis1, iAxis2].Y = m_dBaseLevel;
                    aDataForBase[iAxis1, iAxis2].Z = sp.Z;

                    aDataForWire[iAxis1, iAxis2].X = sp.X;
                    aDataForWire[iAxis1, iAxis2].Y = sp.Y;
                    aDataForWire[iAxis1, iAxis2].Z = sp.Z;
                    aDataForWire[iAxis1, iAxis2].Color = sp.Color.ToArgb();
                }
            }

            //Transform coordinates to chart coordinate space.
            SharpDX.Vector3[][] aBaseCoordsTransToSpace = viewParent.jluku(aDataForBase, this); //Base at y=0 (base level), but same x,z

            // The double offset values are narrowed to float to fit a SharpDX vector.
            SharpDX.Vector3 vecWirefamOffset = new SharpDX.Vector3((float)m_wireframeOffset.m_dX, (float)m_wireframeOffset.m_dY, (float)m_wireframeOffset.m_dZ);

            //First make effect... then VB and IB!
            qqfed.m_rd.MakeWaterfallSeriesDrawData3D(ref qqgha, ref qqghh, ref qqghb, m_fillStyle, m_wireframeStyle, pchkj(), pchkk(), m_lineStyleWireframe.qqfef.ToArgb(), (float)m_lineStyleWireframe.m_dWidth, m_lineStyleWireframe.m_enumPattern, m_lineStyleWireframe.m_iPatternScale, vecWirefamOffset, m_lineStyleWireframe.m_enumLineOptimization,
                iPrimCount_X, iPrimCount_Y,
                ref aTopCoordsTransToSpace, ref aBaseCoordsTransToSpace,
                ref aDataForWire,
                m_dBaseLevel,
                qqghv,
                qqghl,
                m_bSuppressLighting,
                ref qqghf, ref qqghg, ref qqghk);

            qqfqg = false; //Run only once!
        }

        /// <summary>
        /// Returns the title text, or an empty string when no title object exists.
        /// </summary>
        internal override string uxrwu()
        {
            if (m_title == null)
                return "";
            return m_title.m_strTitleText;
        }
        /// <summary>
        /// Gets the base and top points and the cell values of a strip segment.
        /// </summary>
        /// <param name="aXindex"></param>
        /// <param name="aZindex"></param>
        /// <param name="p_x0"></param>
        /// <param name="p_y0"></param>
        /// <param name="p_z0"></param>
        /// <param name="n_x0"></param>
        /// <param name="n_y0"></param>
        /// <param name="n_z0"></param>
        /// <param name="p_x1"></param>
        /// <param name="p_y1"></param>
        /// <param name="p_z1"></param>
        /// <param name="n_x1"></param>
        /// <param name="n_y1"></param>
        /// <param name="n_z1"></param>
        /// <param name="cellValue0"></param>
        /// <param name="cellValue1"></param>
        /// <param name="cellValue2"></param>
        /// <param name="cellValue3"></param>
        internal override void pchkq(int aXindex, int aZindex,
            out double p_x0, out double p_y0, out double p_z0, out double n_x0, out double n_y0, out double n_z0,
            out double p_x1, out double p_y1, out double p_z1, out double n_x1, out double n_y1, out double n_z1,
            out double cellValue0, out double cellValue1, out double cellValue2, out double cellValue3)
        {
            // Reads samples aXindex and aXindex + 1 along the first grid axis, so aXindex must be
            // at most the first dimension's length minus 2. Each p point is a sample dropped to
            // BaseLevel, and each n point is the sample itself. cellValue0 and 1 carry the first
            // sample's Value; 2 and 3 carry the second's. Samples (1, 5, 0) and (2, 8, 0) with
            // base 0 give p0 (1, 0, 0), n0 (1, 5, 0), p1 (2, 0, 0) and n1 (2, 8, 0).
            double bs = m_dBaseLevel;

            //Base.
            SurfacePoint sp1 = m_data[aXindex, aZindex];
            SurfacePoint sp2 = m_data[aXindex + 1, aZindex];

            p_x0 = sp1.X; p_y0 = bs; p_z0 = sp1.Z;
            n_x0 = sp1.X; n_y0 = sp1.Y; n_z0 = sp1.Z;

            cellValue0 = cellValue1 = sp1.Value;

            p_x1 = sp2.X; p_y1 = bs; p_z1 = sp2.Z;
            n_x1 = sp2.X; n_y1 = sp2.Y; n_z1 = sp2.Z;

            cellValue2 = cellValue3 = sp2.Value;
        }

        public override string ToString()
        {
            return "";
        }
        /// <summary>
        /// Face side which is being lit.
        /// </summary>
        [Description("Face side which is being lit.")]
        [DefaultValue(LightedSide.Front)]
        public LightedSide LightedSurface
        {
            get
            {
                // Front is stored as true in qqghl; Back, or any other value, is stored as false.
                return qqghl ? LightedSide.Front : LightedSide.Back;
            }
            set
            {
                qqghl = (value == LightedSide.Front);

                xvryd(this, this, 32u, "");
            }
        }


        /// <summary>
        /// Base level (Y value).
        /// </summary>  
        [Description("Base level (Y value).")]
        [DefaultValue(typeof(double), "0")]
        public double BaseLevel
        {
            get
            {
                return m_dBaseLevel;
            }
            set
            {
                // Any double is accepted without a range check.
                m_dBaseLevel = value;

                xvryd(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Contour line type.
        /// </summary>
        [Description("Contour line type.")]
        [DefaultValue(WaterfallContourLineType.FastColorZones)]
        public WaterfallContourLineType ContourLineType
        {
            get
            {
                return m_contourLineStyle;
            }
            set
            {
                // The new style changes what pchkm and pchkp return.
                m_contourLineStyle = value;

                xvryd(this, this, 64u, "");
            }
        }

        /// <summary>
        /// Wireframe style.
        /// </summary>
        [Description("Wireframe style.")]
        [DefaultValue(WaterfallWireframeType.WireframePalettedByY)]
        public WaterfallWireframeType WireframeType
        {
            get
            {
                return m_wireframeStyle;
            }
            set
            {
                // The new style changes what pchkj and pchkk return, and so the flags that ukhll
                // passes to the renderer.
                m_wireframeStyle = value;

                xvryd(this, this, 64u, "");
            }
        }

        /// <summary>
        /// Surface fill.
        /// </summary>
        [Description("Surface fill.")]
        public IntensityFillStyle Fill
        {
            get
            {
                // m_fillStyle holds a converted form of the IntensityFillStyle. pchjy converts the
                // value in the setter, and pchjx converts it back for the getter.
                return SurfaceSeries3DBase.pchjx(m_fillStyle);
            }
            set
            {
                IntensityFillStyle fs = value;
                m_fillStyle = SurfaceSeries3DBase.pchjy(fs);
                xvryd(this, this, 96u, "");
            }
        }
    }
}
