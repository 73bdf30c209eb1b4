/*
 * Defines the small value and settings types that chart code passes around: points, sizes,
 * rectangles, statistics, solver results, render-device and engine-start reports, legend layout
 * measurements and cursor snapshots. Most are plain field holders filled in by other chart code. A
 * few carry logic: equality operators, rounding or truncating conversions, a sentinel reset for
 * statistics, text reports built from StringTable pieces, font-height measuring for legend rows,
 * and deep copies of cursor data. Legend layouts are built by calling the base measuring
 * constructor first; each view-specific subclass then adjusts the row height or fixes its row,
 * column and page counts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.View3D;
using Arction.WinForms.Charting.Views.ViewPie3D;
using Arction.WinForms.Charting.Views.ViewPolar;
using Arction.WinForms.Charting.Views.ViewXY;

namespace Arction.WinForms.Charting
{
    [Serializable]
    [Description("Point, double format.")]
    public struct PointDouble
    {
        [Description("X value.")]
        public double X;

        [Description("Y value.")]
        public double Y;

        /// <summary>
        /// Takes X and Y as given, with no range check.
        /// </summary>
        public PointDouble(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Copies the two coordinates straight from the PointDoubleXY fields, so both structs hold
        /// the same values afterwards.
        /// </summary>
        public PointDouble(PointDoubleXY point)
        {
            X = point.m_dX;
            Y = point.m_dY;
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Compares both coordinates with exact floating-point equality, so 0.1 + 0.2 does not
        /// equal 0.3. A NaN coordinate makes the point unequal even to itself.
        /// </summary>
        public static bool operator ==(PointDouble a, PointDouble b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(PointDouble a, PointDouble b)
        {
            // Gives the exact negation of ==: the result is true when either coordinate differs.
            return a.X != b.X || !(a.Y == b.Y);
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a boxed PointDouble, null included, is never equal.
            if (!(obj is PointDouble))
            {
                return false;
            }
            // Unboxes the argument and reuses == so Equals and the operator agree.
            return (PointDouble)obj == this;
        }
    }

    [Serializable]
    [Description("Point, integer format.")]
    public struct PointInt
    {
        [Description("X value.")]
        public int X;

        [Description("Y value.")]
        public int Y;

        public PointInt(int x, int y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Float input goes through MathRoutines.RoundToInt. The explicit PointFloat conversion
        /// below uses a plain cast instead, so the two routes can give different integers for the
        /// same values.
        /// </summary>
        public PointInt(float x, float y)
        {
            X = MathRoutines.RoundToInt(x);
            Y = MathRoutines.RoundToInt(y);
        }

        public override string ToString()
        {
            return "";
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static implicit operator PointInt(System.Drawing.Point src)
        {
            return new PointInt(src.X, src.Y);
        }

        /// <summary>
        /// Explicit because the (int) cast truncates toward zero and drops the fraction. For
        /// example, 2.9 becomes 2 and -2.7 becomes -2.
        /// </summary>
        public static explicit operator PointInt(PointFloat src)
        {
            return new PointInt((int)src.X, (int)src.Y);
        }
    }

    [Serializable]
    [Description("Size, int format.")]
    public struct SizeInt
    {
        [Description("Width.")]
        public int Width;

        [Description("Height.")]
        public int Height;

        public SizeInt(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public override string ToString()
        {
            return "";
        }
    }

    [Serializable]
    [Description("Size, float format.")]
    public struct SizeFloat
    {
        [Description("Width.")]
        public float Width;

        [Description("Height.")]
        public float Height;

        public SizeFloat(float width, float height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Copies width and height from the SizeFloatXY fields.
        /// </summary>
        public SizeFloat(SizeFloatXY size)
        {
            Width = size.m_fWidth;
            Height = size.m_fHeight;
        }

        public override string ToString()
        {
            return "";
        }
    }

    /// <summary>
    /// Starts with all three settings at 1.
    /// </summary>
    [Description("Bitmap anti-aliasing options.")]
    public class BitmapAntialiasOptions
    {
        [Description("Use 1 to get high blur effect")]
        public int ActualPixelWeight = 1;

        [Description("Use ResolutionDivider to divide the output bitmap size.")]
        public int ResolutionDivider = 1;

        [Description("Use BlurRadius >= 1. With 1, blur takes current pixel and one pixel from all directions.")]
        public int BlurRadius = 1;

        public BitmapAntialiasOptions()
        {
        }

        public override string ToString()
        {
            return "";
        }
    }

    /// <summary>
    /// The arrays start null until a caller assigns them. SegmentCount is kept in its own field,
    /// and nothing here checks it against the array lengths.
    /// </summary>
    [Serializable]
    [Description("Graph segment info. Needed when showing multiple Y-axes stacked.")]
    public class GraphSegmentInfo
    {
        [Description("Graph height.")]
        public float GraphHeight;

        [Description("Segment count.")]
        public int SegmentCount;

        [Description("First segment top.")]
        public float FirstSegmentTop;

        [Description("Segment top coordinates.")]
        public float[] SegmentTops;

        [Description("Segment bottom coordinates.")]
        public float[] SegmentBottoms;

        public GraphSegmentInfo()
        {
        }

        public override string ToString()
        {
            return "";
        }
    }

    /// <summary>
    /// Per its description, read the coordinates only when SolveStatus reports OK.
    /// </summary>
    [Description("Line series coordinate solver result.")]
    public struct LineSeriesCoordinateSolveResult
    {
        [Description("Top Y-coordinate at cursor position.")]
        public float CoordTop;

        [Description("Bottom Y-coordinate at cursor position.")]
        public float CoordBottom;

        [Description("Nearest X-coordinate.")]
        public float NearestX;

        [Description("Minimum data point index.")]
        public int MinIndex;

        [Description("Data point count for column.")]
        public int PointCount;

        [Description("Solve status. Use result coordinates only if SolveStatus is OK.")]
        public LineSeriesSolveStatus SolveStatus;

        public override string ToString()
        {
            return "";
        }
    }

    [Description("DigitalLineSeries coordinate solver result.")]
    public struct DigitalLineSeriesCoordinateSolveResult
    {
        [Description("Top Y-coordinate at cursor position.")]
        public float CoordTop;

        [Description("Bottom Y-coordinate at cursor position.")]
        public float CoordBottom;

        [Description("Nearest X-coordinate.")]
        public float NearestX;

        /// <summary>
        /// Uses long where LineSeriesCoordinateSolveResult uses int, so digital series can index
        /// more points than int can hold.
        /// </summary>
        [Description("Minimum data point index.")]
        public long MinIndex;

        [Description("Data point count for column.")]
        public long PointCount;

        [Description("Solve status. Use result coordinates only if SolveStatus is OK.")]
        public LineSeriesSolveStatus SolveStatus;

        public override string ToString()
        {
            return "";
        }
    }

    [Description("LineSeries value solve result.")]
    public struct LineSeriesValueSolveResult
    {
        [Description("Nearest X value of the searched X value.")]
        public double NearestX;

        /// <summary>
        /// Per its description, the index can go stale once more data is added to the series.
        /// </summary>
        [Description("Nearest data point index of the searched X value. Note that e.g. in real-time examples this is only valid when there is no data added to series.")]
        public int NearestDataPointIndex;

        [Description("Min Y value on the searched X value.")]
        public double YMin;

        [Description("Max Y value on the searched X value.")]
        public double YMax;

        [Description("Solve status. Use result values only if SolveStatus is OK.")]
        public LineSeriesSolveStatus SolveStatus;

        public override string ToString()
        {
            return "";
        }
    }

    [Description("DigitalLineSeries value solve result.")]
    public struct DigitalLineSeriesValueSolveResult
    {
        [Description("Nearest X value of the searched X value.")]
        public double NearestX;

        /// <summary>
        /// Uses long for the index, matching the digital coordinate result.
        /// </summary>
        [Description("Nearest data point index of the searched X value. Note that e.g. in real-time examples this is only valid when there is no data added to series.")]
        public long NearestDataPointIndex;

        [Description("Min Y value on the searched X value.")]
        public double YMin;

        [Description("Max Y value on the searched X value.")]
        public double YMax;

        [Description("Solve status. Use result values only if SolveStatus is OK.")]
        public LineSeriesSolveStatus SolveStatus;

        public override string ToString()
        {
            return "";
        }
    }

    [Serializable]
    [Description("Line series statistics.")]
    public struct LineSeriesStat
    {
        [Description("Minimum X value.")]
        public double XMin;

        [Description("Maximum X value.")]
        public double XMax;

        [Description("Minimum visible X value.")]
        public double VisibleXMin;

        [Description("Maximum visible X value.")]
        public double VisibleXMax;

        [Description("Minimum visible Y value.")]
        public double VisibleYMin;

        [Description("Maximum visible Y value.")]
        public double VisibleYMax;

        [Description("Point count.")]
        public int PointCount;

        [Description("Visible point count.")]
        public int VisiblePointCount;

        [Description("Is structure data valid or not.")]
        public bool StatDataValid;

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Sets each minimum to double.MaxValue and each maximum to double.MinValue, so any real
        /// value compared against them replaces them. After a reset, reading the min or max before
        /// any data gives these extremes, and StatDataValid is false.
        /// </summary>
        public void Reset()
        {
            PointCount = 0;
            StatDataValid = false;
            VisiblePointCount = 0;
            VisibleXMax = double.MinValue;
            VisibleXMin = double.MaxValue;
            VisibleYMax = double.MinValue;
            VisibleYMin = double.MaxValue;
            XMax = double.MinValue;
            XMin = double.MaxValue;
        }
    }

    [Description("Render device info structure.")]
    public struct RenderDeviceInfo
    {
        [Description("Is the device created. If false, the other fields of this structure are not valid.")]
        public bool Created;

        /// <summary>
        /// Lazy, so the level is only worked out when Value is first read. It may be null, which
        /// ToString checks for.
        /// </summary>
        [Description("Anti Alias Level.")]
        public Lazy<uint> MaxAntiAliasLevel;

        [Description("True if optimal pure device mode is supported.")]
        public bool PureDevice;

        [Description("True if your graphics adapter supports fast vertex format.")]
        public bool FastVertexFormat;

        [Description("True if your graphics adapter supports vertex processing in hardware (GPU).")]
        public bool HardwareVertexProcessing;

        [Description("True if anti-aliasing is supported.")]
        public bool AntiAliasingSupported;

        [Description("True if shader model 3 is supported.")]
        public bool ShaderModel3;

        [Description("True 32-bit index buffers are supported.")]
        public bool IndexBuffers32Bit;

        [Description("Maximum index buffer size.")]
        public int IndexBufferMaxSize;

        [Description("Adapter Description.")]
        public string Description;

        [Description("GPU chip manufacturer ID.")]
        public int VendorID;

        [Description("Limited support for textures which size is not power of two.")]
        public bool TexturesSizesNonPowerOf2;

        [Description("Maximum texture width.")]
        public int TextureMaxWidth;

        [Description("Maximum texture height.")]
        public int TextureMaxHeight;

        [Category("Chart")]
        [Description("DX Feature level of the current device.")]
        public DXFeatureLevel RenderDeviceFeatureLevel;

        [Category("Chart")]
        [Description("Current renderer device type.")]
        public RendererDeviceType RendererDeviceType;

        [Category("Chart")]
        [Description("Name of the renderer device type.")]
        public string EngineName;

        [Category("Chart")]
        [Description("Short name of the renderer device type.")]
        public string EngineNameShort;

        [Description("True if D2D v.1.1 is supported.")]
        public bool D2Dv11Supported;

        [Description("True if D3DImage was used in drawing of the last frame.")]
        public bool D3DImageUsed;

        [Description("True if software is DPI aware.")]
        public bool DpiAware;

        [Description("DPI Factor in X direction.")]
        public float DpiXFactor;

        [Description("DPI Factor in Y direction.")]
        public float DpiYFactor;

        [Description("DPI in X direction.")]
        public int DpiX;

        [Description("DPI in Y direction.")]
        public int DpiY;

        [Description("Memory in the graphics card (if information is available).")]
        public long Memory;

        public string AllGPUs;

        public string ActiveObjects;

        /// <summary>
        /// Only when Created is true are the detail fields reported. Otherwise the text is a short
        /// fixed message plus the DPI block, per the field's own description that the other fields
        /// are not valid then.
        /// </summary>
        public override string ToString()
        {
            string text;
            if (Created)
            {
                text = StringTable.Get(55929) + Description + StringTable.Get(55927);
                text += StringTable.Get(55913) + EngineName;
                text += StringTable.Get(55697) + RenderDeviceFeatureLevel.ToString();
                // Skipping a null Lazy avoids dereferencing it. Reading Value here runs the lazy
                // computation if it has not run yet.
                if (MaxAntiAliasLevel != null)
                {
                    text += StringTable.Get(55682) + MaxAntiAliasLevel.Value.ToString();
                }
                // VendorID is formatted with a format string taken from the string table, not with
                // default formatting.
                text += StringTable.Get(55722) + VendorID.ToString(StringTable.Get(55769));
                text += StringTable.Get(55771);
                // Each capability flag picks one of two table strings, so every flag shows up in
                // the report whichever way it is set.
                text += PureDevice ? StringTable.Get(55751) : StringTable.Get(55785);
                text += FastVertexFormat ? StringTable.Get(55578) : StringTable.Get(55555);
                text += HardwareVertexProcessing ? StringTable.Get(55595) : StringTable.Get(55628);
                text += AntiAliasingSupported ? StringTable.Get(55660) : StringTable.Get(55440);
                text += ShaderModel3 ? StringTable.Get(55427) : StringTable.Get(55464);
                text += IndexBuffers32Bit ? StringTable.Get(55516) : StringTable.Get(55491);
                text += StringTable.Get(55530) + (D2Dv11Supported ? StringTable.Get(55315) : StringTable.Get(55312));
                text += TexturesSizesNonPowerOf2 ? StringTable.Get(55319) : StringTable.Get(55339);
                text += StringTable.Get(55360) + (D3DImageUsed ? StringTable.Get(55315) : StringTable.Get(55312));
                text += StringTable.Get(55404) + TextureMaxWidth.ToString() + StringTable.Get(55769) + TextureMaxHeight.ToString();
                text += FormatDpiInfo();
                // Memory is in bytes and is dropped from the report when it is zero or negative.
                // Dividing by 1024 twice gives megabytes with the remainder discarded: 2147483648
                // bytes becomes 2048, and 1500000 bytes becomes 1.
                if (Memory > 0L)
                {
                    long megabytes = Memory / 1024L / 1024L;
                    // Invariant culture keeps the megabyte number free of locale-specific digit
                    // grouping.
                    text += StringTable.Get(57302) + megabytes.ToString(CultureInfo.InvariantCulture) + StringTable.Get(57329);
                }
                text += StringTable.Get(57333) + AllGPUs;
                text += StringTable.Get(57115) + ActiveObjects;
                return text;
            }

            text = StringTable.Get(57101);
            text += StringTable.Get(57183);
            text += FormatDpiInfo();
            return text;
        }

        /// <summary>
        /// Shared by both branches of ToString so the DPI block reads the same whether or not the
        /// device was created.
        /// </summary>
        private string FormatDpiInfo()
        {
            string percentFormat = StringTable.Get(57304);
            // The DPI factors are multiplied by 100 to show as percentages: a factor of 1.25
            // becomes 125 before formatting with the table-supplied format.
            return StringTable.Get(57238) + DpiAware.ToString()
                + StringTable.Get(57276) + DpiX.ToString()
                + StringTable.Get(57253) + (DpiXFactor * 100f).ToString(percentFormat)
                + StringTable.Get(57307) + DpiY.ToString()
                + StringTable.Get(57253) + (DpiYFactor * 100f).ToString(percentFormat)
                + StringTable.Get(57298);
        }
    }

    /// <summary>
    /// Defaults are anti-aliasing level 4, V-Sync on and D2D on. HeadlessMode starts false and
    /// DeviceType starts at its enum default.
    /// </summary>
    [Description("Rendering settings.")]
    public class RenderingSettings
    {
        public LightningChart.ChartMessageHandler ChartMessageDelegate;

        public RendererDeviceType DeviceType;

        public bool HeadlessMode;

        [Description("Anti-aliasing level.")]
        public uint AntiAliasLevel = 4u;

        [Description("Wait for next refresh, V-Sync.")]
        public bool WaitforVSync = true;

        public bool D2DEnabled = true;

        public RenderingSettings()
        {
        }
    }

    [Serializable]
    public struct RectangleXY
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        /// <summary>
        /// True only when all four fields are zero, so a zero-size rectangle at (5, 5) is not
        /// empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return Width == 0 && Height == 0 && X == 0 && Y == 0; }
        }

        public RectangleXY(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }

    public struct RectangleXYF
    {
        public float X;
        public float Y;
        public float Width;
        public float Height;

        /// <summary>
        /// Uses the same all-zero rule as RectangleXY, with exact float comparison.
        /// </summary>
        public bool IsEmpty
        {
            get { return Width == 0f && Height == 0f && X == 0f && Y == 0f; }
        }

        public RectangleXYF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }

    /// <summary>
    /// The readonly fields can only be set by the two internal constructors, so code outside the
    /// assembly can read a result but cannot create or change one.
    /// </summary>
    public struct EngineInitResult
    {
        public readonly RendererDeviceType DeviceType;
        public readonly bool Success;
        public readonly List<Exception> Exceptions;
        public readonly List<EngineWarning> Warnings;
        public readonly DateTime DateTime;

        /// <summary>
        /// Builds a failed result with no exception or warning lists. Both lists are null rather
        /// than empty, which ToString allows for.
        /// </summary>
        internal EngineInitResult(RendererDeviceType deviceType)
        {
            DeviceType = deviceType;
            Success = false;
            Exceptions = null;
            Warnings = null;
            // DateTime.Now takes the local time at the moment the result is built, not when the
            // start-up attempt began.
            DateTime = DateTime.Now;
        }

        /// <summary>
        /// Stores the caller's lists as given, so later changes to those lists are visible through
        /// this result.
        /// </summary>
        internal EngineInitResult(RendererDeviceType deviceType, bool success, List<Exception> exceptions, List<EngineWarning> warnings)
        {
            DeviceType = deviceType;
            Success = success;
            Exceptions = exceptions;
            Warnings = warnings;
            DateTime = DateTime.Now;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(StringTable.Get(57202));
            // The header parts use AppendFormat, so the table strings act as composite format
            // templates that take the time, the device type and the success flag.
            builder.AppendFormat(StringTable.Get(56989), DateTime.ToString());
            builder.AppendFormat(StringTable.Get(56974), DeviceType.ToString());
            builder.AppendFormat(StringTable.Get(57009), Success.ToString());

            // A null list and an empty list are treated the same way: both print a single fallback
            // line instead of warning entries.
            if (Warnings != null && Warnings.Count > 0)
            {
                foreach (EngineWarning warning in Warnings)
                {
                    // Each warning fills four placeholders in order: time stamp, message type,
                    // details and description.
                    builder.AppendFormat(StringTable.Get(56992),
                        warning.TimeStamp.ToString(),
                        warning.MessageType.ToString(),
                        warning.Details,
                        warning.Description);
                }
            }
            else
            {
                builder.Append(StringTable.Get(56861));
            }

            // Exceptions follow the same pattern as warnings: one formatted entry each, or a
            // single fallback line when there are none.
            if (Exceptions != null && Exceptions.Count > 0)
            {
                foreach (Exception exception in Exceptions)
                {
                    builder.AppendFormat(StringTable.Get(56846), exception.Source, exception.Message.ToString(), exception.StackTrace);
                }
            }
            else
            {
                builder.Append(StringTable.Get(56909));
            }

            return builder.ToString();
        }
    }
}

/// <summary>
/// Pairs a delegate with its argument array so a call can be stored now and run later. Nothing is
/// checked or copied when it is stored.
/// </summary>
internal class QueuedInvocation
{
    internal Delegate Method;
    internal object[] Arguments;

    internal QueuedInvocation(Delegate method, object[] arguments)
    {
        Method = method;
        Arguments = arguments;
    }
}

/// <summary>
/// Highlighted defaults to false when the caller leaves it out.
/// </summary>
internal class TextRegion
{
    internal string Text;

    /// <summary>
    /// NonSerialized drops Bounds from field serialization, so it has to be set again from layout
    /// after a round trip.
    /// </summary>
    [NonSerialized]
    internal RectangleRD Bounds;

    internal bool Highlighted;

    internal TextRegion(string text, RectangleRD bounds, bool highlighted = false)
    {
        Text = text;
        Bounds = bounds;
        Highlighted = highlighted;
    }
}

/// <summary>
/// Holds a float range from Start to End with the values that belong to it. Values stays null until
/// assigned.
/// </summary>
internal class ValueSpan<T>
{
    internal float Start;
    internal float End;
    internal T[] Values;

    public ValueSpan()
    {
    }
}

/// <summary>
/// The three lists are created with the object, so a new group never has null lists and can be
/// appended to straight away.
/// </summary>
internal class BarGroup
{
    internal double Position;
    internal int FirstIndex;
    internal int Count;
    internal double Width;
    internal List<BarSeriesValue> Values = new List<BarSeriesValue>();
    internal List<int> SeriesIndices = new List<int>();
    internal List<BarSeries> Series = new List<BarSeries>();

    public BarGroup()
    {
    }
}

/// <summary>
/// Holds the 3D counterpart of a bar group. Position and Width plus Depth place it, and its value
/// list is created with the object.
/// </summary>
internal class BarGroup3D
{
    internal double Position;
    internal double Width;
    internal double Depth;
    internal List<BarSeriesValue3D> Values = new List<BarSeriesValue3D>();

    public BarGroup3D()
    {
    }
}

/// <summary>
/// Holds horizontal and vertical alignment, plus a pixel offset that is left out of serialization.
/// </summary>
internal class AlignmentInfo
{
    internal Arction.WinForms.Charting.Alignment Horizontal;
    internal Arction.WinForms.Charting.Alignment Vertical;

    [NonSerialized]
    internal Arction.RenderingDefinitions.PointFloat Offset;

    public AlignmentInfo()
    {
    }
}

/// <summary>
/// Holds pixel measurements of one legend box. The fonts are shared references taken from the
/// legend and are marked NonSerialized. Counts such as RowCount, ColumnCount and PageCount are set
/// by subclasses or by other layout code.
/// </summary>
internal class LegendLayout
{
    public int Width;
    public int Height;
    public int ItemCount;
    public int ColumnWidth;
    public int Padding;
    public int ColumnCount;
    public int RowHeight;
    public int RowCount;
    public int PageCount;
    public int TitleTextHeight;
    public int ValueTextHeight;
    public int UnitsTextHeight;
    public int IconWidth;
    public int IconHeight;
    public int TitleTextWidth;
    public int ValueTextWidth;
    public int UnitsTextWidth;
    public float ScaleFactor;
    public int ScrollOffset;
    public int CategoryTextHeight;
    public int CategoryCount;

    [NonSerialized]
    public SharedFont CategoryFont;

    [NonSerialized]
    public SharedFont TitleFont;

    [NonSerialized]
    public SharedFont ValueFont;

    [NonSerialized]
    public SharedFont UnitsFont;

    public PointInt Position;
    public PointInt ContentOffset;
    public PointInt ScrollPosition;
    public int MarginX;
    public int MarginY;

    /// <summary>
    /// Private, so code outside the class cannot create an unmeasured layout with new. Subclasses
    /// go through the measuring constructor instead.
    /// </summary>
    private LegendLayout()
    {
    }

    /// <summary>
    /// Measures the title font first because every row height is based on it. The row is title
    /// height plus 8 pixels, raised when checkboxes are shown. The legend's CheckBoxSize is then
    /// reset to its base size times dpiScale, truncated. For example, a base of 14 at a scale of
    /// 1.5 gives 21.
    /// </summary>
    public LegendLayout(LegendBoxBase legend, LightningChart.MeasureTextHandler measure, float dpiScale)
    {
        TitleFont = legend.SharedTitleFont;
        ValueFont = legend.SharedValueFont;
        UnitsFont = legend.SharedUnitsFont;
        TitleTextHeight = MeasureFontHeight(TitleFont, measure);
        RowHeight = TitleTextHeight + 8;
        if (legend.m_bShowCheckboxes)
        {
            // With checkboxes on, a row is never shorter than the checkbox plus the same 8-pixel
            // gap. For example, a 20 px title gives 28, but a 24 px checkbox raises the row to 32.
            RowHeight = Math.Max(RowHeight, legend.CheckBoxSize + 8);
        }
        legend.CheckBoxSize = (int)(legend.m_iLegendBoxCheckBoxSizeBase * dpiScale);
        MarginX = legend.InternalMarginX;
        MarginY = legend.InternalMarginY;
        // Padding is the border width plus 5 pixels, so a 2 px border gives 7.
        Padding = legend.m_iBorderWidth + 5;
    }

    /// <summary>
    /// Measures a fixed sample string instead of real text, so the height depends only on the font.
    /// The fractional height is truncated toward zero.
    /// </summary>
    internal static int MeasureFontHeight(SharedFont font, LightningChart.MeasureTextHandler measure)
    {
        return (int)measure.Invoke(StringTable.Get(57210), font).Height;
    }

    internal static int MeasureTextHeight(SharedFont font, LightningChart.MeasureTextHandler measure, string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return (int)measure.Invoke(StringTable.Get(57214), font).Height;
        }
        return (int)measure.Invoke(text, font).Height;
    }
}

internal class LegendLayoutXY : LegendLayout
{
    public IList<SeriesBaseXY> Series;
    public List<object> Items;
    public bool HasLineSeries;
    public bool HasPointLineSeries;
    public bool HasAreaSeries;
    public bool HasHighLowSeries;
    public bool HasBandSeries;
    public bool HasIntensitySeries;
    public bool HasBarSeries;
    public bool HasStockSeries;
    public bool HasPolygonSeries;
    public bool HasLineCollections;
    public bool HasConstantLines;
    public bool HasDigitalLineSeries;
    public bool HasFreeformSeries;
    public bool HasSampleDataSeries;
    public bool IsCompact;
    public bool HasHeatmaps;

    /// <summary>
    /// After the base constructor sets RowHeight, a non-zero categorization raises it to at least
    /// the category font height. For example, a row of 22 and a category height of 25 give 25,
    /// while 22 and 18 stay 22.
    /// </summary>
    public LegendLayoutXY(LegendBoxXY legend, LightningChart.MeasureTextHandler measure, float dpiScale)
        : base(legend, measure, dpiScale)
    {
        CategoryFont = legend.SharedCategoryFont;
        if (legend.m_enumCategorization != 0)
        {
            CategoryTextHeight = MeasureFontHeight(CategoryFont, measure);
            RowHeight = Math.Max(RowHeight, CategoryTextHeight);
        }
    }
}

internal class LegendLayout3D : LegendLayout
{
    public bool HasSurfaces;
    public bool HasIntensitySeries;
    public bool HasPointLineSeries;
    public bool HasBarSeries;
    public bool HasMeshModels;
    public bool HasVolumeModels;
    public bool IsCompact;

    /// <summary>
    /// Uses the same category-height rule as the XY layout, then fixes the 3D legend to compact
    /// mode with a single row.
    /// </summary>
    public LegendLayout3D(LegendBox3D legend, LightningChart.MeasureTextHandler measure, float dpiScale)
        : base(legend, measure, dpiScale)
    {
        CategoryFont = legend.SharedCategoryFont;
        if (legend.m_enumCategorization != 0)
        {
            CategoryTextHeight = MeasureFontHeight(CategoryFont, measure);
            RowHeight = Math.Max(RowHeight, CategoryTextHeight);
        }
        IsCompact = true;
        RowCount = 1;
    }
}

internal class LegendLayoutPie3D : LegendLayout
{
    /// <summary>
    /// Fixes the pie legend to one row, one column and one page, so the counts never need
    /// calculating.
    /// </summary>
    public LegendLayoutPie3D(LegendBoxPie3D legend, LightningChart.MeasureTextHandler measure, float dpiScale)
        : base(legend, measure, dpiScale)
    {
        RowCount = 1;
        ColumnCount = 1;
        PageCount = 1;
    }
}

internal class LegendLayoutPolar : LegendLayout
{
    public bool HasAreas;
    public bool HasSectors;
    public bool HasMarkers;
    public bool HasHeatmaps;
    public bool ShowTitles = true;

    /// <summary>
    /// Applies the category-height rule, then fixes one row, column and page like the pie layout.
    /// ShowTitles starts true.
    /// </summary>
    public LegendLayoutPolar(LegendBoxPolar legend, LightningChart.MeasureTextHandler measure, float dpiScale)
        : base(legend, measure, dpiScale)
    {
        CategoryFont = legend.SharedCategoryFont;
        if (legend.m_enumCategorization != 0)
        {
            CategoryTextHeight = MeasureFontHeight(CategoryFont, measure);
            RowHeight = Math.Max(RowHeight, CategoryTextHeight);
        }
        RowCount = 1;
        ColumnCount = 1;
        PageCount = 1;
    }
}

/// <summary>
/// Snapshots the WinForms mouse-button flags so two moments can be compared, for example to see
/// whether the button state changed.
/// </summary>
internal struct MouseButtonState
{
    private System.Windows.Forms.MouseButtons buttons;

    public static MouseButtonState Capture()
    {
        // Control.MouseButtons is static and reads the buttons held at the time of the call,
        // whichever control has focus.
        return new MouseButtonState { buttons = System.Windows.Forms.Control.MouseButtons };
    }

    public bool AnyPressed()
    {
        // True when at least one button flag is set, whichever button it is.
        return buttons != System.Windows.Forms.MouseButtons.None;
    }

    /// <summary>
    /// Compares the whole flag set, so Left and Left plus Right count as different states.
    /// </summary>
    public static bool operator ==(MouseButtonState a, MouseButtonState b)
    {
        return a.buttons == b.buttons;
    }

    public static bool operator !=(MouseButtonState a, MouseButtonState b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        // ValueType.Equals compares the struct's fields, which here is the single buttons field,
        // so Equals agrees with ==.
        return base.Equals(obj);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public override string ToString()
    {
        return base.ToString();
    }
}

internal class CursorData
{
    public List<CursorPoint> Points;
    public List<CursorPoint> SelectedPoints;
    public CursorLabelFormat XFormat;
    public CursorLabelFormat YFormat;
    public bool XVisible;
    public bool YVisible;
    public float X;
    public float Y;

    /// <summary>
    /// Creates fresh empty lists and default label formats, replacing any the instance held before.
    /// </summary>
    public void Initialize()
    {
        Points = new List<CursorPoint>();
        SelectedPoints = new List<CursorPoint>();
        XFormat = new CursorLabelFormat();
        YFormat = new CursorLabelFormat();
    }

    public CursorData()
    {
        Initialize();
    }

    /// <summary>
    /// Makes a deep copy. The new instance already has empty lists from its constructor, each point
    /// is cloned into them, and both label formats are cloned, so changing the copy never touches
    /// this one.
    /// </summary>
    internal CursorData Clone()
    {
        CursorData copy = new CursorData();
        foreach (CursorPoint point in Points)
        {
            copy.Points.Add(point.Clone());
        }
        foreach (CursorPoint point in SelectedPoints)
        {
            copy.SelectedPoints.Add(point.Clone());
        }
        copy.XFormat = XFormat.Clone();
        copy.YFormat = YFormat.Clone();
        copy.XVisible = XVisible;
        copy.YVisible = YVisible;
        copy.X = X;
        copy.Y = Y;
        return copy;
    }
}

internal class CursorLabelFormat
{
    public double Scale;

    /// <summary>
    /// Returns Value to its double.MinValue sentinel and Scale to 1. Title, Format and Units are
    /// left unchanged.
    /// </summary>
    public void Reset()
    {
        Value = double.MinValue;
        Scale = 1d;
    }

    public string Title = "";
    /// <summary>
    /// The defaults come from the string table when the object is created.
    /// </summary>
    public string Format = StringTable.Get(56944);
    public string Units = StringTable.Get(56948);
    public double Value = double.MinValue;

    /// <summary>
    /// Field initializers run before the constructor body, so Reset runs after them and sets Scale
    /// to 1, the only field without an initializer.
    /// </summary>
    public CursorLabelFormat()
    {
        Reset();
    }

    /// <summary>
    /// Copies all five fields. The copy does not run Reset again, because the object initializer
    /// overwrites what the constructor set.
    /// </summary>
    internal CursorLabelFormat Clone()
    {
        return new CursorLabelFormat { Title = Title, Value = Value, Format = Format, Units = Units, Scale = Scale };
    }
}

internal class CursorPoint
{
    public double X;
    public double Y;
    public double YMin;
    public double YMax;
    public int SeriesIndex;

    [NonSerialized]
    public RectangleRD Bounds;

    public bool Selected;
    public double[] Values;

    /// <summary>
    /// A SeriesIndex of -1 means no series has been assigned yet.
    /// </summary>
    public CursorPoint()
    {
        SeriesIndex = -1;
    }

    public override string ToString()
    {
        return X.ToString() + StringTable.Get(56941) + Y.ToString();
    }

    /// <summary>
    /// Two different instances count as equal when their bounds and selection flag match. X, Y, the
    /// Y range, the series index and Values are not compared.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        if ((object)this == obj)
        {
            return true;
        }
        CursorPoint other = obj as CursorPoint;
        // The cast back to object makes the null test use reference comparison instead of the
        // overloaded == below, which would call Equals again.
        return (object)other != null && other.Bounds == Bounds && other.Selected == Selected;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// Two nulls are equal and a null against an instance is not. Otherwise the comparison goes to
    /// Equals.
    /// </summary>
    public static bool operator ==(CursorPoint a, CursorPoint b)
    {
        if ((object)a == null)
        {
            return (object)b == null;
        }
        return a.Equals(b);
    }

    public static bool operator !=(CursorPoint a, CursorPoint b)
    {
        return !(a == b);
    }

    /// <summary>
    /// Copies every field. Values gets a new array of the same length, so the copy and the original
    /// never share element storage. A null Values stays null.
    /// </summary>
    internal CursorPoint Clone()
    {
        CursorPoint copy = new CursorPoint();
        copy.Bounds = Bounds;
        copy.Selected = Selected;
        copy.YMax = YMax;
        copy.YMin = YMin;
        if (Values != null)
        {
            copy.Values = new double[Values.Length];
            Array.Copy(Values, copy.Values, Values.Length);
        }
        copy.Y = Y;
        copy.X = X;
        copy.SeriesIndex = SeriesIndex;
        return copy;
    }
}
