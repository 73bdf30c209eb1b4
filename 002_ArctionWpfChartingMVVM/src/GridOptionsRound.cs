/*
 * Extends the grid options with a line width and a label color for round views. Line width is
 * coerced to at least double.Epsilon before its callback stores it in the field. The label color
 * uses the same pairing of a UI color and a ColorRD as the base color, and it is rebuilt after
 * deserialization. Both callbacks mark the grid dirty only on a real change.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using System.Runtime.Serialization;
using Media = System.Windows.Media;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Grid options of round views.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Grid options of round views.")]
    public class GridOptionsRound : GridOptions
    {
        /// <summary>
        /// Mirror of LineWidthProperty, starting at the same default of 1.
        /// </summary>
        internal double m_dLineWidth = 1;

        private const string m_colDefaultLabelColorName = "White";
        internal System.Windows.Media.Color m_colLabelColorUI;

        /// <summary>
        /// Render-side label color, not serialized. The constructor converts its starting value to
        /// the UI color and pushes that into LabelsColorProperty, so the current value comes from
        /// here rather than from the White metadata default.
        /// </summary>
        [NonSerialized] internal RenderingDefinitions.ColorRD m_colLabelColor = (ColorRD)(-1);

        #region Constructors
        public GridOptionsRound() : this(null) { }

        public GridOptionsRound(IChartNode owner) : base(owner)
        {
            m_colLabelColorUI = m_colLabelColor.ToColor();

            SetCurrentValue(LabelsColorProperty, m_colLabelColorUI);
        }
        #endregion

        #region localized
        /// <summary>
        /// Updates both label color fields and returns true only when the UI color actually
        /// changed; the callback marks the grid dirty on that result.
        /// </summary>
        private bool _setLabelsColor(Media.Color colValue)
        {
            if (m_colLabelColorUI != colValue)
            {
                m_colLabelColorUI = colValue;
                m_colLabelColor = colValue.ToColorRD();
                return true;
            }
            return false;
        }
        #endregion

        #region OnDeserialized
        /// <summary>
        /// Rebuilds the NonSerialized render label color from the restored UI value.
        /// </summary>
        [OnDeserialized]
        private void _onDeserialized(StreamingContext context)
        {
            m_colLabelColor = m_colLabelColorUI.ToColorRD();
        }
        #endregion

        #region DependencyProperties
        /// <summary>
        /// Created through ChartNode.propertyCreateChartNode with a default of 1, the change
        /// callback and the coerce callback below.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = ChartNode.propertyCreateChartNode<double, GridOptionsRound>(
            nameof(LineWidth),
            1,
            new PropertyChangedCallback(_lineWidthChanged),
            _lineWidthCoerce,
            null
        );

        /// <summary>
        /// Gets or sets line width. This is a dependency property.
        /// </summary>
        [DefaultValue(1D)]
        [Description("Gets or sets line width. This is a dependency property.")]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        /// Receives the value after coercion, so it is never below double.Epsilon; an equal field
        /// value returns without marking the grid dirty.
        /// </summary>
        internal static void _lineWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            GridOptionsRound gridOptions = (GridOptionsRound)sender;
            double newValue = (double)e.NewValue;

            if (gridOptions.m_dLineWidth == newValue)
            {
                return;
            }

            gridOptions.m_dLineWidth = (float)newValue;

            gridOptions._setDirty(0);
        }

        /// <summary>
        /// Clamps to the smallest positive double: 0 or -2 become double.Epsilon, while 0.5 passes
        /// through unchanged. NaN fails the comparison and is returned as it is.
        /// </summary>
        internal static object _lineWidthCoerce(DependencyObject d, object value)
        {
            double val = (double)value;
            if (val < double.Epsilon)
            {
                val = double.Epsilon;
            }
            return val;
        }

        public static readonly DependencyProperty LabelsColorProperty = DependencyProperty.Register(
            nameof(LabelsColor),
            typeof(Media.Color),
            typeof(GridOptionsRound),
            new PropertyMetadata(Media.Colors.White,
                new PropertyChangedCallback(_labelsColorChanged)));

        internal static void _labelsColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            GridOptionsRound gridOptions = (GridOptionsRound)sender;

            if (gridOptions._setLabelsColor((Media.Color)e.NewValue))
            {
                gridOptions._setDirty(0);
            }
        }

        /// <summary>
        /// Color of the labels.
        /// </summary>
        [Description("Color of the labels.")]
        public System.Windows.Media.Color LabelsColor
        {
            get { return (Media.Color)GetValue(LabelsColorProperty); }
            set { SetValue(LabelsColorProperty, value); }
        }
        #endregion
    }
}
