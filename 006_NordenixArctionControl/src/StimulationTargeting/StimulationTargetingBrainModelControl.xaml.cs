/*
 * Shows a 3D brain mesh in a LightningChart whose vertices are colored from per-location values in
 * BrainColors, next to a region list, an electrode-pair grid and a horizontal bar chart of
 * per-region powers. The index map loaded in the constructor links each mesh vertex to a row of
 * BrainColors, and colors are computed only after the mesh raises GeometryConstructed and supplies
 * its vertex array. Picking a pair in the grid places spheres and annotations at the two
 * electrodes, raises ChangedSelectedAtlasArea, recolors mesh and location boxes, and refills the
 * bar chart. Hovering a bar shows its value and limits the wireframe to that bar's region until
 * the pointer leaves. The 3D series are addressed by position (0 data points, 1 all boxes, 2
 * selected-area boxes, 3 electrodes), so their creation order matters.
 */
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Annotations;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.Series3D;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Views.View3D;
using Zalbezo.Common.DataTypes.Analysis;
using Zalbezo.Common.Inverse.Targeting;
using Zalbezo.Common.WPF.ColorHelpers;
using Zalbezo.CoreUtils.Helpers;
using Nordenix.Arction.Control.Models;
using Newtonsoft.Json;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using Color = System.Windows.Media.Color;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;
using Point = System.Windows.Point;

namespace Nordenix.Arction.Control.StimulationTargeting
{
    public partial class StimulationTargetingBrainModelControl : UserControl, IDisposable
    {
        /// <summary>
        /// Opaque dark gray used as the mesh's initial wireframe line color before per-vertex
        /// wireframe colors are applied.
        /// </summary>
        private static readonly Color DefaultColor = ColorFromArgb(100, 100, 100);

        /// <summary>
        /// One color map serves mesh fill, location boxes and the legend palette, so legend steps
        /// match the colors drawn on the model.
        /// </summary>
        private readonly ColorMap _colorMap = new Zalbezo.Common.WPF.ColorHelpers.ColorMap(ColorMapType.BlueRedYellow);

        /// <summary>
        /// Number of legend palette steps; it must be at least 2 because the palette code divides
        /// by (count - 1).
        /// </summary>
        private readonly int _paletteStepCount = 4;

        /// <summary>
        /// Vertex X coordinates handed over by the mesh's GeometryConstructed event; its length is
        /// the vertex count, and it stays null until the geometry exists, which makes UpdateColors
        /// do nothing.
        /// </summary>
        private float[] _modelGeometryX;
        private int[] _originalColors;
        /// <summary>
        /// Per-vertex ARGB fill colors from CalculateColorsByPalette; it is a one-element array
        /// when inputs are missing.
        /// </summary>
        private int[] _customColors;
        private int[] _defaultWireFrameColors;
        /// <summary>
        /// Wireframe colors currently shown; replaced by each fill calculation and by bar hover,
        /// and SetWireframe falls back to the defaults while it is null.
        /// </summary>
        private int[] _customWireFrameColors;
        /// <summary>
        /// Alpha used for vertices in or outside a selection context when no area excludes them;
        /// 255 is fully opaque.
        /// </summary>
        private double TransparencyAdj { get; set; } = 255.0;

        private LightningChart _chart;
        private LightningChart _chartBars;
        private MeshModel _model;
        private SurfaceGridSeries3D _legendBoxSurfaceGrid;
        private PointLineSeries3D _dataPointSeries;
        /// <summary>
        /// Cached Locations rows as chart points with Y and Z swapped; rebuilt only when null or
        /// shorter than the current row count, so a new Locations with the same or fewer rows keeps
        /// the old points.
        /// </summary>
        private List<PointDouble3D> _pointLocations;
        private readonly TargetingHelper _targetingHelper;

        /// <summary>
        /// Every assignment of BrainColors rebuilds the location boxes and recolors the mesh
        /// through PropertyChangedCallback.
        /// </summary>
        public static readonly DependencyProperty BrainColorsProperty =
            DependencyProperty.Register("BrainColors", typeof(double[,]), typeof(StimulationTargetingBrainModelControl),
                new PropertyMetadata(PropertyChangedCallback));

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (StimulationTargetingBrainModelControl)d;
            instance._updateBoxes();
            instance.UpdateColors();
        }

