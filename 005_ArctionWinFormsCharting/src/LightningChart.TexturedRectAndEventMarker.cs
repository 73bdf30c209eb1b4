/*
 * Draws chart rectangles and event markers that may be rotated, filled with a gradient colour, a
 * bitmap texture or colour over a bitmap, and bordered, all through the m_rd renderer. Both
 * methods run in the same order: clip, draw the colour fill unless the style is ColorOverBitmap,
 * draw the textured quad for Bitmap and ColorOverBitmap, then draw the colour over the bitmap for
 * ColorOverBitmap. The clip rectangle is read before each clipped stage and set back after it. The
 * texture ID is cached on the fill's bitmap object and reused by later calls until the renderer
 * reports it disposed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Arction.WinForms.Charting.EventMarkers;
using Arction.WinForms.Charting.Views;

namespace Arction.WinForms.Charting
{
	/// <summary>
	/// Chart control.
	/// </summary>
	[Description("Chart control.")]
	[DefaultProperty("Background")]
	[ToolboxBitmap(typeof(LightningChart), "LightningChart")]
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
	{
		#region Methods 

        /// <summary>
        /// rotPoint is a pivot given as a fraction of the rectangle's size, so (0.5, 0.5) is the
        /// centre; drawBottomLine is passed inverted to DrawRotatedRect.
        /// </summary>
        internal void DrawTextured3DRect(Arction.RenderingDefinitions.RectangleRD rect, Arction.RenderingDefinitions.PointFloat rotPoint, Fill fill, bool clip,
			Arction.RenderingDefinitions.RectangleRD clipRect, double rotateAngleDeg, BorderType borderType, float borderThickness, 
            Arction.RenderingDefinitions.ColorRD borderColour1, Arction.RenderingDefinitions.ColorRD borderColour2, bool drawBottomLine)
        {
            // With no renderer there is nothing to draw into, so the call does nothing.
            if (m_rd == null)			
                return;
            
            // With no fill, the call ends early unless a border is both typed and thicker than
            // zero, as nothing would be visible.
            if (fill.m_enumStyle == RectFillStyle.None)
            {
                if (borderType == BorderType.None || borderThickness <= 0)
                    return;
            }

            Arction.RenderingDefinitions.RectangleRD prevClipRect          = Arction.RenderingDefinitions.RectangleRD.Empty;
            if(clip)
            {
                prevClipRect = m_rd.GetClipRect();
                m_rd.SetClipRect(clipRect);
            }
            // ColorOverBitmap is left out here because its colour must be drawn after the bitmap,
            // so that it lies on top.
            if(fill.m_enumStyle != RectFillStyle.None && fill.m_enumStyle != RectFillStyle.ColorOverBitmap)
            {
                this.DrawRotatedRect(rect, rotPoint, rotateAngleDeg, fill, true, !drawBottomLine);
            }

			Arction.RenderingDefinitions.SizeFloat renderSize = new Arction.RenderingDefinitions.SizeFloat(rect.Width, rect.Height);

			if (borderType != BorderType.None && 0 < borderThickness)
            {
                // Inner borders give each axis of the texture size at least 1, e.g. a 0.4 x 20
                // rect becomes 1 x 20 and 0.3 x 0.6 becomes 1 x 1; renderSize is used only by the
                // textured draws below.
                if (borderType == BorderType.Inner)
                {
                    if (rect.Width < 1 && rect.Height < 1)
                        renderSize = new Arction.RenderingDefinitions.SizeFloat(1, 1);
                    else if (rect.Width < 1)
                        renderSize = new Arction.RenderingDefinitions.SizeFloat(1, rect.Height);
                    else if (rect.Height < 1)
                        renderSize = new Arction.RenderingDefinitions.SizeFloat(rect.Width, 1);
                }
            }

            
            if(clip)
            {
                m_rd.SetClipRect(prevClipRect);
            }
			
			// The bitmap stage is skipped when m_bitmapFill is null, even for a bitmap style.
			if (fill.m_enumStyle == RectFillStyle.Bitmap || fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
			{
				if (fill.m_bitmapFill != null)
				{
					Arction.RenderingDefinitions.RectangleRD prevClipRect2 = Arction.RenderingDefinitions.RectangleRD.Empty;
					if (clip)
					{
						prevClipRect2 = m_rd.GetClipRect();
						m_rd.SetClipRect(clipRect);
					}

					// The texture is built on first use (ID below zero) or again after the
					// renderer disposed it, and the new ID is stored on the fill for later calls.
					if (fill.m_bitmapFill.m_iTextureID < 0 || m_rd.IsTextureDisposed(fill.m_bitmapFill.m_iTextureID))
						fill.m_bitmapFill.m_iTextureID = m_rd.CreateTexture(fill.m_bitmapFill.m_bitmapForTexture, fill.m_bitmapFill.m_iImageAlpha);

                    // Nearest-pixel sampling is used when smoothing is off or anti-aliasing is
                    // level 0; otherwise the fill's own filter sets both min and mag sampling.
                    if (fill.m_bitmapSmoothingFilter == Arction.RenderingDefinitions.TextureFilter.None || m_renderOptions.m_uiAntiAliasLevel == 0)
                    {
                        m_rd.SetSamplerState(0, Arction.RenderingDefinitions.SamplerState.MinFilter, Arction.RenderingDefinitions.TextureFilter.NearestPixel);
                        m_rd.SetSamplerState(0, Arction.RenderingDefinitions.SamplerState.MagFilter, Arction.RenderingDefinitions.TextureFilter.NearestPixel);
                    }
                    else
                    {
                        m_rd.SetSamplerState(0, Arction.RenderingDefinitions.SamplerState.MinFilter, fill.m_bitmapSmoothingFilter);
                        m_rd.SetSamplerState(0, Arction.RenderingDefinitions.SamplerState.MagFilter, fill.m_bitmapSmoothingFilter);
                    }
                    
                    // The border thickness is passed to the texture draw only for Inner borders;
                    // other border types pass 0.
                    float borderThickness2 = 0;
					if (borderType == BorderType.Inner)
                        borderThickness2 = borderThickness;

					if (fill.m_bitmapFill.m_enumLayout == ImageLayout.Tile)
					{
						// The tiled quad is rotated about its centre (pivot 0.5, 0.5), so its
						// centre is moved by the rotated offset from the centre to rotPoint; for a
						// 100 x 50 rect with rotPoint (0, 0) the unrotated offset is (50, -25).
						Arction.RenderingDefinitions.PointFloat tilePos = new Arction.RenderingDefinitions.PointFloat(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
						Arction.RenderingDefinitions.PointFloat relativeTileOffset = new Arction.RenderingDefinitions.PointFloat((0.5f - rotPoint.X) * rect.Width, (rotPoint.Y - 0.5f) * rect.Height);
						Arction.RenderingDefinitions.PointFloat rotOffset = MathRoutines.GetRotatedCoord(new Arction.RenderingDefinitions.PointFloat(relativeTileOffset.X, relativeTileOffset.Y), MathRoutines.DegreesAsRadians(rotateAngleDeg));

						// Offsets are cut to whole pixels by the int cast, e.g. 12.7 becomes 12; Y
						// is subtracted, so the offset's Y grows in the opposite direction to
						// screen Y.
						tilePos.X += (int)rotOffset.X;
						tilePos.Y -= (int)rotOffset.Y;

						dsvbb = m_rd.DrawRotatedTexturedRect(
							new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f), tilePos, renderSize,
							fill.m_bitmapFill.m_iTextureID, fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.m_bitmapTextureU, fill.m_bitmapFill.m_bitmapTextureV, fill.m_bitmapFill.m_bitmapTextureSize, rotateAngleDeg, borderThickness2);
					}
					else
					{
						// Non-tiled layouts hand rotPoint to the renderer as the pivot, so no
						// centre shift is needed.
						Arction.RenderingDefinitions.PointFloat tilePos = new Arction.RenderingDefinitions.PointFloat(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
                        dsvbb = m_rd.DrawRotatedTexturedRect(
                            new Arction.RenderingDefinitions.PointFloat(rotPoint.X, rotPoint.Y), tilePos, renderSize,
                            fill.m_bitmapFill.m_iTextureID, fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.m_bitmapTextureU, fill.m_bitmapFill.m_bitmapTextureV, fill.m_bitmapFill.m_bitmapTextureSize, rotateAngleDeg, borderThickness2);

					}

                    // Sampling is set back to None only when a smoothing filter was applied; the
                    // nearest-pixel setting is left as it is.
                    if (fill.m_bitmapSmoothingFilter != Arction.RenderingDefinitions.TextureFilter.None && m_renderOptions.m_uiAntiAliasLevel != 0)
                    {
                        m_rd.SetSamplerState(0, Arction.RenderingDefinitions.SamplerState.MinFilter, Arction.RenderingDefinitions.TextureFilter.None);
                        m_rd.SetSamplerState(0, Arction.RenderingDefinitions.SamplerState.MagFilter, Arction.RenderingDefinitions.TextureFilter.None);
                    }

					if (clip)
					{
						m_rd.SetClipRect(prevClipRect2);
					}
				}
			}

			// For ColorOverBitmap the colour is drawn now, over the bitmap just drawn.
			if (fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
			{
				this.DrawRotatedRect(rect, rotPoint, rotateAngleDeg, fill, true, !drawBottomLine);
			}

			// The border is drawn last, so it lies over both fill and image, and after the clip
			// rectangle was set back.
			if (borderType != BorderType.None && 0 < borderThickness)
            {
                m_rd.DrawRotatedBorder(rect, new Arction.RenderingDefinitions.PointFloat(rotPoint.X, rotPoint.Y), rotateAngleDeg, borderType, borderThickness, borderColour1, borderColour2);
            }
        }

        /// <summary>
        /// Draws texture with rotation, if <paramref name="borderType"/> is Inner, then border is drawn inside totalRect to keep it fixed, else border is drawn outside totalRect to keep image in it fixed
        /// </summary>
		private void DrawRotatedEventMarker(
            Arction.RenderingDefinitions.PointInt totalRect, Arction.RenderingDefinitions.PointFloat fillOffs, Arction.RenderingDefinitions.SizeInt totalSize, EventMarkerFill fill, bool clip,
			double rotateAngleDeg, BorderType borderType, float borderThickness, Arction.RenderingDefinitions.ColorRD borderColour1, Arction.RenderingDefinitions.ColorRD borderColour2)
        {
            // Same early exits as DrawTextured3DRect: no renderer, or no fill and no visible
            // border.
            if (m_rd == null)			
                return;
            
            if (fill.m_enumStyle == RectFillStyle.None)
            {
                if (borderType == BorderType.None || borderThickness <= 0)
                    return;
            }

            Arction.RenderingDefinitions.RectangleRD prevClipRect          = Arction.RenderingDefinitions.RectangleRD.Empty;
            if(clip)
            {
                prevClipRect = m_rd.GetClipRect();
                // Event markers clip to the XY view's m_rectDraw rather than to a rectangle from
                // the caller.
                m_rd.SetClipRect(m_viewXY.m_rectDraw);
            }

			Arction.RenderingDefinitions.ColorRD gradientColor1 = fill.m_gradientColour1;
			Arction.RenderingDefinitions.ColorRD gradientColor2 = fill.m_gradientColour2;
			Direction gradientDirection = fill.m_enumGradientDirection;

			// Only a visible border reaches this point with no fill, so the fill colour is made
			// transparent with no gradient and only the border shows.
			if (fill.m_enumStyle == RectFillStyle.None)
			{
				gradientColor1 = Arction.RenderingDefinitions.ColorRD.Transparent;
				gradientDirection = Direction.None;
			}

			// The integer position and size are cast to float for the renderer; fillOffs is the
			// pivot for both the colour and texture draws.
			Arction.RenderingDefinitions.PointInt totalRectPointInt = new Arction.RenderingDefinitions.PointInt(totalRect.X,totalRect.Y);
			Arction.RenderingDefinitions.SizeInt totalSizeInt = new Arction.RenderingDefinitions.SizeInt(totalSize.Width, totalSize.Height);
			Arction.RenderingDefinitions.PointFloat fillOffsF = new Arction.RenderingDefinitions.PointFloat(fillOffs.X, fillOffs.Y);

			// The border is drawn together with the colour fill in one call; for ColorOverBitmap
			// both wait until after the bitmap, so colour and border lie over the image.
			if (fill.m_enumStyle != RectFillStyle.ColorOverBitmap)
			{
				m_rd.DrawRotatedRectBordered(fillOffsF, (Arction.RenderingDefinitions.PointFloat)totalRectPointInt,
					(Arction.RenderingDefinitions.SizeFloat)totalSizeInt, gradientColor1, gradientColor2, gradientDirection, rotateAngleDeg, borderType, borderThickness, borderColour1, borderColour2);
			}

			if (clip)
			{
				m_rd.SetClipRect(prevClipRect);
			}

			if (fill.m_enumStyle == RectFillStyle.Bitmap || fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
			{
				Arction.RenderingDefinitions.RectangleRD prevClipRect2 = Arction.RenderingDefinitions.RectangleRD.Empty;
				if (clip)
				{
					prevClipRect2 = m_rd.GetClipRect();
					m_rd.SetClipRect(m_viewXY.m_rectDraw);
				}

				// As above, the texture is created lazily and its ID cached on the fill.
				if (fill.m_bitmapFill.m_iTextureID < 0 || m_rd.IsTextureDisposed(fill.m_bitmapFill.m_iTextureID))
					fill.m_bitmapFill.m_iTextureID = m_rd.CreateTexture(fill.m_bitmapFill.m_bitmapForTexture, fill.m_bitmapFill.m_iImageAlpha);
				float borderThickness2 = 0;
				if (borderType == BorderType.Inner)
					borderThickness2 = borderThickness;

				// The textured quad uses the same pivot, position and size as the colour fill, so
				// both rotate together.
				dsvbb = m_rd.DrawRotatedTexturedRect(
					fillOffsF, new Arction.RenderingDefinitions.PointFloat(totalRectPointInt.X, totalRectPointInt.Y), new Arction.RenderingDefinitions.SizeFloat(totalSizeInt.Width, totalSizeInt.Height),
					fill.m_bitmapFill.m_iTextureID, fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.m_bitmapTextureU, fill.m_bitmapFill.m_bitmapTextureV, fill.m_bitmapFill.m_bitmapTextureSize,
					rotateAngleDeg, borderThickness2);

				if (clip)
				{
					m_rd.SetClipRect(prevClipRect2);
				}
			}

			// ColorOverBitmap draws its colour and border last, over the texture.
			if (fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
			{
				m_rd.DrawRotatedRectBordered(fillOffsF, (Arction.RenderingDefinitions.PointFloat)totalRectPointInt,
					(Arction.RenderingDefinitions.SizeFloat)totalSizeInt, gradientColor1, gradientColor2, gradientDirection, rotateAngleDeg, borderType, borderThickness, borderColour1, borderColour2);
			}
		}

		#endregion 
	}
}
