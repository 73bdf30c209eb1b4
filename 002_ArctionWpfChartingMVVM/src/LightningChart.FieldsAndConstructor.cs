/*
 * Declares the per-instance state of the chart control, in three groups. First come seven
 * ThemeBasics presets, each pairing hue settings, background and text colors, optional 3D wall
 * colors and a value-range palette. Then come reusable lists and scratch values for batched text,
 * annotations and axes, along with render-device flags and counters, mouse and ray-picking state,
 * and change-detection starting values. These are all instance field initializers, so they run for
 * every new chart before the constructor body, which brackets Init between setting and clearing a
 * flag. Static helpers expose shared counters, count the CPUs in the process affinity mask and
 * raise TotalChartCountChanged.
 */
using System;
using System.Linq;
using System.Xaml;
using System.Runtime;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Controls;
using System.Collections.Generic;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using SharpDX;
using System.ComponentModel.Composition;

using MouseEventHandler = System.Windows.Input.MouseEventHandler;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using System.Collections;
using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener,
        global::Arction.Wpf.ChartingMVVM.IChartNode, global::Arction.Wpf.ChartingMVVM.IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Theme preset built by an instance field initializer, so every chart gets its own
        /// ThemeBasics object and editing one chart's preset leaves other charts untouched. The
        /// palette steps are listed in rising MaxValue order from MinValue 0, and
        /// customPaletteSteps adds three HSVA colors built with differing numbers of arguments.
        /// </summary>
        protected internal ThemeBasics RedMagmaTheme = new ThemeBasics()
        {
            // chart main
            MasterHueDeg = 0.0,
            SliceHueStep = 111,
            ForceLabelsWhite = false,
            DynamicBackgroundImage = DynamicBackgroundImage.Magma,
            BackgroundColor = ChartTools.ConvertFromString("#FFDAC9BB"),
            BackgroundGradientColor = ChartTools.ConvertFromString("#FF262626"),
            GraphBackgroundColor = ChartTools.ConvertFromString("#FF222222"),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString("#FF2D1B1B"),
            AxisTitleColor = ChartTools.ConvertFromString("#FFd8d8d8"),
            ChartTitleColor = ChartTools.ConvertFromString("#FFd8d8d8"),
            // data cursor
            DataCursorResultTableTextColor = ChartTools.ConvertFromString("#FFd8d8d8"),
            View3DWallsColoring = new Wall3DColors()
            {
                Diffuse = ChartTools.ConvertFromString("#FFd8d8d8"),
                Emissive = ChartTools.ConvertFromString("#FF00001d"),
                Specular = ChartTools.ConvertFromString("#FF2b2b2b"),
                GridStrip1 = ChartTools.ConvertFromString("#FF080808"),
                GridStrip2 = ChartTools.ConvertFromString("#FF5c5c5c")
            },
            CustomPalette = new ValueRangePalette()
            {
                MinValue = 0.0,
                Steps = new PaletteStepCollection()
                {
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF00001d"), MaxValue=1},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF540045"), MaxValue=20},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FFAE0000"), MaxValue=35},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FFFF9000"), MaxValue=50},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FFFFE47A"), MaxValue=80},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FFFFFFFF"), MaxValue=100},
                }
            },
            customPaletteSteps = new global::System.Windows.Media.Color[]
            {
                ChartTools.ColorHSVA(60, 0.8, 0.9),
                ChartTools.ColorHSVA(1, 0),
                ChartTools.ColorHSVA(30)
            }
        };
        /// <summary>
        /// Preset with a fitted background bitmap and explicit grid, axis, legend and annotation
        /// colors. GradientStrength uses integer arithmetic: 100 / 5 gives 20, and 20 * 3 gives 60.
        /// This is exact here, but reordering the operands to 100 * 3 / 5 also gives 60 while 3 / 5
        /// * 100 would give 0. Its first palette step passes the value before the color, which an
        /// object initializer allows.
        /// </summary>
        internal ThemeBasics TurquoiseHexagon = new ThemeBasics()
        {
            // chart main
            MasterHueDeg = 180.0,
            SliceHueStep = 54,
            AlphaLevel = 140,
            DynamicBackgroundLayout = BitmapFillLayout.Fit,
            DynamicBackgroundImage = DynamicBackgroundImage.TurquoiseHexagon,
            GridColor = ChartTools.ConvertFromString("#FF7E8987"),
            ZoomRectcolor = ChartTools.ConvertFromString("#FF7E8987"),
            ColorToGradient = ChartTools.ConvertFromString("#FFACB5B3"),
            GradientStrength = 100 / 5 * 3,
            BackgroundColor = ChartTools.ConvertFromString("#FFAAD3CB"),
            BackgroundGradientColor = ChartTools.ConvertFromString("#FF00786A"),
            GraphBackgroundColor = ChartTools.ConvertFromString("#FF004C5F"),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString("#FF00425F"),
            LegendFillColor = ChartTools.ConvertFromString("#FF004C5F"),
            LegendFillGradientColor = ChartTools.ConvertFromString("#FF00AEB3"),
            AxisTitleColor = ChartTools.ConvertFromString("#FFE1E1E1"),
            AxisLabelColor = ChartTools.ConvertFromString("#FFE1E1E1"),
            AxisColor = ChartTools.ConvertFromString("#FF7E8987"),
            ChartTitleColor = ChartTools.ConvertFromString("#FFE1E1E1"),
            LegendTextColor = ChartTools.ConvertFromString("#FFd8d8d8"),
            AnnotationTextColor = ChartTools.ConvertFromString("#FF8BF2FF"),
            AnnotationBorderColor = ChartTools.ConvertFromString("#FF7E8987"),
            // data cursor
            DataCursorResultTableTextColor = ChartTools.ConvertFromString("#FFd8d8d8"),
            View3DWallsColoring = new Wall3DColors()
            {
                Diffuse = ChartTools.ConvertFromString("#FF6C7C7B"),
            },
            CustomPalette = new ValueRangePalette()
            {
                MinValue = 0.0,
                Steps = new PaletteStepCollection()
                {
                    new PaletteStep(){ MaxValue = 1, Color=ChartTools.ColorHSVA(165,0.3,0.5,0.5)},
                    new PaletteStep(){ Color=ChartTools.ColorHSVA(186,0.4,0.65,0.5), MaxValue=20},
                    new PaletteStep(){ Color=ChartTools.ColorHSVA(201,0.5,0.75), MaxValue=40},
                    new PaletteStep(){ Color=ChartTools.ColorHSVA(223,0.65,0.85), MaxValue=60},
                    new PaletteStep(){ Color=ChartTools.ColorHSVA(249,0.75,0.95), MaxValue=80},
                    new PaletteStep(){ Color=ChartTools.ColorHSVA(278), MaxValue=100},
                }
            },
            customPaletteSteps = new global::System.Windows.Media.Color[]
            {
                ChartTools.ColorHSVA(180),
                ChartTools.ColorHSVA(240,0.7),
                ChartTools.ColorHSVA(300,0.9),
            }
        };
        /// <summary>
        /// Because this field is readonly, the reference cannot be reassigned after construction,
        /// but the ThemeBasics object's properties can still be changed. Unlike most presets it
        /// sets no customPaletteSteps. Its wall colors set all five color slots plus SpecularPower,
        /// and its palette has nine ascending steps up to 100.
        /// </summary>
        internal readonly ThemeBasics Auroras = new ThemeBasics()
        {
            MasterHueDeg = 140.0,
            SliceHueStep = 52,
            ColorStrength = 0.8,
            AlphaLevel = 150,
            DynamicBackgroundLayout = BitmapFillLayout.Stretch,
            DynamicBackgroundImage = DynamicBackgroundImage.Auroras,
            BorderColor = ChartTools.ConvertFromString("#FF727D7F"),
            BackgroundColor = ChartTools.ConvertFromString("#FF0C1113"),
            BackgroundGradientColor = ChartTools.ConvertFromString("#FF253A49"),
            GraphBackgroundColor = ChartTools.ConvertFromString("#FF1D3737"),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString("#FF0109AF"),
            AxisTitleColor = ChartTools.ConvertFromString("#FF7AB78D"),
            AxisLabelColor = ChartTools.ConvertFromString("#FF7AB78D"),
            AxisColor = ChartTools.ConvertFromString("#FF7AB78D"),
            ChartTitleColor = ChartTools.ConvertFromString("#FF0C7F1B"),
            AnnotationTextColor = ChartTools.ConvertFromString("#FF716F72"),
            AnnotationBorderColor = ChartTools.ConvertFromString("#FF965D95"),
            // data cursor
            DataCursorResultTableTextColor = ChartTools.ConvertFromString("#FFd8d8d8"),
            View3DWallsColoring = new Wall3DColors()
            {
                GridStrip1 = ChartTools.ConvertFromString("#FF001100"),
                GridStrip2 = ChartTools.ConvertFromString("#FF00FF88"),
                Ambient = ChartTools.ConvertFromString("#FF111111"),
                Diffuse = ChartTools.ConvertFromString("#FF107b10"),
                Specular = ChartTools.ConvertFromString("#FF77E577"),
                Emissive = ChartTools.ConvertFromString("#FF000e00"),
                SpecularPower = 4,
            },
            CustomPalette = new ValueRangePalette()
            {
                MinValue = 0.0,
                Steps = new PaletteStepCollection()
                {
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF000006"), MaxValue=1},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF010B01"), MaxValue=10},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF000e00"), MaxValue=25},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF163D18"), MaxValue=40},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF076423"), MaxValue=55},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF008C4D"), MaxValue=70},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF02D041"), MaxValue=80},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF006C57"), MaxValue=90},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF80F9AD"), MaxValue=100},
                }
            },
        };
        /// <summary>
        /// Preset with MultiColorAxis enabled and ten palette steps. GradientStrength evaluates to
        /// 60 through the same integer steps as the turquoise preset (100 / 5 = 20, times 3). It
        /// supplies no View3DWallsColoring initializer and no customPaletteSteps, so those keep
        /// whatever ThemeBasics itself defaults to.
        /// </summary>
        internal ThemeBasics BrushedMetal = new ThemeBasics()
        {
            MasterHueDeg = 0.0,
            SliceHueStep = 67,
            ColorStrength = 0.75,
            DynamicBackgroundImage = DynamicBackgroundImage.BrushedMetal,
            GradientStrength = 100 / 5 * 3,
            AlphaLevel = 160,
            MultiColorAxis = true,
            BackgroundColor = ChartTools.ConvertFromString("#FF5731FF"),
            BackgroundGradientColor = ChartTools.ConvertFromString("#FF0015D3"),
            GraphBackgroundColor = ChartTools.ConvertFromString("#12000000"),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString("#FF00CECE"),
            AnnotationTextColor = ChartTools.ConvertFromString("#FF00ADF8"),
            AnnotationBorderColor = ChartTools.ConvertFromString("#FF2B58FF"),
            ChartTitleColor = ChartTools.ConvertFromString("#FFd8d8d8"),
            ZoomRectcolor = ChartTools.ConvertFromString("#FF000000"),
            // data cursor
            DataCursorResultTableTextColor = ChartTools.ConvertFromString("#FFd8d8d8"),
            CustomPalette = new ValueRangePalette()
            {
                MinValue = 0.0,
                Steps = new PaletteStepCollection()
                {
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF3900E3"), MaxValue=1},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF1400E3"), MaxValue=20},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF2100ff"), MaxValue=30},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF4A00E3"), MaxValue=40},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF5200FF"), MaxValue=50},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF6600E3"), MaxValue=60},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#CE7300FF"), MaxValue=70},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF7900E3"), MaxValue=80},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FFE400FF"), MaxValue=90},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FFEC00FF"), MaxValue=100},
                }
            },
        };
        /// <summary>
        /// Preset sharing BrushedMetal's hue step, strength, alpha and gradient values, with its
        /// own backgrounds and wall colors. Its palette steps rise to a last MaxValue of 110 rather
        /// than 100. Since only the steps are listed, values between steps are decided by
        /// ValueRangePalette, not here.
        /// </summary>
        internal ThemeBasics Paper = new ThemeBasics()
        {
            MasterHueDeg = 45.0,
            SliceHueStep = 67,
            ColorStrength = 0.75,
            DynamicBackgroundImage = DynamicBackgroundImage.Paper,
            GradientStrength = 100 / 5 * 3,
            AlphaLevel = 160,
            MultiColorAxis = true,
            BackgroundColor = ChartTools.ConvertFromString("#FF222827"),
            BackgroundGradientColor = ChartTools.ConvertFromString("#FF0E1415"),
            GraphBackgroundColor = ChartTools.ConvertFromString("#FF0C1113"),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString("#FF0F0F0F"),
            AnnotationTextColor = ChartTools.ConvertFromString("#FF00ADF8"),
            AnnotationBorderColor = ChartTools.ConvertFromString("#FF2B58FF"),
            ChartTitleColor = ChartTools.ConvertFromString("#FF858585"),
            ZoomRectcolor = ChartTools.ConvertFromString("#FF000000"),
            // data cursor
            DataCursorResultTableTextColor = ChartTools.ConvertFromString("#FFd8d8d8"),
            View3DWallsColoring = new Wall3DColors()
            {
                GridStrip1 = ChartTools.ConvertFromString("#FF1a030a"),
                GridStrip2 = ChartTools.ConvertFromString("#FF73395F"),
                Diffuse = ChartTools.ConvertFromString("#FFd8d8d8"),
                SpecularPower = 1,
            },
            CustomPalette = new ValueRangePalette()
            {
                MinValue = 0.0,
                Steps = new PaletteStepCollection()
                {
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF250C03"), MaxValue=1},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF290C06"), MaxValue=10},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF2d0e07"), MaxValue=30},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF440E03"), MaxValue=50},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF5E0E03"), MaxValue=70},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF7C021C"), MaxValue=90},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF8C0221"), MaxValue=110},
                }
            },
        };
        /// <summary>
        /// Preset with a negative master hue and both MultiColorAxis and MultiColorSeries enabled.
        /// GradientStrength here uses floating-point division, 100.0 / 4.0 = 25.0, unlike the
        /// integer form used by other presets. Its wall block sets only Specular, so the other wall
        /// colors keep the Wall3DColors defaults.
        /// </summary>
        internal ThemeBasics RedCarbon = new ThemeBasics()
        {
            MasterHueDeg = -10.0,
            SliceHueStep = 82,
            ColorStrength = 0.9,
            MultiColorAxis = true,
            MultiColorSeries = true,
            AlphaLevel = 160,
            ForceLabelsWhite = true,
            DynamicBackgroundLayout = BitmapFillLayout.Stretch,
            DynamicBackgroundImage = DynamicBackgroundImage.RedCarbon,
            BackgroundColor = ChartTools.ConvertFromString("#FF430202"),
            BackgroundGradientColor = ChartTools.ConvertFromString("#FF041212"),
            GraphBackgroundColor = ChartTools.ConvertFromString("#FF0E1415"),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString("#FF0109AF"),
            GridColor = ChartTools.ConvertFromString("#FF5F0000"),
            ZoomRectcolor = ChartTools.ConvertFromString("#FF5F0000"),
            ColorToGradient = ChartTools.ConvertFromString("#FF190001"),
            GradientStrength = 100.0 / 4.0,
            BorderColor = ChartTools.ConvertFromString("#FF833D3D"),
            ChartTitleColor = ChartTools.ConvertFromString("#FF893333"),
            // data cursor
            DataCursorResultTableTextColor = ChartTools.ConvertFromString("#FFd8d8d8"),
            View3DWallsColoring = new Wall3DColors()
            {
                Specular = ChartTools.ConvertFromString("#FF241211")
            },
            CustomPalette = new ValueRangePalette()
            {
                MinValue = 0.0,
                Steps = new PaletteStepCollection()
                {
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF2E0101"), MaxValue=1},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF530101"), MaxValue=20},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF7C0202"), MaxValue=40},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FFB80202"), MaxValue=60},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FFE00202"), MaxValue=80},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FFD8FF02"), MaxValue=100},
                }
            },
            customPaletteSteps = new global::System.Windows.Media.Color[]
            {
                ChartTools.ColorHSVA(-5, 0.8, 1),
                ChartTools.ColorHSVA(90, 0),
                ChartTools.ColorHSVA(60),
            }
        };
        /// <summary>
        /// Preset using integer literals (280, 1) where other presets use doubles. These convert
        /// implicitly if the properties are doubles. It sets ColorSaturation, which the other
        /// presets leave unset. Its palette and three customPaletteSteps follow the same layout as
        /// the magma and carbon presets.
        /// </summary>
        internal ThemeBasics WorldCyberSpace = new ThemeBasics()
        {
            // chart main
            MasterHueDeg = 280,
            SliceHueStep = 62,
            ColorStrength = 1,
            ColorSaturation = 1,
            ForceLabelsWhite = false,
            ChartTitleColor = ChartTools.ConvertFromString("#FFE83AFF"),
            AlphaLevel = 150,
            DynamicBackgroundLayout = BitmapFillLayout.Fit,
            DynamicBackgroundImage = DynamicBackgroundImage.WorldCyberSpace,
            BackgroundColor = ChartTools.ConvertFromString("#FF2200FF"),
            BackgroundGradientColor = ChartTools.ConvertFromString("#FF262626"),
            GraphBackgroundColor = ChartTools.ConvertFromString("#FF00008A"),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString("#FF0109AF"),
            // data cursor
            DataCursorResultTableTextColor = ChartTools.ConvertFromString("#FFd8d8d8"),
            View3DWallsColoring = new Wall3DColors()
            {
                Diffuse = ChartTools.ConvertFromString("#FF6C7C7B"),
                Emissive = ChartTools.ConvertFromString("#FF070000"),
            },
            CustomPalette = new ValueRangePalette()
            {
                MinValue = 0.0,
                Steps = new PaletteStepCollection()
                {
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF400001"), MaxValue=1},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF7E00EA"), MaxValue=20},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF5D00ED"), MaxValue=40},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF3e00f0"), MaxValue=60},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FF1d00f3"), MaxValue=80},
                    new PaletteStep(){ Color=ChartTools.ConvertFromString("#FFff5280"), MaxValue=100},
                },
            },
            customPaletteSteps = new global::System.Windows.Media.Color[]
            {
                ChartTools.ColorHSVA(300, 0.8, 1),
                ChartTools.ColorHSVA(180, 1),
                ChartTools.ColorHSVA(240, 0.9),
            }
        };
        /// <summary>
        /// Dispatcher priority kept per chart, starting at Normal. Like the matrices below it, it
        /// carries no NonSerialized attribute.
        /// </summary>
        System.Windows.Threading.DispatcherPriority m_priorityTimer = System.Windows.Threading.DispatcherPriority.Normal;
        /// <summary>
        /// Identity matrix held as a field so it can be passed by reference or reused without being
        /// rebuilt.
        /// </summary>
        private SharpDX.Matrix m_mtxIdentity = SharpDX.Matrix.Identity;
        /// <summary>
        /// The previous view and projection both start at identity, so they hold a valid transform
        /// before any camera has been applied.
        /// </summary>
        private SharpDX.Matrix m_oldView = SharpDX.Matrix.Identity;
        private SharpDX.Matrix m_oldProjection = SharpDX.Matrix.Identity;
        /// <summary>
        /// Starts at -1, which no measured DPI factor can equal. The first comparison with a real
        /// factor therefore always registers a change.
        /// </summary>
        [NonSerialized]
        private float m_previousDpiFactor = -1f;
        /// <summary>
        /// Starts at -1, below any real render width, so the first measured width always differs
        /// from it.
        /// </summary>
        [NonSerialized]
        private double m_previousRenderWidth = -1d;
        /// <summary>
        /// Starts at -1 for the same reason as the width, so the first measured height always
        /// counts as new.
        /// </summary>
        [NonSerialized]
        private double m_previousRenderHeight = -1d;
        /// <summary>
        /// The batched-text lists below are allocated once per chart and reused, instead of being
        /// allocated for each frame. Items, rectangles, angles, shadows and indices are separate
        /// lists. Any code that fills them in step must keep their counts in line.
        /// </summary>
        [NonSerialized]
        private List<BatchTextDrawItem> m_batchTextItems = new List<BatchTextDrawItem>();
        [NonSerialized]
        private List<RectangleRD> m_batchTextRects = new List<RectangleRD>();
        [NonSerialized]
        private List<double> m_batchTextAngles = new List<double>();
        [NonSerialized]
        private List<TextShadow> m_batchTextShadows = new List<TextShadow>();
        [NonSerialized]
        private List<int> m_batchTextIndices = new List<int>();
        /// <summary>
        /// Reusable list of DrawData entries for the rendering engine, allocated once per chart.
        /// </summary>
        [NonSerialized]
        private List<Arction.RenderingEngine.DrawData> m_drawDataList = new List<Arction.RenderingEngine.DrawData>();
        /// <summary>
        /// Reusable list of map item titles, allocated once per chart alongside the other per-frame
        /// collections.
        /// </summary>
        [NonSerialized]
        private List<Arction.Wpf.ChartingMVVM.Maps.MapItemTitle> m_mapItemTitles = new List<Arction.Wpf.ChartingMVVM.Maps.MapItemTitle>();
        /// <summary>
        /// Internal collection of XY annotations, visible to other classes in the assembly. Its
        /// companion rectangle and clip-rectangle lists follow.
        /// </summary>
        [NonSerialized]
        internal List<Arction.Wpf.ChartingMVVM.Annotations.AnnotationXY> m_annotationsXY = new List<Arction.Wpf.ChartingMVVM.Annotations.AnnotationXY>();
        /// <summary>
        /// Rectangles paired with annotations, kept in a separate list that is internal to the
        /// assembly.
        /// </summary>
        [NonSerialized]
        internal List<RectangleRD> m_annotationRects = new List<RectangleRD>();
        /// <summary>
        /// Clip rectangles for annotations, held apart from the plain annotation rectangles above.
        /// </summary>
        [NonSerialized]
        internal List<RectangleRD> m_annotationClipRects = new List<RectangleRD>();
        /// <summary>
        /// Annotations and their text items are held in two separate list pairs, one for below the
        /// series and one for above. This lets each group be handled at its own point in the draw
        /// order.
        /// </summary>
        [NonSerialized]
        private List<Arction.Wpf.ChartingMVVM.Annotations.AnnotationXY> m_annotationsBelowSeries = new List<Arction.Wpf.ChartingMVVM.Annotations.AnnotationXY>();
        [NonSerialized]
        private List<BatchTextDrawItem> m_annotationTextItemsBelow = new List<BatchTextDrawItem>();
        /// <summary>
        /// Counterpart of the below-series lists, holding the annotations to place above the series
        /// and, next, their text items.
        /// </summary>
        [NonSerialized]
        private List<Arction.Wpf.ChartingMVVM.Annotations.AnnotationXY> m_annotationsAboveSeries = new List<Arction.Wpf.ChartingMVVM.Annotations.AnnotationXY>();
        [NonSerialized]
        private List<BatchTextDrawItem> m_annotationTextItemsAbove = new List<BatchTextDrawItem>();
        /// <summary>
        /// A single AnnotationXY instance is created with every chart and exposed as internal. Code
        /// that uses it as a template shares this one object instead of building a new annotation
        /// each time.
        /// </summary>
        [NonSerialized]
        internal Arction.Wpf.ChartingMVVM.Annotations.AnnotationXY m_annotationTemplate = new Arction.Wpf.ChartingMVVM.Annotations.AnnotationXY();
        /// <summary>
        /// The X-axis state is held as parallel lists: axes, positions, title alignments
        /// (horizontal, vertical and secondary vertical), label alignments and units alignments. An
        /// entry at a given index in one list relates to the axis at the same index only if the
        /// filling code adds to all of them together.
        /// </summary>
        [NonSerialized]
        private List<Arction.Wpf.ChartingMVVM.Axes.AxisX> m_xAxisList = new List<Arction.Wpf.ChartingMVVM.Axes.AxisX>();
        [NonSerialized]
        private List<float> m_xAxisPositions = new List<float>();
        [NonSerialized]
        private List<Alignment> m_xAxisTitleAlignments = new List<Alignment>();
        [NonSerialized]
        private List<XAxisTitleAlignmentVertical> m_xAxisTitleAlignmentsVertical = new List<XAxisTitleAlignmentVertical>();
        [NonSerialized]
        private List<XAxisTitleAlignmentVertical> m_xAxisTitleAlignmentsVerticalSecondary = new List<XAxisTitleAlignmentVertical>();
        [NonSerialized]
        private List<AlignmentVertical> m_xAxisLabelAlignmentsVertical = new List<AlignmentVertical>();
        [NonSerialized]
        private List<Alignment> m_xAxisLabelAlignments = new List<Alignment>();
        [NonSerialized]
        private List<Alignment> m_xAxisUnitsAlignments = new List<Alignment>();
        /// <summary>
        /// The Y-axis list and its positions mirror the X-axis lists above.
        /// </summary>
        [NonSerialized]
        private List<Arction.Wpf.ChartingMVVM.Axes.AxisY> m_yAxisList = new List<Arction.Wpf.ChartingMVVM.Axes.AxisY>();
        [NonSerialized]
        private List<float> m_yAxisPositions = new List<float>();
        /// <summary>
        /// Starts true, so the Y-axis layout counts as outstanding for a new chart until code
        /// clears the flag.
        /// </summary>
        [NonSerialized]
        private bool m_yAxisLayoutPending = true;
        /// <summary>
        /// Reusable list of Y-axis title strings, allocated once per chart.
        /// </summary>
        [NonSerialized]
        private List<string> m_yAxisTitleTexts = new List<string>();
        /// <summary>
        /// This flag and the closed flag both start true for a new chart.
        /// </summary>
        [NonSerialized]
        private bool m_onTimedUpdateIsStarted = true;
        [NonSerialized]
        private bool m_IsClosed = true;
        /// <summary>
        /// Background color in the rendering engine's color type, converted from the shared base
        /// default with the Extensions.ToColorRD helper.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_colorBackground = Extensions.ToColorRD(DefaultColors.SharedBase);
        /// <summary>
        /// The five 2D and 3D border, fill and marker colors all start as white with alpha 128 out
        /// of 255, which is about half opacity.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_colorBorder3D = Arction.RenderingDefinitions.ColorRD.FromArgb(128, Arction.RenderingDefinitions.ColorRD.White);
        [NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_colorFill3D = Arction.RenderingDefinitions.ColorRD.FromArgb(128, Arction.RenderingDefinitions.ColorRD.White);
        [NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_colorMarkerFill = Arction.RenderingDefinitions.ColorRD.FromArgb(128, Arction.RenderingDefinitions.ColorRD.White);
        [NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_colorBorder2D = Arction.RenderingDefinitions.ColorRD.FromArgb(128, Arction.RenderingDefinitions.ColorRD.White);
        [NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_colorFill2D = Arction.RenderingDefinitions.ColorRD.FromArgb(128, Arction.RenderingDefinitions.ColorRD.White);
        /// <summary>
        /// Both sample counts start at 1, the lowest meaningful count, which in multisampling terms
        /// means one sample per pixel.
        /// </summary>
        [NonSerialized]
        internal int m_renderDeviceSSAANumberOfSamples = 1;
        [NonSerialized]
        internal int m_renderDeviceANumberOfSamples = 1;
        /// <summary>
        /// Clear color kept as an int, converted once from a default color with Extensions.ToInt.
        /// It has no NonSerialized attribute.
        /// </summary>
        private int m_iColorRenderDeviceClear = Extensions.ToInt(DefaultColors.SharedBaseDataGridOddRows);
        /// <summary>
        /// Declared volatile, so reads on any thread see the latest write instead of a cached
        /// value. It starts at EventType.None.
        /// </summary>
        [NonSerialized]
        internal volatile LightningChart.EventType m_eventNext = LightningChart.EventType.None;
        /// <summary>
        /// A plain object created per chart, exposed as internal. Its only state is its identity,
        /// which makes it usable as a lock target.
        /// </summary>
        [NonSerialized]
        internal object m_oAnimationSync = new object();
        /// <summary>
        /// Starts true, so a new chart begins with a frame marked as pending.
        /// </summary>
        [NonSerialized]
        internal bool m_pendingNewFrame = true;
        /// <summary>
        /// These two render-device values are int rather than bool and start at -1. That is a third
        /// value outside 0 and 1, and ints also work with the Interlocked methods.
        /// </summary>
        [NonSerialized]
        private int m_renderDeviceIsReleased = -1;
        [NonSerialized]
        private int m_renderDeviceLocked = -1;
        /// <summary>
        /// Counter that starts at 1 for a new chart.
        /// </summary>
        [NonSerialized]
        private int m_renderDeviceLockedDrawCount = 1;
        /// <summary>
        /// A queue keeps GPU resource changes in FIFO order, so they are dequeued in the same order
        /// they were enqueued.
        /// </summary>
        [NonSerialized]
        private Queue<GPUResourceChange> m_renderDeviceGPUResourcesPendingChange = new Queue<GPUResourceChange>();
        /// <summary>
        /// Starts as IntPtr.Zero, meaning no native window handle has been stored yet.
        /// </summary>
        [NonSerialized]
        private IntPtr m_chartWindow = IntPtr.Zero;
        /// <summary>
        /// Each chart has its own Random, created with the parameterless constructor, so its
        /// sequence is not reproducible between runs.
        /// </summary>
        [NonSerialized]
        private Random m_random = new Random();
        /// <summary>
        /// The message and error strings start empty rather than null, so they can be read or
        /// compared without a null check.
        /// </summary>
        [NonSerialized]
        private string m_throwExceptionMessage = "";
        /// <summary>
        /// Starts at -1, before the first valid frame index of 0, so a first rendered frame always
        /// differs from it.
        /// </summary>
        [NonSerialized]
        private int m_lastRenderedFrameIndex = -1;
        /// <summary>
        /// Second per-chart sync object, kept private to this class, unlike the animation one.
        /// </summary>
        [NonSerialized]
        private object m_oDeviceSync = new object();
        [NonSerialized]
        private string m_lastErrorMessage = "";
        [NonSerialized]
        private string m_defaultText = "";
        /// <summary>
        /// This flag and the next both start true on a new chart.
        /// </summary>
        [NonSerialized]
        private bool m_chartedDataUpdateEventPendingRequest = true;
        [NonSerialized]
        private bool m_setChartSizePropertiesAmongDevelopers = true;
        /// <summary>
        /// Color built from the integer constructor with the value 0.
        /// </summary>
        [NonSerialized]
        private ColorRD m_optSimBackgroundColor = new ColorRD(0);
        /// <summary>
        /// Zoom factors start at 1 on both axes, so scaling by them leaves coordinates unchanged.
        /// For example, a point at (200, 150) stays at (200, 150).
        /// </summary>
        [NonSerialized]
        internal PointFloat m_renderContextZoom = new PointFloat(1, 1);
        [NonSerialized]
        internal float m_renderContextZoomOnlyX = 1;
        [NonSerialized]
        internal float m_renderContextZoomOnlyY = 1;
        /// <summary>
        /// Last output stream size, starting at 0 by 0. It has no NonSerialized attribute.
        /// </summary>
        private SizeInt m_lastOutputStreamSize = new SizeInt(0, 0);
        /// <summary>
        /// Starts true, so the first window-position read is marked as a reset.
        /// </summary>
        [NonSerialized]
        private bool m_getWindowPosReset = true;
        /// <summary>
        /// Both components start as NaN. NaN compares unequal to every value, itself included, so
        /// any equality test against a real DPI reading fails until a number is stored.
        /// </summary>
        [NonSerialized]
        private PointFloat m_dpiCounter = new PointFloat(float.NaN, float.NaN);
        /// <summary>
        /// Hit testing starts enabled for each new chart.
        /// </summary>
        [NonSerialized]
        private bool m_hitTestEnabled = true;
        /// <summary>
        /// The hit attribute ID starts at -1 and the device type at None. Together they describe no
        /// renderer under the mouse.
        /// </summary>
        [NonSerialized]
        internal int m_mouseHitChartRendererAttribID = -1;
        [NonSerialized]
        internal RendererDeviceType m_mouseHitChartRendererDeviceType = RendererDeviceType.None;
        /// <summary>
        /// Starts as NaN, so arithmetic with it yields NaN until a real time step is stored.
        /// </summary>
        [NonSerialized]
        private float m_deltaTime = float.NaN;
        /// <summary>
        /// The chart animation type starts at None.
        /// </summary>
        [NonSerialized]
        private ChartAnimationType m_chartAnimationType = ChartAnimationType.None;
        /// <summary>
        /// The last mouse position, motion and button all start at -1, which no real button index
        /// or on-screen coordinate inside the control takes. A value of -1 therefore means nothing
        /// has been recorded yet.
        /// </summary>
        [NonSerialized]
        internal float m_lastMouseX = -1;
        [NonSerialized]
        internal float m_lastMouseY = -1;
        [NonSerialized]
        internal float m_lastMouseMotionX = -1;
        [NonSerialized]
        internal float m_lastMouseMotionY = -1;
        [NonSerialized]
        internal int m_lastMouseButton = -1;
        /// <summary>
        /// The ray direction, camera position and ray hit position are each arrays of exactly two
        /// PointFloat entries, allocated once per chart.
        /// </summary>
        [NonSerialized]
        private PointFloat[] m_rayDirection = new PointFloat[2];
        [NonSerialized]
        private PointFloat[] m_cameraPosition = new PointFloat[2];
        [NonSerialized]
        private PointFloat[] m_rayHitPosition = new PointFloat[2];
        /// <summary>
        /// Square root of 2, about 1.414, which is the ratio of a square's diagonal to its side.
        /// For example, a 100-unit side has a diagonal of about 141.4.
        /// </summary>
        [NonSerialized]
        private double m_diagonalFovFactor = System.Math.Sqrt(2);
        /// <summary>
        /// Starts true, so the first layout pass treats the render control's size as changed.
        /// </summary>
        [NonSerialized]
        private bool m_renderControlSizeChanged = true;
        /// <summary>
        /// Internal flag, true when the chart is created.
        /// </summary>
        [NonSerialized]
        internal bool m_isChartRendererBusy = true;
        /// <summary>
        /// Starts true, so the busy check is pending from the start. The stopwatch below is created
        /// stopped, and its elapsed time stays at zero until Start is called.
        /// </summary>
        [Description("Used to check the status if chart has recovered from the error caused by delay during rendering.")]
        [NonSerialized]
        private bool m_pendingCheckIsRenderDeviceBusy = true;
        [NonSerialized]
        private System.Diagnostics.Stopwatch m_watchCheckIsRenderDeviceBusy = new System.Diagnostics.Stopwatch();
        /// <summary>
        /// Internal flag that starts with a device draw already pending.
        /// </summary>
        [NonSerialized]
        internal bool m_isRenderDeviceDrawPending = true;
        [NonSerialized]
        private string m_messageEmail = "";
        /// <summary>
        /// The previous height and width start at double.MinValue. No real size equals this value,
        /// so the first measured size always differs from it.
        /// </summary>
        internal double m_dChartPreviousHeight = double.MinValue;
        internal double m_dChartPreviousWidth = double.MinValue;
        /// <summary>
        /// The chart name starts empty rather than null.
        /// </summary>
        internal string m_strChartName = "";
        /// <summary>
        /// The background brush starts as the shared frozen black brush from Brushes.
        /// </summary>
        internal System.Windows.Media.Brush m_backgroundBrush = System.Windows.Media.Brushes.Black;
        /// <summary>
        /// Vector of (1, 1), a neutral value for scaling: multiplying by it leaves a vector
        /// unchanged.
        /// </summary>
        [NonSerialized]
        private System.Windows.Vector deltaD = new System.Windows.Vector(1d, 1d);
        /// <summary>
        /// Sets rdxms to true, runs Init with the given rendering settings, and then sets rdxms
        /// back to false. Code reached from Init sees rdxms as true, while code running after the
        /// constructor returns sees it as false. Field initializers have already run by this point.
        /// </summary>
        public LightningChart(RenderingSettings renderingSettings)
        {
            rdxms = true;
            Init(renderingSettings);
            rdxms = false;
        }
        /// <summary>
        /// Returns the static count last stored by SetChartCountNow, shared by all chart instances.
        /// </summary>
        public static int GetTotalChartCount()
        {
            return rdxnz;
        }
        /// <summary>
        /// Counts the set bits in the process affinity mask, where each set bit is one processor
        /// the process may run on. The mask goes through long to ulong so that the right shift is
        /// logical and the loop ends at zero. A signed shift would keep the sign bit set when the
        /// top bit is set. For example, a mask of 11 (binary 1011) visits 11, 5, 2 and 1, counting
        /// bits in 11, 5 and 1, which gives 3. The Process object is disposed by the using block.
        /// </summary>
        internal static int GetAvailableCPUCount()
        {
            int cpuCount = 0;
            using (System.Diagnostics.Process p = System.Diagnostics.Process.GetCurrentProcess())
            {
                for (ulong i = (ulong)(long)((IntPtr)p.ProcessorAffinity); i > 0; i >>= 1)
                {
                    if ((i & 1) != 0)
                        cpuCount++;
                }
            }
            return cpuCount;
        }
        /// <summary>
        /// Returns null when rdxiy is null, and otherwise returns rdxiy's
        /// m_userInteractiveDeviceActive field, which may itself be null.
        /// </summary>
        public object GetActiveUserInteractiveDeviceOverObject()
        {
            return rdxiy != null ? rdxiy.m_userInteractiveDeviceActive : null;
        }
        /// <summary>
        /// Returns a static value shared by every chart.
        /// </summary>
        internal static int GetTotalCPUUtilizationPercentage()
        {
            return rdxnx;
        }
        /// <summary>
        /// Returns another static value shared by every chart.
        /// </summary>
        internal static int GetTotalCPUUtilizationThreadCount()
        {
            return rdxny;
        }
        /// <summary>
        /// Always stores the new count in the static field read by GetTotalChartCount. The event is
        /// raised only when notifyUserNow is true and TotalChartCountChanged has at least one
        /// subscriber, and its arguments carry the count just stored. If the caller passes false,
        /// the count changes without any notice.
        /// </summary>
        private void SetChartCountNow(int countNow, bool notifyUserNow)
        {
            rdxnz = countNow;
            if(notifyUserNow && TotalChartCountChanged != null)
            {
                TotalChartCountChangedEventArgs e = new TotalChartCountChangedEventArgs();
                e.Count = rdxnz;
                TotalChartCountChanged(this, e);
            }
        }
    }
}