        /// <summary>
        /// Rebuilds the per-location boxes colored by their value, putting boxes whose row index
        /// belongs to the selected atlas area into series 2 at triple size and the rest into series
        /// 1. Nothing happens unless both Locations and BrainColors are non-empty.
        /// </summary>
        private void _updateBoxes()
        {
            try
            {
                if (Locations != null && Locations.Length > 0 && BrainColors != null && BrainColors.Length > 0)
                {
                    // The chart work is queued to the UI thread, so the properties are read again
                    // when the lambda runs, and exceptions raised inside it are not caught by the
                    // surrounding try.
                    Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        _chart.BeginUpdate();

                        //Force min and max values
                        var source = BrainColors.ToList().Select(x => x[0]).ToList();

                        var minValue = source.Min();
                        var maxValue = source.Max();

                        // GetUpperBound(0) + 1 is the row count, e.g. a 10 x 3 array gives 10;
                        // source needs at least that many entries or source[i] throws.
                        int count = Locations.GetUpperBound(0) + 1;
                        var boxes = new List<SeriesPoint3D>();
                        var selectedBoxes = new List<SeriesPoint3D>();
                        var selectedAreaName = DesikanKillianyList.SelectedItem?.ToString();
                        // Matches by the text of the list's selected item; null when nothing is
                        // selected or no atlas is set, in which case every box lands in the
                        // unselected set.
                        var selectedAtlasArea = DesikanKillianyAtlas?.Areas?.FirstOrDefault(x => x.Name == selectedAreaName);

                        for (int i = 0; i < count; i++)
                        {
                            // Locations columns are x, y, z, but points are built as (x, z, y) so
                            // the data's third column runs along the chart's Y axis.
                            double x = Locations[i, 0];
                            double z = Locations[i, 2];
                            double y = Locations[i, 1];
                            
                            var color = _colorMap.Map2Color(source[i],
                                minValue,
                                maxValue);
                            var point = new SeriesPoint3D(x, z, y, color);

                            // Membership is a linear scan over the area's voxel indices for each
                            // location.
                            if (selectedAtlasArea != null && selectedAtlasArea.VoxelIndices.Any(ind => ind==i))
                            {
                                selectedBoxes.Add(point);
                            }
                            else
                            {
                                boxes.Add(point);
                            }
                        }
                        // A series is replaced only when its list is non-empty; otherwise whatever
                        // series already sits at that position stays.
                        if (boxes.Any())
                        {
                            // Passing false creates the boxes hidden, since _createBoxes ties
                            // visibility to that flag.
                            _chart.View3D.PointLineSeries3D[1] = _createBoxes(false, boxes.ToArray());
                        }
                        if (selectedBoxes.Any())
                        {
                            _chart.View3D.PointLineSeries3D[2] = _createBoxes(false, selectedBoxes.ToArray(), 3.0);
                        }

                        _chart.EndUpdate();
                    });
                }
            }
            catch (Exception)
            {
                // Breaks into the debugger and then rethrows the original exception unchanged.
                System.Diagnostics.Debugger.Break();
                throw;
            }
        }
        /// <summary>
        /// Builds a box point series with per-point colors and no connecting line; each box edge is
        /// 0.2 times factor, e.g. factor 3.0 gives 0.6, and visibility follows datapoints.
        /// </summary>
        private PointLineSeries3D _createBoxes(bool datapoints, SeriesPoint3D[] points, double factor = 1.0)
        {
            var pointSeries = new PointLineSeries3D
            {
                Points = points,
                PointStyle = { Shape3D = PointShape3D.Box },
                LineVisible = false,
                LineStyle = { Width = 0.5, AntiAliasing = LineAntialias.None },
                IndividualPointColors = true
            };
            pointSeries.AllowUserInteraction = true;
            pointSeries.PointStyle.Size3D.SetValues(0.2*factor, 0.2 * factor, 0.2 * factor);
            pointSeries.Visible = datapoints;
            pointSeries.Highlight = Highlight.None;
            pointSeries.ShowInLegendBox = false;

            return pointSeries;
        }

        /// <summary>
        /// Builds a sphere series of size 2 with per-point colors; as a side effect it also makes
        /// the shared _dataPointSeries visible.
        /// </summary>
        private PointLineSeries3D _createSpheres(bool datapoints, SeriesPoint3D[] points)
        {
            //Setup point series
            _dataPointSeries.Visible = true;
            _dataPointSeries.ShowInLegendBox = false;
            var pointSeries = new PointLineSeries3D
            {
                Points = points,
                PointStyle = { Shape3D = PointShape3D.Sphere },
                LineVisible = false,
                LineStyle = { Width = 0.5, AntiAliasing = LineAntialias.None },
                IndividualPointColors = true // if data shoud be colored individually
            };
            pointSeries.AllowUserInteraction = true;
            pointSeries.PointStyle.Size3D.SetValues(2, 2, 2);
            pointSeries.Visible = datapoints;
            pointSeries.Highlight = Highlight.None;
            pointSeries.ShowInLegendBox = false;

            return pointSeries;
        }



        /// <summary>
        /// Queues a full recolor on the UI thread: fill colors are computed first because that
        /// calculation also resets the wireframe array SetWireframe then applies.
        /// </summary>
        public void UpdateColors()
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // Skips recoloring until the mesh has reported its geometry.
                if (_modelGeometryX == null || !_modelGeometryX.Any())
                {
                    return;
                }

                _customColors = CalculateColorsByPalette();
                SetFill();
                SetWireframe();
            });
        }

        /// <summary>
        /// Per-location values; the first value of each item is the signal mapped to color for that
        /// location row.
        /// </summary>
        public double[,] BrainColors
        {
            get => (double[,])GetValue(BrainColorsProperty);
            set => SetValue(BrainColorsProperty, value);
        }

        /// <summary>
        /// No change callback is registered, so assigning Locations alone does not redraw; it takes
        /// effect on the next BrainColors change or pair selection.
        /// </summary>
        public static readonly DependencyProperty LocationsProperty =
            DependencyProperty.Register("Locations", typeof(double[,]), typeof(StimulationTargetingBrainModelControl));

        public double[,] Locations
        {
            get => (double[,])GetValue(LocationsProperty);
            set => SetValue(LocationsProperty, value);
        }

        /// <summary>
        /// Assignments of LatestActivity are routed to UpdateLatestActivity through
        /// LatestActivityCallback.
        /// </summary>
        public static readonly DependencyProperty LatestActivityProperty = DependencyProperty.Register("LatestActivity", typeof(double[]), typeof(StimulationTargetingBrainModelControl), new PropertyMetadata(LatestActivityCallback));

        public double[] LatestActivity
        {
            get => (double[])GetValue(LatestActivityProperty);
            set => SetValue(LatestActivityProperty, value);
        }

        /// <summary>
        /// Finds the position of the grid's selected row in the helper's pair array by matching
        /// both electrode names; it dereferences the selected row, so a row must be selected.
        /// </summary>
        private int StimulationTargetingPairsSelectedIndex
        {
            get
            {
                TargetingPair[] pairs = _targetingHelper.GetTargetingData().Pairs;
                var selected = stimulationTargetingPairs.SelectedItem as StimulationTargetingTableData;
                var expectedSelectedPair = pairs.FirstOrDefault(p => p.Electrode1 == selected.Electrode1 && p.Electrode2 == selected.Electrode2);
                return Accord.Math.Matrix.IndexOf<TargetingPair>(pairs, expectedSelectedPair);
            }
        }

        /// <summary>
        /// Maps each mesh vertex index to a row of BrainColors; loaded from JSON, and its entry
        /// count must equal the mesh vertex count or color calculation throws.
        /// </summary>
        Dictionary<int, int> _indices = new Dictionary<int, int>();

        /// <summary>
        /// Serializes the two palette calculations, which both read shared state and
        /// CalculateColorsByPalette also writes _customWireFrameColors.
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// Loads the vertex-to-row map before building any UI, then creates the visual tree so the
        /// named chartGrid and chartBarsGrid exist before the charts are added to them.
        /// </summary>
        public StimulationTargetingBrainModelControl()
        {
            // The path is relative to the process's current directory, so the data folder has to
            // be there at startup.
            string indicesFilePath = Environment.CurrentDirectory + "\\data\\LCMV5003BrainLocationIndices.json";
            //Check if the file exists
            if (File.Exists(indicesFilePath))
            {
                //Read json efficiently
                using (StreamReader reader = new StreamReader(indicesFilePath))
                {
                    var jsonString = reader.ReadToEnd();
                    // The JSON is an object whose keys are vertex indices and whose values are row
                    // indices, e.g. {"0": 12} sends vertex 0 to BrainColors row 12.
                    _indices = JsonConvert.DeserializeObject<Dictionary<int, int>>(jsonString);
                }
            }
            else
            {
                // Construction fails outright without the index file, because color calculation
                // depends on it.
                throw new Exception("Stimulation Targeting Brain Model JSON file not found.");
            }

            _targetingHelper = new TargetingHelper();
            try
            {
                InitializeComponent();

                _createChart();
                _createChartBars();

            }
            catch
                (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }

            // Default wireframe colors are one repeated color at a fixed length rather than a
            // length taken from the loaded mesh.
            _defaultWireFrameColors = Enumerable.Repeat(16713728, 13980).ToArray();
        }

        /// <summary>
        /// An empty surface series whose only job is to carry the contour palette shown as the
        /// legend's color scale; wireframe and contour lines are off so it draws nothing itself.
        /// </summary>
        private void _createLegendBoxSurface()
        {
            _legendBoxSurfaceGrid = new SurfaceGridSeries3D
            {
                WireframeType = SurfaceWireframeType3D.None,
                ContourLineType = ContourLineType3D.None
            };
            _legendBoxSurfaceGrid.Title.Text = string.Empty;
        }

        /// <summary>
        /// Spreads the step values evenly from minValue to maxValue and picks colors evenly across
        /// the map. With min -1, max 2 and 4 steps the steps are -1, 0, 1, 2 and use color indices
        /// 0, (n-1)/3, 2(n-1)/3 and n-1 with integer division. Note the argument order is max, then
        /// min.
        /// </summary>
        private void _setLegendBoxSurfaceGridContourPalette(double maxValue, double minValue)
        {
            var contourPalette = new ValueRangePalette(_legendBoxSurfaceGrid);

            Color[] colors = _colorMap.GetColors();
            contourPalette.Steps.Clear();

            //Add minimum number of palette steps
            for (var i = 0; i < _paletteStepCount; i++)
            {
                var color = colors[(colors.Length - 1) * i / (_paletteStepCount - 1)];
                double step = minValue + ((maxValue - minValue) * i / (_paletteStepCount - 1));
                contourPalette.Steps.Add(new PaletteStep(contourPalette, color, step));
            }

            contourPalette.Type = PaletteType.Steps;
            _legendBoxSurfaceGrid.ContourPalette = contourPalette;
        }

        /// <summary>
        /// Builds the 3D brain chart and adds its series in a fixed order: index 0 the data-point
        /// spheres, 1 all location boxes, 2 selected-area boxes; other methods replace series by
        /// these positions.
        /// </summary>
        private void _createChart()
        {
            _chart?.Dispose();
            _chart = new LightningChart();
            _createLegendBoxSurface();

            _chart.BeginUpdate();

            LightningChartHelper.SetChartDefaultRenderingOptions(_chart);

            _chart.ActiveView = ActiveView.View3D;
            _chart.ChartBackground.Color = ColorFromArgb(30, 30, 30);
            _chart.Title.Visible = false;
            _chart.ChartName = "Brain";

            chartGrid.Children.Add(_chart);

            View3D view3D = _chart.View3D;
            view3D.SurfaceGridSeries3D.Add(_legendBoxSurfaceGrid);

            view3D.FrameBox.Style = FrameBox.FrameBoxStyle.Off;

            view3D.Dimensions.SetValues(100, 100, 100);

            view3D.SetPredefinedLightingScheme(LightingScheme.None);
            // Dividing the minimum view distance by 5 lets the camera zoom in five times closer.
            view3D.Camera.MinimumViewDistance /= 5;
            view3D.Camera.SetEulerAngles(10, 0, 0);


            view3D.XAxisPrimary3D.Visible = false;
            view3D.YAxisPrimary3D.Visible = false;
            view3D.ZAxisPrimary3D.Visible = false;

            // Fixes all three axes to -50..50 so location and electrode coordinates are placed in
            // one stable space instead of an auto-fitted one.
            view3D.XAxisPrimary3D.SetRange(-50, 50);
            view3D.YAxisPrimary3D.SetRange(-50, 50);
            view3D.ZAxisPrimary3D.SetRange(-50, 50);

            view3D.YAxisPrimary3D.Units.Text = "CSD";



            foreach (WallBase wall in view3D.GetWalls())
            {
                wall.Visible = false;
            }

            // Doubles the legend's color scale length along its first dimension.
            view3D.LegendBox.SurfaceScales.ScaleSizeDim1 *= 2;
            view3D.LegendBox.Visible = true;
            view3D.LegendBox.ShowCheckboxes = false;
            view3D.LegendBox.ShowIcons = false;
            view3D.LegendBox.AllowUserInteraction = false;
            view3D.LegendBox.Shadow.Visible = false;
            view3D.LegendBox.Position = LegendBoxPosition.TopRight;

            view3D.OrientationArrows.Visible = false;

            var model = new MeshModel(view3D);

            // The mesh file is read relative to the current directory, like the index JSON.
            model.LoadFromFile(Environment.CurrentDirectory + "\\data\\brain-cortex-blue-smaller-new.obj");
            model.RenderingOrder = MeshModelRenderingOrder.Model_Wireframe;
            model.Size.SetValues(140, 140, 140);
            model.Position.SetValues(0, -10, 1);
            model.Rotation.SetValues(-20, 0, 0);
            model.Fill = true;
            model.Wireframe = true;
            model.WireframeLineColor = DefaultColor;
            model.AllowUserInteraction = false;

            // Subscribed before the model is added so the first geometry build is not missed; the
            // handler unsubscribes itself after that first call.
            model.GeometryConstructed += model_GeometryConstructed;
            view3D.MeshModels.Add(model);
            _model = model;

            _dataPointSeries = new PointLineSeries3D(view3D)
            {
                PointStyle =
                {
                    Shape3D = PointShape3D.Sphere
                },
                LineVisible = false,
                Visible = false,
                IndividualPointColors = true
            };
            _dataPointSeries.AllowUserInteraction = true;
            _dataPointSeries.PointStyle.Size3D.SetValues(2, 2, 2);
            _dataPointSeries.Highlight = Highlight.None;

            _dataPointSeries.PointStyle.Shape2D.Shape = Shape.Triangle;
            _dataPointSeries.PointStyle.Shape2D.GradientFill = GradientFillPoint.None;
            _dataPointSeries.PointStyle.Shape2D.Width = 1;
            _dataPointSeries.PointStyle.Shape2D.Height = 1;
            _dataPointSeries.ShowInLegendBox = false;
            _dataPointSeries.Tag = "TODO: unknwon for what ?";


            view3D.PointLineSeries3D.Add(_dataPointSeries);

            // Empty placeholders at positions 1 and 2 so _updateBoxes can assign into those slots
            // by index.
            var pointLineSeries = new PointLineSeries3D(view3D) { Tag = "All points", Visible = false, ShowInLegendBox = false };
            view3D.PointLineSeries3D.Add(pointLineSeries);

            var selectedArea = new PointLineSeries3D(view3D) { Tag = "Selected Area points", Visible = false, ShowInLegendBox = false };
            view3D.PointLineSeries3D.Add(selectedArea);



            _chart.EndUpdate();
        }

        /// <summary>
        /// Setting the atlas refills the region list and pair grid via UpdateAtlas.
        /// </summary>
        public static readonly DependencyProperty DesikanKillianyAtlasProperty = DependencyProperty.Register("DesikanKillianyAtlas", typeof(BrainModelAtlas), typeof(StimulationTargetingBrainModelControl), new PropertyMetadata(DesikanKillianyPropertyChangedCallback));
        public BrainModelAtlas DesikanKillianyAtlas
        {
            get => (BrainModelAtlas)GetValue(DesikanKillianyAtlasProperty);
            set => SetValue(DesikanKillianyAtlasProperty, value);
        }

        /// <summary>
        /// Runs once when the mesh geometry is first built: stores the vertex X array, whose length
        /// drives all per-vertex arrays, and computes fill and wireframe colors directly without
        /// going through the dispatcher.
        /// </summary>
        private void model_GeometryConstructed(object sender, GeometryConstructedEventArgs e)
        {
            e.Mesh.GeometryConstructed -= model_GeometryConstructed;
            _originalColors = new int[e.X.Length];
            for (int index = 0; index < _originalColors.Length; index++)
            {
                _originalColors[index] = -1;
            }
            _modelGeometryX = e.X;

            if (_modelGeometryX == null || !_modelGeometryX.Any())
            { 
                return;
            }
            _customColors = CalculateColorsByPalette();
            SetFill();
            SetWireframe();

        }

        /// <summary>
        /// Pushes the current per-vertex fill colors to the mesh inside a begin/end update.
        /// </summary>
        private void SetFill()
        {
            _chart.BeginUpdate();
            _model.UpdateFillColors(_customColors);
            _chart.EndUpdate();
        }

        /// <summary>
        /// Applies the current wireframe colors, substituting the defaults when none have been
        /// computed yet.
        /// </summary>
        private void SetWireframe()
        {
            _chart.BeginUpdate();
            if (_customWireFrameColors == null)
            {
                _customWireFrameColors = _defaultWireFrameColors;
            }
            _model.UpdateWireframeColors(_customWireFrameColors);
            _chart.EndUpdate();
        }

        /// <summary>
        /// Computes one ARGB fill color per mesh vertex: vertex ch looks up its row through
        /// _indices, the row's value is mapped between min and max, and vertices outside a selected
        /// atlas area get alpha 127 instead of TransparencyAdj. Returns a one-element array when
        /// data is missing, and also replaces _customWireFrameColors with a fresh zero-filled array
        /// of vertex length.
        /// </summary>
        private int[] CalculateColorsByPalette()
        {
            if (BrainColors == null || Locations == null)
            {
                return new int[1];
            }

            //Make sure that only one thread is calculating colors at a time
            lock (_lock)
            {
                int modelCount = _modelGeometryX.Length;
                var customColors = new int[modelCount];
                _customWireFrameColors = new int[modelCount];

                var geometry = BrainColors.ToList();
                
                //Check if geometry is valid
                if (CollectionHelper.IsNullOrEmpty(geometry))
                {
                    return new int[1];
                }

                if (CollectionHelper.IsNullOrEmpty(geometry[0]))
                {
                    return new int[1];
                }

                var source = geometry.Select(x => x[0]).ToList();

                var minValue = source.Min();
                var maxValue = source.Max();

                // Row count of Locations; used only to size the cached point list.
                var count = Locations.GetUpperBound(0) + 1;


                //Check and build the point locations list
                if (_pointLocations == null || _pointLocations.Count < count)
                {
                    _pointLocations = new List<PointDouble3D>();
                    for (var i = 0; i < count; i++)
                    {
                        var x = Locations[i, 0];
                        var z = Locations[i, 2];
                        var y = Locations[i, 1];
                        var pointDouble = new PointDouble3D(x, z, y);
                        _pointLocations.Add(pointDouble);
                    }
                }

                //Calculate the colors only for those indices that were used in the model
                var selectedAreaName = DesikanKillianyList.SelectedItem?.ToString();
                var selectedAtlasArea = (DesikanKillianyAtlas?.Areas?.FirstOrDefault(x => x.Name == selectedAreaName));

                // Guards the lookup below: every vertex must have exactly one entry in the index
                // map.
                if (_indices.Count != modelCount)
                {
                    throw new Exception("Stimulation Targeting Brain Model Indeces and indices from JSON file do not match.");
                }


                for (var ch = 0; ch < modelCount; ch++)
                {
                    // Throws KeyNotFoundException if the map lacks vertex ch, and source[index]
                    // throws if the row lies beyond the values list.
                    var index = _indices[ch]; //verified for this specific model
                    //for the model, the signal value on the index is the same as the signal value on the model vertex
                    Color color = _colorMap.Map2Color(source[index], minValue, maxValue);
                    int alpha = (int)TransparencyAdj; //255 for full opacity on chars
                    //if index is in selectedAtlasArea.VoxelIndices, then alpha = 255, otherwise alpha = 127


                    if (selectedAtlasArea != null)
                    {
                        //Don't include in the selected area, keep the alpha half transparent
                        if (selectedAtlasArea.VoxelIndices.All(x => x != index))
                        {
                            // Vertices whose row is not among the area's voxel indices are drawn
                            // half transparent.
                            alpha = 127;
                        }
                    }

                    // Combines the chosen alpha with the mapped color into an int, e.g. alpha 127
                    // with pure red gives 0x7FFF0000.
                    customColors[ch] = System.Drawing.Color.FromArgb(alpha, color.ToWinFormsColor()).ToArgb();
                }

                //Set colors on the legend box that matches the colors from the color map
                _setLegendBoxSurfaceGridContourPalette(maxValue, minValue);

                return customColors;
            }
        }

        /// <summary>
        /// Computes wireframe colors that show only the named area: vertices whose row is in the
        /// area get alpha 255 and all others alpha 0. If no area has that name every vertex stays
        /// opaque, and missing data returns the default colors.
        /// </summary>
        private int[] _calculateWireframeColorsByPalette(string areaName)
        {
            if (BrainColors == null || Locations == null)
            {
                return _defaultWireFrameColors;
            }

            //Make sure that only one thread is calculating colors at a time
            lock (_lock)
            {
                int modelCount = _modelGeometryX.Length;
                var customColors = new int[modelCount];

                var geometry = BrainColors.ToList();

                //Check if geometry is valid
                if (CollectionHelper.IsNullOrEmpty(geometry))
                {
                    return _defaultWireFrameColors;
                }

                if (CollectionHelper.IsNullOrEmpty(geometry[0]))
                {
                    return _defaultWireFrameColors;
                }

                var source = geometry.Select(x => x[0]).ToList();

                var minValue = source.Min();
                var maxValue = source.Max();

                //Calculate the colors only for those indices that were used in the model
                var selectedAtlasArea = DesikanKillianyAtlas?.Areas?.FirstOrDefault(x => x.Name == areaName);

                for (var ch = 0; ch < modelCount; ch++)
                {
                    var index = _indices[ch];
                    //for the model, the signal value on the index is the same as the signal value on the model vertex
                    Color color = _colorMap.Map2Color(source[index], minValue, maxValue);

                    int alpha = 255; //255 for full opacity on chars


                    if (selectedAtlasArea != null)
                    {
                        //Don't include in the selected area, keep the wireframe hidden
                        if (selectedAtlasArea.VoxelIndices.All(x => x != index))
                        {
                            alpha = 0;
                        }
                    }
                    customColors[ch] = System.Drawing.Color.FromArgb(alpha, color.ToWinFormsColor()).ToArgb();
                }
                return customColors;
            }
        }

        /// <summary>
        /// Detaches both charts from their host grids before disposing them and clears the fields
        /// so later calls see null.
        /// </summary>
        public void Dispose()
        {
            chartGrid.Children.Clear();
            chartBarsGrid.Children.Clear();
            _chart?.Dispose();
            _chart = null;
            _chartBars?.Dispose();
            _chartBars = null;
        }

        /// <summary>
        /// Builds a fully opaque color from three components; alpha is fixed at 255.
        /// </summary>
        public static Color ColorFromArgb(byte r, byte g, byte b)
        {
            return Color.FromArgb(255, r, g, b);
        }

        #region Desikan-Killiany Atlas

        private static void DesikanKillianyPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (StimulationTargetingBrainModelControl)d;
            instance.UpdateAtlas();
        }

        /// <summary>
        /// Refills the region list from the targeting helper's regions, not from the atlas areas,
        /// selects the atlas's Selected entry and loads the pair grid for that region. It reads
        /// Areas directly, so the atlas must be non-null.
        /// </summary>
        private void UpdateAtlas()
        {
            if (DesikanKillianyAtlas.Areas.Any())
            {
                DesikanKillianyList.Items.Clear();
                TargetingData targetingData = _targetingHelper.GetTargetingData();
                for (var i = 0; i < targetingData.Regions.Length; i++)
                {
                    DesikanKillianyList.Items.Add(targetingData.Regions[i]);
                }
                DesikanKillianyList.SelectedItem = DesikanKillianyAtlas.Selected;
                DesikanKillianyList.Items.Refresh();

                // If the atlas's Selected entry is not in the list, SelectedIndex is -1 and that
                // value is used as the power index.
                stimulationTargetingPairs.ItemsSource = _getAreaPowers(DesikanKillianyList.SelectedIndex);
                stimulationTargetingPairs.SelectedIndex = 0;

            }
        }

        #endregion

        #region Latest Data Colors

        private static void LatestActivityCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (StimulationTargetingBrainModelControl)d;
            instance.UpdateLatestActivity();
        }

        private void UpdateLatestActivity()
        {


        }

        #endregion

        #region Events

        /// <summary>
        /// Bubbling routed event raised after a pair is chosen; its Source carries the chosen
        /// pair's index as a string.
        /// </summary>
        public static readonly RoutedEvent ChangedSelectedAtlasAreaEvent = EventManager.RegisterRoutedEvent(
            "ChangedSelectedAtlasArea", RoutingStrategy.Bubble, typeof(EventHandler<RoutedEventArgs>),
            typeof(StimulationTargetingBrainModelControl));

        public event RoutedEventHandler ChangedSelectedAtlasArea
        {
            add => AddHandler(ChangedSelectedAtlasAreaEvent, value);
            remove => RemoveHandler(ChangedSelectedAtlasAreaEvent, value);
        }

        #endregion

        /// <summary>
        /// Remembers the grid row chosen before a region switch so the same pair stays selected
        /// under the new region.
        /// </summary>
        private int _stimulationTargetingPairsTableLastSelectedIndex = 0;

        /// <summary>
        /// On a region change, reloads the pair grid with powers for that region and restores the
        /// previously chosen row.
        /// </summary>
        private void DesikanKillianyList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count==0) {
                return;
            }

            // This is a reference comparison against the empty string instance.
            if (DesikanKillianyList.SelectionBoxItem == (object)string.Empty) {
                return;
            }

            if(this.stimulationTargetingPairs.SelectedIndex>-1){
                _stimulationTargetingPairsTableLastSelectedIndex = this.stimulationTargetingPairs.SelectedIndex;
            }
           
            //Update acc to new area
            int areaIndex = DesikanKillianyList.Items.IndexOf(e.AddedItems[0]);
            
            stimulationTargetingPairs.ItemsSource = _getAreaPowers(areaIndex);

            //Don't clear the selection but restore to the last selected index
            stimulationTargetingPairs.SelectedIndex = _stimulationTargetingPairsTableLastSelectedIndex;
        }

        /// <summary>
        /// One grid row per electrode pair holding that pair's power for the region; formatting
        /// with "N3" and parsing back rounds to three decimals, e.g. 1.23456 becomes 1.235.
        /// </summary>
        private List<StimulationTargetingTableData> _getAreaPowers(int areaIndex)
        {
            return _targetingHelper.GetTargetingData().Pairs
                                   .Select(p => new StimulationTargetingTableData
                                   {
                                       Electrode1 = p.Electrode1,
                                       Electrode2 = p.Electrode2,
                                       Power = Convert.ToDouble(p.Powers[areaIndex].ToString("N3"))
                                   }).ToList();
        }

        #region Chart Bars

        /// <summary>
        /// Builds the horizontal bar chart with one custom Y tick per region; tick value
        /// regions.Length - i puts the first region at the top, e.g. with N regions region 0 sits
        /// at N and the last at 1.
        /// </summary>
        private void _createChartBars()
        {
            _chartBars?.Dispose();
            _chartBars = new LightningChart();

            _chartBars.BeginUpdate();
            _chartBars.ChartName = "Bars chart";

            _chartBars.Title.Text = "Area Powers";
            _chartBars.ViewXY.XAxes[0].ZoomingEnabled = false;
            _chartBars.ViewXY.YAxes[0].ZoomingEnabled = false;
            _chartBars.ViewXY.XAxes[0].Title.Text = "Power";
            _chartBars.ViewXY.YAxes[0].SetRange(0, 69);
            _chartBars.ViewXY.YAxes[0].Title.Text = "Area";

            _chartBars.ViewXY.YAxes[0].LabelsFont.Size = 10.0;
            _chartBars.ViewXY.XAxes[0].ZoomingEnabled = false;

            var regions = _targetingHelper.GetTargetingData().Regions;

            for (var i = 0; i < regions.Length; i++)
            {
                var tick = new CustomAxisTick(_chartBars.ViewXY.YAxes[0]);
                tick.AxisValue = regions.Length - i;
                tick.LabelText = regions[i];
                tick.Color = Color.FromArgb(35, 255, 255, 255);
                _chartBars.ViewXY.YAxes[0].CustomTicks.Add(tick);
            }
            _chartBars.ViewXY.YAxes[0].InvalidateCustomTicks();
            _chartBars.ViewXY.YAxes[0].AutoFormatLabels = false;
            _chartBars.ViewXY.YAxes[0].CustomTicksEnabled = true;


            _chartBars.ViewXY.BarViewOptions.Grouping = BarsGrouping.Grouped;
            //Set bars orientation.
            _chartBars.ViewXY.BarViewOptions.Orientation = BarsOrientation.Horizontal;

            _chart.ViewXY.AxisLayout.AxisGridStrips = XYAxisGridStrips.VerticalAxisGridStrips;

            _chartBars.ViewXY.LegendBoxes[0].Visible = false;

            _chartBars.EndUpdate();

            chartBarsGrid.Children.Add(_chartBars);

        }

        /// <summary>
        /// Refills the bar chart with the selected pair's power per region, one BarSeries per
        /// region placed at the same location as its tick. The region name goes into the value's
        /// Tag, which the hover handlers use to pick the area. The X range runs from the smallest
        /// power to the largest plus 0.2 so the longest bar has room for its label.
        /// </summary>
        private void _setChartBarsData()
        {
            var selected = stimulationTargetingPairs.SelectedItem as StimulationTargetingTableData;
            // Matches the grid row back to its pair by both electrode names; a row with no
            // matching pair leaves this null.
            var expectedSelectedPair = _targetingHelper.GetTargetingData().Pairs.FirstOrDefault(p => p.Electrode1 == selected.Electrode1 && p.Electrode2 == selected.Electrode2);
            var newPowers = expectedSelectedPair.Powers;
            var regions = _targetingHelper.GetTargetingData().Regions;
            var count = regions.Length;

            _chartBars.BeginUpdate();

            _chartBars.ViewXY.XAxes[0].SetRange(newPowers.Min(), newPowers.Max() + 0.2);
            _chartBars.ViewXY.BarSeries.Clear();

            for (int i = 0; i < count; i++)
            {
                var values = new BarSeriesValue[] { new BarSeriesValue()
                {
                    Value = newPowers[i],
                    Location = count-i,
                    Tag = regions[i],
                    Text=string.Empty,
                } };
                var barSeries = new BarSeries(_chartBars.ViewXY, _chartBars.ViewXY.XAxes[0], _chartBars.ViewXY.YAxes[0]);
                barSeries.Fill.Color = Color.FromArgb(255, 19, 145, 188);
                barSeries.Fill.GradientFill = GradientFill.Solid;
                barSeries.BarThickness = 5;
                barSeries.LabelStyle.Angle = 0.0;
                barSeries.LabelStyle.HorizAlign = BarsTitleHorizontalAlign.Outer;
                barSeries.LabelStyle.Outside = true;
                barSeries.Values = values;

                barSeries.MouseOverOn += _mouseOverOnEventHandler;
                barSeries.MouseOverOff += _mouseOverOffEventHandler;

                _chartBars.ViewXY.BarSeries.Add(barSeries);
            }


            _chartBars.EndUpdate();
        }

        /// <summary>
        /// On hover shows the bar's value to three decimals and redraws the wireframe so only that
        /// bar's region is visible.
        /// </summary>
        private void _mouseOverOnEventHandler(object sender, MouseEventArgs e)
        {
            //Get selected bar
            BarSeries barSeries=sender as BarSeries;

            //Update text and values on the selected bar
            _chartBars.BeginUpdate();
            barSeries.Values[0].Text = barSeries.Values[0].Value.ToString("N3");
            _chartBars.EndUpdate();
            _customWireFrameColors = _calculateWireframeColorsByPalette(barSeries.Values[0].Tag as string);
            SetWireframe();
        }
        /// <summary>
        /// On leaving a bar clears its label and restores the default wireframe colors.
        /// </summary>
        private void _mouseOverOffEventHandler(object sender, MouseEventArgs e)
        {
            BarSeries barSeries = sender as BarSeries;

            //Reset text and values on the selected bar
            _chartBars.BeginUpdate();
            barSeries.Values[0].Text = string.Empty;
            _chartBars.EndUpdate();

            _customWireFrameColors = _defaultWireFrameColors;
            SetWireframe();
        }


        #endregion
        /// <summary>
        /// Maps an electrode position into the chart's coordinate space: X and Y are swapped with a
        /// sign change, then scaled and offset. Net result X' = Y / 2.2, Y' = -1.3 X / 2.1 + 4, Z'
        /// = Z / 2.1 - 18, e.g. (0, 22, 21) becomes (10, 4, -8).
        /// </summary>
        private Zalbezo.Common.DataTypes.Analysis.ElectrodeLocation _adjustLocation(Zalbezo.Common.DataTypes.Analysis.ElectrodeLocation electrodeLocation)
        {
            var adjustedElectrodeLocation = new ElectrodeLocation
            {
                X = -1 * electrodeLocation.Y,
                Y = electrodeLocation.X,
                Z = electrodeLocation.Z
            };
            adjustedElectrodeLocation.X = (-1 * adjustedElectrodeLocation.X / 2.2);
            adjustedElectrodeLocation.Y = adjustedElectrodeLocation.Y / 2.1 * (-1.3) + 4.0;
            adjustedElectrodeLocation.Z = (adjustedElectrodeLocation.Z / 2.1) - 18.0;
            return adjustedElectrodeLocation;
        }

        /// <summary>
        /// When a pair is chosen, draws both electrodes as blue spheres with labels, notifies
        /// listeners, then refreshes boxes, mesh colors and the bar chart for that pair.
        /// </summary>
        private void _stimulationTargetingPairs_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            if ((stimulationTargetingPairs.SelectedItem as StimulationTargetingTableData) == null)
                return;
            var selected = stimulationTargetingPairs.SelectedItem as StimulationTargetingTableData;
            var elec1 = ElectrodeLocation.Factory(selected.Electrode1);
            var elec2 = ElectrodeLocation.Factory(selected.Electrode2);

            _chart.BeginUpdate();

            //Add selected vertices
            var adjustedElec1 = _adjustLocation(elec1);
            var adjustedElec2 = _adjustLocation(elec2);

            var pointLineSeries = _createSpheres(true,
                                            new[]
                                            {
                                                new SeriesPoint3D(adjustedElec1.X, adjustedElec1.Z, adjustedElec1.Y, Colors.Blue, 2.0f, selected.Electrode1),
                                                new SeriesPoint3D(adjustedElec2.X, adjustedElec2.Z, adjustedElec2.Y, Colors.Blue, 2.0f, selected.Electrode2)
                                            });
            // Up to three series means only the base slots exist, so the electrode series is added
            // as index 3; afterwards it is replaced in place.
            if (_chart.View3D.PointLineSeries3D.Count <= 3)
            {
                _chart.View3D.PointLineSeries3D.Add(pointLineSeries);
            }
            else
            {
                _chart.View3D.PointLineSeries3D[3] = pointLineSeries;
            }


            // Replacing the whole annotation list drops the previous pair's labels.
            _chart.View3D.Annotations = new List<Annotation3D>
            {
                _createElectrodeAnnotation(adjustedElec1.X, adjustedElec1.Y, adjustedElec1.Z, selected.Electrode1),
                _createElectrodeAnnotation(adjustedElec2.X, adjustedElec2.Y, adjustedElec2.Z, selected.Electrode2)
            };
            _chart.EndUpdate();

            RaiseEvent(new RoutedEventArgs(ChangedSelectedAtlasAreaEvent, StimulationTargetingPairsSelectedIndex.ToString()));

            _updateBoxes();
            UpdateColors();
            UpdateLatestActivity();

            _setChartBarsData();
        }
        /// <summary>
        /// Creates a text label located and targeted at the same point with no arrow ends; like the
        /// points, it passes coordinates as (x, z, y) so the third value runs along the chart's Y
        /// axis.
        /// </summary>
        private Annotation3D _createElectrodeAnnotation(double xValue, double yValue, double zValue, string text)
        {
            var annotation = new Annotation3D
            {
                LocationCoordinateSystem = CoordinateSystem.AxisValues,
                LocationAxisValues = new PointDoubleXYZ(xValue, zValue, yValue),
                Text = text,
                TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues,
                TargetAxisValues = new PointDoubleXYZ(xValue, zValue, yValue),
                Style = AnnotationStyle.RightArrow,
                TextStyle = new AnnotationTextStyle { Color = Colors.White },
                ArrowStyleBegin = ArrowStyle.None,
                ArrowStyleEnd = ArrowStyle.None,
                AllowUserInteraction = false
            };
            return annotation;
        }
    }
}
