/*
 * Draws the map parts of an XY view: the highlighted item, priority-ordered layers of regions and
 * lines, georeferenced background images, map labels, and the graph's background fill and margin
 * border. Regions are painted through the stencil: the outline shape is written to the stencil,
 * flagged shapes are cleared from it, and a fill is then drawn over the region's bounding
 * rectangle. Most draw steps change renderer state (clip rectangle, antialiasing, sampler filters,
 * stencil, vertex colours) and put it back before returning. The highlight colour object rdxjv is
 * shared: DrawMapHighlightedItem sets its colour and DrawMapRegion fills and outlines with it.
 */
using System.Collections.Generic;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Maps;

namespace Arction.Wpf.ChartingMVVM
{
	public sealed partial class LightningChart
	{
		/// <summary>
		/// Redraws the item stored in map.xmjeb over the already drawn layers, clipped to
		/// m_viewXY.xmigm. In Blink mode it takes its colour from rdxjj and advances the rdxjz
		/// counter on each call; in Simple mode it uses the map's simple highlight colour.
		/// </summary>
		private void DrawMapHighlightedItem(Map map)
		{
			if (map.xmjeb == null)
			{
				return;
			}

			m_rd.SetClipRect(m_viewXY.xmigm);

			Region region = map.xmjeb as Region;
			if (region != null)
			{
				if (map.m_mouseOverHighLight == Highlight.Blink)
				{
					rdxjv.xmhzk = rdxjj;
					rdxjz++;
				}
				else if (map.m_mouseOverHighLight == Highlight.Simple)
				{
					rdxjv.xmhzk = map.m_colorSimpleHighlight;
				}
				// fillVisible is false here, yet DrawMapRegion still enters its fill branch
				// because the region equals map.xmjeb, and drawHighlight true lets it paint with
				// rdxjv.
				DrawMapRegion(map, map.xmjec, false, map.xmjee, true, region);
				return;
			}

			Line line = map.xmjeb as Line;
			if (line != null)
			{
				if (map.m_mouseOverHighLight == Highlight.Blink)
				{
					rdxjv.xmhzk = rdxjj;
					rdxjz++;
				}
				else if (map.m_mouseOverHighLight == Highlight.Simple)
				{
					rdxjv.xmhzk = map.m_colorSimpleHighlight;
				}
				// Lines have no fill, so each part is tinted by rewriting its vertex colours,
				// drawn, and then given its earlier colour back so later normal draws are
				// unaffected.
				int highlightColor = rdxjv.xmhzk.ToArgb();
				int partCount = line.xmjdg.Length;
				for (int i = 0; i < partCount; i++)
				{
					int previousColor = m_rd.ChangeVerticeColors2D(line.xmjdg[i], highlightColor);
					m_rd.DrawWithDrawData(line.xmjdg[i]);
					m_rd.ChangeVerticeColors2D(line.xmjdg[i], previousColor);
				}
			}
		}

