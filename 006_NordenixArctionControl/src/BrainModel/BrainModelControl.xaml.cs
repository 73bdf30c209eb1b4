using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Series3D;
using Arction.Wpf.Charting.Views.View3D;
using Zalbezo.Common.Inverse.SourceModel;
using Zalbezo.Common.Inverse.SourceModel.Atlas;
using Zalbezo.Common.Inverse.SourceModel.LCMV5003Model;
using Newtonsoft.Json;
using Prism.Commands;
using Color = System.Windows.Media.Color;

namespace Nordenix.Arction.Control.BrainModel
{
    /// <summary>
    /// Interaction logic for BrainModelControl.xaml
    /// </summary>
    public partial class BrainModelControl
    {
        public BrainModelControl()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// View model for the custom <see cref="LightningChart"/> chart displayed in the <see cref="BrainModelControl"/>.
    /// </summary>
    public class BrainModelControlViewModel
    {
        #region Fields

        // Control hosting the chart.
        private BrainModelControl _control;

        // LCX Chart.
        private LightningChart _chart;

        //define color for non-highlited areas. Should be single fref source nof color.
        private static readonly Color DefaultColor = ColorFromArgb(100, 100, 100);

        //get voxel index mapping.
        private Dictionary<int, int> _indices = new Dictionary<int, int>();

        //List of Atlas areas from the Brain Model.
        private List<AtlasArea> _areas;

        // Brain model.
        private MeshModel _model;

        // Brain model geometry.
        private float[] _modelGeometryX;

        //List of currently selected areas.
        private List<AtlasArea> _selectedAreas;

        public bool _reAddChartToControl { get; }

        /// <summary>
        /// Gets or sets the command to execute when the control owning this view model is loaded.
        /// </summary>
        public ICommand OnLoadedCommandDef { get; set; }

        /// <summary>
        /// Raised once the brain model geometry has been constructed.
        /// </summary>
        public event EventHandler OnLoadedEvent;

        #endregion

        #region Instance management

        /// <summary>
        /// Creates an instance of <see cref="BrainModelControlViewModel"/>.
        /// </summary>
        public BrainModelControlViewModel(bool reAddChartToControl)
        {
            // The command parameter is the control itself, so the view model needs no reference to
            // it until the control has loaded.
            OnLoadedCommandDef = new DelegateCommand<BrainModelControl>(_onLoadedCommand);
            _reAddChartToControl = reAddChartToControl;

            _selectedAreas = new List<AtlasArea>();

            // Retrieve the voxel/index mapping.
            var filePath = Environment.CurrentDirectory + "\\data\\LCMV5003BrainLocationIndices.json";

            // A missing mapping file fails construction outright, because every later recolor
            // looks up each geometry vertex in this dictionary.
            if (System.IO.File.Exists(filePath))
            {
                using var r = new System.IO.StreamReader(filePath);
                var json = r.ReadToEnd();
                _indices = JsonConvert.DeserializeObject<Dictionary<int, int>>(json);
            }
            else
            {
                throw new Exception("Stimulation Targeting Brain Model JSON file not found.");
            }

            // Failures here are written to the console and rethrown, so the caller still sees the
            // construction fail.
            try
            {
                var LCMV = new LCMV5003Calculator();
                // Calculate list of areas.
                _areas = LCMV.Atlases[0].Areas;
                // Initialize the chart.
                _createChart();
            }
            catch (Exception cause)
            {
                Console.WriteLine(cause);
                throw;
            }
        }

        // Attach the chart to the loaded control.
        private void _onLoadedCommand(BrainModelControl control)
        {
            // Without re-adding enabled, only the first load attaches a chart; with it, every load
            // builds a fresh chart and swaps it into the grid.
            if (_control != null && !_reAddChartToControl) return;

            _control = control;
            // Rebuilding the chart disposes the previous one, so the grid is cleared before the
            // new chart is added.
            _createChart();

            if (_chart != null)
            {
                _control.chartGrid.Children.Clear();
                _control.chartGrid.Children.Add(_chart);
            }
        }

        /// <summary>
        /// Detaches the chart from the control and disposes it once idle.
        /// </summary>
        public void Dispose()
        {
            // The chart is removed from the visual tree first, then disposed when the chart is
            // idle.
            _control?.chartGrid.Children.Clear();
            var chart = _chart;
            LightningChartHelper.DisposeWhenIdle(chart, () =>
            {
                // The field is cleared only if it still holds the chart being disposed, so a chart
                // created in the meantime is kept.
                if (_chart == chart)
                {
                    _chart = null;
                }
            });
        }

        /// <summary>
        /// Creates an opaque color from its red, green and blue components.
        /// </summary>
        public static Color ColorFromArgb(byte r, byte g, byte b)
        {
            return Color.FromArgb(255, r, g, b);
        }

        #endregion

        #region Model Updates

