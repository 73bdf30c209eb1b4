/*
 * These are helper types nested in LightningChart. ThemeBasics holds a theme's colors, palettes
 * and background settings, and its constructor fills in the default theme. It uses Wall3DColors
 * for the 3D wall lighting defaults. The customPaletteSteps setter raises the yxkck flag, so the
 * constructor clears that flag after assigning the default steps. onyao turns its two fields into
 * a RendererDeviceType and a number, and onyap is a plain bag of fields with no behaviour.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart

        : System.Windows.Forms.UserControl
        , IChartNode
        , IChartNodeInt
        , System.IDisposable
    {
        /// <summary>
        /// Groups every theme setting in one object. The constructor gives each property a default,
        /// and Dispose drops the palette and the custom image it holds.
        /// </summary>
        public class ThemeBasics
        
            : System.IDisposable
        
        {
            public ThemeBasics()
            {
                //
                // Set default theme
                //
                CustomDynamicBackgroundImage = null;
                // The tile layout and the image choice apply to the dynamic background.
                // CustomDynamicBackgroundImage stays null, so no custom image is supplied by
                // default.
                DynamicBackgroundLayout = BitmapFillLayout.Tile;
                MultiColorAxis = true;
                MultiColorSeries = true;
                View3DWallsColoring = new Wall3DColors();

                DynamicBackgroundImage = DynamicBackgroundImage.BrickWall;
                DynamicBackgroundFillStyle = RectFillStyle.ColorOverBitmap;

                SliceHueStep = 23;
                AlphaLevel = 127;
                // These colors are built through khrgp from three channel values and a fourth
                // argument. The axis, title and label colors further down use the same form.
                BorderColor = LightningChart.khrgp(127, 127, 127, 1d);
                MarkerSingleColor = LightningChart.khrgp(30, 255, 30, 1d);
                GridColor = LightningChart.khrgp(200, 200, 200, 0.18);
                ColorStrength = 1;
                SectorSingleColor = ChartTools.ColorHSVA(80, 1, 1, 0.5);
                AxisColor = LightningChart.khrgp(254, 231, FeatureNumberTraderPro, 1d);
                ColorSaturation = 1;
                ZoomRectcolor = LightningChart.khrgp(255, 255, 255, 1d);
                ForceLabelsWhite = false;
                ColorToGradient = LightningChart.khrgp(100, 100, 100, 1d);
                GradientStrength = 35;

                BackgroundColor = LightningChart.khrgp(0, 0, 0, 0.8196078431372549);
                BackgroundGradientColor = LightningChart.khrgp(0, 0, 0, 0.7058823529411765);
                GraphBackgroundColor = LightningChart.khrgp(20, 20, 20, 0.8196078431372549);
                GraphBackgroundGradientColor = LightningChart.khrgp(0, 0, 0, 0.8196078431372549);
                LegendFillColor = LightningChart.khrgp(80, 80, 80, 130d);
                LegendFillGradientColor = LightningChart.khrgp(30, 30, 30, 130d);

                // The default custom palette has ten steps from MinValue 0, listed in rising
                // MaxValue order (1, then 20 through 100 in steps of ten). Each step has full
                // saturation, strength and alpha and differs only in its hue argument.
                CustomPalette = new ValueRangePalette()
                {
                    MinValue = 0,
                    Steps = new List<PaletteStep>()
                    {
                        new PaletteStep() { MaxValue = 1, Color = ChartTools.ColorHSVA(283, 1, 1, 1) },
                        new PaletteStep() { MaxValue = 20, Color = ChartTools.ColorHSVA(253, 1, 1, 1) },
                        new PaletteStep() { MaxValue = 30, Color = ChartTools.ColorHSVA(219, 1, 1, 1) },
                        new PaletteStep() { MaxValue = 40, Color = ChartTools.ColorHSVA(181, 1, 1, 1) },
                        new PaletteStep() { MaxValue = 50, Color = ChartTools.ColorHSVA(130, 1, 1, 1) },
                        new PaletteStep() { MaxValue = 60, Color = ChartTools.ColorHSVA(77, 1, 1, 1) },
                        new PaletteStep() { MaxValue = 70, Color = ChartTools.ColorHSVA(43, 1, 1, 1) },
                        new PaletteStep() { MaxValue = 80, Color = ChartTools.ColorHSVA(9, 1, 1, 1) },
                        new PaletteStep() { MaxValue = 90, Color = ChartTools.ColorHSVA(353, 1, 1, 1) },
                        new PaletteStep() { MaxValue = 100, Color = ChartTools.ColorHSVA(326, 1, 1, 1) },
                    },
                };
                // With the defaults set here (saturation 1, strength 1), masterColor works out to
                // ColorHSVA(30, 1, 1, 1).
                MasterHueDeg = 30;

                AxisTitleColor = LightningChart.khrgp(254, 231, FeatureNumberTraderPro, 1d);
                AxisLabelColor = LightningChart.khrgp(254, 231, FeatureNumberTraderPro, 1d);
                ChartTitleColor = LightningChart.khrgp(255, 165, 0, 1d);

                // Each of these four colors passes khrgu a base color from khrgp, a full-strength
                // ColorHSVA hue color and a factor. The factor is 0.3 for the legend text and 0.5
                // for the annotation border and the scroll bar fills.
                LegendTextColor =                  LightningChart.khrgu(LightningChart.khrgp(255, 255, 255, 1d), ChartTools.ColorHSVA(0, 1, 1, 1), 0.3);
                AnnotationBorderColor =            LightningChart.khrgu(LightningChart.khrgp(0, 0, 0, 1d), ChartTools.ColorHSVA(0, 1, 1, 1), 0.5);
                ScrollBarBackgroundFillColor =     LightningChart.khrgu(LightningChart.khrgp(0, 0, 0, 1d), ChartTools.ColorHSVA(45, 1, 1, 1), 0.5);
                ScrollBarFrontFillColor =          LightningChart.khrgu(LightningChart.khrgp(0, 0, 0, 1d), ChartTools.ColorHSVA(330, 1, 1, 1), 0.5);
                AnnotationTextColor = LightningChart.khrgp(255, 255, 255, 1d);
                darkLightBlendColor = LightningChart.khrgp(255, 255, 255, 255d);
                // Assigning through the customPaletteSteps setter also sets yxkck to true. The
                // next line must come after it to put the flag back to false; otherwise the
                // built-in defaults would count as modified.
                customPaletteSteps = new[] { ChartTools.ColorHSVA(-10, 1, 1, 1), ChartTools.ColorHSVA(45, 0, 1, 1), ChartTools.ColorHSVA(-45, 1, 1, 1) };
                yxkck = false;
                // The result-table text color is parsed from a string by
                // ChartTools.ConvertFromString, not built from channel values like the others.
                DataCursorResultTableTextColor = ChartTools.ConvertFromString(eexkz.snhnm(54602));
            }

            public double MasterHueDeg { get; set; }
            public int SliceHueStep { get; set; }
            public double ColorStrength { get; set; }
            public double ColorSaturation { get; set; }
            public bool MultiColorAxis { get; set; }
            public bool MultiColorSeries { get; set; }
            public Color SectorSingleColor { get; set; }
            public int AlphaLevel { get; set; }
            /// <summary>
            /// masterColor is computed on every read, so changes to MasterHueDeg, ColorSaturation
            /// or ColorStrength show at once. Its alpha is always 1.
            /// </summary>
            public Color masterColor => ChartTools.ColorHSVA(MasterHueDeg, ColorSaturation, ColorStrength, 1);
            public Color darkLightBlendColor { get; set; }
            /// <summary>
            /// The getter returns the backing array as it is. Only writes through this setter mark
            /// the steps as modified; writing _customPaletteSteps directly leaves yxkck unchanged.
            /// </summary>
            public Color[] customPaletteSteps
            {
                get { return _customPaletteSteps; }
                set { _customPaletteSteps = value; yxkck = true; }
            }
            internal Color[] _customPaletteSteps;
            private bool paletteStepsModified;
            /// <summary>
            /// yxkck is an internal view of paletteStepsModified. In the code shown, the
            /// customPaletteSteps setter is the only place that sets it true, and the constructor
            /// sets it false.
            /// </summary>
            internal bool yxkck
            {
                get { return paletteStepsModified; }
                set { paletteStepsModified = value; }
            }// status variable
            public BitmapFillLayout DynamicBackgroundLayout { get; set; }
            public Image CustomDynamicBackgroundImage { get; set; }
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
            /** Axis tick, line etc */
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
            /// Disposes CustomPalette only when it is present, then nulls it, so a second call does
            /// nothing. The custom background image is not disposed, only dereferenced.
            /// </summary>
            public void Dispose()
            {
                if (CustomPalette != null)
                {
                    CustomPalette.Dispose();
                }
                CustomPalette = null;
                CustomDynamicBackgroundImage = null;
            }
        }
        /// <summary>
        /// For wrapping around advanced pareameters of 3D view
        /// </summary>
        public class Wall3DColors
        {
            /// <summary>
            /// Wall3DColors holds the colors and specular power used for 3D wall coloring;
            /// ThemeBasics creates one in its constructor.
            /// </summary>
            public Color GridStrip1 { get; set; }
            public Color GridStrip2 { get; set; }
            public Color Ambient { get; set; }
            public Color Specular { get; set; }
            public Color Diffuse { get; set; }
            public Color Emissive { get; set; }
            public double SpecularPower { get; set; }
            /// <summary>
            /// By default the two grid strips are partly transparent (alpha 226) in two shades of
            /// grey. Ambient and emissive are opaque black, specular and diffuse are opaque greys,
            /// and the specular power is 5.
            /// </summary>
            public Wall3DColors()
            {
                GridStrip1 = Color.FromArgb(226, 80, 80, 80);
                GridStrip2 = Color.FromArgb(226, 30, 30, 30);
                Ambient = Color.FromArgb(255, 0, 0, 0);
                Emissive = Color.FromArgb(255, 0, 0, 0);
                Specular = Color.FromArgb(255, 169, 169, 169);
                Diffuse = Color.FromArgb(255, 220, 220, 220);
                SpecularPower = 5;
            }
        }
        /// <summary>
        /// jtygb selects between the two onyal values handled below, and jtygc chooses the hardware
        /// or the software variant in oeyoi.
        /// </summary>
        private struct onyao
        {
            public onyal jtygb;
            public bool jtygc;
            /// <summary>
            /// Returns 9 for kmquv and 11 for kmquu. Any other onyal value throws
            /// NotImplementedException instead of returning a default.
            /// </summary>
            public int cdrhs
            {
                get
                {
                    if (jtygb == onyal.kmquv)
                        return 9;
                    else if (jtygb == onyal.kmquu)
                        return 11;
                    else
                        throw (new NotImplementedException(eexkz.snhnm(54596)));
                }
            }
            /// <summary>
            /// kmquv maps to the D9 device types and kmquu to the D11 ones, with jtygc choosing
            /// hardware over software. For example, kmquu with jtygc true gives HardwareOnlyD11.
            /// Other values throw, as cdrhs does.
            /// </summary>
            public RendererDeviceType oeyoi() 
            {
                switch (jtygb)
                {
                    case onyal.kmquv:
                        return jtygc ? RendererDeviceType.HardwareOnlyD9 : RendererDeviceType.SoftwareOnlyD9;
                    case onyal.kmquu:
                        return jtygc ? RendererDeviceType.HardwareOnlyD11 : RendererDeviceType.SoftwareOnlyD11;
                    default:
                        throw (new NotImplementedException(eexkz.snhnm(54430)));
                }
            }
        }
        /// <summary>
        /// onyap only carries data. It holds a map rendering optimization, two ints, a Padding,
        /// update types, three flags, a string and bitmap antialias options, and has no methods or
        /// defaults of its own.
        /// </summary>
        private class onyap { public Arction.WinForms.Charting.Maps.Map.RenderingOptimization rgpcs; public int rgpct; public int rgpcu; public Padding rgpcv; public ChartUpdateTypes rgpcw; public bool rgpcx; public bool rgpcy; public bool rgpcz; public string rgpda; public Arction.WinForms.Charting.BitmapAntialiasOptions rgpdb; }
    }
}
