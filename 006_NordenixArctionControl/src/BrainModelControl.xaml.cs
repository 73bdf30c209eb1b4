/*
 * Displays a 3D brain mesh in a LightningChart view, colours each mesh vertex from per-location
 * data values, and draws the locations as box markers, with the camera driven by sliders and text
 * boxes. Setting BrainColors rebuilds the box series and recolours the mesh, setting BrodmanAtlas
 * refills the area list, and setting LatestActivity rewrites the chart title. Mesh colouring waits
 * for the mesh's GeometryConstructed event, which supplies the vertex arrays. Each vertex takes
 * the data value of its nearest location, and that pairing is cached in an index map loaded from a
 * JSON file at construction. Sliders and the chart camera update each other, and handlers are
 * detached or a flag is set so that the two do not feed back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Series3D;
using Zalbezo.CoreUtils.Helpers;

namespace Nordenix.Arction.Control;

using Arction = global::Arction;

public partial class BrainModelControl : UserControl, IDisposable
{
    /// <summary>
    /// The first series added to the view, so it sits at index 0. It holds hidden spheres, and
    /// checkBoxShowDataPoints_Checked skips it when it sets visibility.
    /// </summary>
    private PointLineSeries3D _dataPointSeries;
    private LightningChart _chart;
    private Arction.Wpf.Charting.Views.View3D.MeshModel _model;
    /// <summary>
    /// Vertex coordinate arrays supplied by GeometryConstructed. They stay null until the mesh is
    /// built, and UpdateColors tests them to decide whether the mesh can be coloured yet.
    /// </summary>
    private float[] _modelGeometryX;
    private float[] _modelGeometryY;
    private float[] _modelGeometryZ;
    /// <summary>
    /// One ARGB value per mesh vertex. It is filled with -1, which has all bits set and so is
    /// opaque white, and it is the fallback result of CalculateColorsByPalette when there is no
    /// data.
    /// </summary>
    private int[] _originalColors;
    private int[] _customColors;

    /// <summary>
    /// The same map serves both the mesh vertices and the location boxes. Both scale each value
    /// between the minimum and maximum of the current data, so a box and the vertices nearest to it
    /// get matching colours.
    /// </summary>
    private readonly Zalbezo.Common.WPF.ColorHelpers.ColorMap _colorMap = new Zalbezo.Common.WPF.ColorHelpers.ColorMap(Zalbezo.Common.WPF.ColorHelpers.ColorMapType.Jet);

    /// <summary>
    /// Only this property and the atlas and activity properties register change callbacks. A new
    /// BrainColors value rebuilds the boxes and recolours the mesh.
    /// </summary>
    public static readonly DependencyProperty BrainColorsProperty = DependencyProperty.Register(nameof(BrainColors), typeof(double[,]), typeof(BrainModelControl), new PropertyMetadata(PropertyChangedCallback));
    /// <summary>
    /// This property has no change callback, so assigning Locations alone redraws nothing. Assign
    /// it before BrainColors so that the BrainColors callback draws with the new positions.
    /// </summary>
    public static readonly DependencyProperty LocationsProperty = DependencyProperty.Register(nameof(Locations), typeof(double[,]), typeof(BrainModelControl));
    private static  System.Windows.Media.Color DefaultColor = ColorFromArgb(100,100, 100);
    /// <summary>
    /// This value is used as the alpha byte of vertex colours. System.Drawing.Color.FromArgb
    /// rejects alpha values outside 0 to 255.
    /// </summary>
    public double TransparencyAdj { get; set; } = 255;
    
    /// <summary>
    /// Serialises colour passes, because CalculateColorsByPalette can fill the shared indices map.
    /// </summary>
    private object _lock = new object();

    /// <summary>
    /// Maps a mesh vertex index to the row in Locations and BrainColors whose location is nearest
    /// to that vertex.
    /// </summary>
    private Dictionary<int, int> indices = new Dictionary<int, int>();
    public BrainModelControl()
    {
        // The path is built from the process's current working directory, not from the
        // executable's folder.
        var path = Environment.CurrentDirectory+@"\data\Loreta2394BrainLocationIndices.json";
        if (File.Exists(path))
        {
            using StreamReader r = new StreamReader(path);
            var json = r.ReadToEnd();
            indices = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<int, int>>(json);
        }
        else
        {
            // If the index file is missing, constructing the control fails, before any UI is
            // created.
            throw new Exception("3d Brain Model JSON file not found.");
        }

        // InitializeComponent must come first, because CreateChart adds the chart to chartGrid.
        InitializeComponent();
        CreateChart();

        m_view = null;
        // The handlers are kept in fields so that EnabledChangedEvents and DisableChangedEvents
        // attach and detach the same delegates.
        m_distanceSliderValueChanged = sliderDistance_ValueChanged;
        m_horizontalSliderValueChanged = sliderHorizontalRotation_ValueChanged;
        m_sideSliderValueChanged = sliderSideRotation_ValueChanged;
        m_verticalSliderValueChanged = sliderVerticalRotation_ValueChanged;
        EnabledChangedEvents();
        
        if (_chart != null)
        {
            // CreateChart sets ActiveView to View3D, so the View3D case runs here. The two view
            // types need their own handler overloads because their CameraViewChanged signatures
            // differ.
            switch (_chart.ActiveView)
            {
                case Arction.Wpf.Charting.ActiveView.View3D:
                    m_view = _chart.View3D;
                    
                    if (m_view != null)
                        ((Arction.Wpf.Charting.Views.View3D.View3D)m_view).CameraViewChanged += ViewPointEditor_CameraViewChanged;
                    break;

                case Arction.Wpf.Charting.ActiveView.ViewPie3D:
                    m_view = _chart.ViewPie3D;

                    if (m_view != null)
                        ((Arction.Wpf.Charting.Views.ViewPie3D.ViewPie3D)m_view).CameraViewChanged += ViewPointEditor_CameraViewChanged;
                    break;

                default:
                    m_view = null;
                    break;
            }
        }
       
        // This first copies the camera's angles and distance into the sliders. SetViewPoint then
        // writes the slider values back, so the sliders and the camera start in agreement.
        SetControlValuesFromChart();
        SetViewPoint();
    }

    private void CreateChart()
    {
        // Any earlier chart is disposed before it is replaced.
        _chart?.Dispose();

        _chart = new LightningChart();
        // BeginUpdate and EndUpdate wrap all the setup, so the chart redraws once at the end
        // instead of after each property.
        _chart.BeginUpdate();

        LightningChartHelper.SetChartDefaultRenderingOptions(_chart);

        _chart.ActiveView = Arction.Wpf.Charting.ActiveView.View3D;
        _chart.ChartBackground.Color = ColorFromArgb(30, 30, 30);
        _chart.Title.Visible = false;
        _chart.ChartName = "Brain";
        chartGrid.Children.Add(_chart);

        var view3D = _chart.View3D;
        view3D.FrameBox.Style = Arction.Wpf.Charting.Views.View3D.FrameBox.FrameBoxStyle.IntersectAxes;
        view3D.Dimensions.SetValues(100.0, 100.0, 100.0);
        view3D.SetPredefinedLightingScheme(Arction.Wpf.Charting.LightingScheme.ReducedAmbientHorizontal);
        // Dividing the minimum view distance by 5 lets the camera move five times closer to the
        // model than the default allows.
        view3D.Camera.MinimumViewDistance /= 5;
        view3D.Camera.SetEulerAngles(10.0, 0.0, 0.0);
        view3D.XAxisPrimary3D.Visible = false;
        view3D.YAxisPrimary3D.Visible = false;
        view3D.ZAxisPrimary3D.Visible = false;

        // Each axis range spans 100 units, the same as the view dimensions set above, and location
        // coordinates are plotted in these axis units.
        view3D.XAxisPrimary3D.SetRange(-50.0, 50.0);
        view3D.YAxisPrimary3D.SetRange(-50.0, 50.0);
        view3D.ZAxisPrimary3D.SetRange(-50.0, 50.0);
        view3D.YAxisPrimary3D.Units.Text = @"%";

        foreach (Arction.Wpf.Charting.Views.View3D.WallBase wall in view3D.GetWalls())
        {
            wall.Visible = false;
        }

        view3D.LegendBox.SurfaceScales.ScaleSizeDim1 *= 2;
        view3D.LegendBox.ShowCheckboxes = false;
        view3D.LegendBox.Visible = false;
        view3D.OrientationArrows.Visible = false;

        // TransparenciesLast draws the transparent parts last, so vertices whose alpha drops below
        // 255 blend over the opaque ones.
        var model = new Arction.Wpf.Charting.Views.View3D.MeshModel(view3D)
        {
            RenderingOrder = Arction.Wpf.Charting.MeshModelRenderingOrder.TransparenciesLast
        };
        
        // The mesh file is also resolved against the current working directory.
        model.LoadFromFile(Environment.CurrentDirectory+@"\data\brain-cortex-blue-smaller-new.obj");

        model.Size.SetValues(125.0, 125.0, 125.0);
        model.Position.SetValues(0.0, -10.0, 0.0);
        model.Rotation.SetValues(-20.0, 0.0, 0.0);

        model.Fill = true;
        model.Wireframe = false;
        model.WireframeLineColor = DefaultColor;
        model.AllowUserInteraction = false;

        // The vertex arrays only exist once this event fires, so all mesh colouring starts from
        // the handler.
        model.GeometryConstructed += model_GeometryConstructed;

        view3D.MeshModels.Add(model);
        _model = model;

        // The order in which series are added fixes their indices. Index 0 is this series, index 1
        // holds the boxes outside the selected area and index 2 the boxes inside it, and
        // UpdateBoxes writes to indices 1 and 2.
        _dataPointSeries = new PointLineSeries3D(view3D);
        _dataPointSeries.PointStyle.Shape3D = Arction.Wpf.Charting.PointShape3D.Sphere;
        _dataPointSeries.LineVisible = false;

        _dataPointSeries.Visible = false;
        _dataPointSeries.IndividualPointColors = true;
        _dataPointSeries.AllowUserInteraction = true;
        _dataPointSeries.PointStyle.Size3D.SetValues(2, 2, 2);
        _dataPointSeries.Highlight = Arction.Wpf.Charting.Highlight.None;
        _dataPointSeries.PointStyle.Shape2D.Shape = Arction.Wpf.Charting.Shape.Circle;
        _dataPointSeries.PointStyle.Shape2D.GradientFill = Arction.Wpf.Charting.GradientFillPoint.None;
        _dataPointSeries.PointStyle.Shape2D.Width = 1;
        _dataPointSeries.PointStyle.Shape2D.Height = 1;
        _dataPointSeries.ShowInLegendBox = false;
        _dataPointSeries.Tag = "TODO: unknwon for what ?";
        
        view3D.PointLineSeries3D.Add(_dataPointSeries);

        // UpdateBoxes replaces this placeholder at index 1 with boxes outside the selected area.
        var allPointsSeries = new PointLineSeries3D(view3D)
        {
            Tag = "All points"
        };
        view3D.PointLineSeries3D.Add(allPointsSeries);

        // UpdateBoxes replaces this placeholder at index 2 with the enlarged boxes inside the
        // selected area.
        var selectedPointsSeries = new PointLineSeries3D(view3D)
        {
            Tag = "Selected Area points"
        };
        view3D.PointLineSeries3D.Add(selectedPointsSeries);

        _chart.EndUpdate();
    }

    /// <summary>
    /// The transparency as an integer. The fractional part is truncated, but both handlers round
    /// TransparencyAdj before storing it.
    /// </summary>
    public int _alpha => (int)TransparencyAdj;
    public static readonly DependencyProperty BrodmanAtlasProperty = DependencyProperty.Register(nameof(BrodmanAtlas), typeof(Models.BrainModelAtlas), typeof(BrainModelControl), new PropertyMetadata(BrodmanPropertyChangedCallback));

    public Models.BrainModelAtlas BrodmanAtlas
    {
        get => (Models.BrainModelAtlas)GetValue(BrodmanAtlasProperty);
        set => SetValue(BrodmanAtlasProperty, value);
    }

    private void transparencyAdj_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Setting the slider here raises transparencyAdj_ValueChanged, which writes the text back.
        // The inequality checks in both handlers stop the slider and the text box from setting
        // each other in a loop.
        if (System.Double.TryParse(tbTransparencyAdj.Text, out double adjvalue))
        {
            TransparencyAdj = Math.Round(adjvalue, 0);

            if (transparencyAdj.Value != adjvalue)
                transparencyAdj.Value = adjvalue;

            UpdateColors();
        }

        e.Handled = true;
    }

    private void transparencyAdj_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        if (e.NewValue != e.OldValue)
        {
            TransparencyAdj = Math.Round(e.NewValue, 0);
            // Changing the text raises transparencyAdj_TextChanged, which then runs the full
            // recolour through UpdateColors. This handler itself only reapplies the wireframe
            // colours.
            if (TransparencyAdj.ToString(CultureInfo.InvariantCulture) != tbTransparencyAdj.Text)
                tbTransparencyAdj.Text = TransparencyAdj.ToString(CultureInfo.InvariantCulture);

            UpdateModelColor();
        }

        e.Handled = true;
    }

    /// <summary>
    /// Sets every vertex to gray with the current transparency as alpha.
    /// </summary>
    private void UpdateOriginalColors()
    {
        for (var i = 0; i < _originalColors.Length; i++)
        {
            _originalColors[i] = System.Drawing.Color.FromArgb((int)TransparencyAdj, System.Drawing.Color.Gray).ToArgb();
        }
    }

    private void UpdateModelColor()
    {
        if (_chart == null)
            return;

        if (_chart.View3D.MeshModels.Count > 0)
        {
            _chart.BeginUpdate();

            // The stored _originalColors are applied only to the wireframe, and only while the
            // mesh is visible.
            if (_model.Visible)
                _model.UpdateWireframeColors(_originalColors);

            _chart.EndUpdate();
        }
    }

    private void model_GeometryConstructed(object? sender, Arction.Wpf.Charting.Views.View3D.GeometryConstructedEventArgs e)
    {
        // cleanup by removing event, important for 3d model change
        e.Mesh.GeometryConstructed -= model_GeometryConstructed;
        // The arrays are sized to the vertex count of the mesh that was just built, and every
        // colour array passed to the mesh later has that length.
        _originalColors = new int[e.X.Length];
        for (var i = 0; i < _originalColors.Length; i++)
            _originalColors[i] = -1;

        _modelGeometryX = e.X;
        _modelGeometryY = e.Y;
        _modelGeometryZ = e.Z;

        // If the mesh has no vertices, nothing is coloured, and UpdateColors will keep skipping as
        // well.
        if (_modelGeometryX == null || !_modelGeometryX.Any())
            return;

        // The mesh is coloured once here as soon as it is built. Later changes recolour it through
        // UpdateColors.
        _customColors = CalculateColorsByPalette();

        SetFill();
        SetWireframe();
    }

    /// <summary>
    /// Applies _customColors as the fill colour of each vertex. This requires the array length to
    /// equal the mesh vertex count.
    /// </summary>
    private void SetFill()
    {
        _chart.BeginUpdate();
        _model.UpdateFillColors(_customColors);
        _chart.EndUpdate();
    }

    private void SetWireframe()
    {
        _chart.BeginUpdate();
        _model.UpdateWireframeColors(_customColors);
        _chart.EndUpdate();
    }

    /// <summary>
    /// Gives one ARGB colour per mesh vertex, taken from the data value of the vertex's nearest
    /// location, with a lower alpha for vertices outside the selected atlas area. The array it
    /// returns is stored in _customColors by its callers.
    /// </summary>
    private int[] CalculateColorsByPalette()
    {
        // Without data the original per-vertex colours are returned, which match the mesh vertex
        // array that SetFill and SetWireframe pass on.
        if (BrainColors == null || Locations == null)
            return _originalColors;
        
        lock (_lock)
        {
            int modelGeometryLength = _modelGeometryX.Length;
            int[] _customColors = new int[modelGeometryLength];
            // The rows come from the BrainColors matrix. Only the first value of each row is used
            // as that location's data value.
            var ColorsLists = BrainColors.ToList();
            if (ColorsLists.IsNullOrEmpty())
                return _originalColors;
            if (ColorsLists[0].IsNullOrEmpty())
                return _originalColors;
            var datalist = ColorsLists.Select(x => x[0]).ToList();
            
            // The colour scale runs from the smallest to the largest data value. For example, with
            // values 2, 5 and 8, the value 5 falls at the middle of the map.
            double minimumDataRange = datalist.Min();
            double maximumDataRange = datalist.Max();
            // GetUpperBound(0) + 1 is the number of rows, so one point is made per location row.
            var count = Locations.GetUpperBound(0) + 1;
            var points = new List<Arction.Wpf.Charting.PointDouble3D>();
            for (int j = 0; j < count; j++)
            {
                // The Locations columns are read in the order 0, 2, 1 for X, Y and Z. UpdateBoxes
                // uses the same order, so the boxes and this nearest-point search share the same
                // coordinates.
                var x = Locations[j, 0];
                var y = Locations[j, 2];
                var z = Locations[j, 1];
                Arction.Wpf.Charting.PointDouble3D p3d = new Arction.Wpf.Charting.PointDouble3D(x, y, z);
                points.Add(p3d);
            }
            
            // If no area is selected, or the name matches no atlas area, selectedArea is null and
            // every vertex keeps the full transparency value.
            string? selectedAreaName = BrodmanList.SelectedItem?.ToString();
            var selectedArea = BrodmanAtlas?.Areas?.FirstOrDefault(x => x.Name == selectedAreaName);
            
            for (int j = 0; j < modelGeometryLength; j++)
            {
                var index = 0; 
                // The brute-force search runs only while the map's size differs from the vertex
                // count. After a full pass that starts from an empty map, each vertex has an entry
                // and later passes use the lookup instead.
                if (indices.Count != modelGeometryLength)
                {
                    //Find the nearest point
                    double minDist = double.MaxValue;
                    

                    foreach (var point in points)
                    {
                        // Strict less-than keeps the first location found at the smallest distance
                        // when there are ties.
                        var dist = CalcDistance(_modelGeometryX[j], _modelGeometryY[j],_modelGeometryZ[j], point);
                        if (dist < minDist)
                        {
                            minDist = dist;
                            index = points.IndexOf(point);
                        }
                    }
                    indices.Add(j, index);                      
                }
                else
                {
                    index = indices[j];
                }
                
                // A vertex takes the colour of its nearest location's value, so all vertices
                // nearest to one location share that location's colour.
                var color = _colorMap.Map2Color(datalist[index], minimumDataRange, maximumDataRange);
                var alpha = (int)TransparencyAdj;
                // Vertices whose nearest location is not one of the selected area's voxels drop to
                // alpha 127. For example, with voxels {3, 4} selected, a vertex nearest location 7
                // becomes semi-transparent, while one nearest location 3 keeps TransparencyAdj.
                if (selectedArea != null && selectedArea.VoxelIndices.All(x => x != index))
                    alpha = 127;
                    
                _customColors[j] = System.Drawing.Color.FromArgb(alpha, color.ToWinFormsColor()).ToArgb();
            }
            
            return _customColors;
        }
        
    }

    public double[,] BrainColors
    {
        get => (double[,])GetValue(BrainColorsProperty);
        set => SetValue(BrainColorsProperty, value);
    }

    public double[,] Locations
    {
        get => (double[,])GetValue(LocationsProperty);
        set => SetValue(LocationsProperty, value);
    }

    public double[] LatestActivity
    {
        get => (double[])GetValue(LatestActivityProperty);
        set => SetValue(LatestActivityProperty, value);
    }

    /// <summary>
    /// Euclidean distance. For example, (0, 0, 0) to a point at (3, 4, 0) gives 5.
    /// </summary>
    private double CalcDistance(double x, double y, double z, Arction.Wpf.Charting.PointDouble3D point)
    {
        return Math.Sqrt((x - point.X) * (x - point.X) + (y - point.Y) * (y - point.Y) + (z - point.Z) * (z - point.Z));
    }

    private void checkBoxShowDataPoints_Checked(object sender, RoutedEventArgs e)
    {
        if (_chart != null)
        {
            // Series 0, the hidden sphere series, is excluded. All the other series follow the
            // check box state.
            foreach (var psd in _chart.View3D.PointLineSeries3D)

                //Don't edit visibility of first series!
                if (_chart.View3D.PointLineSeries3D.IndexOf(psd) != 0)
                    psd.Visible = checkBoxShowDataPoints.IsChecked.Value;
        }
    }

    public void UpdateColors()
    {
        // The work is queued on the application dispatcher and runs later. It does nothing until
        // the mesh geometry has been constructed.
        Application.Current.Dispatcher.InvokeAsync(() =>
        {
            if (_modelGeometryX == null || !_modelGeometryX.Any())
            {
                return;
            }
             _customColors = CalculateColorsByPalette();

            SetFill();
            SetWireframe();
            return;
        });
            
    }

    /// <summary>
    /// The chart is removed from the grid before it is disposed, and the field is cleared so later
    /// null checks skip it.
    /// </summary>
    public void Dispose()
    {
        chartGrid.Children.Clear();
        if (_chart != null)
        {
            _chart.Dispose();
            _chart = null;
        }
    }

    /// <summary>
    /// Despite its name, this takes only red, green and blue, and always sets alpha to 255.
    /// </summary>
    public static System.Windows.Media.Color ColorFromArgb(byte r, byte g, byte b)
    {
        return System.Windows.Media.Color.FromArgb(255, r, g, b);
    }

    

    #region ChartCamera

    /// <summary>
    /// The active 3D view whose camera the sliders control. It is null when the chart is missing or
    /// shows another kind of view.
    /// </summary>
    private Arction.Wpf.Charting.Views.View3D.View3DBase m_view;
    /// <summary>
    /// Set while SetViewPoint writes to the camera, so that the camera-changed handler does not
    /// copy the half-applied values back into the sliders.
    /// </summary>
    private bool m_bOwnChange;

    #region Enable/Disable Changed Events

    private RoutedPropertyChangedEventHandler<double> m_distanceSliderValueChanged;

    private RoutedPropertyChangedEventHandler<double> m_horizontalSliderValueChanged;

    private RoutedPropertyChangedEventHandler<double> m_sideSliderValueChanged;

    private RoutedPropertyChangedEventHandler<double> m_verticalSliderValueChanged;

    #endregion

    #region Controls

    /// <summary>
    /// Used while the code itself writes slider values, so that those writes do not travel back
    /// into the camera through the slider handlers.
    /// </summary>
    private void DisableChangedEvents()
    {
        sliderDistance.ValueChanged -= m_distanceSliderValueChanged;
        sliderHorizontalRotation.ValueChanged -= m_horizontalSliderValueChanged;
        sliderSideRotation.ValueChanged -= m_sideSliderValueChanged;
        sliderVerticalRotation.ValueChanged -= m_verticalSliderValueChanged;
    }

    private void EnabledChangedEvents()
    {
        sliderDistance.ValueChanged += m_distanceSliderValueChanged;
        sliderHorizontalRotation.ValueChanged += m_horizontalSliderValueChanged;
        sliderSideRotation.ValueChanged += m_sideSliderValueChanged;
        sliderVerticalRotation.ValueChanged += m_verticalSliderValueChanged;
    }

    /// <summary>
    /// Copies the camera into the sliders and text boxes. It is skipped while m_bOwnChange is set
    /// or while any angle or the distance is NaN.
    /// </summary>
    private void SetControlValuesFromChart()
    {
        if (m_view != null && !m_bOwnChange && !Double.IsNaN(m_view.Camera.RotationX) && !Double.IsNaN(m_view.Camera.RotationZ) && !Double.IsNaN(m_view.Camera.RotationY) && !Double.IsNaN(m_view.Camera.ViewDistance))
        {
            DisableChangedEvents();

            // vertical rotation
            var value = m_view.Camera.RotationX;
            // The angle is folded into a range around zero and then clamped to the slider. For
            // example, 300 gives (300 + 89) % 360 - 89 = -60, and -300 gives (-389 % 360) + 89 =
            // 60.
            var n = (89 * (value < 0 ? -1 : 1));
            value = (int)((((value + n) % (360))) - n);

            if (value > sliderVerticalRotation.Maximum)
                value = sliderVerticalRotation.Maximum;
            if (value < sliderVerticalRotation.Minimum)
                value = sliderVerticalRotation.Minimum;

            sliderVerticalRotation.Value = (int)Math.Round(value);
            tbVerticalRotation.Text = sliderVerticalRotation.Value.ToString(CultureInfo.InvariantCulture);

            // horizontal rotation
            value = m_view.Camera.RotationY;
            n = (179 * (value < 0 ? -1 : 1));
            // This uses the same folding with 179, so 190 gives (190 + 179) % 360 - 179 = -170.
            // These angles are not clamped.
            sliderHorizontalRotation.Value = (int)(((value + n) % (360)) - n);
            tbHorizontalRotation.Text = sliderHorizontalRotation.Value.ToString(CultureInfo.InvariantCulture);

            // side rotation
            value = m_view.Camera.RotationZ;
            n = (179 * (value < 0 ? -1 : 1));
            sliderSideRotation.Value = (int)(((value + n) % (360)) - n);
            tbSideRotation.Text = sliderSideRotation.Value.ToString(CultureInfo.InvariantCulture);

            // distance
            sliderDistance.Value = (int)m_view.Camera.ViewDistance;
            tbDistance.Text = sliderDistance.Value.ToString(CultureInfo.InvariantCulture);
            EnabledChangedEvents();
        }
    }

    /// <summary>
    /// Applies all three slider angles at once as Euler angles, together with the distance, in a
    /// single chart update. It then reads the camera back so that the sliders show the folded
    /// values.
    /// </summary>
    private void SetViewPoint()
    {
        if (_chart == null || m_view == null)
            return;

        m_bOwnChange = true;
        _chart.BeginUpdate();
        m_view.Camera.SetEulerAngles(sliderVerticalRotation.Value, sliderHorizontalRotation.Value, sliderSideRotation.Value);
        m_view.Camera.ViewDistance = sliderDistance.Value;
        _chart.EndUpdate();
        m_bOwnChange = false;
        SetControlValuesFromChart();
    }

    /// <summary>
    /// A public way to set the zoom: the slider is set first, and then the camera.
    /// </summary>
    public void SetViewDistance(int distance)
    {
        sliderDistance.Value = distance;
        SetViewPoint();
    }

    #endregion

    #region Chart

    /// <summary>
    /// The camera can be moved by user interaction, so each change is mirrored back into the
    /// sliders.
    /// </summary>
    private void ViewPointEditor_CameraViewChanged(Arction.Wpf.Charting.Views.View3D.Camera3D newCameraViewPoint, Arction.Wpf.Charting.Views.View3D.View3D view, Arction.Wpf.Charting.LightningChart chart)
    {
        SetControlValuesFromChart();
    }

    private void ViewPointEditor_CameraViewChanged(Arction.Wpf.Charting.Views.View3D.Camera3D newCameraViewPoint, Arction.Wpf.Charting.Views.ViewPie3D.ViewPie3D view, Arction.Wpf.Charting.LightningChart chart)
    {
        SetControlValuesFromChart();
    }

    #endregion

    #region Button and sliders implementation        

    #region (MVVM) Button Implementations
    // Top 2D button
    private Arction.Wpf.Charting.PointDoubleXYZ old_dimensions;

    private Arction.Wpf.Charting.PointDoubleXYZ old_dimensions_legacy;

    private void buttonTopView2D_Click(object sender, RoutedEventArgs e)
    {
        DisableChangedEvents();

        // The current dimensions are saved under the current projection kind, so there are
        // separate slots for legacy and non-legacy orthographic.
        if (m_view.Camera.Projection != Arction.Wpf.Charting.ProjectionType.LegacyOrthographic)
            old_dimensions = saveDimensions();
        else if (m_view.Camera.Projection == Arction.Wpf.Charting.ProjectionType.LegacyOrthographic)
            old_dimensions_legacy = saveDimensions();

        // The non-legacy dimensions are restored before the view switches to orthographic
        // projection.
        resetDimensions(old_dimensions);

        m_view.Camera.Projection = Arction.Wpf.Charting.ProjectionType.Orthographic;
        m_view.Camera.OrientationMode = Arction.Wpf.Charting.OrientationModes.RotationsOnly;
        // Vertical 90, horizontal 0 and side 90 give the top view. SetViewPoint then applies them
        // together.
        sliderVerticalRotation.Value = 90.0;
        sliderHorizontalRotation.Value = 0.0;
        sliderSideRotation.Value = 90.0;

        SetViewPoint();
        EnabledChangedEvents();
    }
    #endregion

    #region Slider Implementations
    // Sliders

    private void sliderVerticalRotation_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // The camera angle is truncated before the comparison, so a whole-number slider value
        // equal to the camera's whole degrees does not rewrite the camera.
        if ((int)m_view.Camera.RotationX != sliderVerticalRotation.Value)
        {
            m_view.Camera.RotationX = sliderVerticalRotation.Value;
            // Setting the text raises the text-box handler, which assigns the same value back to
            // the slider.
            tbVerticalRotation.Text = sliderVerticalRotation.Value.ToString(CultureInfo.InvariantCulture);
        }
    }

    private void sliderHorizontalRotation_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        if ((int)m_view.Camera.RotationY != sliderHorizontalRotation.Value)
        {
            m_view.Camera.RotationY = sliderHorizontalRotation.Value;
            tbHorizontalRotation.Text = sliderHorizontalRotation.Value.ToString(CultureInfo.InvariantCulture);
        }
    }

    private void sliderSideRotation_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        if ((int)m_view.Camera.RotationZ != sliderSideRotation.Value)
        {
            m_view.Camera.RotationZ = sliderSideRotation.Value;
            tbSideRotation.Text = sliderSideRotation.Value.ToString();
        }
    }

    private void sliderDistance_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // Unlike the rotation handlers, this one first checks that there is a view.
        if (m_view != null && (int)m_view.Camera.ViewDistance != sliderDistance.Value)
        {
                m_view.Camera.ViewDistance = sliderDistance.Value;
                tbDistance.Text = sliderDistance.Value.ToString(CultureInfo.InvariantCulture);
        }
    }
    #endregion

    #region (MVVM) Projection Selector
    // Comboboxes Implementation
    private void comboBoxProjection_SelectionChanged(object sender, EventArgs e)
    {
        // The dimensions are recorded under the slot for the projection that is active while this
        // handler runs.
        if (m_view != null)
        {
            if (m_view.Camera.Projection != Arction.Wpf.Charting.ProjectionType.LegacyOrthographic)
            {
                old_dimensions = saveDimensions();
            }
            else if (m_view.Camera.Projection == Arction.Wpf.Charting.ProjectionType.LegacyOrthographic)
            {
                old_dimensions_legacy = saveDimensions();
            }
        }
    }
    #endregion

    // Helper methods
    private Arction.Wpf.Charting.PointDoubleXYZ saveDimensions()
    {
        // Returns null when there is no view.
        if (m_view != null)
            return new Arction.Wpf.Charting.PointDoubleXYZ()
            {
                X = m_view.Dimensions.Width,
                Y = m_view.Dimensions.Height,
                Z = m_view.Dimensions.Depth,
            };
        return null;
    }

    private void resetDimensions(Arction.Wpf.Charting.PointDoubleXYZ dimensions)
    {
        if (m_view != null)
        {
            _chart.BeginUpdate();

            // The values are written inside one chart update. The sliders are then refreshed from
            // the camera.
            m_view.Dimensions.Width = dimensions.X;
            m_view.Dimensions.Height = dimensions.Y;
            m_view.Dimensions.Depth = dimensions.Z;

            _chart.EndUpdate();
        }
        SetControlValuesFromChart();
    }
    #endregion

    #region (MVVM) Textboxes Implementation
    // Textboxes         
    
    private void TbHorizontalRotation_TextChanged(object sender, TextChangedEventArgs e)
    {
        // With whole-number slider bounds, the two comparisons accept exactly the integers from
        // Minimum to Maximum. Text that does not parse, or is out of range, is ignored.
        if (Int32.TryParse(tbHorizontalRotation.Text, out int value)
         && value < sliderHorizontalRotation.Maximum + 1
         && value > sliderHorizontalRotation.Minimum - 1
         )
            sliderHorizontalRotation.Value = value;
    }

    private void TbVerticalRotation_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (Int32.TryParse(tbVerticalRotation.Text, out int value)
         && value < sliderVerticalRotation.Maximum + 1
         && value > sliderVerticalRotation.Minimum - 1
         )
            sliderVerticalRotation.Value = value;
    }

    private void TbSideRotation_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (Int32.TryParse(tbSideRotation.Text, out int value)
         && value < sliderSideRotation.Maximum + 1
         && value > sliderSideRotation.Minimum - 1
         )
            sliderSideRotation.Value = value;
    }

    private void TbDistance_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (Int32.TryParse(tbDistance.Text, out int value)
         && value < sliderDistance.Maximum + 1
         && value > sliderDistance.Minimum - 1
         )
            sliderDistance.Value = value;
    }

    private void textBoxExWidth_TextChanged(object sender, TextChangedEventArgs e)
    {
        
    }

    private void textBoxExHeight_TextChanged(object sender, TextChangedEventArgs e)
    {
        
    }

    private void textBoxExDepth_TextChanged(object sender, TextChangedEventArgs e)
    {
        
    }
    #endregion

    #region ChangedSelectedAtlasAreaEvent

    /// <summary>
    /// A bubbling routed event, so parent elements can handle a change of the selected atlas area.
    /// </summary>
    public event RoutedEventHandler ChangedSelectedAtlasArea
    {
        add => AddHandler(ChangedSelectedAtlasAreaEvent, value);
        remove => RemoveHandler(ChangedSelectedAtlasAreaEvent, value);
    }

    // Using a RoutedEvent
    public static readonly RoutedEvent ChangedSelectedAtlasAreaEvent = EventManager.RegisterRoutedEvent(nameof(ChangedSelectedAtlasArea), RoutingStrategy.Bubble, typeof(EventHandler<RoutedEventArgs>), typeof(BrainModelControl));

    private void BrodmanList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Changes that only remove a selection carry no new item and are ignored.
        if (e.AddedItems.Count == 0)
            return;

        if (BrodmanList.SelectionBoxItem == string.Empty)
            return;

        // "None" is not an atlas area, so choosing it gives index -1. The index string is passed
        // as the event's source.
        var index = BrodmanAtlas.Areas.FindIndex(x => x.Name == e.AddedItems[0].ToString());
        RaiseEvent(new RoutedEventArgs(ChangedSelectedAtlasAreaEvent, index.ToString()));

        // Once the selection changes, the boxes, the mesh transparency and the title text are all
        // rebuilt for the new area.
        UpdateBoxes();
        UpdateColors();
        UpdateLatestActivity();
    }

    #endregion

    #region Changed Events

    /// <summary>
    /// Runs for BrainColors changes. It rebuilds the boxes and recolours the mesh.
    /// </summary>
    private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var control = (BrainModelControl)d;
        control.UpdateBoxes();
        control.UpdateColors();
    }

    private void UpdateBoxes()
    {
        try
        {
            // Nothing is drawn until both Locations and BrainColors hold data.
            if (Locations is { Length: > 0 } && BrainColors is { Length: > 0 })
            {
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    _chart.BeginUpdate();

                    var colorValues = BrainColors.ToList().Select(x => x[0]).ToList();
                    var minimumDataRange = colorValues.Min();
                    var maximumDataRange = colorValues.Max();

                    var count = Locations.GetUpperBound(0) + 1;
                    var dotsOutsideArea = new List<Arction.Wpf.Charting.SeriesPoint3D>();
                    var dotsInsideArea = new List<Arction.Wpf.Charting.SeriesPoint3D>();

                    // With no selection, the first item is chosen. After UpdateAtlas this is
                    // "None".
                    if (BrodmanList.SelectedItem == null)
                    {
                        BrodmanList.SelectedIndex = 0;
                    }

                    if (BrodmanList.SelectedItem == null)
                    {
                        _chart.EndUpdate();
                        return;
                    }

                    var selectedAreaName = BrodmanList.SelectedItem.ToString();
                    var selectedArea = BrodmanAtlas.Areas.FirstOrDefault(x => x.Name == selectedAreaName);

                    for (var i = 0; i < count; ++i)
                    {
                        var x = Locations[i, 0];
                        var y = Locations[i, 2];
                        var z = Locations[i, 1];
                        var color = _colorMap.Map2Color(colorValues[i], minimumDataRange, maximumDataRange);

                        var point = new Arction.Wpf.Charting.SeriesPoint3D(x, y, z, color);

                        var currentIndex = i;
                        // A location goes into the inside list when its row index is one of the
                        // selected area's voxel indices.
                        if (selectedArea != null && selectedArea.VoxelIndices.Any(ind => ind == currentIndex))
                            dotsInsideArea.Add(point);
                        else
                            dotsOutsideArea.Add(point);
                    }

                    // A series is replaced only when its list has points. If a list is empty, the
                    // series from the last update stays at that index.
                    if (dotsOutsideArea.Any())
                        _chart.View3D.PointLineSeries3D[1] = CreateBoxes((bool)checkBoxShowDataPoints.IsChecked, dotsOutsideArea.ToArray());

                    if (dotsInsideArea.Any())
                        _chart.View3D.PointLineSeries3D[2] = CreateBoxes((bool)checkBoxShowDataPoints.IsChecked, dotsInsideArea.ToArray(), 3);

                    _chart.EndUpdate();
                });
            }
        }
        catch (Exception exc)
        {
            // The exception is rethrown after a debugger break, so callers still see it.
            Debugger.Break();
            throw;
        }
    }


    /// <summary>
    /// Builds a box-marker series with one coloured box per point. The factor scales the edge
    /// length from 0.2, so a factor of 3 gives 0.6.
    /// </summary>
    internal Arction.Wpf.Charting.Series3D.PointLineSeries3D CreateBoxes(bool datapoints, Arction.Wpf.Charting.SeriesPoint3D[] points, double factor = 1)
    {
        var boxes = new Arction.Wpf.Charting.Series3D.PointLineSeries3D
        {
            Points = points,
            PointStyle =
            {
                Shape3D = Arction.Wpf.Charting.PointShape3D.Box,
            },
            LineVisible = false,
            LineStyle =
            {
                Width = 0.5,
                AntiAliasing = Arction.Wpf.Charting.LineAntialias.None,
            },
            IndividualPointColors = true,
            AllowUserInteraction = true
        };

        boxes.PointStyle.Size3D.SetValues(.2 * factor, .2 * factor, .2 * factor);
        boxes.Visible = datapoints;
        boxes.Highlight = Arction.Wpf.Charting.Highlight.None;
        boxes.ShowInLegendBox = false;

        return boxes;
    }

    private static void BrodmanPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((BrainModelControl)d).UpdateAtlas();
    }

    private void UpdateAtlas()
    {
        // With an empty area list, the existing list entries are kept.
        if (BrodmanAtlas.Areas.Any())
        {
            BrodmanList.Items.Clear();
            // "None" is always the first entry, ahead of the area names.
            BrodmanList.Items.Add("None");
            BrodmanList.SelectedItem = "None";


            BrodmanAtlas.Areas.ForEach(x =>
            {
                BrodmanList.Items.Add(x.Name);
            });

            // The atlas's own Selected name is chosen if it has one, otherwise "None".
            BrodmanList.SelectedItem = BrodmanAtlas.Selected ?? "None";
            BrodmanList.Items.Refresh();
        }
    }

    public static readonly DependencyProperty LatestActivityProperty = DependencyProperty.Register(nameof(LatestActivity), typeof(double[]), typeof(BrainModelControl), new PropertyMetadata(LatestActivityCallback));

    private static void LatestActivityCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((BrainModelControl)d).UpdateLatestActivity();
    }

    /// <summary>
    /// Rewrites the chart title to show the selected area and, when the array matches the band
    /// count, one line per band with its latest value.
    /// </summary>
    private void UpdateLatestActivity()
    {
        var list = BrodmanList.SelectedItem?.ToString();
        // The title stays hidden only when "None" is selected.
        var hasSelection = list != "None";

        _chart.BeginUpdate();
        _chart.Title.Highlight = Arction.Wpf.Charting.Highlight.None;
        _chart.Title.Visible = hasSelection;
        _chart.Title.Align = Arction.Wpf.Charting.ChartTitleAlignment.Right | Arction.Wpf.Charting.ChartTitleAlignment.LowerSide;
        _chart.Title.AllowDragging = false;
        _chart.Title.Color = System.Windows.Media.Colors.White;
        _chart.Title.Offset = new Arction.Wpf.Charting.PointIntXY(50, -150);
        var full = string.Empty;
        var bandDefinitions = Zalbezo.Common.DataTypes.Eeg.BandDefinition.NordenixBandDefinitions().Bands;
        // Values are listed only when there is exactly one per band definition. Otherwise the
        // title shows just the area line.
        if (LatestActivity is {Length: > 0} && LatestActivity.Length == bandDefinitions.Count)
        {
            for (var bandIndex = 0; bandIndex < bandDefinitions.Count; bandIndex++)
            {
                var latestActivity = $"{Math.Round(LatestActivity[bandIndex], 5)}";
                var bandDefinition = bandDefinitions[bandIndex];
                var label = bandDefinition.Label ?? "";
                // Each label is followed by a tab, and every label other than "High Beta" gets a
                // second tab so the colons line up. For example, "Alpha" with 0.1234567 gives
                // "Alpha\t\t:0.12346".
                full += $"{label}{(label != "High Beta" ? "\t": "")}\t:{latestActivity}\n";
            }

        }
        _chart.Title.Text = "Brodman Area: " + list + " \n\n" + full;
        _chart.EndUpdate();
    }

    #endregion

    #endregion
}