        //Toggle area depending upon current selection
        public void SelectArea(string areaName, bool isSelected)
        {
            // Colors cannot be built until the mesh geometry exists; calls made before then change
            // nothing, not even the selection.
            if (_modelGeometryX == null) return;
            var modelGeometryLength = _modelGeometryX.Length;
            var customFillColors = new int[modelGeometryLength];
            var customWireframeColors = new int[modelGeometryLength];

            // An unknown or empty name leaves the selection as it is and simply repaints the
            // current state.
            var area = _areas?.FirstOrDefault(x => x.AreaName == areaName);

            if (area != null)
            {
                if (isSelected)
                {
                    _addToSelectedArea(area);
                }
                else
                {
                    _removeFromSelectedArea(area);
                }
            }

            // An area listed twice contributes its voxels twice; that only repeats entries in the
            // lookup list.
            List<int> selectedAndIntersectionVoxelIndex =
                _selectedAreas.SelectMany(area => area.VoxelIndices).ToList();

            for (var i = 0; i < modelGeometryLength; ++i)
            {
                // Every vertex index from 0 to the geometry length must be a key in the mapping,
                // or this throws.
                var index = _indices[i]; //index of voxel
                var color = DefaultColor;
                // Unselected vertices get a fully transparent wireframe and a fill at alpha 100
                // out of 255, so the cortex stays faintly visible.
                var alpha = 0;
                var fillAlpha = 100;

                // This is a linear search per vertex, so cost grows with vertex count times
                // selected voxel count.
                if (selectedAndIntersectionVoxelIndex.Contains(index))
                {
                    alpha = 255;
                    fillAlpha = 255;
                    // Selected Voxel
                    color = ColorFromArgb(255, 255, 0);
                }

                // Set wire frame color
                customWireframeColors[i] =
                    System.Drawing.Color.FromArgb(alpha, color.ToWinFormsColor()).ToArgb();

                // Set fill color
                customFillColors[i] =
                    System.Drawing.Color.FromArgb(fillAlpha, color.ToWinFormsColor()).ToArgb();
            }

            _updateColors(customWireframeColors, customFillColors);
        }

        //Toggle for display of entire set of areas. Used for "Select All" type case.
        public void SelectAllAreas(bool isSelected)
        {
            if (_modelGeometryX == null) return;
            var modelGeometryLength = _modelGeometryX.Length;
            var customFillColors = new int[modelGeometryLength];
            var customWireframeColors = new int[modelGeometryLength];

            // This check comes after the arrays are allocated, so a null area list returns without
            // any recolor.
            if (_areas == null) return;

            //select or deselect all areas.
            if (isSelected)
            {
                foreach (var area in _areas)
                {
                    if (area != null)
                    {
                        _addToSelectedArea(area);
                    }
                }
            }
            else
            {
                foreach (var area in _areas)
                {
                    if (area != null)
                    {
                        _removeFromSelectedArea(area);
                    }
                }
            }

            List<int> selectedAndIntersectionVoxelIndex =
                _selectedAreas.SelectMany(area => area.VoxelIndices).ToList();

            for (var i = 0; i < modelGeometryLength; ++i)
            {
                var index = _indices[i]; //index of voxel
                var color = DefaultColor;
                var alpha = 0;
                var fillAlpha = 100;

                if (selectedAndIntersectionVoxelIndex.Contains(index))
                {
                    alpha = 255;
                    fillAlpha = 255;
                    // Selected Voxel
                    color = ColorFromArgb(255, 255, 0);
                }

                // Set wire frame color
                customWireframeColors[i] =
                    System.Drawing.Color.FromArgb(alpha, color.ToWinFormsColor()).ToArgb();

                // Set fill color
                customFillColors[i] =
                    System.Drawing.Color.FromArgb(fillAlpha, color.ToWinFormsColor()).ToArgb();
            }

            _updateColors(customWireframeColors, customFillColors);
        }

        //Add provided area to internal list of selected areas. Don't add if fthe area is already in the list.
        private void _addToSelectedArea(AtlasArea atlasArea)
        {
            // Areas are matched by name, not by reference, so two area objects with the same name
            // count as one selection.
            if (_selectedAreas.Any(sa => sa.AreaName.Equals(atlasArea.AreaName)) == false)
            {
                //only load elements that aren't already present
                _selectedAreas.Add(atlasArea);
            }
        }

        //Remove from list. Don't do so if it doesn't exist in the selected set
        private void _removeFromSelectedArea(AtlasArea atlasArea)
        {
            if (_selectedAreas.Any(sa => sa.AreaName.Equals(atlasArea.AreaName)))
            {
                //remove from list if it has already been selected
                _selectedAreas.RemoveAll(sa => sa.AreaName.Equals(atlasArea.AreaName));
            }
        }

        /// <summary>
        /// Update colors for Wireframe and Filled representation.
        /// </summary>
        /// <param name="customWireframeColors">Colors for Wireframe representation.</param>
        /// <param name="customFillColors">Colors for filled representation.</param>
        private void _updateColors(int[] customWireframeColors, int[] customFillColors)
        {
            // Both color arrays are applied inside one update so the chart redraws once.
            _chart.BeginUpdate();
            _model.UpdateWireframeColors(customWireframeColors);
            _model.UpdateFillColors(customFillColors);
            _chart.EndUpdate();
        }

