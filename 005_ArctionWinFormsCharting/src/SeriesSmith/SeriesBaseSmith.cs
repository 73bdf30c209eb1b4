/*
 * Smith-chart series that stores complex points (real and imaginary parts) and turns them into
 * line and symbol draw data through the Smith axis. Points arrive through the Points setter,
 * AddPoints or Clear under the shared data lock. The post-calculation rebuild converts every point
 * to screen coordinates, keeps them in m_PreCalculatedPF and builds the render objects.
 * GetNearestDataPoint later searches that cached screen array, so cursor tracking reflects the
 * last rebuild rather than the current buffer. Attaching to a parent must go through a ViewSmith,
 * which supplies the axis.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Views.ViewSmith;
using Arction.WinForms.Charting.Views.ViewRound;
using Arction.WinForms.Charting.SeriesRound;
using Arction.WinForms.Charting.DataCursor;

namespace Arction.WinForms.Charting.SeriesSmith
{
	using Real = Double;
	using ImaginaryComponent = Double;

	/// <summary>
	/// PolarSeries base class.
	/// </summary>
	[Serializable, Description("PolarSeries base class.")]
	public abstract class SeriesBaseSmith : SeriesBaseRound, IDisposable, IDataCursor<PointDouble3D>
	{
		#region -- Construction, Destruction ------------------------------------------------------------------------------------


		/// <summary>
		/// Constructor
		/// </summary>
		protected SeriesBaseSmith() : base()
		{
		}


		/// <summary>
		/// Constructor
		/// </summary>
		protected SeriesBaseSmith(ViewSmith owner, AxisSmith axisSmith) : base(owner)
		{
			// The axis can also be taken from the parent view later in _ApplyConstraints.
			m_axisSmith = axisSmith;
		}

		#endregion -- Construction, Destruction -----------------------------------------------------------------------------------

		#region -- Internal methods ----------------------------------------------------------------------------------------------
		/// <summary>
		/// Point buffer, possibly longer than m_iPointCount after AddPoints grows it.
		/// </summary>
		internal SmithSeriesPoint[] m_aPoints = new SmithSeriesPoint[0];
		/// <summary>
		/// Screen positions from the last rebuild, one for each point then present. The cursor
		/// search reads it.
		/// </summary>
		internal Arction.RenderingDefinitions.PointFloat[] m_PreCalculatedPF = new Arction.RenderingDefinitions.PointFloat[0];
		internal override bool _ApplyConstraints(IChartNodeInt prop)
		{
			// The parent is captured before the base call, because the base can change m_Parent.
			IChartNodeInt oldParent = m_Parent;
			bool bRet = base._ApplyConstraints(prop);

			// Re-binding happens on a parent change or when no axis is known yet. Without a chart
			// the method returns false, and any change reported by the base is dropped.
			if ((oldParent != m_Parent || m_axisSmith == null))
			{
				if (m_LightningChart == null)
					return false;

				// Any parent other than a ViewSmith is rejected, and the series takes its view and
				// axis from that parent.
				if (prop != null)
				{
					ViewSmith view = m_Parent as ViewSmith;
					if (view == null)
						throw new System.ArgumentException("Only ViewSmith object can be set to the parent of this series");
					m_View = view;
					m_axisSmith = view.Axis;
				}
				bRet = true;
			}

			return bRet;
		}
		#endregion -- Internal methods -------------------------------------------------------------------------------------------

		#region -- SetDrataData, UpdateDataVisualization_PostCalculation ---------------------------------------------------------
		internal override void UpdateDataVisualization_PostCalculation(Double dTime = 0.0)
		{

			// Nothing is rebuilt until the axis and all styles exist, and the update flag stays
			// set in that case.
			if (m_axisSmith == null || m_lineStyle == null || m_pointStyle == null || m_title == null)
				return;

			float antiAliasFix = 0f;
			// A highlighted line is drawn 2 px wider.
			if (IsHighlighted())
				antiAliasFix = 2;

			DrawData.DisposeAndNull(ref m_rdFillData);
			DrawData.DisposeAndNull(ref m_rdLine);
			DrawData.DisposeAndNull(ref m_rdSymbol);

			int iPointCount = m_iPointCount;
			#region -- Recalc coords ----
			Arction.RenderingDefinitions.PointFloat[] aPointsFloat = null;

			aPointsFloat = new Arction.RenderingDefinitions.PointFloat[iPointCount];
			int i = 0;

			float pixelX = 0;
			float pixelY = 0;
	
			// The cache is reallocated only when its length differs from the point count, so
			// repeated rebuilds with a steady count reuse it.
			if (m_PreCalculatedPF == null)
				m_PreCalculatedPF = new Arction.RenderingDefinitions.PointFloat[m_iPointCount];
			else if (m_PreCalculatedPF.Length != m_iPointCount)
				m_PreCalculatedPF = new Arction.RenderingDefinitions.PointFloat[m_iPointCount];
			for (; i < m_iPointCount; i++)
			{
				SmithSeriesPoint p = m_aPoints[i];
				// Each complex point is mapped to pixels, written to the local array for drawing
				// and copied into the cache, and its pixel position is summed for the title
				// anchor.
				m_axisSmith.ValueToCoord(p.RealValue, p.ImgValue, out aPointsFloat[i].X, out aPointsFloat[i].Y, false);

				m_PreCalculatedPF[i].X = aPointsFloat[i].X;
				m_PreCalculatedPF[i].Y = aPointsFloat[i].Y;
				pixelX += aPointsFloat[i].X;
				pixelY += aPointsFloat[i].Y;
			}
			// The reference point is the average screen position of the points.
			if(m_title.m_bVisible == true && m_iPointCount > 0)
				m_textReference = new PointFloat(pixelX/m_iPointCount, pixelY/m_iPointCount);

			#endregion -- Recalc coords ------


			// Generate Line Data.
			if (m_bLineVisible)
				m_rdLine = m_LightningChart.m_rd.MakeLineDrawData(aPointsFloat, false, (float)m_lineStyle.m_dWidth + antiAliasFix,
					m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, m_lineStyle.m_enumAntiAliasing,
					m_lineStyle.m_color1.ToArgb(), m_lineStyle.m_color1Glow, true, false);

			// Symbols are built only when points are visible, so with points hidden the m_rdSymbol
			// slot disposed above stays null.
			if (m_bPointsVisible)
			{
				//Bugfix: should load texture here in case texture data when icon texture property set after series added to chart.
				if (m_pointStyle.m_enumShape == Shape.Bitmap)
				{
					// A bitmap shape gets a texture when it has none (negative id) or when the
					// renderer has disposed the texture it had.
					if (m_pointStyle.m_iTextureID < 0 || m_LightningChart.m_rd.IsTextureDisposed(m_pointStyle.m_iTextureID))
						m_pointStyle.m_iTextureID = m_LightningChart.m_rd.CreateTexture(m_pointStyle.BitmapWithHatch, m_pointStyle.m_iBitmapAlphaLevel);
				}

				// Highlighted symbols are 2 px larger in each direction, with colors blended 50
				// toward the blink colors or the default highlight gradient. Blink mode also
				// advances the chart's highlight stage on each rebuild.
				if (IsHighlighted())
				{
					ColorRD gFrom;
					if (m_mouseHighlight == Arction.WinForms.Charting.Highlight.Blink)
					{
						m_LightningChart.m_iHighlightStage++;
						gFrom = m_LightningChart.m_gridHighlightBlinkColors;
					}
                    else
                        gFrom = DefaultColors.SimpleHighlightGradient.ConvertToColorRD();


                    Shape shape = m_pointStyle.m_enumShape;
					float dWidth = (float)(m_pointStyle.m_dWidth + 2.0);
					float dHeight = (float)(m_pointStyle.m_dHeight + 2.0);

					PointShapeData data = new PointShapeData(shape, dWidth, dHeight,
						(m_pointStyle.m_color1.CalculateGradient(gFrom, 50)).ToArgb(),
						(m_pointStyle.m_color2.CalculateGradient(gFrom, 50)).ToArgb(),
						(m_pointStyle.m_colorBackLightStart.CalculateGradient(gFrom, 50)).ToArgb(),
						m_pointStyle.m_color3.ToArgb(),
						(float)m_pointStyle.m_dBorderWidth,
						(float)m_pointStyle.m_dAngle,
						(float)m_pointStyle.m_dBodyThickness);

					data.gradientFillPoint = m_pointStyle.m_enumGradientFill;
					data.gradientDirection = m_pointStyle.m_enumLinearGradientDirection;
					data.textureID = m_pointStyle.m_iTextureID;

					data.colorBitmapTint = (m_pointStyle.m_colorFlat.CalculateGradient(gFrom, 50)).ToArgb();

					m_LightningChart.m_rd.MakeShapeListDrawData(ref m_rdSymbol, aPointsFloat,
						data,// This is used only when pointcolors is null, meaning all points have same color.
						!m_bUserInteraction, false, null, 0);
				}
				else
				{
					m_LightningChart.m_rd.MakeShapeListDrawData(ref m_rdSymbol, aPointsFloat,
						m_pointStyle.GetDataClone(),// This is used only when pointcolors is null, meaning all points have same color.
						!m_bUserInteraction, false, null, 0);
				}
			}

			// Cleared only after a full rebuild, so the early return above leaves the series
			// pending.
			m_shouldUpdateVisualization = false;
		}
		#endregion ------------------------------------------------------------------------------------------------------------

		#region -- implemented virtual methods ----------------------------------------------------------------------------------

		#region -- Unsupported operations ---------------------------------------------------------------------------------------
		public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax)
		{
			throw new NotSupportedException();
		}
		#endregion -- Unsupported operations ---------------------------------------------------------------------------------------


		#region -- IDataCursor overrides ----------------------------------------------------------------
		/// <summary>
		/// Solves the nearest data point of the series to the given screen coordinates.
		/// </summary>
		/// <param name="xCoordinate">X position in screen coordinates.</param>
		/// <param name="yCoordinate">Y position in screen coordinates.</param>
		/// <param name="nearestRealComponent">Real component of the nearest data point.</param>
		/// <param name="nearestImaginaryComponent">Imaginary component of the nearest data point.</param>
		public bool SolverNearestDataPointByCoord(double xCoordinate, double yCoordinate, out double nearestRealComponent, out double nearestImaginaryComponent)
		{
            // Without an axis or its view there is no search, and both outputs are NaN.
            Arction.WinForms.Charting.Axes.AxisSmith myAxisCircular = m_axisSmith;

			ViewRoundBase myViewCircular = (myAxisCircular != null) ? myAxisCircular.m_ViewBase : null;

			if (myViewCircular != null)
			{
                System.Double dSqrDist;

                myViewCircular._DataCursor_GetNearestDataPoints(
				new Arction.RenderingDefinitions.PointFloat((Single)xCoordinate, (Single)yCoordinate),
				this,
				out dSqrDist, out nearestRealComponent, out nearestImaginaryComponent);

				// A NaN squared distance from the view means no point was found.
				return !System.Double.IsNaN(dSqrDist);
			}
			else
			{
				nearestRealComponent = double.NaN;
				nearestImaginaryComponent = double.NaN;
				return false;
			}
		}
		public PointDouble3D GetNearestDataPoint(Arction.RenderingDefinitions.PointFloat pos, Arction.WinForms.Charting.DataCursor.DataCursor cursor, out Arction.RenderingDefinitions.PointFloat screenCoordinates, out Single distance)
		{
			// Default result is a NaN triple with NaN screen coordinates and zero distance.
			screenCoordinates = new Arction.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
			distance = 0f;
			double XCoordOld = -1;

			if (!m_bEnableCursorTracking || !m_bVisible)
				return new PointDouble3D(float.NaN, float.NaN, float.NaN);
			PointDouble3D ptRawValue = new PointDouble3D(float.NaN, float.NaN, float.NaN);
			SmithSeriesPoint[] aPoints = m_aPoints;
			// Taking the minimum keeps indexes inside the cache when points were added after the
			// last rebuild.
			int trackedCount = Math.Min(m_iPointCount, m_PreCalculatedPF.Length);
			ptRawValue = new PointDouble3D(float.NaN, float.NaN, float.NaN);

			bool bSnapped = false;
			float minSqrDistance = float.MaxValue;

			if (m_bPointsVisible)
			{
				// In snap mode the view's nearest-point search decides, and its result is returned
				// at once with the screen position of that point.
				if (m_LightningChart.m_viewSmith.m_dataCursor.m_bSnapToNearestDataPoint)
				{
					Real nearestRealComponent;
					ImaginaryComponent nearestImaginaryComponent;

					bool bResult = SolverNearestDataPointByCoord(pos.X, pos.Y, out nearestRealComponent, out nearestImaginaryComponent);

					if (bResult)
					{
						PointFloat retCoords = this.m_axisSmith.ValueToCoord(new PointSmith(nearestRealComponent, nearestImaginaryComponent, null), false);

						screenCoordinates = new Arction.RenderingDefinitions.PointFloat(retCoords.X, retCoords.Y);
						ptRawValue = new PointDouble3D(nearestRealComponent, nearestImaginaryComponent, float.NaN);

						return ptRawValue;
					}
				}
				else
				{
					// Without snapping, a point is hit when the cursor lies inside its shape box:
					// half the size plus half the border, plus 2 px when highlighting is on. For a
					// 10 px point with a 1 px border, the box spans ±5.5 px around the node.
					int iSnapping = 0;
					if (m_mouseHighlight != Highlight.None)
						iSnapping = 2;

					for (int iPointIdx = 0; iPointIdx < trackedCount; iPointIdx++)				
					{
						Arction.RenderingDefinitions.PointFloat node = m_PreCalculatedPF[iPointIdx];

						if (((int)node.X - (m_pointStyle.m_dWidth / 2 + m_pointStyle.m_dBorderWidth / 2 + iSnapping)) < pos.X &&
							((int)node.X + (m_pointStyle.m_dWidth / 2 + m_pointStyle.m_dBorderWidth / 2 + iSnapping)) > pos.X &&
							((int)node.Y - (m_pointStyle.m_dHeight / 2 + m_pointStyle.m_dBorderWidth / 2 + iSnapping)) < pos.Y &&
							((int)node.Y + (m_pointStyle.Height / 2 + m_pointStyle.m_dBorderWidth / 2 + iSnapping)) > pos.Y)
						{

							// The cursor position itself is recorded, so the distance is 0 and a
							// later line search cannot replace it. The last matching point in the
							// loop wins.
							screenCoordinates = new Arction.RenderingDefinitions.PointFloat(pos.X, pos.Y);
							ptRawValue = new PointDouble3D(aPoints[iPointIdx].m_Img, aPoints[iPointIdx].m_Real, float.NaN);
							minSqrDistance = MathRoutines.DistanceBetweenTwoPoints(pos, screenCoordinates);
							XCoordOld = iPointIdx;
							bSnapped = true;
						}
					}
				}
			}

			if (m_bLineVisible)
			{
				if (m_LightningChart.m_viewSmith.m_dataCursor.m_bSnapToNearestDataPoint)
				{
					// Snap mode with only a line visible picks the nearest vertex by straight
					// distance across all consecutive pairs.
					for (int i = 0; i < trackedCount - 1; i++)
					{
						Arction.RenderingDefinitions.PointFloat v1 = m_PreCalculatedPF[i];
						Arction.RenderingDefinitions.PointFloat v2 = m_PreCalculatedPF[i + 1];

						// We want always snap to lower value even samepoints positions.
						float d1 = MathRoutines.DistanceBetweenTwoPoints(v1, pos);
						float d2 = MathRoutines.DistanceBetweenTwoPoints(v2, pos);
						if (d1 <= minSqrDistance)
						{
							minSqrDistance = d1;
							screenCoordinates = v1;
							XCoordOld = i;
						}
						if (d2 < minSqrDistance)
						{
							minSqrDistance = d2;
							screenCoordinates = v2;
							XCoordOld = i + 1;
						}
					}
				}
				else
				{
					// Without snapping, the line is searched only if no point box was hit.
					if (bSnapped == false)
					{
						for (int i = 0; i < trackedCount - 1; i++)
						{
							Arction.RenderingDefinitions.PointFloat v1 = m_PreCalculatedPF[i];
							Arction.RenderingDefinitions.PointFloat v2 = m_PreCalculatedPF[i + 1];
							Arction.RenderingDefinitions.PointFloat v3;
							float ratio;
							float dist;
							// Computing if the pos is in between the index pairs
							dist = MathRoutines.DistancePointToLineSegment(v1, v2, pos, out v3, out ratio);
							// if close to line, we assign results here.
							// there is no need to calculate for distance to separate points as marker
							// is not in between this pair
							if (!float.IsNaN(dist) && dist < minSqrDistance)
							{
								if (dist < minSqrDistance)
								{
									minSqrDistance = dist;
									screenCoordinates = new Arction.RenderingDefinitions.PointFloat(v3.X, v3.Y);
								}
							}
							else
							{
								float d1 = MathRoutines.DistanceBetweenTwoPoints(v1, pos);
								float d2 = MathRoutines.DistanceBetweenTwoPoints(v2, pos);

								if (d1 <= minSqrDistance)
								{
									minSqrDistance = d1;
									screenCoordinates = v1;
									XCoordOld = i;
								}
								if (d2 < minSqrDistance)
								{
									minSqrDistance = d2;
									screenCoordinates = v2;
									XCoordOld = i + 1;
								}
							}
						}
					}
				}
			}

			// A candidate was found, so its screen position is turned back into Smith values. The
			// third component carries the matched index, or -1 when none was set.
			if (minSqrDistance < float.MaxValue)
			{
				PointSmith rawValues = m_axisSmith.CoordToValue(screenCoordinates.ConvertToPointFloat(), false);
                PointDouble3D Result = new PointDouble3D(rawValues.m_Img, rawValues.m_Real, XCoordOld);
				ptRawValue = Result;
			}
			return ptRawValue;
		}

		#endregion -- IDataCursor overrides ----------------------------------------------------------------


		#endregion -- implemented virtual methods --------------------------------------------------------------------------------

		#region -- [PROPERTY] Points  [and all possible variations for data giving] ----------------------------------------------

        /// <summary>
        /// Series points.
        /// </summary>
        [Description("Series points.")]
		public SmithSeriesPoint[] Points
		{
			get
			{
				return m_aPoints;
			}
			set
			{
				// The count follows the new array's length, so the whole array counts as data.
				lock (m_lockDataPoints)
				{
					m_aPoints = value;
					m_iPointCount = m_aPoints.Length;
				}

				_ChartPropertyChanged(this, this, 32u, "");
			}
		}
		/// <summary>
		/// Points can be fed with this function as in chunks.
		/// </summary>
		public int AddPoints(SmithSeriesPoint[] points, bool invalidateChart)
		{
			lock (m_lockDataPoints)
			{
				m_shouldUpdateVisualization = true;

				// The buffer grows to 1.5 times the needed size. With 100 stored points, a
				// length-100 buffer and 20 new points, it becomes 6×120/4 = 180.
				if (m_iPointCount + points.Length > m_aPoints.Length)
				{
					int iNewBufferSize = 6 * (m_iPointCount + points.Length) / 4;

					SmithSeriesPoint[] temp = null;
					try
					{
						//try to allocate
						temp = new SmithSeriesPoint[iNewBufferSize];
					}
					catch (System.OutOfMemoryException)
					{
						//if failed, try to free some memory and allocate again. If failed again - use recoverable error
						System.GC.Collect();
						try
						{
							//try to allocate
							temp = new SmithSeriesPoint[iNewBufferSize];
						}
						catch (System.OutOfMemoryException om)
						{
							//use recoverable error that application can handle safely
							if (ExtensionsClass.CalcIsInActiveMode(m_LightningChart, false))
							{
								m_LightningChart._DispatchMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Out of memory", om.StackTrace, false, om);
							}
							// A second failure leaves the buffer and count unchanged and returns
							// the old count. A recoverable error is dispatched only when the chart
							// is in active mode.
							return m_iPointCount;
						}
					}

					System.Array.Copy(m_aPoints, temp, m_iPointCount);
					m_aPoints = temp;
				}

				// New points are appended after the valid entries, not at the end of the buffer.
				System.Array.Copy(points, 0, m_aPoints, m_iPointCount, points.Length);
				m_iPointCount += points.Length;
			} //End lock

			// The data is always flagged for a rebuild, but the chart is notified only on request,
			// so callers can add several chunks and then notify once.
			if (invalidateChart)
				_ChartPropertyChanged(this, this, 0u, "");

			return m_iPointCount;
		}

        /// <summary>
        /// Clears all point data.
        /// </summary>
        public virtual void Clear()
		{
			lock (m_lockDataPoints)
			{
				// An empty array replaces the buffer, so the earlier point array is no longer
				// held.
				m_aPoints = new SmithSeriesPoint[0];
				m_iPointCount = 0;
			}
			_ChartPropertyChanged(this, this, 32u, "");
		}
		#endregion -- [PROPERTY] Points  [and all possible variations for data giving] ----------------------------------------
	}
}
