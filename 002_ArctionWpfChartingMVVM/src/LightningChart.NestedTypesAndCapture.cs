/*
 * Nested types and the touch, window-message and capture members of the chart control. ThemeBasics
 * holds a color theme's settings and fills them in its constructor with a dark default theme,
 * including a ten-step value palette and a Wall3DColors instance for the 3D walls.
 * OnManipulationDelta turns WPF touch manipulation into chart zoom and pan: it accumulates scale
 * and translation in instance fields across events, redraws at most once every 20 ms, and resets
 * those accumulators after each redraw. A window hook reacts to DPI and display changes.
 * CaptureToBitmap feeds SaveToFile, which picks an encoder from the file name or writes a metafile
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.TextFormatting;
using System.Windows.Interop;
using System.IO;
using System.Windows.Threading;
using System.Xaml;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
	public sealed partial class LightningChart: ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
		/// <summary>
		/// Bag of theme colors and options. The constructor sets every default, so a new instance
		/// is a complete dark theme; Dispose releases the owned palette.
		/// </summary>
		public class ThemeBasics: IDisposable
		{
			//Color Generator's control variables and results
			public double MasterHueDeg { get; set; } //start hue, 5 = red ,30 = orange, 70 = yellow, 125 = green, 180 = cyan, 210 = azure , 240 = blue, 270 = violet, 320 = pink
			/// <summary>
			/// Integer hue step; the default 333 / 14 is integer division and gives 23.
			/// </summary>
			public int SliceHueStep { get; set; }
			public double ColorStrength { get; set; } //0 - 1 gets the color, or the gray tone if zero
			public double ColorSaturation { get; set; } //1-0 removes color, turns image to gray tone
			/// <summary>
			/// Keeps the hue-based axis coloring on or off; defaults to true.
			/// </summary>
			public bool MultiColorAxis	{get;set;}
			public bool MultiColorSeries{get;set;}
			public Color SectorSingleColor { get; set; }
			public int AlphaLevel { get; set; } //0 - 255 = 0x00 - 0xff alpha channel
			/// <summary>
			/// Recomputed on every get from MasterHueDeg, ColorSaturation and ColorStrength with
			/// full alpha, so it follows those properties without being stored.
			/// </summary>
			public Color masterColor {	get { return ChartTools.ColorHSVA(MasterHueDeg, ColorSaturation, ColorStrength, 1); }	}
			
			public Color darkLightBlendColor {get;set;}
			/// <summary>
			/// The setter raises CustomPaletteStepsChanged, so replacing the array marks it as
			/// changed. Editing an element of the existing array does not raise the flag.
			/// </summary>
			public Color[] customPaletteSteps {get{return _customPaletteSteps;}
				set 
				{
					_customPaletteSteps = value; 
					CustomPaletteStepsChanged = true;
				}
			}
			/// <summary>
			/// Backing array; writing it directly skips the change flag.
			/// </summary>
			internal Color[] _customPaletteSteps;
			/// <summary>
			/// Set by the customPaletteSteps setter and cleared at the end of construction.
			/// </summary>
			internal bool CustomPaletteStepsChanged { get; set; }
			public BitmapFillLayout DynamicBackgroundLayout { get; set; }
			public BitmapFrame CustomDynamicBackgroundImage { get; set; }
			public DynamicBackgroundImage DynamicBackgroundImage { get; set; }
			public RectFillStyle DynamicBackgroundFillStyle { get; set; }
			public Color GridColor { get; set; }
			public bool ForceLabelsWhite { get; set; }
			public Color ZoomRectcolor { get; set; }
			public Color ColorToGradient { get; set; }
			public double GradientStrength { get; set; }
			public Color BorderColor { get; set; }
			public Color BackgroundColor { get; set; }
			public Color BackgroundGradientColor { get; set; }
			public Color GraphBackgroundColor { get; set; }
			public Color GraphBackgroundGradientColor { get; set; }
			public Color LegendFillColor { get; set; }
			public Color LegendFillGradientColor { get; set; }
			public Color AxisTitleColor { get; set; }
			public Color AxisLabelColor { get; set; }
			public Color AxisColor { get; set; }
			public Color ChartTitleColor { get; set; }
			public Color LegendTextColor { get; set; }
			public Color AnnotationTextColor { get; set; }
			public Color AnnotationBorderColor { get; set; }
			public Color ScrollBarFrontFillColor { get; set; }
			public Color ScrollBarBackgroundFillColor { get; set; }
			public Color MarkerSingleColor { get; set; }
			public Wall3DColors View3DWallsColoring { get; set; }
			public ValueRangePalette CustomPalette { get; set; }
			public Color DataCursorResultTableTextColor { get; set; }
			/// <summary>
			/// Fills every property with the default dark theme. Colors come from cslny, cslod and
			/// ChartTools.ColorHSVA as they stand.
			/// </summary>
			public ThemeBasics()
			{
				this.CustomDynamicBackgroundImage = null;
				this.DynamicBackgroundLayout = BitmapFillLayout.Tile;
				this.MultiColorAxis = true;
				this.MultiColorSeries = true;
				// Each theme gets its own Wall3DColors, so changing one theme's walls does not
				// affect another theme.
				this.View3DWallsColoring = new LightningChart.Wall3DColors();
				this.DynamicBackgroundImage = DynamicBackgroundImage.BrickWall;
				this.DynamicBackgroundFillStyle = RectFillStyle.ColorOverBitmap;
				// Evaluates to 23, because both operands are int.
				this.SliceHueStep = 333 / 14;
				this.AlphaLevel = 0x7f;
				this.BorderColor = LightningChart.cslny(0x7f, 0x7f, 0x7f, 1.00);
				this.MarkerSingleColor = LightningChart.cslny(0x1e, 0xff, 0x1e, 1.00);
				this.GridColor = LightningChart.cslny(200, 200, 200, 0.18);
				 
				this.ColorStrength = 1.0; //0 - 1 its about color value 
				this.SectorSingleColor = ChartTools.ColorHSVA(80, 1.0, 1.0, 0.5);
				this.AxisColor = LightningChart.cslny(0xfe, 0xe7, FeatureNumberTraderPro, 1.00);
				this.ColorSaturation = 1.00; //1-0 removes color, turns image to gray tone
				this.ZoomRectcolor = LightningChart.cslny(255, 255, 255, 1.00);
				this.ForceLabelsWhite = false;
				this.ColorToGradient = LightningChart.cslny(100, 100, 100, 1.00);
				this.GradientStrength = 35.0;
				// Dark backgrounds whose last argument is below 1, unlike the 1.00 used for most
				// other colors here.
				this.BackgroundColor = LightningChart.cslny(0, 0, 0, 0.819607843137255);
				this.BackgroundGradientColor = LightningChart.cslny(0, 0, 0, 0.705882352941176);
				this.GraphBackgroundColor = LightningChart.cslny(20, 20, 20, 0.819607843137255);
				this.GraphBackgroundGradientColor = LightningChart.cslny(0, 0, 0, 0.819607843137255);
				this.LegendFillColor = LightningChart.cslny(80, 80, 80, 130);
				this.LegendFillGradientColor = LightningChart.cslny(30, 30, 30, 130);
				// Clearing first leaves exactly the ten steps added below, starting from MinValue
				// 0.
				this.CustomPalette = new ValueRangePalette();
				this.CustomPalette.Steps.Clear();
				this.CustomPalette.MinValue = 0;
				// Step MaxValue limits rise 1, 20, 30 … 100. The hues run 283, 253, 219, 181, 130,
				// 77, 43 and 9, then 353 and 326, with full saturation and value throughout.
				this.CustomPalette.Steps.Add(new PaletteStep { MaxValue = 1, Color = ChartTools.ColorHSVA(283, 1.00, 1.00, 1.00) });
				this.CustomPalette.Steps.Add(new PaletteStep { MaxValue = 20, Color = ChartTools.ColorHSVA(253, 1.00, 1.00, 1.00) });
				this.CustomPalette.Steps.Add(new PaletteStep { MaxValue = 30, Color = ChartTools.ColorHSVA(219, 1.00, 1.00, 1.00) });
				this.CustomPalette.Steps.Add(new PaletteStep { MaxValue = 40, Color = ChartTools.ColorHSVA(181, 1.00, 1.00, 1.00) });
				this.CustomPalette.Steps.Add(new PaletteStep { MaxValue = 50, Color = ChartTools.ColorHSVA(130, 1.00, 1.00, 1.00) });
				this.CustomPalette.Steps.Add(new PaletteStep { MaxValue = 60, Color = ChartTools.ColorHSVA(77, 1.00, 1.00, 1.00) });
				this.CustomPalette.Steps.Add(new PaletteStep { MaxValue = 70, Color = ChartTools.ColorHSVA(43, 1.00, 1.00, 1.00) });
				this.CustomPalette.Steps.Add(new PaletteStep { MaxValue = 80, Color = ChartTools.ColorHSVA(9, 1.00, 1.00, 1.00) });
				this.CustomPalette.Steps.Add(new PaletteStep { MaxValue = 90, Color = ChartTools.ColorHSVA(353, 1.00, 1.00, 1.00) });
				this.CustomPalette.Steps.Add(new PaletteStep { MaxValue = 100, Color = ChartTools.ColorHSVA(326, 1.00, 1.00, 1.00) });			
				this.MasterHueDeg = 30; //start hue, 5 = red ,30 = orange, 70 = yellow, 125 = green, 180 = cyan, 210 = azure , 240 = blue, 270 = violet, 320 = pink			
				this.AxisTitleColor = LightningChart.cslny(0xfe, 0xe7, FeatureNumberTraderPro, 1.00);
				this.AxisLabelColor = LightningChart.cslny(0xfe, 0xe7, FeatureNumberTraderPro, 1.00);
				this.ChartTitleColor = LightningChart.cslny(255, 0xa5, 0x00, 1.00);
				 
				// Legend text comes from cslod applied to a white and a hue-0 color with weight
				// 0.3. The annotation and scroll bar colors below use the same form with 0.5.
				this.LegendTextColor = LightningChart.cslod(LightningChart.cslny(255, 255, 255, 1.00), ChartTools.ColorHSVA(0, 1.00, 1.00, 1), 0.3);
				this.AnnotationBorderColor = LightningChart.cslod(LightningChart.cslny(0, 0, 0, 1.00), ChartTools.ColorHSVA(0, 1.00, 1.00, 1), 0.5);
				this.ScrollBarBackgroundFillColor = LightningChart.cslod(LightningChart.cslny(0, 0, 0, 1.00) , ChartTools.ColorHSVA(45, 1.00, 1.00, 1), 0.5);
				this.ScrollBarFrontFillColor = LightningChart.cslod(LightningChart.cslny(0, 0, 0, 1.00), ChartTools.ColorHSVA(330, 1.00, 1.00, 1), 0.5);
				this.AnnotationTextColor = LightningChart.cslny(255, 255, 255, 1.00);
				this.darkLightBlendColor = LightningChart.cslny(255, 255, 255, 255);
				// Assigning through the property sets CustomPaletteStepsChanged to true as a side
				// effect.
				this.customPaletteSteps = new Color[] {
					ChartTools.ColorHSVA(-10, 1.0, 1.0, 1.0), 
					ChartTools.ColorHSVA(45, 0.00, 1.0, 1.0),
					ChartTools.ColorHSVA(-45, 1.0, 1.0, 1.0)
				};
				 // Resets the flag raised by the assignment above, so a fresh theme does not
				 // report its default steps as a change.
				 this.CustomPaletteStepsChanged = false;
				this.DataCursorResultTableTextColor = ChartTools.ConvertFromString("#000000");
			}
			/// <summary>
			/// Disposes the palette, then drops it and the background image. A second call finds
			/// CustomPalette null and only reassigns nulls.
			/// </summary>
			public void Dispose()
			{
				if(this.CustomPalette != null)
					this.CustomPalette.Dispose();
				this.CustomPalette = null;
				this.CustomDynamicBackgroundImage = null;
			}
		}
		/// <summary>
		/// Custom wall colors in 3D world.
		/// </summary>
		public class Wall3DColors
		{
			/// <summary>
			/// Color of the grid's base.
			/// </summary>
			public Color GridStrip1 { get; set; }

			/// <summary>
			/// Color of the strips on the base which are painted with another color.
			/// </summary>
			public Color GridStrip2 { get; set; }

			/// <summary>
			/// Ambient light setting for the wall's material.
			/// </summary>
			public Color Ambient { get; set; }

			/// <summary>
			/// Specular light setting for the wall's material.
			/// </summary>
			public Color Specular { get; set; }

			/// <summary>
			/// Diffuse light setting for the wall's material.
			/// </summary>
			public Color Diffuse { get; set; }

			/// <summary>
			/// Emissive light setting for the wall's material.
			/// </summary>
			public Color Emissive { get; set; }

			/// <summary>
			/// Specular light power setting for the wall's material.
			/// </summary>
			public double SpecularPower { get; set; }

			/// <summary>
			/// Default wall look: both grid strips use alpha 0xe2, ambient and emissive are opaque
			/// black, specular is mid gray and diffuse is light gray, with a specular power of 5.
			/// </summary>
			public Wall3DColors()
			{
				this.GridStrip1 = Color.FromArgb(0xe2, 80, 80, 80);
				this.GridStrip2 = Color.FromArgb(0xe2, 30, 30, 30);
				this.Ambient = Color.FromArgb(255, 0, 0, 0);
				this.Emissive = Color.FromArgb(255, 0, 0, 0);
				this.Specular = Color.FromArgb(255, 169, 169, 169);
				this.Diffuse = Color.FromArgb(255, 220, 220, 220);				
				this.SpecularPower = 5;			
			}
		}

		// Selected renderer and whether hardware rendering is used
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes")]
		private struct RenderTarget
		{
			/// <summary>
			/// Only the two modes handled in GetDeviceType and FeatureNumber are supported; any
			/// other mode makes both throw NotImplementedException.
			/// </summary>
			public yvqeb Mode;
			public bool Hardware;

			/// <summary>
			/// Maps the mode and Hardware flag to a device type. For example, Mode lblse with
			/// Hardware false gives SoftwareOnlyD11.
			/// </summary>
			public RendererDeviceType GetDeviceType()
			{
				switch (this.Mode)
				{
					case yvqeb.lblsf:
						return this.Hardware ? RendererDeviceType.HardwareOnlyD9 : RendererDeviceType.SoftwareOnlyD9;
					case yvqeb.lblse:
						return this.Hardware ? RendererDeviceType.HardwareOnlyD11 : RendererDeviceType.SoftwareOnlyD11;
					default:
						throw new NotImplementedException(ryehn.relyo(3860));
				}
			}

			/// <summary>
			/// Returns 9 for lblsf and the FeatureNumberViewPie3D constant for lblse; throws for
			/// any other mode.
			/// </summary>
			public int FeatureNumber
			{
				get
				{
					if (this.Mode == yvqeb.lblsf)
						return 9;
					else if (this.Mode == yvqeb.lblse)
						return FeatureNumberViewPie3D;
					else
						throw new NotImplementedException(ryehn.relyo(3886));
				}
			}
		}

		/// <summary>
		/// Plain mutable holder for a set of render-related values: map optimization, pixel size,
		/// margin, update type, state flags, file name and antialias options.
		/// </summary>
		private class StoredRenderSettings
		{
			public Arction.Wpf.ChartingMVVM.Maps.Map.RenderingOptimization MapOptimization;
			public int Width;
			public int Height;
			public Thickness Margin;
			public ChartUpdateTypes UpdateType;
			public bool Enabled;
			public bool Suspended;
			public bool Pending;
			public string FileName;
			public BitmapAntialiasOptions AntialiasOptions;
		}

		/// <summary>
		/// Converts a touch manipulation step into zoom and pan. It keeps running state in fields:
		/// rdxst accumulates scale, rdxoi accumulates translation, rdxor holds the last two touch
		/// points and rdxos the current ones. rdxpb times the gap between redraws.
		/// </summary>
		protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
        {
            // An incomplete event is reported through cslvn and passed on to the base without
            // changing any state.
            if (e == null || e.DeltaManipulation == null || e.Device == null || e.Manipulators == null)
            {
                cslvn(MessageSeverity.Information, MessageType.InvalidPropertySetting, "ManipulationDeltaEventArgs argument is invalid", ryehn.relyo(3687), null, false, null);
                base.OnManipulationDelta(e); return;
            }
            // The manipulator collection is only enumerable, so it is counted by iteration.
            var c = 0;
            foreach (var manipulator in e.Manipulators) c++;
            // More than two manipulators are reported and then treated as two.
            if (c > 2)
            {
                cslvn(MessageSeverity.Information, MessageType.InvalidPropertySetting, "Only two manipulators maximum are supported", ryehn.relyo(3800), null, false, null);
                c = 2;
            }
            // With fewer than two fingers, the event is ignored unless rdxss or rdxsr is already
            // set. A non-inertial single touch is cancelled so it does not start a manipulation.
            if (c < 2)
                if (!rdxss && !rdxsr)
                {
                    if (!e.IsInertial)
                        e.Cancel();
                    base.OnManipulationDelta(e);
                    return;
                }
            // Scale multiplies into the accumulator and translation adds to it, so the motion of
            // events skipped by the throttle below is kept.
            rdxst.X *= e.DeltaManipulation.Scale.X;
            rdxst.Y *= e.DeltaManipulation.Scale.Y;
            // With right-to-left flow the X translation is subtracted, so panning follows the
            // mirrored layout.
            if (FlowDirection == System.Windows.FlowDirection.LeftToRight)
                rdxoi.X += (float)(e.DeltaManipulation.Translation.X * rdxmv);
            else
                rdxoi.X -= (float)(e.DeltaManipulation.Translation.X * rdxmv);
            // Translation is scaled per axis by rdxmv and rdxmw.
            rdxoi.Y += (float)(e.DeltaManipulation.Translation.Y * rdxmw);
            // limit rendering to maximum 50 fps
            if (rdxpb.ElapsedMilliseconds < 20)
            {
                base.OnManipulationDelta(e);
                return;
            }
            // Marks the manipulation as active, so later single-finger events are no longer
            // ignored by the check above.
            rdxsr = true;
            bool setMouseDown = false, doZoom = false, doPan = false;
            var savedCounter = rdxns;
            // When csmmd returns NaN, the stored previous points are moved to the current ones so
            // the next delta starts from here, and nothing is applied.
            var distanceTouch = csmmd(e);
            if (Double.IsNaN(distanceTouch))
            {
                rdxor[0] = rdxos[0];
                rdxor[1] = rdxos[1];
                base.OnManipulationDelta(e);
                return;
            }
            // On the first handled event, the previous and pinch-baseline points are both seeded
            // with the current points, and csmme is called with them.
            if (!rdxou)
            {
                rdxou = true;
                rdxov = true;
                rdxor[0] = rdxos[0];
                rdxor[1] = rdxos[1];
                rdxot[0] = rdxos[0];
                rdxot[1] = rdxos[1];
                csmme(rdxos);
            }
            // The default sensitivity of 2.0 is replaced by the active view's multi-touch
            // sensitivity for ViewXY, View3D and ViewPie3D.
            var m_dZoomFactor = 2.0;
            if (m_chartType == ActiveView.ViewXY)
            {
                m_dZoomFactor = m_viewXY.m_zoomPanOptions.m_dMultiTouchSensitivity;
            }
            else if (m_chartType == ActiveView.View3D)
            {
                m_dZoomFactor = m_view3D.m_zoomPanOptions.m_dMultiTouchSensitivity;
            }
            else if (m_chartType == ActiveView.ViewPie3D)
            {
                m_dZoomFactor = m_viewPie3D.m_zoomPanOptions.m_dMultiTouchSensitivity;
            }
            // rdxor is not updated on this early return, so small moves add up over several events
            // until they pass rdxow times the sensitivity.
            if (MathRoutines.inggx(rdxos[0], rdxor[0]) + MathRoutines.inggx(rdxos[1], rdxor[1]) < rdxow * m_dZoomFactor)
            {
                // we're too close to each other, not projecting anything yet
                base.OnManipulationDelta(e);
                return;
            }

            // let's convert the motion into a mouse-XX-mode format
            var deltaX = (rdxor[0].X - rdxos[0].X + rdxor[1].X - rdxos[1].X) / 2f;
            var deltaY = (rdxos[0].Y - rdxor[0].Y + rdxos[1].Y - rdxor[1].Y) / 2f;
            // and swap the old and new mouse positions
            rdxor[0] = rdxos[0];
            rdxor[1] = rdxos[1];
            // store mouse position
            rdxof = (rdxor[0].X + rdxor[1].X) / 2f;
            rdxog = (rdxor[0].Y + rdxor[1].Y) / 2f;
            // cslxe decides whether this step zooms, pans, or neither. With neither, the event
            // goes to the base and the state is left as it is.
            if (!cslxe(ref doZoom, ref doPan))
            {
                base.OnManipulationDelta(e);
                return;
            }
            // Passed to cslvp below; nothing in this method changes it from 0.
            uint vi = 0;
            if (doZoom)
            {
                // rdxns is raised under the rdxmj lock for the zoom. After a redraw it is set back
                // to the value saved before, again under the lock.
                lock (rdxmj)
                {
                    ++rdxns;
                }
                // Combined accumulated scale. In the 3D views, a value below 1 (fingers pinched
                // in) picks direction −1, and any other value picks +1.
                var s = rdxst.X * rdxst.Y;
                if (m_chartType == ActiveView.ViewXY)
                {
                    if (c > 1) cslxd(ref setMouseDown, distanceTouch, ref doPan);
                }
                else if (m_chartType == ActiveView.View3D)
                {
                    // The step is the view's zoom factor raised to 0.7, which softens each touch
                    // zoom step.
                    m_view3D.krkfk(Math.Pow(m_view3D.m_zoomPanOptions.m_dZoomFactor, 0.7), s < 1.0 ? -1 : 1);
                }
                else if (m_chartType == ActiveView.ViewPie3D)
                {
                    m_viewPie3D.krkfk(Math.Pow(m_viewPie3D.m_zoomPanOptions.m_dZoomFactor, 0.7), s < 1.0 ? -1 : 1);
                }
                else if (m_chartType == ActiveView.ViewPolar || m_chartType == ActiveView.ViewSmith)
                {
                    // Polar and Smith views zoom to an absolute scale taken from the pinch, not by
                    // a fixed step.
                    Arction.Wpf.ChartingMVVM.Views.ViewRound.ViewRoundBase view = (m_chartType == ActiveView.ViewPolar) ? (Arction.Wpf.ChartingMVVM.Views.ViewRound.ViewRoundBase)m_viewPolar : (Arction.Wpf.ChartingMVVM.Views.ViewRound.ViewRoundBase)m_viewSmith;
                    var zoomCenter = default(PointInt);

                    // Zoom enlarging or shrink scale, determined by new vector module / old vector module
                    float scale = float.NaN;
                    if (c > 1)
                    {
                        rdxot[0] = rdxos[0];
                        rdxot[1] = rdxos[1];
                        // The first two-finger event records the baseline: the square root of
                        // jdozz over the two points, and the view's current m_dZoomScale.
                        if (rdxoy)
                        {
                            rdxoy = false;
                            rdxoz = (float)Math.Sqrt(ExtensionsClass.jdozz(rdxot[0], rdxot[1]));
                            rdxpa = (float)view.m_dZoomScale;
                        }
                        else
                        {
                            var curDist = (float)Math.Sqrt(ExtensionsClass.jdozz(rdxot[0], rdxot[1]));
                            // Changes of 2 or less are ignored. Otherwise scale = current /
                            // baseline × starting scale; for example, a baseline of 100, a
                            // distance of 150 and a start of 1.5 give 2.25, centered on the touch
                            // midpoint.
                            if (Math.Abs(curDist - rdxoz) > 2.0f)
                            {
                                zoomCenter = new PointInt((int)((rdxos[0].X + rdxos[1].X) / 2f), (int)((rdxos[0].Y + rdxos[1].Y) / 2f));
                                scale = (float)(curDist / rdxoz * rdxpa);
                            }
                        }
                    }
                    if (!float.IsNaN(scale) && view != null)
                    {
                        view.jwoby(zoomCenter, scale);
                        view.svtcy = Arction.Wpf.ChartingMVVM.Views.View2D.upnbc.sxstc;
                    }
                }
                // Any zoom branch requests a redraw, even if this event changed nothing.
                setMouseDown = true;
            }
            if (doPan)
            {
                // A pan with zero movement on both axes does nothing.
                if ((deltaX != 0) || (deltaY != 0))
                {
                    if (m_chartType == ActiveView.ViewXY) cslxa(c, ref setMouseDown, deltaX, deltaY);
                    else if (m_chartType == ActiveView.View3D || m_chartType == ActiveView.ViewPie3D)
                    {
                        PointInt centerPoint;
                        var multiTouch = true;
                        // Get pinch center point
                        List<IManipulator> lm = new List<IManipulator>(2);
                        var manipulatorsEnum = e.Manipulators.GetEnumerator();
                        manipulatorsEnum.Reset();
                        while (manipulatorsEnum.MoveNext())
                        {
                            lm.Add(manipulatorsEnum.Current);
                        }
                        if (lm.Count > 0)
                        {
                            var sumx = (double)0;
                            var sumy = (double)0;
                            var count = (double)0;
                            foreach (var ontouch in lm)
                            {
                                var iread = ((TouchDevice)ontouch).GetTouchPoint(this);
                                var ipoint = cslwz(iread);
                                sumx += ipoint.X;
                                sumy += ipoint.Y;
                                count++;
                            }
                            centerPoint = new PointInt((int)(sumx / count), (int)(sumy / count));
                            if (count < 2) multiTouch = false;
                        }
                        else
                        {
                            centerPoint = new PointInt((int)e.ManipulationOrigin.X, (int)e.ManipulationOrigin.Y);
                        }
                        cslxb(ref setMouseDown, centerPoint, multiTouch);
                    }
                    else cslxc(ref setMouseDown, (float)rdxoi.X, (float)rdxoi.Y);
                }
            }

            // redraw
            if (setMouseDown == true)
            {
                // After the redraw the counter is restored, and the scale accumulator goes back to
                // 1 and translation to 0. Polar and Smith keep their translation. The stopwatch
                // then restarts the 20 ms throttle.
                cslvp(this, this, vi, "");

                lock (rdxmj)
                {
                    rdxns = savedCounter;
                }

                rdxst.X = 1;
                rdxst.Y = 1;
                if ((m_chartType != ActiveView.ViewPolar && m_chartType != ActiveView.ViewSmith))
                {
                    rdxoi.X = 0;
                    rdxoi.Y = 0;
                }
                InvalidateVisual();
                rdxpb.Restart();
            }
            
            base.OnManipulationDelta(e);
        }

		/// <summary>
		/// Hooks winproc into the window's message loop once. If Handle is still zero, it returns
		/// without a source so a later call can try again. The rdxsz check stops the hook from
		/// being added twice.
		/// </summary>
		private void AttachWindowMessageHook()
		{
			if (rdxsy == null)
			{
                if (Handle != IntPtr.Zero)
					rdxsy = HwndSource.FromHwnd(Handle);
                else
                {
                    rdxsy = null;
                    return;
                }
			}
			if (rdxsz != null) return;

			rdxsz = new HwndSourceHook(winproc);
			rdxsy.AddHook(rdxsz);
		}

		/// <summary>
		/// Only WM_DPICHANGED and WM_DISPLAYCHANGE are acted on; every message returns zero. Only
		/// cslou can set handled, and only for DPI changes.
		/// </summary>
		private IntPtr winproc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			// Only DPI and display change messages are handled, all others pass through
			if (msg == WM_DPICHANGED)
				cslou(hwnd, wParam, lParam, ref handled);
			else if (msg == WM_DISPLAYCHANGE)
			{
				// A display change sets rdxmo and then calls cslxh.
				rdxmo = true;
				cslxh();
			}
			return IntPtr.Zero;
		}

		/// <summary>
		/// Capture image of LightningChart control.
		/// </summary>
		/// <param name="aaOptions">Options for antialiasing</param>
		/// <returns>The captured BitmapFrame, or null if the chart has no renderer.</returns>
		public BitmapFrame CaptureToBitmap(BitmapAntialiasOptions aaOptions = null)
		{
			// Without a renderer, it returns null and captures nothing.
			if (this.m_rd != null)
			{
				// Copies the three antialias settings into the rendering library's own options
				// type. A null argument stays null.
				var newAaOptions = ((aaOptions == null) ? null : new Arction.RenderingDefinitions.BitmapAntialiasOptions()
				{
					ActualPixelWeight = aaOptions.ActualPixelWeight,
					BlurRadius = aaOptions.BlurRadius,
					ResolutionDivider = aaOptions.ResolutionDivider
				});
				// The renderer's capture goes through ryeai.nhssd and is then wrapped in a
				// BitmapFrame.
				return BitmapFrame.Create(ryeai.nhssd(this.m_rd.CaptureToBitmap(newAaOptions)));
			}
			return null;
		}

		/// <summary>
		///Save image of LightningChart control to a file.
		/// </summary>
		/// <param name="strFileName">The file to save the image in.</param>
		/// <param name="aaOptions">Options for antialiasing</param>
		/// <returns>True if the operation was successful, false if not.</returns>
		private bool SaveToFile(string strFileName, BitmapAntialiasOptions aaOptions)
		{
			// The capture is taken before the format is known, so the metafile branch makes it but
			// never uses it.
			var bf = CaptureToBitmap(aaOptions);
			// csltr picks the format from the file name. Any unrecognized format falls back to
			// BMP.
			var fileFormat = csltr(strFileName);
			BitmapEncoder encoder = null;

			switch (fileFormat)
			{
				case TargetImageFormat.Gif:
					encoder = new GifBitmapEncoder();
					break;
				case TargetImageFormat.Bmp:
					encoder = new BmpBitmapEncoder();
					break;
				case TargetImageFormat.Jpg:
					encoder = new JpegBitmapEncoder();
					break;
				case TargetImageFormat.Png:
					encoder = new PngBitmapEncoder();
					break;
				case TargetImageFormat.Tif:
					encoder = new TiffBitmapEncoder();
					break;
				case TargetImageFormat.Wmf:
				case TargetImageFormat.Emf:
					// No bitmap encoder writes a metafile, so these are written by the vector save.
					ChartTools.SafeDeleteFile(strFileName);
					PerformMetaFileSave(fileFormat == TargetImageFormat.Emf ? RenderingContext.EMF : RenderingContext.WMF, strFileName);
					if (fileFormat == TargetImageFormat.Emf) ConvertMetafileFromSVGToEMFInPlace(strFileName);
					return true;
				default:
					encoder = new BmpBitmapEncoder();
					break;
			}

			encoder.Frames.Add(bf);
			// FileMode.Create overwrites an existing file, and the using block closes the stream
			// even if the encoder throws.
			using (FileStream fs = new FileStream(strFileName, FileMode.Create))
			{
				encoder.Save(fs);
			}

			return true;
		}

		/// <summary>
		/// Thin wrapper that only calls cslqi.
		/// </summary>
		private void RenderCaptureFrame()
		{
			cslqi();
		}

		/// <summary>
		/// Starts rdxla only when it exists; otherwise nothing happens.
		/// </summary>
		private void StartFullCaptureCycle()
		{
			if (rdxla != null) rdxla.Start();
		}

		/// <summary>
		/// DebuggerHidden keeps the debugger from stepping into these forwards. Each one calls the
		/// ContentControl handler directly, skipping any override of that handler in this class.
		/// </summary>
		[System.Diagnostics.DebuggerHidden]
		// Passes mouse move to the base control
		private void BaseMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
		}

		[System.Diagnostics.DebuggerHidden]
		// Passes mouse down to the base control
		private void BaseMouseDown(MouseButtonEventArgs e)
		{
			base.OnMouseDown(e);
		}

		[System.Diagnostics.DebuggerHidden]
		// Passes mouse up to the base control
		private void BaseMouseUp(MouseButtonEventArgs e)
		{
			base.OnMouseUp(e);
		}

		[System.Diagnostics.DebuggerHidden]
		// Passes mouse double click to the base control
		private void BaseMouseDoubleClick(MouseButtonEventArgs e)
		{
			base.OnMouseDoubleClick(e);
		}
	}
}
