/*
 * Draws a rotated rectangle onto the rendering device m_rd in up to four layers: a color fill, a
 * bitmap texture, a color overlay over the bitmap, and a border. csmdi takes a float rectangle and
 * an explicit clip area, and uses cslrc for the color layers. csmdj takes an integer location and
 * size with an event-marker fill, and clips to m_viewXY.xmigl. Both save the device clip rectangle
 * before each clipped stage and put it back afterwards. Both create the bitmap's texture only when
 * the stored handle is negative or disposed, then keep it in xmhzc for later calls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Arction.RenderingEngine;

using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.ChartModifiers;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using Arction.Wpf.ChartingMVVM.DataProviders;
using Arction.Wpf.ChartingMVVM.Streaming;
using Arction.RenderingDefinitions;
using Rule=Arction.Wpf.ChartingMVVM.Annotations.Rule;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using VolumeBars=Arction.Wpf.ChartingMVVM.Views.ViewXY.VolumeBars;
using Volume=Arction.Wpf.ChartingMVVM.Views.ViewXY.Volume;
using Series=Arction.Wpf.ChartingMVVM.DataProviders.Series;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.ChartModifiers.ViewXY;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
using Arction.Wpf.ChartingMVVM.Views.ViewPie;
using System.Windows.Markup;
using System.Xaml;
using Arction.Wpf.ChartingMVVM.ImageExporting;
using ControlChart = System.Windows.Controls.Control;
using Arction.Wpf.ChartingMVVM.Annotations.Legend;
using Arction.Wpf.ChartingMVVM.Views.ViewCategory;
using Arction.Wpf.ChartingMVVM.Transitions;
using Arction.Wpf.ChartingMVVM.EventMarkers;
using System.ComponentModel.Composition;
using Arction.Wpf.ChartingMVVM.Views.ComboView;
using Arction.Wpf.ChartingMVVM.Views.CategoryAxis;


namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        internal void csmdi(RectangleRD rect, PointFloat rotationCenter, Fill fill, bool clip, RectangleRD clipArea, double angle, BorderType borderType, float borderWidth, ColorRD borderColor1, ColorRD borderColor2, bool noEdgeAntialiasing)
        {
            // Without a rendering device there is nothing to draw into, so the call does nothing.
            if (m_rd == null)
            {
                return;
            }

            // A rectangle with no fill and no visible border draws nothing, so it returns before
            // any clip state is touched.
            if (fill.m_enumStyle == RectFillStyle.DoNotFill)
            {
                if (borderType == BorderType.None || borderWidth <= 0)
                {
                    return;
                }
            }


            RectangleRD clipRect = RectangleRD.Empty;
            if (clip == true)
            {
                clipRect = m_rd.GetClipRect();
                m_rd.SetClipRect(clipArea);
            }

            if (fill.m_enumStyle != RectFillStyle.DoNotFill && fill.m_enumStyle != RectFillStyle.ColorOverBitmap)
            {
                cslrc(rect, rotationCenter, angle, fill, true, !noEdgeAntialiasing);
            }

            // rectSize is used only for the textured draw below; the color fill and the border use
            // rect itself.
            SizeFloat rectSize = new SizeFloat(rect.Width, rect.Height);
            // With an inner border, each side of the texture size is raised to at least 1, e.g. a
            // 0.4 x 10 rectangle gives a 1 x 10 size. Any other border type keeps the raw size.
            if (borderType != BorderType.None && 0 < borderWidth && borderType == BorderType.Inner)
            {
                if (rect.Width < 1 && rect.Height < 1)
                {
                    rectSize = new SizeFloat(1, 1);
                }
                else if (rect.Width < 1)
                {
                    rectSize = new SizeFloat(1, rect.Height);
                }
                else if (rect.Height < 1)
                {
                    rectSize = new SizeFloat(rect.Width, 1);
                }
            }


            if (clip == true)
            {
                m_rd.SetClipRect(clipRect);
            }


            // The bitmap is drawn after the color fill, and this block is skipped when no bitmap
            // is set.
            if (fill.m_enumStyle == RectFillStyle.Bitmap || fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
            {
                //draw bitmap last
                if (fill.m_bitmapFill != null)
                {
                    RectangleRD clipRect2 = RectangleRD.Empty;
                    if (clip == true)
                    {
                        clipRect2 = m_rd.GetClipRect();
                        m_rd.SetClipRect(clipArea);
                    }

                    // A negative handle or a disposed texture causes a new texture to be made from
                    // xmhzd with the image alpha. Its handle is stored back so the next call can
                    // reuse it.
                    if (fill.m_bitmapFill.xmhzc < 0 || m_rd.IsTextureDisposed(fill.m_bitmapFill.xmhzc) == true)
                    {
                        fill.m_bitmapFill.xmhzc = m_rd.CreateTexture(fill.m_bitmapFill.xmhzd, fill.m_bitmapFill.m_iImageAlpha);
                    }

                    // The fill's smoothing filter is used only when it is set and antialiasing is
                    // on; otherwise point sampling is chosen.
                    if (fill.m_bitmapSmoothingFilter != TextureFilter.None && m_renderOptions.m_uiAntiAliasLevel > 0)
                    {
                        m_rd.SetSamplerState(0, SamplerState.MinFilter, (fill.m_bitmapSmoothingFilter));
                        m_rd.SetSamplerState(0, SamplerState.MagFilter, (fill.m_bitmapSmoothingFilter));
                    }
                    else
                    {
                        m_rd.SetSamplerState(0, SamplerState.MinFilter, (TextureFilter.Point));
                        m_rd.SetSamplerState(0, SamplerState.MagFilter, (TextureFilter.Point));
                    }


                    // Only an inner border passes its width to the textured draw; any other border
                    // type passes 0.
                    float borderThickness = 0f;
                    if (borderType == BorderType.Inner)
                    {
                        borderThickness = borderWidth;
                    }

                    // In Image layout the texture is rotated about its own middle (0.5, 0.5). The
                    // center is moved so the result matches turning about rotationCenter.
                    if (fill.m_bitmapFill.m_enumLayout == ImageLayout.Image)
                    {
                        PointFloat actualCenter = new PointFloat(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
                        // The offset from rotationCenter to the middle, e.g. rotationCenter (0, 0)
                        // on a 100 x 50 rectangle gives (50, -25).
                        PointFloat localOffset = new PointFloat((0.5f - rotationCenter.X) * rect.Width, (rotationCenter.Y - 0.5f) * rect.Height);

                        PointFloat rotatedOffset = MathRoutines.inghp(new PointFloat(localOffset.X, localOffset.Y), MathRoutines.DegreesAsRadians(angle));
                        // The int casts drop any fraction, so 12.7 moves the center by 12 and
                        // -12.7 by -12.
                        actualCenter.X += (int)(rotatedOffset.X);
                        actualCenter.Y -= (int)(rotatedOffset.Y);

                        rdxmf = m_rd.DrawRotatedTexturedRect(new PointFloat(0.5f, 0.5f), actualCenter, rectSize, fill.m_bitmapFill.xmhzc, fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.xmhyz, fill.m_bitmapFill.xmhza, fill.m_bitmapFill.xmhyy, angle, borderThickness);
                    }
                    else
                    {
                        // Other layouts pass rotationCenter straight to the device with the plain
                        // rectangle center.
                        PointFloat actualCenter = new PointFloat(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);

                        rdxmf = m_rd.DrawRotatedTexturedRect(new PointFloat(rotationCenter.X, rotationCenter.Y), actualCenter, rectSize, fill.m_bitmapFill.xmhzc, fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.xmhyz, fill.m_bitmapFill.xmhza, fill.m_bitmapFill.xmhyy, angle, borderThickness);
                    }

                    if (fill.m_bitmapSmoothingFilter != TextureFilter.None && m_renderOptions.m_uiAntiAliasLevel > 0)
                    {
                        m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.None);
                        m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.None);
                    }

                    if (clip == true)
                    {
                        m_rd.SetClipRect(clipRect2);
                    }
                }
            }

            if (fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
            {
                //Over the image, draw some transparent color
                cslrc(rect, rotationCenter, angle, fill, true, !noEdgeAntialiasing);
            }


            //Draw the border
            if (borderType != BorderType.None && 0 < borderWidth)
            {
                // The border is drawn last and after the clip was restored, so clipArea does not
                // limit it.
                m_rd.DrawRotatedBorder(rect, new PointFloat(rotationCenter.X, rotationCenter.Y), angle, borderType, borderWidth, borderColor1, borderColor2);
            }
        }

        /// <summary>
        /// Same layering as csmdi, but each color layer goes through DrawRotatedRectBordered, so
        /// the border is drawn in the same call as the color.
        /// </summary>
        private void csmdj(PointInt location, PointFloat rotationCenter, SizeInt size, Arction.Wpf.ChartingMVVM.EventMarkers.EventMarkerFill fill, bool clip, double angle, BorderType borderType, float borderWidth, ColorRD borderColor1, ColorRD borderColor2)
        {
            if (m_rd == null)
            {
                return;
            }

            // No fill and no visible border means nothing to draw, so it returns before any clip
            // state is touched.
            if (fill.m_enumStyle == RectFillStyle.DoNotFill)
            {
                if (borderType == BorderType.None || borderWidth <= 0)
                {
                    return;
                }
            }


            RectangleRD clipRect = RectangleRD.Empty;
            if (clip == true)
            {
                clipRect = m_rd.GetClipRect();
                // The clip area comes from m_viewXY.xmigl rather than from a parameter.
                m_rd.SetClipRect(m_viewXY.xmigl);
            }

            ColorRD colorStart = fill.xmhzk;
            ColorRD colorEnd = fill.xmhzo;
            Direction enumGradientDirection = fill.m_enumGradientDirection;


            // This case is reached only when a border will be drawn. A transparent start color
            // with no gradient makes the bordered draw show only the border.
            if (fill.m_enumStyle == RectFillStyle.DoNotFill)
            {
                colorStart = Arction.RenderingDefinitions.ColorRD.Transparent;
                enumGradientDirection = Direction.None;
            }

            PointInt position = new PointInt(location.X, location.Y);
            SizeInt rectSize = new SizeInt(size.Width, size.Height);
            PointFloat center = new PointFloat(rotationCenter.X, rotationCenter.Y);

            if(fill.m_enumStyle != RectFillStyle.ColorOverBitmap)
            {
                m_rd.DrawRotatedRectBordered(center, (PointFloat)position, (SizeFloat)rectSize, colorStart, colorEnd, enumGradientDirection, angle, borderType, borderWidth, borderColor1, borderColor2);
            }

            if (clip == true)
            {
                m_rd.SetClipRect(clipRect);
            }

            // Unlike csmdi, this block does not check m_bitmapFill for null, and it sets no
            // sampler state.
            if (fill.m_enumStyle == RectFillStyle.Bitmap || fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
            {
                RectangleRD clipRect2 = RectangleRD.Empty;
                if (clip == true)
                {
                    clipRect2 = m_rd.GetClipRect();
                    m_rd.SetClipRect(m_viewXY.xmigl);
                }

                //draw bitmap last
                if (fill.m_bitmapFill.xmhzc < 0 || m_rd.IsTextureDisposed(fill.m_bitmapFill.xmhzc) == true)
                {
                    // The texture is rebuilt when the handle is negative or disposed, and its
                    // handle is stored for the next call.
                    fill.m_bitmapFill.xmhzc = m_rd.CreateTexture(fill.m_bitmapFill.xmhzd, fill.m_bitmapFill.m_iImageAlpha);
                }

                float borderThickness = 0f;
                // Only an inner border reaches the textured draw as a thickness; any other type
                // passes 0.
                if (borderType == BorderType.Inner)
                {
                    borderThickness = borderWidth;
                }

                // Here the integer location itself is passed as the position, together with the
                // caller's rotationCenter.
                rdxmf = m_rd.DrawRotatedTexturedRect(
					center, 
					new PointFloat(position.X, position.Y), 
					new SizeFloat((float)rectSize.Width, (float)rectSize.Height), 
					fill.m_bitmapFill.xmhzc, 
					fill.m_bitmapFill.m_enumLayout, 
					fill.m_bitmapFill.xmhyz, 
					fill.m_bitmapFill.xmhza, 
					fill.m_bitmapFill.xmhyy, 
					angle, 
					borderThickness);

                if (clip == true)
                {
                    m_rd.SetClipRect(clipRect2);
                }
            }

            if(fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
            {
                //draw vector color overlay
                m_rd.DrawRotatedRectBordered(center, (PointFloat)position, (SizeFloat)rectSize, colorStart, colorEnd, enumGradientDirection, angle, borderType, borderWidth, borderColor1, borderColor2);
            }
        }
    }
}
