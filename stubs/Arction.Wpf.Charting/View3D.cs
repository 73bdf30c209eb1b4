// Stand-in for the LightningChart WPF 3D views and series (Arction.Wpf.Charting.Views.View3D, Series3D,
// Views.ViewPie3D): hold the camera, models, series and settings that the callers set; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using Arction.Wpf.Charting.Annotations;
using Arction.Wpf.Charting.Series3D;
using Arction.Wpf.Charting.SeriesXY;

namespace Arction.Wpf.Charting.Views.View3D
{
    public delegate void CameraViewChangedEventHandler(Camera3D newCameraViewPoint, View3D view, LightningChart chart);

    public abstract class View3DBase
    {
        protected View3DBase(LightningChart owner) { Chart = owner; }

        internal LightningChart Chart { get; }
        public Camera3D Camera { get; } = new Camera3D();
        public Dimensions3D Dimensions { get; } = new Dimensions3D();
    }

    public class View3D : View3DBase
    {
        public View3D(LightningChart owner) : base(owner) { }

        /// <summary>
        /// Never raised in this stub, even when Camera is changed in code; LightningChart raises it
        /// when the user rotates or zooms the camera with the mouse.
        /// </summary>
        public event CameraViewChangedEventHandler CameraViewChanged;

        public List<MeshModel> MeshModels { get; } = new List<MeshModel>();
        public List<PointLineSeries3D> PointLineSeries3D { get; } = new List<PointLineSeries3D>();
        public List<SurfaceGridSeries3D> SurfaceGridSeries3D { get; } = new List<SurfaceGridSeries3D>();
        public List<Annotation3D> Annotations { get; set; } = new List<Annotation3D>();
        public FrameBox FrameBox { get; } = new FrameBox();
        public LegendBox3D LegendBox { get; } = new LegendBox3D();
        public OrientationArrows OrientationArrows { get; } = new OrientationArrows();
        public Axis3D XAxisPrimary3D { get; } = new Axis3D();
        public Axis3D YAxisPrimary3D { get; } = new Axis3D();
        public Axis3D ZAxisPrimary3D { get; } = new Axis3D();
        public LightingScheme LightingScheme { get; private set; }

        private readonly List<WallBase> _walls = new List<WallBase> { new WallBase(), new WallBase(), new WallBase(), new WallBase(), new WallBase(), new WallBase() };

        public WallBase[] GetWalls() => _walls.ToArray();

        /// <summary>
        /// Only stores the choice, and no lights are set up; LightningChart configures its scene
        /// lights from the scheme.
        /// </summary>
        public void SetPredefinedLightingScheme(LightingScheme scheme) => LightingScheme = scheme;
    }

    public class Camera3D
    {
        public double RotationX { get; set; }
        public double RotationY { get; set; }
        public double RotationZ { get; set; }
        public double ViewDistance { get; set; } = 100;
        public double MinimumViewDistance { get; set; } = 10;
        public ProjectionType Projection { get; set; }
        public OrientationModes OrientationMode { get; set; }

        public void SetEulerAngles(double x, double y, double z)
        {
            RotationX = x; RotationY = y; RotationZ = z;
        }
    }

    public class Dimensions3D
    {
        public double Width { get; set; } = 100;
        public double Height { get; set; } = 100;
        public double Depth { get; set; } = 100;
        public void SetValues(double width, double height, double depth) { Width = width; Height = height; Depth = depth; }
    }

    public class FrameBox
    {
        public enum FrameBoxStyle { Off, None, IntersectAxes }
        public FrameBoxStyle Style { get; set; }
    }

    public class WallBase
    {
        public bool Visible { get; set; } = true;
    }

    public class OrientationArrows
    {
        public bool Visible { get; set; } = true;
    }

    public class LegendBox3D
    {
        public bool Visible { get; set; } = true;
        public bool ShowCheckboxes { get; set; }
        public bool ShowIcons { get; set; } = true;
        public bool AllowUserInteraction { get; set; } = true;
        public LegendBoxPosition Position { get; set; }
        public Titles.TextShadow Shadow { get; } = new Titles.TextShadow();
        public SurfaceScales SurfaceScales { get; } = new SurfaceScales();
    }

    public class SurfaceScales
    {
        public double ScaleSizeDim1 { get; set; } = 1;
        public double ScaleSizeDim2 { get; set; } = 1;
    }

    public class Axis3D
    {
        public bool Visible { get; set; } = true;
        public AxisUnits Units { get; } = new AxisUnits();
        public double Minimum { get; private set; }
        public double Maximum { get; private set; } = 100;
        public void SetRange(double minimum, double maximum) { Minimum = minimum; Maximum = maximum; }
    }

    public class AxisUnits
    {
        public string Text { get; set; } = string.Empty;
    }