		/// <summary>
		/// firstIndex and lastIndex are positions in the priority order built below, not raw
		/// indexes into map.xmjdl, so a caller can draw a slice of the ordered layers, for example
		/// the layers before or after another series.
		/// </summary>
		private void DrawMapLayers(Map map, int firstIndex, int lastIndex)
		{
			if (lastIndex < firstIndex || m_viewXY == null)
			{
				return;
			}
			if (m_viewXY.xmigv == null)
			{
				return;
			}

			// Gathers the priorities of the non-null layers; each pass of the loop below takes the
			// lowest one left and keeps only larger values for the next pass.
			int layerCount = map.xmjdl.Length;
			List<int> priorities = new List<int>(layerCount);
			for (int i = 0; i < layerCount; i++)
			{
				if (map.xmjdl[i] != null)
				{
					priorities.Add(map.xmjdl[i].m_iPriority);
				}
			}

			// layerOrder is filled from the end toward the start, so lower priorities end up at
			// higher positions. Example: priorities 5, 1, 3 for layers 0, 1, 2 give passes with
			// lowest 1, 3, 5 and layerOrder = [0, 2, 1]. Equal priorities are placed in the same
			// pass, earlier array index at the higher position.
			int position = layerCount - 1;
			int[] layerOrder = new int[layerCount];
			while (0 < priorities.Count)
			{
				int lowestPriority = int.MaxValue;
				for (int i = 0; i < priorities.Count; i++)
				{
					if (priorities[i] < lowestPriority)
					{
						lowestPriority = priorities[i];
					}
				}
				priorities.Clear();
				for (int i = 0; i < map.xmjdl.Length; i++)
				{
					if (map.xmjdl[i] != null)
					{
						int priority = map.xmjdl[i].m_iPriority;
						if (priority == lowestPriority)
						{
							layerOrder[position--] = i;
						}
						else if (lowestPriority < priority)
						{
							priorities.Add(priority);
						}
					}
				}
			}

			// Drawing walks positions in ascending order, so the highest-priority layer is drawn
			// first and the lowest is drawn last.
			for (int index = firstIndex; index <= lastIndex; index++)
			{
				int layerIndex = layerOrder[index];
				if (map.xmjdl[layerIndex] == null || !map.xmjdl[layerIndex].m_bVisible)
				{
					continue;
				}

				MapLayer layer = map.xmjdl[layerIndex];
				bool fillVisible = false;
				bool showLine = false;
				LineStyle lineStyle = null;
				// Picks the shared fill, outline and line style settings for the layer type;
				// rivers and roads have no fill and show lines unless their draw style is Hidden.
				switch (layer.m_layerType)
				{
					case MapLayer.LayerType.Lake:
						fillVisible = map.m_lakeOptions.m_bFillVisible;
						showLine = map.m_lakeOptions.m_bShowLine;
						lineStyle = map.m_lakeOptions.m_lineStyle;
						break;
					case MapLayer.LayerType.Land:
						fillVisible = map.m_landOptions.m_bFillVisible;
						showLine = map.m_landOptions.m_bShowLine;
						lineStyle = map.m_landOptions.m_lineStyle;
						break;
					case MapLayer.LayerType.River:
						showLine = (layer as LineLayer).m_lineDrawStyle != Map.DrawStyle.Hidden;
						lineStyle = map.m_riverOptions.m_lineStyle;
						break;
					case MapLayer.LayerType.Road:
						showLine = (layer as LineLayer).m_lineDrawStyle != Map.DrawStyle.Hidden;
						lineStyle = map.m_roadOptions.m_lineStyle;
						break;
					case MapLayer.LayerType.Other:
						fillVisible = map.m_otherOptions.m_bFillVisible;
						showLine = map.m_otherOptions.m_bShowLine;
						lineStyle = map.m_otherOptions.m_lineStyle;
						break;
				}

				// With the Individual draw style the shared style is dropped and lines are always
				// shown, because each item then brings its own style.
				if (layer is RegionLayer)
				{
					if ((layer as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
					{
						lineStyle = null;
						showLine = true;
					}
				}
				else if (layer is LineLayer && (layer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
				{
					lineStyle = null;
					showLine = true;
				}

				MapItem[] items = m_viewXY.xmigv[layerIndex];
				// The first item's type decides the path: region arrays go item by item to
				// DrawMapRegion, otherwise the precomputed lines in m_viewXY.xmigw are drawn only
				// when lines are shown.
				if (items != null && items.Length != 0 && items[0] is Region)
				{
					int itemCount = items.Length;
					for (int i = 0; i < itemCount; i++)
					{
						DrawMapRegion(map, layer, fillVisible, showLine, false, items[i] as Region);
					}
				}
				else if (showLine && m_viewXY.xmigw != null && m_viewXY.xmigw[layerIndex] != null)
				{
					Line[] lines = m_viewXY.xmigw[layerIndex];
					LineLayer lineLayer = layer as LineLayer;
					if (lines != null)
					{
						// The antialias state is saved and restored after the loop since per-line
						// styles may switch it for every line.
						bool antialiasWasActive = m_rd.AntiAliasActive();
						if (lineStyle != null)
						{
							m_rd.EnableAntiAlias(lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
						}
						int lineCount = lines.Length;
						for (int i = 0; i < lineCount; i++)
						{
							Line line = lines[i];
							if (line.xmjdg != null)
							{
								if (lineLayer.m_lineDrawStyle == Map.DrawStyle.Individual)
								{
									lineStyle = line.m_lineStyle;
									m_rd.EnableAntiAlias(lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
								}
								int partCount = line.xmjdg.Length;
								for (int part = 0; part < partCount; part++)
								{
									m_rd.DrawWithDrawData(line.xmjdg[part]);
								}
							}
						}
						m_rd.EnableAntiAlias(antialiasWasActive);
					}
				}
			}
		}

		/// <summary>
		/// Draws every visible background image stretched over its longitude and latitude
		/// rectangle; nothing is drawn unless both map axes and a non-empty background list exist.
		/// </summary>
		private void DrawMapBackgrounds(Map map)
		{
			if (map == null || map.xmikz == null || map.xmila == null || map.m_listBackground == null || map.m_listBackground.Count < 1)
			{
				return;
			}

			AxisX xAxis = map.xmikz;
			int backgroundCount = map.m_listBackground.Count;
			for (int i = 0; i < backgroundCount; i++)
			{
				MapBackground background = map.m_listBackground[i];
				if (background == null || !background.m_bVisible || background.xmjet == null)
				{
					continue;
				}

				// When rdxqo is set, the texture handle is passed to jdpcf by reference before the
				// check below, which recreates it if it is negative or disposed.
				if (rdxqo)
				{
					ExtensionsClass.jdpcf(this, ref background.xmhzc);
				}
				if (background.xmhzc < 0 || m_rd.IsTextureDisposed(background.xmhzc))
				{
					background.xmhzc = m_rd.CreateTexture(background.xmjet, background.m_iImageAlpha);
				}

				RectangleRD bounds = default(RectangleRD);
				// Longitudes go through the X axis and latitudes through map.xmila to get pixel
				// positions; reversed axes can give them in either order.
				float left = xAxis.fpfkv(background.m_dLongitudeMin, false, null);
				float right = xAxis.fpfkv(background.m_dLongitudeMax, false, null);
				float bottom = map.xmila.kwhvt(background.m_dLatitudeMin);
				float top = map.xmila.kwhvt(background.m_dLatitudeMax);
				// The swaps make left <= right and top <= bottom in screen terms. Example:
				// latitude min at y 300 and max at y 100 give top 100, bottom 300, height 200.
				if (right < left)
				{
					float swap = left;
					left = right;
					right = swap;
				}
				if (bottom < top)
				{
					float swap = bottom;
					bottom = top;
					top = swap;
				}
				bounds.Size = new SizeFloat(right - left, bottom - top);
				bounds.Location = new PointFloat(left, top);

				// Position and size are truncated to whole pixels before the texture is drawn.
				RectangleRD pixelBounds = new RectangleRD((int)bounds.Location.X, (int)bounds.Location.Y, (int)bounds.Width, (int)bounds.Height);
				// Linear texture filtering is switched on only when an antialias level is set.
				if (m_renderOptions.m_uiAntiAliasLevel != 0u)
				{
					m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
					m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);
				}
				// rdxmf records whether the texture was still live at draw time.
				rdxmf = !m_rd.IsTextureDisposed(background.xmhzc);
				m_rd.DrawTexture(background.xmhzc, (int)pixelBounds.Left, (int)pixelBounds.Top, (int)pixelBounds.Width, (int)pixelBounds.Height, map.xmikz.m_bReversed, map.xmila.m_bReversed);
			}
		}

		/// <summary>
		/// Fills the region through the stencil and then draws its borders. drawHighlight only
		/// matters for the region equal to map.xmjeb, which may also be filled when fillVisible is
		/// false.
		/// </summary>
		private void DrawMapRegion(Map map, MapLayer layer, bool fillVisible, bool showLine, bool drawHighlight, Region region)
		{
			if ((fillVisible || map.xmjeb != null && region == map.xmjeb) && region.xmjff != null)
			{
				Fill layerFill = null;
				bool antialiasFill = false;
				switch (layer.m_layerType)
				{
					case MapLayer.LayerType.Lake:
						layerFill = map.m_lakeOptions.m_fill;
						antialiasFill = map.m_lakeOptions.m_bAntialiasFill;
						break;
					case MapLayer.LayerType.Land:
						layerFill = map.m_landOptions.m_fill;
						antialiasFill = map.m_landOptions.m_bAntialiasFill;
						break;
					case MapLayer.LayerType.Other:
						layerFill = map.m_otherOptions.m_fill;
						antialiasFill = map.m_otherOptions.m_bAntialiasFill;
						break;
				}

				// The stencil is cleared, marked the vertex data dirty and rewritten from
				// region.xmjff for every call, so no stencil content carries over from the
				// previous region.
				m_rd.EnableAntiAlias(antialiasFill);
				m_rd.ClearStencil(rdxmq, 0);
				region.xmjff.MarkVertexDataDirty();
				m_rd.DrawDataAsStencil(region.xmjff);

				// Each entry flagged true in xmjfe clears the matching xmjfd shape from the
				// stencil, so those areas are left out of the fill drawn next.
				if (region.xmjfe != null && region.xmjfe.Length != 0)
				{
					for (int i = 0; i < region.xmjfe.Length; i++)
					{
						if (region.xmjfe[i])
						{
							m_rd.ClearDataFromStencil(region.xmjfd[i]);
						}
					}
				}

				RegionLayer regionLayer = layer as RegionLayer;
				// The fill is drawn over the region's bounding rectangle; the stencil limits it to
				// the region's shape.
				RectangleRD bounds = new RectangleRD((float)region.DrawMinX, (float)region.DrawMinY, (float)(region.DrawMaxX - region.DrawMinX), (float)(region.DrawMaxY - region.DrawMinY));
				m_rd.EnableAntiAlias(antialiasFill);
				// rdxjv's colour and gradient type are saved because the highlight path forces a
				// solid fill and may halve the alpha.
				ColorRD savedColor = rdxjv.xmhzk;
				GradientFill savedGradient = rdxjv.m_enumGradientFillType;
				rdxjv.m_enumGradientFillType = GradientFill.Solid;

				if (fillVisible)
				{
					// Individual uses the region's own fill and Options uses the layer-type fill
					// picked above; both have their vertex data marked dirty before DrawFill.
					if (regionLayer.m_drawStyleRegion == Map.DrawStyle.Individual)
					{
						if (region.m_fillArea.xmhzn != null)
						{
							region.m_fillArea.xmhzn.MarkVertexDataDirty();
						}
						if (region.m_fillArea.xmhzp != null)
						{
							region.m_fillArea.xmhzp.MarkVertexDataDirty();
						}
						DrawFill(bounds, region.m_fillArea, false, RectangleRD.Empty);
					}
					else if (regionLayer.m_drawStyleRegion == Map.DrawStyle.Options)
					{
						if (layerFill.xmhzn != null)
						{
							layerFill.xmhzn.MarkVertexDataDirty();
						}
						if (layerFill.xmhzp != null)
						{
							layerFill.xmhzp.MarkVertexDataDirty();
						}
						DrawFill(bounds, layerFill, false, RectangleRD.Empty);
					}
				}
				else
				{
					// When fills are off, the highlight is drawn at alpha 128 so the map below
					// stays visible; the saved values are put back further down.
					rdxjv.xmhzk = ColorRD.FromArgb(128, rdxjv.xmhzk);
					rdxjv.m_enumGradientFillType = GradientFill.Solid;
				}

				if (rdxjv.xmhzn != null)
				{
					rdxjv.xmhzn.MarkVertexDataDirty();
				}
				if (rdxjv.xmhzp != null)
				{
					rdxjv.xmhzp.MarkVertexDataDirty();
				}
				// The highlight fill is drawn only on the highlight pass, after any normal fill,
				// so it lies over it.
				if (map.xmjeb == region && map.m_mouseOverHighLight != Highlight.None && drawHighlight)
				{
					DrawFill(bounds, rdxjv, false, RectangleRD.Empty);
				}
				if (!fillVisible)
				{
					rdxjv.xmhzk = savedColor;
					rdxjv.m_enumGradientFillType = savedGradient;
				}
				m_rd.DisableStencil();
			}

			// Borders are drawn only for region layers; Options takes antialiasing from the
			// layer-type line style, Individual from the region's own border style.
			if (showLine && region.xmjfc.Length != 0)
			{
				m_rd.DisableStencil();
				RegionLayer regionLayer = layer as RegionLayer;
				if (regionLayer == null)
				{
					return;
				}

				bool antialiasLine = false;
				if (regionLayer.m_lineDrawStyle == Map.DrawStyle.Options)
				{
					switch (layer.m_layerType)
					{
						case MapLayer.LayerType.Lake:
							antialiasLine = map.m_lakeOptions.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
							break;
						case MapLayer.LayerType.Land:
							antialiasLine = map.m_landOptions.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
							break;
						case MapLayer.LayerType.Other:
							antialiasLine = map.m_otherOptions.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
							break;
					}
				}
				else if (regionLayer.m_lineDrawStyle == Map.DrawStyle.Individual)
				{
					antialiasLine = region.m_lineStyleBorder.m_enumAntiAliasing == LineAntialias.Normal;
				}

				int borderCount = region.xmjfc.Length;
				m_rd.EnableAntiAlias(antialiasLine);
				// A highlighted region's borders are redrawn in the layer-type line colour (or
				// rdxjv's colour for other types); vertex colours are restored only when they
				// actually changed.
				if (map.xmjeb == region && map.m_mouseOverHighLight != Highlight.None)
				{
					int lineColor = rdxjv.xmhzk.ToArgb();
					if (layer.m_layerType == MapLayer.LayerType.Lake)
					{
						lineColor = map.m_lakeOptions.m_lineStyle.xmhzk.ToArgb();
					}
					else if (layer.m_layerType == MapLayer.LayerType.Land)
					{
						lineColor = map.m_landOptions.m_lineStyle.xmhzk.ToArgb();
					}
					else if (layer.m_layerType == MapLayer.LayerType.Other)
					{
						lineColor = map.m_otherOptions.m_lineStyle.xmhzk.ToArgb();
					}
					for (int i = 0; i < borderCount; i++)
					{
						int previousColor = m_rd.ChangeVerticeColors2D(region.xmjfc[i], lineColor);
						m_rd.DrawWithDrawData(region.xmjfc[i]);
						if (previousColor != lineColor)
						{
							m_rd.ChangeVerticeColors2D(region.xmjfc[i], previousColor);
						}
					}
					return;
				}
				for (int i = 0; i < borderCount; i++)
				{
					m_rd.DrawWithDrawData(region.xmjfc[i]);
				}
			}
		}

		/// <summary>
		/// Labels are drawn only for the X axis the map is bound to, and only when the map is on
		/// and unoptimized or has a layer index set in m_iRenderIntensitySeriesBeforeLayerIndex.
		/// </summary>
		private void DrawMapForAxis(AxisX xAxis)
		{
			Map map = m_viewXY.m_map;
			if (map == null)
			{
				return;
			}
			if ((map.m_mapType == Map.MapType.Off || map.m_drawOptimization != Map.DrawOptimization.None)
				&& map.m_iRenderIntensitySeriesBeforeLayerIndex == -1)
			{
				return;
			}
			if (map.xmikz == xAxis)
			{
				DrawMapLabels(map);
			}
		}

		/// <summary>
		/// First draws the collected draw data in rdxqu without antialiasing, then the labels, and
		/// leaves antialiasing off when done.
		/// </summary>
		private void DrawMapLabels(Map map)
		{
			bool antialiasWasActive = m_rd.AntiAliasActive();
			m_rd.EnableAntiAlias(false);

			int drawDataCount = rdxqu.Count;
			for (int i = 0; i < drawDataCount; i++)
			{
				m_rd.DrawWithDrawData(rdxqu[i]);
			}
			if (antialiasWasActive)
			{
				m_rd.EnableAntiAlias(true);
			}

			int labelCount = rdxqp.Count;
			// Without overlap, labels are placed greedily in list order: a label is kept only if
			// its rotated rectangle hits none already kept. Example: A, B, C where B hits A keeps
			// A and C. The kept lists in map.xmjef and xmjeg are rebuilt only when rdxqo is set
			// and reused otherwise.
			if (!map.m_bOverlapLabels)
			{
				if (rdxqo)
				{
					map.xmjef = new List<BatchTextDrawItem>(labelCount);
					map.xmjeg = new List<BatchTextDrawItem>(labelCount * 8);
					List<RectangleRD> placedRects = new List<RectangleRD>(labelCount);
					List<double> placedRotations = new List<double>(labelCount);
					int placedCount = 0;
					for (int i = 0; i < labelCount; i++)
					{
						BatchTextDrawItem label = rdxqp[i];
						RectangleRD rect = rdxqq[i];
						double rotation = rdxqr[i];
						bool overlaps = false;
						for (int j = 0; j < placedCount; j++)
						{
							if (MathRoutines.inghj(placedRects[j], placedRotations[j], rect, rotation))
							{
								overlaps = true;
								break;
							}
						}
						if (!overlaps)
						{
							map.xmjef.Add(label);
							placedRects.Add(rect);
							placedRotations.Add(rotation);
							// iasig yields extra text items for the kept label; they go to xmjeg,
							// drawn before the labels so the labels come out over them.
							map.xmjeg.AddRange(rdxqs[i].iasig(label));
							placedCount++;
						}
					}
				}
				if (map.xmjeg != null)
				{
					if (map.xmjeg.Count > 0)
					{
						m_rd.DrawRotatedStringBatch(map.xmjeg, false);
					}
					m_rd.DrawRotatedStringBatch(map.xmjef, false);
				}
			}
			else
			{
				// With overlap allowed, every label's extra items are drawn first and then all
				// labels.
				List<BatchTextDrawItem> shadows = new List<BatchTextDrawItem>(labelCount * 8);
				for (int i = 0; i < labelCount; i++)
				{
					shadows.AddRange(rdxqs[i].iasig(rdxqp[i]));
				}
				if (0 < shadows.Count)
				{
					m_rd.DrawRotatedStringBatch(shadows, false);
				}
				m_rd.DrawRotatedStringBatch(rdxqp, false);
			}

			// In Blink mode with a highlighted item, rdxjz is advanced once more.
			if (m_viewXY.m_map.m_mouseOverHighLight == Highlight.Blink && m_viewXY.m_map.xmjeb != null)
			{
				rdxjz++;
			}
			m_rd.EnableAntiAlias(false);
		}

		/// <summary>
		/// Fills the graph rectangle xmigl with the view's graph fill, clipped to xmigm, unless the
		/// fill is missing or its style is None.
		/// </summary>
		private void DrawGraphBackgroundFill()
		{
			if (m_viewXY != null)
			{
				if (m_viewXY.m_fillGraph != null && m_viewXY.m_fillGraph.m_enumStyle != RectFillStyle.None)
				{
					DrawFill(new RectangleRD(m_viewXY.xmigl.X, m_viewXY.xmigl.Y, m_viewXY.xmigl.Width, m_viewXY.xmigl.Height), m_viewXY.m_fillGraph, true, m_viewXY.xmigm);
				}
			}
		}

		private void DrawMarginBorder()
		{
			if (m_viewXY.m_tbMarginBorder == null)
			{
				return;
			}
			if (!m_viewXY.m_tbMarginBorder.shesl())
			{
				return;
			}

			// Read as pairs, the points give the top, bottom, left and right edges; the one-pixel
			// offset keeps the right and bottom edges inside the rectangle.
			float offset = 1f;
			PointFloat[] points = new PointFloat[]
			{
				new PointFloat(m_viewXY.xmigl.Left, m_viewXY.xmigl.Top),
				new PointFloat(m_viewXY.xmigl.Right - offset, m_viewXY.xmigl.Top),
				new PointFloat(m_viewXY.xmigl.Left, m_viewXY.xmigl.Bottom - offset),
				new PointFloat(m_viewXY.xmigl.Right, m_viewXY.xmigl.Bottom - offset),
				new PointFloat(m_viewXY.xmigl.Left, m_viewXY.xmigl.Top),
				new PointFloat(m_viewXY.xmigl.Left, m_viewXY.xmigl.Bottom - offset),
				new PointFloat(m_viewXY.xmigl.Right - offset, m_viewXY.xmigl.Top),
				new PointFloat(m_viewXY.xmigl.Right - offset, m_viewXY.xmigl.Bottom - offset)
			};
			m_rd.EnableAntiAlias(false);
			// The line data is built and disposed on every call, so nothing is kept between
			// frames.
			DrawData border = m_rd.MakeLineDrawData(points, true, 1f, LinePattern.Solid, 1, Arction.RenderingDefinitions.LineAntialias.None, m_viewXY.m_tbMarginBorder.xmidl.ToArgb(), LineJointMitering.None, true, false);
			m_rd.DrawWithDrawData(border);
			DrawData.Dispose(border);
		}

		/// <summary>
		/// Paints a fill in up to two stages: colour or gradient via cslrd unless the style is
		/// ColorOverBitmap, then the bitmap for Bitmap or ColorOverBitmap, then for ColorOverBitmap
		/// the colour again over the image. Each stage sets and restores the clip rectangle itself
		/// when clip is true.
		/// </summary>
		private void DrawFill(RectangleRD bounds, Fill fill, bool clip, RectangleRD clipRect)
		{
			if (m_rd == null || fill == null)
			{
				return;
			}
			if (fill.m_enumStyle == RectFillStyle.None)
			{
				return;
			}

			RectangleRD previousClip = RectangleRD.Empty;
			if (clip)
			{
				previousClip = m_rd.GetClipRect();
				m_rd.SetClipRect(clipRect);
			}
			if (fill.m_enumStyle != RectFillStyle.ColorOverBitmap)
			{
				cslrd(bounds, 0d, fill, true, clip);
			}
			if (clip)
			{
				m_rd.SetClipRect(previousClip);
			}

			if (fill.m_enumStyle == RectFillStyle.Bitmap || fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
			{
				RectangleRD previousBitmapClip = RectangleRD.Empty;
				if (clip)
				{
					previousBitmapClip = m_rd.GetClipRect();
					m_rd.SetClipRect(clipRect);
				}
				// The bitmap texture is created on first use or after disposal and its handle is
				// kept on the fill for later calls.
				if (fill.m_bitmapFill.xmhzc < 0 || m_rd.IsTextureDisposed(fill.m_bitmapFill.xmhzc))
				{
					fill.m_bitmapFill.xmhzc = m_rd.CreateTexture(fill.m_bitmapFill.xmhzd, fill.m_bitmapFill.m_iImageAlpha);
				}
				RectangleRD pixelBounds = new RectangleRD((int)bounds.Left, (int)bounds.Top, (int)bounds.Width, (int)bounds.Height);
				if (m_renderOptions.m_uiAntiAliasLevel != 0u)
				{
					m_rd.SetSamplerState(0, SamplerState.MinFilter, fill.m_bitmapSmoothingFilter);
					m_rd.SetSamplerState(0, SamplerState.MagFilter, fill.m_bitmapSmoothingFilter);
				}
				rdxmf = m_rd.DrawRotatedTexturedRect(pixelBounds, bounds, fill.m_bitmapFill.xmhzc, fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.xmhyz, fill.m_bitmapFill.xmhza, fill.m_bitmapFill.xmhyy, 0d, 0f);
				// Sampler filters go back to None after the bitmap so later textures are not
				// smoothed by this fill's setting.
				if (m_renderOptions.m_uiAntiAliasLevel != 0u)
				{
					m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.None);
					m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.None);
				}
				if (clip)
				{
					m_rd.SetClipRect(previousBitmapClip);
				}
			}

			if (fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
			{
				cslrd(bounds, 0d, fill, true, clip);
			}
		}
	}
}
