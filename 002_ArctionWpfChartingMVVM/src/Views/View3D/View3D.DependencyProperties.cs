using System;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.TypeConverters;

#pragma warning disable CA1416 // This call site is reachable on all platforms.
namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
    /// <summary>
    /// 3D view class.
    /// </summary>
    [global::System.Serializable, TypeConverter(typeof(GeneralTypeConverter))]
    [Description("3D view class.")]
    public partial class View3D : View3DBase
    {
        #region Dependency properties

        #region Charting lights

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the Lights property.
        /// </summary>
        public static readonly DependencyProperty LightsProperty = DependencyProperty.Register("Lights", typeof(Light3DCollection), typeof(View3D), new PropertyMetadata(null, (s, e) => {

            View3D view = s as View3D;
            Light3DCollection value = e.NewValue as Light3DCollection;
            Light3DCollection oldValue = e.OldValue as Light3DCollection;

            // Every change handler compares the old and new values by reference. Setting the same
            // collection instance again causes no re-wiring and no redraw. Setting a new instance
            // with the same contents does cause both.
            if (oldValue != value)
            {
                // The area panels keep their own reference to the light collection, so they follow
                // this property without having to read it back.
                view.m_areaPanels.m_lightCollection = value;

                // Redraw is requested before the lights are pushed to the solution. ApplyLights3D
                // still runs even when the redraw request is only queued.
                view.Invalidate(true, true);

                // Lights can only be applied once both the solution and the chart panel exist.
                // Before that, only the stored reference on the area panels is updated.
                if (view.m_areaPanels.m_solution != null && view.m_chartPanel != null)
                {
                    // Lights is read through the property getter here, which already returns the
                    // new value at this point.
                    view.m_areaPanels.m_solution.ApplyLights3D(view.Lights);
                }
            }
        }));

        /// <summary>
        /// Gets or sets the list of lights.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets the list of lights. This is a dependency property.")]
        public Light3DCollection Lights
        {
            get => GetValue(View3D.LightsProperty) as Light3DCollection;
            set => SetValue(View3D.LightsProperty, value);
        }

        #endregion

        #region Axes 3D

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the XAxisPrimary3D property.
        /// </summary>
        public static readonly DependencyProperty XAxisPrimary3DProperty = DependencyProperty.Register("XAxisPrimary3D", typeof(AxisX3D), typeof(View3D), new PropertyMetadata(null, (s, e) => {

            // All six axis properties share one handler, so attach and detach behaviour is the
            // same for every axis slot.
            ChartTools.OnAxisPropertyChanged(s, e);
        }));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the XAxisSecondary3D property.
        /// </summary>
        public static readonly DependencyProperty XAxisSecondary3DProperty = DependencyProperty.Register("XAxisSecondary3D", typeof(AxisX3D), typeof(View3D), new PropertyMetadata(null, (s, e) => {

            ChartTools.OnAxisPropertyChanged(s, e);
        }));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the YAxisPrimary3D property.
        /// </summary>
        public static readonly DependencyProperty YAxisPrimary3DProperty = DependencyProperty.Register("YAxisPrimary3D", typeof(AxisY3D), typeof(View3D), new PropertyMetadata(null, (s, e) => {

            ChartTools.OnAxisPropertyChanged(s, e);
        }));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the YAxisSecondary3D property.
        /// </summary>
        public static readonly DependencyProperty YAxisSecondary3DProperty = DependencyProperty.Register("YAxisSecondary3D", typeof(AxisY3D), typeof(View3D), new PropertyMetadata(null, (s, e) => {

            ChartTools.OnAxisPropertyChanged(s, e);
        }));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the ZAxisPrimary3D property.
        /// </summary>
        public static readonly DependencyProperty ZAxisPrimary3DProperty = DependencyProperty.Register("ZAxisPrimary3D", typeof(AxisZ3D), typeof(View3D), new PropertyMetadata(null, (s, e) => {

            ChartTools.OnAxisPropertyChanged(s, e);
        }));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the ZAxisSecondary3D property.
        /// </summary>
        public static readonly DependencyProperty ZAxisSecondary3DProperty = DependencyProperty.Register("ZAxisSecondary3D", typeof(AxisZ3D), typeof(View3D), new PropertyMetadata(null, (s, e) => {

            ChartTools.OnAxisPropertyChanged(s, e);
        }));


        /// <summary>
        /// Gets or sets primary X axis for 3D view.
        /// This is a dependency property.
        /// </summary>
        [Category("Axes 3D"), Description("Gets or sets primary X axis for 3D view. This is a dependency property.")]
        public virtual AxisX3D XAxisPrimary3D
        {
            get => (AxisX3D)GetValue(View3D.XAxisPrimary3DProperty);
            set => SetValue(View3D.XAxisPrimary3DProperty, value);
        }

        /// <summary>
        /// Gets or sets secondary X axis for 3D view.
        /// This is a dependency property.
        /// </summary>
        [Category("Axes 3D"), Description("Gets or sets secondary X axis for 3D view. This is a dependency property.")]
        public virtual AxisX3D XAxisSecondary3D
        {
            get => (AxisX3D)GetValue(View3D.XAxisSecondary3DProperty);
            set => SetValue(View3D.XAxisSecondary3DProperty, value);
        }

        /// <summary>
        /// Gets or sets primary Y axis for 3D view.
        /// This is a dependency property.
        /// </summary>
        [Category("Axes 3D"), Description("Gets or sets primary Y axis for 3D view. This is a dependency property.")]
        public virtual AxisY3D YAxisPrimary3D
        {
            get => (AxisY3D)GetValue(View3D.YAxisPrimary3DProperty);
            set => SetValue(View3D.YAxisPrimary3DProperty, value);
        }

        /// <summary>
        /// Gets or sets secondary Y axis for 3D view.
        /// This is a dependency property.
        /// </summary>
        [Category("Axes 3D"), Description("Gets or sets secondary Y axis for 3D view. This is a dependency property.")]
        public virtual AxisY3D YAxisSecondary3D
        {
            get => (AxisY3D)GetValue(View3D.YAxisSecondary3DProperty);
            set => SetValue(View3D.YAxisSecondary3DProperty, value);
        }

        /// <summary>
        /// Gets or sets primary Z axis for 3D view.
        /// This is a dependency property.
        /// </summary>
        [Category("Axes 3D"), Description("Gets or sets primary Z axis for 3D view. This is a dependency property.")]
        public virtual AxisZ3D ZAxisPrimary3D
        {
            get => (AxisZ3D)GetValue(View3D.ZAxisPrimary3DProperty);
            set => SetValue(View3D.ZAxisPrimary3DProperty, value);
        }

        /// <summary>
        /// Gets or sets secondary Z axis for 3D view.
        /// This is a dependency property.
        /// </summary>
        [Category("Axes 3D"), Description("Gets or sets secondary Z axis for 3D view. This is a dependency property.")]
        public virtual AxisZ3D ZAxisSecondary3D
        {
            get => (AxisZ3D)GetValue(View3D.ZAxisSecondary3DProperty);
            set => SetValue(View3D.ZAxisSecondary3DProperty, value);
        }

        #endregion

        #region Walls

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the WallOnLeft property.
        /// </summary>
        public static readonly DependencyProperty WallOnLeftProperty = DependencyProperty.Register("WallOnLeft", typeof(WallYZ), typeof(View3D), new PropertyMetadata(null, (s, e) => {

            View3D scolorBand3D = s as View3D;

            WallYZ wall = e.NewValue as WallYZ;
            WallYZ oldWall = e.OldValue as WallYZ;

            if (oldWall != wall)
            {
                // Before a wall is used in this view, any sharing link to a 3D view is cleared on
                // both the outgoing wall and the incoming one. Each part is checked for null
                // first, so a wall without a link, or a link with no target, is left untouched.
                if (oldWall != null && oldWall.SharedWith3DView != null && oldWall.SharedWith3DView.Target != null)
                {
                    oldWall.SharedWith3DView.Target = null;
                }
                if (wall != null && wall.SharedWith3DView != null && wall.SharedWith3DView.Target != null)
                {
                    wall.SharedWith3DView.Target = null;
                }

                // Setting the wall to null also lands here and triggers a full redraw. A view with
                // the wall removed is valid.
                scolorBand3D.Invalidate(true, true);
            }
        }));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the WallOnRight property.
        /// </summary>
        public static readonly DependencyProperty WallOnRightProperty = DependencyProperty.Register("WallOnRight", typeof(WallYZ), typeof(View3D), new PropertyMetadata(null, (s, e) => {

            View3D scolorBand3D = s as View3D;

            WallYZ wall = e.NewValue as WallYZ;
            WallYZ oldWall = e.OldValue as WallYZ;

            if (oldWall != wall)
            {
                if (oldWall != null && oldWall.SharedWith3DView != null && oldWall.SharedWith3DView.Target != null)
                {
                    oldWall.SharedWith3DView.Target = null;
                }
                if (wall != null && wall.SharedWith3DView != null && wall.SharedWith3DView.Target != null)
                {
                    wall.SharedWith3DView.Target = null;
                }

                scolorBand3D.Invalidate(true, true);
            }
        }));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the WallOnBack property.
        /// </summary>
        public static readonly DependencyProperty WallOnBackProperty = DependencyProperty.Register("WallOnBack", typeof(WallXY), typeof(View3D), new PropertyMetadata(null, (s, e) => {

            View3D scolorBand3D = s as View3D;

            WallXY wall = e.NewValue as WallXY;
            WallXY oldWall = e.OldValue as WallXY;

            if (oldWall != wall)
            {
                if (oldWall != null && oldWall.SharedWith3DView != null && oldWall.SharedWith3DView.Target != null)
                {
                    oldWall.SharedWith3DView.Target = null;
                }
                if (wall != null && wall.SharedWith3DView != null && wall.SharedWith3DView.Target != null)
                {
                    wall.SharedWith3DView.Target = null;
                }

                scolorBand3D.Invalidate(true, true);
            }
        }));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the WallOnFront property.
        /// </summary>
        public static readonly DependencyProperty WallOnFrontProperty = DependencyProperty.Register("WallOnFront", typeof(WallXY), typeof(View3D), new PropertyMetadata(null, (s, e) => {

            View3D scolorBand3D = s as View3D;

            WallXY wall = e.NewValue as WallXY;
            WallXY oldWall = e.OldValue as WallXY;

            if (oldWall != wall)
            {
                if (oldWall != null && oldWall.SharedWith3DView != null && oldWall.SharedWith3DView.Target != null)
                {
                    oldWall.SharedWith3DView.Target = null;
                }
                if (wall != null && wall.SharedWith3DView != null && wall.SharedWith3DView.Target != null)
                {
                    wall.SharedWith3DView.Target = null;
                }

                scolorBand3D.Invalidate(true, true);
            }
        }));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the WallOnTop property.
        /// </summary>
        public static readonly DependencyProperty WallOnTopProperty = DependencyProperty.Register("WallOnTop", typeof(WallXZ), typeof(View3D), new PropertyMetadata(null, (s, e) => {

            View3D scolorBand3D = s as View3D;

            WallXZ wall = e.NewValue as WallXZ;
            WallXZ oldWall = e.OldValue as WallXZ;

            if (oldWall != wall)
            {
                if (oldWall != null && oldWall.SharedWith3DView != null && oldWall.SharedWith3DView.Target != null)
                {
                    oldWall.SharedWith3DView.Target = null;
                }
                if (wall != null && wall.SharedWith3DView != null && wall.SharedWith3DView.Target != null)
                {
                    wall.SharedWith3DView.Target = null;
                }

                scolorBand3D.Invalidate(true, true);
            }
        }));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the WallOnBottom property.
        /// </summary>
        public static readonly DependencyProperty WallOnBottomProperty = DependencyProperty.Register("WallOnBottom", typeof(WallXZ), typeof(View3D), new PropertyMetadata(null, (s, e) => {

            View3D scolorBand3D = s as View3D;

            WallXZ wall = e.NewValue as WallXZ;
            WallXZ oldWall = e.OldValue as WallXZ;

            if (oldWall != wall)
            {
                if (oldWall != null && oldWall.SharedWith3DView != null && oldWall.SharedWith3DView.Target != null)
                {
                    oldWall.SharedWith3DView.Target = null;
                }
                if (wall != null && wall.SharedWith3DView != null && wall.SharedWith3DView.Target != null)
                {
                    wall.SharedWith3DView.Target = null;
                }

                scolorBand3D.Invalidate(true, true);
            }
        }));


        /// <summary>
        /// Gets or sets left wall.
        /// This is a dependency property.
        /// </summary>
        [Category("Walls"), Description("Gets or sets left wall. This is a dependency property.")]
        public WallYZ WallOnLeft
        {
            get => (WallYZ)GetValue(View3D.WallOnLeftProperty);
            set => SetValue(View3D.WallOnLeftProperty, value);
        }

        /// <summary>
        /// Gets or sets right wall.
        /// This is a dependency property.
        /// </summary>
        [Category("Walls"), Description("Gets or sets right wall. This is a dependency property.")]
        public WallYZ WallOnRight
        {
            get => (WallYZ)GetValue(View3D.WallOnRightProperty);
            set => SetValue(View3D.WallOnRightProperty, value);
        }

        /// <summary>
        /// Gets or sets back wall.
        /// This is a dependency property.
        /// </summary>
        [Category("Walls"), Description("Gets or sets back wall. This is a dependency property.")]
        public WallXY WallOnBack
        {
            get => (WallXY)GetValue(View3D.WallOnBackProperty);
            set => SetValue(View3D.WallOnBackProperty, value);
        }

        /// <summary>
        /// Gets or sets front wall.
        /// This is a dependency property.
        /// </summary>
        [Category("Walls"), Description("Gets or sets front wall. This is a dependency property.")]
        public WallXY WallOnFront
        {
            get => (WallXY)GetValue(View3D.WallOnFrontProperty);
            set => SetValue(View3D.WallOnFrontProperty, value);
        }

        /// <summary>
        /// Gets or sets top wall (ceiling).
        /// This is a dependency property.
        /// </summary>
        [Category("Walls"), Description("Gets or sets top wall (ceiling). This is a dependency property.")]
        public WallXZ WallOnTop
        {
            get => (WallXZ)GetValue(View3D.WallOnTopProperty);
            set => SetValue(View3D.WallOnTopProperty, value);
        }

        /// <summary>
        /// Gets or sets bottom wall (floor).
        /// This is a dependency property.
        /// </summary>
        [Category("Walls"), Description("Gets or sets bottom wall (floor). This is a dependency property.")]
        public WallXZ WallOnBottom
        {
            get => (WallXZ)GetValue(View3D.WallOnBottomProperty);
            set => SetValue(View3D.WallOnBottomProperty, value);
        }

        #endregion

        #region Clip contents

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the ClipContents property.
        /// </summary>
        public static readonly DependencyProperty ClipContentsProperty = DependencyProperty.Register("ClipContents", typeof(bool), typeof(View3D), new PropertyMetadata(false, (s, e) => {

            View3D view = s as View3D;
            bool value = (bool)e.NewValue;

            // The clip flag only reaches the model renderer once the chart panel exists. Before
            // that, the value lives only in the dependency property.
            if (view.m_chartPanel != null)
            {
                view.m_areaPanels.m_solution.MeshModels.m_models3D.ClipContent((bool)e.NewValue);
            }

            // Change notification is raised on every change, even when the flag cannot yet be
            // applied to the renderer.
            view.OnPropertyChange("ClipContents");

            //Redraw
            view.Invalidate(true, true);

        }));

        /// <summary>
        /// Gets or sets if clip series and Meshmodel inside space limited axis ranges.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if clip series and Meshmodel inside space limited axis ranges. This is a dependency property."), DefaultValue(false)]
        public bool ClipContents
        {
            get => (bool)GetValue(View3D.ClipContentsProperty);
            set => SetValue(View3D.ClipContentsProperty, value);
        }

        #endregion

        #region Charting3DColection

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the SurfaceMeshSeries3D property.
        /// </summary>
        public static readonly DependencyProperty SurfaceMeshSeries3DProperty = DependencyProperty.Register("SurfaceMeshSeries3D", typeof(SurfaceMeshSeries3DCollection), typeof(View3D), new PropertyMetadata(null, (s, e) => {
            
            View3D view = s as View3D;

            SurfaceMeshSeries3DCollection value = e.NewValue as SurfaceMeshSeries3DCollection;
            SurfaceMeshSeries3DCollection oldValue = e.OldValue as SurfaceMeshSeries3DCollection;

            if (oldValue != value)
            {
                // The solution's series collection only keeps a reference to the bound collection;
                // it does not hold a copy. A null value is passed on as it is.
                view.m_areaPanels.m_solution.SurfaceMeshSeries3DCollection.SetSeriesCollectionRef(value);
          
                view.Invalidate(true, true);
            }
        }));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the SurfaceGridSeries3D property.
        /// </summary>
        public static readonly DependencyProperty SurfaceGridSeries3DProperty = DependencyProperty.Register("SurfaceGridSeries3D", typeof(SurfaceGridSeries3DCollection), typeof(View3D), new PropertyMetadata(null, (s, e) => {
        
            View3D view = s as View3D;

            SurfaceGridSeries3DCollection value = e.NewValue as SurfaceGridSeries3DCollection;
            SurfaceGridSeries3DCollection oldValue = e.OldValue as SurfaceGridSeries3DCollection;

            if (oldValue != value)
            {
                view.m_areaPanels.m_solution.SurfaceGridSeries3DCollection.SetSeriesCollectionRef(value);
              
                view.Invalidate(true, true);
            }
        }));


        /// <summary>
        /// The <see cref="DependencyProperty"/> for the WaterfallSeries3DProperty property.
        /// </summary>
        public static readonly DependencyProperty WaterfallSeries3DProperty = DependencyProperty.Register("WaterfallSeries3D", typeof(WaterfallSeries3DCollection), typeof(View3D), new PropertyMetadata(null, (s, e) => {
        
            View3D view = s as View3D;

            WaterfallSeries3DCollection value = e.NewValue as WaterfallSeries3DCollection;
            WaterfallSeries3DCollection oldValue = e.OldValue as WaterfallSeries3DCollection;

            if (oldValue != value)
            {
                view.m_areaPanels.m_solution.WaterfallSeries3DCollection.SetSeriesCollectionRef(value);

                view.Invalidate(true, true);
            }
        }));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the PointLineSeries3D property.
        /// </summary>
        public static readonly DependencyProperty PointLineSeries3DProperty = DependencyProperty.Register("PointLineSeries3D", typeof(PointLineSeries3DCollection), typeof(View3D), new PropertyMetadata(null, (s, e) => {
        
            View3D view = s as View3D;

            PointLineSeries3DCollection value = e.NewValue as PointLineSeries3DCollection;
            PointLineSeries3DCollection oldValue = e.OldValue as PointLineSeries3DCollection;

            if (oldValue != value)
            {
                view.m_areaPanels.m_solution.PointLineSeries3DCollection.SetSeriesCollectionRef(value);

                view.Invalidate(true, true);
            }
        }));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the BarSeries3D property.
        /// </summary>
        public static readonly DependencyProperty BarSeries3DProperty = DependencyProperty.Register("BarSeries3D", typeof(BarSeries3DCollection), typeof(View3D), new PropertyMetadata(null, (s, e) => {
        
            View3D view = s as View3D;

            BarSeries3DCollection value = e.NewValue as BarSeries3DCollection;
            BarSeries3DCollection oldValue = e.OldValue as BarSeries3DCollection;

            if (oldValue != value)
            {
                view.m_areaPanels.m_solution.BarSeries3DCollection.SetSeriesCollectionRef(value);

                view.Invalidate(true, true);
            }
        }));


        /// <summary>
        /// The <see cref="DependencyProperty"/> for the MeshModels property.
        /// </summary>
        public static readonly DependencyProperty MeshModelsProperty = DependencyProperty.Register("MeshModels", typeof(MeshModelCollection), typeof(View3D), new PropertyMetadata(null, (s, e) => {
        
            View3D view = s as View3D;

            MeshModelCollection value = e.NewValue as MeshModelCollection;
            MeshModelCollection oldValue = e.OldValue as MeshModelCollection;

            if (oldValue != value)
            {
                // Ownership moves by reference: the old collection is unhooked from this view
                // before the new one is hooked in. This keeps one collection from pointing at two
                // views at once.
                if (oldValue != null)
                {
                    oldValue.View = null;
                }
                if (value != null)
                {
                    value.View = view;
                }
                view.Invalidate(true, true);
            }
        }));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the Rectangles property.
        /// </summary>
        public static readonly DependencyProperty RectanglesProperty = DependencyProperty.Register("Rectangles", typeof(Rectangle3DCollection), typeof(View3D), new PropertyMetadata(null, (s, e) => {
        
            View3D view = s as View3D;

            Rectangle3DCollection value = e.NewValue as Rectangle3DCollection;
            Rectangle3DCollection oldValue = e.OldValue as Rectangle3DCollection;

            if (oldValue != value)
            {
                view.m_areaPanels.m_solution.Rectangle3DCollection.SetSeriesCollectionRef(value);

                view.Invalidate(true, true);
            }
        }));



        /// <summary>
        /// The <see cref="DependencyProperty"/> for the Annotations property.
        /// </summary>
        public static readonly DependencyProperty AnnotationsProperty = DependencyProperty.Register("Annotations", typeof(Annotation3DCollection), typeof(View3D), new PropertyMetadata(null, (s, e) => {
        
            View3D view = s as View3D;

            Annotation3DCollection value = e.NewValue as Annotation3DCollection;
            Annotation3DCollection oldValue = e.OldValue as Annotation3DCollection;

            if (oldValue != value)
            {
                view.m_areaPanels.m_solution.Annotation3DCollection.SetSeriesCollectionRef(value);

                view.Invalidate(true, true);
            }
        }));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the Polygons property.
        /// </summary>
        public static readonly DependencyProperty PolygonsProperty = DependencyProperty.Register("Polygons", typeof(Polygon3DCollection), typeof(View3D), new PropertyMetadata(null, (s, e) => {
        
            View3D view = s as View3D;

            Polygon3DCollection value = e.NewValue as Polygon3DCollection;
            Polygon3DCollection oldValue = e.OldValue as Polygon3DCollection;

            if (oldValue != value)
            {
                view.m_areaPanels.m_solution.Polygon3DCollection.SetSeriesCollectionRef(value);

                view.Invalidate(true, true);
            }
        }));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the VolumeModels property.
        /// </summary>
        public static readonly DependencyProperty VolumeModelsProperty = DependencyProperty.Register("VolumeModels", typeof(VolumeModelCollection), typeof(View3D), new PropertyMetadata(null, (s, e) => {
        
            View3D view = s as View3D;

            VolumeModelCollection value = e.NewValue as VolumeModelCollection;
            VolumeModelCollection oldValue = e.OldValue as VolumeModelCollection;

            if (oldValue != value)
            {
                // The view's own field is updated first, so code that reads the volume list during
                // attach already sees the new collection.
                view.m_listVolumeModels = value;

                // The old collection has its weak reference to the view cleared before
                // DetachFromView runs. This means the detach logic no longer sees this view as its
                // owner.
                if (oldValue != null)
                {
                    oldValue.m_viewRef.Target = null;
                    oldValue.DetachFromView();
                }
                if (value != null)
                {
                    // The view reference is set before AttachToView, and each model is reset for
                    // this view afterwards, so the models start without state left over from a
                    // previous view.
                    value.m_viewRef.Target = view;
                    value.AttachToView();

                    foreach (VolumeModel series in value)
                    {
                        series.ResetForNewView(view);
                    }
                }

                // Volume models are refreshed through NotifyChanged rather than Invalidate, and
                // this also covers the case where the collection is set to null.
                view.NotifyChanged(0u, null);
            }
        }));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the BarViewOptions property.
        /// </summary>
        public static readonly DependencyProperty BarViewOptionsProperty = DependencyProperty.Register("BarViewOptions", typeof(BarViewOptions3D), typeof(View3D), new PropertyMetadata(null, OnBarViewOptionsChanged));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the OrientationArrows property.
        /// </summary>
        public static readonly DependencyProperty OrientationArrowsProperty = DependencyProperty.Register("OrientationArrows", typeof(OrientationArrowsOptions3D), typeof(View3D), new PropertyMetadata(null, OnOrientationArrowsChanged));

        /// <summary>
        /// Gets or sets SurfaceMeshSeries list.
        /// This is a dependency property.
        /// </summary>
        [Category("ChartSeries3D"), Description("Gets or sets SurfaceMeshSeries list. This is a dependency property.")]
        public SurfaceMeshSeries3DCollection SurfaceMeshSeries3D
        {
            get => GetValue(View3D.SurfaceMeshSeries3DProperty) as SurfaceMeshSeries3DCollection;
            set => SetValue(View3D.SurfaceMeshSeries3DProperty, value);
        }

        /// <summary>
        /// Gets or sets SurfaceGridSeries list.
        /// This is a dependency property.
        /// </summary>
        [Category("ChartSeries3D"), Description("Gets or sets SurfaceGridSeries list. This is a dependency property.")]
        public SurfaceGridSeries3DCollection SurfaceGridSeries3D
        {
            get => GetValue(View3D.SurfaceGridSeries3DProperty) as SurfaceGridSeries3DCollection;
            set => SetValue(View3D.SurfaceGridSeries3DProperty, value);
        }

        /// <summary>
        /// Gets or sets WaterfallSeries list.
        /// This is a dependency property.
        /// </summary>
        [Category("ChartSeries3D"), Description("Gets or sets WaterfallSeries list. This is a dependency property.")]
        public WaterfallSeries3DCollection WaterfallSeries3D
        {
            get => GetValue(View3D.WaterfallSeries3DProperty) as WaterfallSeries3DCollection;
            set => SetValue(View3D.WaterfallSeries3DProperty, value);
        }


        /// <summary>
        /// Gets or sets PointLineSeries list.
        /// This is a dependency property.
        /// </summary>
        [Category("ChartSeries3D"), Description("Gets or sets PointLineSeries list. This is a dependency property.")]
        public PointLineSeries3DCollection PointLineSeries3D
        {
            get => (PointLineSeries3DCollection)GetValue(View3D.PointLineSeries3DProperty);
            set => SetValue(View3D.PointLineSeries3DProperty, value);
        }

        /// <summary>
        /// Gets or sets BarSeries list.
        /// This is a dependency property.
        /// </summary>
        [Category("ChartSeries3D"), Description("Gets or sets BarSeries list. This is a dependency property.")]
        public BarSeries3DCollection BarSeries3D
        {
            get => GetValue(View3D.BarSeries3DProperty) as BarSeries3DCollection;
            set => SetValue(View3D.BarSeries3DProperty, value);
        }


        /// <summary>
        /// Gets or sets MeshModel list.
        /// This is a dependency property.
        /// </summary>
        [Category("ChartSeries3D"), Description("Gets or sets MeshModel list. This is a dependency property.")]
        public MeshModelCollection MeshModels
        {
            get => GetValue(View3D.MeshModelsProperty) as MeshModelCollection;
            set => SetValue(View3D.MeshModelsProperty, value);
        }

        /// <summary>
        /// Gets or sets Rectangle3D list.
        /// This is a dependency property.
        /// </summary>
        [Category("ChartSeries3D"), Description("Gets or sets Rectangle3D list. This is a dependency property.")]
        public Rectangle3DCollection Rectangles
        {
            get => GetValue(View3D.RectanglesProperty) as Rectangle3DCollection;
            set => SetValue(View3D.RectanglesProperty, value);
        }


        /// <summary>
        /// Gets or sets list of annotations.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets list of annotations. This is a dependency property.")]
        public Annotation3DCollection Annotations
        {
            get => GetValue(View3D.AnnotationsProperty) as Annotation3DCollection;
            set => SetValue(View3D.AnnotationsProperty, value);
        }

        /// <summary>
        /// Gets or sets list of polygons.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets list of polygons. This is a dependency property.")]
        public Polygon3DCollection Polygons
        {
            get => GetValue(View3D.PolygonsProperty) as Polygon3DCollection;
            set => SetValue(View3D.PolygonsProperty, value);
        }

        /// <summary>
        /// Gets or sets VolumeModel list.
        /// This is a dependency property.
        /// </summary>
        [Category("ChartSeries3D"), Description("Gets or sets VolumeModel list. This is a dependency property.")]
        public VolumeModelCollection VolumeModels
        {
            get => GetValue(View3D.VolumeModelsProperty) as VolumeModelCollection;
            set => SetValue(View3D.VolumeModelsProperty, value);
        }

        /// <summary>
        /// Gets or sets bar view options.
        /// This is a dependency property.
        /// </summary>
        [Category("ChartSeries3D"), Description("Gets or sets bar view options. This is a dependency property.")]
        public BarViewOptions3D BarViewOptions
        {
            get => (BarViewOptions3D)GetValue(View3D.BarViewOptionsProperty);
            set => SetValue(View3D.BarViewOptionsProperty, value);
        }

        /// <summary>
        /// Gets or sets orientation arrows options.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets orientation arrows options. This is a dependency property.")]
        public OrientationArrowsOptions3D OrientationArrows
        {
            get => (OrientationArrowsOptions3D)GetValue(View3D.OrientationArrowsProperty);
            set => SetValue(View3D.OrientationArrowsProperty, value);
        }

        #endregion

        #region LegendBox3D

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the LegendBox property.
        /// </summary>
        public static readonly DependencyProperty LegendBoxProperty = DependencyProperty.Register("LegendBox", typeof(LegendBox3D), typeof(View3D), new PropertyMetadata(null, (s, e) => {

            View3D view = s as View3D;

            LegendBox3D value = e.NewValue as LegendBox3D;
            LegendBox3D oldValue = e.OldValue as LegendBox3D;

            // The legend box is unhooked from the old view and hooked to the new one in that
            // order, so at any moment it has at most one owner view.
            if (oldValue != value)
            {
                // Remove from the old view.
                if (null != oldValue)
                {
                    oldValue.View3D = null;
                }

                // Assign to the new view.
                if (null != value)
                {
                    value.View3D = view;
                }

                // Invalidate the View
                view.Invalidate(true, true);
            }
        }));

        /// <summary>
        /// Gets or sets legend box for 3D view.
        /// This is a dependency property.
        /// </summary>
        [Category("LegendBox3D"), Description("Gets or sets legend box for 3D view. This is a dependency property.")]
        public LegendBox3D LegendBox
        {
            get => (LegendBox3D)GetValue(View3D.LegendBoxProperty);
            set => SetValue(View3D.LegendBoxProperty, value);
        }

        #endregion

        #region Zoom, pan and rotation options

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the ZoomPanOptions property.
        /// </summary>
        public static readonly DependencyProperty ZoomPanOptionsProperty = DependencyProperty.Register("ZoomPanOptions", typeof(ZoomPanOptions3D), typeof(View3D), new PropertyMetadata(null, (s, e) => {

            View3D view = s as View3D;

            ZoomPanOptions3D value = e.NewValue as ZoomPanOptions3D;
            ZoomPanOptions3D oldValue = e.OldValue as ZoomPanOptions3D;

            // The zoom and pan options follow the same order as the legend box: the old options
            // are detached first and the new ones attached second.
            if (oldValue != value)
            {
                // Remove from the old view.
                if (null != oldValue)
                {
                    oldValue.View = null;
                }

                // Assign to the new view.
                if (null != value)
                {
                    value.View = view;
                }

                // Invalidate the View
                view.Invalidate(true, true);
            }
        }));

        /// <summary>
        /// Gets or sets zoom, pan and rotation options.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets zoom, pan and rotation options. This is a dependency property.")]
        public ZoomPanOptions3D ZoomPanOptions
        {
            get => (ZoomPanOptions3D)GetValue(View3D.ZoomPanOptionsProperty);
            set => SetValue(View3D.ZoomPanOptionsProperty, value);
        }


        #endregion

        #region FrameBox

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the FrameBox property.
        /// </summary>
        public static readonly DependencyProperty FrameBoxProperty = DependencyProperty.Register("FrameBox", typeof(FrameBox), typeof(View3D), new PropertyMetadata(null, (s, e) => {
            View3D view = s as View3D;

            FrameBox value = e.NewValue as FrameBox;
            FrameBox oldValue = e.OldValue as FrameBox;

            // A frame box change only triggers a redraw; no ownership link is set on the frame box
            // object.
            if (oldValue != value)
            {
                view.Invalidate(true, true);
            }
        }));

        /// <summary>
        /// Framebox that shows the graph area, in extension to walls.
        /// </summary>
        [Description("Framebox that shows the graph area, in extension to walls.")]
        public FrameBox FrameBox
        {
            get => (FrameBox)GetValue(View3D.FrameBoxProperty);
            set => base.SetValue(View3D.FrameBoxProperty, value);
        }
        #endregion

        #endregion

        /// <summary>
        /// Freezable needs this override to make a fresh View3D when it copies or clones the view.
        /// Returning a base-class instance here would make the casts in ClonePrivates yield null.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new View3D();
        }

        /// <summary>
        /// Copies the non-dependency-property state when the view is cloned through
        /// Freezable.Clone. The base call runs first so the base class can copy its own private
        /// state before this class's fields are set.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            var source = sourceFreezable as View3D;
            // State flags and the counter are value fields, so assigning them copies them.
            m_stateFlags = source.m_stateFlags;
            xmiix = source.xmiix;
            m_iCountOfOnMouseMoveCoordOnSameLocation = source.m_iCountOfOnMouseMoveCoordOnSameLocation;
            // The legend box and the zoom/pan options are deep-cloned, so the copy does not share
            // these objects with the source. When the source has none, the field on the copy is
            // left as it is.
            if (source.m_legendBox3D != null)
            {
                m_legendBox3D = (LegendBox3D)source.m_legendBox3D.Clone();
            }

            if (source.m_zoomPanOptions != null)
            {
                m_zoomPanOptions = (ZoomPanOptions3D)source.m_zoomPanOptions.Clone();
            }
        }
    }
}
#pragma warning restore CA1416 // This call site is reachable on all platforms.