        // Store the geometry once the model is built and apply the initial colors.
        private void model_GeometryConstructed(object sender, GeometryConstructedEventArgs e)
        {
            // Unsubscribing first makes the initial coloring and the loaded event run once per
            // mesh.
            e.Mesh.GeometryConstructed -= model_GeometryConstructed;
            _modelGeometryX = e.X;
            // The empty name matches no area, so this only paints the current selection onto the
            // new geometry.
            SelectArea(string.Empty, true);
            OnLoadedEvent?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Chart configuration

        /// <summary>
        /// Creates and configures the chart.
        /// </summary>
        private void _createChart()
        {
            // The old chart is disposed when idle, so any caller holding it must not use it afterwards.
            if (_chart != null)
            {
                _control?.chartGrid.Children.Remove(_chart);
                _chart.DisposeWhenIdle();
            }
            _chart = new LightningChart();

            // Initialize the chart view.
            _chart.BeginUpdate();
            LightningChartHelper.SetChartDefaultRenderingOptions(_chart);
            _chart.ActiveView = ActiveView.View3D;
            _chart.ChartBackground.Color = ColorFromArgb(30, 30, 30);

            //Title
            _chart.Title.Visible = false;
            _chart.ChartName = "Brain";

            //3D View
            View3D view = _chart.View3D;
            view.FrameBox.Style = FrameBox.FrameBoxStyle.Off;
            view.SetPredefinedLightingScheme(LightingScheme.MoreColors);
            // Dividing the minimum view distance by 5 lets the camera move closer to the model.
            view.Camera.MinimumViewDistance /= 5;
            view.Camera.SetEulerAngles(10, 0, 0);

            //Axes
            view.XAxisPrimary3D.Visible = false;
            view.YAxisPrimary3D.Visible = false;
            view.ZAxisPrimary3D.Visible = false;
            view.XAxisPrimary3D.SetRange(-50, 50);
            view.YAxisPrimary3D.SetRange(-50, 50);
            view.ZAxisPrimary3D.SetRange(-50, 50);
            view.YAxisPrimary3D.Units.Text = "CSD";

            //Walls
            foreach (WallBase wall in view.GetWalls())
            {
                wall.Visible = false;
            }

            //LegendBox
            view.LegendBox.Visible = false;
            view.OrientationArrows.Visible = false;

            //Add the brain model
            _model = new MeshModel(view);
            _model.LoadFromFile(Environment.CurrentDirectory + "\\data\\brain-cortex-blue-smaller-new.obj");
            // Alpha-dependent order is needed because unselected vertices are semi-transparent and
            // selected ones opaque.
            _model.RenderingOrder = MeshModelRenderingOrder.AlphaDependent;
            _model.Size.SetValues(140, 140, 140);
            _model.Position.SetValues(0, -10, 1);
            _model.Rotation.SetValues(-20, 0, 0);
            _model.Fill = true;
            _model.Wireframe = true;
            _model.WireframeLineColor = DefaultColor;
            _model.AllowUserInteraction = false;
            // Colors can only be set once this event supplies the geometry; until then selection
            // calls do nothing.
            _model.GeometryConstructed += model_GeometryConstructed;

            // Add to models.
            view.MeshModels.Add(_model);

            // Add point-sets for various subsets of Atlas Areas
            // 1. Points that intersect with chosen Atlas Area
            var intersection = new PointLineSeries3D(view)
            {
                PointStyle =
                {
                    Shape3D = PointShape3D.Sphere
                },
                LineVisible = false,
                Visible = false,
                IndividualPointColors = true,
                AllowUserInteraction = true
            };

            intersection.PointStyle.Size3D.SetValues(2, 2, 2);
            intersection.Highlight = Highlight.None;
            intersection.PointStyle.Shape2D.Shape = Shape.Circle;
            intersection.PointStyle.Shape2D.GradientFill = GradientFillPoint.None;
            intersection.PointStyle.Shape2D.Width = 1.0d;
            intersection.PointStyle.Shape2D.Height = 1.0d;
            intersection.ShowInLegendBox = false;
            intersection.Tag = $"TODO: unknwon for what ?";
            view.PointLineSeries3D.Add(intersection);

            // 2. All Points  (includes points that don't intersect with Atlas Area)
            var pointBlackOutSet = new PointLineSeries3D(view)
            {
                Tag = "All points",
                Visible = false,
                ShowInLegendBox = false
            };
            view.PointLineSeries3D.Add(pointBlackOutSet);
            
            // 3. Points that only belong to the outside the selected Atlas Area
            var pointVoxelSet = new PointLineSeries3D(view)
            {
                Tag = "Selected Area points",
                Visible = false,
                ShowInLegendBox = false
            };

            view.PointLineSeries3D.Add(pointVoxelSet);

            _chart.EndUpdate();
        }

        #endregion
    }
}
