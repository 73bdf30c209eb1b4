/*
 * Draws chart overlay graphics and frees view drawing data. One group of methods places the hint
 * objects held in dsvae, dsvab, dsvac, dsvad and dsvan and passes them to khrvs or khscw. Another
 * builds a hint string from the state of dsuxw and draws it below the dsvab object, and another
 * builds a debug text block. khrky and khrlu draw framed boxes and annotations with shadows,
 * stencils and fills through khrvl and khrvm. khrlb frees per-view drawing data, unloading fully
 * when the reason is mpmeg or mpmeh, and khrld raises events either at once by reflection or by
 * queueing them in dsuzm.
 */
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.EventMarkers;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.ViewPolar;
using Arction.WinForms.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Draw legend box background with shadow and border.
        /// </summary>
        internal void khrky(int iX, int iY, int iWidth, int iHeight, int iMargin, ref RectangleRD rectClip, Shadow shadow, int iBorderWidth, ColorRD colorBorder, Fill fill)
        {
            // Width and height are raised to the legend box minimums before any other geometry is
            // derived, so the shadow, the outer clip and the returned clip all use the clamped
            // size.
            if (iWidth < LegendBoxBase.MinWidth)
                iWidth = LegendBoxBase.MinWidth;

            if (iHeight < LegendBoxBase.MinHeight)
                iHeight = LegendBoxBase.MinHeight;

            // The outer extent adds the margin on both sides; e.g. width 100 with margin 4 gives
            // 108.
            int iTotalWidth = iWidth + iMargin * 2;
            int iTotalHeight = iHeight + iMargin * 2;
            int iLeft = iX;
            int iTop = iY;

            // A visible shadow widens the outer extent by the absolute offset, and a negative
            // offset also moves its origin left or up; e.g. X offset -5 with iX 10 gives iLeft 5
            // and adds 5 to the width, so the shadow stays inside rectOuter.
            if (shadow.m_bVisible)
            {
                iTotalWidth += Math.Abs(shadow.m_offset.m_iX);
                iTotalHeight += Math.Abs(shadow.m_offset.m_iY);

                if (shadow.m_offset.m_iX < 0)
                    iLeft += shadow.m_offset.m_iX;

                if (shadow.m_offset.m_iY < 0)
                    iTop += shadow.m_offset.m_iY;
            }

            // rectOuter is the clip passed to the shadow draw and also the clip set before the box
            // is drawn, so neither the shadow nor the border is cut at the box edge.
            RectangleRD rectOuter = new RectangleRD(iLeft - iMargin, iTop - iMargin, iTotalWidth, iTotalHeight);

            if (shadow.m_bVisible)
            {
                // The temporary fill is solid and colour-only, takes the shadow colour, and is
                // disposed as soon as the shadow has been drawn.
                Fill shadowFill = new Fill(null);
                shadowFill.qqfef = shadow.qqfef;
                shadowFill.m_enumStyle = RectFillStyle.ColorOnly;
                shadowFill.m_enumGradientFillType = GradientFill.Solid;

                // The shadow is the box rectangle moved by the offset, keeping the box size rather
                // than growing with the margin.
                khrvl(new RectangleRD(iX + shadow.m_offset.m_iX, iY + shadow.m_offset.m_iY, iWidth, iHeight), shadowFill, true, rectOuter);

                shadowFill.Dispose();
            }

            m_rd.SetClipRect(rectOuter);

            PointFloat pntRotationCenter = new PointFloat(0.5f, 0.5f);
            RectangleRD rectBox = new RectangleRD(iX, iY, iWidth, iHeight);
            // The box uses rotation centre (0.5, 0.5), angle 0 and an inner border, with
            // colorBorder passed for both border colours.
            khrvm(rectBox, pntRotationCenter, fill, true, RectangleRD.Empty, 0, BorderType.Inner, iBorderWidth, colorBorder, colorBorder, false);

            // The caller gets back the bare box rectangle, without margin or shadow, and the same
            // rectangle stays set as the clip, so content the caller draws next is confined to the
            // box.
            rectClip = new RectangleRD(iX, iY, iWidth, iHeight);
            m_rd.SetClipRect(rectClip);
        }

        /// <summary>
        /// Calls okttt on each of the XY, 3D, polar and Smith views that exists, skipping null
        /// views.
        /// </summary>
        void khrkz()
        {
            if (m_viewXY != null)
            {
                m_viewXY.okttt();
            }

            if (m_view3D != null)
            {
                m_view3D.okttt();
            }

            if (m_viewPolar != null)
            {
                m_viewPolar.okttt();
            }

            if (m_viewSmith != null)
            {
                m_viewSmith.okttt();
            }
        }

        /// <summary>
        /// Calls okttu(false) on the 3D, XY, polar and Smith views and faxvx on the Pie3D view,
        /// each only when that view exists; unlike khrlb, it never asks for a full unload.
        /// </summary>
        internal void khrla()
        {
            if (m_view3D != null)
                m_view3D.okttu(false);

            if (m_viewPie3D != null)
                m_viewPie3D.faxvx();

            if (m_viewXY != null)
                m_viewXY.okttu(false);

            if (m_viewPolar != null)
                m_viewPolar.okttu(false);

            if (m_viewSmith != null)
                m_viewSmith.okttu(false);

        }

        /// <summary>
        /// Free drawing data of the views.
        /// </summary>
        internal void khrlb(eexep reason)
        {
            // Per-view data and dsvft and dsvfu are freed only while m_rd is set; the background
            // fill buffers and dsvfe below are freed whether or not it is.
            if (m_rd != null)
            {
                ExtensionsClass.xcxem(this, ref dsuzw);

                // Only reasons mpmeg and mpmeh count as a full unload; for any other reason, draw
                // data objects are kept and only marked for rebuilding where the code does so.
                bool unloadViews = (reason == eexep.mpmeg || reason == eexep.mpmeh);


                if (m_viewXY != null)
                {
                    // The XY view receives pjlfh, then okttu with the unload flag, then lfmyr with
                    // the raw reason.
                    m_viewXY.pjlfh();
                    m_viewXY.okttu(unloadViews);
                    m_viewXY.lfmyr(reason);

                    //unload of MarkerLines drawData
                    if (m_viewXY.m_listChartEventMarkers != null)
                    {
                        // On a full unload, each event marker's draw data is disposed through a
                        // ref to its field; otherwise existing data is kept and only its vertex
                        // data is marked dirty, and markers without data are left alone.
                        foreach (ChartEventMarker eventMaker in m_viewXY.m_listChartEventMarkers)
                        {
                            if (unloadViews)
                            {
                                DrawData.DisposeAndNull(ref eventMaker.qqfjq);
                            }
                            else
                            {
                                if (eventMaker.qqfjq != null)
                                    eventMaker.qqfjq.MarkVertexDataDirty();
                            }
                        }
                    }
                }

                if (m_view3D != null)
                {
                    m_view3D.jlujz();
                    m_view3D.jlulq();
                    // jluka runs on the 3D view only on a full unload, after jlujz and jlulq,
                    // which run on every call.
                    if (unloadViews)
                    {
                        m_view3D.jluka();
                    }
                }


                if (m_viewPie3D != null)
                {
                    m_viewPie3D.faxwb();
                }

                if (m_viewPolar != null)
                {
                    m_viewPolar.pjlfh();
                    m_viewPolar.okttu(unloadViews);
                }

                if (m_viewSmith != null)
                {
                    m_viewSmith.pjlfh();
                    m_viewSmith.okttu(unloadViews);

                    // Smith view markers take the same unload flag as the view itself.
                    m_viewSmith.FreeMarkersDrawData(unloadViews);
                }

                if (dsvft != null)
                    DrawData.DisposeAndNull(ref dsvft);

                if (dsvfu != null)
                    DrawData.DisposeAndNull(ref dsvfu);
            }

            //free background fill buffers.
            if (m_fillBackground != null)
            {
                // The two background fill buffers are passed by ref so that DisposeAndNull can
                // replace the fields themselves.
                DrawData.DisposeAndNull(ref m_fillBackground.qqfei);
                DrawData.DisposeAndNull(ref m_fillBackground.qqfek);
            }

            if (dsvfe != null)
                DrawData.DisposeAndNull(ref dsvfe);
        }

        internal void khrlc()
        {
            // Nothing is done after disposal, or when ChartTools.wxpnm reports true for dsuzx.
            if (m_bDisposed)
                return;

            if (ChartTools.wxpnm(dsuzx))
                return;

            // The casts to object force a reference comparison that ignores any overloaded ==;
            // when m_OrgEngine is the engine already in m_rd it is cleared, so the swap below
            // cannot dispose the engine in use.
            if ((object)m_OrgEngine == (object)m_rd && (object)m_rd != null)
                m_OrgEngine = null;

            // With a separate m_OrgEngine, khrnm(false) runs first, then m_OrgEngine goes back
            // into m_rd, khriq(null) is called, and the replaced object is disposed only after
            // m_rd no longer refers to it.
            if ((object)m_OrgEngine != null)
            {
                khrnm(false);
                var rd = m_rd;
                m_rd = m_OrgEngine;
                m_OrgEngine = null;
                khriq(null);
                rd.Dispose();
            }

            // The test and the change of dsvbe happen under the dsvbf lock, so no other thread
            // holding that lock can change dsvbe between them; only poogu is moved to poogr.
            lock (dsvbf)
            {
                if (dsvbe == onyam.poogu)
                    dsvbe = onyam.poogr;
            }
            khrjk();

            // dsvbl guards the posting: once it holds uodug, later calls return here without
            // queueing khsdq again.
            if (dsvbl == onyan.uodug)
                return;

            // BeginInvoke posts khsdq to the control's UI thread message queue and returns without
            // waiting for it to run.
            this.BeginInvoke(new MethodInvoker(khsdq));
            dsvbl = onyan.uodug;
        }

        /// <summary>
        /// Raises LightningChart event.
        /// </summary>
        internal bool khrld(Delegate dDelegateSelective, Object[] args)
        {
            // Returns false only when there is no delegate or no dsuxw; every other path returns
            // true, including a queued event or a failed handler.
            if (dDelegateSelective == null || dsuxw == null)
                return false;

            // When ChartOptions asks for events after drawing and the queue exists, the delegate
            // and its arguments are queued in dsuzm under its lock, and the handlers are not
            // invoked here.
            if (m_chartOptions != null && m_chartOptions.m_bRaiseEventsAfterDraw && dsuzm != null)
            {
                lock (dsuzm)
                {
                    dsuzm.Enqueue(new eexff(dDelegateSelective, args));
                }
            }
            else
            {
                // Subscribers are invoked one by one from the invocation list, so an exception in
                // one handler does not stop the handlers after it.
                System.Delegate[] invkList = dDelegateSelective.GetInvocationList();

                int iNumOfSubscribers = 0;

                if (invkList != null)
                {
                    iNumOfSubscribers = invkList.Length;
                }

                for (int i = 0; i < iNumOfSubscribers; i++)
                {
                    try
                    {
                        var Method = invkList[i].Method;
                        var Target = invkList[i].Target;

                        // Static handlers are invoked with a null target and instance handlers
                        // with their target; a missing method or target is reported through khrnr
                        // and that subscriber is skipped.
                        if (Method != null && Method.IsStatic == true)
                        {
                            Method.Invoke(null, args);
                        }
                        else if (Method == null || Target == null)
                        {
                            khrnr(
                            MessageSeverity.RecoverableError,
                            MessageType.EventSystemError,
                            "Method == null || Target == null",
                            "Delete event handler from event delegate.",
                            new System.Diagnostics.StackTrace().ToString(),
                            false,
                            null);
                            continue;
                        }
                        else
                        {
                            Method.Invoke(Target, args);
                        }
                    }
                    catch (System.Reflection.TargetInvocationException exc)
                    {
                        // MethodInfo.Invoke wraps exceptions thrown inside a handler in
                        // TargetInvocationException; only its message is reported and the loop
                        // goes on, while exceptions of other types are not caught here.
                        khrnr(
                            MessageSeverity.RecoverableError,
                            MessageType.EventSystemError,
                            "TargetInvocationException",
                            exc.Message,
                            new System.Diagnostics.StackTrace().ToString(),
                            false,
                            null);
                    }
                }
            }
            return true;
        }

        void khrle()
        {
            // Draws a one-pixel black polyline through (200,200), (202,200) and (202,202) when
            // m_rd is set.
            if (m_rd == null)
                return;

            PointFloat[] pntsFPSIndicator = new PointFloat[3];
            pntsFPSIndicator[0].X = 200;
            pntsFPSIndicator[0].Y = 200;
            pntsFPSIndicator[1].X = 202;
            pntsFPSIndicator[1].Y = 200;
            pntsFPSIndicator[2].X = 202;
            pntsFPSIndicator[2].Y = 202;
            m_rd.DrawPolyLine(pntsFPSIndicator, 1, unchecked((LinePattern)(-1)), 1, LineAntialias.None, ColorRD.Black.ToArgb(), LineJointMitering.Bevel);
        }

        /// <summary>
        /// Show rendering engine frame rate.
        /// </summary>
        void khrlf(string strFPS)
        {
            // The hint object is created on first use and reused; each call only replaces its text
            // and location.
            if (dsvae == null)
                dsvae = new eexjn();

            dsvae.rpfon.m_strText = strFPS;

            // The location is half of dsuza and dsuyz; e.g. 800 and 600 give (400, 300).
            dsvae.rpfon.m_pnLocation.m_dX = dsuza / 2d;
            dsvae.rpfon.m_pnLocation.m_dY = dsuyz / 2d;

            khrvs(dsvae.rpfon);
        }

        void khrlg()
        {
            if (dsvab == null)
                dsvab = new eexjm(this);


            dsvab.rpfon.m_pnLocation.m_dX = dsuza / 2d;
            dsvab.rpfon.m_pnLocation.m_dY = dsuyz / 2d;

            // When khrop() is true, qqfdv and qqfdu of the bitmap fill are halved in place on the
            // dsvab object, which is kept between calls.
            if (khrop() == true)
            {
                dsvab.rpfon.m_fill.Bitmap.qqfdv = dsvab.rpfon.m_fill.Bitmap.qqfdv / 2;
                dsvab.rpfon.m_fill.Bitmap.qqfdu = dsvab.rpfon.m_fill.Bitmap.qqfdu / 2;
            }

            khrvs(dsvab.rpfon);
        }

        /// <summary>
        /// Denote editor watermark text.
        /// </summary>
        void khrlh(string strPurchaseID, bool bDongleLicense)
        {
            // The purchase ID and dongle flag are used only when the object is first created;
            // later calls keep the first object.
            if (dsvan == null)
                dsvan = new eexjq(this, strPurchaseID, bDongleLicense);

            // X is dsuza minus the right margin of dsuxw, half the object's width and 10; e.g. 800
            // - 20 - 50 - 10 = 720, which is then converted by PxToDip and multiplied by the DPI
            // factor, and Y is derived the same way from the bottom margin.
            dsvan.rpfon.m_pnLocation.m_dX = DpiHelper.DpiXFactor * DpiHelper.PxToDip(dsuza - dsuxw.m_iMarginRight - dsvan.rpfon.m_size.m_dWidth / 2 - 10, true);
            dsvan.rpfon.m_pnLocation.m_dY = DpiHelper.DpiYFactor * DpiHelper.PxToDip(dsuyz - dsuxw.m_iMarginBottom - dsvan.rpfon.m_size.m_dHeight / 2 - 10, true);

            khrvs(dsvan.rpfon);
        }

        /// <summary>
        /// Denote that control has no valid engine.
        /// </summary>
        void khrli()
        {
            if (dsvac == null)
                dsvac = new eexjl(this);

            dsvac.rpfon.m_pnLocation.m_dX = dsuza / 2d;
            dsvac.rpfon.m_pnLocation.m_dY = dsuyz / 2d;

            khrvs(dsvac.rpfon);
        }

        /// <summary>
        /// Denote that engine is not valid for control.
        /// </summary>
        void khrlj()
        {
            if (dsvad == null)
                dsvad = new eexjp(this);

            // The location is dsuza and dsuyz minus half of the object's size; e.g. dsuza 800 and
            // width 200 give X 700.
            dsvad.rpfon.m_pnLocation.m_dX = dsuza - dsvad.rpfon.m_size.m_dWidth / 2;
            dsvad.rpfon.m_pnLocation.m_dY = dsuyz - dsvad.rpfon.m_size.m_dHeight / 2;

            khrvs(dsvad.rpfon);
        }

        void khrlk()
        {
            RenderDeviceInfo renderDeviceInfo = GetRenderDeviceInfo();
            // dsvav holds the device description, engine name and feature level on separate lines,
            // and khrln puts it at the start of the debug text; a further line is appended when
            // D2Dv11 is not supported.
            dsvav = renderDeviceInfo.Description + "\r\n" + renderDeviceInfo.EngineName + "\r\n" + renderDeviceInfo.RenderDeviceFeatureLevel.ToString();
            if (!renderDeviceInfo.D2Dv11Supported)
            {
                dsvav += "\r\nD2Dv11 Not Supported!";
            }
        }

        /// <summary>
        /// Build hint text for missing view or axes.
        /// </summary>
        internal void khrll()
        {
            //In case of removed charts.
            if (m_chartOptions != null)
            {
                // dsvas is reset on every call, so an empty string means no hint; a hint is built
                // only when ShowHints is Always, or DesignTime while khrop() is true.
                dsvas = "";
                if (m_chartOptions.m_ShowHints == HintsVisible.Always ||
                    (m_chartOptions.m_ShowHints == HintsVisible.DesignTime &&
                     khrop() == true))
                {
                    // The type of dsuxw picks the branch, but the missing-view test checks the
                    // m_viewPolar and m_viewXY fields.
                    if (dsuxw is ViewPolar)
                    {
                        if (m_viewPolar == null)
                        {
                            dsvas = "No ViewPolar found";
                            return;
                        }

                        else
                        {
                            ViewPolar viewPolar = dsuxw as ViewPolar;
                            // A null axis list counts as zero axes.
                            if ((viewPolar.m_listAxesPolar != null ? viewPolar.m_listAxesPolar.Count : 0) == 0)
                            {
                                dsvas = "ViewPolar has no polar axes";
                                return;
                            }
                        }
                    }
                    else if (dsuxw is ViewXY)
                    {
                        if (m_viewXY == null)
                        {
                            dsvas = "No ViewXY found";
                            return;
                        }
                        else
                        {
                            ViewXY viewXY = dsuxw as ViewXY;
                            bool XAxesEmpty = (viewXY.m_listXAxes != null ? viewXY.m_listXAxes.Count : 0) == 0;
                            bool YAxesEmpty = (viewXY.m_listYAxes != null ? viewXY.m_listYAxes.Count : 0) == 0;
                            // Both lists empty gives a short message and returns; one empty list
                            // names the missing kind, e.g. no Y axes gives "ViewXY has no Y axes."
                            // followed by the ViewXY.YAxes.Add() suggestion.
                            if (XAxesEmpty || YAxesEmpty)
                            {
                                if (XAxesEmpty && YAxesEmpty)
                                {
                                    dsvas = "ViewXY has no axes";
                                    return;
                                }
                                string axesType = XAxesEmpty ? "X" : "Y";
                                dsvas = "ViewXY has no " + axesType + " axes. \r\nUse ViewXY." + axesType + "Axes.Add() to customize axes.";
                            }
                        }
                    }
                }
            }
        }

        void khrlm()
        {
            // Draws nothing unless dsvdg exists with a non-zero Status, m_rd is a
            // RenderingEngineBase, and khrll produced a hint.
            if (dsvdg == null ||
                       dsvdg.Status == 0)
                return;

            if (m_rd == null || !(m_rd is RenderingEngineBase))
                return;

            khrll();
            if (string.IsNullOrEmpty(dsvas))
                return;

            // The text format is created on first use and kept in dsvat.
            if (dsvat == null)
                dsvat = eexeb.gknja(eexea.rdajf);

            PointFloat pntLicenseText;
            // Without dsvab the text is anchored at half of dsuza and dsuyz; otherwise at the
            // dsvab object's X and its Y plus half its height, e.g. Y 300 and height 80 give 340.
            if (dsvab == null)
            {
                pntLicenseText = new PointFloat(dsuza / 2f, dsuyz / 2f);
            }
            else
            {
                pntLicenseText = new PointFloat((float)dsvab.rpfon.m_pnLocation.m_dX, (float)(dsvab.rpfon.m_pnLocation.m_dY + dsvab.rpfon.Size.Height / 2d));
            }
            m_rd.DrawString(dsvas, pntLicenseText, dsvat, dsvau, Alignment.Center, Alignment.Far);
        }

        void khrln()
        {

            // Nothing is drawn unless m_rd is set and ChartOptions has ShowDebugData on; the
            // format is created on first use and kept in dsvar.
            if (m_rd == null || !m_chartOptions.m_bShowDebugData)
                return;

            if (dsvar == null)
                dsvar = eexeb.gknja(eexea.rdajg);

            const string strDebugTextFormat = "{0}:\t{1}\r\n";
            string strDebugText = "";
            // When dsved is set, the text is a fixed block of literal lines rather than values
            // read from the engine.
            if (dsved)
            {
                StringBuilder strbDebugText = new StringBuilder();

                strbDebugText.AppendLine("Test Suit");
                strbDebugText.AppendLine("(for thorough debug data)");
                strbDebugText.AppendLine("");
                strbDebugText.AppendLine("If working correctly bottom part");
                strbDebugText.AppendLine("will display frame counter");
                strbDebugText.AppendLine("continously changing between");
                strbDebugText.AppendLine("0 - 10 for 60 Hz screem refresh rates.");
                strbDebugText.AppendLine("");
                strbDebugText.AppendLine("LightningChart.ChartOptions.ShowDebugData = true");
                strbDebugText.AppendLine("");
                strbDebugText.AppendLine("Device");
                strbDebugText.AppendLine("");
                strbDebugText.AppendFormat(strDebugTextFormat, "Name", "530xx");
                strbDebugText.AppendFormat(strDebugTextFormat, "Memory", "1024 MB");
                strbDebugText.AppendFormat(strDebugTextFormat, "For5ce fps1", "1422.03 FPS");
                strbDebugText.AppendLine("");

                strbDebugText.AppendLine("Renderer");
                strbDebugText.AppendLine("");

                strbDebugText.AppendLine("Misc");
                strbDebugText.AppendLine("");
                strbDebugText.AppendLine("16.6026 ms");
                strbDebugText.AppendLine("F717.29 Hz");
                strbDebugText.AppendLine("");
                strbDebugText.AppendLine("RD: Frame Counter");
                strbDebugText.AppendLine("0");
                strbDebugText.AppendLine("");
                strbDebugText.AppendLine("RD: V8 Heap Size");
                strbDebugText.AppendLine("11MB (4MB, 4MB)");

                strDebugText = strbDebugText.ToString();
            }
            else
            {
                string strQuality = "";
                // The live text joins dsvav, the font quality, the frame count, the FPS, the
                // assembly version and the m_DebugString of dsuxw, in that order.
                string strRenderingQuality = m_renderOptions.m_fontsQuality.ToString();
                strQuality = "Quality:\t" + strRenderingQuality;

                string strSeparator = "";
                string strMainViewRendering = "";
                string strFrames = "";
                string strViews = "";
                string strCharts = "";
                string strLegend = "";
                string strSeries = "";
                if (m_rd != null)
                {
                    strSeparator = "\r\n";
                    strFrames = "Frames:\t" + m_rd.FrameCount.ToString();
                }

                string strVertexCountV = "";

                string strFPS = "";
                if (m_rd != null)
                {
                    double d = m_rd.FPS;
                    // A negative FPS value leaves the FPS line out; otherwise it is written with
                    // two decimals, e.g. 59.9412 becomes 59.94.
                    if (d >= 0)
                    {
                        strFPS = "FPS:\t" + d.ToString("F2");
                    }
                }

                const string newline = "\r\n";

                string strVersionDetails = "";
                string strEditor = "";
                strEditor += "\r\n";
                {
                    // The version comes from the executing assembly, and one more newline is added
                    // when Version.Length is greater than 1.
                    System.Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                    strEditor += "Release Version " + version.ToString();
                    if (Version.Length > 1)
                    {
                        strEditor += newline;
                    }
                }
                strEditor += "\r\n";


                strDebugText = dsvav +
                               strQuality +
                               strFrames +
                               strFPS +
                               strVersionDetails +
                               strEditor +
                               strSeparator +
                               strMainViewRendering +
                               strViews +
                               strCharts +
                               strSeparator +
                               strLegend +
                               strVertexCountV +
                               "\r\n" +
                               strSeries +
                               strSeparator +
                               dsuxw.m_DebugString;
            }

            // The text is drawn at (2, 0) in light green with alpha 220, using the format kept in
            // dsvar.
            var debugTextPosition = new PointFloat(2, 0);
            var debugTextColor = ColorRD.FromArgb(220, ColorRD.LightGreen);
            var debugTextFormat = dsvar;


            m_rd.DrawString(strDebugText, debugTextPosition, debugTextFormat,
                debugTextColor, Alignment.Far, Alignment.Far);
        }

        /// <summary>
        /// Same as khrlg without the bitmap halving, handing the object to khscw instead of khrvs.
        /// </summary>
        void khrlo()
        {
            if (dsvab == null)
                dsvab = new eexjm(this);

            dsvab.rpfon.m_pnLocation.m_dX = dsuza / 2d;
            dsvab.rpfon.m_pnLocation.m_dY = dsuyz / 2d;

            khscw(dsvab.rpfon);
        }

        /// <summary>
        /// Same as khrlf, but the frame-rate object goes to khscw instead of khrvs.
        /// </summary>
        void khrlp(string strFPS)
        {
            if (dsvae == null)
                dsvae = new eexjn();

            dsvae.rpfon.m_strText = strFPS;

            dsvae.rpfon.m_pnLocation.m_dX = dsuza / 2d;
            dsvae.rpfon.m_pnLocation.m_dY = dsuyz / 2d;

            khscw(dsvae.rpfon);
        }

        void khrlq()
        {
            if (dsvac == null)
                dsvac = new eexjl(this);

            dsvac.rpfon.m_pnLocation.m_dX = dsuza / 2d;
            dsvac.rpfon.m_pnLocation.m_dY = dsuyz / 2d;

            khscw(dsvac.rpfon);
        }

        /// <summary>
        /// Unlike khrlh, the watermark here is placed at half of dsuza and dsuyz, without margins
        /// or DPI conversion, and goes to khscw.
        /// </summary>
        void khrlr(string strPurchaseID, bool bDongleLicense)
        {
            if (dsvan == null)
                dsvan = new eexjq(this, strPurchaseID, bDongleLicense);

            dsvan.rpfon.m_pnLocation.m_dX = dsuza / 2d;
            dsvan.rpfon.m_pnLocation.m_dY = dsuyz / 2d;

            khscw(dsvan.rpfon);
        }

        /// <summary>
        /// Same placement as khrlj, passed to khscw instead of khrvs.
        /// </summary>
        void khrls()
        {
            if (dsvad == null)
                dsvad = new eexjp(this);

            dsvad.rpfon.m_pnLocation.m_dX = dsuza - dsvad.rpfon.m_size.m_dWidth / 2;
            dsvad.rpfon.m_pnLocation.m_dY = dsuyz - dsvad.rpfon.m_size.m_dHeight / 2;

            khscw(dsvad.rpfon);
        }

        void khrlt()
        {
            if (m_fillBackground != null)
            {
                // The background rectangle starts at (-1, -1) and is one unit larger than dsuza by
                // dsuyz; e.g. 800 by 600 spans -1 to 800 in X.
                RectangleRD rdRect = new RectangleRD(-1, -1, dsuza + 1, dsuyz + 1);
                khrvl(rdRect, m_fillBackground, false, RectangleRD.Empty);
            }
        }

        void khrlu(AnnotationBase annotation, List<BatchTextDrawItem> batchTextItems)
        {
            // The annotation's cached draw data and geometry are read once into locals; any of
            // them may be null, and each drawing step checks the pieces it uses.
            DrawData drawDataTextHighlighted = annotation.qqgwf;
            DrawData drawDataArrowHighlighted = annotation.qqgwh;
            DrawData drawDataBorder = annotation.qqgda;
            DrawData drawDataRoundedCorners = annotation.qqgwj;
            DrawData drawDataFillArea = annotation.qqgcy;
            DrawData drawDataLines = annotation.qqgwt;
            DrawData drawDataPoints = annotation.qqgwp;
            DrawData drawDataHandles = annotation.qqgwr;
            DrawData[] drawDataPointArray = annotation.qqgwn;
            PointFloat pntCenter = annotation.qqgyd;
            SizeFloat sizeAnnotation = annotation.qqgyf;
            PointFloat pntTextStart = annotation.qqgxs;
            PointFloat pntTextEnd = annotation.qqgxu;

            // The border is drawn only with border data, the visible flag set and a style other
            // than Arrow; the fill only with fill-area data and lnjuu() true.
            bool bDrawBorder = drawDataBorder != null && annotation.m_bBorderVisible && annotation.m_style != AnnotationStyle.Arrow;
            bool bDrawFill = drawDataFillArea != null && annotation.lnjuu();

            //Add shadow drawing.
            DrawData drawDataShadow = annotation.qqgwl;
            // The shadow pass clears the stencil, writes the shadow shape into it, then fills the
            // offset rectangle through khrvm with the stencil flag set; anti-aliasing is turned on
            // here only when no border follows, and is turned off after the pass in either case.
            if (annotation.m_shadow.m_bVisible &&
                drawDataShadow != null && annotation.m_style != AnnotationStyle.Arrow)
            {
                if (!bDrawBorder)
                    m_rd.EnableAntiAlias(true);


                m_rd.ClearStencil(dsvbm, 0);
                m_rd.DrawDataAsStencil(drawDataShadow);

                // The rectangle is centred on pntCenter and moved by the shadow offset; e.g.
                // centre (100, 50), size 40 by 20 and offset (3, 3) give (83, 43, 40, 20).
                RectangleRD rect = new RectangleRD(pntCenter.X - sizeAnnotation.Width / 2 + annotation.m_shadow.m_offset.m_iX, pntCenter.Y - sizeAnnotation.Height / 2 + annotation.m_shadow.m_offset.m_iY, sizeAnnotation.Width, sizeAnnotation.Height);

                Fill shadowFill = new Fill(null);
                shadowFill.qqfef = annotation.m_shadow.qqfef;
                shadowFill.m_enumGradientFillType = GradientFill.Solid;

                khrvm(rect, annotation.qqgyh, shadowFill, false, RectangleRD.Empty, annotation.m_dAngle, BorderType.None, 0, ColorRD.Transparent, ColorRD.Transparent, true);

                m_rd.DisableStencil();
                m_rd.EnableAntiAlias(false);

                shadowFill.Dispose();
                shadowFill = null;
            }

            DrawData drawDataAnTextCursor = annotation.qqgwd;
            // When a fill will be drawn, the stencil is built from dsvft with the fill area
            // cleared out of it before the cursor, text highlight and arrow highlight data are
            // drawn, and it is disabled afterwards.
            if (drawDataAnTextCursor != null && annotation.lnjut())
            {
                bool bArrowAntiAlias = annotation.m_lineStyleArrow.m_enumAntiAliasing != LineAntialias.None;
                if (bArrowAntiAlias)
                    m_rd.EnableAntiAlias(true);
                if (bDrawFill)
                {
                    m_rd.ClearStencil(dsvbm, 0);
                    m_rd.DrawDataAsStencil(dsvft);
                    m_rd.ClearDataFromStencil(drawDataFillArea);
                }
                m_rd.DrawWithDrawData(drawDataAnTextCursor);
                if (drawDataTextHighlighted != null)
                    m_rd.DrawWithDrawData(drawDataTextHighlighted);
                if (drawDataArrowHighlighted != null)
                    m_rd.DrawWithDrawData(drawDataArrowHighlighted);
                if (bDrawFill)
                    m_rd.DisableStencil();
                if (bArrowAntiAlias)
                    m_rd.EnableAntiAlias(false);
            }
            //Border and fill drawing.
            if (bDrawFill)
            {
                // Anti-aliasing is on for the fill when there is no visible border, when the
                // border is not normally anti-aliased, or when the bitmap smoothing filter is
                // non-zero.
                if (!annotation.m_bBorderVisible || annotation.m_lineStyleBorder.m_enumAntiAliasing != LineAntialias.Normal || annotation.m_fill.m_bitmapSmoothingFilter != 0)
                    m_rd.EnableAntiAlias(true);

                m_rd.ClearStencil(dsvbm, 0);
                m_rd.DrawDataAsStencil(drawDataFillArea);

                // Rounded-corner data is added to the stencil only for the RoundedCallout,
                // RoundedRectangle and RoundedRectangleArrow styles.
                if (drawDataRoundedCorners != null)
                {
                    if (annotation.m_style == AnnotationStyle.RoundedCallout ||
                        annotation.m_style == AnnotationStyle.RoundedRectangle ||
                        annotation.m_style == AnnotationStyle.RoundedRectangleArrow)
                    {
                        m_rd.DrawDataAsStencil(drawDataRoundedCorners);
                    }
                }
                // Anti-aliasing is turned off before the fill when no border will be drawn or when
                // the smoothing filter is zero.
                if (!bDrawBorder || annotation.m_fill.m_bitmapSmoothingFilter == 0)
                    m_rd.EnableAntiAlias(false);


                // The fill rectangle is the unshifted annotation rectangle, rotated by m_dAngle
                // around qqgyh.
                RectangleRD rect = new RectangleRD(pntCenter.X - sizeAnnotation.Width / 2, pntCenter.Y - sizeAnnotation.Height / 2, sizeAnnotation.Width, sizeAnnotation.Height);
                khrvm(rect, annotation.qqgyh, annotation.m_fill, false, RectangleRD.Empty, annotation.m_dAngle, BorderType.None, 0, ColorRD.Transparent, ColorRD.Transparent, true);

                //highlight object
                if (annotation.qqfer != 0 && !annotation.qqfeu)
                {
                    // A highlight is drawn over the fill when qqfer is non-zero and qqfeu is
                    // false: Blink uses the dsuyf colour and increments dsuyx on each such draw,
                    // and Simple uses the default highlight colour, both at alpha 100.
                    if (annotation.m_mouseHighlight == Highlight.Blink || annotation.m_mouseHighlight == Highlight.Simple)
                    {
                        ColorRD straInnerBorderColor = ExtensionsClass.xcxbf(DefaultColors.SimpleHighlightGradient);

                        if (annotation.m_mouseHighlight == Highlight.Blink)
                        {
                            straInnerBorderColor = dsuyf;
                            dsuyx++;
                        }
                        else if (annotation.m_mouseHighlight == Highlight.Simple)
                        {
                            straInnerBorderColor = ExtensionsClass.xcxbf(DefaultColors.SimpleHighlightGradient);
                        }
                        Fill highlightFill = new Fill(null);
                        highlightFill.qqfef = ColorRD.FromArgb(100, straInnerBorderColor);
                        highlightFill.m_enumStyle = RectFillStyle.ColorOnly;
                        highlightFill.m_enumGradientFillType = GradientFill.Solid;

                        khrvm(rect, annotation.qqgyh, highlightFill, false, RectangleRD.Empty, annotation.m_dAngle, BorderType.None, 0, ColorRD.Transparent, ColorRD.Transparent, true);

                        highlightFill.Dispose();
                        highlightFill = null;
                    }
                }

                m_rd.DisableStencil();
            }
            //border drawing
            if (bDrawBorder)
            {
                // The border is drawn through khrlv with rectangle index 0, so a translucent
                // border is filled over qqgxy.
                bool bBorderAntiAlias = annotation.m_lineStyleBorder.m_enumAntiAliasing != LineAntialias.None;
                if (bBorderAntiAlias)
                    m_rd.EnableAntiAlias(true);
                khrlv(0, annotation, drawDataBorder);
                drawDataBorder = null;

                if (bBorderAntiAlias)
                    m_rd.EnableAntiAlias(false);
            }
            //text drawing
            if (annotation.m_textStyle.m_bVisible)
            {
                // qqgyo is cleared before khryb fills it again; with layer grouping on, its items
                // are also added to the caller's batchTextItems.
                annotation.qqgyo.Clear();
                khryb(annotation, pntTextStart, pntTextEnd);

                if (annotation.m_bLayerGrouping)
                {
                    batchTextItems.AddRange(annotation.qqgyo);
                }
            }

            // Lines, points and handles are drawn anti-aliased when qqfeu is set or qqgxh is
            // non-zero; lines and handles only when their data exists.
            if (annotation.qqfeu || annotation.qqgxh != 0)
            {
                m_rd.EnableAntiAlias(true);
                {
                    if (drawDataLines != null)
                    {
                        khrlx(annotation, ref drawDataLines, 50);
                    }
                    khrlw(annotation, ref drawDataPoints, drawDataPointArray, 50);
                    if (drawDataHandles != null)
                    {
                        khrly(annotation, ref drawDataHandles, 50);
                    }
                }
                m_rd.EnableAntiAlias(false);
            }
        }




        void khrlv(int iRectIndex, AnnotationBase annotation, DrawData drawDataBorder, DrawData drawDataExclude = null)
        {
            // An alpha of 255 draws the border data directly, using the stencil only when
            // drawDataExclude is given to cut that area out.
            if (annotation.m_lineStyleBorder.qqfef.A == 255)
            {
                if (drawDataExclude != null)
                {
                    m_rd.ClearStencil(dsvbm, 0);
                    m_rd.DrawDataAsStencil(drawDataBorder);
                    m_rd.ClearDataFromStencil(drawDataExclude);
                }
                m_rd.DrawWithDrawData(drawDataBorder);
                if (drawDataExclude != null)
                    m_rd.DisableStencil();
            }
            else
            {
                // A translucent border colour puts the border shape, minus any excluded data, into
                // the stencil and then fills a rectangle with the border colour through khrvm.
                m_rd.ClearStencil(dsvbm, 0);
                m_rd.DrawDataAsStencil(drawDataBorder);
                if (drawDataExclude != null)
                    m_rd.ClearDataFromStencil(drawDataExclude);
                RectangleRD rect;
                // Index 0 selects qqgxy; any other value selects qqgxz.
                if (iRectIndex == 0)
                {
                    rect = annotation.qqgxy;
                }
                else
                {
                    rect = annotation.qqgxz;
                }
                // m_fillBorder's colour is overwritten with the border line colour on every call
                // before it is used.
                annotation.m_fillBorder.qqfef = annotation.m_lineStyleBorder.qqfef;
                khrvm(rect, new PointFloat(.5f, .5f), annotation.m_fillBorder, false, RectangleRD.Empty, 0, BorderType.None, 0, ColorRD.Transparent, ColorRD.Transparent, true);
                m_rd.DisableStencil();
            }
        }
    }
}
