namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.ComponentModel;
    using System.Windows.Media.Media3D;
    using Arction.Wpf.ChartingMVVM.RenderingEngine;
    using Arction.Wpf.ChartingMVVM.Axes;
    using Arction.Wpf.ChartingMVVM.TypeConverters;
    using Arction.Wpf.ChartingMVVM.Strings;
    using Arction.Wpf.ChartingMVVM.Views.ViewXY;

    public partial class AreaSeries
    {
        /// <summary>
        /// Gets or sets base value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets base value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double BaseValue
        {
            get { return (double)GetValue(BaseValueProperty); }
            set { SetValue(BaseValueProperty, value); }
        }
        /// <summary>
        /// Identifies the  dependency property.
        /// <para>- Gets or sets base value. This is a dependency property.</para>
        /// </summary>
        /// <returns>Dependency property Dependency property identifier.</returns>
        public static readonly DependencyProperty BaseValueProperty = DependencyProperty.Register(
    "BaseValue", typeof(double), typeof(AreaSeries), new PropertyMetadata(0.0, new PropertyChangedCallback(OnBaseValueChanged)));
        private static void OnBaseValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AreaSeries owner = (AreaSeries)d;//this 
            double value = (double)e.NewValue;
            // The chart is redrawn only when the base value really changes; setting the same value
            // again does nothing.
            if (owner.m_dBaseValue != value)
            {
                owner.m_dBaseValue = value;
                owner.InvalidateOwner(ChartInvalidateType.Redraw, null);
            }
        }

        /// <summary>
        /// Gets or sets if points are visible. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if points are visible. This is a dependency property.")]
        [DefaultValue(false)]
        public override bool PointsVisible
        {
            get { return (bool)GetValue(PointsVisibleProperty); }
            set { SetValue(PointsVisibleProperty, value); }
        }
        protected override bool OnPointsVisibleChanged(bool NewValue)
        {
            bool value = NewValue;
            // Returns true only on an actual change, so the caller can skip redrawing when the
            // value is the same.
            if (m_bPointsVisibleHigh != value)
            {
                m_bPointsVisibleHigh = value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets or sets points style. This is a dependency property.
        /// </summary>
        [Description("Gets or sets points style. This is a dependency property.")]
        public override PointShapeStyle PointStyle
        {
            get { return (PointShapeStyle)GetValue(PointStyleProperty); }
            set { SetValue(PointStyleProperty, value); }
        }
        protected override bool OnPointStyleChanged(PointShapeStyle oNew)
        {
                        // The same style instance is not applied twice, because
                        // ApplyPointStyleHigh would otherwise dispose it and set its owner again.
                        if (m_pointStyleHigh != oNew)
            	{
                    ApplyPointStyleHigh(oNew);
				return true;
                }
            return false;
        }

        /// <summary>
        /// Gets or sets area series points array, to store data at once. This is a dependency property.
        /// </summary>
        [Description("Gets or sets area series points array, to store data at once. This is a dependency property.")]
        public AreaSeriesPoint[] Points
        {
            get { return GetValue(PointsProperty) as AreaSeriesPoint[]; }
            set { SetValue(PointsProperty, value); }
        }
        /// <summary>
        /// Identifies the  dependency property.
        /// <para>- Gets or sets area series points array, to store data at once. This is a dependency property.</para>
        /// </summary>
        /// <returns>Dependency property Dependency property identifier.</returns>
        public static readonly DependencyProperty PointsProperty = DependencyProperty.Register(
    "Points", typeof(AreaSeriesPoint[]), typeof(AreaSeries), new PropertyMetadata(null, new PropertyChangedCallback(OnPointsChanged)));
        private static void OnPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AreaSeries owner = (AreaSeries)d;//this 
            // Writes coming from AddValuesInternal are skipped here, since the buffer already
            // holds those points.
            if (owner.m_internalCall)
            	{
                return;
            }
            lock (owner.m_lockPointsChanged)
            {
                // The flag skips exactly one change notification and is cleared in the same step,
                // under the lock so that a notification on another thread sees the same flag.
                if (owner.m_bAddingPoints == true)
                {
                    owner.m_bAddingPoints = false;
                    return;
                }
            }
            AreaSeriesPoint[] value = (AreaSeriesPoint[])e.NewValue;
            if (value != null)
            {
                // The buffer is sized exactly to the new array, so the append below runs with
                // growth turned off and fills the buffer from index zero.
                owner.m_points = new HighLowSeriesPoint[value.Length];
            }
            else
            {
                owner.m_points = new HighLowSeriesPoint[0];
            }
            // The count is reset before the append so the new points start at index 0 and replace
            // the old ones rather than following them.
            owner.m_nPointCount = 0;
            owner.AddValuesInternal(value, false);
            owner.InvalidateOwner(ChartInvalidateType.Redraw, null);
        }
    }
}
