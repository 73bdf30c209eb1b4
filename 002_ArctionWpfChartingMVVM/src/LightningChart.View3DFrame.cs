/*
 * Renders one frame of the 3D view. cslxx checks that the device, view, camera, axes and options
 * exist, then runs a fixed sequence of render-state changes and drawing calls. It keeps the stored
 * results in rdxqc to rdxqg and clears the two stored text-item lists at the start of the next
 * call. cslxy draws the X, Y and Z orientation arrows near the lower-left corner under a temporary
 * projection and restores it afterwards. cslxz draws the zoom box with its own lighting and
 * material, and cslya draws one line from the origin along a given direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;


using SharpDX;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Series;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.SeriesBasic;
using Arction.Wpf.ChartingMVVM.Views.View2D;
using Arction.Wpf.ChartingMVVM.Views.View3D;

namespace Arction.Wpf.ChartingMVVM
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		#region CLSXX

		/// <summary>
		/// Each stage depends on state left by the stage before it: viewport, clip rectangle,
		/// Z-buffer mode, blend mode, clip planes and the loaded effect. Moving a call across one
		/// of the SetRenderState, SetViewPort or SetClipRect lines changes the state that call
		/// draws under.
		/// </summary>
		private void cslxx()
		{
			// The lists stored in rdxqe and rdxqf at the end of the previous call are emptied
			// before the guard below. A frame that returns early therefore still drops the
			// previous frame's text items.
			if (rdxqe != null)
				rdxqe.Clear();
			if (rdxqf != null)
				rdxqf.Clear();
			// If any required object is null the frame is abandoned and nothing else is drawn or
			// stored.
			if (m_rd == null || m_view3D == null || m_view3D.m_dimensions == null || m_view3D.m_camera == null ||
				m_view3D.m_zoomPanOptions == null || m_view3D.m_orientationArrowsOptions == null ||
				m_view3D.XAxisPrimary3D == null || m_view3D.YAxisPrimary3D == null || m_view3D.ZAxisPrimary3D == null ||
				_featureNumbers == null)
				return;
			m_rd.InitializeXYDraw();
			cslzi();

			// Checked again after InitializeXYDraw and cslzi. A null device, view or camera at
			// this point also ends the frame.
			if (m_rd == null || m_view3D == null || m_view3D.m_camera == null)
				return;

			m_view3D.yspxo(this);
			
			// When xmidv has the dlyti flag, wxqfn runs and then the dlytk bit is cleared from
			// xmidv, leaving the other bits as they were.
			if (m_view3D.xmidv.HasFlag(ryebc.dlyti))
			{
				m_view3D.wxqfn();
				m_view3D.xmidv &= (ryebc)(~ryebc.dlytk);
			}
			// The Z-buffer is off and the clip rectangle is empty while cslte and ixlrw run.
			// Margins are applied next, and then the Z-buffer is turned on for the 3D part.
			m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.DontUseZBuffer);
			m_rd.SetRenderState(RenderState.ShadeMode, ShadeMode.Gouraud.jdpem());
			RectangleRD rectangleRD = RectangleRD.Empty;
			m_rd.SetClipRect(rectangleRD);
			cslte();
			ryecl loadEffectIds = m_view3D.ixlrw(rdxmv, rdxnq);
			m_rd.SetMargins(m_view3D.m_iMarginLeft, m_view3D.m_iMarginTop, m_view3D.m_iMarginRight, m_view3D.m_iMarginBottom);
			m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
			RectangleRD dimensions = m_view3D.xmids;
			// SetViewPort returns a rectangle that is kept in rectangleRD. Later steps pass it
			// back to SetViewPort to leave the 3D viewport, and it is stored in rdxqd.
			rectangleRD = m_rd.SetViewPort(dimensions);
			m_rd.SetClipRect(dimensions);
			m_view3D.krkfa();
			m_rd.PrepareFor3D(m_view3D.m_bUseFlatShading);
			m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.xmijn);
			m_rd.EnableAntiAlias(true);
			int userSurfaceSeries3DCount = m_view3D.m_listSurfaceGridSeries3D != null ? m_view3D.m_listSurfaceGridSeries3D.Count : 0;
			int surfaceMeshSeries3DCount = m_view3D.m_listSurfaceMeshSeries3D != null ? m_view3D.m_listSurfaceMeshSeries3D.Count : 0;
			int waterfallSeries3DCount = m_view3D.m_listWaterfallSeries3D != null ? m_view3D.m_listWaterfallSeries3D.Count : 0;
			// The lighting effect is needed when at least one surface grid, surface mesh or
			// waterfall series exists. It is also needed when any point-line series uses
			// CompactPointsColor. For example, with no surfaces and one CompactPointsColor series,
			// useLightingEffect becomes true.
			bool useLightingEffect = userSurfaceSeries3DCount > 0 || surfaceMeshSeries3DCount > 0 || waterfallSeries3DCount > 0;
			if (m_view3D.m_listPointLineSeries3D != null && 0 < m_view3D.m_listPointLineSeries3D.Count)
			{
				foreach (PointLineSeries3D seriesInst in m_view3D.m_listPointLineSeries3D)
				{
					// A point-line series whose xmhzh or xmhzi is still null gets yspxo before any
					// drawing.
					if (seriesInst.xmhzh == null || seriesInst.xmhzi == null)
						seriesInst.yspxo(m_view3D);
					if (seriesInst.m_pointsType == PointsType3D.CompactPointsColor)
					{
						useLightingEffect = true;
					}
				}
			}
			int maxPaletteSteps = 0;
			foreach (SurfaceSeries3DBase surfaceSeries in m_view3D.GetAll3DSurfaceSeries())
			{
				// Each surface series counts its palette steps plus one, or 1 when it has no step
				// list. For example, series with 4 steps and with no list give 5 and 1, so the
				// maximum is 5. With no surface series the value stays 0.
				int paletteSteps = (surfaceSeries.m_palette.m_listSteps != null) ? (surfaceSeries.m_palette.m_listSteps.Count + 1) : 1;
				if (paletteSteps > maxPaletteSteps)
				{
					maxPaletteSteps = paletteSteps;
				}
			}
			int diffusedLightCount = 0;
			int otherLightCount = 0;
			int pointLightCount = 0;
			if (m_view3D.m_listLights != null)
			{
				foreach (Arction.Wpf.ChartingMVVM.Views.View3D.Light3D light in m_view3D.m_listLights ?? Enumerable.Empty<Arction.Wpf.ChartingMVVM.Views.View3D.Light3D>())
				{
					// Only enabled lights are counted. Diffused and point-of-light types each have
					// a counter, and any other type adds to neither.
					if (light.m_bEnabled)
					{
						light?.yspxo(m_view3D);
						if (light.m_type == LightType.Diffused)
						{
							diffusedLightCount++;
						}
						else if (light.m_type == LightType.PointOfLight)
						{
							pointLightCount++;
						}
					}
				}
			}
			// rdxqb caches the clip-to-axes flag. It feeds g_UseCubeBoundaryColor and decides
			// whether the six clip planes are set and later disabled.
			rdxqb = m_view3D.m_bClipDrawingOnAxesRange;
			// Auto-fit applies only when it is enabled and GetAutoFitRange returns true. The
			// primary X, Y and Z axes then take their ranges from the two returned points, using
			// the first point as each range's start.
			if (m_view3D.m_zoomPanOptions.m_bAutoFit && m_view3D.m_zoomPanOptions.GetAutoFitRange(out PointDouble3D pointDouble, out PointDouble3D pointDouble2))
			{
				m_view3D.XAxisPrimary3D.SetRange(pointDouble.X, pointDouble2.X);
				m_view3D.YAxisPrimary3D.SetRange(pointDouble.Y, pointDouble2.Y);
				m_view3D.ZAxisPrimary3D.SetRange(pointDouble.Z, pointDouble2.Z);
			}

			if (useLightingEffect)
			{
				// The lighting effect is selected by four counts in a fixed order: palette steps,
				// diffused lights, point lights and other lights.
				m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.Lighting, new int[]
				{
										maxPaletteSteps,
										diffusedLightCount,
										pointLightCount,
										otherLightCount
				}));
				// Shader parameters are set only if the effect actually loaded. The view distances
				// are negative half dimensions: a width of 200 gives g_ViewDistanceX = -100.
				if (m_rd.CurrentEffectLoaded())
				{
					string key = "g_matView";
					Matrix viewProjection = m_view3D.m_camera.xmijn;
					m_rd.CurrentEffectSetTechnique(key);
					m_rd.CurrentEffectSetValue(key, viewProjection);
					m_rd.CurrentEffectSetValue("g_vecLight", m_view3D.m_camera.xmijf);
					m_rd.CurrentEffectSetValue("g_vecCubeCenter", 0);
					m_rd.CurrentEffectSetValue("g_ViewDistanceX", (float)(-m_view3D.m_dimensions.m_dWidth / 2.0));
					m_rd.CurrentEffectSetValue("g_ViewDistanceY", (float)(-m_view3D.m_dimensions.m_dHeight / 2.0));
					m_rd.CurrentEffectSetValue("g_ViewDistanceZ", (float)(-m_view3D.m_dimensions.m_dDepth / 2.0));
					m_rd.CurrentEffectSetValue("g_UseCubeBoundaryColor", rdxqb ? 1 : 0);
					m_rd.CurrentEffectCommitChanges();
					cslyg(m_view3D);
				}
			}
			// With blend One/Zero the source pixels replace the destination during cslyl and
			// cslyo. Standard source-alpha blending is restored right after.
			m_rd.SetRenderState(RenderState.SourceBlend, BlendOption.One);
			m_rd.SetRenderState(RenderState.DestinationBlend, BlendOption.Zero);
			cslyl();
			List<BatchTextDrawItem> arrayList;
			cslyo(out arrayList);
			m_rd.SetRenderState(RenderState.SourceBlend, BlendOption.SourceAlpha);
			m_rd.SetRenderState(RenderState.DestinationBlend, BlendOption.InverseSourceAlpha);
			// This block runs only while ynejd is set, and ynejd is cleared at its end. It first
			// finds the smallest squared distance from the camera's xmijf vector to the points
			// returned by cslyi. If cslyi returns no points, the distance stays float.MaxValue.
			if (m_view3D.ynejd)
			{
				m_view3D.m_fSeriesBoundingBoxClosestDistanceSq = float.MaxValue;
				float distanceSq = float.MaxValue;
				Vector3[] boundingBoxPoints = cslyi();
				int i = 0;
				int pointCount = boundingBoxPoints.Length;
				while (i < pointCount)
				{
					distanceSq = (float)Vector3.DistanceSquared(boundingBoxPoints[i], m_view3D.m_camera.xmijf);
					if (distanceSq < m_view3D.m_fSeriesBoundingBoxClosestDistanceSq)
					{
						m_view3D.m_fSeriesBoundingBoxClosestDistanceSq = distanceSq;
					}
					i++;
				}
				// Visible, non-null walls are added in the fixed order back, front, bottom, top,
				// left, right. Each wall gets yspxo before it is added, and spccp when its xmili
				// is set. The list and the closest distance then go to cslza, whose result is kept
				// in xmily.
				List<WallBase> walls = new List<WallBase>();
				if (m_view3D.m_wallBack != null && m_view3D.m_wallBack.m_bVisible)
				{
					m_view3D.m_wallBack.yspxo(m_view3D);
					walls.Add(m_view3D.m_wallBack);
					if (m_view3D.m_wallBack.xmili)
					{
						m_view3D.m_wallBack.spccp();
					}
				}
				if (m_view3D.m_wallFront != null && m_view3D.m_wallFront.m_bVisible)
				{
					m_view3D.m_wallFront.yspxo(m_view3D);
					walls.Add(m_view3D.m_wallFront);
					if (m_view3D.m_wallFront.xmili)
					{
						m_view3D.m_wallFront.spccp();
					}
				}
				if (m_view3D.m_wallBottom != null && m_view3D.m_wallBottom.m_bVisible)
				{
					m_view3D.m_wallBottom.yspxo(m_view3D);
					walls.Add(m_view3D.m_wallBottom);
					if (m_view3D.m_wallBottom.xmili)
					{
						m_view3D.m_wallBottom.spccp();
					}
				}
				if (m_view3D.m_wallTop != null && m_view3D.m_wallTop.m_bVisible)
				{
					m_view3D.m_wallTop.yspxo(m_view3D);
					walls.Add(m_view3D.m_wallTop);
					if (m_view3D.m_wallTop.xmili)
					{
						m_view3D.m_wallTop.spccp();
					}
				}
				if (m_view3D.m_wallLeft != null && m_view3D.m_wallLeft.m_bVisible)
				{
					m_view3D.m_wallLeft.yspxo(m_view3D);
					walls.Add(m_view3D.m_wallLeft);
					if (m_view3D.m_wallLeft.xmili)
					{
						m_view3D.m_wallLeft.spccp();
					}
				}
				if (m_view3D.m_wallRight != null && m_view3D.m_wallRight.m_bVisible)
				{
					m_view3D.m_wallRight.yspxo(m_view3D);
					walls.Add(m_view3D.m_wallRight);
					if (m_view3D.m_wallRight.xmili)
					{
						m_view3D.m_wallRight.spccp();
					}
				}
				m_view3D.xmily = cslza(walls, m_view3D.m_fSeriesBoundingBoxClosestDistanceSq);
				m_view3D.ynejd = false;
			}
			m_rd.SetRenderState(RenderState.Lighting, true);
			cslym(false);
			if (rdxqb)
			{
				// The six planes enclose a box centred on the origin, with half the view's width,
				// height and depth. Plane (-1,0,0,d) keeps points with x ≤ d, so a width of 200
				// clips x outside -100 to 100.
				m_rd.SetClipPlane(0, new SharpDX.Mathematics.Interop.RawVector4(-1f, 0f, 0f, (float)(m_view3D.m_dimensions.m_dWidth / 2.0)));
				m_rd.SetClipPlane(1, new SharpDX.Mathematics.Interop.RawVector4(1f, 0f, 0f, (float)(m_view3D.m_dimensions.m_dWidth / 2.0)));
				m_rd.SetClipPlane(2, new SharpDX.Mathematics.Interop.RawVector4(0f, 0f, -1f, (float)(m_view3D.m_dimensions.m_dDepth / 2.0)));
				m_rd.SetClipPlane(3, new SharpDX.Mathematics.Interop.RawVector4(0f, 0f, 1f, (float)(m_view3D.m_dimensions.m_dDepth / 2.0)));
				m_rd.SetClipPlane(4, new SharpDX.Mathematics.Interop.RawVector4(0f, -1f, 0f, (float)(m_view3D.m_dimensions.m_dHeight / 2.0)));
				m_rd.SetClipPlane(5, new SharpDX.Mathematics.Interop.RawVector4(0f, 1f, 0f, (float)(m_view3D.m_dimensions.m_dHeight / 2.0)));
				// 0x3F sets the six lowest bits and enables clip planes 0 to 5 together.
				int value = 0x3F;
				m_rd.SetRenderState(RenderState.ClipPlaneEnable, value);
			}
			else
			{
				m_rd.SetRenderState(RenderState.ClipPlaneEnable, 0);
			}
			List<BatchTextDrawItem> mBatchTextDrawItemsUser = null;
			m_rd.SetRenderState(RenderState.Lighting, true);
			// Every step gated on _featureNumbers[10] is skipped when that entry is 0 or less. In
			// that case mBatchTextDrawItemsUser stays null and rdxqe is set to null.
			if (_featureNumbers[10] > 0)
			{
				cslzp(MeshModelRenderingOrder.BeforeSeries);
				mBatchTextDrawItemsUser = new List<BatchTextDrawItem>();
				// cslzp runs with BeforeSeries before cslzh and with AfterSeries after it. cslzh's
				// out list replaces the one just created.
				cslzh(out mBatchTextDrawItemsUser, maxPaletteSteps, diffusedLightCount, pointLightCount);
				cslzp(MeshModelRenderingOrder.AfterSeries);
				m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
			}
			// After those draws, a loaded effect gets white light, an opaque black material and
			// white ambient light.
			if (m_rd.CurrentEffectLoaded())
			{
				m_rd.CurrentEffectSetValue("g_colorLight", new SharpDX.Mathematics.Interop.RawColor4(1f, 1f, 1f, 1f));
				m_rd.CurrentEffectSetValue("g_colorMaterial", new SharpDX.Mathematics.Interop.RawColor4(0f, 0f, 0f, 1f));
				m_rd.CurrentEffectSetValue("g_UserDefinedAmbientLightColor", new SharpDX.Mathematics.Interop.RawColor4(1f, 1f, 1f, 1f));
				m_rd.CurrentEffectCommitChanges();
			}
			// Viewport, clip rectangle, krkfa and the view-projection matrix are applied again
			// before the next group of calls.
			m_rd.SetViewPort(dimensions);
			m_rd.SetClipRect(dimensions);
			m_view3D.krkfa();
			m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.xmijn);
			if (_featureNumbers[10] > 0)
			{
				m_rd.SetRenderState(RenderState.Lighting, true);
				cslyb();
				cslyd();
			}
			// The axis clip planes are switched off before cslym(true) and the later steps, so
			// those draws are not clipped to the axis box.
			if (rdxqb)
			{
				m_rd.SetRenderState(RenderState.ClipPlaneEnable, 0);
			}
			m_rd.SetRenderState(RenderState.Lighting, true);
			cslym(true);
			if (_featureNumbers[10] > 0)
			{
				cslxz();
			}
			// The arrows are drawn without depth testing, in the rectangle returned at the earlier
			// SetViewPort and with no clip rectangle.
			m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.DontUseZBuffer);
			m_rd.SetViewPort(rectangleRD);
			m_rd.SetClipRect(RectangleRD.Empty);
			if (m_view3D.m_orientationArrowsOptions.m_bArrowVisible)
			{
				cslxy();
			}
			// The 3D viewport and counterclockwise culling are restored before cslzc, which runs
			// only when _featureNumbers[17] is greater than 0.
			m_rd.SetViewPort(dimensions);
			m_rd.SetClipRect(dimensions);
			m_view3D.krkfa();
			m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
			if (_featureNumbers[17] > 0)
			{
				cslzc();
			}
			m_rd.SetViewPort(rectangleRD);
			// Results are kept in fields for later use. rdxqe and rdxqf are the lists cleared at
			// the start of the next call.
			rdxqc = dimensions;
			rdxqd = rectangleRD;
			rdxqe = mBatchTextDrawItemsUser;
			rdxqf = arrayList;
			rdxqg = loadEffectIds;
			m_rd.InitializeXYDraw();
			if (!rdxka)
			{
				cslxw();
			}
			// The data cursor runs only when the device is valid and rdxpv is set. Its point is
			// rdxmb converted to float.
			if (m_rd != null && m_rd.IsValidDevice() && m_view3D != null && rdxpv)
			{
				PointFloat pointF = new PointFloat((float)rdxmb.X, (float)rdxmb.Y);
				m_view3D.m_dataCursor.ewmdx(0, diffusedLightCount, pointLightCount);
				cslxr(m_view3D.m_dataCursor, pointF, false);
			}
			m_view3D.krkfa();
			m_view3D.hvgec();
		}
		#endregion
		/// <summary>
		/// While the arrows are drawn, the projection is set to xmijh and the camera's xmijn
		/// temporarily holds xmiji. The krkfj calls and drawing in between run under that matrix,
		/// and both are restored at the end. The screen anchor is arrowLength + 10 pixels from the
		/// left margin and from rdxkb minus the bottom margin.
		/// </summary>
		private void cslxy()
		{
			m_rd.SetTransform(TransformState.View, m_view3D.m_camera.xmijd);
			Matrix previousProjection = m_view3D.m_camera.xmijg;
			m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.xmijh);
			Matrix previousViewProjection = m_view3D.m_camera.xmijn;
			m_view3D.m_camera.xmijn = m_view3D.m_camera.xmiji;
			float arrowLength = (float)m_view3D.m_orientationArrowsOptions.m_dArrowLength;
			float offset = 10f;
			Vector2 screenPosition = new Vector2(arrowLength + offset + m_view3D.m_iMarginLeft, rdxkb - arrowLength - offset - m_view3D.m_iMarginBottom);
			Vector3 origin = new Vector3(screenPosition.X, screenPosition.Y, 0f);
			Vector3 farPoint = new Vector3(screenPosition.X, screenPosition.Y, 1f);
			// Unprojecting the same screen point at depths 0 and 1 gives a ray. The arrows' origin
			// sits 100 units along that ray, so they stay at a fixed distance in front of the
			// camera.
			Vector3 nearPoint = Vector3.Unproject(origin, 0f, 0f, (float)rdxkc, (float)rdxkb, 0f, 1f, m_view3D.m_camera.xmijn);
			Vector3 direction = Vector3.Unproject(farPoint, 0f, 0f, (float)rdxkc, (float)rdxkb, 0f, 1f, m_view3D.m_camera.xmijn) - nearPoint;
			direction.Normalize();
			Vector3 arrowOrigin = nearPoint + direction * 100f;
			List<Arction.RenderingDefinitions.Light3D> list = cslyc(rdxix);
			m_rd.SetLighting(list, rdxix.m_camera.xmijf);
			csmab(false);
			m_rd.SetRenderState(RenderState.ZEnable, true);
			Vector2 xStart = rdxix.krkfj(new Vector3(arrowOrigin.X - offset / 2f, arrowOrigin.Y, arrowOrigin.Z), false);
			Vector2 xEnd = rdxix.krkfj(new Vector3(arrowOrigin.X + offset / 2f, arrowOrigin.Y, arrowOrigin.Z), false);
			Vector2 yStart = rdxix.krkfj(new Vector3(arrowOrigin.X, arrowOrigin.Y - offset / 2f, arrowOrigin.Z), false);
			Vector2 yEnd = rdxix.krkfj(new Vector3(arrowOrigin.X, arrowOrigin.Y + offset / 2f, arrowOrigin.Z), false);
			Vector2 zStart = rdxix.krkfj(new Vector3(arrowOrigin.X, arrowOrigin.Y, arrowOrigin.Z - offset / 2f), false);
			Vector2 zEnd = rdxix.krkfj(new Vector3(arrowOrigin.X, arrowOrigin.Y, arrowOrigin.Z + offset / 2f), false);
			// A 10-unit segment along each axis is projected with krkfj, and the longest projected
			// length is used as the scale. Taking the longest keeps an axis that points toward the
			// viewer from dominating the scale.
			double xLengthSq = (xEnd.X - xStart.X) * (xEnd.X - xStart.X) + (xEnd.Y - xStart.Y) * (xEnd.Y - xStart.Y);
			double yLengthSq = (yEnd.X - yStart.X) * (yEnd.X - yStart.X) + (yEnd.Y - yStart.Y) * (yEnd.Y - yStart.Y);
			double zLengthSq = (zEnd.X - zStart.X) * (zEnd.X - zStart.X) + (zEnd.Y - zStart.Y) * (zEnd.Y - zStart.Y);
			double projectedLength;
			if (xLengthSq > yLengthSq)
			{
				if (xLengthSq > zLengthSq)
				{
					projectedLength = Math.Sqrt(xLengthSq);
				}
				else
				{
					projectedLength = Math.Sqrt(zLengthSq);
				}
			}
			else if (yLengthSq > zLengthSq)
			{
				projectedLength = Math.Sqrt(yLengthSq);
			}
			else
			{
				projectedLength = Math.Sqrt(zLengthSq);
			}
			// World length = arrowLength × 10 / projected length. For example, arrowLength 50 with
			// a 20-pixel projection of 10 units gives 25 world units, so the longest arrow appears
			// about 50 pixels long. Line width is scaled the same way.
			float worldArrowLength = arrowLength * offset / (float)projectedLength;
			float lineThickness = (float)m_view3D.m_orientationArrowsOptions.m_dArrowWidth * offset / (float)projectedLength;
			Vector3[] xLine = new Vector3[2];
			xLine[0] = arrowOrigin;
			xLine[1] = arrowOrigin + new Vector3(worldArrowLength, 0f, 0f);
			Vector3[] yLine = new Vector3[2];
			yLine[0] = arrowOrigin;
			yLine[1] = arrowOrigin + new Vector3(0f, worldArrowLength, 0f);
			Vector3[] zLine = new Vector3[2];
			zLine[0] = arrowOrigin;
			zLine[1] = arrowOrigin + new Vector3(0f, 0f, worldArrowLength);
			DrawData xLineData = m_rd.MakeLineDrawData3D(xLine, true, lineThickness, LineOptimization.Fast, LinePattern.Solid, 1, LineAntialias.None, m_view3D.m_orientationArrowsOptions.xmill, LineJointMitering.Miter);
			DrawData yLineData = m_rd.MakeLineDrawData3D(yLine, true, lineThickness, LineOptimization.Fast, LinePattern.Solid, 1, LineAntialias.None, m_view3D.m_orientationArrowsOptions.xmilm, LineJointMitering.Miter);
			DrawData zLineData = m_rd.MakeLineDrawData3D(zLine, true, lineThickness, LineOptimization.Fast, LinePattern.Solid, 1, LineAntialias.None, m_view3D.m_orientationArrowsOptions.xmiln, LineJointMitering.Miter);
			// The Y cone is used unrotated. Rotating by -π/2 about Z turns it toward +X, and +π/2
			// about X turns it toward +Z. Each cone is then translated to its line's end, with
			// radius three times the line width and height one fifth of the arrow length.
			Matrix world = Matrix.RotationZ(-1.57079637f) * Matrix.Translation(xLine[1]);
			DrawData xConeData = m_rd.MakeConeDrawData3D(lineThickness * 3f, worldArrowLength / 5f, 20, world, m_view3D.m_orientationArrowsOptions.xmill);
			world = Matrix.Translation(yLine[1]);
			DrawData yConeData = m_rd.MakeConeDrawData3D(lineThickness * 3f, worldArrowLength / 5f, 20, world, m_view3D.m_orientationArrowsOptions.xmilm);
			world = Matrix.RotationX(1.57079637f) * Matrix.Translation(zLine[1]);
			DrawData zConeData = m_rd.MakeConeDrawData3D(lineThickness * 3f, worldArrowLength / 5f, 20, world, m_view3D.m_orientationArrowsOptions.xmiln);
			m_rd.DrawWith3DDrawData(xLineData);
			m_rd.DrawWith3DDrawData(yLineData);
			m_rd.DrawWith3DDrawData(zLineData);
			m_rd.DrawWith3DDrawData(xConeData);
			m_rd.DrawWith3DDrawData(yConeData);
			m_rd.DrawWith3DDrawData(zConeData);
			// The six draw-data objects are rebuilt each call and disposed right after drawing.
			DrawData.DisposeAndNull(ref xLineData);
			DrawData.DisposeAndNull(ref yLineData);
			DrawData.DisposeAndNull(ref zLineData);
			DrawData.DisposeAndNull(ref xConeData);
			DrawData.DisposeAndNull(ref yConeData);
			DrawData.DisposeAndNull(ref zConeData);
			m_rd.DisableLights();
			m_rd.SetTransform(TransformState.Projection, previousProjection);
			m_view3D.m_camera.xmijn = previousViewProjection;
			m_rd.SetRenderState(RenderState.ZEnable, false);
		}

		private void cslxz()
		{
			// Nothing is drawn when the view is null, the zoom box style is None, or xmimi is
			// null.
			if (m_view3D == null || m_view3D.xmimk == ZoomBoxStyle.None)
				return;
			if (m_view3D.xmimi != null)
			{
				List<Arction.RenderingDefinitions.Light3D> list = cslyc(m_view3D);
				m_rd.SetLighting(list, m_view3D.m_camera.xmijf);
				m_rd.SetTransform(TransformState.View, m_view3D.m_camera.xmijd);
				m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.xmijg);
				m_rd.SetTransform(TransformState.World, Matrix.Identity);
				m_rd.SetRenderState(RenderState.SpecularEnable, true);
				// Culling is off so both faces of the box are drawn. xmimi is drawn only when the
				// fill colour's alpha is above 0, while xmimj is always drawn.
				m_rd.SetRenderState(RenderState.CullMode, Cull.None);
				var material = new Arction.RenderingEngine.RenderingEngineBase.Material();
				material.m_diffuseColor = m_view3D.m_zoomPanOptions.xmioc;
				m_rd.SetMaterial(material);
				if (0 < m_view3D.m_zoomPanOptions.xmioc.A)
				{
					m_rd.DrawWith3DDrawData(m_view3D.xmimi);
				}
				m_rd.DrawWith3DDrawData(m_view3D.xmimj);
				m_rd.SetRenderState(RenderState.SpecularEnable, false);
				// Afterwards specular is off, ambient is black, the material is xminj, lights are
				// disabled and counterclockwise culling is back on.
				m_rd.SetRenderState(RenderState.Ambient, Arction.RenderingDefinitions.ColorRD.Black.ToArgb());
				m_rd.SetMaterial(m_view3D.xminj);
				m_rd.DisableLights();
				m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
			}
		}
		private void cslya(Arction.RenderingDefinitions.ColorRD ircff, Vector3 ircfg)
		{
			// The line runs from the origin to ircfg scaled by half the view width. With a width
			// of 200 and ircfg (1,0,0), it runs from (0,0,0) to (100,0,0). The points array holds
			// this segment three times.
			float value = (float)((double)m_view3D.m_dimensions.m_dWidth / 2.0);
			Vector3[] points = new Vector3[]
			{
				default(Vector3),
				ircfg * value,
				default(Vector3),
				ircfg * value,
				default(Vector3),
				ircfg * value
			};
			// The draw data is made, drawn with DrawWithDrawData and disposed within the same
			// call.
			DrawData drawData = m_rd.MakeLineDrawData3D(points, true, 1f, LineOptimization.Normal, LinePattern.Solid, 1, LineAntialias.None, ircff, LineJointMitering.Miter);
			m_rd.DrawWithDrawData(drawData);
			DrawData.Dispose(drawData);
		}
	}
}