    public class MeshModel : DependencyObject
    {
        public MeshModel(View3DBase owner) { }
        public MeshModel(View3DBase owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis) { }

        public delegate void GeometryConstructedEventHandler(object sender, GeometryConstructedEventArgs e);

        public event GeometryConstructedEventHandler GeometryConstructed;

        public bool Visible { get; set; } = true;
        public bool Fill { get; set; } = true;
        public bool Wireframe { get; set; }
        public Color WireframeLineColor { get; set; }
        public bool AllowUserInteraction { get; set; } = true;
        public MeshModelRenderingOrder RenderingOrder { get; set; }
        public PointDoubleXYZ Position { get; } = new PointDoubleXYZ();
        public PointDoubleXYZ Rotation { get; } = new PointDoubleXYZ();
        public PointDoubleXYZ Size { get; } = new PointDoubleXYZ(1, 1, 1);
        private int[] _fillColors = Array.Empty<int>();
        private int[] _wireframeColors = Array.Empty<int>();

        /// <summary>Reads the vertices ("v x y z" lines) of a Wavefront OBJ file and raises GeometryConstructed.</summary>
        public void LoadFromFile(string fileName)
        {
            var x = new List<float>();
            var y = new List<float>();
            var z = new List<float>();
            // Only vertex lines are read, so faces, normals and materials in the file are dropped
            // and nothing is drawn; a malformed number makes float.Parse throw, and a file with no
            // vertices still raises the event with empty arrays.
            foreach (var line in File.ReadLines(fileName))
            {
                var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 4 || parts[0] != "v")
                    continue;
                x.Add(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture));
                y.Add(float.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture));
                z.Add(float.Parse(parts[3], System.Globalization.CultureInfo.InvariantCulture));
            }
            GeometryConstructed?.Invoke(this, new GeometryConstructedEventArgs(this, x.ToArray(), y.ToArray(), z.ToArray()));
        }

        /// <summary>
        /// Stores the array only; no colours are applied, because no mesh is drawn.
        /// </summary>
        public void UpdateFillColors(int[] colors) => _fillColors = colors;

        public void UpdateWireframeColors(int[] colors) => _wireframeColors = colors;
    }

    public class GeometryConstructedEventArgs : EventArgs
    {
        public GeometryConstructedEventArgs(MeshModel mesh, float[] x, float[] y, float[] z) { Mesh = mesh; X = x; Y = y; Z = z; }
        public MeshModel Mesh { get; }
        public float[] X { get; }
        public float[] Y { get; }
        public float[] Z { get; }
    }
}

namespace Arction.Wpf.Charting.Views.ViewPie3D
{
    public delegate void CameraViewChangedEventHandler(View3D.Camera3D newCameraViewPoint, ViewPie3D view, LightningChart chart);

    public class ViewPie3D : View3D.View3DBase
    {
        public ViewPie3D(LightningChart owner) : base(owner) { }

        /// <summary>
        /// Never raised in this stub; LightningChart raises it when the user moves the pie view's
        /// camera.
        /// </summary>
        public event CameraViewChangedEventHandler CameraViewChanged;
    }
}

namespace Arction.Wpf.Charting.Series3D
{
    public class PointLineSeries3D
    {
        public PointLineSeries3D() { }
        public PointLineSeries3D(Views.View3D.View3DBase owner) { }
        public PointLineSeries3D(Views.View3D.View3DBase owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis) { }

        public object Tag { get; set; }
        public bool Visible { get; set; } = true;
        public bool ShowInLegendBox { get; set; } = true;
        public bool AllowUserInteraction { get; set; } = true;
        public Highlight Highlight { get; set; }
        public bool IndividualPointColors { get; set; }
        public bool LineVisible { get; set; } = true;
        public LineStyle3D LineStyle { get; set; } = new LineStyle3D();
        public PointStyle3D PointStyle { get; set; } = new PointStyle3D();
        public SeriesPoint3D[] Points { get; set; } = Array.Empty<SeriesPoint3D>();
    }

    public class LineStyle3D
    {
        public LineAntialias AntiAliasing { get; set; }
        public Color Color { get; set; }
        public double Width { get; set; } = 1;
    }

    public class PointStyle3D
    {
        public PointShape3D Shape3D { get; set; }
        public PointDoubleXYZ Size3D { get; set; } = new PointDoubleXYZ(1, 1, 1);
        public PointShapeStyle Shape2D { get; set; } = new PointShapeStyle();
    }

    public class SurfaceGridSeries3D
    {
        public SurfaceGridSeries3D() { }

        public SeriesTitle Title { get; } = new SeriesTitle();
        public SurfaceWireframeType3D WireframeType { get; set; }
        public ContourLineType3D ContourLineType { get; set; }
        public ValueRangePalette ContourPalette { get; set; }
    }

}
