/*
 * Abstract base for XY graph views. It owns the graph background Fill, a zoom/pan state, two zoom
 * draw-data objects and a cached GDI bitmap. Both constructors run InitializeView, which builds
 * the default background and then calls the subclass's CreateZoomPanOptions. Setting
 * GraphBackground goes through the change callback to SetGraphBackground, which disposes the
 * previous fill and attaches the new one. Zoom draw data is released by FreeDrawData, by Dispose,
 * and whenever the zoom/pan state leaves sxste. GetMarginsRect and dyegx derive the interior
 * rectangle from the margins and the xmhzi size.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using ryehn = Arction.RenderingDefinitions.sgaan;
using System;
using Microsoft.Win32.SafeHandles;
using System.Xml.Serialization;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using GdiPlusTools = Arction.Wpf.ChartingMVVM.Internal.GdiPlusTools;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM.Views
{
    /// <summary>
    /// XY graph view. Allows super-fast data visualization in XY graph.
    /// </summary>
    [Serializable, TypeConverter(typeof(GeneralTypeConverter)), Description("XY graph view. Allows super-fast data visualization in XY graph.")]
    public abstract class View2D: ViewBase

    {
        [NonSerialized] internal Arction.RenderingDefinitions.RectangleRD xmidm;
        [NonSerialized] internal Arction.RenderingDefinitions.RectangleRD xmidn;
        /// <summary>
        /// The metadata default is null, but every instance gets a fill from
        /// CreateDefaultGraphBackground through SetCurrentValue.
        /// </summary>
        public static readonly DependencyProperty GraphBackgroundProperty =
            DependencyProperty.Register(ryehn.relyo(10237), typeof(Fill), typeof(View2D), new PropertyMetadata(null,
                    View2D.GraphBackgroundPropertyChangedCallback));

        /// <summary>
        /// Mirrors the GraphBackground value. The view owns this fill and disposes it on
        /// replacement and in Dispose.
        /// </summary>
        internal Fill m_fillGraph;
        
        /// <summary>
        /// Allow setting zooming and scrolling(panning) options to the user.
        /// </summary>
        protected abstract void CreateZoomPanOptions();

        public enum ObjectType : int
        {
            Axis = 0,
            Series,
            LegendBox,
            Sectors
        };
        internal enum upnbc : int
        {
            sxstc = 0,
#pragma warning disable 1591
            sxstd,
            sxste,
            sxstf,
            sxstg,
            sxsth,
            sxsti,
            sxstj
#pragma warning restore 1591
        }
        [NonSerialized] internal Arction.RenderingEngine.DrawData xmido;
        [NonSerialized] internal Arction.RenderingEngine.DrawData xmidp;
        private View2D.upnbc m_ZoomPanStateInternal;
        /// <summary>
        /// Assigning the current value does nothing. Leaving sxste for any other state frees the
        /// zoom draw data. For example, sxste to sxstc releases xmido and xmidp, while sxstc to
        /// sxste frees nothing.
        /// </summary>
        internal upnbc svtcy
        {
            get
            {
                return this.m_ZoomPanStateInternal;
            }
            set
            {
                if (this.m_ZoomPanStateInternal != value)
                {
                    if (this.m_ZoomPanStateInternal == View2D.upnbc.sxste)
                    {
                        this.FreeZoomDrawData();
                    }
                    this.m_ZoomPanStateInternal = value;
                }
            }
        }

        internal System.Drawing.Bitmap m_bitmapForm;
        internal bool m_bResizing;
        internal bool m_bLastRenderGDI;

        /// <summary>
        /// Create an instance of View2D class.
        /// </summary>
        public View2D()
        {
            // This virtual call runs inside the base constructor. Overrides of
            // CreateZoomPanOptions therefore see derived field initializers, but nothing set in
            // derived constructor bodies.
            this.InitializeView();
        }

        /// <summary>
        /// Create an instance of View2D class.
        /// </summary>

        public View2D(LightningChart owner) : base(owner)
        {
            this.InitializeView();           
        }
        void InitializeView()
        {
            CreateDefaultGraphBackground();
            CreateZoomPanOptions();            
        }
        void CreateDefaultGraphBackground()
        {
            // Any existing fill is disposed before it is replaced, so calling this a second time
            // does not leave the old fill undisposed.
            if (m_fillGraph != null)
            {
                m_fillGraph.Dispose();
            }
            m_fillGraph = new Fill(this);
            // xjast sets each UI color field together with its paired xmhzk/xmhzo field, which
            // keeps both in step.
            ChartTools.xjast(ref m_fillGraph.m_colorUI, DefaultColors.srgjo, ref m_fillGraph.xmhzk);
            ChartTools.xjast(ref m_fillGraph.m_colorGradientUI, DefaultColors.srgjp, ref m_fillGraph.xmhzo);
            m_fillGraph.m_enumGradientFillType = GradientFill.Linear;
            m_fillGraph.SetCurrentValue(Fill.ColorProperty, m_fillGraph.m_colorUI);
            m_fillGraph.SetCurrentValue(Fill.GradientColorProperty, m_fillGraph.m_colorGradientUI);
            m_fillGraph.SetCurrentValue(Fill.GradientFillProperty, m_fillGraph.m_enumGradientFillType);
            // The callback fires because null becomes the new fill. It returns early because
            // m_fillGraph is already that fill, so nothing is disposed and ckvgs is not called.
            this.SetCurrentValue(GraphBackgroundProperty, m_fillGraph);
        }

        protected override void Dispose(bool disposing)
        {
            // Managed objects are disposed only when disposing is true. The fields are nulled in
            // both cases.
            if (disposing)
            {
                // dispose managed resources 
                if (m_bitmapForm != null)
                {
                    m_bitmapForm.Dispose();
                }
                if (m_fillGraph != null)
                {
                    m_fillGraph.Dispose();
                }
                FreeZoomDrawData();
            }
            m_bitmapForm = null;
            m_fillGraph = null;
            base.Dispose(disposing);
        }

        internal override void mtqmo()
        {
            // Only state sxsti is reset to sxstc; every other state is left as it is.
            if (svtcy == upnbc.sxsti)
            {
                svtcy = upnbc.sxstc;
            }
        }

        /// <summary>
        /// Sets graph background fill.
        /// </summary>
        /// <param name="value">New graph background fill.</param>
        protected void SetGraphBackground(Fill value)
        {
            // Assigning the fill already in use is ignored, so the fill is never disposed while it
            // stays assigned.
            if (value == m_fillGraph)
            {
                return;
            }
            if (m_fillGraph != null)
            {
                // The previous fill is disposed here, so callers must not keep using it after
                // replacing it.
                m_fillGraph.Dispose();                
            }
            m_fillGraph = value;
            // A null value is allowed: the old fill is disposed and the view is left with no
            // background.
            if (m_fillGraph != null)
            {
                m_fillGraph.yspxo(this);
            }
        }

        /// <summary>
        /// Gets a rectangle defining the area inside margins in DIPs.
        /// </summary>
        [Description("Gets a rectangle defining the area inside margins in DIPs.")]
        public System.Windows.Rect GetMarginsRect(bool useDIP = true)
        {
            System.Windows.Rect chartInteriorRect = new System.Windows.Rect();
            // In DIP mode, pixel margins are divided by the xmhzi factors and truncated to int.
            // For example, a left margin of 60 with rdxmv 1.5 gives X 40. A height rdxjd of 300
            // with margins 20 and 30 gives 250, and dividing by rdxmw 1.25 gives 200.
            if (useDIP)
            {
                #region ====== set margins rect ======
                if (xmhzi.jdpbu(false))
                {
                    chartInteriorRect.X = (int)(m_iMarginLeft / xmhzi.rdxmv);
                    chartInteriorRect.Y = (int)(m_iMarginTop / xmhzi.rdxmw);
                    chartInteriorRect.Height = Math.Max((int)((xmhzi.rdxjd - m_iMarginTop - m_iMarginBottom) / xmhzi.rdxmw), 0);
                    chartInteriorRect.Width = Math.Max((int)((xmhzi.rdxjc - m_iMarginLeft - m_iMarginRight) / xmhzi.rdxmv), 0);
                }
                else
                {
                    // When jdpbu(false) fails, the offset uses DpiHelper factors and the size
                    // stays 0 by 0.
                    chartInteriorRect = new System.Windows.Rect(
                        (int)(m_iMarginLeft / DpiHelper.DpiXFactor),
                        (int)(m_iMarginTop / DpiHelper.DpiYFactor),
                        0, 0);
                }
                #endregion ====== set margins rect ======
            }
            else // use pixels
            {
                #region ====== set margins rect ======
                // The pixel branch uses the raw margins. Width and height stay 0 unless
                // jdpbu(false) succeeds.
                chartInteriorRect.X = m_iMarginLeft;
                chartInteriorRect.Y = m_iMarginTop;
                if (xmhzi.jdpbu(false))
                {
                    // Math.Max clamps to 0 when the margins exceed the size, e.g. 50 − 30 − 30 →
                    // 0.
                    chartInteriorRect.Height = Math.Max(xmhzi.rdxjd - m_iMarginTop - m_iMarginBottom, 0);
                    chartInteriorRect.Width = Math.Max(xmhzi.rdxjc - m_iMarginLeft - m_iMarginRight, 0);
                }
                #endregion ====== set margins rect ======
            }
            return chartInteriorRect;

        }

        /// <summary>
        /// Float counterpart of the pixel branch of GetMarginsRect. Its size is likewise 0 when
        /// jdpbu(false) fails.
        /// </summary>
        internal Arction.RenderingDefinitions.RectangleRD dyegx()
        {
            Arction.RenderingDefinitions.RectangleRD Rect = new Arction.RenderingDefinitions.RectangleRD();
            Rect.X = (float)m_iMarginLeft;
            Rect.Y = (float)m_iMarginTop;

            if (xmhzi.jdpbu(false))
            {
                Rect.Height = (float)Math.Max(xmhzi.rdxjd - m_iMarginTop - m_iMarginBottom, 0);
                Rect.Width = (float)Math.Max(xmhzi.rdxjc - m_iMarginLeft - m_iMarginRight, 0);
            }
            return Rect;
        }

        /// <summary>
        /// Free only dependent draw data. Trigger re-creating on this and child draw datas on next
        /// UpdateDrawData(). Used when some object changed its parameters.
        /// </summary>
        internal override void FreeDrawData()
        {
            // The background fill's draw data is released first, then this view's own data and
            // zoom data, and finally the base class's.
            if (m_fillGraph != null)
            {
                m_fillGraph.yidqo();
            }
            mtqmq(false);
            qnhma();
            this.FreeZoomDrawData();
            base.FreeDrawData();
        }

        /// <summary>
        /// Free Zoom DrawData
        /// </summary>
        protected virtual void FreeZoomDrawData()
        {
            ExtensionsClass.jdpbv(xmido);
            // The fields are nulled after release, so later code finds them absent instead of
            // reusing released data.
            xmido = null;
            ExtensionsClass.jdpbv(xmidp);
            xmidp = null;
        }


        /// <summary>
        /// Resizes the view dependent bitmaps.
        /// </summary>
        internal virtual void dyehb()
        {
            if (m_bitmapForm != null)
            {
                // The cached bitmap is discarded because its size no longer matches. m_bResizing
                // is set, and this class never clears it.
                m_bitmapForm.Dispose();
                m_bitmapForm = null;
            }
            m_bResizing = true;
        }



        internal override bool yspxo(IChartNodeInt IChart)
        {
            bool result = base.yspxo(IChart);
            // graph background.
            if (m_fillGraph != null)
            {
                // The results are OR-combined, so the method returns true if either the base call
                // or the fill's yspxo returns true.
                result |= m_fillGraph.yspxo(this);
            }
            return result;
        }

        /// <summary>
        /// Refresh some of image dependent resources.
        /// </summary>
        internal virtual void qnhlz()
        {
            // Acts only when the background fill has a bitmap fill.
            if (m_fillGraph != null && m_fillGraph.m_bitmapFill != null)
            {
                m_fillGraph.m_bitmapFill.alrea();
            }
        }

        #region ====== Public Properties ======
        /// <summary>
        /// Gets or sets graph background fill. This is a dependency property.
        /// </summary>
        [Category("Chart"),
        Description("Gets or sets graph background fill. This is a dependency property.")]
        public Fill GraphBackground
        {
            get { return (Fill)GetValue(GraphBackgroundProperty); }
            set { SetValue(GraphBackgroundProperty, value); }
        }
        static internal void GraphBackgroundPropertyChangedCallback(
        DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View2D target = (View2D)d;
            Fill value = (Fill)e.NewValue;

            // The reference check stops a fill from being disposed when it is set to itself. It
            // also short-circuits the constructor's SetCurrentValue call.
            if (target.m_fillGraph == value)
            {
                return;
            }
            target.SetGraphBackground(value);
            // ckvgs(0) runs only after the fill has actually been replaced.
            target.ckvgs(0);
        }

        protected override void ClonePrivates(System.Windows.Freezable sourceFreezable)
        {
            // No View2D fields are copied here; only the base class's private data is cloned.
            base.ClonePrivates(sourceFreezable);
        }
        #endregion ====== Public Properties ======
    }
}
