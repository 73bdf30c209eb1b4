/*
 * Defines the X axis of a 3D view, keeping its placement (Location) and orientation plane
 * (Orientation) as WPF dependency properties mirrored into the internal fields m_location and
 * m_orientationPlane. When either property changes, its callback compares the new value with the
 * cached field and returns if they match. Otherwise it stores the value, discards cached draw data
 * with FreeDrawData and then notifies the owner. The parameterless constructor builds an unowned
 * primary axis, which CreateInstanceCore returns for Freezable copying.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM.Axes
{
    /// <summary>
    /// 3D X-axis.
    /// </summary>
    [Serializable, TypeConverter(typeof(GeneralTypeConverter))]
    [Description("3D X-axis.")]
    public class AxisX3D : Axis3DBase
    {
        #region Constructors

        /// <summary>
        /// Passes a null owner and marks the axis primary, with the dimension fixed to X.
        /// </summary>
        public AxisX3D() : base(null, true, AxisDimension3D.X)	{}

        /// <summary>
        /// Only ownership and the primary flag vary; the base always receives the X dimension.
        /// </summary>
        public AxisX3D(View3DBase owner, bool isPrimary) : base(owner, isPrimary, AxisDimension3D.X)
        {
        }

        #endregion Constructors

        //Location.
        internal AxisXLocation3D                m_location;

        //Orientation.
        internal PlaneXAxis3D                   m_orientationPlane;

        #region Dependency Properties

        /// <summary>
        /// BottomFront matches the DefaultValue attribute on Location.
        /// </summary>
        public static readonly DependencyProperty LocationProperty = DependencyProperty.Register(
            nameof(Location),
            typeof(AxisXLocation3D),
            typeof(AxisX3D),
            new PropertyMetadata(AxisXLocation3D.BottomFront, OnLocationChanged));

        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            nameof(Orientation),
            typeof(PlaneXAxis3D),
            typeof(AxisX3D),
            new PropertyMetadata(PlaneXAxis3D.XY, OnOrientationChanged));

        #endregion

        #region Dependency Properties Change Notifications

        internal static void OnLocationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast holds because this callback is registered only for AxisX3D.
            AxisX3D pobj = (AxisX3D)d;
            AxisXLocation3D v = (AxisXLocation3D)e.NewValue;
            // Comparing with the cached field rather than e.OldValue skips the free-and-notify
            // work whenever the field already holds the new value.
            if (pobj.m_location == v)
            { return; }

            pobj.m_location = v;
            // Draw data is freed before the owner is notified, so the owner's reaction cannot
            // reuse geometry built for the old location.
            pobj.FreeDrawData();
            pobj.NotifyOwnerChanged(0, null);
        }

        /// <summary>
        /// Follows the same compare, store, free, notify order as OnLocationChanged, for the
        /// orientation plane.
        /// </summary>
        internal static void OnOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisX3D pobj = (AxisX3D)d;
            PlaneXAxis3D v = (PlaneXAxis3D)e.NewValue;
            if (pobj.m_orientationPlane == v)
            { return; }

            pobj.m_orientationPlane = v;
            pobj.FreeDrawData();
            pobj.NotifyOwnerChanged(0, null);
        }

        #endregion Dependency Properties Change Notifications

        #region Properties

        /// <summary>
        /// Gets or sets set location manually.
        /// This selection is ignored when AutoLocation is used.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets set location manually. This selection is ignored when AutoLocation is used. This is a dependency property.")]
        [DefaultValue(AxisXLocation3D.BottomFront)]
        public AxisXLocation3D Location
        {
            // Setting through SetValue is what fires OnLocationChanged and keeps m_location in
            // step.
            get { return (AxisXLocation3D)GetValue(LocationProperty); }
            set { SetValue(LocationProperty, value); }
        }

        /// <summary>
        /// Gets or sets orientation plane of the axis bar and ticks.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets orientation plane of the axis bar and ticks. This is a dependency property.")]
        [DefaultValue(PlaneXAxis3D.XY)]
        public PlaneXAxis3D Orientation
        {
            get { return (PlaneXAxis3D)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        #endregion Properties

        #region Freezable

        /// <summary>
        /// Freezable cloning asks for a blank instance here and then copies property values onto
        /// it.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new AxisX3D();
        }

        #endregion
    }
}
