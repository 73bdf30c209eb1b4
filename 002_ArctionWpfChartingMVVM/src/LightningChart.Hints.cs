/*
 * Draws the chart's own overlay elements and manages the render data behind them. Legend box
 * frames are drawn with optional shadow, border and highlight. Annotations are drawn in layers:
 * shadow, arrow, stencil-masked fill, mouse highlight, border, text and handles. Hint tools are
 * created once in fields, placed from the control size m_uiiWidth/m_uiiHeight, and passed to csmdo
 * or csmks. Event delegates are invoked handler by handler or queued, configuration hint text and
 * the debug overlay are built, and render data for every present view is freed or marked dirty
 * before the active rendering engine is swapped back and disposed.
 */
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.EventMarkers;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Shapes;
using Arction.Wpf.ChartingMVVM.TracesXY;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.Smith;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.RenderingEngine9;
using Arction.RenderingEngine11;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Text;
using WindowsFormsInt = System.Int32;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Media;
using DrawingGraphics = System.Drawing.Graphics;
using WindowsFormsColor = System.Drawing.Color;
using WinPoint = System.Windows.Point;
using Point3D = System.Windows.Media.Media3D.Point3D;
using Vector3D = System.Windows.Media.Media3D.Vector3D;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Diagnostics.Tracing;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// WPF charting control to create many kind of charts.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, Arction.Wpf.ChartingMVVM.IChartNode, Arction.Wpf.ChartingMVVM.IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Draws a legend box frame on the main renderer m_rd or, when drawToItems is set, on
        /// m_rdItems. It ends by clipping that renderer to the box, so item drawing that follows
        /// stays inside it.
        /// </summary>
        void cslsi(LegendBoxBase legendBox, int x, int y, int width, int height, int padding, bool drawToItems = false)
        {
            // The two fill colors are saved because the highlight code below writes into the
            // legend's own fill. They are restored after drawing, so the highlight does not build
            // up frame after frame, for example by darkening the fill again on each Simple redraw.
            ColorRD qsihr = legendBox.m_fill.xmhzk;
            ColorRD qsihs = legendBox.m_fill.xmhzo;
            if (legendBox.xmhzw != HighlightPart.None) //apply highlight effect if legend is highlighted
            {
                if (legendBox.m_mouseHighlight == Highlight.Blink)
                {
                    // Blink blends the fill color 50.0 toward m_colorBlinkHightlight and advances
                    // the shared m_uiiBlink counter, which annotation highlighting also advances.
                    legendBox.m_fill.xmhzk = legendBox.m_fill.xmhzk.CalculateGradient(m_colorBlinkHightlight, 50.0);
                    m_uiiBlink++;
                }
                else if (legendBox.m_mouseHighlight == Highlight.Simple)
                {
                    legendBox.m_fill.xmhzk = LegendBoxBase.GetHighlitedDarkColor(legendBox.m_fill.xmhzk);
                    legendBox.m_fill.xmhzo = LegendBoxBase.GetHighlitedDarkColor(legendBox.m_fill.xmhzo);
                }
            }

            if (drawToItems)
            {
                // Both drawing paths write the final box rectangle back into legendBox.xmicn
                // through the ref parameter.
                csmjw(x, y, width, height, padding, ref legendBox.xmicn, legendBox.m_shadow, legendBox.m_iBorderWidth, legendBox.xmiav, legendBox.m_fill);
            }
            else
            {
                cslsj(x, y, width, height, padding, ref legendBox.xmicn, legendBox.m_shadow, legendBox.m_iBorderWidth, legendBox.xmiav, legendBox.m_fill);
            }

            // cjwqf receives the requested position and size, not the size clamped to the minimum
            // inside cslsj.
            legendBox.cjwqf(x, y, width, height);

            // The colors are restored before the clip and item steps, so only the frame itself
            // shows the highlight.
            legendBox.m_fill.xmhzk = qsihr;
            legendBox.m_fill.xmhzo = qsihs;

            if (drawToItems)
            {
                m_rdItems.SetClipRect(new RectangleRD(x, y, width, height));
            }
            else
            {
                m_rd.SetClipRect(new RectangleRD(x, y, width, height));
            }

            // cjwqi and cjwqj run only for a legend that is not auto-sized and only on the main
            // renderer. Both are always given m_rd, never m_rdItems.
            if (!legendBox.m_bAutoSize && !drawToItems)
            {
                legendBox.cjwqi(m_rd);
                legendBox.cjwqj(m_rd);
            }
        }

        /// <summary>
        /// Draws a box with optional shadow, padding and inner border on m_rd, and returns the
        /// drawn rectangle through the ref parameter. Example: x=10, y=10, w=100, h=50, padding=2,
        /// shadow offset (-3,4). The sizes become 104+3=107 and 54+4=58, the draw X becomes 7, and
        /// the clip is (5,8,107,58). That covers the shadow at (7,14,100,50) and the body at
        /// (10,10,100,50) with padding to spare.
        /// </summary>
        internal void cslsj(int x, int y, int width, int height, int padding, ref RectangleRD rectangle, Shadow shadow, int borderWidth, ColorRD borderColor, Fill fill)
        {
            // The clamp also applies to the shadow, the body and the rectangle returned to the
            // caller, so callers may get a box larger than they asked for.
            if (width < LegendBoxBase.MinWidth) width = LegendBoxBase.MinWidth;
            if (height < LegendBoxBase.MinHeight) height = LegendBoxBase.MinHeight;

            int iWidthPlusPadding = width + padding * 2;
            int iHeightPlusPadding = height + padding * 2;
            int iDrawThisX = x;
            int iDrawThisY = y;
            // Offsets widen the clip by their absolute value. A negative offset also moves the
            // clip origin left or up, so a shadow cast to the top or left is not cut off.
            if (shadow.m_bVisible)
            {
                iWidthPlusPadding += Math.Abs(shadow.m_offset.m_iX);
                iHeightPlusPadding += Math.Abs(shadow.m_offset.m_iY);
                if (shadow.m_offset.m_iX < 0) iDrawThisX += shadow.m_offset.m_iX;
                if (shadow.m_offset.m_iY < 0) iDrawThisY += shadow.m_offset.m_iY;
            }
            RectangleRD ClipRectangle = new RectangleRD(
                iDrawThisX - padding, iDrawThisY - padding, iWidthPlusPadding, iHeightPlusPadding);

            //Shadow
            if (shadow.m_bVisible)
            {
                // A temporary solid fill is made from the shadow color and disposed right after
                // use, so the caller's fill is never changed.
                Fill fillShadow = new Fill(null);
                fillShadow.xmhzk = shadow.xmhzk;
                fillShadow.m_enumStyle = RectFillStyle.ColorOnly;
                fillShadow.m_enumGradientFillType = GradientFill.Solid;
                RectangleRD rectShadow = new RectangleRD(x + shadow.m_offset.m_iX, y + shadow.m_offset.m_iY, width, height);
                // The shadow is drawn before the body so that the body covers the part where they
                // overlap.
                csmdh(rectShadow, fillShadow, true, ClipRectangle);
                fillShadow.Dispose();
            }

            // Drawing the body under the padded clip keeps the inner border from being trimmed at
            // the box edge.
            m_rd.SetClipRect(ClipRectangle);
            PointFloat ptOrigin = new PointFloat(0.5f, 0.5f);
            RectangleRD rectNormal = new RectangleRD(x, y, width, height);
            csmdi(
                rectNormal,
                ptOrigin,
                fill,
                true,
                RectangleRD.Empty,
                0.0,
                BorderType.Inner,
                borderWidth,
                borderColor,
                borderColor, 
                false
                );

            // The final clip is narrowed to the box without padding or shadow. Content drawn
            // afterwards by the caller, such as legend items, stays inside the box.
            rectangle = new RectangleRD(x, y, width, height);
            m_rd.SetClipRect(rectangle);
        }

        /// <summary>
        /// Calls qnhma on each of the XY, 3D, polar and Smith views that exist. The pie 3D view is
        /// not included here.
        /// </summary>
        private void cslsk()
        {
            if (m_viewXY != null) m_viewXY.qnhma();
            if (m_view3D != null) m_view3D.qnhma();
            if (m_viewPolar != null) m_viewPolar.qnhma();
            if (m_viewSmith != null) m_viewSmith.qnhma();
        }

        /// <summary>
        /// Calls mtqmq(false) on the 3D, XY, polar and Smith views, and mtqlp on the pie 3D view.
        /// Views that are null are skipped.
        /// </summary>
        internal void cslsl()
        {
            if (m_view3D != null) m_view3D.mtqmq(false);
            if (m_viewPie3D != null) m_viewPie3D.mtqlp();
            if (m_viewXY != null) m_viewXY.mtqmq(false);
            if (m_viewPolar != null) m_viewPolar.mtqmq(false);
            if (m_viewSmith != null) m_viewSmith.mtqmq(false);
        }

        /// <summary>
        /// Releases or invalidates render data across all views. bDispose is true only for the two
        /// modes tested below. In those modes draw data is disposed; in other modes the XY marker
        /// data is only marked dirty so it is rebuilt on the next draw. When m_rd is null, view
        /// data is left alone, but the background fill and range selector data are still disposed.
        /// </summary>
        internal void cslsm(XYRD mode)
        {
            if (m_rd != null)
            {
                ExtensionsClass.jdpcf(this, ref m_rdSeriesCount);
                bool bDispose = mode == XYRD.yyvat || mode == XYRD.yyvau;

                if (m_viewXY != null)
                {
                    m_viewXY.qnhlz();
                    // For XY the order is qnhlz first, then mtqmq with the dispose flag, then
                    // bkiyy with the full mode.
                    m_viewXY.mtqmq(bDispose);
                    m_viewXY.bkiyy(mode);

                    //Free markers on demand when some RD's are freed
                    if(m_viewXY.m_listChartEventMarkers != null)
                    {
                        foreach (ChartEventMarker m in m_viewXY.m_listChartEventMarkers)
                        {
                            if (bDispose)
                            {
                                // DisposeAndNull clears the marker's field, so a later draw finds
                                // null instead of a disposed object.
                                DrawData.DisposeAndNull(ref m.xmier);
                            }
                            else
                            {
                                if (m.xmier != null)
                                {
                                    m.xmier.MarkVertexDataDirty();
                                }
                            }
                        }
                    }
                }
                if (m_view3D != null)
                {
                    m_view3D.ixlqd();
                    m_view3D.ixlru();
                    if (bDispose)
                    {
                        m_view3D.ixlqe();//when we are disposing, all the RD's are going to die as well
                    }
                }
                if (m_viewPie3D != null) m_viewPie3D.mtqlt();
                if (m_viewPolar != null)
                {
                    m_viewPolar.qnhlz();
                    m_viewPolar.mtqmq(bDispose);
                }
                if (m_viewSmith != null)
                {
                    m_viewSmith.qnhlz();
                    m_viewSmith.mtqmq(bDispose);
                    m_viewSmith.FreeMarkersDrawData(bDispose);
                }

                // Series rectangles and the alpha bar gradient are disposed in every mode, not
                // only when bDispose is true.
                if (m_rdSeriesRects != null) DrawData.DisposeAndNull(ref m_rdSeriesRects);
                if (m_rdAlphabarGradient != null) DrawData.DisposeAndNull(ref m_rdAlphabarGradient);
            }
            if (m_fillBackground != null)
            {
                // Both draw data objects of the background fill are disposed whenever the fill
                // exists, whatever the mode and whether or not a renderer exists.
                DrawData.DisposeAndNull(ref m_fillBackground.xmhzn);
                DrawData.DisposeAndNull(ref m_fillBackground.xmhzp);
            }
            if (m_rdRangeSelectors != null) DrawData.DisposeAndNull(ref m_rdRangeSelectors);
        }

        /// <summary>
        /// Tears down the active rendering setup. It does nothing once the control is disposed, or
        /// when xjatc reports true for m_strStrings.
        /// </summary>
        internal void cslsn()
        {
            if (m_bDisposed) return;

            if (ChartTools.xjatc(m_strStrings)) return;

            // Dispose the program-managed resources here.
            if (m_OrgEngine == m_rd && m_rd != null) m_OrgEngine = null;
            // When a replacement engine is active, cslvi(false) runs first. m_rd is then pointed
            // back at the original engine and cslpz(null) is called, and only after that is the
            // replaced engine disposed, so m_rd never refers to a disposed engine.
            if (m_OrgEngine != null)
            {
                cslvi(false);
                IRenderingEngine obj = m_rd;
                m_rd = m_OrgEngine;
                m_OrgEngine = null;
                cslpz(null);
                obj.Dispose();
            }
            // The lock is shared with new-rendering requests, so the xfqow to xfqot change of
            // m_rdCurrent cannot interleave with one.
            lock (m_oNewRenderingLock)
            {
                if (m_rdCurrent == RDCnt.xfqow) m_rdCurrent = RDCnt.xfqot;
            }
            cslqv();

            // The Disposed status makes csmmk get queued only once. BeginInvoke only queues csmmk
            // on the dispatcher thread, so the status is set before csmmk actually runs.
            if (m_enumAutoHandScreeningStatus == EnumAutoHandScreeningStatus.Disposed) return;
            Dispatcher.BeginInvoke(new System.Action(csmmk));
            m_enumAutoHandScreeningStatus = EnumAutoHandScreeningStatus.Disposed;
        }

        /// <summary>
        /// Raises an event for the chart. It returns false only when there is no delegate or no
        /// root view; otherwise it returns true, even when handlers fail or are only queued. With
        /// m_bRaiseEventsAfterDraw set, the delegate and its args are queued under a lock on the
        /// queue, to be invoked after the draw.
        /// </summary>
        internal bool cslso(Delegate eventDelegate, Object[] args)
        {
            if (eventDelegate == null || m_viewRoot == null) return false;

            if (m_chartOptions != null && m_chartOptions.m_bRaiseEventsAfterDraw && m_evqueEventsAfterDraw != null)
            {
                lock (m_evqueEventsAfterDraw)
                {
                    m_evqueEventsAfterDraw.Enqueue(new KeyValuePair<Delegate, Object[]>(eventDelegate, args));
                }
            }
            else
            {
                // Each handler in the invocation list is called on its own through reflection, so
                // one failing handler does not stop the ones after it.
                Delegate[] ondarrInvocationList = eventDelegate.GetInvocationList();
                int iInvokeInvocationListLen = 0;
                if (ondarrInvocationList != null)
                    iInvokeInvocationListLen = ondarrInvocationList.Length;

                //We should tolerate each invocation error so that one error doesn't neccessarily prevent other 
                // essential event handler invocations.
                for (int ctr = 0; ctr < iInvokeInvocationListLen; ctr++)
                {
                    try
                    {
                        MethodInfo meth = ondarrInvocationList[ctr].Method;
                        object target = ondarrInvocationList[ctr].Target;

                        // Static handlers are invoked with a null target. A non-static handler
                        // with no target, or an entry with no method, is reported through cslvn as
                        // a recoverable error and skipped.
                        if (meth != null && meth.IsStatic)
                        {
                            meth.Invoke(null, args);
                        }
                        else if (meth == null || target == null)
                        {
                            cslvn(MessageSeverity.RecoverableError, MessageType.EventSystemError,
                                ryehn.relyo(24425), ryehn.relyo(24395), new StackTrace().ToString(), false);
                        }
                        else
                        {
                            meth.Invoke(target, args);
                        }
                    }
                    catch (TargetInvocationException)
                    {
                        cslvn(MessageSeverity.RecoverableError, MessageType.EventSystemError,
                            ryehn.relyo(24553), ryehn.relyo(24485), new StackTrace().ToString(), false);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Draws a two-segment black polyline of width 1 through (200,200), (202,200) and (202,202)
        /// on the current renderer. It returns at once when there is no renderer.
        /// </summary>
        private void cslsp()
        {
            // draw testing dot
            if (m_rd == null) return;
            PointFloat[] pntTestingPixel = new PointFloat[3];
            pntTestingPixel[0].X = 200f;
            pntTestingPixel[0].Y = 200f;
            pntTestingPixel[1].X = 202f;
            pntTestingPixel[1].Y = 200f;
            pntTestingPixel[2].X = 202f;
            pntTestingPixel[2].Y = 202f;

            m_rd.DrawPolyLine(pntTestingPixel, 1, unchecked((LinePattern)(-1)), 1, 0, ColorRD.Black.ToArgb(), 0);
        }

        /// <summary>
        /// Creates the simple message hint on first use and reuses it afterwards. It sets the text
        /// and places the hint at the control center, for example (400,300) for an 800x600 control,
        /// before handing it to csmdo.
        /// </summary>
        private void cslsq(string message)
        {
            if (m_simpleMessageHint==null)
            {
                m_simpleMessageHint = new SimpleMessageHintTool();
            }

            m_simpleMessageHint.cstjg.m_strText = message;
            m_simpleMessageHint.cstjg.m_pnLocation.m_dX = m_uiiWidth / 2.0;
            m_simpleMessageHint.cstjg.m_pnLocation.m_dY = m_uiiHeight / 2.0;

            csmdo(m_simpleMessageHint.cstjg);
        }

        /// <summary>
        /// Centers the picture box hint and hands it to csmdo. When cslwi() is true, the xmhza and
        /// xmhyz values of the hint's fill bitmap are halved in place on the stored tool.
        /// </summary>
        private void cslsr()
        {
            if (m_pictureBoxHint==null)
            {
                m_pictureBoxHint = new PictureBoxHintTool(this);
            }

            m_pictureBoxHint.cstjg.m_pnLocation.m_dX = m_uiiWidth / 2.0;
            m_pictureBoxHint.cstjg.m_pnLocation.m_dY = m_uiiHeight / 2.0;

            if (cslwi())
            {
                m_pictureBoxHint.cstjg.m_fill.Bitmap.xmhza = m_pictureBoxHint.cstjg.m_fill.Bitmap.xmhza/2;
                m_pictureBoxHint.cstjg.m_fill.Bitmap.xmhyz = m_pictureBoxHint.cstjg.m_fill.Bitmap.xmhyz / 2;
            }

            csmdo(m_pictureBoxHint.cstjg);
        }

        /// <summary>
        /// text and option are used only when the live log hint is first created; later calls keep
        /// the existing tool and ignore both. The hint is placed toward the bottom-right, inside
        /// the root view margins. Example: width 800, right margin 20, hint width 200 gives
        /// 800-20-100-10 = 670 px. That value is converted to DIPs and then scaled by the DPI
        /// factor.
        /// </summary>
        private void cslss(string text, bool option)
        {
            if (m_liveLogHint == null)
            {
                m_liveLogHint = new LiveLogHintTool(this, text, option);
            }

            m_liveLogHint.cstjg.m_pnLocation.m_dX = DpiHelper.DpiXFactor * DpiHelper.PxToDip(m_uiiWidth - m_viewRoot.m_iMarginRight - m_liveLogHint.cstjg.m_size.m_dWidth / 2.0 - 10.0, true);
            m_liveLogHint.cstjg.m_pnLocation.m_dY = DpiHelper.DpiYFactor * DpiHelper.PxToDip(m_uiiHeight - m_viewRoot.m_iMarginBottom - m_liveLogHint.cstjg.m_size.m_dHeight / 2.0 - 10.0, true);

            csmdo(m_liveLogHint.cstjg);
        }

        /// <summary>
        /// Creates the tuning failure hint once, centers it on the control and hands it to csmdo.
        /// </summary>
        private void cslst()
        {
            if (m_tuningFailHint==null)
            {
                m_tuningFailHint = new TuningFailHintTool(this);
            }

            m_tuningFailHint.cstjg.m_pnLocation.m_dX = m_uiiWidth / 2.0;
            m_tuningFailHint.cstjg.m_pnLocation.m_dY = m_uiiHeight / 2.0;

            csmdo(m_tuningFailHint.cstjg);
        }

        /// <summary>
        /// Places the watermark so its center sits half its size in from the bottom-right corner,
        /// which puts its lower-right corner on the control corner. Example: an 800x600 control and
        /// a 200x40 hint give (700,580).
        /// </summary>
        private void cslsu()
        {
            if (m_trialWatermark == null) m_trialWatermark = new TrialWatermarkHintTool(this);
           
                m_trialWatermark.cstjg.m_pnLocation.m_dX = m_uiiWidth - m_trialWatermark.cstjg.m_size.m_dWidth / 2.0;
                m_trialWatermark.cstjg.m_pnLocation.m_dY = m_uiiHeight - m_trialWatermark.cstjg.m_size.m_dHeight / 2.0;

                csmdo(m_trialWatermark.cstjg);

        }

        /// <summary>
        /// Builds m_strGraphicsDeviceInfo from the device description, the engine name and the
        /// feature level, joined by fixed strings. A further fixed string is appended when Direct2D
        /// 11 is not supported. cslsy shows the result in the debug overlay.
        /// </summary>
        private void cslsv()
        {
            RenderDeviceInfo rdi = GetRenderDeviceInfo();
            m_strGraphicsDeviceInfo = rdi.Description + ryehn.relyo(23679) + rdi.EngineName + ryehn.relyo(23623) + rdi.RenderDeviceFeatureLevel.ToString();
            if(!rdi.D2Dv11Supported) m_strGraphicsDeviceInfo += ryehn.relyo(23638);
        }

        /// <summary>
        /// Internal method for setting the hint if the control's configuration being inadequate
        /// </summary>
        internal void cslsw()
        {
            // With no options, the method returns before the clear below, so any earlier hint text
            // stays as it was.
            if (m_chartOptions == null) return;

            // An empty string means no hint; cslsx skips drawing when it sees one.
            m_strControlConfigurationHint = string.Empty;

            //The control needs to be configured only when...
            if ((m_chartOptions.m_ShowHints == HintsVisible.Always) ||
                ((m_chartOptions.m_ShowHints == HintsVisible.DesignTime) && cslwi()))
            {
                //For ViewPolar check...
                if (m_viewRoot is ViewPolar)
                {
                    //View's null?
                    if (m_viewPolar == null)
                    {
                        m_strControlConfigurationHint = ryehn.relyo(23598);  
                        return;
                    }

                    // In the checks below, a null axis list counts as zero axes. Views other than
                    // polar and XY never produce a hint.
                    var vp = m_viewRoot as ViewPolar;

                    //At least one polar axis?
                    if ((vp.m_listAxesPolar?.Count ?? 0) == 0)
                    {
                        m_strControlConfigurationHint = ryehn.relyo(23615);  
                        return;
                    }
                }
                else if(m_viewRoot is ViewXY)
                {
                    //View's null?
                    if (m_viewXY == null)
                    {
                        m_strControlConfigurationHint = ryehn.relyo(23776);  
                        return;
                    }

                    //At least one axis?
                    var vxy = m_viewRoot as ViewXY;
                    bool bNoX = (vxy.m_listXAxes?.Count ?? 0) == 0;
                    bool bNoY = (vxy.m_listYAxes?.Count ?? 0) == 0;
                    if(bNoX || bNoY)
                    {
                        // A single message covers the case where both axis lists are empty. When
                        // only one is empty, strX names the missing axis and is placed twice into
                        // the composed text.
                        if (bNoX && bNoY)
                        {
                            m_strControlConfigurationHint = ryehn.relyo(23796);
                        }
                        else
                        {
                            string strX = bNoX ? ryehn.relyo(23733) : ryehn.relyo(23735);
                            m_strControlConfigurationHint = ryehn.relyo(23731) + strX + ryehn.relyo(23742) + strX + ryehn.relyo(23687);
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Draws the configuration hint text when the hint tool exists, has not expired and the
        /// renderer is a RenderingEngineBase. The text is recomputed through cslsw on each call.
        /// The shared font is fetched once and kept in a field.
        /// </summary>
        private void cslsx()
        {
            if (m_configurationHintTool == null || m_configurationHintTool.Status == HintStatus.Expired) return;
            if (m_rd == null || !(m_rd is RenderingEngineBase)) return;
            cslsw();
            if (string.IsNullOrEmpty(m_strControlConfigurationHint)) return;
            if (m_cfTuningFailHint == null) m_cfTuningFailHint = SharedFont.GetInstance(SharedFontStyle.Regular);
            // The anchor sits half the picture box hint's height below that hint's center, for
            // example (400,350) for a hint at (400,300) with height 100. Without that hint, the
            // anchor is the control center.
            PointFloat ptAnchor = m_pictureBoxHint == null ?
                new PointFloat((float)(m_uiiWidth / 2.0), (float)(m_uiiHeight / 2.0)) :
                new PointFloat((float)m_pictureBoxHint.cstjg.m_pnLocation.m_dX, (float)(m_pictureBoxHint.cstjg.m_pnLocation.m_dY + m_pictureBoxHint.cstjg.Size.Height / 2.0));
            m_rd.DrawString(m_strControlConfigurationHint, ptAnchor,
                m_cfTuningFailHint, m_colorTuningFaiLHint, Alignment.Center, Alignment.Near);
        }

        /// <summary>
        /// Draws the debug overlay at (2,0) in light green with alpha 220. It shows either the help
        /// text or runtime statistics, depending on m_bShowHelpOnDebugData, and is skipped when
        /// there is no renderer or debug data is turned off.
        /// </summary>
        private void cslsy()
        {
            if (m_rd == null || !m_chartOptions.m_bShowDebugData)
            {
                return;
            }
            if (m_cfDebugData == null) m_cfDebugData = SharedFont.GetInstance(SharedFontStyle.Small);

            // strRow is used as a format string, filled with two values for each help row below.
            string strRow = ryehn.relyo(23705);
            string strDebugData = "";

            if (m_bShowHelpOnDebugData)
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine(ryehn.relyo(23913));
                sb.AppendLine(ryehn.relyo(23876));
                sb.AppendLine("");
                sb.AppendLine(ryehn.relyo(23856));
                sb.AppendLine(ryehn.relyo(24050));
                sb.AppendLine(ryehn.relyo(23964));
                sb.AppendLine(ryehn.relyo(25181));
                sb.AppendLine("");
                sb.AppendLine(ryehn.relyo(25319));
                sb.AppendLine("");
                sb.AppendLine(ryehn.relyo(25260));
                sb.AppendLine("");
                sb.AppendFormat(strRow, ryehn.relyo(25380), ryehn.relyo(25377));
                sb.AppendFormat(strRow, ryehn.relyo(25401), ryehn.relyo(25350));
                sb.AppendFormat(strRow, ryehn.relyo(25371), ryehn.relyo(25368));
                sb.AppendLine("");
                sb.AppendLine(ryehn.relyo(25599));
                sb.AppendLine("");

                sb.AppendLine(ryehn.relyo(25532));
                sb.AppendLine("");

                sb.AppendLine(ryehn.relyo(25498));
                sb.AppendLine(ryehn.relyo(24648));
                sb.AppendLine("");
                sb.AppendLine(ryehn.relyo(24606));
                sb.AppendLine(ryehn.relyo(24739));
                sb.AppendLine("");
                sb.AppendLine(ryehn.relyo(24945));
                sb.AppendLine(ryehn.relyo(24876));

                strDebugData = sb.ToString();
            }
            else
            {
                string strAntialias = "";
                // The font quality setting is always shown, whether or not a renderer exists.
                string strQuality = m_renderOptions.m_fontsQuality.ToString();
                strAntialias = ryehn.relyo(25063) + strQuality;

                string strBackBuffer = "";
                string strLineSize = "";
                string strDiffuse = "";
                string strSpecular = "";
                string strRender2D = "";
                string strFrameCount = "";
                if (m_rd != null)
                {
                    strBackBuffer = ryehn.relyo(25077);
                    strFrameCount = ryehn.relyo(25075) + m_rd.FrameCount.ToString();
                }
                string strFps = "";
                // With no renderer the value is NaN. Because 0 <= NaN is false, the FPS text is
                // then left out, and it is also left out for negative values.
                double dFps = m_rd == null ? double.NaN : m_rd.FPS;
                string strCurrentTime = "";
                
                if (m_rd != null && 0 <= dFps)
                    strFps = ryehn.relyo(25082) + dFps.ToString(ryehn.relyo(25027));

                string strQualityMode = "";
                string strSoftwareRendering = "";
                string strVersion = "";
                strVersion += ryehn.relyo(25077);
                // The version shown is the version of the assembly that holds this code.
                Version myVersion = Assembly.GetExecutingAssembly().GetName().Version;
                strVersion = strVersion + ryehn.relyo(25024) + myVersion.ToString();
                if (Version.Length > 1) strVersion += ryehn.relyo(25043);
                strVersion += ryehn.relyo(25077);

                // Many pieces here stay empty strings and add nothing. The root view's own debug
                // string always comes last.
                strDebugData =
                    m_strGraphicsDeviceInfo +
                    strAntialias +
                    strFrameCount +
                    strFps +
                    strSoftwareRendering +
                    strVersion +
                    strBackBuffer +
                    strLineSize +
                    strDiffuse +
                    strSpecular +
                    strBackBuffer +
                    strRender2D +
                    strCurrentTime +
                    ryehn.relyo(25077) +
                    strQualityMode +
                    strBackBuffer +
                    m_viewRoot.m_DebugString;
            }

            PointFloat ptAnchor = new PointFloat(2f, 0f);
            ColorRD colorDebugData = ColorRD.FromArgb(220, ColorRD.LightGreen);
            m_rd.DrawString(strDebugData, ptAnchor,
                m_cfDebugData, colorDebugData, Alignment.Near, Alignment.Near);
        }

        /// <summary>
        /// Same placement as cslsr, but the centered picture box hint goes to csmks instead of
        /// csmdo, and the bitmap halving is not applied.
        /// </summary>
        private void cslsz()
        {
            if (m_pictureBoxHint == null)
            {
                m_pictureBoxHint = new PictureBoxHintTool(this);
            }

            m_pictureBoxHint.cstjg.m_pnLocation.m_dX = m_uiiWidth / 2.0;
            m_pictureBoxHint.cstjg.m_pnLocation.m_dY = m_uiiHeight / 2.0;

            csmks(m_pictureBoxHint.cstjg);
        }

        /// <summary>
        /// Counterpart of cslsq: it sets the text and centers the shared simple message hint, then
        /// passes it to csmks.
        /// </summary>
        private void cslta(string message)
        {
            if (m_simpleMessageHint==null)
            {
                m_simpleMessageHint = new SimpleMessageHintTool();
            }

            m_simpleMessageHint.cstjg.m_strText = message;
            m_simpleMessageHint.cstjg.m_pnLocation.m_dX = m_uiiWidth / 2.0;
            m_simpleMessageHint.cstjg.m_pnLocation.m_dY = m_uiiHeight / 2.0;

            csmks(m_simpleMessageHint.cstjg);
        }

        /// <summary>
        /// Counterpart of cslst: it centers the shared tuning failure hint and passes it to csmks.
        /// </summary>
        private void csltb()
        {
            if (m_tuningFailHint==null)
            {
                m_tuningFailHint = new TuningFailHintTool(this);
            }

            m_tuningFailHint.cstjg.m_pnLocation.m_dX = m_uiiWidth / 2.0;
            m_tuningFailHint.cstjg.m_pnLocation.m_dY = m_uiiHeight / 2.0;

            csmks(m_tuningFailHint.cstjg);
        }

        /// <summary>
        /// Unlike cslss, this centers the live log hint on the control rather than placing it at
        /// the bottom-right. As there, text and option only matter when the tool is first created.
        /// </summary>
        private void csltc(string text, bool option)
        {
            if (m_liveLogHint == null)
            {
                m_liveLogHint = new LiveLogHintTool(this, text, option);
            }

            m_liveLogHint.cstjg.m_pnLocation.m_dX = m_uiiWidth / 2.0;
            m_liveLogHint.cstjg.m_pnLocation.m_dY = m_uiiHeight / 2.0;

            csmks(m_liveLogHint.cstjg);
        }

        /// <summary>
        /// Same bottom-right watermark placement as cslsu, passed to csmks.
        /// </summary>
        private void csltd()
        {
            if (m_trialWatermark == null) m_trialWatermark = new TrialWatermarkHintTool(this);
           
                m_trialWatermark.cstjg.m_pnLocation.m_dX = m_uiiWidth - m_trialWatermark.cstjg.m_size.m_dWidth / 2.0;
                m_trialWatermark.cstjg.m_pnLocation.m_dY = m_uiiHeight - m_trialWatermark.cstjg.m_size.m_dHeight / 2.0;

                csmks(m_trialWatermark.cstjg);
        }

        /// <summary>
        /// Returns a new rectangle at the origin covering the full control size on each access.
        /// </summary>
        internal RectangleRD invxz
        {
            get
            {
                return new RectangleRD(0, 0, m_uiiWidth, m_uiiHeight);
            }
        }

        /// <summary>
        /// The background rectangle starts at (-1,-1) and is w+1 by h+1, so it spans from -1 up to
        /// the control size on each axis with no gap at the top-left edge. Nothing is drawn without
        /// a background fill.
        /// </summary>
        private void cslte()
        {
            if (m_fillBackground != null)
            {
                RectangleRD rectBackground = new RectangleRD(-1, -1, m_uiiWidth + 1, m_uiiHeight + 1);
                csmdh(rectBackground, m_fillBackground, false, RectangleRD.Empty);
            }
        }

        /// <summary>
        /// Draws one annotation in layers, each later layer over the earlier ones: shadow, arrow
        /// line, stencil-masked fill with mouse highlight, border, text, then handles and link.
        /// Each layer turns anti-aliasing and the stencil on and off itself. When layer grouping is
        /// on, text items are added to batchTextItems for the caller to draw.
        /// </summary>
        private void csltf(AnnotationBase annotation, List<BatchTextDrawItem> batchTextItems)
        {
            DrawData drawText = annotation.xmjrf;
            DrawData drawTexturedMouseHighlightEffect = annotation.xmjrh;
            DrawData shape = annotation.xmiyc;
            DrawData roundedRectShape = annotation.xmjrj;
            DrawData drawClip = annotation.xmiya;
            DrawData line = annotation.xmjrt;
            DrawData annotationLink = annotation.xmjrp;
            DrawData sharedFonts = annotation.xmjrr;
            DrawData[] drawdataBitmaps = annotation.xmjrn;
            PointFloat ptOrigin = annotation.xmjtd;
            SizeFloat size = annotation.xmjtf;
            PointFloat ptOffset = annotation.xmjss;
            PointFloat ptOffsetMouseHighlight = annotation.xmjsu;


            // The border is drawn only when shape data exists, the border is visible and the style
            // is not Arrow. This flag also decides the anti-aliasing for the shadow and the fill.
            bool bBorderDraw = shape != null && annotation.m_bBorderVisible && annotation.m_style != AnnotationStyle.Arrow;
            bool bClipDraw = drawClip != null && annotation.MaskedByShapeDraw();
            DrawData drawShadow = annotation.xmjrl;

            // Draw shadow
            if (annotation.m_shadow.m_bVisible && drawShadow != null && annotation.m_style != AnnotationStyle.Arrow)
            {
                // Anti-aliasing is turned on for the shadow only when no border will be drawn, but
                // it is turned off after the shadow in every case.
                if (!bBorderDraw)
                {
                    m_rd.EnableAntiAlias(true);
                }
                // The shadow shape is written into a cleared stencil, so the rectangular fill
                // below only paints inside the shape.
                m_rd.ClearStencil(m_stencilDepth, 0);
                m_rd.DrawDataAsStencil(drawShadow);
                // The rectangle is centered on the annotation origin and moved by the shadow
                // offset. For example, origin (100,50), size 40x20 and offset (3,3) give
                // (83,43,40,20).
                RectangleRD rectShadow = new RectangleRD(
                    ptOrigin.X - (size.Width / 2.0f) + (float)annotation.m_shadow.m_offset.m_iX,
                    ptOrigin.Y - (size.Height / 2.0f) + (float)annotation.m_shadow.m_offset.m_iY,
                    size.Width, size.Height);

                Fill fillShadow = new Fill(null);
                fillShadow.xmhzk = annotation.m_shadow.xmhzk;
                fillShadow.m_enumGradientFillType = GradientFill.Solid;
                csmdi(
                   rectShadow,
                   annotation.xmjth,
                   fillShadow,
                   false,
                   RectangleRD.Empty,
                   annotation.m_dAngle,
                   BorderType.None,
                   0,
                   ColorRD.Transparent,
                   ColorRD.Transparent,
                   true);
                m_rd.DisableStencil();
                m_rd.EnableAntiAlias(false);
                fillShadow.Dispose();
            }

            // Draw arrow line
            DrawData drawArrowLine = annotation.xmjrd;
            if (drawArrowLine != null &&
                annotation.IsArrowDrawn())
            {
                bool bDrawArrowWithAntiAlias = annotation.m_lineStyleArrow.m_enumAntiAliasing != LineAntialias.None;
                if (bDrawArrowWithAntiAlias) m_rd.EnableAntiAlias(true);
                // When masking, the stencil holds the series rectangles minus the clip shape. The
                // arrow, its text and its highlight data are then drawn only inside the series
                // area and outside the annotation shape.
                if (bClipDraw)
                {
                    m_rd.ClearStencil(m_stencilDepth, 0);
                    m_rd.DrawDataAsStencil(m_rdSeriesRects);
                    m_rd.ClearDataFromStencil(drawClip);
                }

                m_rd.DrawWithDrawData(drawArrowLine);

                if (drawText != null)
                {
                    m_rd.DrawWithDrawData(drawText);
                }
                if (drawTexturedMouseHighlightEffect != null)
                {
                    m_rd.DrawWithDrawData(drawTexturedMouseHighlightEffect);
                }
                if (bClipDraw) m_rd.DisableStencil();
                if (bDrawArrowWithAntiAlias) m_rd.EnableAntiAlias(false);
            }

            // Draw fill
            if (bClipDraw)
            {
                // Anti-aliasing is turned on for the stencil shape unless a visible border with
                // Normal anti-aliasing and no bitmap smoothing filter will cover the edge.
                if (!annotation.m_bBorderVisible ||
                    annotation.m_lineStyleBorder.m_enumAntiAliasing != LineAntialias.Normal ||
                    annotation.m_fill.m_bitmapSmoothingFilter != BitmapSmoothingFilter.None)
                {
                    m_rd.EnableAntiAlias(true);
                }
                m_rd.ClearStencil(m_stencilDepth, 0);
                m_rd.DrawDataAsStencil(drawClip);

                // Rounded styles add their rounded outline to the stencil, so the fill follows the
                // rounded corners.
                if (roundedRectShape != null)
                {
                    if (annotation.m_style == AnnotationStyle.RoundedCallout ||
                        annotation.m_style == AnnotationStyle.RoundedRectangle || 
                        annotation.m_style == AnnotationStyle.RoundedRectangleArrow)
                    {
                        m_rd.DrawDataAsStencil(roundedRectShape);
                    }
                }
                // Anti-aliasing is turned off before the fill unless both a border is drawn and a
                // bitmap smoothing filter is set.
                if (!bBorderDraw || annotation.m_fill.m_bitmapSmoothingFilter == BitmapSmoothingFilter.None)
                {
                    m_rd.EnableAntiAlias(false);
                }

                RectangleRD r = new RectangleRD(
                    ptOrigin.X - (size.Width / 2f),
                    ptOrigin.Y - (size.Height / 2f), size.Width, size.Height);
                csmdi(
                   r,
                   annotation.xmjth,
                   annotation.m_fill,
                   false,
                   RectangleRD.Empty,
                   annotation.m_dAngle,
                   BorderType.None,
                   0,
                   ColorRD.Transparent,
                   ColorRD.Transparent,
                   true);

                // The overlay is drawn only while the annotation is highlighted and xmhzz is
                // false. It uses the same rectangle, angle and stencil as the fill, at alpha 100.
                if (annotation.xmhzw != HighlightPart.None && !annotation.xmhzz)
                {
                    ColorRD colorHighLight;

                    if (annotation.m_mouseHighlight == Highlight.Blink || annotation.m_mouseHighlight == Highlight.Simple)
                    {
                        colorHighLight = DefaultColors.MouseHightLight.ToColorRd();

                        //do blink here
                        if (annotation.m_mouseHighlight == Highlight.Blink)
                        {
                            // Blink uses the shared blink color and advances m_uiiBlink, the same
                            // counter the legend highlight advances.
                            colorHighLight = m_colorBlinkHightlight;
                            m_uiiBlink++;
                        }
                        else if (annotation.m_mouseHighlight == Highlight.Simple)
                        {
                            colorHighLight = DefaultColors.MouseHightLight.ToColorRd();
                        }


                        Fill fillMouseHighlight = new Fill(null);
                        fillMouseHighlight.xmhzk = ColorRD.FromArgb(100, colorHighLight);
                        fillMouseHighlight.m_enumStyle = RectFillStyle.ColorOnly;
                        fillMouseHighlight.m_enumGradientFillType = GradientFill.Solid;
                        csmdi(
                            r,
                            annotation.xmjth,
                            fillMouseHighlight,
                            false,
                            RectangleRD.Empty,
                            annotation.m_dAngle,
                            BorderType.None,
                            0,
                            ColorRD.Transparent,
                            ColorRD.Transparent,
                            true);
                        fillMouseHighlight.Dispose();
                        fillMouseHighlight = null;
                    }
                }

                // The stencil stays active through both the fill and the highlight overlay and is
                // only released here.
                m_rd.DisableStencil();
            }

            // Draw shape
            if (bBorderDraw)
            {
                bool bEnableDrawForeground = annotation.m_lineStyleBorder.m_enumAntiAliasing != LineAntialias.None;
                if (bEnableDrawForeground) m_rd.EnableAntiAlias(true);

                // csltg draws the border from the shape draw data. Clearing the local variable
                // afterwards does not affect the annotation's stored data.
                csltg(0, annotation, shape, null);
                shape = null;

                if (bEnableDrawForeground) m_rd.EnableAntiAlias(false);
            }

            // Draw text
            if (annotation.m_textStyle.m_bVisible)
            {
                // xmjto is cleared before csmfx fills it again, so batched text does not collect
                // duplicates from earlier frames.
                annotation.xmjto.Clear();
                csmfx(annotation, ptOffset, ptOffsetMouseHighlight);
                if (annotation.m_bLayerGrouping)
                {
                    batchTextItems.AddRange(annotation.xmjto);
                }
            }

            // draw dragging points, symbol and annotation link
            if (annotation.xmhzz || annotation.xmjsh != HighlightPart.None)
            {
                m_rd.EnableAntiAlias(true);

                if (line != null)
                {
                    cslti(annotation, ref line, 50.0);
                }

                cslth(annotation, ref annotationLink, drawdataBitmaps, 50.0);

                if (sharedFonts != null)
                {
                    csltj(annotation, ref sharedFonts, 50.0);
                }
                m_rd.EnableAntiAlias(false);
            }
        }
    }
}
