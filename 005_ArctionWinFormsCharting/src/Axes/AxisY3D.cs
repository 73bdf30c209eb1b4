namespace Arction.WinForms.Charting.Axes
{
    using System;
    using System.ComponentModel;
    using Arction.WinForms.Charting;
    using Arction.WinForms.Charting.Designer;
    using Arction.WinForms.Charting.Views.View3D;
    using Arction.WinForms.Charting.TypeConverters;
    /// <summary>
    /// 3D Y <see cref="AxisBase"/> component.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("3D Y axis.")]
    public class AxisY3D : Axis3DBase
    {
        #region Fields
        /// <summary>
        /// No initializer, so Location starts at the enum's zero value; the DefaultValue attribute
        /// on Location only tells the designer what to treat as default.
        /// </summary>
        internal AxisYLocation3D m_location;
        /// <summary>
        /// No initializer, so Orientation starts at the enum's zero value, which the designer
        /// default assumes is XY.
        /// </summary>
        internal PlaneYAxis3D m_orientationPlane;
        #endregion Fields

        #region - Constructors -
        /// <summary>
        /// Constructor block for AxisY3D
        /// </summary>
        public AxisY3D() : base(null, true, AxisDimension3D.Y) {}
        /// <summary>
        /// Constructor block for AxisY3D
        /// </summary>
        public AxisY3D(View3DBase owner, bool isPrimary) : base(owner, isPrimary, AxisDimension3D.Y) {}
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
        [DefaultValue(AxisYLocation3D.FrontLeft)]
        [Description("Manually set location. This selection is ignored when AutoLocation is used.")]
        public AxisYLocation3D Location
        {
            get
            {
                return m_location;
            }
            set
            {
                // No validation; any enum value, including undefined ones, is stored as given.
                m_location = value;
                // Cached geometry depends on location, so it is dropped before listeners are told
                // to redraw.
                FreeDrawData();
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Orientation plane of the axis bar and ticks.
        /// </summary>
        [DefaultValue(PlaneYAxis3D.XY)]
        [Description("Orientation plane of the axis bar and ticks.")]
        public PlaneYAxis3D Orientation
        {
            get
            {
                return m_orientationPlane;
            }
            set
            {
                m_orientationPlane = value;
                // The bar and tick geometry depend on the plane, so cached draw data must be
                // rebuilt.
                FreeDrawData();
                NotifyPropertyChanged();
            }
        }

        #endregion Properties



    }
}
