/*
 * Builds renderer draw data for rectangular grids of lines and dots, and picks colors for series
 * wireframes, series titles and legend box backgrounds. Each grid builder walks the rectangle in
 * steps of stepX and stepY and asks m_rd to make one line or point draw item. Colors come from a
 * line style, from a blend between two adjacent palette steps, or from bands across
 * ColorSpectrumArray. CreateWaterfallWireframe copies the caller's line style, then passes it to
 * CreateWireframe or CreateSpectrumGridByY, and disposes the copy afterwards.
 * DrawLegendBoxBackground applies the highlight colors for one draw, restores them, and then clips
 * to the box.
 */
namespace Arction.WinForms.Charting
{
	using System;
	using System.ComponentModel.Design;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Collections.Generic;
	using System.Security.Policy;
	using System.Runtime.CompilerServices;

	using Arction.RenderingDefinitions;
	using Arction.RenderingEngine;

	using Arction.WinForms.Charting.Axes;
	using Arction.WinForms.Charting.Annotations;
	using Arction.WinForms.Charting.Views;
	using Arction.WinForms.Charting.Titles;
	using Arction.WinForms.Charting.Views.ViewXY;
	using Arction.WinForms.Charting.Views.View3D;
	using Arction.WinForms.Charting.SeriesXY;
	using Arction.WinForms.Charting.Series3D;

	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt
	{
		#region Privates

		#region Methods

		/// <summary>
		/// Turns a waterfall wireframe type into grid draw data. It returns null for None, and for
		/// any value the switch doesn't list.
		/// </summary>
		private List<DrawData> CreateWaterfallWireframe(
			float x,
			float y,
			float width,
			float height,
			float stepX,
			float stepY,
			LineStyle lineStyle,
			WaterfallWireframeType wireframeType,
			List<PaletteStep> paletteSteps,
			int paletteIndex,
			Boolean gradient)
		{
			// Only the color, pattern and width are copied into a new style. CreateWireframe
			// writes the palette color into the style it is given, so working on this copy keeps
			// the caller's lineStyle unchanged.
			LineStyle style =	new LineStyle(null);
			style.qqfef =	lineStyle.qqfef;
			style.m_enumPattern =	lineStyle.m_enumPattern;
			style.m_dWidth =	lineStyle.m_dWidth;
			//
			if (wireframeType == WaterfallWireframeType.WireframePalettedByY)
			{
				// For WireframePalettedByY, the line color is the color of palette step
				// paletteIndex. That index must be inside paletteSteps here.
				style.qqfef =	paletteSteps[paletteIndex].qqfef;
			}
			//		
			List<DrawData> result =	null;
			//
			switch (wireframeType)
			{
				case WaterfallWireframeType.Wireframe:		
					result =	CreateWireframe(x, y, width, height, stepX, stepY, SurfaceWireframeType3D.Wireframe, paletteSteps, paletteIndex, style, gradient);
					break;
				case WaterfallWireframeType.WireframePalettedByY:
					result =	CreateWireframe(x, y, width, height, stepX, stepY, SurfaceWireframeType3D.WireframePalettedByY, paletteSteps, paletteIndex, style, gradient);
					break;
				case WaterfallWireframeType.WireframeSourcePointColored:
					result =	CreateSpectrumGridByY(x, y, width, height, stepX, stepY, SurfaceWireframeType3D.WireframeSourcePointColored, style);
					break;
				case WaterfallWireframeType.None:				
					break;
			}
			// The copy is disposed only after the draw data has been built from its values.
			style.Dispose();
			return result;
		}

		


		/// <summary>
		/// Draws vertical lines at each stepX from x up to, but not including, x + width, plus
		/// horizontal segment rows. Each line's color is blended across ColorSpectrumArray by its X
		/// position, so the colors run band by band from left to right.
		/// </summary>
		private List<DrawData> CreateSpectrumGridByX(
			float x, 
			float y,
			float width, 
			float height, 
			float stepX, 
			float stepY, 
			SurfaceWireframeType3D wireframeType, 
			LineStyle lineStyle)
		{
			List<DrawData>	temp	= new List<DrawData>();

			ColorRD colorFrom =	ColorRD.Red;
			ColorRD colorTo =	ColorRD.Violet;

			PointFloat[] points =	new PointFloat[2];
			
			// The grid grows toward smaller Y, from y - 1 up to y - 1 - height.
			y =	y - 1;

			int colorCount =	ColorSpectrumArray.Length;
			// Divides the width into colorCount - 1 bands, one for each pair of neighbouring
			// colors. For example, 7 colors over a width of 600 give bands 100 wide.
			float bandWidth =	width / (colorCount - 1);
			float bandStart =	x;
			int bandIndex =	0;
			double percent;

			for (float posX = x; posX < x + width; posX += stepX)
			{
				// Moves ahead at most one band per step, and only once posX has passed the band's
				// end. At the exact band end, the blend stays in the old band at 100 percent.
				if (bandStart + bandWidth < posX)
				{
					bandStart +=	bandWidth;
					bandIndex++;				
				}
				// Gives the position inside the current band as 0 to 100. For example, posX = x +
				// 150 with bands 100 wide is in band 1 at 50 percent, halfway from color 1 to
				// color 2.
				percent =	(double)((posX - bandStart) / bandWidth) * 100f;

				colorFrom =	ColorSpectrumArray[bandIndex];
				colorTo =	ColorSpectrumArray[bandIndex + 1];

				points[0] =	new PointFloat(posX, y);
				points[1] =	new PointFloat(posX, y - height);
				temp.Add(m_rd.MakeLineDrawData(
					points,
					true,
					(float)lineStyle.m_dWidth,
					lineStyle.m_enumPattern,
					lineStyle.m_iPatternScale,
					lineStyle.m_enumAntiAliasing,
					colorFrom.CalculateGradient(colorTo, percent).ToArgb(),
					lineStyle.qqfeq,
					true,
					false));
			}

			float posY =	y;
			// Reuses y as the top edge and steps posY from the bottom edge up. Rows are drawn only
			// while posY is strictly below the top, so no row is drawn on the top edge itself.
			for (y = y - height; y < posY; posY -= stepY )
			{
				bandStart =	x;
				bandIndex =	0;
				for (float posX = x; posX < x + width; posX += stepX)
				{
					// Pulls the last segment back so that it ends exactly at x + width instead of
					// running past it. After this segment, posX reaches x + width and the loop
					// ends.
					if (x + width < posX + stepX)
					{
						posX =	x + width - stepX;
					}
					if (bandStart + bandWidth < posX)
					{
						bandStart +=	bandWidth;
						bandIndex++;				
					}
					percent =	(double)((posX - bandStart) / bandWidth) * 100f;

					colorFrom =	ColorSpectrumArray[bandIndex];
					colorTo =	ColorSpectrumArray[bandIndex + 1];

					points[0] =	new PointFloat(posX, posY);
					points[1] =	new PointFloat(posX + stepX, posY);

					temp.Add(m_rd.MakeLineDrawData(
						points,
						true,
						(float)lineStyle.m_dWidth,
						lineStyle.m_enumPattern,
						lineStyle.m_iPatternScale,
						lineStyle.m_enumAntiAliasing,
						colorFrom.CalculateGradient(colorTo, percent).ToArgb(),
						lineStyle.qqfeq,
						true,
						false));
				}
			}
			return temp;
		}

		/// <summary>
		/// Draws full-width horizontal lines at each stepY, plus vertical lines made of one segment
		/// per cell. Every line's color is blended across ColorSpectrumArray by its Y position, so
		/// each horizontal line is one color and the vertical segments change color row by row.
		/// </summary>
		private List<DrawData> CreateSpectrumGridByY(
			float x, 
			float y,
			float width, 
			float height, 
			float stepX, 
			float stepY, 
			SurfaceWireframeType3D wireframeType, 
			LineStyle lineStyle)
		{
			List<DrawData>	temp	= new List<DrawData>();

			ColorRD colorFrom =	ColorRD.Red;
			ColorRD colorTo =	ColorRD.Violet;

			PointFloat[] points =	new PointFloat[2];
			
			int colorCount =	ColorSpectrumArray.Length;
			// Needs at least two entries in ColorSpectrumArray, because each band blends entry
			// bandIndex into entry bandIndex + 1.
			float bandHeight =	height / (colorCount - 1);
			float bandStart =	y;
			int bandIndex =	0;
			double percent;

			for (float posY = y; posY < y + height; posY += stepY)
			{
				// A band is entered only when its start is already below posY. Since posY stays
				// under y + height, bandIndex stays below colorCount - 1, and bandIndex + 1 is a
				// valid entry.
				if (bandStart + bandHeight < posY)
				{
					bandStart +=	bandHeight;
					bandIndex++;				
				}
				percent =	(double)((posY - bandStart) / bandHeight) * 100f;

				colorFrom =	ColorSpectrumArray[bandIndex];
				colorTo =	ColorSpectrumArray[bandIndex + 1];

				points[0] =	new PointFloat(x, posY);
				points[1] =	new PointFloat(x + width, posY);

				temp.Add(m_rd.MakeLineDrawData(
					points,
					true,
					(float)lineStyle.m_dWidth,
					lineStyle.m_enumPattern,
					lineStyle.m_iPatternScale,
					lineStyle.m_enumAntiAliasing,
					colorFrom.CalculateGradient(colorTo, percent).ToArgb(),
					lineStyle.qqfeq,
					true,
					false));
			}
			for (float posX = x; posX < x + width; posX += stepX)
			{
				bandStart =	y;
				bandIndex =	0;
				for (float posY = y; posY < y + height; posY += stepY)
				{
					// Clamps the last segment of each column to end at y + height. For example,
					// with height 100 and stepY 30, the segments start at 0, 30, 60 and then 70,
					// instead of 90.
					if (y + height < posY + stepY)
					{
						posY =	y + height - stepY;
					}
					if (bandStart + bandHeight < posY)
					{
						bandStart +=	bandHeight;
						bandIndex++;				
					}
					percent =	(double)((posY - bandStart) / bandHeight) * 100f;

					colorFrom =	ColorSpectrumArray[bandIndex];
					colorTo =	ColorSpectrumArray[bandIndex + 1];

					points[0] =	new PointFloat(posX, posY);
					points[1] =	new PointFloat(posX, posY + stepY);

					temp.Add(m_rd.MakeLineDrawData(
						points,
						true,
						(float)lineStyle.m_dWidth,
						lineStyle.m_enumPattern,
						lineStyle.m_iPatternScale,
						lineStyle.m_enumAntiAliasing,
						colorFrom.CalculateGradient(colorTo, percent).ToArgb(),
						lineStyle.qqfeq,
						true,
						false));
				}
			}
			return temp;
		}


		/// <summary>
		/// Fills one point draw item with a dot at the center of each stepX by stepY cell. The dot
		/// order depends on the flags: columnsReversed walks the columns from right to left,
		/// rowsAscending walks the rows from the top down, and otherwise the rows are walked from
		/// the bottom up.
		/// </summary>
		private List<DrawData> CreateDots(
			Boolean columnsReversed, 
			float x, 
			float y, 
			float stepX, 
			float stepY, 
			float width,
			float height,
			SurfaceWireframeType3D wireframeType, 
			ColorRD dotColor, 
			List<PaletteStep> paletteSteps, 
			int paletteIndex,
			Boolean gradient,
			Boolean rowsAscending)
		{
			List<DrawData>	temp	= new List<DrawData>();

			// The blend runs from the previous palette step to step paletteIndex. If there is no
			// previous step, both ends are the same color. If paletteIndex is past the list, a
			// fixed fallback color is used.
			ColorRD colorTo =	paletteIndex < paletteSteps.Count ? new ColorRD(paletteSteps[paletteIndex].qqfef.Color) : new ColorRD(255, 255, 0, 0);
			ColorRD colorFrom =	1 <= paletteIndex ? new ColorRD(paletteSteps[paletteIndex - 1].qqfef.Color) : colorTo;

			// The counts are an upper bound used to size the arrays. For example, width 100 with
			// stepX 25 gives 5 columns, and height 50 with stepY 25 gives 3 rows, so 15 slots.
			// Walking rows from 0 fills only 4 × 2 of them, and the remaining slots are passed as
			// allocated.
			float columnCount =	(int)(width / stepX + 1);
			float rowCount =	(int)(height / stepY + 1);
			
			int pointCount = (int)(Math.Max(1, columnCount) * Math.Max(1, rowCount)); 

			// Only the two paletted dot types can blend. Every other type uses a single color.
			switch(wireframeType)
			{
				case SurfaceWireframeType3D.DotsPalettedByY:
				case SurfaceWireframeType3D.DotsPalettedByValue:
					break;
				default:
					gradient =	false;
					break;
			}

			PointFloat[] points =	new PointFloat[pointCount];
			ColorRD[] colors =	new ColorRD[pointCount];
			ColorRD color =	colorTo;
			
			// Plain Dots use the color the caller passes in, not the palette color.
			if (wireframeType == SurfaceWireframeType3D.Dots)
			{
				color =	dotColor;
			}
			double lineIndex =	0;
			int pointIndex =	0;
						
			// Here posX starts at width and runs down to 0 inclusive, so this layout can visit one
			// column more than the other layouts.
			if (columnsReversed == true)
			{
				for (float posX = width; 0 <= posX; posX -= stepX)
				{			
					if (gradient)
					{
						// Each column moves further along the blend. With 5 columns, the
						// percentages are 0, 20, 40, 60 and 80, so the blend never quite reaches
						// colorTo.
						double percent =	(100 * lineIndex/ columnCount);
						color =	colorFrom.CalculateGradient(colorTo,percent);
						lineIndex++;
					}
					for (float posY = 0; posY < height; posY += stepY)
					{
						colors [pointIndex] =	color;
						points [pointIndex++] =	new PointFloat
							(x + posX + stepX / 2,
							y + posY + stepY / 2);
					}
				}				
			}
			else if (rowsAscending == true)
			{
				for (float posY = 0; posY < height; posY += stepY)
				{

					if (gradient)
					{
						double percent =	(100 *lineIndex / rowCount);
						color =	colorFrom.CalculateGradient(colorTo,percent);
						lineIndex++;
					}
					
					for (float posX = 0; posX < width; posX += stepX)
					{
						
						colors [pointIndex] =	color;
						points [pointIndex++] =	new PointFloat
							(x + posX + stepX / 2,
							 y + posY + stepY / 2);
					}
				}
				
			}
			else
			{
				// Starts at the bottom edge and moves up, placing each dot half a step above posY.
				// It stops once a cell's center would fall at or above y.
				for (float posY = height; posY - stepY / 2 > 0; posY -= stepY)
				{

					if (gradient)
					{
						double percent =	(100 *lineIndex / rowCount);
						color =	colorFrom.CalculateGradient(colorTo,percent);
						lineIndex++;
					}
				
					
					for (float posX = 0; posX < width; posX += stepX)
					{					
						colors [pointIndex] =	color;
						points [pointIndex++] =	new PointFloat
							(x + posX + stepX / 2,
							y + posY - stepY / 2);
					}
				}
			}
			// All dots go into one point draw item, with one color for each point.
			temp.Add(m_rd.MakePointDrawData(points, colors));
			return temp;
		}




		/// <summary>
		/// Like CreateDots, but every dot gets a spectrum color from ColorSpectrumArray. The color
		/// is banded over the height when spectrumByY is true, and over the width otherwise.
		/// </summary>
		private List<DrawData> CreateSpectrumDots(
			Boolean spectrumByY, 
			float x, 
			float y, 
			float width, 
			float height, 
			float stepX,
			float stepY)
		{
			
			List<DrawData>	temp	= new List<DrawData>();

			ColorRD colorFrom =	ColorRD.Red;
			ColorRD colorTo =	ColorRD.Violet;

			float columnCount =	(int)(width / stepX + 1);
			float rowCount =	(int)(height / stepY + 1);

			int pointCount =	(int)(Math.Max (1, columnCount) * Math.Max(1,rowCount));
			PointFloat[] points =	new PointFloat[pointCount];
			ColorRD[]colors =	new ColorRD[pointCount];
			
			int pointIndex = 0;
			int arrsize =	ColorSpectrumArray.Length;
			if (spectrumByY == true)
			{				
				// The bands restart for each column, so every column shows the same vertical
				// spectrum.
				float bandHeight =	height / (arrsize - 1);

				for (float posX = 0; posX < width; posX += stepX )
				{
					float bandStart =	0;
					int bandIndex =	0;
					// Stops half a step short of the height, so that no dot is centered past the
					// bottom edge.
					for (float posY = 0; posY < height - stepY / 2; posY += stepY)
					{		
						if (bandStart + bandHeight < posY)
						{
							bandStart +=	bandHeight;
							bandIndex++;				
						}
						double percent =	(double)((posY - bandStart) / bandHeight) * 100f;

						colorFrom =	ColorSpectrumArray[bandIndex];
						colorTo =	ColorSpectrumArray[bandIndex + 1];
			
						colors[pointIndex] =	colorFrom.CalculateGradient(colorTo, percent);
						points[pointIndex++] =	new PointFloat(x + posX + stepX / 2, y + posY + stepY / 2);
					}
				}
			}
			else
			{
				float bandWidth =	width / (arrsize - 1);
				
				// Rows are walked from the bottom up. The bands are banded along X and restart in
				// each row, so every row shows the same left-to-right spectrum.
				for (float posY = height; posY - stepY / 2 > 0; posY -= stepY)
				{

					float bandStart =	0;
					int bandIndex =	0;
					for (float posX = 0; posX < width; posX += stepX)
					{					
						if (bandStart + bandWidth < posX)
						{
							bandStart +=	bandWidth;
							bandIndex++;				
						}
						double percent =	(double)((posX - bandStart) / bandWidth) * 100f;

						colorFrom =	ColorSpectrumArray[bandIndex];
						colorTo =	ColorSpectrumArray[bandIndex + 1];
			
						colors[pointIndex] =	colorFrom.CalculateGradient(colorTo, percent);
						points[pointIndex++] =	new PointFloat(x + posX + stepX / 2, y + posY - stepY / 2);
					}
				}
			}
			temp.Add(m_rd.MakePointDrawData(points, colors));
		
			return temp;
		}	
	

		/// <summary>
		/// Draws a grid that grows toward smaller Y from y - 1. With gradient on, the vertical
		/// lines are split into stepY segments, and both they and the horizontal rows are blended
		/// along Y.
		/// </summary>
		private List<DrawData> CreateWireframeDownward(
			float x, 
			float y,
			float width, 
			float height, 
			float stepX, 
			float stepY, 
			SurfaceWireframeType3D wireframeType, 
			List<PaletteStep> paletteSteps, 
			int paletteIndex, 
			LineStyle lineStyle,
			Boolean gradient,
			Boolean swapColors)
		{
			List<DrawData>	temp	= new List<DrawData>();

			// Uses the same palette pair rule as CreateWireframe: step paletteIndex, and the step
			// before it when there is one.
			ColorRD colorTo =	paletteSteps.Count > paletteIndex ? paletteSteps[paletteIndex].qqfef : ColorRD.Red;
			ColorRD colorFrom =	1 > paletteIndex ? colorTo : paletteSteps[paletteIndex - 1].qqfef;				
			
			double lineIndex =	0;
			double stepCount =	height / stepY;

			if (wireframeType == SurfaceWireframeType3D.Wireframe)
			{
				gradient =	false;
				colorTo =	lineStyle.qqfef;
			}				
			else if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY || 
				wireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
			{
				// Writes the palette color into the LineStyle that was passed in, so the caller's
				// style object is changed. The non-gradient lines then use this color.
				lineStyle.qqfef =	colorTo;
				// The swap is made after the style color has been set. It flips only the direction
				// of the gradient, not the plain line color.
				if (swapColors)
				{
					ColorRD swap =	colorTo;
					colorTo =	colorFrom;
					colorFrom =	swap;
				}				
			}
			
			PointFloat[] temparr =	new PointFloat[2];
			y =	y - 1;
			float savedStepY =	stepY;
			for (float posX = x; posX < x + width; posX += stepX)
			{
				if (gradient == true)
				{
					lineIndex = 0;
					// A step taller than the grid is cut down to the grid's height, so that one
					// segment covers the whole column. It is restored before the horizontal rows
					// are drawn.
					if (height < stepY)
					{
						stepY =	height;
					}	
					Boolean continueLoop =	true;
					for (float posY = y; y - height < posY && continueLoop == true; posY -= stepY )
					{
						// The last segment is moved so that it ends exactly at y - height, and the
						// loop then stops. For example, with height 100 and stepY 30, the segments
						// start at y, y-30, y-60 and then y-70.
						if (posY - stepY < y - height)
						{
							posY =	y - height + stepY;
							continueLoop =	false;
						}
						// stepCount uses the original stepY. With height 100 and stepY 25, the
						// four segments are at 0, 25, 50 and 75 percent.
						double percent =	100d * (lineIndex) / stepCount;
						temparr[0] =	new PointFloat(posX, posY);
						temparr[1] =	new PointFloat(posX, posY - stepY);

						temp.Add(m_rd.MakeLineDrawData(
							temparr,
							true,
							(float)lineStyle.m_dWidth,
							lineStyle.m_enumPattern,
							lineStyle.m_iPatternScale,
							lineStyle.m_enumAntiAliasing,
							colorFrom.CalculateGradient(colorTo, percent).ToArgb(),
							lineStyle.qqfeq,
							true,
							false));
						lineIndex++;
					}

				}
				else
				{
					temparr[0] =	new PointFloat(posX, y);
					temparr[1] =	new PointFloat(posX, y - height);

					temp.Add(m_rd.MakeLineDrawData(
						temparr,
						true,
						(float)lineStyle.m_dWidth,
						lineStyle.m_enumPattern,
						lineStyle.m_iPatternScale,
						lineStyle.m_enumAntiAliasing,
						lineStyle.qqfef.ToArgb(),
						lineStyle.qqfeq,
						true,
						false));
				}				
			}
			
			lineIndex = 0;
			// Horizontal rows use the original stepY, even after it was clamped for the vertical
			// segments.
			stepY =	savedStepY;
			for (float posY = y; y - height < posY ; posY -= stepY)
			{
				temparr[0] =	new PointFloat(x, posY);
				temparr[1] =	new PointFloat(x + width, posY);
			
				if (gradient == true)
				{
					double percent =	100d * (lineIndex) / stepCount;
					temp.Add(m_rd.MakeLineDrawData(
						temparr,
						true,
						(float)lineStyle.m_dWidth,
						lineStyle.m_enumPattern,
						lineStyle.m_iPatternScale,
						lineStyle.m_enumAntiAliasing,
						colorFrom.CalculateGradient(colorTo, percent).ToArgb(),
						lineStyle.qqfeq,
						true,
						false));
					lineIndex++;
				}
				else
				{
					temp.Add(m_rd.MakeLineDrawData(
						temparr,
						true,
						(float)lineStyle.m_dWidth,
						lineStyle.m_enumPattern,
						lineStyle.m_iPatternScale,
						lineStyle.m_enumAntiAliasing,
						lineStyle.qqfef.ToArgb(),
						lineStyle.qqfeq,
						true,
						false));
				}
			}
			return temp;
		}
		
		/// <summary>
		/// Draws a grid that grows toward larger Y from y. With gradient on, the horizontal rows
		/// are split into stepX segments and the vertical lines are colored by column, so both
		/// blend along X.
		/// </summary>
		private List<DrawData> CreateWireframe(
			float x, 
			float y,
			float width, 
			float height, 
			float stepX, 
			float stepY, 
			SurfaceWireframeType3D wireframeType, 
			List<PaletteStep> paletteSteps, 
			int paletteIndex, 
			LineStyle lineStyle,
			Boolean gradient)
		{
			List<DrawData>	temp	= new List<DrawData>();

			ColorRD colorTo =	paletteSteps.Count > paletteIndex ? paletteSteps[paletteIndex].qqfef : ColorRD.Red;
			ColorRD colorFrom =	1 > paletteIndex ? colorTo : paletteSteps[paletteIndex - 1].qqfef;
			
			// Plain wireframe uses the line style color.
			if (wireframeType == SurfaceWireframeType3D.Wireframe)
			{
				gradient =	false;

				colorTo =	lineStyle.qqfef;
			}
			// Paletted wireframe uses the palette step color.
			else if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY ||
				wireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
			{
				// The palette color is written into the given LineStyle. This is why
				// CreateWaterfallWireframe passes a copy rather than its caller's style.
				lineStyle.qqfef =	colorTo;
			}


			PointFloat[] temparr =	new PointFloat[2];

			double lineIndex =	0;
			// This is the number of steps across the width, and it is the divisor for the blend
			// percentage.
			double stepCount =	width / stepX;

			// Horizontal lines
			for (float posY = y; posY < y + height; posY += stepY)
			{

				if (gradient)
				{
					lineIndex = 0;
					// Gradient segments stop 1 unit short of x + width. For example, with x = 0,
					// width 100 and stepX 25, the segments start at 0, 25 and 50, the fourth is
					// pulled back to 74–99, and the percentages are 0, 25, 50 and 75.
					for (float posX = x; posX < x + width - 1; posX += stepX )
					{
						if (x + width - 1 < posX + stepX)
						{
							posX =	x + width - stepX - 1;
						}
						double percent =	100d * (lineIndex) / stepCount;
						temparr[0] =	new PointFloat(posX, posY);
						temparr[1] =	new PointFloat(posX + stepX, posY);

						temp.Add(m_rd.MakeLineDrawData(
							temparr,
							true,
							(float)lineStyle.m_dWidth,
							lineStyle.m_enumPattern,
							lineStyle.m_iPatternScale,
							lineStyle.m_enumAntiAliasing,
							colorFrom.CalculateGradient(colorTo, percent).ToArgb(),
							lineStyle.qqfeq,
							true,
							false));
						lineIndex++;
					}
				}
				else
				{
				temparr[0] =	new PointFloat(x, posY);
				temparr[1] =	new PointFloat(x + width, posY);

				temp.Add(m_rd.MakeLineDrawData(
					temparr,
					true,
					(float)lineStyle.m_dWidth,
					lineStyle.m_enumPattern,
					lineStyle.m_iPatternScale,
					lineStyle.m_enumAntiAliasing,
					lineStyle.qqfef.ToArgb(),
					lineStyle.qqfeq,
					true,
					false));
				}
			}
			// Vertical lines
			lineIndex = 0d;
			stepCount =	width / stepX;
			// Each vertical line takes the color of its column index, which matches the X blend of
			// the horizontal segments.
			for (float posX = x; posX < x + width; posX += stepX)
			{
				temparr[0] =	new PointFloat(posX, y);
				temparr[1] =	new PointFloat(posX, y + height);
						
				if (gradient)
				{
					double percent =	100d * (lineIndex) / stepCount;
					temp.Add(m_rd.MakeLineDrawData(
						temparr,
						true,
						(float)lineStyle.m_dWidth,
						lineStyle.m_enumPattern,
						lineStyle.m_iPatternScale,
						lineStyle.m_enumAntiAliasing,
						colorFrom.CalculateGradient(colorTo, percent).ToArgb(),
						lineStyle.qqfeq,
						true,
						false));
					lineIndex++;
				}
				else
				{
					temp.Add(m_rd.MakeLineDrawData(
						temparr,
						true,
						(float)lineStyle.m_dWidth,
						lineStyle.m_enumPattern,
						lineStyle.m_iPatternScale,
						lineStyle.m_enumAntiAliasing,
						lineStyle.qqfef.ToArgb(),
						lineStyle.qqfeq,
						true,
						false));
				}
			}
			return temp;			
		}

		/// <summary>
		/// Picks the wireframe line color for a series: its own color, or palette step paletteIndex
		/// when the series uses paletted contours. The type checks run in order and the first match
		/// wins. Objects of no listed type get white.
		/// </summary>
		private static ColorRD GetSeriesWireframeColor(
			object series, 
			List<PaletteStep> paletteSteps, 
			int paletteIndex)
		{
			ColorRD temp =	ColorRD.White;						

			if (series is SurfaceMeshSeries3D)
			{
				SurfaceMeshSeries3D meshSeries =	(SurfaceMeshSeries3D)series;
				
				temp =	meshSeries.qqghw;
				if (meshSeries.pchkp())
				{
					// paletteIndex must be inside paletteSteps when this branch is taken. Only the
					// palette branches index the list.
					temp =	paletteSteps[paletteIndex].qqfef;
				}
			}
			else if (series is SurfaceGridSeries3D)
			{
				SurfaceGridSeries3D gridSeries =	(SurfaceGridSeries3D)series;

				temp =	gridSeries.qqghw;
				if (gridSeries.pchkp())
				{
					temp =	paletteSteps[paletteIndex].qqfef;
				}
			}
			else if (series is WaterfallSeries3D)
			{
				WaterfallSeries3D waterfallSeries =	(WaterfallSeries3D)series;

				temp =	waterfallSeries.qqghw;
				if (waterfallSeries.m_contourLineStyle == WaterfallContourLineType.FastPalettedZones)
				{
					temp =	paletteSteps[paletteIndex].qqfef;
				}
			}
			else if (series is SurfaceSeries3DBase)
			{
				// This is reached only by SurfaceSeries3DBase objects that matched none of the
				// three types above. They always use their own color.
				temp =	((SurfaceSeries3DBase)series).qqghw;
			}

			else if (series is Arction.WinForms.Charting.SeriesXY.IntensitySeriesBase)
			{
				Arction.WinForms.Charting.SeriesXY.IntensitySeriesBase intensitySeries =	(Arction.WinForms.Charting.SeriesXY.IntensitySeriesBase)series;

				// Intensity series take their color from the contour line style. They switch to
				// the palette color for FastPalettedZones and PalettedLine.
				temp =	intensitySeries.m_contourLineStyle.qqfef;
				if (intensitySeries.m_contourLineType == ContourLineTypeXY.FastPalettedZones ||
					intensitySeries.m_contourLineType == ContourLineTypeXY.PalettedLine)
				{
					temp =	paletteSteps[paletteIndex].qqfef;
				}
			}

			return temp;
		}
		
		/// <summary>
		/// Returns the title color of the first matching series type, or defaultColor when the type
		/// isn't listed.
		/// </summary>
		private ColorRD GetSeriesTitleColor(object series, ColorRD defaultColor)
		{
			if (series is SeriesBaseXY)
			{
				return ((SeriesBaseXY)series).uxrws();
			}
			if (series is BarSeries3D)
			{
				return ((BarSeries3D)series).m_title.qqfef;
			}
			if (series is PointLineSeries3D)
			{
				return ((PointLineSeries3D)series).m_title.qqfef;
			}
			if (series is SurfaceSeries3DBase)
			{
				return ((SurfaceSeries3DBase)series).m_title.qqfef;
			}
			if (series is PersistentSeriesRenderingIntensityLayer)
			{
				return((PersistentSeriesRenderingIntensityLayer)series).m_titleItem.qqfef;
			}
			return defaultColor;											
		}

		/// <summary>
		/// Draws the legend box background with any mouse highlight, either into a buffer or
		/// through m_rd, and then clips later drawing to the box.
		/// </summary>
		private void DrawLegendBoxBackground(
			Arction.WinForms.Charting.Views.LegendBoxBase legendBox, 
			int x, 
			int y, 
			int width, 
			int height, 
			int cornerRadius,
			Boolean toBuffer =	false)
		{

			// The highlight is applied by overwriting the fill colors for this one draw. The
			// originals are saved here so they can be put back afterwards.
			ColorRD savedColor =	legendBox.m_fill.qqfef;
			ColorRD savedGradientColor =	legendBox.m_fill.qqfej;
			if (legendBox.qqfer != Highlight.None)
			{
				if (legendBox.m_mouseHighlight == Highlight.Blink)
				{
					// In blink mode, dsuyx is incremented once per call, and the fill color is
					// mixed halfway toward dsuyf. The gradient color isn't changed.
					dsuyx++;
					legendBox.m_fill.qqfef =	legendBox.m_fill.qqfef.CalculateGradient(dsuyf, 50d);
				}
				else if (legendBox.m_mouseHighlight == Highlight.Simple)
				{
					legendBox.m_fill.qqfef =	LegendBoxBase.vrkvi(legendBox.m_fill.qqfef);
					legendBox.m_fill.qqfej =	LegendBoxBase.vrkvi(legendBox.m_fill.qqfej);
				}
			}		
			// Both draw paths get the same geometry and style. qqfhf is passed by ref, so either
			// path can update it on the legend box.
			if (toBuffer)
			{
				khsca(
					x,
					y,
					width,
					height,
					cornerRadius,
					ref legendBox.qqfhf,
					legendBox.m_shadow,
					legendBox.m_iBorderWidth,
					legendBox.qqffq,
					legendBox.m_fill);
			}
			else
			{
				khrky(
					x,
					y,
					width,
					height,
					cornerRadius,
					ref legendBox.qqfhf,
					legendBox.m_shadow,
					legendBox.m_iBorderWidth,					
					legendBox.qqffq,
					legendBox.m_fill);
			}
			// Set background rectangle.
			legendBox.vrkvd(x, y, width, height);
			// The fill colors are restored after drawing, so a highlight never stays in the box's
			// stored fill.
			legendBox.m_fill.qqfef =	savedColor;
			legendBox.m_fill.qqfej =	savedGradientColor;
			// Clip to the legend box.
			if (toBuffer)
			{
				// The clip is left set when the method returns, so whatever is drawn next is
				// confined to the legend box.
				dsvhe.oawks(
					new RectangleRD(
						(float)x,
						(float)y,
						(float)width,
						(float)height));
			}
			else
			{
				m_rd.SetClipRect(new RectangleRD(
					(float)x,
					(float)y,
					(float)width,
					(float)height));
			}

			// These two calls run only for fixed-size boxes drawn directly through m_rd. The
			// buffered path and auto-sized boxes skip them.
			if (!legendBox.m_bAutoSize && !toBuffer)
			{
				legendBox.vrkvg(m_rd);
				legendBox.vrkvh(m_rd);				
			}		
		}
		#endregion
		#endregion
	}
}
