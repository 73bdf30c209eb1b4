// Stand-in for the LightningChart WPF annotations (Arction.Wpf.Charting.Annotations): text boxes and arrows that
// hold their text, location and style; nothing is drawn.
using System.Windows.Media;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.Titles;
using Arction.Wpf.Charting.Views.View3D;
using Arction.Wpf.Charting.Views.ViewXY;

namespace Arction.Wpf.Charting.Annotations
{
    public abstract class AnnotationBase
    {
        public object Tag { get; set; }
        public bool Visible { get; set; } = true;
        public string Text { get; set; } = string.Empty;
        public bool AllowUserInteraction { get; set; } = true;
        public bool AllowDragging { get; set; } = true;
        public bool AllowResize { get; set; } = true;
        public bool AllowRotate { get; set; } = true;
        public bool AllowTargetMove { get; set; } = true;
        public bool Behind { get; set; }
        public AnnotationStyle Style { get; set; }
        public ArrowStyle ArrowStyleBegin { get; set; }
        public ArrowStyle ArrowStyleEnd { get; set; }
        public AnnotationTextStyle TextStyle { get; set; } = new AnnotationTextStyle();
        public Fill Fill { get; } = new Fill();
        public LineStyle BorderLineStyle { get; } = new LineStyle();
        public LineStyle ArrowLineStyle { get; } = new LineStyle();
        public bool BorderVisible { get; set; } = true;
        public TextShadow Shadow { get; } = new TextShadow();
        public CoordinateSystem LocationCoordinateSystem { get; set; }
        public AnnotationTargetCoordinates TargetCoordinateSystem { get; set; }

        public void Dispose() { }
    }

    public class AnnotationXY : AnnotationBase
    {
        public AnnotationXY() { }
        /// <summary>
        /// The owner view and axes are ignored here, so the annotation is tied to no view or axis.
        /// In LightningChart this constructor attaches the annotation to them.
        /// </summary>
        public AnnotationXY(ViewXY owner, AxisX axisX, AxisY axisY) { }

        public PointDoubleXY LocationAxisValues { get; set; } = new PointDoubleXY();
        public PointDoubleXY TargetAxisValues { get; set; } = new PointDoubleXY();
        public bool AllowAnchorAdjust { get; set; } = true;
    }

    public class Annotation3D : AnnotationBase
    {
        public Annotation3D() { }
        public Annotation3D(View3DBase owner) { }

        public PointDoubleXYZ LocationAxisValues { get; set; } = new PointDoubleXYZ();
        public PointDoubleXYZ TargetAxisValues { get; set; } = new PointDoubleXYZ();
    }

    public class AnnotationTextStyle
    {
        public Color Color { get; set; }
        public WpfFont Font { get; set; } = new WpfFont(12);
    }

}
