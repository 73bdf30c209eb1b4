// Stand-in for Syncfusion.UI.Xaml.Gauges (linear and circular gauges): plain controls that hold their scales,
// ranges, pointers and annotations; they draw nothing.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Syncfusion.UI.Xaml.Gauges
{
    public enum LinearScaleDirection { Forward, Backward }
    public enum LinearRangesPosition { Inside, Outside, Cross }
    public enum LinearPointerType { BarPointer, SymbolPointer }
    public enum LinearSymbolPointersPosition { Inside, Outside, Cross }
    public enum LabelPosition { Inside, Outside, Custom }
    public enum PointerType { NeedlePointer, RangePointer, SymbolPointer }
    public enum NeedlePointerType { Rectangle, Triangle, Tapered, Arrow, Image }

    /// <summary>
    /// Nothing is drawn here: the gauge only holds its settings, unlike Syncfusion's SfLinearGauge,
    /// which renders its scale, ranges and pointers.
    /// </summary>
    public class SfLinearGauge : Control
    {
        public Orientation Orientation { get; set; } = Orientation.Horizontal;
        public LinearScale MainScale { get; set; }
    }

    public class LinearScale : Control
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; } = 100;
        public Visibility LabelVisibility { get; set; }
        public double MajorTickStrokeThickness { get; set; } = 1;
        public LinearScaleDirection ScaleDirection { get; set; }
        public LinearRangesPosition RangePosition { get; set; }
        public double ScaleBarSize { get; set; } = 10;
        public ObservableCollection<LinearRange> Ranges { get; } = new ObservableCollection<LinearRange>();
        public ObservableCollection<LinearPointer> Pointers { get; } = new ObservableCollection<LinearPointer>();
    }

    public class LinearRange : FrameworkElement
    {
        public double StartValue { get; set; }
        public double EndValue { get; set; }
        public double StartWidth { get; set; }
        public double EndWidth { get; set; }
        public Brush RangeStroke { get; set; }
    }

    public class LinearPointer : FrameworkElement
    {
        public LinearPointerType PointerType { get; set; }
        /// <summary>
        /// Value and the other members are plain properties, so a XAML Binding cannot target them;
        /// in Syncfusion's gauges they are dependency properties that take bindings.
        /// </summary>
        public double Value { get; set; }
        public Brush SymbolPointerStroke { get; set; }
        public LinearSymbolPointersPosition SymbolPointerPosition { get; set; }
        public double SymbolPointerWidth { get; set; }
        public double SymbolPointerHeight { get; set; }
    }

    /// <summary>
    /// Like the linear gauge, the circular gauge draws nothing and only keeps its scales and
    /// annotations.
    /// </summary>
    public class SfCircularGauge : Control
    {
        public ObservableCollection<CircularScale> Scales { get; } = new ObservableCollection<CircularScale>();
        public CircularGaugeAnnotationCollection Annotations { get; set; } = new CircularGaugeAnnotationCollection();
    }

    public class CircularScale : Control
    {
        public Brush RimStroke { get; set; }
        public double RimStrokeThickness { get; set; }
        public LabelPosition LabelPosition { get; set; }
        public double StartValue { get; set; }
        public double EndValue { get; set; } = 100;
        public double Interval { get; set; } = 10;
        public double StartAngle { get; set; } = 130;
        public double SweepAngle { get; set; } = 280;
        public MajorTickSetting MajorTickSettings { get; set; } = new MajorTickSetting();
        public MinorTickSetting MinorTickSettings { get; set; } = new MinorTickSetting();
        public ObservableCollection<CircularRange> Ranges { get; } = new ObservableCollection<CircularRange>();
        public ObservableCollection<CircularPointer> Pointers { get; set; } = new ObservableCollection<CircularPointer>();
    }

    public class MajorTickSetting
    {
        public double StrokeThickness { get; set; } = 1;
        public double Length { get; set; } = 10;
    }

    public class MinorTickSetting : MajorTickSetting { }

    public class CircularRange : FrameworkElement
    {
        public double StartValue { get; set; }
        public double EndValue { get; set; }
        public Brush Stroke { get; set; }
    }

    public class CircularPointer : FrameworkElement
    {
        public PointerType PointerType { get; set; }
        public double Value { get; set; }
        public double NeedleLengthFactor { get; set; } = 0.75;
        public NeedlePointerType NeedlePointerType { get; set; }
        public double PointerCapDiameter { get; set; }
        public Brush NeedlePointerStroke { get; set; }
        public Brush KnobFill { get; set; }
        public Brush KnobStroke { get; set; }
        public double NeedlePointerStrokeThickness { get; set; }
    }

    public class GaugeAnnotation : ContentControl
    {
        public double Angle { get; set; }
        public double Offset { get; set; }
    }

    public class CircularGaugeAnnotationCollection : ObservableCollection<GaugeAnnotation> { }
}
