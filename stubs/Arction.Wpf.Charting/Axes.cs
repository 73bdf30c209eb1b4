// Stand-in for the LightningChart WPF axes (Arction.Wpf.Charting.Axes): hold their range and settings and raise
// RangeChanged when the range changes; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Arction.Wpf.Charting.Views.ViewXY;

namespace Arction.Wpf.Charting.Axes
{
    public abstract class AxisBase : DependencyObject
    {
        private double _minimum;
        private double _maximum = 10;

        public event EventHandler<RangeChangedEventArgs> RangeChanged;

        public double Minimum
        {
            get => _minimum;
            set => SetRange(value, _maximum);
        }

        public double Maximum
        {
            get => _maximum;
            set => SetRange(_minimum, value);
        }

        public bool SetRange(double minimum, double maximum)
        {
            if (minimum == _minimum && maximum == _maximum)
                return false;
            _minimum = minimum;
            _maximum = maximum;
            RangeChanged?.Invoke(this, new RangeChangedEventArgs(minimum, maximum));
            return true;
        }

        public object Tag { get; set; }
        public bool Visible { get; set; } = true;
        public AxisTitle Title { get; } = new AxisTitle();
        public AxisValueType ValueType { get; set; }
        public bool AllowUserInteraction { get; set; } = true;
        public bool AllowScrolling { get; set; } = true;
        public bool AllowScaling { get; set; } = true;
        public bool AllowSeriesDragDrop { get; set; } = true;
        public bool ZoomingEnabled { get; set; } = true;
        public bool PanningEnabled { get; set; } = true;
        public bool AutoFormatLabels { get; set; } = true;
        public bool AutoDivSpacing { get; set; } = true;
        public double MajorDiv { get; set; } = 1;
        public int MajorDivCount { get; set; }
        public int MinorDivCount { get; set; }
        public GridOptions MajorGrid { get; } = new GridOptions();
        public GridOptions MinorGrid { get; } = new GridOptions();
        public AxisTickStyle MajorDivTickStyle { get; } = new AxisTickStyle();
        public AxisTickStyle MinorDivTickStyle { get; } = new AxisTickStyle();
        public Color AxisColor { get; set; }
        public Color LabelsColor { get; set; }
        public WpfFont LabelsFont { get; set; } = new WpfFont(12);
        public Alignment LabelsPosition { get; set; }
        public double LabelsAngle { get; set; }
        public bool LabelsVisible { get; set; } = true;
        public string LabelsTimeFormat { get; set; }
        public List<CustomAxisTick> CustomTicks { get; set; } = new List<CustomAxisTick>();
        public bool CustomTicksEnabled { get; set; }

        /// <summary>
        /// The body is empty here, so nothing is recomputed. In LightningChart this call makes the
        /// chart refresh its custom ticks.
        /// </summary>
        public void InvalidateCustomTicks() { }

        /// <summary>Screen length in pixels that the axis spans; the stand-in lays nothing out, so it is 0 until set.</summary>
        internal double ScreenLength { get; set; }

        /// <summary>Axis value at a screen coordinate measured along the axis.</summary>
        public bool CoordToValue(double coord, out double value, bool useDIP = true, bool clampToRange = false)
        {
            value = ScreenLength > 0 ? _minimum + coord / ScreenLength * (_maximum - _minimum) : _minimum;
            if (clampToRange)
                value = Math.Clamp(value, Math.Min(_minimum, _maximum), Math.Max(_minimum, _maximum));
            return ScreenLength > 0;
        }

        /// <summary>Screen coordinate along the axis of an axis value.</summary>
        public double ValueToCoord(double value, bool useDIP = true)
        {
            // Gives the distance from the minimum end of the axis scaled by ScreenLength, or 0
            // when minimum equals maximum. LightningChart gives an absolute screen coordinate from
            // its layout, which for a Y axis grows downward.
            return _maximum == _minimum ? 0 : (value - _minimum) / (_maximum - _minimum) * ScreenLength;
        }
    }

    public class AxisX : AxisBase
    {
        public AxisX() { }
        /// <summary>
        /// The owner view is ignored, so the axis joins no view, unlike LightningChart, which
        /// attaches it to the view passed in.
        /// </summary>
        public AxisX(ViewXY owner) { }

        public XAxisScrollMode ScrollMode { get; set; }
        public double ScrollPosition { get; set; }
        public double ScrollingGap { get; set; }
        public double SweepingGap { get; set; }
        public double Position { get; set; }
    }

    public class AxisY : AxisBase
    {
        public AxisY() { }
        public AxisY(ViewXY owner) { }

        public AlignmentHorizontal Alignment { get; set; }
        public bool AllowAutoYFit { get; set; }
        public int SegmentIndex { get; set; }

        /// <summary>
        /// The range is never touched and the result is always false here. LightningChart fits the
        /// range to the series data.
        /// </summary>
        public bool Fit(double marginPercents, out bool changed, bool includeAutoFitSeries = false, bool exactFit = false)
        {
            changed = false;
            return changed;
        }
    }

    public class RangeChangedEventArgs : EventArgs
    {
        public RangeChangedEventArgs(double newMin, double newMax) { NewMin = newMin; NewMax = newMax; }
        public double NewMin { get; }
        public double NewMax { get; }
    }

    public class CustomAxisTick
    {
        public CustomAxisTick(AxisBase owner) { }
        public double AxisValue { get; set; }
        public string LabelText { get; set; }
        public bool Visible { get; set; } = true;
        public Color Color { get; set; }
    }

    public class AxisTitle
    {
        public string Text { get; set; } = string.Empty;
        public bool Visible { get; set; } = true;
        public Color Color { get; set; }
        public XAxisTitleAlignmentHorizontal HorizontalAlign { get; set; }
    }

    public class GridOptions
    {
        public bool Visible { get; set; } = true;
        public Color Color { get; set; }
        public LinePattern Pattern { get; set; }
        public double PatternScale { get; set; } = 1;
    }

    public class AxisTickStyle
    {
        public bool Visible { get; set; } = true;
        public Color Color { get; set; }
        public int LineLength { get; set; }
        public Alignment Alignment { get; set; }
    }

}
