/*
 * Holds the chart control's preset themes and its per-instance working state, along with the
 * constructor and a few counter queries. Each theme is a ThemeBasics object built from hue
 * settings, colors converted by ChartTools.ConvertFromString, a ValueRangePalette whose steps
 * start at MinValue 0 with rising MaxValue, and, in some themes, three extra HSVA colors. All of
 * these fields are instance fields, so their initializers run before the constructor body and each
 * chart gets its own copies. The constructor raises dsvbo, passes the rendering settings to khrhm
 * and then lowers dsvbo. The remaining fields are initial values, sentinels and reusable lists
 * that other parts of the class read and fill.
 */
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Maps;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    { 
        #region RedMagmaTheme, TurquoiseHexagon, Auroras, BrushedMetal, Paper

        /// <summary>
        /// Red magma preset: master hue 0 with a slice hue step of 111, labels not forced white,
        /// six palette steps with MaxValue 1, 20, 35, 50, 80 and 100, and three extra palette
        /// colors. Because this is an instance field in a sealed class, the protected part of its
        /// access gives nothing beyond internal, and a change to this object affects only the chart
        /// that owns it.
        /// </summary>
        protected internal ThemeBasics RedMagmaTheme = new ThemeBasics()
        {
            MasterHueDeg = 0,
            SliceHueStep = 111,
            ForceLabelsWhite = false,
            DynamicBackgroundImage = DynamicBackgroundImage.Magma,
            BackgroundColor = ChartTools.ConvertFromString(eexkz.snhnm(39773)),
            BackgroundGradientColor = ChartTools.ConvertFromString(eexkz.snhnm(39767)),
            GraphBackgroundColor = ChartTools.ConvertFromString(eexkz.snhnm(39745)),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString(eexkz.snhnm(39803)),
            AxisTitleColor = ChartTools.ConvertFromString(eexkz.snhnm(39797)),
            ChartTitleColor = ChartTools.ConvertFromString(eexkz.snhnm(39797)),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString(eexkz.snhnm(39791)),
            View3DWallsColoring = new Wall3DColors() { Diffuse = ChartTools.ConvertFromString(eexkz.snhnm(39577)), Emissive = ChartTools.ConvertFromString(eexkz.snhnm(39571)), Specular = ChartTools.ConvertFromString(eexkz.snhnm(39565)),
                GridStrip1 = ChartTools.ConvertFromString(eexkz.snhnm(39559)), GridStrip2 = ChartTools.ConvertFromString(eexkz.snhnm(39601)) },
            CustomPalette = new ValueRangePalette() { MinValue = 0.0, Steps = new List<PaletteStep>() { new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39595)), MaxValue = 1 }
                                                                                                       , new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39589)), MaxValue = 20 }
                                                                                                       , new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39647)), MaxValue = 35 }
                                                                                                       , new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39625)), MaxValue = 50 }
                                                                                                       , new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39619)), MaxValue = 80 }
                                                                                                       , new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39677)), MaxValue = 100 }
                                                                                                       } },
            customPaletteSteps = new Color[] { ChartTools.ColorHSVA(60, 0.8, 0.9, 1), ChartTools.ColorHSVA(1, 0, 1, 1), ChartTools.ColorHSVA(30, 1, 1, 1) }
        };

        /// <summary>
        /// Sets a theme named "Turquoise Hexagon" to the chart where all user interface components are changed.
        /// </summary>
        internal ThemeBasics TurquoiseHexagon = new ThemeBasics()
        {
            MasterHueDeg = 180,
            SliceHueStep = 54,
            AlphaLevel = 140,
            DynamicBackgroundLayout = BitmapFillLayout.Fit,
            DynamicBackgroundImage = DynamicBackgroundImage.TurquoiseHexagon,
            GridColor = ChartTools.ConvertFromString(eexkz.snhnm(39671)),
            ZoomRectcolor = ChartTools.ConvertFromString(eexkz.snhnm(39649)),
            ColorToGradient = ChartTools.ConvertFromString(eexkz.snhnm(39451)),
            GradientStrength = 60,
            BackgroundColor = ChartTools.ConvertFromString(eexkz.snhnm(39445)),
            BackgroundGradientColor = ChartTools.ConvertFromString(eexkz.snhnm(39439)),
            GraphBackgroundColor = ChartTools.ConvertFromString(eexkz.snhnm(39481)),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString(eexkz.snhnm(39475)),
            LegendFillColor = ChartTools.ConvertFromString(eexkz.snhnm(39469)),
            LegendFillGradientColor = ChartTools.ConvertFromString(eexkz.snhnm(39463)),
            AxisTitleColor = ChartTools.ConvertFromString(eexkz.snhnm(39505)),
            AxisLabelColor = ChartTools.ConvertFromString(eexkz.snhnm(39505)),
            AxisColor = ChartTools.ConvertFromString(eexkz.snhnm(39649)),
            ChartTitleColor = ChartTools.ConvertFromString(eexkz.snhnm(39505)),
            LegendTextColor = ChartTools.ConvertFromString(eexkz.snhnm(39791)),
            AnnotationTextColor = ChartTools.ConvertFromString(eexkz.snhnm(39499)),
            AnnotationBorderColor = ChartTools.ConvertFromString(eexkz.snhnm(39649)),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString(eexkz.snhnm(39791)),
            View3DWallsColoring = new Wall3DColors() { Diffuse = ChartTools.ConvertFromString(eexkz.snhnm(39493)) },
            CustomPalette = new ValueRangePalette() { MinValue = 0.0, Steps = new List<PaletteStep>() { new PaletteStep() { MaxValue = 1, Color = ChartTools.ColorHSVA(165, 0.3, 0.5, 0.5) }
                                                                                                       , new PaletteStep() { Color = ChartTools.ColorHSVA(186, 0.4, 0.65, 0.5), MaxValue = 20 }
                                                                                                       , new PaletteStep() { Color = ChartTools.ColorHSVA(201, 0.5, 0.75, 1), MaxValue = 40 }
                                                                                                       , new PaletteStep() { Color = ChartTools.ColorHSVA(223, 0.65, 0.85, 1), MaxValue = 60 }
                                                                                                       , new PaletteStep() { Color = ChartTools.ColorHSVA(249, 0.75, 0.95, 1), MaxValue = 80 }
                                                                                                       , new PaletteStep() { Color = ChartTools.ColorHSVA(278, 1, 1, 1), MaxValue = 100 }
                                                                                                       } },
            customPaletteSteps = new Color[] { ChartTools.ColorHSVA(180, 1, 1, 1), ChartTools.ColorHSVA(240, 0.7, 1, 1), ChartTools.ColorHSVA(300, 0.9, 1, 1) }
        };

        /// <summary>
        /// Sets a theme named "Auroras" to the chart where all user interface components are changed.
        /// </summary>
        internal readonly ThemeBasics Auroras = new ThemeBasics() { 
            MasterHueDeg=140,
            SliceHueStep=52,
            ColorStrength=0.8,
            AlphaLevel=150,
            DynamicBackgroundLayout= BitmapFillLayout.Stretch,
            DynamicBackgroundImage = DynamicBackgroundImage.Auroras,
            BorderColor= ChartTools.ConvertFromString(eexkz.snhnm(39551)),
            BackgroundColor=ChartTools.ConvertFromString(eexkz.snhnm(39529)),
            BackgroundGradientColor=ChartTools.ConvertFromString(eexkz.snhnm(39523)),
            GraphBackgroundColor=ChartTools.ConvertFromString(eexkz.snhnm(39325)),
            GraphBackgroundGradientColor=ChartTools.ConvertFromString(eexkz.snhnm(39319)),
            AxisTitleColor=ChartTools.ConvertFromString(eexkz.snhnm(39297)),
            AxisLabelColor = ChartTools.ConvertFromString(eexkz.snhnm(39297)),
            AxisColor=ChartTools.ConvertFromString(eexkz.snhnm(39297)),
            ChartTitleColor=ChartTools.ConvertFromString(eexkz.snhnm(39355)),
            AnnotationTextColor=ChartTools.ConvertFromString(eexkz.snhnm(39349)),
            AnnotationBorderColor=ChartTools.ConvertFromString(eexkz.snhnm(39343)),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString(eexkz.snhnm(39791)),
            View3DWallsColoring = new Wall3DColors() { GridStrip1=ChartTools.ConvertFromString(eexkz.snhnm(39385)), GridStrip2 = ChartTools.ConvertFromString(eexkz.snhnm(39379)),
                Ambient= ChartTools.ConvertFromString(eexkz.snhnm(39373)),Diffuse=ChartTools.ConvertFromString(eexkz.snhnm(39367)),Specular=ChartTools.ConvertFromString(eexkz.snhnm(39409)),Emissive = ChartTools.ConvertFromString(eexkz.snhnm(39403)), SpecularPower=4 },
            CustomPalette = new ValueRangePalette() { MinValue = 0.0, Steps = new List<PaletteStep>() { new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39397)), MaxValue = 1 }
                                                                                                       , new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39199)), MaxValue = 10 }
                                                                                                       , new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39177)), MaxValue = 25 }
                                                                                                       , new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39171)), MaxValue = 40 }
                                                                                                       , new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39229)), MaxValue = 55 }
                                                                                                       , new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39223)), MaxValue = 70 }
                                                                                                       , new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39201)), MaxValue = 80 }
                                                                                                       , new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39259)), MaxValue = 90 }
                                                                                                       , new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39253)), MaxValue = 100 }
                                                                                                       } }
        };

        /// <summary>
        /// Sets a theme named "Brushed Metal" to the chart where all user interface components are changed.
        /// </summary>
        internal ThemeBasics BrushedMetal = new ThemeBasics() {
            MasterHueDeg=0,
            SliceHueStep=67,
            ColorStrength=0.75,
            DynamicBackgroundImage = DynamicBackgroundImage.BrushedMetal,
            GradientStrength=60,
            AlphaLevel=160,
            MultiColorAxis=true,
            BackgroundColor=ChartTools.ConvertFromString(eexkz.snhnm(39247)),
            BackgroundGradientColor=ChartTools.ConvertFromString(eexkz.snhnm(39289)),
            GraphBackgroundColor=ChartTools.ConvertFromString(eexkz.snhnm(39283)),
            GraphBackgroundGradientColor=ChartTools.ConvertFromString(eexkz.snhnm(39277)),
            AnnotationTextColor=ChartTools.ConvertFromString(eexkz.snhnm(39271)),
            AnnotationBorderColor=ChartTools.ConvertFromString(eexkz.snhnm(39057)),
            ChartTitleColor=ChartTools.ConvertFromString(eexkz.snhnm(39791)),
            ZoomRectcolor=ChartTools.ConvertFromString(eexkz.snhnm(39051)),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString(eexkz.snhnm(39791)),
            CustomPalette = new ValueRangePalette() { MinValue = 0.0, Steps = new List<PaletteStep>() { new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39045)), MaxValue = 1 }
                                                                                                       , new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39103)), MaxValue = 20 }
                                                                                                       , new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39081)), MaxValue = 30 }
                                                                                                       , new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39075)), MaxValue = 40 }
                                                                                                       , new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39133)), MaxValue = 50 }
                                                                                                       , new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39127)), MaxValue = 60 }
                                                                                                       , new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39105)), MaxValue =70 }
                                                                                                       ,new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39163)), MaxValue=80 }
                                                                                                       , new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39157)), MaxValue = 90 }
                                                                                                       , new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39151)), MaxValue = 100 }
                                                                                                       } }
        };

        /// <summary>
        /// Sets a theme named "Paper" to the chart where all user interface components are changed.
        /// </summary>
        internal ThemeBasics Paper = new ThemeBasics() {
            MasterHueDeg=45,
            SliceHueStep=67,
            ColorStrength=0.75,
            DynamicBackgroundImage = DynamicBackgroundImage.Paper,
            GradientStrength=60,
            AlphaLevel=160,
            MultiColorAxis=true,
            BackgroundColor=ChartTools.ConvertFromString(eexkz.snhnm(38937)),
            BackgroundGradientColor=ChartTools.ConvertFromString(eexkz.snhnm(38931)),
            GraphBackgroundColor=ChartTools.ConvertFromString(eexkz.snhnm(39529)), GraphBackgroundGradientColor=ChartTools.ConvertFromString(eexkz.snhnm(38925)),
            AnnotationTextColor=ChartTools.ConvertFromString(eexkz.snhnm(39271)),
            AnnotationBorderColor=ChartTools.ConvertFromString(eexkz.snhnm(39057)),
            ChartTitleColor=ChartTools.ConvertFromString(eexkz.snhnm(38919)),
            ZoomRectcolor=ChartTools.ConvertFromString(eexkz.snhnm(39051)),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString(eexkz.snhnm(39791)),
            View3DWallsColoring = new Wall3DColors() { GridStrip1=ChartTools.ConvertFromString(eexkz.snhnm(38961)),GridStrip2=ChartTools.ConvertFromString(eexkz.snhnm(38955)),Diffuse=ChartTools.ConvertFromString(eexkz.snhnm(39791)),SpecularPower=1 },
            CustomPalette = new ValueRangePalette()
            {
                MinValue = 0.0,
                Steps = new List<PaletteStep>()
                {
                    new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(38949)), MaxValue = 1 }
                    ,new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39007)), MaxValue = 10 }
                    ,new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(38985)), MaxValue = 30 }
                    ,new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(38979)), MaxValue = 50 }
                    ,new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39037)), MaxValue = 70 }
                    ,new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39031)), MaxValue = 90 }
                    ,new PaletteStep() { Color = ChartTools.ConvertFromString(eexkz.snhnm(39009)), MaxValue = 110 }
                }
            }
        };
        
        /// <summary>
        /// Red carbon preset: the only theme here with a negative master hue (-10), and it turns on
        /// MultiColorAxis, MultiColorSeries and ForceLabelsWhite together. Its graph background
        /// gradient is converted from the same string id (39319) as Auroras and WorldCyberSpace, so
        /// those three share that color. Like every theme in this file, it takes
        /// DataCursorResultTableTextColor from id 39791.
        /// </summary>
        internal ThemeBasics RedCarbon = new ThemeBasics()
        {
            MasterHueDeg = -10,
            SliceHueStep = 82,
            ColorStrength = 0.9,
            MultiColorAxis=true,
            MultiColorSeries = true,
            AlphaLevel = 160,
            ForceLabelsWhite=true,
            DynamicBackgroundLayout=BitmapFillLayout.Stretch,
            DynamicBackgroundImage=DynamicBackgroundImage.RedCarbon,
            BackgroundColor=ChartTools.ConvertFromString(eexkz.snhnm(40859)),BackgroundGradientColor=ChartTools.ConvertFromString(eexkz.snhnm(40853)),
            GraphBackgroundColor=ChartTools.ConvertFromString(eexkz.snhnm(40847)),GraphBackgroundGradientColor=ChartTools.ConvertFromString(eexkz.snhnm(39319)),
            GridColor=ChartTools.ConvertFromString(eexkz.snhnm(40889)),ZoomRectcolor=ChartTools.ConvertFromString(eexkz.snhnm(40883)),ColorToGradient=ChartTools.ConvertFromString(eexkz.snhnm(40877)),GradientStrength=25,
            BorderColor=ChartTools.ConvertFromString(eexkz.snhnm(40871)),
            ChartTitleColor=ChartTools.ConvertFromString(eexkz.snhnm(40913)),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString(eexkz.snhnm(39791)),
            View3DWallsColoring = new Wall3DColors() { Specular=ChartTools.ConvertFromString(eexkz.snhnm(40907)) },
            CustomPalette = new ValueRangePalette() {
                MinValue = 0.0,
                Steps = new List<PaletteStep>()
                {
                    new PaletteStep(){ Color=ChartTools.ConvertFromString(eexkz.snhnm(40901)),MaxValue=1 }
                   ,new PaletteStep(){ Color=ChartTools.ConvertFromString(eexkz.snhnm(40959)),MaxValue=20 }
                   ,new PaletteStep(){ Color=ChartTools.ConvertFromString(eexkz.snhnm(40937)),MaxValue=40 }
                   ,new PaletteStep(){ Color=ChartTools.ConvertFromString(eexkz.snhnm(40931)),MaxValue=60 }
                   ,new PaletteStep(){ Color=ChartTools.ConvertFromString(eexkz.snhnm(40733)),MaxValue=80 }
                   ,new PaletteStep(){ Color=ChartTools.ConvertFromString(eexkz.snhnm(40727)),MaxValue=100 }

                }
            }
            ,customPaletteSteps = new Color[] { ChartTools.ColorHSVA(-5, 0.8, 1, 1), ChartTools.ColorHSVA(90, 0, 1, 1), ChartTools.ColorHSVA(60, 1, 1, 1)},
        };

        /// <summary>
        /// World cyber space preset: the only theme that sets ColorSaturation, and both it and
        /// ColorStrength are 1. Its wall Diffuse color uses the same id (39493) as
        /// TurquoiseHexagon, and its background gradient uses the same id (39767) as RedMagmaTheme.
        /// Its palette has six steps with MaxValue 1, 20, 40, 60, 80 and 100.
        /// </summary>
        internal ThemeBasics WorldCyberSpace = new ThemeBasics()
        {
            MasterHueDeg = 280,
            SliceHueStep = 62,
            ColorStrength=1,
            ColorSaturation=1,
            ForceLabelsWhite=false,
            ChartTitleColor=ChartTools.ConvertFromString(eexkz.snhnm(40705)),
            AlphaLevel=150,
            DynamicBackgroundLayout=BitmapFillLayout.Fit,
            DynamicBackgroundImage =DynamicBackgroundImage.WorldCyberSpace,
            BackgroundColor=ChartTools.ConvertFromString(eexkz.snhnm(40763)),BackgroundGradientColor=ChartTools.ConvertFromString(eexkz.snhnm(39767)),
            GraphBackgroundColor=ChartTools.ConvertFromString(eexkz.snhnm(40757)),GraphBackgroundGradientColor=ChartTools.ConvertFromString(eexkz.snhnm(39319)),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString(eexkz.snhnm(39791)),
            View3DWallsColoring = new Wall3DColors() { Diffuse=ChartTools.ConvertFromString(eexkz.snhnm(39493)),Emissive=ChartTools.ConvertFromString(eexkz.snhnm(40751)) },
            CustomPalette = new ValueRangePalette() {
                MinValue = 0.0,
                Steps = new List<PaletteStep>()
                {
                    new PaletteStep(){ Color=ChartTools.ConvertFromString(eexkz.snhnm(40793)),MaxValue=1 }
                    ,new PaletteStep(){ Color=ChartTools.ConvertFromString(eexkz.snhnm(40787)),MaxValue=20 }
                    ,new PaletteStep(){ Color=ChartTools.ConvertFromString(eexkz.snhnm(40781)),MaxValue=40 }
                    ,new PaletteStep(){ Color=ChartTools.ConvertFromString(eexkz.snhnm(40775)),MaxValue=60 }
                    ,new PaletteStep(){ Color=ChartTools.ConvertFromString(eexkz.snhnm(40817)),MaxValue=80 }
                    ,new PaletteStep(){ Color=ChartTools.ConvertFromString(eexkz.snhnm(40811)),MaxValue=100 }

                }
            }
            , customPaletteSteps = new Color[] { ChartTools.ColorHSVA(300, 0.8, 1, 1), ChartTools.ColorHSVA(180, 1, 1, 1), ChartTools.ColorHSVA(240, 0.9, 1, 1) },
        };

        #endregion

        #region Auxiliary members and methods

        /// <summary>
        /// SharpDX.Matrix is a struct, so each of these three fields holds its own copy of the
        /// identity value, and changing one of them leaves the others unchanged.
        /// </summary>
        SharpDX.Matrix m_mtxIdentity = SharpDX.Matrix.Identity;
        /// <summary>
        /// Starts as identity so that it has a defined value before any view matrix is stored in
        /// it.
        /// </summary>
        SharpDX.Matrix m_oldView = SharpDX.Matrix.Identity;
        /// <summary>
        /// Starts as identity so that it has a defined value before any projection matrix is stored
        /// in it.
        /// </summary>
        SharpDX.Matrix m_oldProjection = SharpDX.Matrix.Identity;

        /// <summary>
        /// Creates a chart with the given rendering settings.
        /// </summary>
        /// <param name="renderingSettings">Rendering settings.</param>
        public LightningChart(RenderingSettings renderingSettings)
        {
            // Field initializers, including the themes and lists in this file, have already run at
            // this point, so khrhm can use them.
            dsvbo = true;
            // dsvbo stays true only while this call runs. The reset below runs only if khrhm
            // returns normally.
            khrhm(renderingSettings);
            // Lowers the flag again so that code running after construction sees dsvbo as false.
            dsvbo = false;
        }

        /// <summary>
        /// Returns total number of chart instances.
        /// </summary>
        public static int GetTotalChartCount()
        {
            // Reads a static field, so the value is the same no matter which instance is asked. No
            // lock is taken for the read.
            return dsvcv;
        }

        /// <summary>
        /// Counts the processors the current process may run on by counting the set bits in its
        /// affinity mask. This can be fewer than the machine's total when affinity is restricted.
        /// </summary>
        internal static int GetProcessorThreadCount()
        {
            // Remains 0 if the mask has no set bits, and that 0 is returned.
            int iCPUThreads = 0;
            // The using block disposes the Process object once the mask has been read.
            using (Process currentProcess = Process.GetCurrentProcess())
            {
                // Each set bit in ProcessorAffinity marks one logical processor that the process
                // is allowed to use.
                IntPtr affinityMask = currentProcess.ProcessorAffinity;

                // Converting to ulong makes the right shift logical, so the loop ends when no bits
                // remain. For example, mask 11 (binary 1011) counts 1, then 101 counts 2, 10 adds
                // nothing, 1 counts 3, and 0 stops the loop, giving 3.
                for (ulong ul = (ulong)(long)affinityMask; ul > 0UL; ul >>= 1)
                    if ((ul & 1) != 0UL) iCPUThreads++;
            }

            // The count is not capped or cached, so each call queries the process again.
            return iCPUThreads;
        }

        /// <summary>
        /// Returns the interactive input object of the view under the mouse cursor.
        /// </summary>
        /// <returns>Object in use for interactive input, or null if there is no such view.</returns>
        public object GetActiveUserInteractiveDeviceOverObject()
        {
            // dsuxw is null when no view is under the cursor. In that case nothing is dereferenced
            // and the method falls through to return null.
            if (dsuxw != null)
                return dsuxw.qqfiw;
            // Null return value documented for the case where there is no such view.
            return null;
        }

        /// <summary>
        /// Static accessor: it returns a counter shared by every chart instance, not one belonging
        /// to this chart.
        /// </summary>
        internal static int GetInstanceCounter()
        {
            // Plain read of a static field with no lock.
            return dsvct;
        }

        /// <summary>
        /// Static accessor for another counter shared across all instances.
        /// </summary>
        internal static int GetContextEntryCount()
        {
            // Plain read of a static field with no lock.
            return dsvcu;
        }

        /// <summary>
        /// Starts true for each new chart.
        /// </summary>
        bool m_bFlag1 = true;

        /// <summary>
        /// Starts true for each new chart, independent of m_bFlag1.
        /// </summary>
        bool m_bFlag2 = true;

        /// <summary>
        /// Converted once per chart from DefaultColors.BlinkGradientStart by ExtensionsClass.xcxbf,
        /// so the conversion is not repeated during drawing.
        /// </summary>
        internal ColorRD m_colorBlinkGradientStart = ExtensionsClass.xcxbf(DefaultColors.BlinkGradientStart);
        /// <summary>
        /// Alpha 128 out of 255 makes white at about 50 percent opacity. The five fields begin
        /// equal but are separate values, so each can be changed on its own.
        /// </summary>
        internal ColorRD m_colorHalfWhite1 = ColorRD.FromArgb(128, ColorRD.White);
        internal ColorRD m_colorHalfWhite2 = ColorRD.FromArgb(128, ColorRD.White);
        internal ColorRD m_colorHalfWhite3 = ColorRD.FromArgb(128, ColorRD.White);
        internal ColorRD m_colorHalfWhite4 = ColorRD.FromArgb(128, ColorRD.White);
        internal ColorRD m_colorHalfWhite5 = ColorRD.FromArgb(128, ColorRD.White);
        /// <summary>
        /// Starts at 1.
        /// </summary>
        internal int m_iSetting1 = 1;
        /// <summary>
        /// Starts at 1, separate from m_iSetting1.
        /// </summary>
        internal int m_iSetting2 = 1;
        /// <summary>
        /// Holds the default background as a packed ARGB integer from ToArgb, not as a color
        /// object.
        /// </summary>
        int m_iColorRenderDeviceClear = DefaultColors.Background.ToArgb();
        /// <summary>
        /// -1 is a value that no valid list index can have, so it stands apart from every real
        /// index.
        /// </summary>
        int m_iLastIndex1 = -1;
        /// <summary>
        /// Same -1 starting value as m_iLastIndex1, kept separately.
        /// </summary>
        int m_iLastIndex2 = -1;
        int m_iSetting3 = 1;

        /// <summary>
        /// First-in, first-out queue of eexff items. Dequeue returns items in the order they were
        /// enqueued.
        /// </summary>
        Queue<eexff> m_itemQueue = new Queue<eexff>();
        /// <summary>
        /// IntPtr.Zero until a handle is assigned.
        /// </summary>
        IntPtr m_nativeHandle = IntPtr.Zero;

        /// <summary>
        /// Per-instance Random with the default seed. Charts do not share a generator, so their
        /// sequences are independent.
        /// </summary>
        Random m_random = new Random();

        /// <summary>
        /// Empty string, not null, so string operations on it work before it is assigned.
        /// </summary>
        string m_strState = "";
        /// <summary>
        /// -1 starting value for the state number.
        /// </summary>
        int m_iState = -1;
        /// <summary>
        /// Lock object private to this instance. Locking on it does not exclude code that locks
        /// m_syncRoot instead.
        /// </summary>
        object m_lockObject = new object();
        /// <summary>
        /// Empty string, not null, at start.
        /// </summary>
        string m_strInfo = "";
        /// <summary>
        /// Default text from eexkz.snhnm(39717), obtained once per chart.
        /// </summary>
        string m_strDefaultValue = eexkz.snhnm(39717);

        /// <summary>
        /// Volatile, so every read sees the latest write from any thread. A read followed by a
        /// write is still not atomic. Starts at onyam.poogs.
        /// </summary>
        internal volatile onyam m_state = onyam.poogs;
        /// <summary>
        /// Second lock object, separate from m_lockObject. The two locks do not block each other.
        /// </summary>
        internal object m_syncRoot = new object();
        /// <summary>
        /// Starts true.
        /// </summary>
        internal bool m_bFlag3 = true;

        /// <summary>
        /// ColorRD built from the integer 0, created once and kept for reuse.
        /// </summary>
        ColorRD m_colorZero = new ColorRD(0);
        /// <summary>
        /// Scale of 1 on both axes, so multiplying coordinates by it changes nothing until it is
        /// set.
        /// </summary>
        internal PointFloat m_pointScale = new PointFloat(1f, 1f);
        /// <summary>
        /// Horizontal scale factor. At 1 it has no effect on values multiplied by it.
        /// </summary>
        internal float m_fScaleX = 1f;
        /// <summary>
        /// Vertical scale factor. At 1 it has no effect on values multiplied by it.
        /// </summary>
        internal float m_fScaleY = 1f;
        /// <summary>
        /// Starts at 0 by 0, which differs from any nonempty size.
        /// </summary>
        SizeInt m_lastOutputStreamSize = new SizeInt(0, 0);
        /// <summary>
        /// Starts true.
        /// </summary>
        bool m_bFlag4 = true;
        /// <summary>
        /// NaN coordinates compare unequal to every value, including themselves, so any equality
        /// test against this point fails until real values are stored.
        /// </summary>
        PointFloat m_pointLast = new PointFloat(float.NaN, float.NaN);
        /// <summary>
        /// Starts true.
        /// </summary>
        bool m_bFlag5 = true;
        /// <summary>
        /// -1 starting id, outside the range of non-negative ids.
        /// </summary>
        internal int m_iDeviceId = -1;
        /// <summary>
        /// None until a renderer device type is chosen.
        /// </summary>
        internal RendererDeviceType m_rendererDeviceType = RendererDeviceType.None;
        /// <summary>
        /// NaN start: comparisons with it return false until a real value is stored.
        /// </summary>
        float m_fLastValue = float.NaN;
        /// <summary>
        /// Starts in eexee.ewvsn.
        /// </summary>
        eexee m_internalMode = eexee.ewvsn;
        /// <summary>
        /// The four limits and their index all start at -1.
        /// </summary>
        internal float m_fLimit1 = -1f;
        internal float m_fLimit2 = -1f;
        internal float m_fLimit3 = -1f;
        internal float m_fLimit4 = -1f;
        /// <summary>
        /// -1 starting index, matching the limits above.
        /// </summary>
        internal int m_iLimitIndex = -1;
        /// <summary>
        /// Two-point buffers allocated once with the chart. Each of the three arrays holds exactly
        /// two entries.
        /// </summary>
        PointFloat[] m_pointPairA = new PointFloat[2];
        /// <summary>
        /// Second two-point buffer, same length of 2.
        /// </summary>
        PointFloat[] m_pointPairB = new PointFloat[2];
        /// <summary>
        /// Third two-point buffer, same length of 2.
        /// </summary>
        PointFloat[] m_pointPairC = new PointFloat[2];
        /// <summary>
        /// Square root of 2 (about 1.41421), computed once per chart instead of at each use.
        /// </summary>
        double m_dSqrt2 = Math.Sqrt(2d);
        /// <summary>
        /// Starts true.
        /// </summary>
        bool m_bFlag6 = true;
        /// <summary>
        /// A new Stopwatch is not running and reads zero elapsed time until Start is called.
        /// </summary>
        Stopwatch m_stopwatch = new Stopwatch();

        #endregion

        #region 1. Performance improvements related fields

        /// <summary>
        /// Starts true.
        /// </summary>
        internal bool m_bFlag7 = true;

        #endregion

        #region 2. Performance improvements related methods

        /// <summary>
        /// Empty string at start.
        /// </summary>
        string m_strRenderDelayState = "";
        /// <summary>
        /// The Description attribute attaches to the next declaration, m_bRecoveredFromRenderDelay,
        /// even though a doc comment sits between them. The field starts true.
        /// </summary>
        [Description("Used to check the status if chart has recovered from the error caused by delay during rendering.")]
        /// <summary>
        /// Used to check the status if chart has recovered from the error caused by delay during rendering.
        /// </summary>
        bool m_bRecoveredFromRenderDelay = true;

        /// <summary>
        /// -1 as the starting previous value.
        /// </summary>
        float m_fPreviousValue = -1f;
        /// <summary>
        /// -1 as the starting previous value, stored as a double.
        /// </summary>
        double m_dPreviousValue1 = -1d;
        /// <summary>
        /// -1 as the starting previous value, separate from m_dPreviousValue1.
        /// </summary>
        double m_dPreviousValue2 = -1d;
        /// <summary>
        /// Starts true.
        /// </summary>
        internal bool m_bFlag8 = true;

        #region GDI bitmap drawing

        /// <summary>
        /// The lists in this group are created empty once per chart and live as long as the chart
        /// does.
        /// </summary>
        List<BatchTextDrawItem> m_bitmapTextItems = new List<BatchTextDrawItem>();
        /// <summary>
        /// Rectangles for the bitmap drawing group. Starts empty.
        /// </summary>
        List<RectangleRD> m_bitmapRects = new List<RectangleRD>();
        /// <summary>
        /// Values for the bitmap drawing group. Starts empty.
        /// </summary>
        List<double> m_bitmapValues = new List<double>();
        /// <summary>
        /// Text shadows for the bitmap drawing group. Starts empty.
        /// </summary>
        List<TextShadow> m_bitmapTextShadows = new List<TextShadow>();
        /// <summary>
        /// Integer indices for the bitmap drawing group. Starts empty.
        /// </summary>
        List<int> m_bitmapIndices = new List<int>();

        #endregion

        #region Batched drawing

        /// <summary>
        /// Draw data collected for batched drawing. Starts empty.
        /// </summary>
        List<DrawData> m_batchDrawData = new List<DrawData>();

        /// <summary>
        /// Map item titles collected for batched drawing.
        /// </summary>
        List<MapItemTitle> m_batchMapItemTitles = new List<MapItemTitle>();

        /// <summary>
        /// Internal, so other classes in the assembly can add annotations to it as well.
        /// </summary>
        internal List<Annotations.AnnotationXY> m_batchAnnotations = new List<Annotations.AnnotationXY>();

        /// <summary>
        /// Internal rectangle list, open to other classes in the assembly.
        /// </summary>
        internal List<RectangleRD> m_batchRects1 = new List<RectangleRD>();
        /// <summary>
        /// Second internal rectangle list, kept apart from m_batchRects1.
        /// </summary>
        internal List<RectangleRD> m_batchRects2 = new List<RectangleRD>();

        /// <summary>
        /// Private annotation list, separate from the internal m_batchAnnotations.
        /// </summary>
        List<Annotations.AnnotationXY> m_batchAnnotations2 = new List<Annotations.AnnotationXY>();
        /// <summary>
        /// First text item list for batched drawing.
        /// </summary>
        List<BatchTextDrawItem> m_batchTextItems1 = new List<BatchTextDrawItem>();
        /// <summary>
        /// Third annotation list, separate from the other two.
        /// </summary>
        List<Annotations.AnnotationXY> m_batchAnnotations3 = new List<Annotations.AnnotationXY>();
        /// <summary>
        /// Second text item list, separate from m_batchTextItems1.
        /// </summary>
        List<BatchTextDrawItem> m_batchTextItems2 = new List<BatchTextDrawItem>();

        /// <summary>
        /// One annotation object created with the chart and exposed internally, so every user of
        /// this field refers to the same instance.
        /// </summary>
        internal Annotations.AnnotationXY m_sharedAnnotation = new Annotations.AnnotationXY();

        #region AxisX
        /// <summary>
        /// X axes gathered for batched drawing.
        /// </summary>
        List<AxisX> m_batchAxesX = new List<AxisX>();

        /// <summary>
        /// Float positions for the X axis batch.
        /// </summary>
        List<float> m_batchAxisXPositions = new List<float>();
        /// <summary>
        /// Alignments for the X axis batch.
        /// </summary>
        List<Alignment> m_batchAlignments1 = new List<Alignment>();
        /// <summary>
        /// X axis title vertical alignments.
        /// </summary>
        List<XAxisTitleAlignmentVertical> m_batchXTitleAlignments1 = new List<XAxisTitleAlignmentVertical>();
        /// <summary>
        /// A second list of X axis title vertical alignments, kept separately.
        /// </summary>
        List<XAxisTitleAlignmentVertical> m_batchXTitleAlignments2 = new List<XAxisTitleAlignmentVertical>();
        /// <summary>
        /// Vertical alignments for the X axis batch.
        /// </summary>
        List<AlignmentVertical> m_batchVerticalAlignments = new List<AlignmentVertical>();
        /// <summary>
        /// A second list of alignments.
        /// </summary>
        List<Alignment> m_batchAlignments2 = new List<Alignment>();
        /// <summary>
        /// A third list of alignments.
        /// </summary>
        List<Alignment> m_batchAlignments3 = new List<Alignment>();
        #endregion

        #region AxisY

        /// <summary>
        /// Starts true.
        /// </summary>
        bool m_bFlag9 = true;

        /// <summary>
        /// Y axes gathered for batched drawing.
        /// </summary>
        List<AxisY> m_batchAxesY = new List<AxisY>();

        /// <summary>
        /// Float positions for the Y axis batch.
        /// </summary>
        List<float> m_batchAxisYPositions = new List<float>();

        #endregion
        /// <summary>
        /// Starts true.
        /// </summary>
        bool m_bFlag10 = true;
        /// <summary>
        /// Strings for batched drawing. Starts empty.
        /// </summary>
        List<string> m_batchStrings = new List<string>();

        #endregion
        #endregion

        /// <summary>
        /// double.MinValue differs from any real height, so the first comparison with an actual
        /// height finds a difference.
        /// </summary>
        internal double m_dChartPreviousHeight = double.MinValue;
        /// <summary>
        /// Same double.MinValue starting value, for the width.
        /// </summary>
        internal double m_dChartPreviousWidth = double.MinValue;

        #region Gesture
        /// <summary>
        /// Starts at (-1000, -1000), far to the left of and above the control's origin.
        /// </summary>
        Point m_pointGestureLastLocation = new Point(-1000, -1000);
        /// <summary>
        /// Same (-1000, -1000) starting value, for the gesture start location.
        /// </summary>
        Point m_pointGestureStartLocation = new Point(-1000, -1000);

        /// <summary>
        /// Integer start point at the origin, unlike the -1000 starting values above.
        /// </summary>
        PointInt m_pointIntGestureStartLocation = new PointInt(0, 0);

        /// <summary>
        /// Pan velocity starts at zero in both directions.
        /// </summary>
        Size m_panVelocity = new Size(0, 0);
        #endregion

        /// <summary>
        /// Horizontal scroll bars, internal so other classes in the assembly can reach them. Starts
        /// empty.
        /// </summary>
        internal List<HorizontalScrollBar> m_listHorizontalScrollBars = new List<HorizontalScrollBar>();
        /// <summary>
        /// Vertical scroll bars, internal so other classes in the assembly can reach them. Starts
        /// empty.
        /// </summary>
        internal List<VerticalScrollBar> m_listVerticalScrollBars = new List<VerticalScrollBar>();
    }
}
