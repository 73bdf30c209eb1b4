namespace Arction.WinForms.Charting.Axes
{
    using System;
    using System.ComponentModel;
    using Arction.WinForms.Charting;
    using Arction.WinForms.Charting.Designer;
    using Arction.WinForms.Charting.Views.View3D;
    using Arction.WinForms.Charting.TypeConverters;

    /// <summary>
    /// 3D Z <see cref="AxisBase"/> component.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("3D Z axis.")]
    public class AxisZ3D : Axis3DBase
    {
        #region Fields
        /// <summary>
        /// The initializer must stay in step with the DefaultValue attribute on Location, or the
        /// designer will serialize a value that is already the default.
        /// </summary>
        internal AxisZLocation3D m_location = AxisZLocation3D.BottomRight;

        /// <summary>
        /// Must match the DefaultValue attribute on Orientation for the same reason.
        /// </summary>
        internal PlaneZAxis3D m_orientationPlane = PlaneZAxis3D.YZ;
        #endregion Fields

        #region - Constructors -
        /// <summary>
        /// Constructor block for AxisZ3D
        /// </summary>
        public AxisZ3D() : base(null, true, AxisDimension3D.Z) {}
        /// <summary>
        /// Constructor block for AxisZ3D
        /// </summary>
        public AxisZ3D(View3DBase owner, bool isPrimary) : base(owner, isPrimary, AxisDimension3D.Z) {}
        #endregion - Constructors -


        /// <summary>
        /// See <see cref="IChartNode.Dispose()"/>.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // No resources of its own; the base class releases everything.
            base.Dispose(disposing);
        }


        #region Properties

        /// <summary>
        /// Manually set location. This selection is ignored when AutoLocation is used.
        /// </summary>
        [DefaultValue(AxisZLocation3D.BottomRight)]
        [Description("Manually set location. This selection is ignored when AutoLocation is used.")]
        public AxisZLocation3D Location
        {
            get
            {
                return m_location;
            }
            set
            {
                m_location = value;
                // Changing the corner invalidates cached geometry, which is dropped before
                // listeners are told to redraw.
                FreeDrawData();
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Orientation plane of the axis bar and ticks.
        /// </summary>
        [DefaultValue(PlaneZAxis3D.YZ)]
        [Description("Orientation plane of the axis bar and ticks.")]
        public PlaneZAxis3D Orientation
        {
            get
            {
                return m_orientationPlane;
            }
            set
            {
                m_orientationPlane = value;
                // Cached draw data depends on the plane, so it is freed first.
                FreeDrawData();
                NotifyPropertyChanged();
            }
        }

        #endregion Properties
    }
}
