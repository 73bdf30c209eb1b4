// Stand-in for the LightningChart WPF event markers (Arction.Wpf.Charting.EventMarkers): markers that hold their
// position, label and symbol; nothing is drawn.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Titles;

namespace Arction.Wpf.Charting.EventMarkers
{
    public abstract class EventMarkerBase : DependencyObject
    {
        /// <summary>
        /// Never raised in this stub, because nothing can be dragged; LightningChart raises it when
        /// the user drags the marker.
        /// </summary>
        public event MouseEventHandler DraggedByUser;

        public object Tag { get; set; }
        public bool Visible { get; set; } = true;
        public bool AllowUserInteraction { get; set; } = true;
        public Highlight Highlight { get; set; }
        public double XValue { get; set; }
        public PointIntXY Offset { get; } = new PointIntXY();
        public EventMarkerTitle Label { get; } = new EventMarkerTitle();

        /// <summary>Puts the marker back where the user's drag began; nothing is dragged in this stand-in.</summary>
        public void ResetLocation() { }
    }

    public class ChartEventMarker : EventMarkerBase
    {
        public ChartEventMarker() { }

        public ChartEventMarkerVerticalPosition VerticalPosition { get; set; }
        public PointShapeStyle Symbol { get; } = new PointShapeStyle();
    }

    public class SeriesEventMarker : EventMarkerBase
    {
        public SeriesEventMarker() { }
        public SeriesEventMarker(SeriesBaseXY owner) { }

        public double YValue { get; set; }
        public SeriesEventMarkerVerticalPosition VerticalPosition { get; set; }
        public SeriesEventMarkerHorizontalPosition HorizontalPosition { get; set; }
        public SeriesMarkerPointShapeStyle Symbol { get; } = new SeriesMarkerPointShapeStyle();
    }

    public class EventMarkerTitle : TitleBase
    {
        public AlignmentHorizontal HorizontalAlign { get; set; }
        public AlignmentVertical VerticalAlign { get; set; }
    }

    public class SeriesMarkerPointShapeStyle
    {
        public SeriesMarkerPointShape Shape { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public Color Color { get; set; }
        public Color Color1 { get; set; }
        public Color Color2 { get; set; }
        public Color Color3 { get; set; }
        public Color BorderColor { get; set; }
        public double BorderWidth { get; set; }
        public GradientFillPoint GradientFill { get; set; }
        public bool Antialiasing { get; set; }
    }

}
