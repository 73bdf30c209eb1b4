/*
 * Pushes one color theme onto the chart's title, background, views, series, legends, cursors and
 * scroll bars. SetColorTheme first checks for eight named themes and hands each one to
 * SetColorThemeCustom with a matching theme object, returning at once. Any other theme value goes
 * on to build a set of local colors from DefaultColors. SkyBlue and LightGray then replace those
 * colors with their own, and the method derives the fainter tick and grid colors from them. It
 * then walks the XY, 3D, polar, Smith and 3D pie views in that order, skipping any view field that
 * is null, and finishes with the horizontal and vertical scroll bars. Every write goes through
 * SetCurrentValue.
 */
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.SeriesPolar;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using Arction.Wpf.ChartingMVVM.Views.ViewPie3D;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
using Arction.Wpf.ChartingMVVM.Views.ViewRound;
using Arction.Wpf.ChartingMVVM.Views.ViewSmith;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Arction.Wpf.ChartingMVVM
{
	#region public partial class LightningChart
	public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Set color theme.
		/// </summary>
		private void SetColorTheme(ColorTheme themex)
		{
			// Each of these eight checks returns right after SetColorThemeCustom, so none of the
			// local palette, shading or view walking below runs for these themes. Only SkyBlue,
			// LightGray and any value not named here reach the default palette.
			if (themex == ColorTheme.CustomDynamicTheme)
			{
				// The themes handed to SetColorThemeCustom are members of this partial class.
				// Their contents are not built here, so changing how any of these eight themes
				// looks does not involve this method.
				SetColorThemeCustom(CustomDynamicTheme);
				return;
			}

			if (themex == ColorTheme.Magma)
			{
				SetColorThemeCustom(RedMagmaTheme);
				return;
			}

			if (themex == ColorTheme.TurquoiseHexagon)
			{
				SetColorThemeCustom(TurquoiseHexagon);
				return;
			}

			if (themex == ColorTheme.Paper)
			{
				SetColorThemeCustom(Paper);
				return;
			}


			if (themex == ColorTheme.Auroras)
			{
				SetColorThemeCustom(Auroras);
				return;
			}


			if (themex == ColorTheme.BrushedMetal)
			{
				SetColorThemeCustom(BrushedMetal);
				return;
			}

			if (themex == ColorTheme.RedCarbon)
			{
				SetColorThemeCustom(RedCarbon);
				return;
			}

			if (themex == ColorTheme.WorldCyberSpace)
			{
				SetColorThemeCustom(WorldCyberSpace);
				return;
			}

			// Default.
			RenderingDefinitions.ColorRD[] listLineColors = DefaultColors.lineColorsDefault.ConvertColors<RenderingDefinitions.ColorRD>();
			// Every local color starts from DefaultColors. A theme value that matches no branch,
			// including the plain default, is applied with exactly these values. The SkyBlue and
			// LightGray branches below reassign them rather than building a separate set.
			RenderingDefinitions.ColorRD background = DefaultColors.backgroundFillColor.ToRD();
			RenderingDefinitions.ColorRD backgroundGradient = DefaultColors.backgroundFillGradientColor.ToRD();
			RenderingDefinitions.ColorRD graphFill = DefaultColors.graphFillColor.ToRD();
			RenderingDefinitions.ColorRD graphFillGradient = DefaultColors.graphFillGradientColor.ToRD();
			RenderingDefinitions.ColorRD titleColor = DefaultColors.titleColor.ToRD();
			RenderingDefinitions.ColorRD marginBorder = DefaultColors.marginBorderColor.ToRD();
			RenderingDefinitions.ColorRD axisTitle = DefaultColors.axisTitleColor.ToRD();
			RenderingDefinitions.ColorRD axisColor = DefaultColors.axisColor.ToRD();
			RenderingDefinitions.ColorRD axisRoundColor = DefaultColors.axisRoundColor.ToRD();
			RenderingDefinitions.ColorRD axis3DColor = DefaultColors.axis3DColor.ToRD();
			RenderingDefinitions.ColorRD scaleNib = DefaultColors.scaleNibColor.ToRD();
			RenderingDefinitions.ColorRD dragNib3D = DefaultColors.axisDragNib3DColor.ToRD();
			RenderingDefinitions.ColorRD tickColor = DefaultColors.tickColor.ToRD();
			RenderingDefinitions.ColorRD tick3DColor = DefaultColors.tick3DColor.ToRD();
			RenderingDefinitions.ColorRD labelsColor = DefaultColors.labelsColor.ToRD();

			RenderingDefinitions.ColorRD annotationBorder = DefaultColors.annotationBorderColor.ToRD();
			RenderingDefinitions.ColorRD annotationArrow = DefaultColors.annotationArrowColor.ToRD();
			RenderingDefinitions.ColorRD annotationFill = DefaultColors.annotationFillColor.ToRD();
			RenderingDefinitions.ColorRD annotationFillGradient = DefaultColors.annotationFillGradientColor.ToRD();
			RenderingDefinitions.ColorRD annotationText = DefaultColors.annotationTextColor.ToRD();

			RenderingDefinitions.ColorRD legendFill = DefaultColors.legendFillColor.ToRD();
			RenderingDefinitions.ColorRD legendFillGradient = DefaultColors.legendFillGradientColor.ToRD();
			RenderingDefinitions.ColorRD legendBorder = DefaultColors.legendBorderColor.ToRD();
			RenderingDefinitions.ColorRD legendCategory = DefaultColors.legendCategoryColor.ToRD();
			RenderingDefinitions.ColorRD legendSeriesTitle = DefaultColors.legendSeriesTitleColor.ToRD();
			RenderingDefinitions.ColorRD legendCheckBox = DefaultColors.legendCheckBoxColor.ToRD();
			RenderingDefinitions.ColorRD legendCheckMark = DefaultColors.legendCheckMarkColor.ToRD();
			RenderingDefinitions.ColorRD legendShadow = DefaultColors.legendShadowColor.ToRD();
			RenderingDefinitions.ColorRD legendValueLabel = DefaultColors.legendValueLabelColor.ToRD();
			// The legend units color starts from the same DefaultColors member as the value label
			// color, so in the default palette both are drawn alike until a theme branch assigns
			// them separately.
			RenderingDefinitions.ColorRD legendUnits = DefaultColors.legendValueLabelColor.ToRD();

			RenderingDefinitions.ColorRD cursorColor = DefaultColors.cursorColor.ToRD();
			RenderingDefinitions.ColorRD zoomRectLine = DefaultColors.zoomRectLineColor.ToRD();
			// The zoom-out rectangle line and fill start from the same defaults as the zoom-in
			// rectangle. The zoom-out fill is set two lines below.
			RenderingDefinitions.ColorRD zoomOutRectLine = DefaultColors.zoomRectLineColor.ToRD();
			RenderingDefinitions.ColorRD zoomRectFill = DefaultColors.zoomRectFillColor.ToRD();
			RenderingDefinitions.ColorRD zoomOutRectFill = DefaultColors.zoomRectFillColor.ToRD();
			// The White default for lineShade has no effect on its own, because line shading is
			// only applied when hasExtraLineShading is true, and only the two theme branches below
			// set it to true.
			RenderingDefinitions.ColorRD lineShade = RenderingDefinitions.ColorRD.White;

			// The scroll bar defaults use ToColorRD instead of the ToRD used above. Both produce
			// the ColorRD values that the scroll bar writes at the end of the method take.
			RenderingDefinitions.ColorRD scrollFill = DefaultColors.scrollBarFillColor.ToColorRD();
			RenderingDefinitions.ColorRD scrollFillGradient = DefaultColors.scrollBarFillGradientColor.ToColorRD();
			RenderingDefinitions.ColorRD scrollBorder1 = DefaultColors.scrollBarBorderColor1.ToColorRD();
			RenderingDefinitions.ColorRD scrollBorder2 = DefaultColors.scrollBarBorderColor2.ToColorRD();
			RenderingDefinitions.ColorRD buttonBorder = DefaultColors.scrollBarButtonBorderColor.ToColorRD();
			RenderingDefinitions.ColorRD buttonColor1 = DefaultColors.scrollBarButtonColor1.ToColorRD();
			RenderingDefinitions.ColorRD buttonColor2 = DefaultColors.scrollBarButtonColor2.ToColorRD();
			RenderingDefinitions.ColorRD symbolBorder = DefaultColors.scrollBarSymbolBorderColor.ToColorRD();
			RenderingDefinitions.ColorRD symbolColor1 = DefaultColors.scrollBarSymbolColor1.ToColorRD();
			RenderingDefinitions.ColorRD symbolColor2 = DefaultColors.scrollBarSymbolColor2.ToColorRD();
			RenderingDefinitions.ColorRD thumbBorder = DefaultColors.scrollBarThumbBorderColor.ToColorRD();
			RenderingDefinitions.ColorRD thumbColor1 = DefaultColors.scrollBarThumbColor1.ToColorRD();
			RenderingDefinitions.ColorRD thumbColor2 = DefaultColors.scrollBarThumbColor2.ToColorRD();
			RenderingDefinitions.ColorRD dataCursorColor = DefaultColors.dataCursorResultsColor.ToRD();

			// Alpha of 160 used only for the fill of polar area series, which gives those fills a
			// partly transparent version of their palette color.
			int areaAlpha = 160;
			// When true, every palette color handed to line, block, bar, constant line, polar line
			// and pie items is first passed through CalculateGradient with lineShade and 50.
			bool hasExtraLineShading = false;

			// SkyBlue swaps in the light line palette and a White to SteelBlue background. It also
			// enables extra line shading with MidnightBlue, so series colors are tinted toward
			// that blue rather than used as listed.
			if (themex == ColorTheme.SkyBlue)
			{
				listLineColors = DefaultColors.lineColorsLight.ConvertColors<RenderingDefinitions.ColorRD>();
				background = RenderingDefinitions.ColorRD.White;
				backgroundGradient = RenderingDefinitions.ColorRD.SteelBlue;
				// The graph fill pair is not fixed. It is derived from White with
				// CalculateGradient toward the SteelBlue backgroundGradient, using 10 for the main
				// color and 30 for its gradient. Changing backgroundGradient therefore also
				// changes the plot area fill.
				graphFill = RenderingDefinitions.ColorRD.White.CalculateGradient(backgroundGradient, 10);
				graphFillGradient = RenderingDefinitions.ColorRD.White.CalculateGradient(backgroundGradient, 30);
				titleColor = RenderingDefinitions.ColorRD.White;
				marginBorder = RenderingDefinitions.ColorRD.DarkBlue;
				axisTitle = RenderingDefinitions.ColorRD.RoyalBlue;
				axisColor = RenderingDefinitions.ColorRD.RoyalBlue;
				axis3DColor = RenderingDefinitions.ColorRD.RoyalBlue;
				axisRoundColor = RenderingDefinitions.ColorRD.RoyalBlue;
				// A tick alpha of 200 is the base for the faded minor tick and grid colors derived
				// after the branches.
				tickColor = RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 0);
				tick3DColor = RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 0);
				labelsColor = RenderingDefinitions.ColorRD.MidnightBlue;
				scaleNib = RenderingDefinitions.ColorRD.AliceBlue;
				dragNib3D = RenderingDefinitions.ColorRD.AliceBlue;
				annotationArrow = RenderingDefinitions.ColorRD.DarkBlue;
				annotationBorder = RenderingDefinitions.ColorRD.DarkBlue;
				annotationFill = RenderingDefinitions.ColorRD.SkyBlue;
				annotationFillGradient = RenderingDefinitions.ColorRD.MidnightBlue;
				annotationText = RenderingDefinitions.ColorRD.White;
				legendFill = RenderingDefinitions.ColorRD.DodgerBlue;
				legendFillGradient = RenderingDefinitions.ColorRD.MidnightBlue;
				legendBorder = RenderingDefinitions.ColorRD.FromArgb(160, 0, 0, 200);
				legendCategory = RenderingDefinitions.ColorRD.Cyan;
				legendSeriesTitle = RenderingDefinitions.ColorRD.AliceBlue;
				legendCheckBox = RenderingDefinitions.ColorRD.MidnightBlue;
				legendCheckMark = RenderingDefinitions.ColorRD.Aqua;
				legendShadow = RenderingDefinitions.ColorRD.FromArgb(160, 0, 0, 64);
				legendValueLabel = RenderingDefinitions.ColorRD.AliceBlue;
				legendUnits = RenderingDefinitions.ColorRD.AliceBlue;
				// The cursor is Navy combined with alpha 120 through the FromArgb overload that
				// takes an alpha and a base color.
				cursorColor = RenderingDefinitions.ColorRD.FromArgb(120, RenderingDefinitions.ColorRD.Navy);
				zoomRectLine = RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 100);
				zoomOutRectLine = RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 100);
				zoomRectFill = RenderingDefinitions.ColorRD.FromArgb(30, 0, 192, 255);
				zoomOutRectFill = RenderingDefinitions.ColorRD.FromArgb(30, 0, 192, 255);
				lineShade = RenderingDefinitions.ColorRD.MidnightBlue;
				// With the flag set and lineShade MidnightBlue, each palette entry is passed to
				// CalculateGradient with MidnightBlue and 50 before it reaches a series.
				hasExtraLineShading = true;
				scrollFill = RenderingDefinitions.ColorRD.White;
				scrollFillGradient = RenderingDefinitions.ColorRD.SteelBlue;
				scrollBorder1 = RenderingDefinitions.ColorRD.SteelBlue;
				scrollBorder2 = RenderingDefinitions.ColorRD.LightSteelBlue;
				buttonBorder = RenderingDefinitions.ColorRD.LightSteelBlue;
				buttonColor1 = RenderingDefinitions.ColorRD.White;
				buttonColor2 = RenderingDefinitions.ColorRD.SteelBlue;
				symbolBorder = RenderingDefinitions.ColorRD.LightSteelBlue;
				symbolColor1 = RenderingDefinitions.ColorRD.Black;
				symbolColor2 = RenderingDefinitions.ColorRD.SteelBlue;
				thumbBorder = RenderingDefinitions.ColorRD.LightSteelBlue;
				thumbColor1 = RenderingDefinitions.ColorRD.White;
				thumbColor2 = RenderingDefinitions.ColorRD.SteelBlue;
				dataCursorColor = RenderingDefinitions.ColorRD.AliceBlue;
			}
			else if (themex == ColorTheme.LightGray)
			{
				// LightGray uses the same light line palette as SkyBlue, but with greys for the
				// background, axes, annotations, legends and scroll bars. It shades lines with
				// DarkGray.
				listLineColors = DefaultColors.lineColorsLight.ConvertColors<RenderingDefinitions.ColorRD>();
				background = RenderingDefinitions.ColorRD.White;
				backgroundGradient = RenderingDefinitions.ColorRD.FromArgb(210, 210, 210);
				// Here graphFill is computed from White and background, which was just set to
				// White, with 10. The gradient side uses the grey backgroundGradient with 50.
				graphFill = RenderingDefinitions.ColorRD.White.CalculateGradient(background, 10);
				graphFillGradient = RenderingDefinitions.ColorRD.White.CalculateGradient(backgroundGradient, 50);
				titleColor = RenderingDefinitions.ColorRD.DarkGray;
				marginBorder = RenderingDefinitions.ColorRD.DimGray;
				axisTitle = RenderingDefinitions.ColorRD.DarkGray;
				axisColor = RenderingDefinitions.ColorRD.FromArgb(160, 160, 160);
				axis3DColor = RenderingDefinitions.ColorRD.FromArgb(160, 160, 160);
				axisRoundColor = RenderingDefinitions.ColorRD.FromArgb(160, 160, 160);
				tickColor = RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 0);
				tick3DColor = RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 0);
				labelsColor = RenderingDefinitions.ColorRD.FromArgb(50, 50, 50);
				scaleNib = RenderingDefinitions.ColorRD.DimGray;
				dragNib3D = RenderingDefinitions.ColorRD.DimGray;
				annotationArrow = RenderingDefinitions.ColorRD.FromArgb(100, 100, 100);
				annotationBorder = RenderingDefinitions.ColorRD.FromArgb(100, 100, 100);
				annotationFill = RenderingDefinitions.ColorRD.FromArgb(200, 200, 200);
				annotationFillGradient = RenderingDefinitions.ColorRD.FromArgb(150, 150, 150);
				annotationText = RenderingDefinitions.ColorRD.Black;
				legendFill = RenderingDefinitions.ColorRD.WhiteSmoke;
				legendFillGradient = RenderingDefinitions.ColorRD.Gainsboro;
				legendBorder = RenderingDefinitions.ColorRD.FromArgb(160, 150, 150, 150);
				legendCategory = RenderingDefinitions.ColorRD.Black;
				legendSeriesTitle = RenderingDefinitions.ColorRD.FromArgb(30, 30, 30);
				legendCheckBox = RenderingDefinitions.ColorRD.Black;
				legendCheckMark = RenderingDefinitions.ColorRD.DimGray;
				legendShadow = RenderingDefinitions.ColorRD.FromArgb(160, 0, 0, 0);
				legendValueLabel = RenderingDefinitions.ColorRD.Black;
				legendUnits = RenderingDefinitions.ColorRD.Black;
				cursorColor = RenderingDefinitions.ColorRD.FromArgb(120, RenderingDefinitions.ColorRD.FromArgb(40, 40, 40));
				zoomRectLine = RenderingDefinitions.ColorRD.FromArgb(200, 50, 50, 50);
				zoomOutRectLine = RenderingDefinitions.ColorRD.FromArgb(200, 50, 50, 50);
				zoomRectFill = RenderingDefinitions.ColorRD.FromArgb(30, 50, 50, 50);
				zoomOutRectFill = RenderingDefinitions.ColorRD.FromArgb(30, 50, 50, 50);
				lineShade = RenderingDefinitions.ColorRD.DarkGray;
				hasExtraLineShading = true;
				scrollFill = RenderingDefinitions.ColorRD.White;
				scrollFillGradient = RenderingDefinitions.ColorRD.DarkGray;
				scrollBorder1 = RenderingDefinitions.ColorRD.DarkGray;
				scrollBorder2 = RenderingDefinitions.ColorRD.LightGray;
				buttonBorder = RenderingDefinitions.ColorRD.LightGray;
				buttonColor1 = RenderingDefinitions.ColorRD.White;
				buttonColor2 = RenderingDefinitions.ColorRD.DarkGray;
				symbolBorder = RenderingDefinitions.ColorRD.Silver;
				symbolColor1 = RenderingDefinitions.ColorRD.Black;
				symbolColor2 = RenderingDefinitions.ColorRD.DarkGray;
				thumbBorder = RenderingDefinitions.ColorRD.LightGray;
				thumbColor1 = RenderingDefinitions.ColorRD.White;
				thumbColor2 = RenderingDefinitions.ColorRD.DarkGray;
				dataCursorColor = RenderingDefinitions.ColorRD.FromArgb(30, 30, 30);
			}

			// The minor tick and grid colors keep the tick RGB and cut only its alpha with integer
			// division. With the themes' tick alpha of 200, tickColor_2 gets 100 and tickColor_4
			// gets 50. An odd alpha such as 255 gives 127 and 63.
			RenderingDefinitions.ColorRD tickColor_2 = RenderingDefinitions.ColorRD.FromArgb(tickColor.A / 2, tickColor.R, tickColor.G, tickColor.B);
			RenderingDefinitions.ColorRD tickColor_4 = RenderingDefinitions.ColorRD.FromArgb(tickColor.A / 4, tickColor.R, tickColor.G, tickColor.B);
			// This alpha is taken from tickColor_2, so it is the tick alpha halved and then
			// quartered. For 200 that is 200/2 = 100, then 100/4 = 25, the faintest of the four
			// levels.
			RenderingDefinitions.ColorRD tickColor_2_4 = RenderingDefinitions.ColorRD.FromArgb(tickColor_2.A / 4, tickColor_2.R, tickColor_2.G, tickColor_2.B);
			// The same halving and quartering is done for the 3D tick color, giving the minor
			// tick, major grid and minor grid colors of the 3D axes.
			RenderingDefinitions.ColorRD tick3DColor_2 = RenderingDefinitions.ColorRD.FromArgb(tick3DColor.A / 2, tick3DColor.R, tick3DColor.G, tick3DColor.B);
			RenderingDefinitions.ColorRD tick3DColor_4 = RenderingDefinitions.ColorRD.FromArgb(tick3DColor.A / 4, tick3DColor.R, tick3DColor.G, tick3DColor.B);
			RenderingDefinitions.ColorRD tick3DColor_2_4 = RenderingDefinitions.ColorRD.FromArgb(tick3DColor_2.A / 4, tick3DColor_2.R, tick3DColor_2.G, tick3DColor_2.B);

			// Color theme background, box around chart and chart view axes.
			m_title.SetCurrentValue(Titles.TitleBase.ColorProperty, titleColor.ToPlat());
			// SetCurrentValue changes the effective value of a dependency property without
			// replacing its value source. Bindings or local values set elsewhere on these objects
			// therefore stay in place instead of being cleared by the theme.
			m_fillBackground.SetCurrentValue(Fill.ColorProperty, background.ToPlat());
			m_fillBackground.SetCurrentValue(Fill.GradientColorProperty, backgroundGradient.ToPlat());

			// Color theme view background, axes and custom drawings.
			if (m_viewXY != null)
			{
				// The XY view is themed only when it exists. Inside it, the graph fill, zoom
				// options and the axis, annotation and legend lists are each null-checked before
				// use. The margin border and some series lists are used directly.
				ViewXY viewXY = m_viewXY;
				if (viewXY.m_fillGraph != null)
				{
					viewXY.m_fillGraph.SetCurrentValue(Fill.ColorProperty, graphFill.ToPlat());
					viewXY.m_fillGraph.SetCurrentValue(Fill.GradientColorProperty, graphFillGradient.ToPlat());
				}

				viewXY.m_tbMarginBorder.SetCurrentValue(ThinBorder.ColorProperty, marginBorder.ToPlat());
				// Each of the four zoom rectangle styles is checked on its own, so a zoom options
				// object with only some styles present still gets those styles colored.
				if (viewXY.m_zoomPanOptions != null)
				{
					if (viewXY.m_zoomPanOptions.m_zoomRectLine != null)
					{
						viewXY.m_zoomPanOptions.m_zoomRectLine.SetCurrentValue(LineStyle.ColorProperty, zoomRectLine.ToPlat());
					}
					if (viewXY.m_zoomPanOptions.m_zoomOutRectLine != null)
					{
						viewXY.m_zoomPanOptions.m_zoomOutRectLine.SetCurrentValue(LineStyle.ColorProperty, zoomOutRectLine.ToPlat());
					}
					if (viewXY.m_zoomPanOptions.m_zoomRectFill != null)
					{
						viewXY.m_zoomPanOptions.m_zoomRectFill.SetCurrentValue(Fill.ColorProperty, zoomRectFill.ToPlat());
					}
					if (viewXY.m_zoomPanOptions.m_zoomOutRectFill != null)
					{
						viewXY.m_zoomPanOptions.m_zoomOutRectFill.SetCurrentValue(Fill.ColorProperty, zoomOutRectFill.ToPlat());
					}
				}

				// X axis.
				if (viewXY.m_listXAxes != null)
				{
					// Each X axis gets tick and grid colors at four alpha levels: major ticks at
					// the full tick alpha, minor ticks at half, the major grid at a quarter and
					// the minor grid at an eighth.
					foreach (AxisX axisx in viewXY.m_listXAxes)
					{
						axisx.m_title.SetCurrentValue(Titles.TitleBase.ColorProperty, axisTitle.ToPlat());

						axisx.m_majorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, tickColor.ToPlat());
						axisx.m_minorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, tickColor_2.ToPlat());

						axisx.m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, tickColor_4.ToPlat());
						axisx.m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, tickColor_2_4.ToPlat());

						axisx.SetCurrentValue(AxisBase.LabelsColorProperty, labelsColor.ToPlat());
						axisx.SetCurrentValue(AxisBase.AxisColorProperty, axisColor.ToPlat());
						// The scale nib color comes from the theme's scaleNib value, not from the
						// axis color set just above.
						axisx.m_scaleNib.SetCurrentValue(AxisDragNib.ColorProperty, scaleNib.ToPlat());
					}
				}

				// Y axis.
				if (viewXY.m_listYAxes != null)
				{
					// Y axes get exactly the same tick, grid, label, axis line and scale nib
					// colors as the X axes, so both directions share one look.
					foreach (AxisY axisy in viewXY.m_listYAxes)
					{
						axisy.m_title.SetCurrentValue(Titles.TitleBase.ColorProperty, axisTitle.ToPlat());

						axisy.m_majorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, tickColor.ToPlat());
						axisy.m_minorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, tickColor_2.ToPlat());

						axisy.m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, tickColor_4.ToPlat());
						axisy.m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, tickColor_2_4.ToPlat());

						axisy.SetCurrentValue(AxisBase.LabelsColorProperty, labelsColor.ToPlat());
						axisy.SetCurrentValue(AxisBase.AxisColorProperty, axisColor.ToPlat());
						axisy.m_scaleNib.SetCurrentValue(AxisDragNib.ColorProperty, scaleNib.ToPlat());
					}
				}

				// Annotations.
				if (viewXY.m_listAnnotations != null)
				{
					// Only the border, arrow and main fill color of XY annotations are set. Their
					// fill gradient and text color keep whatever value they had before.
					foreach (AnnotationXY annotationXY in viewXY.m_listAnnotations)
					{
						annotationXY.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, annotationBorder.ToPlat());
						annotationXY.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, annotationArrow.ToPlat());
						annotationXY.m_fill.SetCurrentValue(Fill.ColorProperty, annotationFill.ToPlat());
					}
				}

				// Series.
				int i3 = 0;
				// Series take palette colors in order and wrap around with the modulo. With a
				// five-entry palette, the sixth series (i3 = 5) gets entry 0 again. An empty
				// palette would make the modulo throw DivideByZeroException, so the palette must
				// hold at least one color.
				foreach (PointLineSeriesBase line in viewXY.GetAllLineSeries())
				{
					if (hasExtraLineShading)
					{
						// With shading on, the palette color is passed to CalculateGradient with
						// lineShade and 50 before conversion. Without it, the palette color is
						// used unchanged.
						line.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, listLineColors[i3 % listLineColors.Length].CalculateGradient(lineShade, 50).ToPlat());
					}
					else
					{
						line.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, listLineColors[i3 % listLineColors.Length].ToPlat());
					}
					++i3;
				}

				// The counter restarts for each series kind, so the first sample block series gets
				// palette entry 0 just like the first line series. Colors are spread within a
				// kind, not across kinds.
				i3 = 0;
				foreach (SampleDataBlockSeries sdbs in viewXY.m_listSampleDataBlockSeries)
				{
					if (hasExtraLineShading)
					{
						sdbs.SetCurrentValue(BlockSeriesBase.ColorProperty, listLineColors[i3 % listLineColors.Length].CalculateGradient(lineShade, 50).ToPlat());
					}
					else
					{
						sdbs.SetCurrentValue(BlockSeriesBase.ColorProperty, listLineColors[i3 % listLineColors.Length].ToPlat());
					}
					++i3;
				}


				i3 = 0;
				// Line collections are colored the same way as line series, with their own counter
				// starting from the first palette entry.
				foreach (LineCollection line in viewXY.GetAllLineCollectionSeries())
				{
					if (hasExtraLineShading)
					{
						line.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, listLineColors[i3 % listLineColors.Length].CalculateGradient(lineShade, 50).ToPlat());
					}
					else
					{
						line.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, listLineColors[i3 % listLineColors.Length].ToPlat());
					}
					++i3;
				}

				i3 = 0;
				// High-low series get a line color from the palette and then two fill colors
				// derived from that line color.
				foreach (HighLowSeriesBase line in viewXY.GetAllHighLowSeries())
				{
					if (hasExtraLineShading)
					{
						line.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, listLineColors[i3 % listLineColors.Length].CalculateGradient(lineShade, 50).ToPlat());
					}
					else
					{
						line.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, listLineColors[i3 % listLineColors.Length].ToPlat());
					}

					// Both fill colors are computed by reading back m_lineStyle.m_colorRD after
					// the line color has just been set, toward Black with 20 and toward White with
					// 40. The fill pair follows whatever color that field holds at this point, so
					// these lines must stay after the line color assignment.
					line.m_fill.SetCurrentValue(Fill.ColorProperty, line.m_lineStyle.m_colorRD.CalculateGradient(RenderingDefinitions.ColorRD.Black, 20).ToPlat());
					line.m_fill.SetCurrentValue(Fill.GradientColorProperty, line.m_lineStyle.m_colorRD.CalculateGradient(RenderingDefinitions.ColorRD.White, 40).ToPlat());

					++i3;
				}


				// Bar series.
				i3 = 0;
				// Bar series only take fill colors. Each bar gets the palette color passed through
				// CalculateGradient with Black and 20 for the main fill and with White and 40 for
				// the gradient.
				if (viewXY.m_listBarSeries != null)
				{
					foreach (BarSeries bs in viewXY.m_listBarSeries)
					{
						if (hasExtraLineShading)
						{
							// With shading on, the lineShade step comes first and the Black or
							// White step second. The two CalculateGradient calls are chained in
							// that order.
							bs.m_fill.SetCurrentValue(Fill.ColorProperty, listLineColors[i3 % listLineColors.Length].CalculateGradient(lineShade, 50).CalculateGradient(RenderingDefinitions.ColorRD.Black, 20).ToPlat());
							bs.m_fill.SetCurrentValue(Fill.GradientColorProperty, listLineColors[i3 % listLineColors.Length].CalculateGradient(lineShade, 50).CalculateGradient(RenderingDefinitions.ColorRD.White, 40).ToPlat());
						}
						else
						{
							bs.m_fill.SetCurrentValue(Fill.ColorProperty, listLineColors[i3 % listLineColors.Length].CalculateGradient(RenderingDefinitions.ColorRD.Black, 20).ToPlat());
							bs.m_fill.SetCurrentValue(Fill.GradientColorProperty, listLineColors[i3 % listLineColors.Length].CalculateGradient(RenderingDefinitions.ColorRD.White, 40).ToPlat());
						}
						++i3;
					}
				}

				// ConstantLineSeries.
				i3 = 0;
				// Constant lines always get the palette color passed through CalculateGradient
				// with Black and 20, on top of lineShade when shading is on. They never take the
				// raw palette color used by line series.
				foreach (ConstantLine cl in viewXY.m_listConstantLineSeries)
				{
					if (hasExtraLineShading)
					{
						cl.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, listLineColors[i3 % listLineColors.Length].CalculateGradient(lineShade, 50).CalculateGradient(RenderingDefinitions.ColorRD.Black, 20).ToPlat());
					}
					else
					{
						cl.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, listLineColors[i3 % listLineColors.Length].CalculateGradient(RenderingDefinitions.ColorRD.Black, 20).ToPlat());
					}
					++i3;
				}

				if (viewXY.m_listCursors != null)
				{
					// Every line series cursor shares the single cursorColor. Unlike the series,
					// cursors do not cycle through the palette.
					foreach (LineSeriesCursor ls in viewXY.m_listCursors)
					{
						ls.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, cursorColor.ToPlat());
					}
				}

				if (viewXY.m_listLegendBoxes != null)
				{
					foreach (LegendBoxXY legendBoxXY in viewXY.m_listLegendBoxes)
					{
						// Null entries in the legend box list are skipped rather than
						// dereferenced, so a list holding gaps still themes its real legends.
						if (legendBoxXY != null)
						{
							legendBoxXY.m_fill.SetCurrentValue(Fill.ColorProperty, legendFill.ToPlat());
							legendBoxXY.m_fill.SetCurrentValue(Fill.GradientColorProperty, legendFillGradient.ToPlat());
							legendBoxXY.SetCurrentValue(LegendBoxBase.BorderColorProperty, legendBorder.ToPlat());
							legendBoxXY.SetCurrentValue(LegendBoxXY.CategoryColorProperty, legendCategory.ToPlat());
							legendBoxXY.SetCurrentValue(LegendBoxBase.SeriesTitleColorProperty, legendSeriesTitle.ToPlat());
							legendBoxXY.SetCurrentValue(LegendBoxBase.CheckBoxColorProperty, legendCheckBox.ToPlat());
							legendBoxXY.SetCurrentValue(LegendBoxBase.CheckMarkColorProperty, legendCheckMark.ToPlat());
							legendBoxXY.m_shadow.SetCurrentValue(Shadow.ColorProperty, legendShadow.ToPlat());
							legendBoxXY.SetCurrentValue(LegendBoxBase.ValueLabelColorProperty, legendValueLabel.ToPlat());
							legendBoxXY.SetCurrentValue(LegendBoxBase.UnitsColorProperty, legendUnits.ToPlat());
						}
					}
				}

				// Data Cursor.
				if (viewXY.m_dataCursor != null && viewXY.m_dataCursor.m_results != null)
				{
					// The data cursor's results take a single color through ApplyTheme, guarded
					// against both a missing cursor and a cursor without results.
					viewXY.m_dataCursor.m_results.ApplyTheme(dataCursorColor.ToPlat());
				}
			}

			// Color theme 3D scene background, box around chart and chart view axes.
			if (m_view3D != null)
			{
				// Wall stripe colors.
				Wall3DColors s = new Wall3DColors();
				// The lighting comes from a freshly constructed Wall3DColors, not from the theme's
				// locals. Every theme that reaches this point gives the 3D walls the same ambient,
				// diffuse, emissive and specular colors and the same grid stripes.
				View3D view3D = m_view3D;

				SetViewLightingColors(view3D, s.Ambient, s.Diffuse, s.Emissive, s.Specular, (float)s.SpecularPower, s.GridStrip1, s.GridStrip2);

				// 3D axes use tick3DColor and its half, quarter and eighth alpha versions instead
				// of the 2D tick colors. The drag nib color comes from dragNib3D.
				foreach (Axis3DBase a3Db in view3D.GetAxes())
				{
					a3Db.SetCurrentValue(AxisBase.AxisColorProperty, axis3DColor.ToPlat());
					a3Db.m_title.SetCurrentValue(Titles.TitleBase.ColorProperty, axisTitle.ToPlat());

					a3Db.m_majorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, tick3DColor.ToPlat());
					a3Db.m_minorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, tick3DColor_2.ToPlat());
					a3Db.m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, tick3DColor_4.ToPlat());
					a3Db.m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, tick3DColor_2_4.ToPlat());

					a3Db.SetCurrentValue(AxisBase.LabelsColorProperty, labelsColor.ToPlat());
					a3Db.m_axisDragNib.SetCurrentValue(AxisDragNib3D.ColorProperty, dragNib3D.ToPlat());
				}

				// 3D annotations take the full annotation set, including the fill gradient and
				// text color that XY annotations do not take.
				foreach (Annotation3D annotation3D in view3D.m_listAnnotations)
				{
					annotation3D.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, annotationBorder.ToPlat());
					annotation3D.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, annotationArrow.ToPlat());
					annotation3D.m_fill.SetCurrentValue(Fill.ColorProperty, annotationFill.ToPlat());
					annotation3D.m_fill.SetCurrentValue(Fill.GradientColorProperty, annotationFillGradient.ToPlat());
					annotation3D.m_textStyle.SetCurrentValue(AnnotationTextStyle.ColorProperty, annotationText.ToPlat());
				}

				// The 3D legend box is written to without a null check, unlike the legend boxes of
				// the other views.
				view3D.m_legendBox3D.m_fill.SetCurrentValue(Fill.ColorProperty, legendFill.ToPlat());
				view3D.m_legendBox3D.m_fill.SetCurrentValue(Fill.GradientColorProperty, legendFillGradient.ToPlat());
				view3D.m_legendBox3D.SetCurrentValue(LegendBoxBase.BorderColorProperty, legendBorder.ToPlat());
				view3D.m_legendBox3D.SetCurrentValue(LegendBox3D.CategoryColorProperty, legendCategory.ToPlat());
				view3D.m_legendBox3D.SetCurrentValue(LegendBoxBase.SeriesTitleColorProperty, legendSeriesTitle.ToPlat());
				view3D.m_legendBox3D.SetCurrentValue(LegendBoxBase.CheckBoxColorProperty, legendCheckBox.ToPlat());
				view3D.m_legendBox3D.SetCurrentValue(LegendBoxBase.CheckMarkColorProperty, legendCheckMark.ToPlat());
				view3D.m_legendBox3D.m_shadow.SetCurrentValue(Shadow.ColorProperty, legendShadow.ToPlat());
				view3D.m_legendBox3D.SetCurrentValue(LegendBoxBase.ValueLabelColorProperty, legendValueLabel.ToPlat());
				view3D.m_legendBox3D.SetCurrentValue(LegendBoxBase.UnitsColorProperty, legendUnits.ToPlat());
			}

			// Smith and polar axes take their base color from axisRoundColor. The Smith labels
			// reuse the common labelsColor.
			RenderingDefinitions.ColorRD smithAxisColor = axisRoundColor;
			RenderingDefinitions.ColorRD smithLabelsColor = labelsColor;
			RenderingDefinitions.ColorRD gridBase = axisRoundColor;

			// The round views use fixed alphas instead of the theme's tick alpha: colorAlpha 160,
			// colorAlphaHalf 80, gridAlpha 80 and colorAlphaQuarter 40. These feed
			// ColorRDWithAlpha together with gridBase for ticks and grids.
			int colorAlpha = 160;
			int colorAlphaHalf = colorAlpha / 2;
			int gridAlpha = colorAlphaHalf;
			int colorAlphaQuarter = gridAlpha / 2;

			// Color theme view background, axes and custom drawings.
			if (m_viewPolar != null)
			{
				ViewPolar viewPolar = m_viewPolar;
				if (viewPolar.m_fillGraph != null)
				{
					viewPolar.m_fillGraph.SetCurrentValue(Fill.ColorProperty, graphFill.ToPlat());
					viewPolar.m_fillGraph.SetCurrentValue(Fill.GradientColorProperty, graphFillGradient.ToPlat());
				}


				// Round views get their zoom options from GetZoomPanOptionsRound2. Inside a
				// non-null result, the four zoom styles are written without checking each one,
				// unlike the XY view.
				ZoomPanOptionsRound vv = viewPolar.GetZoomPanOptionsRound2();
				if (vv != null)
				{
					vv.m_zoomRectLine.SetCurrentValue(LineStyle.ColorProperty, zoomRectLine.ToPlat());
					vv.m_zoomOutRectLine.SetCurrentValue(LineStyle.ColorProperty, zoomOutRectLine.ToPlat());

					vv.m_zoomRectFill.SetCurrentValue(Fill.ColorProperty, zoomRectFill.ToPlat());
					vv.m_zoomOutRectFill.SetCurrentValue(Fill.ColorProperty, zoomOutRectFill.ToPlat());
				}

				// Annotations.
				foreach (AnnotationPolar annotationPolar in viewPolar.m_listAnnotations)
				{
					annotationPolar.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, annotationBorder.ToPlat());
					annotationPolar.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, annotationArrow.ToPlat());
					annotationPolar.m_fill.SetCurrentValue(Fill.ColorProperty, annotationFill.ToPlat());
					annotationPolar.m_fill.SetCurrentValue(Fill.GradientColorProperty, annotationFillGradient.ToPlat());
					annotationPolar.m_textStyle.SetCurrentValue(AnnotationTextStyle.ColorProperty, annotationText.ToPlat());
				}
				// Each polar axis draws its line, title and grid labels in axisRoundColor. Its
				// ticks and grids use gridBase at the fixed alphas: major ticks 160, minor ticks
				// 80, angular and major grid 80, and minor grid 40.
				foreach (AxisPolar axisPolar in viewPolar.Axes)
				{
					axisPolar.SetCurrentValue(AxisRoundBase.AxisColorProperty, axisRoundColor.ToPlat());

					axisPolar.m_gridOptionsAngular.SetCurrentValue(GridOptionsRound.LabelsColorProperty, labelsColor.ToPlat());
					axisPolar.m_gridOptionsAngular.SetCurrentValue(GridOptions.ColorProperty, ColorRDWithAlpha(gridBase, gridAlpha).ToPlat());
					axisPolar.m_title.SetCurrentValue(Titles.TitleBase.ColorProperty, axisRoundColor.ToPlat());
					// The scale nib is axisRoundColor passed through CalculateGradient with White
					// and 30, not the theme's scaleNib color used on XY axes.
					axisPolar.m_scaleNib.SetCurrentValue(AxisDragNib.ColorProperty, axisRoundColor.CalculateGradient(RenderingDefinitions.ColorRD.White, 30).ToPlat());
					axisPolar.m_units.SetCurrentValue(Titles.TitleBase.ColorProperty, axisTitle.ToPlat());

					axisPolar.m_majorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ColorRDWithAlpha(gridBase, colorAlpha).ToPlat());
					axisPolar.m_minorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ColorRDWithAlpha(gridBase, colorAlphaHalf).ToPlat());
					// The major and minor grids take two properties each: a labels color set to
					// axisRoundColor, and a line color from gridBase at the fixed alphas.
					axisPolar.m_majorGrid.SetCurrentValue(GridOptionsRound.LabelsColorProperty, axisRoundColor.ToPlat());
					axisPolar.m_minorGrid.SetCurrentValue(GridOptionsRound.LabelsColorProperty, axisRoundColor.ToPlat());
					axisPolar.m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, ColorRDWithAlpha(gridBase, gridAlpha).ToPlat());
					axisPolar.m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, ColorRDWithAlpha(gridBase, colorAlphaQuarter).ToPlat());
				}

				int i2 = 0;
				// Polar point line series cycle through the palette with their own counter i2,
				// using the same shading rule as XY line series.
				foreach (PointLineSeriesPolar line in viewPolar.PointLineSeries)
				{
					if (hasExtraLineShading)
					{
						line.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, listLineColors[i2 % listLineColors.Length].CalculateGradient(lineShade, 50).ToPlat());
					}
					else
					{
						line.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, listLineColors[i2 % listLineColors.Length].ToPlat());
					}
					++i2;
				}

				// Area series are indexed by position, so the loop index doubles as the palette
				// index. Their fills ignore hasExtraLineShading: the fill is the plain palette
				// color at areaAlpha 160, and the outline is that color passed through
				// CalculateGradient with White and 30.
				AreaSeriesPolarCollection areaSeriesPolarCollection1 = viewPolar.m_listAreaSeriesPolar;
				for (int i4 = 0; i4 < areaSeriesPolarCollection1.Count; i4++)
				{
					// The palette entry is cast to Color, given the area alpha through
					// ColorWithAlpha and converted with ToCurrentPlat. This is a different path
					// from the ToPlat calls used everywhere else.
					areaSeriesPolarCollection1[i4].SetCurrentValue(AreaSeriesPolar.FillColorProperty, ColorWithAlpha((Color)listLineColors[i4 % listLineColors.Length], areaAlpha).ToCurrentPlat());
					areaSeriesPolarCollection1[i4].m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, listLineColors[i4 % listLineColors.Length].CalculateGradient(RenderingDefinitions.ColorRD.White, 30).ToPlat());
				}

				// The polar legend box gets fill, border, category, title, check box, check mark
				// and shadow colors. Value label and units colors are not set here.
				if (viewPolar.m_legendBox != null)
				{
					viewPolar.m_legendBox.m_fill.SetCurrentValue(Fill.ColorProperty, legendFill.ToPlat());
					viewPolar.m_legendBox.m_fill.SetCurrentValue(Fill.GradientColorProperty, legendFillGradient.ToPlat());
					viewPolar.m_legendBox.SetCurrentValue(LegendBoxBase.BorderColorProperty, legendBorder.ToPlat());
					viewPolar.m_legendBox.SetCurrentValue(LegendBoxPolar.CategoryColorProperty, legendCategory.ToPlat());
					viewPolar.m_legendBox.SetCurrentValue(LegendBoxBase.SeriesTitleColorProperty, legendSeriesTitle.ToPlat());
					viewPolar.m_legendBox.SetCurrentValue(LegendBoxBase.CheckBoxColorProperty, legendCheckBox.ToPlat());
					viewPolar.m_legendBox.SetCurrentValue(LegendBoxBase.CheckMarkColorProperty, legendCheckMark.ToPlat());
					viewPolar.m_legendBox.m_shadow.SetCurrentValue(Shadow.ColorProperty, legendShadow.ToPlat());
				}
			}

			// Color theme view background, axes and custom drawings.
			if (m_viewSmith != null)
			{
				// The Smith view has one axis, m_Axis, instead of a list. Its real, imaginary and
				// angular grids all share gridBase at alpha 80.
				ViewSmith viewSmith = m_viewSmith;
				if (viewSmith.m_fillGraph != null)
				{
					viewSmith.m_fillGraph.SetCurrentValue(Fill.ColorProperty, graphFill.ToPlat());
					viewSmith.m_fillGraph.SetCurrentValue(Fill.GradientColorProperty, graphFillGradient.ToPlat());
				}

				ZoomPanOptionsRound ww = viewSmith.GetZoomPanOptionsRound2();
				if (ww != null)
				{
					ww.m_zoomRectLine.SetCurrentValue(LineStyle.ColorProperty, zoomRectLine.ToPlat());
					ww.m_zoomOutRectLine.SetCurrentValue(LineStyle.ColorProperty, zoomOutRectLine.ToPlat());

					ww.m_zoomRectFill.SetCurrentValue(Fill.ColorProperty, zoomRectFill.ToPlat());
					ww.m_zoomOutRectFill.SetCurrentValue(Fill.ColorProperty, zoomOutRectFill.ToPlat());
				}

				viewSmith.m_Axis.m_GridOptionsReal.SetCurrentValue(GridOptions.ColorProperty, ColorRDWithAlpha(gridBase, gridAlpha).ToPlat());
				viewSmith.m_Axis.m_gridOptionsAngular.SetCurrentValue(GridOptions.ColorProperty, ColorRDWithAlpha(gridBase, gridAlpha).ToPlat());

				viewSmith.m_Axis.m_gridOptionsAngular.SetCurrentValue(GridOptionsRound.LabelsColorProperty, smithLabelsColor.ToPlat());
				// Angular ticks use gridBase at alpha 160, the same as major ticks on polar axes.
				viewSmith.m_Axis.m_AngularTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ColorRDWithAlpha(gridBase, colorAlpha).ToPlat());
				viewSmith.m_Axis.m_GridOptionsReal.SetCurrentValue(GridOptionsRound.LabelsColorProperty, smithLabelsColor.ToPlat());
				viewSmith.m_Axis.m_GridOptionsImg.SetCurrentValue(GridOptionsRound.LabelsColorProperty, smithLabelsColor.ToPlat());
				viewSmith.m_Axis.m_GridOptionsImg.SetCurrentValue(GridOptions.ColorProperty, ColorRDWithAlpha(gridBase, gridAlpha).ToPlat());
				// Both the units title and the axis line take smithAxisColor, which equals
				// axisRoundColor here.
				viewSmith.m_Axis.m_units.SetCurrentValue(Titles.TitleBase.ColorProperty, smithAxisColor.ToPlat());
				viewSmith.m_Axis.SetCurrentValue(AxisRoundBase.AxisColorProperty, smithAxisColor.ToPlat());

				// Annotations.
				foreach (AnnotationSmith annotationSmith in viewSmith.m_listAnnotations)
				{
					annotationSmith.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, annotationBorder.ToPlat());
					annotationSmith.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, annotationArrow.ToPlat());
					annotationSmith.m_fill.SetCurrentValue(Fill.ColorProperty, annotationFill.ToPlat());
					annotationSmith.m_fill.SetCurrentValue(Fill.GradientColorProperty, annotationFillGradient.ToPlat());
					annotationSmith.m_textStyle.SetCurrentValue(AnnotationTextStyle.ColorProperty, annotationText.ToPlat());
				}

				// The Smith legend box is themed like the polar one but without a category color.
				if (viewSmith.m_legendBox != null)
				{
					viewSmith.m_legendBox.m_fill.SetCurrentValue(Fill.ColorProperty, legendFill.ToPlat());
					viewSmith.m_legendBox.m_fill.SetCurrentValue(Fill.GradientColorProperty, legendFillGradient.ToPlat());
					viewSmith.m_legendBox.SetCurrentValue(LegendBoxBase.BorderColorProperty, legendBorder.ToPlat());
					viewSmith.m_legendBox.SetCurrentValue(LegendBoxBase.SeriesTitleColorProperty, legendSeriesTitle.ToPlat());
					viewSmith.m_legendBox.SetCurrentValue(LegendBoxBase.CheckBoxColorProperty, legendCheckBox.ToPlat());
					viewSmith.m_legendBox.SetCurrentValue(LegendBoxBase.CheckMarkColorProperty, legendCheckMark.ToPlat());
					viewSmith.m_legendBox.m_shadow.SetCurrentValue(Shadow.ColorProperty, legendShadow.ToPlat());
				}
			}

			// Color theme view background, axes and custom drawings.
			if (m_viewPie3D != null)
			{
				// The 3D pie view themes its annotations, slices and legend box, each only when
				// its list or object is present.
				ViewPie3D viewPie3D = m_viewPie3D;
				if (viewPie3D.m_listAnnotations != null)
				{
					// Annotations.
					foreach (Annotation3DPie annotation3DPie in viewPie3D.m_listAnnotations)
					{
						annotation3DPie.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, annotationBorder.ToPlat());
						annotation3DPie.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, annotationArrow.ToPlat());
						annotation3DPie.m_fill.SetCurrentValue(Fill.ColorProperty, annotationFill.ToPlat());
						annotation3DPie.m_fill.SetCurrentValue(Fill.GradientColorProperty, annotationFillGradient.ToPlat());
						annotation3DPie.m_textStyle.SetCurrentValue(AnnotationTextStyle.ColorProperty, annotationText.ToPlat());
					}
				}

				int i3 = 0;
				if (viewPie3D.m_listPieItems != null)
				{
					// Pie slices take palette colors in order with the same wrap-around and
					// optional lineShade step as line series. With a five-entry palette, the sixth
					// slice reuses the first color.
					foreach (PieSlice ys in viewPie3D.m_listPieItems)
					{
						if (hasExtraLineShading)
						{
							ys.SetCurrentValue(PieSlice.ColorProperty, listLineColors[i3 % listLineColors.Length].CalculateGradient(lineShade, 50).ToPlat());
						}
						else
						{
							ys.SetCurrentValue(PieSlice.ColorProperty, listLineColors[i3 % listLineColors.Length].ToPlat());
						}
						++i3;
					}
				}

				// The pie legend box also gets value label and units colors, which the polar and
				// Smith legend boxes do not receive.
				if (viewPie3D.m_legendBox3DPie != null)
				{
					viewPie3D.m_legendBox3DPie.m_fill.SetCurrentValue(Fill.ColorProperty, legendFill.ToPlat());
					viewPie3D.m_legendBox3DPie.m_fill.SetCurrentValue(Fill.GradientColorProperty, legendFillGradient.ToPlat());
					viewPie3D.m_legendBox3DPie.SetCurrentValue(LegendBoxBase.BorderColorProperty, legendBorder.ToPlat());
					viewPie3D.m_legendBox3DPie.SetCurrentValue(LegendBoxBase.SeriesTitleColorProperty, legendSeriesTitle.ToPlat());
					viewPie3D.m_legendBox3DPie.SetCurrentValue(LegendBoxBase.CheckBoxColorProperty, legendCheckBox.ToPlat());
					viewPie3D.m_legendBox3DPie.SetCurrentValue(LegendBoxBase.CheckMarkColorProperty, legendCheckMark.ToPlat());
					viewPie3D.m_legendBox3DPie.m_shadow.SetCurrentValue(Shadow.ColorProperty, legendShadow.ToPlat());
					viewPie3D.m_legendBox3DPie.SetCurrentValue(LegendBoxBase.ValueLabelColorProperty, legendValueLabel.ToPlat());
					viewPie3D.m_legendBox3DPie.SetCurrentValue(LegendBoxBase.UnitsColorProperty, legendUnits.ToPlat());
				}
			}

			// Color theme scrollbar.
			foreach (HorizontalScrollBar horizontalScrollBar in m_listHorizontalScrollBars)
			{
				// Horizontal scroll bars take the theme's scroll colors for the background fill,
				// the two border colors, the arrow button shape and symbol, and the thumb. This
				// loop runs even when no view exists.
				horizontalScrollBar.m_backgroundFill.SetCurrentValue(Fill.ColorProperty, scrollFill.ToPlat());
				horizontalScrollBar.m_backgroundFill.SetCurrentValue(Fill.GradientColorProperty, scrollFillGradient.ToPlat());
				horizontalScrollBar.m_border.SetCurrentValue(Border.Color1Property, scrollBorder1.ToPlat());
				horizontalScrollBar.m_border.SetCurrentValue(Border.Color2Property, scrollBorder2.ToPlat());
				horizontalScrollBar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, buttonBorder.ToPlat());
				horizontalScrollBar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, buttonColor1.ToPlat());
				horizontalScrollBar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, buttonColor2.ToPlat());
				horizontalScrollBar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, symbolColor1.ToPlat());
				horizontalScrollBar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, symbolColor2.ToPlat());
				horizontalScrollBar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, symbolBorder.ToPlat());
				horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, thumbBorder.ToPlat());
				horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, thumbColor1.ToPlat());
				horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, thumbColor2.ToPlat());
			}

			// Color theme scrollbar.
			foreach (VerticalScrollBar verticalScrollBar in m_listVerticalScrollBars)
			{
				// Vertical scroll bars get exactly the same colors as the horizontal ones, so any
				// change to one loop has to be repeated in the other to keep both kinds of bar
				// matching.
				verticalScrollBar.m_backgroundFill.SetCurrentValue(Fill.ColorProperty, scrollFill.ToPlat());
				verticalScrollBar.m_backgroundFill.SetCurrentValue(Fill.GradientColorProperty, scrollFillGradient.ToPlat());
				verticalScrollBar.m_border.SetCurrentValue(Border.Color1Property, scrollBorder1.ToPlat());
				verticalScrollBar.m_border.SetCurrentValue(Border.Color2Property, scrollBorder2.ToPlat());
				verticalScrollBar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, buttonBorder.ToPlat());
				verticalScrollBar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, buttonColor1.ToPlat());
				verticalScrollBar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, buttonColor2.ToPlat());
				verticalScrollBar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, symbolColor1.ToPlat());
				verticalScrollBar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, symbolColor2.ToPlat());
				verticalScrollBar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, symbolBorder.ToPlat());
				verticalScrollBar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, thumbBorder.ToPlat());
				verticalScrollBar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, thumbColor1.ToPlat());
				verticalScrollBar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, thumbColor2.ToPlat());
			}
		}
	}
	#endregion
}
